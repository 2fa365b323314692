/*
 * Shows a read-only proof of payment for one purchase order inside a MudBlazor dialog. On
 * initialization it fetches the order's items through the injected PO service, picks the item
 * whose MasterPOId matches poId, and keeps that payment's image path in PaymentImage. The
 * hand-written render tree then draws a header and the image at one of two sizes, chosen by screen
 * breakpoint. When items exist, it also shows the shipping fee and comments taken from the first
 * item's payment. Cancel and the close button both end the dialog through the cascaded
 * MudDialogInstance.
 */
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Services.ClientMasterPOService;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.PaymentCycle;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Components.Dialog
{
    public partial class ProofOfPaymentDialog : ComponentBase
    {
        /// <summary>
        /// Supplied by the enclosing MudBlazor dialog. The initial instance is replaced when the
        /// cascade provides one, and Cancel and the close button both act on it.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();

        [Inject]
        private IClientMasterPOService ClientMasterPOService { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Image source for both size variants. It stays empty until initialization finds a
        /// matching payment, so the first render draws the images with an empty Src.
        /// </summary>
        private string PaymentImage = string.Empty;
        /// <summary>
        /// Purchase order id used both to fetch the items and to pick the item whose payment image
        /// is shown.
        /// </summary>
        [Parameter] public int poId { get; set; }
        /// <summary>
        /// Empty until the service call returns. BuildRenderTree reads it directly, so the empty
        /// default lets the first render run without data.
        /// </summary>
        private List<POitem> POItemList = new List<POitem>();
        private void Cancel()
        {
            MudDialog.Cancel();
        }

        protected override async Task OnInitializedAsync()
        {
            // Blazor renders the component once before this await finishes, so the view first
            // appears without image or fields and is drawn again after the items arrive.
            POItemList = await ClientMasterPOService.GetSinglePOItems(poId);
            POitem paymentItem = POItemList.FirstOrDefault(x => x.MasterPOId == poId);
            // Each ?. link and the ?? fallback turn a missing item, order or payment into an empty
            // string. For example, when no item has MasterPOId equal to poId, PaymentImage becomes
            // "".
            PaymentImage = paymentItem?.MasterPO?.MasterPayment?.PaymentImage ?? string.Empty;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so Blazor's diff can match frames between
            // renders, and any added frame needs its own unique number.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "text-start");
            builder.OpenComponent<MudText>(2);
            builder.AddComponentParameter(3, "Typo", Typo.h4);
            builder.AddComponentParameter(4, "Style", "font-size: 14px!important; font-weight: 600!important; letter-spacing: .2px!important; border-bottom: 1px solid #E4E7EF; padding-bottom: 20px; margin-bottom: 35px;");
            builder.AddComponentParameter(5, "Class", "");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudImage>(7);
                header.AddComponentParameter(8, "Style", "height:23px; width:23px; margin-bottom: 4px;");
                header.AddComponentParameter(9, "Class", "mr-1");
                header.AddComponentParameter(10, "Src", "images/form_tables_imgs/gallery.png");
                header.CloseComponent();
                header.AddMarkupContent(11, "\n        PROOF OF PAYMENT \n    ");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(12, "\n\n");

            builder.OpenComponent<MudPaper>(13);
            builder.AddComponentParameter(14, "Class", "pt-2 pb-4 d-flex justify-center");
            builder.AddComponentParameter(15, "Elevation", 0);
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(17, "div");
                content.AddAttribute(18, "class", "d-flex flex-column");

                // With Invert set, MudHidden shows its content only at the given breakpoint. The
                // 400x490 image appears on small screens and up, and the 270x470 one below appears
                // only on extra-small screens.
                content.OpenComponent<MudHidden>(19);
                content.AddComponentParameter(20, "Breakpoint", Breakpoint.SmAndUp);
                content.AddComponentParameter(21, "Invert", true);
                content.AddAttribute(22, "ChildContent", (RenderFragment)(large =>
                {
                    large.OpenComponent<MudImage>(23);
                    large.AddComponentParameter(24, "Src", PaymentImage);
                    large.AddComponentParameter(25, "Width", (int?)400);
                    large.AddComponentParameter(26, "Height", (int?)490);
                    large.AddComponentParameter(27, "Fluid", true);
                    large.AddComponentParameter(28, "Elevation", 0);
                    large.AddComponentParameter(29, "Class", "rounded mt-n2 mb-0");
                    large.CloseComponent();
                }));
                content.CloseComponent();
                content.AddMarkupContent(30, " \n        ");

                content.OpenComponent<MudHidden>(31);
                content.AddComponentParameter(32, "Breakpoint", Breakpoint.Xs);
                content.AddComponentParameter(33, "Invert", true);
                content.AddAttribute(34, "ChildContent", (RenderFragment)(small =>
                {
                    small.OpenComponent<MudImage>(35);
                    small.AddComponentParameter(36, "Src", PaymentImage);
                    small.AddComponentParameter(37, "Width", (int?)270);
                    small.AddComponentParameter(38, "Height", (int?)470);
                    small.AddComponentParameter(39, "Fluid", true);
                    small.AddComponentParameter(40, "Elevation", 0);
                    small.AddComponentParameter(41, "Class", "rounded mt-n2 mb-0");
                    small.CloseComponent();
                }));
                content.CloseComponent();

                // The shipping fee and comments come from the first item in the list, not from the
                // poId-matched item used for the image. The whole block is skipped while the list
                // is empty.
                POitem firstItem = POItemList.FirstOrDefault();
                if (firstItem != null)
                {
                    // Pickup orders have no shipping, so the fee field is rendered only for other
                    // delivery methods.
                    if (firstItem.MasterPO.DeliveryMethod != DeliveryMethod.Pickup)
                    {
                        content.OpenComponent<MudTextField<decimal>>(42);
                        content.AddComponentParameter(43, "Label", "Shipping Fee");
                        content.AddComponentParameter(44, "Class", "mt-6");
                        content.AddComponentParameter(45, "InputType", InputType.Text);
                        content.AddComponentParameter(46, "Variant", Variant.Outlined);
                        content.AddComponentParameter(47, "Margin", Margin.Dense);
                        content.AddComponentParameter(48, "ReadOnly", true);
                        content.AddComponentParameter(49, "Value", firstItem.MasterPO.MasterPayment.ShippingFee);
                        // The field is read-only, but any value it raises is written straight back
                        // onto the first item's payment model.
                        content.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value =>
                        {
                            firstItem.MasterPO.MasterPayment.ShippingFee = value;
                        }));
                        content.CloseComponent();
                    }

                    content.OpenComponent<MudTextField<string>>(51);
                    content.AddComponentParameter(52, "Label", "Comments");
                    content.AddComponentParameter(53, "Lines", 5);
                    content.AddComponentParameter(54, "Class", "mt-5");
                    content.AddComponentParameter(55, "InputType", InputType.Text);
                    content.AddComponentParameter(56, "Variant", Variant.Outlined);
                    content.AddComponentParameter(57, "Margin", Margin.Dense);
                    content.AddComponentParameter(58, "ReadOnly", true);
                    content.AddComponentParameter(59, "Value", firstItem.MasterPO.MasterPayment.Description);
                    content.AddComponentParameter(60, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
                    {
                        firstItem.MasterPO.MasterPayment.Description = value;
                    }));
                    content.CloseComponent();
                }

                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(61, "\n\n ");

            builder.OpenComponent<CloseButton>(62);
            // Closing here cancels the dialog rather than returning a result, the same as Cancel.
            builder.AddComponentParameter(63, "OnClick", EventCallback.Factory.Create(this, MudDialog.Cancel));
            builder.AddComponentParameter(64, "classText", "mt-2 mb-2");
            builder.CloseComponent();
        }
    }
}
