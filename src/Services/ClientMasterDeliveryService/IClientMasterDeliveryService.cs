/*
 * Declares delivery operations: a loader next to the MasterPayments list, plus status counts,
 * paginated listing and search, each driven by GetPaginatedDTO.
 */
using PelriRa.Shared.DTOs.PaymentCycleDTO;
using PelriRa.Shared.Models.PaymentCycle;
using PelriRa.Shared.Response;

namespace PelriRa.Client.Services.ClientMasterDeliveryService;

public interface IClientMasterDeliveryService
{
    List<MasterPayment> MasterPayments { get; set; }

    Task GetAllMasterDelivery();

    Task<PaginatedCountsResponse> GetApprovalStatusCounts(GetPaginatedDTO request);

    Task<PaginatedTableResponse<GetDeliveryDTO>> GetAllDeliveryPaginated(GetPaginatedDTO request);

    Task<PaginatedTableResponse<GetDeliveryDTO>> SearchDelivery(GetPaginatedDTO request);

    /// <summary>
    /// Takes both the record id and the payload, and returns a SetPODeliveryDTO rather than an int.
    /// </summary>
    Task<SetPODeliveryDTO> SetDelivery(int id, MasterDeliveryDTO payload);

    Task<GetDeliveryDTO> GetDeliveryById(int id);
}
