using PelriRa.Shared.DTOs.FranchiseeDTO;
using PelriRa.Shared.Models.Auth;
using PelriRa.Shared.Response;

namespace PelriRa.Client.Services.ClientBranchService;

/// <summary>
/// Branch lookups and franchise branch management for admin screens.
/// </summary>
public interface IClientBranchService
{
    Task<List<string>> GetAllBranchesMF();

    Task<PaginatedTableResponse<BranchDTO>> GetAllBranchesPaginated(GetPaginatedDTO request);

    Task<PaginatedTableResponse<BranchDTO>> SearchBranch(string SearchText);

    Task<int> AddMoreFranchiseBranch(Guid userId, AddMoreBranchDTO payload);

    Task<List<string>> GetAllBranches();

    /// <summary>
    /// Looks up the owner by branch name rather than by id.
    /// </summary>
    Task<UserDetails> GetBranchOwner(string branchName);
}
