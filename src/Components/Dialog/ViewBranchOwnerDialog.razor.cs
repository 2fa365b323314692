/*
 * Code-behind for a MudBlazor dialog that receives a branch owner's user details and a branch name
 * from its opener, and only closes.
 */
using PelriRa.Shared.Models.Auth;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace PelriRa.Client.Components.Dialog
{
    public partial class ViewBranchOwnerDialog : ComponentBase
    {
        [CascadingParameter] MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();

        [Parameter]
        public UserDetails userDetails { get; set; } = new UserDetails();

        [Parameter]
        public string BranchName { get; set; }

        /// <summary>
        /// Closes through the cascaded dialog instance, so whoever opened the dialog gets a
        /// cancelled result.
        /// </summary>
        private void Cancel() => MudDialog.Cancel();
    }
}
