/*
 * Contract for the client-side branch lookups and branch creation that ClientBranchService
 * implements; GetBranchOwner returns null when the server answers 404 for the branch.
 */
using PelriRa.Shared.DTOs.FranchiseeDTO;
using PelriRa.Shared.Models.Auth;
using PelriRa.Shared.Response;

namespace PelriRa.Client.Services.ClientBranchService
{
    public interface IClientBranchService
    {
        public Task<List<string>> GetAllBranches();
        public Task<List<string>> GetAllBranchesMF();
        public Task<UserDetails?> GetBranchOwner(string branchName);
        public Task<PaginatedTableResponse<BranchDTO>> GetAllBranchesPaginated(GetPaginatedDTO request);
        public Task<PaginatedTableResponse<BranchDTO>> SearchBranch(string SearchText);
        public Task<int> AddMoreFranchiseBranch(Guid userId, AddMoreBranchDTO payload);
    }
}
