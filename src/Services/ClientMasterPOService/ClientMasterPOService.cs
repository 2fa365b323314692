/*
 * Wraps the server's master purchase-order endpoints for the Blazor client over HttpClient. The
 * list loaders store their results in the public MasterPOs and POItems properties, which callers
 * read after awaiting them. Approve and reject report the outcome through the snackbar and
 * navigate back to the approval list. The paginated and search methods return the server's table
 * response, or an empty one when the body is null. GetApprovalStatusCounts builds its four tallies
 * by calling GetAllPOPaginated four times in a row.
 */
using PelriRa.Client.Utilities;
using System.Net.Http.Json;
using PelriRa.Shared.DTOs.PaymentCycleDTO;
using PelriRa.Shared.Models.PaymentCycle;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;

namespace PelriRa.Client.Services.ClientMasterPOService
{
   public class ClientMasterPOService : IClientMasterPOService
    {
        private readonly HttpClient _http;
        private readonly NavigationManager _navigationManager;
        private readonly ModifiedSnackBar _modifiedSnackBar;

        /// <summary>
        /// Written by both GetAllMasterPOs and GetAllPendingPOs, so it holds whichever of the two
        /// finished last.
        /// </summary>
        public List<MasterPO> MasterPOs { get; set; } = new List<MasterPO>();
        /// <summary>
        /// Written by both GetAllPOItems and GetSinglePOItems, so loading one PO's items replaces
        /// the full item list, and the other way round.
        /// </summary>
        public List<POitem> POItems { get; set; } = new List<POitem>();

        public ClientMasterPOService(HttpClient http, NavigationManager navigationManager, ModifiedSnackBar modifiedSnackBar)
        {
            _http = http;
            _navigationManager = navigationManager;
            _modifiedSnackBar = modifiedSnackBar;
        }

        public async Task GetAllMasterPOs()
        {

            var response = await _http.GetAsync("api/masterpo/all-po");

            // On a failed status the list is reset instead of keeping data from an earlier load.
            if (!response.IsSuccessStatusCode)
            {
                MasterPOs = new List<MasterPO>();
                return;
            }

            var result = await response.Content.ReadFromJsonAsync<List<MasterPO>>();

            // A null body leaves MasterPOs as it was; a failed status or an empty list clears it.
            if (result != null)
            {
                MasterPOs = result;
            }
        }

        public async Task GetAllPendingPOs()
        {
            var response = await _http.GetAsync("api/masterpo/all-pending-po");

            if (!response.IsSuccessStatusCode)
            {
                MasterPOs = new List<MasterPO>();
                return;
            }

            var result = await response.Content.ReadFromJsonAsync<List<MasterPO>>();

            // As in GetAllMasterPOs, an empty result replaces whatever list was already loaded.
            if (result != null)
            {
                MasterPOs = result;
            }
        }

        public async Task GetAllPOItems()
        {
            var response = await _http.GetAsync("api/masterpo/all-po-items");

            if (!response.IsSuccessStatusCode)
            {
                POItems = new List<POitem>();
                return;
            }

            var result = await response.Content.ReadFromJsonAsync<List<POitem>>();

            // An empty result or a failed status clears the POItems already loaded.
            if (result != null)
            {
                POItems = result;
            }
        }

        /// <summary>
        /// GetFromJsonAsync throws on a failed status, where GetAllPOItems would clear the list
        /// instead. On a null body the method returns the POItems already stored, which may belong
        /// to another PO.
        /// </summary>
        public async Task<List<POitem>> GetSinglePOItems(int id)
        {
            var result = await _http.GetFromJsonAsync<List<POitem>>($"api/masterpo/single-po-items/{id}");

            if (result != null)
            {
                POItems = result;
            }
            return POItems;
           
        }

        /// <summary>
        /// Only a 404 maps to null; any other failed status still goes on to read the body as a
        /// GetOrderDTO.
        /// </summary>
        public async Task<GetOrderDTO> GetPOItems(int orderId)
        {
            var response = await _http.GetAsync($"api/masterpo/get-po-items?orderId={orderId}");

            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<GetOrderDTO>();
        }

        /// <summary>
        /// Only 404 gives null; any other failed status still goes on to deserialize the body.
        /// </summary>
        public async Task<MasterPO> GetSingleMasterPO(int id)
        {
            var response = await _http.GetAsync($"api/masterpo/{id}");

            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<MasterPO>();
        }

        /// <summary>
        /// A reply of 0 returns quietly, with no message and no navigation. Any other value shows
        /// success and returns to all-po-approval. A failed status shows an error, still navigates,
        /// and returns 0.
        /// </summary>
        public async Task<int> ApprovedPO(int id)
        {
            // The PUT has no body; the id goes only in the query string.
            var response = await _http.PutAsync($"api/masterpo/approve-po?id={id}", null);

            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<int>();

                if (result == 0)
                {
                    return 0;
                }

                _modifiedSnackBar.ShowMessage("Order Successfully Approved", Severity.Success);
                _navigationManager.NavigateTo("all-po-approval");
                return result;
            }

            _modifiedSnackBar.ShowMessage("Failed to Approve Order", Severity.Error);
            _navigationManager.NavigateTo("all-po-approval");
            return 0;
        }

