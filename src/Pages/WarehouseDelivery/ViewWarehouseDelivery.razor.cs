/*
 * Shows one warehouse delivery, read-only, inside a MudBlazor dialog. Whenever parameters are set,
 * OnParametersSetAsync fetches every item of delivery Id into deliveryList and raises
 * loadingProgress while it runs. BuildRenderTree reads that shared state: it shows only a progress
 * bar while loading, then the delivery's header fields, a table of the loaded items, receipt and
 * proof images, and a close button that cancels the dialog. The render tree is built by hand, so
 * each element, component and attribute carries a fixed sequence number.
 */
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Progress;
using PelriRa.Client.Services.ClientWarehouseService;
using PelriRa.Client.Utilities;
using PelriRa.Shared.Models.Warehouse;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Pages.WarehouseDelivery
{
    /// <summary>
    /// The component is reachable only by users who hold at least one of the two listed roles.
    /// </summary>
    [Authorize(Roles = "POWERUSER, WAREHOUSE_ADMIN")]
    public class ViewWarehouseDelivery : ComponentBase
    {
        /// <summary>
        /// Parameters
        /// </summary>
        [Parameter] public int? Id { get; set; }
        [Inject] ModifiedSnackBar? ModifiedSnackBar { get; set; }
        /// <summary>
        /// Supplies the delivery items. OnParametersSetAsync calls it through a null-forgiving
        /// operator, so injection must have set it before the first parameter set.
        /// </summary>
        [Inject] IClientWarehouseService? ClientWarehouseService { get; set; }
        /// <summary>
        /// A dialog host cascades its own instance here and replaces the default object. Cancel and
        /// the close button both act on whatever instance is present when they run.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();
        /// <summary>
        /// Components
        /// </summary>
        List<WarehouseDeliveryItem> deliveryList = new List<WarehouseDeliveryItem>();
        /// <summary>
        /// Placeholder for the Notes field when the delivery's Description is exactly "". It is a
        /// field rather than a constant because the Notes field's ValueChanged callback assigns to
        /// it.
        /// </summary>
        private string NoNotes = "No Given Notes";
        /// <summary>
        /// Starts true, so the first render, which happens before any data arrives, shows only the
        /// progress bar.
        /// </summary>
        private bool loadingProgress = true;

        /// <summary>
        /// Global style overrides for MudBlazor typography and input classes. They are emitted as
        /// raw markup at the top of every render, including while loading, so they affect every
        /// matching element on the page.
        /// </summary>
        private const string PageStyles = """
            <style>
                    .mud-typography-subtitle2 {
                        font-family: 'Poppins' !important;
                        font-weight: 400 !important;
                        letter-spacing: .1px !important;
                        font-size: 13px !important;
                        color: #5F6E85 !important;
                        text-transform: uppercase !important;
                    }

                    .mud-input-control > .mud-input-control-input-container > .mud-input-label.mud-input-label-inputcontrol {
                        font-size: 19px !important;
                        letter-spacing: -.2px !important;
                        font-family: 'Poppins' !important;
                        color: #929FAD !important;
                        font-weight: 500 !important;
                        text-transform: uppercase !important;
                    }

                    .mud-input > textarea.mud-input-root.mud-input-root-margin-dense,
                    .mud-input > input.mud-input-root.mud-input-root-margin-dense, div.mud-input-slot.mud-input-root.mud-input-root-margin-dense {
                        color: #42546A !important;
                        padding-bottom: 5px !important;
                        font-family: 'Poppins' !important;
                        padding-top: 12px !important;
                        font-size: 15px !important;
                        font-weight: 400 !important;
                    }

                    .mud-input-control > .mud-input-control-input-container > div.mud-input.mud-input-text {
                        border-bottom: 1px solid #F3F8FF !important;
                    }
                </style>
            """;

        /// <summary>
        /// Shared heading style for the details and summary sections. The images heading inlines
        /// the same style with a larger bottom margin, 35px instead of 25px.
        /// </summary>
        private const string SectionTitleStyle = "font-size: 14px!important; font-weight: 600!important; letter-spacing: .2px!important; border-bottom: 1px solid #E4E7EF; padding-bottom: 20px; margin-bottom: 25px;";
        private const string SectionBoxStyle = "border: 1px solid #E4E7EF; border-radius: 12px;";
        /// <summary>
        /// Relative image path used for both the receipt and proof slots when the delivery's URL is
        /// null or empty.
        /// </summary>
        private const string NoImageSrc = "images/form_tables_imgs/noimg.jpg";

        /// <summary>
        /// Runs on first load and again whenever the parent supplies parameters. Blazor renders
        /// once after the first incomplete await and again when the method finishes, so the
        /// progress bar shows while the fetch is pending.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // Set again on every parameter change, so a reload for a new Id hides the previous
            // delivery's content behind the progress bar.
            loadingProgress = true;
            // Id must be set by the caller, because Id!.Value throws InvalidOperationException
            // when Id is null. Every item returned for that Id fills the table, and the header
            // fields come from the matching item.
            var result = await ClientWarehouseService!.GetAllDeliveryItems(Id!.Value);
            // The result replaces the list wholesale. It is assigned before loadingProgress turns
            // false, so the next render never sees the old list with loading finished.
            deliveryList = result!;
            loadingProgress = false;
        }
        /// <summary>
        /// Closes the hosting dialog with a cancelled result, the same action the close button
        /// performs.
        /// </summary>
        private void Cancel()
        {
            MudDialog.Cancel();
        }

        /// <summary>
        /// Sequence numbers are literal constants that increase in source order. Both branches of
        /// each if get their own numbers, so Blazor's diff can match nodes between renders; reusing
        /// or computing them would make it mismatch components.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Every delivery header field below is read from the first loaded item whose
            // WarehouseDeliveryId equals Id. A delivery without such an item shows empty fields
            // and the table's no-records content.
            WarehouseDeliveryItem SelectedItem() => deliveryList.FirstOrDefault(x => x.WarehouseDeliveryId == Id) ?? new() { WarehouseDelivery = new() };

            // Added before the loading check so the styles stay present in both the loading and
            // loaded trees.
            builder.AddMarkupContent(0, PageStyles);
            // While loading, only the styles and the progress bar exist. The early return skips
            // every later node, including the outer div, so no open element is left unclosed.
            if (loadingProgress)
            {
                builder.OpenComponent<ProgressBar>(1);
                builder.CloseComponent();
                return;
            }

            // Outer container for everything after loading. It is closed by the last CloseElement,
            // after the close button.
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "Class", "pa-1 pa-sm-3 pb-5 pb-sm-6 pt-5 pt-sm-8");

            builder.OpenComponent<MudText>(4);
            builder.AddComponentParameter(5, "Typo", Typo.h4);
            builder.AddComponentParameter(6, "Class", "mb-6 mt-n7");
            builder.AddComponentParameter(7, "Style", "font-size: 19px!important;");
            // The title reads "DELIVERY # " followed by Id. For Id 42 it shows "DELIVERY # 42".
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(9, "DELIVERY # ");
                title.AddContent(10, Id);
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudDivider>(11);
            builder.AddComponentParameter(12, "Class", "mb-8");
            builder.AddComponentParameter(13, "Style", "border-bottom: 1px solid #738CAF");
            builder.CloseComponent();

            // Delivery details
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "px-md-6 px-6 pt-7 pb-2 mb-5");
            builder.AddAttribute(16, "style", SectionBoxStyle);

            builder.OpenComponent<MudText>(17);
            builder.AddComponentParameter(18, "Typo", Typo.h4);
            builder.AddComponentParameter(19, "Style", SectionTitleStyle);
            builder.AddComponentParameter(20, "Class", "");
            builder.AddComponentParameter(21, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudImage>(22);
                title.AddComponentParameter(23, "Style", "height:23px; width:23px; margin-bottom: 3px;");
                title.AddComponentParameter(24, "Class", "mr-1");
                title.AddComponentParameter(25, "Src", "images/form_tables_imgs/information.png");
                title.CloseComponent();
                title.AddMarkupContent(26, "\n                DELIVERY DETAILS :\n            ");
            }));
            builder.CloseComponent();

            // The date field is bound to DateCreated of the selected item. SelectedItem is
            // re-evaluated here and on every later call rather than cached.
            builder.OpenComponent<MudTextField<DateTime>>(27);
            builder.AddComponentParameter(28, "Margin", Margin.Dense);
            builder.AddComponentParameter(29, "Label", "Order Date :");
            builder.AddComponentParameter(30, "Variant", Variant.Text);
            builder.AddComponentParameter(31, "ReadOnly", true);
            builder.AddComponentParameter(32, "Value", SelectedItem().WarehouseDelivery.DateCreated);
            // The field is ReadOnly, but its callback writes back into whatever SelectedItem
            // returns. With no matching item, that is a fresh fallback object, so the value is
            // dropped on the next lookup.
            builder.AddComponentParameter(33, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => SelectedItem().WarehouseDelivery.DateCreated = value));
            builder.CloseComponent();

            // Only an exactly empty Description switches to the NoNotes placeholder. A null
            // Description takes this first branch and shows an empty field. A description of
            // "Fragile" shows "Fragile".
            if (SelectedItem().WarehouseDelivery.Description != "")
            {
                builder.OpenComponent<MudTextField<string>>(34);
                builder.AddComponentParameter(35, "Lines", 4);
                builder.AddComponentParameter(36, "Margin", Margin.Dense);
                builder.AddComponentParameter(37, "Class", "mt-5 mb-5");
                builder.AddComponentParameter(38, "Label", "Notes :");
                builder.AddComponentParameter(39, "Variant", Variant.Text);
                builder.AddComponentParameter(40, "ReadOnly", true);
                builder.AddComponentParameter(41, "Value", SelectedItem().WarehouseDelivery.Description);
                builder.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedItem().WarehouseDelivery.Description = value));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudTextField<string>>(43);
                builder.AddComponentParameter(44, "Margin", Margin.Dense);
                builder.AddComponentParameter(45, "Class", "mt-5 mb-5");
                builder.AddComponentParameter(46, "Lines", 4);
                builder.AddComponentParameter(47, "Label", "Notes :");
                builder.AddComponentParameter(48, "Variant", Variant.Text);
                builder.AddComponentParameter(49, "ReadOnly", true);
                // Shows the placeholder text in the same four-line read-only field layout as the
                // real notes.
                builder.AddComponentParameter(50, "Value", NoNotes);
                builder.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NoNotes = value));
                builder.CloseComponent();
            }

            builder.OpenComponent<MudTextField<string>>(52);
            builder.AddComponentParameter(53, "Margin", Margin.Dense);
            builder.AddComponentParameter(54, "Class", "mt-5 mb-5");
            builder.AddComponentParameter(55, "Label", "PERSON IN CHARGE :");
            builder.AddComponentParameter(56, "Variant", Variant.Text);
            builder.AddComponentParameter(57, "ReadOnly", true);
            // Person in charge is read from the same selected item as the date and notes, so all
            // three header fields describe one delivery record.
            builder.AddComponentParameter(58, "Value", SelectedItem().WarehouseDelivery.PersonInCharge);
            builder.AddComponentParameter(59, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedItem().WarehouseDelivery.PersonInCharge = value));
            builder.CloseComponent();
            // Ends the details section box; the summary section follows as a sibling.
            builder.CloseElement();

            // Delivery summary
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "px-md-8 px-6 pt-8 pb-7 mt-5");
            builder.AddAttribute(62, "style", SectionBoxStyle);

            builder.OpenComponent<MudText>(63);
            builder.AddComponentParameter(64, "Typo", Typo.h4);
            builder.AddComponentParameter(65, "Style", SectionTitleStyle);
            builder.AddComponentParameter(66, "Class", "mb-7");
            builder.AddComponentParameter(67, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudImage>(68);
                title.AddComponentParameter(69, "Style", "height:23px; width:23px; margin-bottom: 3px;");
                title.AddComponentParameter(70, "Class", "mr-2");
                title.AddComponentParameter(71, "Src", "images/form_tables_imgs/box.png");
                title.CloseComponent();
                title.AddMarkupContent(72, "\n                    DELIVERY SUMMARY:\n             ");
            }));
            builder.CloseComponent();

            // The table is given the whole deliveryList as Items, not just the selected item.
            // Every loaded item becomes one row.
            builder.OpenComponent<MudTable<WarehouseDeliveryItem>>(73);
            builder.AddComponentParameter(74, "Items", deliveryList);
            builder.AddComponentParameter(75, "Class", "tbl-parent");
            builder.AddComponentParameter(76, "Style", "padding-bottom: 0px!important; margin-bottom: 0px!important;");
            builder.AddComponentParameter(77, "Elevation", 0);
            builder.AddComponentParameter(78, "Hover", true);
            builder.AddComponentParameter(79, "HeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudTh>(80);
                header.AddComponentParameter(81, "Class", "text-center");
                header.AddComponentParameter(82, "ChildContent", (RenderFragment)(cell => cell.AddContent(83, "ID")));
                header.CloseComponent();
                header.OpenComponent<MudTh>(84);
                header.AddComponentParameter(85, "Class", "text-center");
                header.AddComponentParameter(86, "ChildContent", (RenderFragment)(cell => cell.AddContent(87, "Product Name")));
                header.CloseComponent();
                header.OpenComponent<MudTh>(88);
                header.AddComponentParameter(89, "Class", "text-center");
                header.AddComponentParameter(90, "ChildContent", (RenderFragment)(cell => cell.AddContent(91, "Qty")));
                header.CloseComponent();
            }));
            // The row template receives each WarehouseDeliveryItem as context. Rendering a row
            // reads context.MasterProduct, so each item needs a non-null MasterProduct, or a
            // NullReferenceException is thrown when that row renders.
            builder.AddComponentParameter(92, "RowTemplate", (RenderFragment<WarehouseDeliveryItem>)(context => row =>
            {
                row.OpenComponent<MudTd>(93);
                row.AddComponentParameter(94, "Class", "text-center pt-sm-3 pb-sm-3");
                row.AddComponentParameter(95, "DataLabel", "ID");
                // The ID column shows the master product's Id, not the delivery item's own
                // identifier.
                row.AddComponentParameter(96, "ChildContent", (RenderFragment)(cell => cell.AddContent(97, context.MasterProduct.Id)));
                row.CloseComponent();
                row.OpenComponent<MudTd>(98);
                row.AddComponentParameter(99, "Class", "text-center pt-sm-3 pb-sm-3");
                row.AddComponentParameter(100, "DataLabel", "Product");
                row.AddComponentParameter(101, "ChildContent", (RenderFragment)(cell => cell.AddContent(102, context.MasterProduct.Name)));
                row.CloseComponent();
                row.OpenComponent<MudTd>(103);
                row.AddComponentParameter(104, "Class", "text-center pt-sm-3 pb-sm-3 fw-bold");
                row.AddComponentParameter(105, "DataLabel", "Qty");
                row.AddComponentParameter(106, "ChildContent", (RenderFragment)(cell => cell.AddContent(107, context.Qty)));
                row.CloseComponent();
            }));
            // Shown by the table when deliveryList is empty. This happens, for example, when the
            // service returns no items for Id; the header fields then fall back to empty values.
            builder.AddComponentParameter(108, "NoRecordsContent", (RenderFragment)(empty =>
            {
                empty.OpenComponent<MudText>(109);
                empty.AddComponentParameter(110, "ChildContent", (RenderFragment)(text => text.AddContent(111, "No products found.")));
                empty.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // Uploaded images
            builder.OpenElement(112, "div");
            builder.AddAttribute(113, "class", "px-md-8 px-6 pt-7 mt-5 pb-9");
            builder.AddAttribute(114, "style", SectionBoxStyle);

            builder.OpenComponent<MudText>(115);
            builder.AddComponentParameter(116, "Typo", Typo.h4);
            // Same heading look as SectionTitleStyle, but with margin-bottom 35px so the image
            // grid sits farther below the title.
            builder.AddComponentParameter(117, "Style", "font-size: 14px!important; font-weight: 600!important; letter-spacing: .2px!important; border-bottom: 1px solid #E4E7EF; padding-bottom: 20px; margin-bottom: 35px;");
            builder.AddComponentParameter(118, "Class", "");
            builder.AddComponentParameter(119, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudImage>(120);
                title.AddComponentParameter(121, "Style", "height:23px; width:23px; margin-bottom: 4px;");
                title.AddComponentParameter(122, "Class", "mr-1");
                title.AddComponentParameter(123, "Src", "images/form_tables_imgs/gallery.png");
                title.CloseComponent();
                title.AddMarkupContent(124, "\n                UPLOADED IMAGES :\n            ");
            }));
            builder.CloseComponent();

            // The grid stacks four full-width items: a receipt label, the receipt image, a proof
            // label with a top border, and the proof image.
            builder.OpenComponent<MudGrid>(125);
            builder.AddComponentParameter(126, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(127);
                grid.AddComponentParameter(128, "xs", 12);
                grid.AddComponentParameter(129, "Class", "text-center");
                grid.AddComponentParameter(130, "ChildContent", (RenderFragment)(item =>
                    item.AddMarkupContent(131, "<span class=\"order-text\" style=\"font-weight: 600!important; color: #4A5C83!important;\">\n                            ( RECEIPT IMAGE )\n                    </span>")));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(132);
                grid.AddComponentParameter(133, "xs", 12);
                grid.AddComponentParameter(134, "Class", "text-center");
                grid.AddComponentParameter(135, "ChildContent", (RenderFragment)(item =>
                {
                    // The receipt slot uses ImageUrl when it is non-null and non-empty. The return
                    // then skips the fallback image, so exactly one MudImage renders in this slot.
                    if (!string.IsNullOrEmpty(SelectedItem().WarehouseDelivery.ImageUrl))
                    {
                        item.OpenComponent<MudImage>(136);
                        item.AddComponentParameter(137, "Src", SelectedItem().WarehouseDelivery.ImageUrl);
                        item.AddComponentParameter(138, "Width", (int?)250);
                        item.AddComponentParameter(139, "Fluid", true);
                        item.AddComponentParameter(140, "Elevation", 0);
                        item.AddComponentParameter(141, "Class", " rounded-lg mt-3 mr-5");
                        item.CloseComponent();
                        return;
                    }
                    // Reached only when ImageUrl is null or empty. It renders the shared no-image
                    // picture at the same 250 width.
                    item.OpenComponent<MudImage>(142);
                    item.AddComponentParameter(143, "Src", NoImageSrc);
                    item.AddComponentParameter(144, "Width", (int?)250);
                    item.AddComponentParameter(145, "Fluid", true);
                    item.AddComponentParameter(146, "Elevation", 0);
                    item.AddComponentParameter(147, "Class", " rounded-lg mt-3 mr-5");
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(148);
                grid.AddComponentParameter(149, "xs", 12);
                grid.AddComponentParameter(150, "Class", "text-center mt-4 pt-8");
                grid.AddComponentParameter(151, "Style", "border-top: 1px solid #E4E7EF");
                grid.AddComponentParameter(152, "ChildContent", (RenderFragment)(item =>
                    item.AddMarkupContent(153, "<span class=\"order-text\" style=\"font-weight: 600!important; color: #4A5C83!important;\">\n                        ( PROOF IMAGE )\n                    </span>")));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(154);
                grid.AddComponentParameter(155, "xs", 12);
                grid.AddComponentParameter(156, "Class", "text-center");
                grid.AddComponentParameter(157, "ChildContent", (RenderFragment)(item =>
                {
                    // Same choice as the receipt slot, driven by ProofUrl. Its real image omits
                    // the mr-5 margin that the fallback image still carries.
                    if (!string.IsNullOrEmpty(SelectedItem().WarehouseDelivery.ProofUrl))
                    {
                        item.OpenComponent<MudImage>(158);
                        item.AddComponentParameter(159, "Src", SelectedItem().WarehouseDelivery.ProofUrl);
                        item.AddComponentParameter(160, "Width", (int?)250);
                        item.AddComponentParameter(161, "Fluid", true);
                        item.AddComponentParameter(162, "Elevation", 0);
                        item.AddComponentParameter(163, "Class", "rounded-lg mt-3");
                        item.CloseComponent();
                        return;
                    }
                    item.OpenComponent<MudImage>(164);
                    item.AddComponentParameter(165, "Src", NoImageSrc);
                    item.AddComponentParameter(166, "Width", (int?)250);
                    item.AddComponentParameter(167, "Fluid", true);
                    item.AddComponentParameter(168, "Elevation", 0);
                    item.AddComponentParameter(169, "Class", " rounded-lg mt-3 mr-5");
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // The close button's OnClick is bound directly to MudDialog.Cancel, with this
            // component as the callback receiver. The classText value is passed through as the
            // button's spacing classes.
            builder.OpenComponent<CloseButton>(170);
            builder.AddComponentParameter(171, "OnClick", EventCallback.Factory.Create(this, MudDialog.Cancel));
            builder.AddComponentParameter(172, "classText", "mt-7 mb-n4");
            builder.CloseComponent();
            // Closes the outer container div opened at sequence 2, balancing every open element in
            // the loaded branch.
            builder.CloseElement();
        }
    }
}
