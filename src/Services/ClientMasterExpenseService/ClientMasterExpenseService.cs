/*
 * Calls the master expense endpoints. It creates expenses, loads categories and expense lists into
 * public list properties, fetches single expenses, approves or rejects them, and serves paged,
 * counted and searched expense tables. Create, approve and reject report through the snackbar and
 * then navigate, except when the server answers success with 0, which returns silently.
 * CreateExpense navigates only for the User role, while approve and reject return to the approval
 * list. GetAllExpenses and GetAllPendingExpenses both write masterExpenses, so the list holds
 * whichever of the two finished last.
 */
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.MasterExpenseDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.MasterExpense;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using MudBlazor;
using System.Net.Http.Json;
using System.Security.Claims;

namespace PelriRa.Client.Services.ClientMasterExpenseService
{
    public class ClientMasterExpenseService : IClientMasterExpenseService
    {
        private readonly HttpClient _http;
        private readonly NavigationManager _navigationManager;
        private readonly ModifiedSnackBar _modifiedSnackBar;
        /// <summary>
        /// Only CreateExpense uses this, to read the current user's role claim.
        /// </summary>
        private readonly AuthenticationStateProvider _authStateProvider;

        /// <summary>
        /// These lists are replaced, never appended to. A failed fetch resets them and an empty one
        /// empties them; only a null body leaves the previous contents in place.
        /// </summary>
        public List<ExpenseCategory> expenseCategories { get; set; } = new List<ExpenseCategory>();
        public List<MasterExpense> masterExpenses { get; set; } = new List<MasterExpense>();

        public ClientMasterExpenseService(HttpClient http, NavigationManager navigationManager, ModifiedSnackBar modifiedSnackBar, AuthenticationStateProvider AuthStateProvider)
        {
            _http = http;
            _navigationManager = navigationManager;
            _modifiedSnackBar = modifiedSnackBar;
            _authStateProvider = AuthStateProvider;
        }

        public async Task<int> CreateExpense(MasterExpense payload)
        {
            // The role is read before the POST so that both the success and the failure branch can
            // decide on navigation from the same value.
            var authState = await _authStateProvider.GetAuthenticationStateAsync();

            // Only the first role claim counts. If there is none, role is null, which never equals
            // the User role name, so no navigation happens.
            var roleClaim = authState.User.Claims.FirstOrDefault(claim => claim.Type == ClaimTypes.Role);

            var role = roleClaim?.Value;

            var response = await _http.PostAsJsonAsync("api/masterexpense/create-expense", payload);
            
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<int>();
                
                // A success status that carries 0 is treated as "no expense created". It returns 0
                // with no snackbar and no navigation, the same value the failure path returns.
                if (result == 0)
                {
                    return 0;
                }
                _modifiedSnackBar.ShowMessage("Expense Created Successfully", Severity.Success);

                // UserRoles.User.ToString() yields the enum member name. A role claim equal to it
                // sends the user to all-expense, and any other role or a missing one stays on the
                // current page.
                if (role == UserRoles.User.ToString())
                {
                    _navigationManager.NavigateTo("all-expense");
                }
               
                return result;
            }

            _modifiedSnackBar.ShowMessage("Failed to Create Expense", Severity.Error);

            if (role == UserRoles.User.ToString())
            {
                _navigationManager.NavigateTo("all-expense");
            }

            return 0;
        }

        public async Task GetAllExpenseCategory()
        {
            var response = await _http.GetAsync("api/masterexpense/all-categories");

            // An error status resets the list and returns without reading the body, which need not
            // be a JSON list.
            if (!response.IsSuccessStatusCode)
            {
                expenseCategories = new List<ExpenseCategory>();
                return;
            }

            var result = await response.Content.ReadFromJsonAsync<List<ExpenseCategory>>();

            // A null body keeps the earlier value of expenseCategories; an empty list replaces it.
            if (result is null)
            {
                return;
            }

            expenseCategories = result;
        }

        public async Task GetAllExpenses()
        {
            var response = await _http.GetAsync("api/masterexpense/all-expenses");

            // This follows the same flow as the category fetch: the list is reset on failure and
            // the body is not read.
            if (!response.IsSuccessStatusCode)
            {
                masterExpenses = new List<MasterExpense>();
                return;
            }

            var result = await response.Content.ReadFromJsonAsync<List<MasterExpense>>();

            if (result is null)
            {
                return;
            }

            masterExpenses = result;
        }

        /// <summary>
        /// This writes the same masterExpenses list as GetAllExpenses, so after calling both, the
        /// list holds the result of the call that completed last.
        /// </summary>
        public async Task GetAllPendingExpenses()
        {
            var response = await _http.GetAsync("api/masterexpense/all-pending-expenses");

            if (!response.IsSuccessStatusCode)
            {
                masterExpenses = new List<MasterExpense>();
                return;
            }

            var result = await response.Content.ReadFromJsonAsync<List<MasterExpense>>();

            if (result is null)
            {
                return;
            }

            masterExpenses = result;
        }

        public async Task<MasterExpense> GetSingleExpense(int id)
        {
            var response = await _http.GetAsync($"api/masterexpense/{id}");

            // Only a 404 gives null. Other error statuses fall through to reading the body as a
            // MasterExpense.
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<MasterExpense>();
        }