        /// <summary>
        /// Follows the same flow as ApprovedPO, but the id is in the route and the MasterPO payload
        /// is sent as the JSON body.
        /// </summary>
        public async Task<int> RejectPO(int id, MasterPO payload)
        {
            var response = await _http.PutAsJsonAsync($"api/masterpo/reject-po/{id}", payload);

            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<int>();

                if (result == 0)
                {
                    return 0;
                }

                _modifiedSnackBar.ShowMessage("Order Successfully Rejected", Severity.Success);
                _navigationManager.NavigateTo("all-po-approval");
                return result;
            }

            _modifiedSnackBar.ShowMessage("Failed to Reject Order", Severity.Error);
            _navigationManager.NavigateTo("all-po-approval");
            return 0;
        }

        /// <summary>
        /// All four requests copy Take, Skip and Status from the caller and differ only in
        /// ApprovalStatus, which is null for the all bucket. Each tally is the Count the server
        /// reports for that filter. The calls run one after another, so the total time is the sum
        /// of four round trips.
        /// </summary>
        public async Task<PaginatedCountsResponse> GetApprovalStatusCounts(GetPaginatedDTO request)
        {
            var allRequest = new GetPaginatedDTO { Take = request.Take, Skip = request.Skip, Status = request.Status, ApprovalStatus = null };
            var pendingRequest = new GetPaginatedDTO { Take = request.Take, Skip = request.Skip, Status = request.Status, ApprovalStatus = Shared.Enums.ApprovalStatus.Pending };
            var approvedRequest = new GetPaginatedDTO { Take = request.Take, Skip = request.Skip, Status = request.Status, ApprovalStatus = Shared.Enums.ApprovalStatus.Approved };
            var rejectedRequest = new GetPaginatedDTO { Take = request.Take, Skip = request.Skip, Status = request.Status, ApprovalStatus = Shared.Enums.ApprovalStatus.Rejected };


            var allPage = await GetAllPOPaginated(allRequest);
            var pendingPage = await GetAllPOPaginated(pendingRequest);
            var approvedPage = await GetAllPOPaginated(approvedRequest);
            var rejectedPage = await GetAllPOPaginated(rejectedRequest);

            return new PaginatedCountsResponse
            {
                AllCount = allPage.Count,
                PendingCount = pendingPage.Count,
                ApprovedCount = approvedPage.Count,
                RejectedCount = rejectedPage.Count,
            };
        }

        /// <summary>
        /// A null ApprovalStatus or Status formats as nothing, giving for example
        /// "&amp;ApprovalStatus=" in the query. GetFromJsonAsync throws on a failed status, so the
        /// empty fallback below covers only a null body.
        /// </summary>
        public async Task<PaginatedTableResponse<GetOrderDTO>> GetAllPOPaginated(GetPaginatedDTO request)
        {
            var result = await _http.GetFromJsonAsync<PaginatedTableResponse<GetOrderDTO>>($"api/masterpo/all-po-paginated" +
                $"?Take={request.Take}&Skip={request.Skip}&Status={request.Status}&ApprovalStatus={request.ApprovalStatus}");

            if (result != null)
            {
                return result;
            }
            else
            {
                return new PaginatedTableResponse<GetOrderDTO>();
            }
        }

        /// <summary>
        /// Builds the same query as GetAllPOPaginated but sends it to the pending endpoint.
        /// </summary>
        public async Task<PaginatedTableResponse<GetOrderDTO>> GetAllPendingPOPaginated(GetPaginatedDTO request)
        {
            var result = await _http.GetFromJsonAsync<PaginatedTableResponse<GetOrderDTO>>($"api/masterpo/all-pending-po-paginated" +
                $"?Take={request.Take}&Skip={request.Skip}&Status={request.Status}&ApprovalStatus={request.ApprovalStatus}");

            if (result != null)
            {
                return result;
            }
            else
            {
                return new PaginatedTableResponse<GetOrderDTO>();
            }
        }

        /// <summary>
        /// Only SearchValue is sent; Take, Skip, Status and ApprovalStatus are ignored. A null
        /// search is sent as an empty value. EscapeDataString turns "PO 12&amp;A" into
        /// "PO%2012%26A", so the ampersand cannot split the query.
        /// </summary>
        public async Task<PaginatedTableResponse<GetOrderDTO>> SearchPO(GetPaginatedDTO request)
        {
            var result = await _http.GetFromJsonAsync<PaginatedTableResponse<GetOrderDTO>>($"api/masterpo/search-po?SearchValue=" + Uri.EscapeDataString(request.SearchValue ?? string.Empty));

            if (result != null)
            {
                return result;
            }
            else
            {
                return new PaginatedTableResponse<GetOrderDTO>();
            }
        }

        /// <summary>
        /// The pending counterpart of SearchPO, with the same escaping and the same empty-response
        /// fallback.
        /// </summary>
        public async Task<PaginatedTableResponse<GetOrderDTO>> SearchPendingPO(GetPaginatedDTO request)
        {
            var result = await _http.GetFromJsonAsync<PaginatedTableResponse<GetOrderDTO>>($"api/masterpo/search-pending-po?SearchValue=" + Uri.EscapeDataString(request.SearchValue ?? string.Empty));

            if (result != null)
            {
                return result;
            }
            else
            {
                return new PaginatedTableResponse<GetOrderDTO>();
            }
        }

    }
}
