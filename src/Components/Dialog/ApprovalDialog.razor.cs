/*
 * Asks the user to confirm and reports the answer to the caller that opened it. Submit closes with
 * an Ok result holding the chosen bool, and Cancel closes with a cancelled result.
 */
using MudBlazor;
using Microsoft.AspNetCore.Components;

namespace PelriRa.Client.Components.Dialog
{
    public partial class ApprovalDialog
	{
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();

        [Parameter] public string ContentText { get; set; } = string.Empty;
        [Parameter] public string ButtonText { get; set; } = string.Empty;
        [Parameter] public Color Color { set; get; }

        private void Submit(bool confirmed) => MudDialog.Close(DialogResult.Ok(confirmed));
        private void Cancel() => MudDialog.Cancel();
    }
}
