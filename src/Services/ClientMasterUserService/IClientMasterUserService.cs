/*
 * Declares user administration: a loader beside Users, paginated listing, search by text with an
 * optional role, enabling and disabling accounts by Guid, employee names, and branch lookup by
 * nullable id.
 */
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Auth;
using PelriRa.Shared.Response;
using PelriRa.Shared.Models.Franchise;

namespace PelriRa.Client.Services.ClientMasterUserService;

public interface IClientMasterUserService
{
    List<UserDetails> Users { get; set; }

    Task GetAllUsers();

    Task<PaginatedTableResponse<UserDetails>> GetAllUsersPaginated(GetPaginatedDTO request);

    Task<PaginatedTableResponse<UserDetails>> SearchUser(string SearchText, UserRoles? roles);

    Task<int> EnableAccount(Guid userId);

    Task<int> DisableAccount(Guid userId);

    Task<List<string>> GetAllEmployeeNames();

    Task<List<Branch>> GetBranches(int? id);
}
