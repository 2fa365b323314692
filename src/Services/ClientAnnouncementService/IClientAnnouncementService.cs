using PelriRa.Shared.DTOs.AnnouncementDTO;

namespace PelriRa.Client.Services.ClientAnnouncementService
{
    /// <summary>
    /// Announcements is part of the contract so components can read the cached list without
    /// refetching.
    /// </summary>
    public interface IClientAnnouncementService
    {

        public List<GetAnnouncementDTO> Announcements { get; set; }

        Task<List<GetAnnouncementDTO>> DeleteAnnouncement(int id);

        Task<int> CreateAnnouncement(CreateAnnouncementDTO request);

        Task<List<GetAnnouncementDTO>> GetAllAnnouncement();

        Task<GetAnnouncementDTO> GetSingleAnnouncement(int Id);
    }
}
