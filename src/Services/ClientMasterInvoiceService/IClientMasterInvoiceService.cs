/*
 * Declares invoice operations over MasterPO records: loaders for all and for pending invoices next
 * to the MasterPOs list, paginated listing, counts, searches, and approval and rejection.
 */
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.PaymentCycle;
using PelriRa.Shared.Response;

namespace PelriRa.Client.Services.ClientMasterInvoiceService;

public interface IClientMasterInvoiceService
{
    List<MasterPO> MasterPOs { get; set; }

    Task GetAllMasterInvoice();

    Task GetAllPendingInvoice();

    Task<PaginatedCountsResponse> GetApprovalStatusCounts(GetPaginatedDTO request);

    Task<PaginatedTableResponse<MasterPO>> GetAllInvoicePaginated(GetPaginatedDTO request);

    Task<PaginatedTableResponse<MasterPO>> GetAllPendingInvoicePaginated(GetPaginatedDTO request);

    /// <summary>
    /// Takes raw text and a nullable ApprovalStatus, so a caller may leave the status out.
    /// </summary>
    Task<PaginatedTableResponse<MasterPO>> SearchInvoice(string SearchText, ApprovalStatus? status);

    Task<PaginatedTableResponse<MasterPO>> SearchPendingInvoice(string SearchText);

    Task<int> ApprovedInvoice(int id);

    /// <summary>
    /// Unlike approval, rejection sends a MasterPO payload along with the id.
    /// </summary>
    Task<int> RejectInvoice(int id, MasterPO payload);
}
