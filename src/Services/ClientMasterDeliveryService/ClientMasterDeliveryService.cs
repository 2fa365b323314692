/*
 * Calls the master delivery endpoints. It loads the full delivery list into MasterPayments,
 * returns paged and searched delivery tables, counts deliveries per delivery status, sets a
 * delivery, and fetches one delivery by id. GetApprovalStatusCounts builds on
 * GetAllDeliveryPaginated and calls it once per status filter. SetDelivery reports its outcome
 * both through the snackbar and through the returned SetPODeliveryDTO, whose ProductId carries a
 * positive id sent back by the server when the update does not succeed.
 */
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.PaymentCycleDTO;
using PelriRa.Shared.Models.PaymentCycle;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Net.Http.Json;

namespace PelriRa.Client.Services.ClientMasterDeliveryService
{
    public class ClientMasterDeliveryService: IClientMasterDeliveryService
    {
        private readonly HttpClient _http;
        private readonly NavigationManager _navigationManager;
        private readonly ModifiedSnackBar _modifiedSnackBar;

        /// <summary>
        /// Only GetAllMasterDelivery writes this list, and it always replaces the whole list; it
        /// never appends to it.
        /// </summary>
        public List<MasterPayment> MasterPayments { get; set; } = new List<MasterPayment>();

        public ClientMasterDeliveryService(HttpClient http, NavigationManager navigationManager, ModifiedSnackBar modifiedSnackBar)
        {
            _http = http;
            _navigationManager = navigationManager;
            _modifiedSnackBar = modifiedSnackBar;
        }

        public async Task GetAllMasterDelivery()
        {
            var response = await _http.GetAsync("api/masterdelivery/all-delivery");

            // An error status clears the list without reading the body, as in the expense service.
            if (!response.IsSuccessStatusCode)
            {
                MasterPayments = new List<MasterPayment>();
                return;
            }

            var result = await response.Content.ReadFromJsonAsync<List<MasterPayment>>();

            // A JSON null body leaves the previous contents of MasterPayments in place, while an
            // empty array clears it.
            if (result is null)
            {
                return;
            }

            MasterPayments = result;
        }

        /// <summary>
        /// The "all" request sets ApprovalStatus to null and leaves DeliveryStatus unset. The other
        /// three filter on DeliveryStatus Pending, InTransit and Arrived, which map to the
        /// prep-shipment, in-transit and arrived counts.
        /// </summary>
        public async Task<PaginatedCountsResponse> GetApprovalStatusCounts(GetPaginatedDTO request)
        {
            // GetAllDeliveryPaginated never puts ApprovalStatus in its query string, so setting it
            // to null here does not reach the server. What separates this request from the other
            // three is that DeliveryStatus is left at its default.
            var allRequest = new GetPaginatedDTO { Take = request.Take, Skip = request.Skip, Status = request.Status, ApprovalStatus = null };
            var prepShipmentRequest = new GetPaginatedDTO { Take = request.Take, Skip = request.Skip, Status = request.Status, DeliveryStatus = Shared.Enums.DeliveryStatus.Pending  };
            var inTransitRequest = new GetPaginatedDTO { Take = request.Take, Skip = request.Skip, Status = request.Status, DeliveryStatus = Shared.Enums.DeliveryStatus.InTransit };
            var arrivedRequest = new GetPaginatedDTO { Take = request.Take, Skip = request.Skip, Status = request.Status, DeliveryStatus = Shared.Enums.DeliveryStatus.Arrived };

            // Fetch counts for all statuses
            var allCount = (await GetAllDeliveryPaginated(allRequest)).Count;
            // The four requests are awaited one after another, so the method makes four round
            // trips in sequence. Only the Count of each response is kept, and the returned rows
            // are discarded.
            var prepShipmentCount = (await GetAllDeliveryPaginated(prepShipmentRequest)).Count;
            var inTransitCount = (await GetAllDeliveryPaginated(inTransitRequest)).Count;
            var arrivedCount = (await GetAllDeliveryPaginated(arrivedRequest)).Count;

            return new PaginatedCountsResponse
            {
                AllCount = allCount,
                PrepShipmentCount = prepShipmentCount,
                InTransitCount = inTransitCount,
                ArrivedCount = arrivedCount
            };
        }

        public async Task<PaginatedTableResponse<GetDeliveryDTO>> GetAllDeliveryPaginated(GetPaginatedDTO request)
        {
            // For Take=10, Skip=20 and DeliveryStatus=InTransit, the query ends with
            // Take=10&Skip=20&Status=…&DeliveryStatus=InTransit. A null value is written as an
            // empty parameter. GetFromJsonAsync throws on an error status, so the fallback below
            // only covers a JSON null body.
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetDeliveryDTO>>($"api/masterdelivery/all-delivery-paginated?Take={request.Take}&Skip={request.Skip}&Status={request.Status}&DeliveryStatus={request.DeliveryStatus}");

            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetDeliveryDTO>();
        }

        public async Task<PaginatedTableResponse<GetDeliveryDTO>> SearchDelivery(GetPaginatedDTO request)
        {
            // Only SearchValue is sent, so Take, Skip and the status filters on the request are
            // ignored. A null SearchValue becomes an empty parameter, and escaping turns "a&b"
            // into "a%26b" so it cannot split the query.
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetDeliveryDTO>?>($"api/masterdelivery/search-delivery?SearchValue={Uri.EscapeDataString(request.SearchValue ?? string.Empty)}");
           
            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetDeliveryDTO>();
        }

        public async Task<SetPODeliveryDTO> SetDelivery(int id, MasterDeliveryDTO request)
        {
            var result = new SetPODeliveryDTO();

            var response = await _http.PutAsJsonAsync<MasterDeliveryDTO>($"api/masterdelivery/set-delivery/{id}", request);

            // On success the call returns before any body is read, with ProductId left at its
            // default.
            if (response.IsSuccessStatusCode)
            {
                _modifiedSnackBar.ShowMessage("Delivery Updated Successfully.", Severity.Success);
                result.IsSuccess = true;
                return result;
            }

            result.IsSuccess = false;

            // A failed update reads the error body as a single integer, which names the product
            // that blocked the delivery.
            var errorProductId = await response.Content.ReadFromJsonAsync<int>();

            // A positive product id returns without a snackbar, so the caller can handle that
            // product itself. Zero or a negative number falls through to the generic error
            // message.
            if (errorProductId > 0)
            {
                result.ProductId = errorProductId;
                return result;
            }


            _modifiedSnackBar.ShowMessage("Delivery Failed, Something went wrong.", Severity.Error);
            return result;
        }

        public async Task<GetDeliveryDTO> GetDeliveryById(int id)
        {
            var response = await _http.GetAsync($"api/masterdelivery/{id}");
            // Only a 404 maps to null. Any other status, including server errors, goes on to read
            // the body as a GetDeliveryDTO.
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<GetDeliveryDTO>();
        }
    }
}
