/*
 * Fetches one branch's session details for a given date status from the server.
 */
using PelriRa.Shared.DTOs.BranchSessionDTO;
using PelriRa.Shared.Enums;
using System.Net.Http.Json;

namespace PelriRa.Client.Services.ClientBranchSessionService
{
    public class ClientBranchSessionService : IClientBranchSessionService
    {
        private readonly HttpClient _http;
        public ClientBranchSessionService(HttpClient http)
        {
            _http = http;
        }

        public async Task<GetBranchSessionDTO?> GetSessionDetails(string branch, DateStatus? dateStatus)
        {
            // A null dateStatus sends an empty dateStatus value, and otherwise the enum is sent by
            // name; the status code is not checked, so the body is parsed whatever the response.
            var response = await _http.GetAsync($"api/branchsession/get-session-details?branch={branch}&dateStatus={dateStatus}");
            return await response.Content.ReadFromJsonAsync<GetBranchSessionDTO>();
        }
    }
}
