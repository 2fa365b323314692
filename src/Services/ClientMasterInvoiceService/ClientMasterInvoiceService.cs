/*
 * Wraps the invoice endpoints under api/masterinvoice for Blazor pages. The list loaders store
 * their results in the shared MasterPOs property. Approve and reject send PUT requests, then
 * report through ModifiedSnackBar and route back to the approval list. The paginated and search
 * calls return PaginatedTableResponse objects directly. GetApprovalStatusCounts builds four filter
 * variants of one request and runs them through GetAllInvoicePaginated in turn. Callers should
 * read MasterPOs only after awaiting a loader, because the loaders replace the list object instead
 * of filling it in place.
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

namespace PelriRa.Client.Services.ClientMasterInvoiceService
{
    public class ClientMasterInvoiceService : IClientMasterInvoiceService
    {
        private readonly HttpClient _http;
        private readonly NavigationManager _navigationManager;
        private readonly ModifiedSnackBar _modifiedSnackBar;
        /// <summary>
        /// Shared result of GetAllMasterInvoice and GetAllPendingInvoice. Whichever loader finished
        /// last decides what it holds, so the full list and the pending list cannot be kept at the
        /// same time.
        /// </summary>
        public List<MasterPO> MasterPOs { get; set; } = [];

        public ClientMasterInvoiceService(HttpClient http, NavigationManager navigationManager, ModifiedSnackBar modifiedSnackBar)
        {
            _http = http;
            _navigationManager = navigationManager;
            _modifiedSnackBar = modifiedSnackBar;
            
        }


  
        /// <summary>
        /// A failed request clears MasterPOs and a successful empty list empties it; only a null
        /// body keeps the previous list.
        /// </summary>
        public async Task GetAllMasterInvoice()
        {
            var response = await _http.GetAsync("api/masterinvoice/all-invoice");
            if (!response.IsSuccessStatusCode)
            {
                MasterPOs = new();
                return;
            }

            var invoices = await response.Content.ReadFromJsonAsync<List<MasterPO>>();
            if (invoices != null)
            {
                MasterPOs = invoices;
            }
        }

        /// <summary>
        /// Follows the same rules as GetAllMasterInvoice, but reads the pending route and
        /// overwrites the same MasterPOs.
        /// </summary>
        public async Task GetAllPendingInvoice()
        {
            var response = await _http.GetAsync("api/masterinvoice/all-pending-invoice");
            if (!response.IsSuccessStatusCode)
            {
                MasterPOs = new();
                return;
            }

            var invoices = await response.Content.ReadFromJsonAsync<List<MasterPO>>();
            if (invoices != null)
            {
                MasterPOs = invoices;
            }
        }
        /// <summary>
        /// Sends a PUT with no body and reads an int from the reply. A reply of 0 returns 0 with no
        /// message and no navigation. A nonzero reply such as 7 shows a success message, routes to
        /// all-invoice-approval and returns 7. A failed status shows an error, also routes to
        /// all-invoice-approval, and returns 0.
        /// </summary>
        public async Task<int> ApprovedInvoice(int id)
        {
            var response = await _http.PutAsync($"api/masterinvoice/approve-invoice/{id}", null);
            if (response.IsSuccessStatusCode)
            {
                // Reading the body as an int means a reply that is not a JSON number throws here
                // instead of becoming 0.
                var approvedInvoice = await response.Content.ReadFromJsonAsync<int>();
                if (approvedInvoice == 0)
                {
                    return 0;
                }

                _modifiedSnackBar.ShowMessage("Invoice Successfully Approved", Severity.Success);

                _navigationManager.NavigateTo("all-invoice-approval");
                return approvedInvoice;

            }
            else
            {
                _modifiedSnackBar.ShowMessage("Failed to Approve Invoice", Severity.Error);
                _navigationManager.NavigateTo("all-invoice-approval");
                return 0;
            }
        }



        /// <summary>
        /// Works like ApprovedInvoice, except that the MasterPO payload is serialized as the PUT
        /// body and sent along with the id in the route.
        /// </summary>
        public async Task<int> RejectInvoice(int id, MasterPO payload)
        {
            var response = await _http.PutAsJsonAsync($"api/masterinvoice/reject-invoice/{id}", payload);
            if (response.IsSuccessStatusCode)
            {
                var rejectedInvoice = await response.Content.ReadFromJsonAsync<int>();
                if (rejectedInvoice == 0)
                {
                    return 0;
                }

                _modifiedSnackBar.ShowMessage("Invoice Successfully Rejected", Severity.Success);

                _navigationManager.NavigateTo("all-invoice-approval");
                return rejectedInvoice;

            }
            else
            {
                _modifiedSnackBar.ShowMessage("Failed to Reject Invoice", Severity.Error);
                _navigationManager.NavigateTo("all-invoice-approval");
                return 0;
            }
        }
        /// <summary>
        /// The four requests copy Take, Skip and Status and change only ApprovalStatus: null for
        /// all, then Pending, Approved and Rejected. The calls run one after another, so the result
        /// costs four round trips. Each count is the Count of a response fetched with the caller's
        /// Take and Skip.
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

            // GetAllInvoicePaginated returns an empty response instead of null when the body is
            // null, so reading Count here does not hit a null reference.
            var allCount = (await GetAllInvoicePaginated(allRequest)).Count;
            var pendingCount = (await GetAllInvoicePaginated(pendingRequest)).Count;
            var approvedCount = (await GetAllInvoicePaginated(approvedRequest)).Count;
            var rejectedCount = (await GetAllInvoicePaginated(rejectedRequest)).Count;

            return new PaginatedCountsResponse
            {
                AllCount = allCount,
                PendingCount = pendingCount,
                ApprovedCount = approvedCount,
                RejectedCount = rejectedCount
            };
        }

        /// <summary>
        /// Interpolation formats the query. A null Status or ApprovalStatus becomes an empty value
        /// such as ApprovalStatus=, and an enum value is written by name, for example
        /// ApprovalStatus=Pending. GetFromJsonAsync throws on a failed status, so only a null body
        /// reaches the empty fallback.
        /// </summary>
        public async Task<PaginatedTableResponse<MasterPO>?> GetAllInvoicePaginated(GetPaginatedDTO request)
        {
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<MasterPO>>($"api/masterinvoice/all-invoice-paginated?Take={request.Take}&Skip={request.Skip}&Status={request.Status}&ApprovalStatus={request.ApprovalStatus}");
            if (response is not null)
                return response;
            else
                return new PaginatedTableResponse<MasterPO>();
        }

        /// <summary>
        /// Uses the same query shape as GetAllInvoicePaginated against the pending route; a
        /// caller-set ApprovalStatus is still sent.
        /// </summary>
        public async Task<PaginatedTableResponse<MasterPO>?> GetAllPendingInvoicePaginated(GetPaginatedDTO request)
        {
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<MasterPO>>($"api/masterinvoice/all-pending-invoice-paginated?Take={request.Take}&Skip={request.Skip}&Status={request.Status}&ApprovalStatus={request.ApprovalStatus}");
            if (response is not null)
                return response;
            else
                return new PaginatedTableResponse<MasterPO>();
        }

        /// <summary>
        /// The search text is escaped, and null becomes an empty string; a null status is sent as
        /// an empty value.
        /// </summary>
        public async Task<PaginatedTableResponse<MasterPO>?> SearchInvoice(string SearchText, ApprovalStatus? status)
        {
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<MasterPO>>($"api/masterinvoice/search-invoice?Search={Uri.EscapeDataString(SearchText ?? string.Empty)}&Status={status}");
            if (response is not null)
                return response;
            else
                return new PaginatedTableResponse<MasterPO>();
        }
        /// <summary>
        /// Sends only the escaped search text, with no status and no paging values.
        /// </summary>
        public async Task<PaginatedTableResponse<MasterPO>?> SearchPendingInvoice(string SearchText)
        {
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<MasterPO>>($"api/masterinvoice/search-pending-invoice?Search={Uri.EscapeDataString(SearchText ?? string.Empty)}");
            if (response is not null)
                return response;
            else
                return new PaginatedTableResponse<MasterPO>();
        }
    }
}
