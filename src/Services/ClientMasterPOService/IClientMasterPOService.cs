/*
 * Declares purchase order operations. Loaders without return values sit beside the MasterPOs and
 * POItems lists. The rest covers single fetch, paginated listing, search and status counts for all
 * or pending orders, and approval and rejection by id.
 */
using PelriRa.Shared.DTOs.PaymentCycleDTO;
using PelriRa.Shared.Models.PaymentCycle;
using PelriRa.Shared.Response;

namespace PelriRa.Client.Services.ClientMasterPOService;

public interface IClientMasterPOService
{
    List<MasterPO> MasterPOs { get; set; }
    List<POitem> POItems { get; set; }

    Task GetAllMasterPOs();

    Task GetAllPendingPOs();

    Task GetAllPOItems();

    Task<MasterPO> GetSingleMasterPO(int id);

    Task<PaginatedCountsResponse> GetApprovalStatusCounts(GetPaginatedDTO request);

    Task<PaginatedTableResponse<GetOrderDTO>> GetAllPOPaginated(GetPaginatedDTO request);

    Task<PaginatedTableResponse<GetOrderDTO>> GetAllPendingPOPaginated(GetPaginatedDTO request);

    Task<PaginatedTableResponse<GetOrderDTO>> SearchPO(GetPaginatedDTO request);

    Task<PaginatedTableResponse<GetOrderDTO>> SearchPendingPO(GetPaginatedDTO request);

    Task<int> ApprovedPO(int id);

    Task<int> RejectPO(int id, MasterPO payload);

    /// <summary>
    /// Returns POitem entities directly, whereas GetPOItems wraps an order's items in a
    /// GetOrderDTO.
    /// </summary>
    Task<List<POitem>> GetSinglePOItems(int id);

    Task<GetOrderDTO> GetPOItems(int orderId);
}
