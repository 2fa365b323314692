/*
 * Shows a confirmation dialog that can also collect a rejection reason. The caller passes a
 * message, a button label and colour, and a purchase order, a payment, or both. For each of those
 * that is non-null, a multi-line reason field is drawn, and typing writes straight into that
 * object's reason property. The confirm button closes the cascaded dialog instance with an Ok
 * result carrying true, while Cancel cancels it, so the caller reads the reason from its own
 * object after the dialog closes.
 */
using PelriRa.Shared.Models.PaymentCycle;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.Dialog
{
    public class RejectWithReasonDialog : ComponentBase
    {

        
        /// <summary>
        /// Receives the instance from the dialog host that opened this component; Submit and Cancel
        /// both act on it, and that is how the caller gets the result.
        /// </summary>
        [CascadingParameter] MudDialogInstance MudDialog { get; set; } = new();
        [Parameter] public Color Color { get; set; }
        [Parameter] public string ContentText { get; set; } = string.Empty;
        [Parameter] public string ButtonText { get; set; } = string.Empty;
        [Parameter] public MasterPO MasterPO { get; set; }
        [Parameter] public MasterPayment MasterPayment { get; set; }
        /// <summary>
        /// The confirm button is the only caller and always passes true, so an Ok result always
        /// carries true; backing out produces a cancelled result rather than Ok(false).
        /// </summary>
        private void Submit(bool confirmed)
        {
            MudDialog.Close(DialogResult.Ok(confirmed));
        }
        void Cancel() => MudDialog.Cancel();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(2);
                content.AddComponentParameter(3, "Class", "mb-5");
                content.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(5, ContentText)));
                content.CloseComponent();

                // The two reason fields are independent: passing both models shows two fields, and
                // passing neither shows only the message text.
                if (MasterPO != null)
                {
                    content.OpenComponent<MudTextField<string>>(6);
                    content.AddComponentParameter(7, "Label", "Reason");
                    content.AddComponentParameter(8, "Lines", 5);
                    content.AddComponentParameter(9, "Variant", Variant.Outlined);
                    content.AddComponentParameter(10, "Margin", Margin.Dense);
                    content.AddComponentParameter(11, "Value", MasterPO.OrderRejectReason);
                    // The typed text goes into OrderRejectReason on every change, so it stays on the
                    // object even when the user presses Cancel.
                    content.AddComponentParameter(12, "ValueChanged",
                        EventCallback.Factory.Create<string>(this, value => { MasterPO.OrderRejectReason = value; }));
                    content.CloseComponent();
                }

                if (MasterPayment != null)
                {
                    // This field uses its own sequence numbers, distinct from the order field, so
                    // the render tree can tell the two fields apart when only one of them is
                    // present.
                    content.OpenComponent<MudTextField<string>>(13);
                    content.AddComponentParameter(14, "Label", "Reason");
                    content.AddComponentParameter(15, "Lines", 5);
                    content.AddComponentParameter(16, "Variant", Variant.Outlined);
                    content.AddComponentParameter(17, "Margin", Margin.Dense);
                    content.AddComponentParameter(18, "Value", MasterPayment.PaymentRejectReason);
                    // This uses the same write-through binding as the order field, so
                    // PaymentRejectReason is updated on each change, before either button is
                    // pressed.
                    content.AddComponentParameter(19, "ValueChanged",
                        EventCallback.Factory.Create<string>(this, value => { MasterPayment.PaymentRejectReason = value; }));
                    content.CloseComponent();
                }
            }));
            builder.AddAttribute(20, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(21);
                actions.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(23, "ChildContent", (RenderFragment)(text => text.AddContent(24, "Cancel")));
                actions.CloseComponent();
                // Plain whitespace text placed between the two buttons.
                actions.AddMarkupContent(25, "\n        ");
                actions.OpenComponent<MudButton>(26);
                // The Color parameter styles only this confirm button; the Cancel button keeps the
                // default colour.
                actions.AddComponentParameter(27, "Color", Color);
                actions.AddComponentParameter(28, "Variant", Variant.Filled);
                actions.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit(true)));
                actions.AddAttribute(30, "ChildContent", (RenderFragment)(text => text.AddContent(31, ButtonText)));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
