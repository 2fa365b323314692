/*
 * Wraps the server's branch endpoints: lists of branch names, a branch's owner, paginated and
 * searched branch tables, and adding a branch for a user. The read methods replace a JSON null
 * body with an empty list or an empty response object. AddMoreFranchiseBranch also reports its
 * outcome through the injected ModifiedSnackBar.
 */
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.FranchiseeDTO;
using PelriRa.Shared.Models.Auth;
using PelriRa.Shared.Response;
using MudBlazor;
using System.Net;
using System.Net.Http.Json;

namespace PelriRa.Client.Services.ClientBranchService
{
    public class ClientBranchService : IClientBranchService
    {
        private readonly HttpClient _http;
        private readonly ModifiedSnackBar _modifiedSnackBar;

        public ClientBranchService(HttpClient http, ModifiedSnackBar modifiedSnackBar)
        {
            _http = http;
            _modifiedSnackBar = modifiedSnackBar;
        }

        /// <summary>
        /// GetFromJsonAsync throws on a non-success status, so the null check covers only a body of
        /// JSON null.
        /// </summary>
        public async Task<List<string>> GetAllBranches()
        {
            var ret = await _http.GetFromJsonAsync<List<string>>("api/branch/all-branches");
            if(ret == null)
                return new List<string>();
            return ret;
        }
        public async Task<List<string>> GetAllBranchesMF()
        {
            var ret = await _http.GetFromJsonAsync<List<string>>("api/branch/all-branches-mf");
            if(ret == null)
                return new List<string>();
            return ret;
        }

        public async Task<UserDetails?> GetBranchOwner(string branchName)
        {
            // branchName is appended to the query exactly as given, with no escaping.
            var response = await _http.GetAsync("api/branch/get-branch-owner?branchName=" + branchName);
            // Only 404 maps to null; any other status has its body read as UserDetails.
            if(response.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
            return await response.Content.ReadFromJsonAsync<UserDetails>();
        }

        public async Task<PaginatedTableResponse<BranchDTO>> GetAllBranchesPaginated(GetPaginatedDTO request)
        {
            var data = await _http.GetFromJsonAsync<PaginatedTableResponse<BranchDTO>>($"api/branch/all-branch-paginated?Take={request.Take}&Skip={request.Skip}&Status={request.Status}");
            if(data is not null) return data;
            return new PaginatedTableResponse<BranchDTO>();
        }

        public async Task<PaginatedTableResponse<BranchDTO>> SearchBranch(string SearchText)
        {
            // A null SearchText is sent as an empty search, and the text is percent-encoded so
            // spaces or ampersands stay inside the Search value.
            var data = await _http.GetFromJsonAsync<PaginatedTableResponse<BranchDTO>>($"api/branch/search-branch?Search={Uri.EscapeDataString(SearchText ?? string.Empty)}");
            if(data is not null) return data;
            return new PaginatedTableResponse<BranchDTO>();
        }

        public async Task<int> AddMoreFranchiseBranch(Guid userId, AddMoreBranchDTO payload)
        {
            // Every failure path returns 0, and a nonzero body is returned unchanged; for example,
            // a body of 7 shows the success message and returns 7.
            var response = await _http.PostAsJsonAsync($"api/branch/add-more-branch/{userId}",payload);
            if(response.IsSuccessStatusCode)
            {
                var conversion = await response.Content.ReadFromJsonAsync<int>();
                // A success status with 0 in the body returns 0 and shows no message.
                if(conversion == 0)
                {
                    return 0;
                }
                else
                {
                    _modifiedSnackBar.ShowMessage("Branch Created Successfully", Severity.Success);
                    return conversion;
                }
            }
            // Any non-success status is reported as a name clash, whatever its actual cause.
            _modifiedSnackBar.ShowMessage("Branch Name is already in use.", Severity.Error);
            return 0;
        }
        
    }
}
