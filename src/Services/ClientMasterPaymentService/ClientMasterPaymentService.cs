/*
 * Wraps the payment endpoints under api/masterpayment in the same shape as the invoice client. The
 * list loaders overwrite the shared MasterPayments property. Approve and reject send PUT requests,
 * then report through ModifiedSnackBar and navigate to all-payment-approval. The paginated and
 * search calls return PaginatedTableResponse of GetPaymentDTO directly. GetApprovalStatusCounts
 * copies the caller's paging into four requests that differ only in ApprovalStatus and sends each
 * one through GetAllPaymentPaginated in turn. Paginated rows come back as GetPaymentDTO rather
 * than MasterPayment, so the list views and table views hold different types.
 */
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.PaymentCycleDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.PaymentCycle;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;


namespace PelriRa.Client.Services.ClientMasterPaymentService
{
    public class ClientMasterPaymentService : IClientMasterPaymentService
    {
        private readonly HttpClient _http;
        private readonly NavigationManager _navigationManager;
        private readonly ModifiedSnackBar _modifiedSnackBar;
        /// <summary>
        /// Filled by GetAllMasterPayment and GetAllPendingPayment. The last loader to finish wins,
        /// and it replaces the list object rather than changing it in place.
        /// </summary>
        public List<MasterPayment> MasterPayments { get; set; } = [];
        public List<MasterPO> MasterPOs { get; set; } = [];
        public ClientMasterPaymentService(HttpClient http, NavigationManager navigationManager, ModifiedSnackBar modifiedSnackBar)
        {
            _http = http;
            _navigationManager = navigationManager;
            _modifiedSnackBar = modifiedSnackBar;

        }



        /// <summary>
        /// A failed request clears MasterPayments and a successful empty list empties it; only a
        /// null body leaves the previous list in place.
        /// </summary>
        public async Task GetAllMasterPayment()
        {
            var response = await _http.GetAsync("api/masterpayment/all-payment");
            if (!response.IsSuccessStatusCode)
            {
                MasterPayments = new();
                return;
            }

            var payments = await response.Content.ReadFromJsonAsync<List<MasterPayment>>();
            if (payments != null)
            {
                MasterPayments = payments;
            }
        }

        /// <summary>
        /// Follows the same rules as GetAllMasterPayment, but reads the pending route and writes to
        /// the same MasterPayments.
        /// </summary>
        public async Task GetAllPendingPayment()
        {
            var response = await _http.GetAsync("api/masterpayment/all-pending-payment");
            if (!response.IsSuccessStatusCode)
            {
                MasterPayments = new();
                return;
            }

            var payments = await response.Content.ReadFromJsonAsync<List<MasterPayment>>();
            if (payments != null)
            {
                MasterPayments = payments;
            }
        }
        /// <summary>
        /// Sends a PUT with no body and reads an int reply. A reply of 0 returns 0 silently,
        /// without a message or navigation. A reply such as 12 shows a success message, routes to
        /// all-payment-approval and returns 12. A failed status shows an error, routes to the same
        /// page and returns 0.
        /// </summary>
        public async Task<int> ApprovedPayment(int id)
        {
            var response = await _http.PutAsync($"api/masterpayment/approve-payment/{id}", null);
            if (response.IsSuccessStatusCode)
            {
                // A reply body that is not a JSON number throws here instead of being treated as
                // 0.
                var approvedPayment = await response.Content.ReadFromJsonAsync<int>();
                if (approvedPayment == 0)
                {
                    return 0;
                }

                _modifiedSnackBar.ShowMessage("Payment Successfully Approved", Severity.Success);

                _navigationManager.NavigateTo("all-payment-approval");
                return approvedPayment;

            }
            else
            {
                _modifiedSnackBar.ShowMessage("Failed to Approve Payment", Severity.Error);
                _navigationManager.NavigateTo("all-payment-approval");
                return 0;
            }
        }



