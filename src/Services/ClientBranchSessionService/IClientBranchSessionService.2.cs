using PelriRa.Shared.DTOs.BranchSessionDTO;
using PelriRa.Shared.Enums;
namespace PelriRa.Client.Services.ClientBranchSessionService;

/// <summary>
/// Fetches one branch's session details for a given date scope.
/// </summary>
public interface IClientBranchSessionService
{
    /// <summary>
    /// The date status is nullable, so a caller may leave the scope unset.
    /// </summary>
    Task<GetBranchSessionDTO> GetSessionDetails(string branch, DateStatus? dateStatus);
}