        public async Task<int> ApprovedExpense(int id)
        {
            // The PUT has no body; the id in the path is all the server receives.
            var response = await _http.PutAsync($"api/masterexpense/approved-expense/{id}", null);

            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<int>();

                // As in CreateExpense, a success that carries 0 returns quietly, without a message
                // or navigation.
                if (result == 0)
                {
                    return 0;
                }
                _modifiedSnackBar.ShowMessage("Expense Successfully Approved", Severity.Success);

                // The two false arguments mean no full page reload and no history replacement. The
                // approval list is reached on both success and failure, but not on the silent 0
                // path.
                _navigationManager.NavigateTo("all-expense-approval", false, false);
                
                return result;
            }

            _modifiedSnackBar.ShowMessage("Failed to Approve Expense", Severity.Error);
            _navigationManager.NavigateTo("all-expense-approval", false, false);
            return 0;
        }

        public async Task<int> RejectedExpense(int id)
        {
            // Rejection mirrors approval step for step, using the reject-expense endpoint and its
            // own messages.
            var response = await _http.PutAsync($"api/masterexpense/reject-expense/{id}", null);

            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<int>();
                
                if (result == 0)
                {
                    return 0;
                }
                _modifiedSnackBar.ShowMessage("Expense Successfully Rejected", Severity.Success);

                _navigationManager.NavigateTo("all-expense-approval", false, false);
                
                return result;
            }
            _modifiedSnackBar.ShowMessage("Failed to Reject Expense", Severity.Error);

            _navigationManager.NavigateTo("all-expense-approval", false, false);
            
            return 0;
        }

        public async Task<PaginatedCountsResponse> GetApprovalStatusCounts(GetPaginatedDTO request)
        {
            // Interpolating a null ApprovalStatus writes an empty parameter, so the "all" request
            // ends with &ApprovalStatus= while, for example, the pending request ends with
            // &ApprovalStatus=Pending.
            var allRequest = new GetPaginatedDTO { Take = request.Take, Skip = request.Skip, Status = request.Status, ApprovalStatus = null };
            var pendingRequest = new GetPaginatedDTO { Take = request.Take, Skip = request.Skip, Status = request.Status, ApprovalStatus = ApprovalStatus.Pending };
            var approvedRequest = new GetPaginatedDTO { Take = request.Take, Skip = request.Skip, Status = request.Status, ApprovalStatus = ApprovalStatus.Approved };
            var rejectedRequest = new GetPaginatedDTO { Take = request.Take, Skip = request.Skip, Status = request.Status, ApprovalStatus = ApprovalStatus.Rejected };

            // Fetch counts for all statuses
            var allCount = (await GetAllExpensesPaginated(allRequest)).Count;
            // Four sequential round trips are made, and only each response's Count is used. Take,
            // Skip and Status are copied into every request, so all four counts share the caller's
            // paging and Status.
            var pendingCount = (await GetAllExpensesPaginated(pendingRequest)).Count;
            var approvedCount = (await GetAllExpensesPaginated(approvedRequest)).Count;
            var rejectedCount = (await GetAllExpensesPaginated(rejectedRequest)).Count;

            return new PaginatedCountsResponse
            {
                AllCount = allCount,
                PendingCount = pendingCount,
                ApprovedCount = approvedCount,
                RejectedCount = rejectedCount
            };
        }

        public async Task<PaginatedTableResponse<GetMasterExpenseDTO>> GetAllExpensesPaginated(GetPaginatedDTO request)
        {
            // GetFromJsonAsync throws on an error status, so the empty table below is returned
            // only when the body is JSON null.
            var response =  await _http.GetFromJsonAsync<PaginatedTableResponse<GetMasterExpenseDTO>>($"api/masterexpense/all-expense-paginated?Take={request.Take}&Skip={request.Skip}&Status={request.Status}&ApprovalStatus={request.ApprovalStatus}");
            
            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetMasterExpenseDTO>();
        }

        public async Task<PaginatedTableResponse<GetMasterExpenseDTO>> GetAllPendingExpensesPaginated(GetPaginatedDTO request)
        {
            // This sends the same query parameters as GetAllExpensesPaginated but targets the
            // pending-only endpoint.
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetMasterExpenseDTO>>($"api/masterexpense/all-pending-expense-paginated?Take={request.Take}&Skip={request.Skip}&Status={request.Status}&ApprovalStatus={request.ApprovalStatus}");
            
            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetMasterExpenseDTO>();
        }

        public async Task<PaginatedTableResponse<GetMasterExpenseDTO>> SearchExpenses(GetPaginatedDTO request)
        {
            // SearchValue is escaped and a null becomes empty, as in the delivery search.
            // ApprovalStatus is also sent, so the search can be narrowed to one approval state,
            // and a null one goes out as an empty parameter.
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetMasterExpenseDTO>>($"api/masterexpense/search-expense?SearchValue={Uri.EscapeDataString(request.SearchValue ?? string.Empty)}&ApprovalStatus={request.ApprovalStatus}");

            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetMasterExpenseDTO>();
        }

        public async Task<PaginatedTableResponse<GetMasterExpenseDTO>> SearchPendingExpenses(GetPaginatedDTO request)
        {
            // The pending search sends only SearchValue. Any ApprovalStatus on the request is
            // ignored here.
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetMasterExpenseDTO>>($"api/masterexpense/search-pending-expense?SearchValue={Uri.EscapeDataString(request.SearchValue ?? string.Empty)}");
            
            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetMasterExpenseDTO>();
        }

    }
}
