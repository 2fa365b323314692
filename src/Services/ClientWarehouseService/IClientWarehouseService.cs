/*
 * Declares warehouse operations in two groups. RFM records go in as RFMDTO and come out as
 * GetRFMDTO. Warehouse deliveries and their items are handled alongside the WarehouseDeliveries
 * and WarehouseDeliveryItems lists.
 */
using PelriRa.Shared.DTOs.WarehouseDTO;
using PelriRa.Shared.Models.Warehouse;
using PelriRa.Shared.Response;

namespace PelriRa.Client.Services.ClientWarehouseService;

public interface IClientWarehouseService
{
    List<WarehouseDelivery> WarehouseDeliveries { get; set; }
    List<WarehouseDeliveryItem> WarehouseDeliveryItems { get; set; }

    #region RFM or Raw, Peeled and Rotten Management

    Task<GetRFMDTO> GetSingleRFM(int id);

    Task<int> CreateRFM(RFMDTO payload);

    /// <summary>
    /// Takes the payload first and the id second, the reverse of the update methods in the menu and
    /// discount services.
    /// </summary>
    Task<int> UpdateRFM(RFMDTO payload, int id);

    Task<PaginatedTableResponse<GetRFMDTO>> GetAllRFMPaginated(GetPaginatedDTO request);

    /// <summary>
    /// Filters by a status string rather than an enum.
    /// </summary>
    Task<PaginatedTableResponse<GetRFMDTO>> SearchRFM(string SearchText, string status);

    #endregion

    #region  WAREHOUSE DELIVERY

    Task GetAllDelivery();

    Task<List<WarehouseDeliveryItem>> GetAllDeliveryItems(int id);

    Task<WarehouseDeliveryItem> GetSingleDelivery(int id);

    Task<int> CreateDelivery(WarehouseDeliveryDTO payload);

    Task<PaginatedTableResponse<WarehouseDelivery>> GetAllDeliveryPaginated(GetPaginatedDTO request);

    Task<PaginatedTableResponse<WarehouseDelivery>> SearchDelivery(string SearchText);

    #endregion
}
