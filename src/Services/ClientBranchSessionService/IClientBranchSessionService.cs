/*
 * Contract for fetching a branch's session details, implemented by ClientBranchSessionService; the
 * result may be null.
 */
using PelriRa.Shared.DTOs.BranchSessionDTO;
using PelriRa.Shared.Enums;

namespace PelriRa.Client.Services.ClientBranchSessionService
{
    public interface IClientBranchSessionService
    {
        public Task<GetBranchSessionDTO?> GetSessionDetails(string branch, DateStatus? dateStatus);
    }
}
