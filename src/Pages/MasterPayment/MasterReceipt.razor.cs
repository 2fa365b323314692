/*
 * Shows a receipt page for the purchase order whose id is in the route: branch details, buyer
 * contact details, the uploaded proof-of-payment image and the payment's shipping fee and
 * comments. OnInitializedAsync fetches the order's PO items and keeps the matching item's order,
 * payment and image in fields. BuildRenderTree reads those fields and the item list, and draws
 * nothing until a matching item exists. Approve and reject buttons appear only while the order and
 * invoice are approved and the payment is pending. Each button opens a confirmation dialog and
 * calls the payment service only when the dialog returns true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientMasterPaymentService;
using PelriRa.Client.Services.ClientMasterPOService;
using PelriRa.Client.Utilities;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.PaymentCycle;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Pages.MasterPayment
{
    using MasterPO = PelriRa.Shared.Models.PaymentCycle.MasterPO;
    /// <summary>
    /// The int constraint lets only integer segments reach this page, and the segment is bound to
    /// Id.
    /// </summary>
    [Route("/Receipt/{id:int}")]
    public class MasterReceipt : ComponentBase
    {
        [Parameter]
        public int Id { get; set; }

        [Inject]
        private IClientMasterPaymentService ClientMasterPaymentService { get; set; }

        [Inject]
        private ModifiedSnackBar ModifiedSnackBar { get; set; }

        [Inject]
        private IDialogService DialogService { get; set; }

        [Inject]
        private IClientMasterPOService ClientMasterPOService { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// When no ancestor cascades a value of this type, the initializer instance is kept.
        /// </summary>
        [CascadingParameter]
        private ValueCallBackContainer<string> ValueCallBackContainer { get; set; } = new ValueCallBackContainer<string>();

        /// <summary>
        /// The loaded order, whose approval statuses decide whether the approve and reject buttons
        /// render.
        /// </summary>
        private MasterPO masterPO = new MasterPO();
        /// <summary>
        /// Image source for both proof-of-payment images; it stays empty until loading finds a
        /// matching item.
        /// </summary>
        private string PaymentImage = string.Empty;
        /// <summary>
        /// All PO items returned for Id. Render takes both the item matching Id and the first
        /// element from this list.
        /// </summary>
        private List<POitem> POItemList = new List<POitem>();
        private List<MasterPO> MasterPOs = new List<MasterPO>();
        private PelriRa.Shared.Models.PaymentCycle.MasterPayment singleMasterPayments = new PelriRa.Shared.Models.PaymentCycle.MasterPayment();
        /// <summary>
        /// The payment handed to the reject dialog and, on confirmation, to the service. After
        /// loading it is the same object as masterPO.MasterPayment.
        /// </summary>
        private PelriRa.Shared.Models.PaymentCycle.MasterPayment paymentItem = new PelriRa.Shared.Models.PaymentCycle.MasterPayment();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // If the fetch in OnInitializedAsync is still pending, ComponentBase renders once
            // while waiting, with this list still empty, so that render outputs nothing. The
            // render after loading then finds the item.
            var item = POItemList.FirstOrDefault(x => x.MasterPOId == Id);
            if (item == null)
            {
                return;
            }
            // Taken from the first element regardless of its MasterPOId. It supplies the delivery
            // method, shipping fee and comments below, while item supplies the branch and buyer
            // details.
            var firstItem = POItemList.FirstOrDefault();

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "text-start pa-5 pa-sm-5 mb-4");
            builder.OpenComponent<MudItem>(2);
            builder.AddComponentParameter(3, "xs", 12);
            builder.AddComponentParameter(4, "md", 12);
            // Each nested RenderFragment gets its own builder, so its frames are written to that
            // builder and opened and closed inside the lambda.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(6);
                content.AddComponentParameter(7, "Typo", Typo.h4);
                content.AddComponentParameter(8, "Class", "mb-6");
                content.AddComponentParameter(9, "Style", "font-size: 19px!important;");
                content.AddAttribute(10, "ChildContent", (RenderFragment)(title =>
                {
                    title.AddContent(11, "Invoice # ");
                    // Id is an int written as text, so an id of 42 gives the title "Invoice # 42".
                    title.AddContent(12, Id);
                }));
                content.CloseComponent();
                // These markup strings only carry the whitespace between elements.
                content.AddMarkupContent(13, "\n        ");
                content.OpenComponent<MudDivider>(14);
                content.AddComponentParameter(15, "Class", "mb-2");
                content.AddComponentParameter(16, "Style", "border-bottom: 1px solid #738CAF");
                content.CloseComponent();
                content.AddMarkupContent(17, "\n\n        ");
                content.AddMarkupContent(18, "<span class=\"order-text\" style=\"font-weight: 600!important; color: #4A5C83!important;\">\n            Branch Details\n        </span>\n\n        ");

                content.OpenElement(19, "div");
                content.AddAttribute(20, "class", "d-flex justify-content-between mt-4 mb-3");
                content.AddMarkupContent(21, "<span class=\"order-text\" style=\"font-weight: 500!important; color: #929FAD!important;\">\n                Branch ID :\n            </span>\n            ");
                content.OpenElement(22, "span");
                content.AddAttribute(23, "class", "order-text");
                content.AddAttribute(24, "style", " font-weight: 600!important; ");
                // Branch rows read straight through item.MasterPO.Branch, so the loaded item must
                // include its branch.
                content.AddContent(25, item.MasterPO.Branch.Id);
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(26, "\n\n        ");

                content.OpenElement(27, "div");
                content.AddAttribute(28, "class", "d-flex justify-content-between mb-3");
                content.AddMarkupContent(29, "<span class=\"order-text\" style=\"font-weight: 500!important; color: #929FAD!important;\">\n                Branch Name :\n            </span>\n            ");
                content.OpenElement(30, "span");
                content.AddAttribute(31, "class", "order-text");
                content.AddAttribute(32, "style", " font-weight: 600!important;");
                content.AddContent(33, item.MasterPO.Branch.BranchName);
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(34, "\n\n        ");

                content.OpenElement(35, "div");
                content.AddAttribute(36, "class", "d-flex justify-content-between mb-3");
                content.AddMarkupContent(37, "<span class=\"order-text\" style=\"font-weight: 500!important; color: #929FAD!important;\">\n                Location :\n            </span>\n            ");
                content.OpenElement(38, "span");
                content.AddAttribute(39, "class", "order-text");
                content.AddAttribute(40, "style", " font-weight: 600!important;");
                content.AddContent(41, item.MasterPO.Branch.BranchLocation);
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(42, "\n\n    ");

                content.OpenComponent<MudDivider>(43);
                content.AddComponentParameter(44, "Class", "mb-5 mt-5");
                content.AddComponentParameter(45, "Style", "border-bottom: 1px solid #738CAF");
                content.CloseComponent();
                content.AddMarkupContent(46, "\n\n        ");
                content.AddMarkupContent(47, "<span class=\"order-text\" style=\"font-weight: 600!important; color: #4A5C83!important;\">\n            Buyer Details\n        </span>\n\n        ");

                content.OpenElement(48, "div");
                content.AddAttribute(49, "class", "d-flex justify-content-between mt-4 mb-3");
                content.AddMarkupContent(50, "<span class=\"order-text\" style=\"font-weight: 500!important; color: #929FAD!important;\"><i class=\"fa-solid fa-user pr-2\"></i> Name :\n            </span>\n            ");
                content.OpenElement(51, "span");
                content.AddAttribute(52, "class", "order-text");
                content.AddAttribute(53, "style", " font-weight: 600!important; ");
                // Buyer rows assume the branch's franchisee, its user details and, for the email,
                // its User are all loaded.
                content.AddContent(54, item.MasterPO.Branch.Franchisee.UserDetails.UserFirstName);
                // The whitespace between the first and last name keeps the two from running
                // together.
                content.AddMarkupContent(55, "\n                ");
                content.AddContent(56, item.MasterPO.Branch.Franchisee.UserDetails.UserLastName);
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(57, "\n\n        ");

                content.OpenElement(58, "div");
                content.AddAttribute(59, "class", "d-flex justify-content-between mt-4 mb-3");
                content.AddMarkupContent(60, "<span class=\"order-text\" style=\"font-weight: 500!important; color: #929FAD!important;\"><i class=\"fa-solid fa-phone pr-2\"></i> Contact :\n            </span>\n            ");
                content.OpenElement(61, "span");
                content.AddAttribute(62, "class", "order-text");
                content.AddAttribute(63, "style", " font-weight: 600!important; ");
                // The phone number follows a "+ " prefix, so a stored value of 15551234 displays
                // as "+ 15551234".
                content.AddMarkupContent(64, "\n                + ");
                content.AddContent(65, item.MasterPO.Branch.Franchisee.UserDetails.UserPhone);
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(66, "\n\n        ");

                content.OpenElement(67, "div");
                content.AddAttribute(68, "class", "d-flex justify-content-between mt-4 mb-3");
                content.AddMarkupContent(69, "<span class=\"order-text\" style=\"font-weight: 500!important; color: #929FAD!important;\"><i class=\"fa-solid fa-envelope pr-2\"></i> Email :\n            </span>\n            ");
                content.OpenElement(70, "span");
                content.AddAttribute(71, "class", "order-text");
                content.AddAttribute(72, "style", " font-weight: 600!important;");
                content.AddContent(73, item.MasterPO.Branch.Franchisee.UserDetails.User.Email);
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(74, "\n\n        ");

                content.OpenComponent<MudText>(75);
                content.AddComponentParameter(76, "Typo", Typo.h4);
                content.AddComponentParameter(77, "Style", "font-size: 14px!important; font-weight: 600!important; letter-spacing: .2px!important; border-bottom: 1px solid #E4E7EF; padding-bottom: 20px; margin-bottom: 35px;");
                content.AddComponentParameter(78, "Class", "");
                content.AddAttribute(79, "ChildContent", (RenderFragment)(proof =>
                {
                    proof.OpenComponent<MudImage>(80);
                    proof.AddComponentParameter(81, "Style", "height:23px; width:23px; margin-bottom: 4px;");
                    proof.AddComponentParameter(82, "Class", "mr-1");
                    proof.AddComponentParameter(83, "Src", "images/form_tables_imgs/gallery.png");
                    proof.CloseComponent();
                    proof.AddMarkupContent(84, "\n            PROOF OF PAYMENT\n");
                    // All three checks must pass. Order Approved, invoice Approved and payment
                    // Pending shows both buttons; any other payment status, or an invoice still
                    // Pending, shows neither. masterPO.MasterPayment must be non-null here.
                    if (masterPO.OrderApprovalStatus == ApprovalStatus.Approved
                        && masterPO.InvoiceApprovalStatus == ApprovalStatus.Approved
                        && masterPO.MasterPayment.PaymentApproval == ApprovalStatus.Pending)
                    {
                        proof.OpenComponent<ApproveButton>(85);
                        // Both callbacks use this page as receiver, so the page re-renders after
                        // the handler finishes. Each passes the route Id to its handler.
                        proof.AddComponentParameter(86, "OnClick", EventCallback.Factory.Create(this, () => ApprovePayment(Id)));
                        proof.CloseComponent();
                        proof.AddMarkupContent(87, "\n                ");
                        proof.OpenComponent<RejectButton>(88);
                        proof.AddComponentParameter(89, "OnClick", EventCallback.Factory.Create(this, () => RejectPayment(Id)));
                        proof.CloseComponent();
                    }
                }));
                content.CloseComponent();
                content.AddMarkupContent(90, "\n\n        ");

                content.OpenComponent<MudPaper>(91);
                content.AddComponentParameter(92, "Class", "pt-2 pb-4 d-flex justify-center");
                content.AddComponentParameter(93, "Elevation", 0);
                content.AddAttribute(94, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenElement(95, "div");
                    paper.AddAttribute(96, "class", "d-flex flex-column");

                    // MudHidden with Invert shows its content only at the given breakpoint. This
                    // one shows at small screens and up and the next only at extra-small, so just
                    // one of the two image sizes is visible at a time.
                    paper.OpenComponent<MudHidden>(97);
                    paper.AddComponentParameter(98, "Breakpoint", Breakpoint.SmAndUp);
                    paper.AddComponentParameter(99, "Invert", true);
                    paper.AddAttribute(100, "ChildContent", (RenderFragment)(large =>
                    {
                        large.OpenComponent<MudImage>(101);
                        // The larger version is 400 by 490; Fluid lets it scale down within its
                        // container.
                        large.AddComponentParameter(102, "Src", PaymentImage);
                        large.AddComponentParameter(103, "Width", (int?)400);
                        large.AddComponentParameter(104, "Height", (int?)490);
                        large.AddComponentParameter(105, "Fluid", true);
                        large.AddComponentParameter(106, "Elevation", 0);
                        large.AddComponentParameter(107, "Class", "rounded mt-n2 mb-0");
                        large.CloseComponent();
                    }));
                    paper.CloseComponent();
                    paper.AddMarkupContent(108, "\n\n                 ");

                    paper.OpenComponent<MudHidden>(109);
                    paper.AddComponentParameter(110, "Breakpoint", Breakpoint.Xs);
                    paper.AddComponentParameter(111, "Invert", true);
                    paper.AddAttribute(112, "ChildContent", (RenderFragment)(small =>
                    {
                        // The extra-small version uses the same image at 270 by 470.
                        small.OpenComponent<MudImage>(113);
                        small.AddComponentParameter(114, "Src", PaymentImage);
                        small.AddComponentParameter(115, "Width", (int?)270);
                        small.AddComponentParameter(116, "Height", (int?)470);
                        small.AddComponentParameter(117, "Fluid", true);
                        small.AddComponentParameter(118, "Elevation", 0);
                        small.AddComponentParameter(119, "Class", "rounded mt-n2 mb-0");
                        small.CloseComponent();
                    }));
                    paper.CloseComponent();

                    // The fee field is added only for delivery methods other than Pickup, and that
                    // decision uses firstItem, not item.
                    if (firstItem.MasterPO.DeliveryMethod != DeliveryMethod.Pickup)
                    {
                        paper.OpenComponent<MudTextField<decimal>>(120);
                        paper.AddComponentParameter(121, "Label", "Shipping Fee");
                        paper.AddComponentParameter(122, "Class", "mt-6");
                        paper.AddComponentParameter(123, "InputType", InputType.Text);
                        paper.AddComponentParameter(124, "Variant", Variant.Outlined);
                        paper.AddComponentParameter(125, "Margin", Margin.Dense);
                        // ReadOnly keeps the user from editing; ValueChanged would store any
                        // change back on firstItem's payment.
                        paper.AddComponentParameter(126, "ReadOnly", true);
                        paper.AddComponentParameter(127, "Value", firstItem.MasterPO.MasterPayment.ShippingFee);
                        paper.AddComponentParameter(128, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => firstItem.MasterPO.MasterPayment.ShippingFee = value));
                        paper.CloseComponent();
                    }

                    paper.OpenComponent<MudTextField<string>>(129);
                    paper.AddComponentParameter(130, "Label", "Comments");
                    // Shows the payment's description over five lines, read only like the fee.
                    paper.AddComponentParameter(131, "Lines", 5);
                    paper.AddComponentParameter(132, "Class", "mt-5");
                    paper.AddComponentParameter(133, "InputType", InputType.Text);
                    paper.AddComponentParameter(134, "Variant", Variant.Outlined);
                    paper.AddComponentParameter(135, "Margin", Margin.Dense);
                    paper.AddComponentParameter(136, "ReadOnly", true);
                    paper.AddComponentParameter(137, "Value", firstItem.MasterPO.MasterPayment.Description);
                    paper.AddComponentParameter(138, "ValueChanged", EventCallback.Factory.Create<string>(this, value => firstItem.MasterPO.MasterPayment.Description = value));
                    paper.CloseComponent();

                    paper.CloseElement();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs after Id is set from the route. The fields it sets are the ones render reads.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Replaces the empty initial list with the order's PO items; the lookup below expects
            // a non-null list.
            POItemList = await ClientMasterPOService.GetSinglePOItems(Id);
            var item = POItemList.FirstOrDefault(x => x.MasterPOId == Id);
            // When the order has no matching item, the image, masterPO and paymentItem keep their
            // empty defaults, and render shows nothing.
            if (item == null)
            {
                return;
            }
            PaymentImage = item.MasterPO.MasterPayment.PaymentImage;
            // Both fields keep references to the loaded objects, so paymentItem and
            // masterPO.MasterPayment are one instance.
            masterPO = item.MasterPO;
            paymentItem = masterPO.MasterPayment;
        }

        /// <summary>
        /// Opens an ApprovalDialog and approves the payment for the given id only when the dialog
        /// closes with Data equal to true. Cancelling, or any other result, leaves the payment
        /// unchanged.
        /// </summary>
        private async Task ApprovePayment(int Id)
        {
            // The keys must match parameter names on the dialog component, since MudBlazor assigns
            // them by name.
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure you want approve this payment?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", Color.Success);

            // Show opens the dialog at once, and awaiting Result waits until it is closed.
            var result = await DialogService.Show<ApprovalDialog>("Approve Payment", parameters).Result;
            // The pattern match fails for null, non-bool or false data, so only an explicit true
            // continues.
            if (result.Data is bool confirmed && confirmed)
            {
                await ClientMasterPaymentService.ApprovedPayment(Id);
            }
        }

        /// <summary>
        /// Follows the same confirmation flow as ApprovePayment, but uses RejectWithReasonDialog
        /// and also passes in the page's payment object.
        /// </summary>
        private async Task RejectPayment(int Id)
        {
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure you want reject this payment?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", Color.Error);
            // The dialog receives the same payment instance that is later sent to the service, so
            // any values the dialog sets on it travel with the request.
            parameters.Add("MasterPayment", paymentItem);

            var result = await DialogService.Show<RejectWithReasonDialog>("Reject Payment", parameters).Result;
            if (result.Data is bool confirmed && confirmed)
            {
                // A null payment shows an error snackbar instead of calling the service.
                if (paymentItem != null)
                {
                    // singleMasterPayments becomes the same instance as paymentItem before it is
                    // sent.
                    singleMasterPayments = paymentItem;
                    await ClientMasterPaymentService.RejectPayment(Id, singleMasterPayments);
                }
                else
                {
                    ModifiedSnackBar.ShowMessage("Failed to Reject Payment", Severity.Error, null);
                }
            }
        }
    }
}
