/*
 * Declares petty cash operations: a loader beside pettyCashes, adding an entry, a decimal total,
 * paginated listing, and text search.
 */
using PelriRa.Shared.Models.PettyCash;
using PelriRa.Shared.Response;
using System.Threading.Tasks;

namespace PelriRa.Client.Services.ClientPettyCashService;

public interface IClientPettyCashService
{
    List<PettyCash> pettyCashes { get; set; }

    Task GetAllPettyCash();

    Task<int> AddPettyCash(PettyCash payload);

    Task<decimal> PettyCashTotal();

    Task<PaginatedTableResponse<PettyCash>> GetAllPettyCashPaginated(GetPaginatedDTO request);

    Task<PaginatedTableResponse<PettyCash>> SearchPettyCash(string SearchText);
}
