/*
 * Declares expense operations. Loaders without return values sit beside the expenseCategories and
 * masterExpenses lists. Creation, approval and rejection return integers. Paginated listing,
 * search and status counts take GetPaginatedDTO, either for all expenses or for pending expenses
 * only.
 */
using PelriRa.Shared.Models.MasterExpense;
using PelriRa.Shared.Response;
using PelriRa.Shared.DTOs.MasterExpenseDTO;

namespace PelriRa.Client.Services.ClientMasterExpenseService;

public interface IClientMasterExpenseService
{
    List<ExpenseCategory> expenseCategories { get; set; }
    List<MasterExpense> masterExpenses { get; set; }

    Task GetAllExpenses();

    Task GetAllPendingExpenses();

    Task GetAllExpenseCategory();

    Task<MasterExpense> GetSingleExpense(int id);

    Task<int> CreateExpense(MasterExpense payload);

    Task<int> ApprovedExpense(int id);

    Task<int> RejectedExpense(int id);

    Task<PaginatedCountsResponse> GetApprovalStatusCounts(GetPaginatedDTO request);

    Task<PaginatedTableResponse<GetMasterExpenseDTO>> GetAllExpensesPaginated(GetPaginatedDTO request);

    Task<PaginatedTableResponse<GetMasterExpenseDTO>> GetAllPendingExpensesPaginated(GetPaginatedDTO request);

    /// <summary>
    /// Search takes the whole paging request rather than a bare text string.
    /// </summary>
    Task<PaginatedTableResponse<GetMasterExpenseDTO>> SearchExpenses(GetPaginatedDTO request);

    Task<PaginatedTableResponse<GetMasterExpenseDTO>> SearchPendingExpenses(GetPaginatedDTO request);
}
