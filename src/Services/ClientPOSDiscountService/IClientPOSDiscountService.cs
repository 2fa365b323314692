/*
 * Declares discount management over SODiscount: single fetch, create, update by id, paginated
 * listing, text search, and enable/disable by id. Write calls return integers.
 */
using PelriRa.Shared.Models.Sales;
using PelriRa.Shared.Response;

namespace PelriRa.Client.Services.ClientPOSDiscountService;

public interface IClientPOSDiscountService
{
    Task<SODiscount> GetSingleDiscount(int id);

    Task<int> CreateDiscount(SODiscount payload);

    Task<int> UpdateDiscount(int id, SODiscount payload);

    Task<PaginatedTableResponse<SODiscount>> GetAllDiscountPaginated(GetPaginatedDTO request);

    Task<PaginatedTableResponse<SODiscount>> SearchDiscount(string SearchText);

    Task<int> EnableDiscount(int id);

    Task<int> DisableDiscount(int id);
}
