/*
 * Code-behind for a MudBlazor dialog given a list of branches, closed only by cancelling.
 */
using PelriRa.Shared.Models.Franchise;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace PelriRa.Client.Components.Dialog
{
    public partial class ViewBranches : ComponentBase
    {
        [CascadingParameter] MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();
        /// <summary>
        /// Defaults to an empty list, so the view has a non-null collection when none is passed.
        /// </summary>
        [Parameter] public List<Branch> Branches { get; set; } = new List<Branch>();

        private void Cancel() => MudDialog.Cancel();
    }
}
