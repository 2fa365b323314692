/*
 * Declares payment operations. Loaders without return values sit beside the MasterPayments and
 * MasterPOs lists. Paginated listing, search and status counts take GetPaginatedDTO, for all or
 * pending payments.
 */
using PelriRa.Shared.Models.PaymentCycle;
using PelriRa.Shared.Response;
using PelriRa.Shared.DTOs.PaymentCycleDTO;

namespace PelriRa.Client.Services.ClientMasterPaymentService;

public interface IClientMasterPaymentService
{
    List<MasterPayment> MasterPayments { get; set; }
    List<MasterPO> MasterPOs { get; set; }
    Task GetAllMasterPayment();

    Task GetAllPendingPayment();

    Task<PaginatedCountsResponse> GetApprovalStatusCounts(GetPaginatedDTO request);

    Task<PaginatedTableResponse<GetPaymentDTO>> GetAllPaymentPaginated(GetPaginatedDTO request);

    Task<PaginatedTableResponse<GetPaymentDTO>> GetAllPendingPaymentPaginated(GetPaginatedDTO request);

    Task<PaginatedTableResponse<GetPaymentDTO>> SearchPayment(GetPaginatedDTO request);

    Task<PaginatedTableResponse<GetPaymentDTO>> SearchPendingPayment(GetPaginatedDTO request);

    Task<int> ApprovedPayment(int id);

    /// <summary>
    /// Rejection takes a MasterPayment payload along with the id.
    /// </summary>
    Task<int> RejectPayment(int id, MasterPayment payload);
}