        /// <summary>
        /// Works like ApprovedPayment, except that the MasterPayment payload is serialized as the
        /// PUT body next to the id in the route.
        /// </summary>
        public async Task<int> RejectPayment(int id, MasterPayment payload)
        {
            var response = await _http.PutAsJsonAsync($"api/masterpayment/reject-payment/{id}", payload);
            if (response.IsSuccessStatusCode)
            {
                var rejectedPayment = await response.Content.ReadFromJsonAsync<int>();
                if (rejectedPayment == 0)
                {
                    return 0;
                }

                _modifiedSnackBar.ShowMessage("Payment Successfully Rejected", Severity.Success);

                _navigationManager.NavigateTo("all-payment-approval");
                return rejectedPayment;

            }
            else
            {
                _modifiedSnackBar.ShowMessage("Failed to Reject Payment", Severity.Error);
                _navigationManager.NavigateTo("all-payment-approval");
                return 0;
            }
        }
        /// <summary>
        /// Each of the four requests keeps Take, Skip and Status and sets ApprovalStatus to null,
        /// Pending, Approved or Rejected. They are awaited one by one, so the counts cost four
        /// round trips. Each count is the Count of a response fetched with the caller's paging
        /// values.
        /// </summary>
        public async Task<PaginatedCountsResponse?> GetApprovalStatusCounts(GetPaginatedDTO request)
        {
            var allRequest = new GetPaginatedDTO
            {
                Take = request.Take,
                Skip = request.Skip,
                Status = request.Status,
                ApprovalStatus = null,
            };

            var pendingRequest = new GetPaginatedDTO
            {
                Take = request.Take,
                Skip = request.Skip,
                Status = request.Status,
                ApprovalStatus = ApprovalStatus.Pending,
            };

            var approvedRequest = new GetPaginatedDTO
            {
                Take = request.Take,
                Skip = request.Skip,
                Status = request.Status,
                ApprovalStatus = ApprovalStatus.Approved,
            };

            var rejectedRequest = new GetPaginatedDTO
            {
                Take = request.Take,
                Skip = request.Skip,
                Status = request.Status,
                ApprovalStatus = ApprovalStatus.Rejected,
            };

            // GetAllPaymentPaginated falls back to an empty response instead of returning null, so
            // reading Count directly is not a null dereference. A failed status still throws from
            // GetFromJsonAsync.
            var allCount = (await GetAllPaymentPaginated(allRequest)).Count;
            var pendingCount = (await GetAllPaymentPaginated(pendingRequest)).Count;
            var approvedCount = (await GetAllPaymentPaginated(approvedRequest)).Count;
            var rejectedCount = (await GetAllPaymentPaginated(rejectedRequest)).Count;

            return new PaginatedCountsResponse
            {
                AllCount = allCount,
                PendingCount = pendingCount,
                ApprovedCount = approvedCount,
                RejectedCount = rejectedCount
            };
        }

        /// <summary>
        /// The query is built by interpolation. A null Status or ApprovalStatus is sent as an empty
        /// value, and an enum is sent by name, for example ApprovalStatus=Approved.
        /// </summary>
        public async Task<PaginatedTableResponse<GetPaymentDTO>?> GetAllPaymentPaginated(GetPaginatedDTO request)
        {
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetPaymentDTO>>($"api/masterpayment/all-payment-paginated?Take={request.Take}&Skip={request.Skip}&Status={request.Status}&ApprovalStatus={request.ApprovalStatus}");
            if (response is not null)
                return response;
            else
                return new PaginatedTableResponse<GetPaymentDTO>();
        }

        /// <summary>
        /// Uses the same query as GetAllPaymentPaginated, sent to the pending route.
        /// </summary>
        public async Task<PaginatedTableResponse<GetPaymentDTO>?> GetAllPendingPaymentPaginated(GetPaginatedDTO request)
        {
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetPaymentDTO>>($"api/masterpayment/all-pending-payment-paginated?Take={request.Take}&Skip={request.Skip}&Status={request.Status}&ApprovalStatus={request.ApprovalStatus}");
            if (response is not null)
                return response;
            else
                return new PaginatedTableResponse<GetPaymentDTO>();
        }

        /// <summary>
        /// Only request.SearchValue is sent, escaped and with null treated as an empty string.
        /// Take, Skip, Status and ApprovalStatus on the request are ignored, so no paging values
        /// reach the server.
        /// </summary>
        public async Task<PaginatedTableResponse<GetPaymentDTO>?> SearchPayment(GetPaginatedDTO request)
        {
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetPaymentDTO>>($"api/masterpayment/search-payment?SearchValue={Uri.EscapeDataString(request.SearchValue ?? string.Empty)}");
            if (response is not null)
                return response;
            else
                return new PaginatedTableResponse<GetPaymentDTO>();
        }
        /// <summary>
        /// Follows the same rules as SearchPayment, against the pending search route.
        /// </summary>
        public async Task<PaginatedTableResponse<GetPaymentDTO>?> SearchPendingPayment(GetPaginatedDTO request)
        {
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetPaymentDTO>>($"api/masterpayment/search-pending-payment?SearchValue={Uri.EscapeDataString(request.SearchValue ?? string.Empty)}");
            if (response is not null)
                return response;
            else
                return new PaginatedTableResponse<GetPaymentDTO>();
        }
    }
}
