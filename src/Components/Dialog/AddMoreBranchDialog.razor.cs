/*
 * Collects a new branch for a user, checks it, asks for confirmation and then saves it.
 * HandleSubmit marks the form busy and checks name, address, location and start of contract in
 * that order. It stops at the first missing one with a warning snackbar. Once all are present, it
 * opens ApprovalDialog and waits for the answer. Only a true answer calls AddMoreFranchiseBranch
 * with userId and the DTO, then empties the form. Submitting never closes this dialog; only Cancel
 * does.
 */
using PelriRa.Client.Services.ClientBranchService;
using PelriRa.Shared.DTOs.FranchiseeDTO;
using MudBlazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace PelriRa.Client.Components.Dialog
{      
    [Authorize]
    public partial class AddMoreBranchDialog
    {

        [Inject]
        private IDialogService DialogService { get; set; }
        [Inject]
        private ISnackbar Snackbar { get; set; }
        [Inject]
        private IClientBranchService ClientBranchService { get; set; }
       
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();
        [Parameter]
        public string ContentText { get; set; } = string.Empty;
        [Parameter]
        public string ButtonText { get; set; } = string.Empty;
        [Parameter]
        public MudBlazor.Color Color { set; get; }
        /// <summary>
        /// The user the branch is added for, passed unchanged to AddMoreFranchiseBranch.
        /// </summary>
        [Parameter]
        public Guid userId { get; set; }
     
        [Parameter]
        public AddMoreBranchDTO branchDTO { get; set; } = new AddMoreBranchDTO();

        public bool isLoading;
        public bool loadingProgress;
        private List<string> branchNames = new List<string>();

     
        private void Cancel() => MudDialog.Cancel();
      
        protected override void OnInitialized()
        {
            loadingProgress = true;
         
            loadingProgress = false;
        }


        private async Task HandleSubmit()
        {
            // Both flags are set before validation, so each early return below clears them again
            // or the form would stay busy.
            loadingProgress = true;
            isLoading = true;

            if (string.IsNullOrEmpty(branchDTO.BranchName))
            {
                loadingProgress = false;
                isLoading = false;
                // Every warning uses the same timing: 200 ms to appear, 2500 ms visible, 400 ms to
                // hide.
                Snackbar.Add("Branch name is required.", Severity.Warning, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                }, "");
                return;
            }

            if (string.IsNullOrEmpty(branchDTO.BranchAddress))
            {
                loadingProgress = false;
                isLoading = false;
                Snackbar.Add("Branch address is required.", Severity.Warning, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                }, "");
                return;
            }

            if (string.IsNullOrEmpty(branchDTO.BranchLocation))
            {
                loadingProgress = false;
                isLoading = false;
                Snackbar.Add("Branch location is required.", Severity.Warning, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                }, "");
                return;
            }

            // Only null is rejected; any date is accepted.
            if (branchDTO.StartOfContract is null)
            {
                loadingProgress = false;
                isLoading = false;
                Snackbar.Add("Start of contract is required.", Severity.Warning, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                }, "");
                return;
            }

            // These keys match ApprovalDialog's parameter names, which is how the values reach it.
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure you want add this branch?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", Color.Success);

            // Awaiting Result holds the submit until the user answers or cancels the confirmation.
            var result = await DialogService.Show<ApprovalDialog>("Confirmation", parameters).Result;

            // A cancel carries no bool and Submit(false) carries false, so both skip the save.
            if (result.Data is bool isApproved && isApproved is true)
            {
                await ClientBranchService.AddMoreFranchiseBranch(userId, branchDTO);

                // A fresh DTO empties the bound form for the next branch; a declined confirmation
                // keeps the entered values.
                branchDTO = new AddMoreBranchDTO();
            }

            // Cleared only after the save has finished, so SUBMIT cannot send the branch again
            // meanwhile; this also covers the declined or cancelled path.
            loadingProgress = false;
            isLoading = false;
        }
    }
}
