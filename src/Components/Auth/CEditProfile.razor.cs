/*
 * Edits the signed-in user's profile inside a dialog. Each time parameters are set, the profile is
 * fetched again. A file picked by the user is held in FileData until save. Saving uploads that
 * file first, copies any returned URL into the profile, sends the update and then closes the
 * dialog.
 */
using PelriRa.Client.Services.ClientAuthService;
using PelriRa.Client.Services.ClientBlobStorageService;
using PelriRa.Shared.DTOs.AuthDTO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
namespace PelriRa.Client.Components.Auth
{
    [Authorize]
    public partial class CEditProfile : ComponentBase
    {
        [Parameter]
        public EditProfileDTO editProfileDTO { get; set; } = new();


        [Inject] IClientBlobStorageService ClientBlobStorageService { get; set; }

        public IBrowserFile? FileData;


        [Inject] IClientAuthService ClientAuthService { get; set; }

        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; } = new();

        private bool isLoading = false;






        private void Cancel()
        {
            MudDialog.Cancel();
        }

        /// <summary>
        /// A fetched user replaces editProfileDTO, including any value passed in as a parameter. A
        /// null response keeps the current object.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            var response = await ClientAuthService.GetSingleUser();
            if (response is not null)
            {
                editProfileDTO = response;
            }
        }
        private async Task UpdateUser()
        {
            isLoading = true;

            if (FileData is not null)
            {
                var avatarUrl = await ClientBlobStorageService.UploadAvatar(FileData);
                // A null or empty upload result keeps the existing Avatar, so the update still
                // goes through.
                if (!string.IsNullOrEmpty(avatarUrl))
                {
                    editProfileDTO.Avatar = avatarUrl;
                }
            }

            await ClientAuthService.UpdateUser(editProfileDTO);
            // The dialog is closed before isLoading is cleared.
            Cancel();
            isLoading = false;
        }


        private async Task SetImageUrl(string imageUrl)
        {
           editProfileDTO.Avatar = imageUrl;
        }
        public async Task HandleFileDataChanged(IBrowserFile fileData)
        {
            FileData = fileData;
        }





    }
}
