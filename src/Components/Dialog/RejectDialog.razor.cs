/*
 * Asks the user to confirm an action in a MudBlazor dialog, showing the ContentText message and
 * two buttons. The Cancel button dismisses the cascaded dialog instance as cancelled. The confirm
 * button, labelled ButtonText and coloured by Color, closes the dialog with an Ok result carrying
 * true.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.Dialog
{
    public partial class RejectDialog : ComponentBase
    {

        [Parameter]
        public Color Color { get; set; } = new();

        [Parameter]
        public string ContentText { get; set; } = string.Empty;

        [Parameter]
        public string ButtonText { get; set; } = string.Empty;

        [CascadingParameter] 
        private MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();

        /// <summary>
        /// The caller awaiting the dialog receives DialogResult.Ok with the boolean as its data.
        /// Only the confirm button calls this, and always with true.
        /// </summary>
        void Submit(bool confirmed) => MudDialog.Close(DialogResult.Ok(confirmed));

        /// <summary>
        /// A cancelled result lets callers tell a dismissal apart from a confirmation.
        /// </summary>
        void Cancel() => MudDialog.Cancel();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The message goes into the DialogContent slot and both buttons into DialogActions.
            // The markup string between the buttons is only whitespace.
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(2);
                content.AddAttribute(3, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(4, ContentText);
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(5, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(6);
                actions.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(8, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(9, "Cancel");
                }));
                actions.CloseComponent();
                actions.AddMarkupContent(10, "\n        ");

                actions.OpenComponent<MudButton>(11);
                actions.AddComponentParameter(12, "Color", Color);
                actions.AddComponentParameter(13, "Variant", Variant.Filled);
                actions.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(true)));
                actions.AddAttribute(15, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(16, ButtonText);
                }));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

    }


}
