/*
 * Declares product and inventory operations: a loader beside masterProducts, another returning the
 * list directly, a low-stock query, single fetch, create and update, paginated listing, text
 * search, and enable/disable by id.
 */
using PelriRa.Shared.Models.MasterProduct;
using PelriRa.Shared.Response;

namespace PelriRa.Client.Services.ClientMasterProductService;

public interface IClientMasterProductService
{
    List<MasterProduct> masterProducts { get; set; }

    Task GetAllMasterProducts();

    Task<List<MasterProduct>> GetAllMasterProductsList();

    Task<List<MasterProduct>> GetAllLowStocks();

    Task<MasterProduct> GetSingleMasterProduct(int id);

    Task<int> CreateMasterProduct(MasterProduct payload);

    Task<int> UpdateMasterProduct(MasterProduct payload);

    /// <summary>
    /// Both inventory updates take the same MasterInventory payload type.
    /// </summary>
    Task<int> UpdateMasterInventory(MasterInventory payload);
    Task<int> UpdateInventory(MasterInventory payload);

    Task<PaginatedTableResponse<MasterProduct>> GetAllProductPaginated(GetPaginatedDTO request);

    Task<PaginatedTableResponse<MasterProduct>> SearchProduct(string SearchText);

    Task<int> EnableProduct(int id);

    Task<int> DisableProduct(int id);
}
