/*
 * Calls the announcement API over the shared HttpClient and reports outcomes to the user through
 * ModifiedSnackBar messages. CreateAnnouncement and DeleteAnnouncement show a success or error
 * message, and CreateAnnouncement also navigates to the all-announcement page. GetAllAnnouncement
 * stores the fetched list in Announcements; the other calls leave it untouched.
 */
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.AnnouncementDTO;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Net;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components.Authorization;

namespace PelriRa.Client.Services.ClientAnnouncementService
{
    /// <summary>
    /// Keeps the last fetched announcement list in Announcements, so pages sharing this service
    /// see the same data.
    /// </summary>
    public class ClientAnnouncementService : IClientAnnouncementService
    {
        private readonly HttpClient _http;
        private readonly NavigationManager _navigationManager;
        private readonly ModifiedSnackBar _modifiedSnackBar;
        private readonly AuthenticationStateProvider _authStateProvider;


        /// <summary>
        /// Starts as an empty list, not null, so readers get a usable list before the first fetch.
        /// </summary>
        public List<GetAnnouncementDTO> Announcements { get; set; } = new List<GetAnnouncementDTO>();



        public ClientAnnouncementService(HttpClient http, NavigationManager navigationManager, ModifiedSnackBar modifiedSnackBar, AuthenticationStateProvider AuthStateProvider)
        {
            _http = http;
            _navigationManager = navigationManager;
            _modifiedSnackBar = modifiedSnackBar;
            _authStateProvider = AuthStateProvider;

        }


        public async Task<int> CreateAnnouncement(CreateAnnouncementDTO request)
        {
            var response = await _http.PostAsJsonAsync<CreateAnnouncementDTO>("api/announcement/create-announcement", request);

            if (response.IsSuccessStatusCode)
            {

                // The body is read as the int the server returns; 0 ends the call with no message
                // and no navigation, while a nonzero value shows the success message.
                int result = await response.Content.ReadFromJsonAsync<int>();

                if (result == 0)
                {
                    return 0;
                }

                _modifiedSnackBar.ShowMessage(message: "Announcement Created Successfully", Severity.Success);

                _navigationManager.NavigateTo("all-announcement");

                return result;
            }

            // A non-success status still navigates to the list page, after the error message.
            _modifiedSnackBar.ShowMessage(message: "Failed to Create Announcement", Severity.Error);
            _navigationManager.NavigateTo("all-announcement");
            return 0;
        }


        /// <summary>
        /// Returns the server's list after deletion. It is null for 404, a null body, or any
        /// failure, and the cached Announcements is not updated here.
        /// </summary>
        public async Task<List<GetAnnouncementDTO>> DeleteAnnouncement(int id)
        {
            var response = await _http.DeleteAsync($"api/announcement/{id}");

            // 404 is checked before IsSuccessStatusCode, so it returns null with no error message,
            // unlike the other failures below.
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return null;
            }

            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<List<GetAnnouncementDTO>>();

                if (result == null)
                {
                    return null;
                }

                _modifiedSnackBar.ShowMessage(message: "Announcement Deleted Successfully", Severity.Success);

                return result;
            }

            _modifiedSnackBar.ShowMessage(message: "Failed to Delete Announcement", Severity.Error);

            return null;


        }


        public async Task<List<GetAnnouncementDTO>> GetAllAnnouncement()
        {
            // GetFromJsonAsync throws HttpRequestException on a non-success status, so failures
            // surface as exceptions rather than as an empty list.
            var result = await _http.GetFromJsonAsync<List<GetAnnouncementDTO>>("api/announcement/get-all-announcement");



            // A JSON null body keeps the previously cached list, which is then returned.
            if (result != null)
            {
                Announcements = result;
            }

            return Announcements;
        }


        public async Task<GetAnnouncementDTO> GetSingleAnnouncement(int Id)
        {
            var response = await _http.GetAsync($"api/announcement/{Id}");

            // Only 404 maps to null; any other status, failing or not, goes on to parse the body
            // as an announcement.
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<GetAnnouncementDTO>();
        }

    }
}
