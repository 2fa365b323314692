/*
 * Renders a product picker and quantity field above a table of delivery lines, and edits the
 * DeliveryList supplied by the parent. Picking a name in the autocomplete resolves it to an id
 * stored in the shared MasterProduct parameter. The ADD button checks that id and the quantity,
 * then appends the current WarehouseDeliveryItem to DeliveryList. A row's edit action binds the
 * quantity field straight to that row and swaps ADD for EDIT, which returns the form to add mode.
 * The table shows each row's name by looking up its MasterProductId in productNames.
 */
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Shared.DTOs.WarehouseDTO;
using PelriRa.Shared.Models.MasterProduct;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace PelriRa.Client.Components.Dropdowns
{
    public class ProductSelection : ComponentBase
    {
        /// <summary>
        /// Hides the autocomplete while a row is being edited, so only that row's quantity can
        /// change, not its product. It is set false in UpdateProduct and back to true when
        /// AddProduct finishes an edit.
        /// </summary>
        bool showProductSelect = true;
        /// <summary>
        /// Chooses which button renders and which branch AddProduct takes; both buttons call
        /// AddProduct.
        /// </summary>
        bool isAddMode = true;
        /// <summary>
        /// Bound to the autocomplete text and cleared after a successful add. GetProductId matches
        /// it against product names exactly and case-sensitively.
        /// </summary>
        private string selectedProductName = "";

        [Inject]
        private ISnackbar Snackbar { get; set; }

        [Parameter]
        public List<MasterProduct> MasterProductList { get; set; } = new List<MasterProduct>();

        [Parameter]
        public WarehouseDeliveryItemDTO WarehouseDeliveryItem { get; set; } = new WarehouseDeliveryItemDTO();

        [Parameter]
        public List<WarehouseDeliveryItemDTO> DeliveryList { get; set; } = new List<WarehouseDeliveryItemDTO>();

        /// <summary>
        /// Only Id is read or written here. AddProduct does not clear it, so the previous id stays
        /// selected until another name is resolved.
        /// </summary>
        [Parameter]
        public MasterProduct MasterProduct { get; set; } = new MasterProduct();

        /// <summary>
        /// Must hold a key for each MasterProductId in DeliveryList, because every table row reads
        /// its name through the indexer.
        /// </summary>
        [Parameter]
        public Dictionary<int, string> productNames { get; set; } = new Dictionary<int, string>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The update-btn rule styles the EDIT button that replaces ADD in edit mode.
            builder.AddMarkupContent(0, "<style>\n        .mud-table-empty-row{\n            background: #fff!important;\n            border-radius: 12px!important;\n        }\n        .update-btn {\n            color: #FBFFFD !important;\n            background: #27E485 !important;\n            height: 40px;\n            border-radius: 9px;\n            font-weight: 400;\n        }\n        .update-btn:hover {\n            background: #20BB6D !important;\n        }\n    </style>\n\n    ");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "Class", "d-sm-flex justify-space-between align-stretch gap-2 mb-6");
            // Shown only in add mode and when a product list exists.
            if (MasterProductList != null && showProductSelect)
            {
                builder.OpenComponent<MudAutocomplete<string>>(3);
                builder.AddAttribute(4, "Label", "Products");
                builder.AddAttribute(5, "Class", "mr-0 mr-sm-2");
                // Caps the suggestion list at 100 entries, however many names SearchProduct
                // returns.
                builder.AddAttribute(6, "MaxItems", (int?)100);
                // Adapts MudBlazor's two-argument search delegate. The cancellation token is
                // dropped because SearchProduct filters in memory.
                builder.AddAttribute(7, "SearchFunc", new Func<string, System.Threading.CancellationToken, Task<IEnumerable<string>>>((value, token) => SearchProduct(value)));
                builder.AddAttribute(8, "Margin", Margin.Dense);
                builder.AddAttribute(9, "Dense", false);
                builder.AddAttribute(10, "Variant", Variant.Outlined);
                // Fires both when the dropdown opens and when it closes, and the bool is
                // discarded. The id is therefore resolved after a pick closes the list, using the
                // name already written by ValueChanged.
                builder.AddAttribute(11, "OpenChanged", EventCallback.Factory.Create<bool>(this, GetProductId));
                builder.AddAttribute(12, "Value", selectedProductName);
                builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedProductName = value));
                builder.CloseComponent();
            }
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "d-flex align-items-center col-sm-6 mt-5 mt-sm-0");
            builder.OpenComponent<MudTextField<int>>(16);
            builder.AddAttribute(17, "Class", "w-100");
            builder.AddAttribute(18, "Label", "Qty");
            // Ties the field to Qty so MudBlazor can associate the input with that property.
            builder.AddAttribute(19, "For", (Expression<Func<int>>)(() => WarehouseDeliveryItem.Qty));
            builder.AddAttribute(20, "InputType", InputType.Number);
            builder.AddAttribute(21, "Variant", Variant.Outlined);
            builder.AddAttribute(22, "Margin", Margin.Dense);
            // Pushes each keystroke through ValueChanged instead of waiting for the field to lose
            // focus.
            builder.AddAttribute(23, "Immediate", true);
            builder.AddAttribute(24, "Value", WarehouseDeliveryItem.Qty);
            // In edit mode WarehouseDeliveryItem is the same object as the row in DeliveryList,
            // so typing here changes the table row immediately.
            builder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<int>(this, value => WarehouseDeliveryItem.Qty = value));
            builder.CloseComponent();
            if (isAddMode)
            {
                builder.OpenComponent<MudButton>(26);
                builder.AddAttribute(27, "Variant", Variant.Filled);
                builder.AddAttribute(28, "Class", "add-btn ml-2");
                builder.AddAttribute(29, "DropShadow", false);
                builder.AddAttribute(30, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, AddProduct));
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(content => content.AddContent(32, "ADD")));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudButton>(33);
                builder.AddAttribute(34, "Variant", Variant.Filled);
                builder.AddAttribute(35, "Class", "update-btn ml-2");
                builder.AddAttribute(36, "DropShadow", false);
                // Also calls AddProduct. Because isAddMode is false here, the click takes the
                // branch that ends the edit.
                builder.AddAttribute(37, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, AddProduct));
                builder.AddAttribute(38, "ChildContent", (RenderFragment)(content => content.AddContent(39, "EDIT")));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(40, "\n        \n    ");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "px-md-9 px-6 pt-8 pb-8 mb-5 mt-8");
            builder.AddAttribute(43, "style", "border: 1px solid #E4E7EF; border-radius: 12px;");
            builder.OpenComponent<MudText>(44);
            builder.AddAttribute(45, "Typo", Typo.h4);
            builder.AddAttribute(46, "Style", "font-size: 14px!important; font-weight: 400!important; letter-spacing: .2px!important; border-bottom: 1px solid #E4E7EF; padding-bottom: 20px; margin-bottom: 25px; color: #758497 !important;");
            builder.AddAttribute(47, "Class", "mb-7");
            builder.AddAttribute(48, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(49, "\n            PRODUCTS TO BE DELIVERED :\n        ")));
            builder.CloseComponent();
            builder.AddMarkupContent(50, "\n        ");
            builder.OpenComponent<MudTable<WarehouseDeliveryItemDTO>>(51);
            // Passes the same list instance the component mutates, so adds and removes appear on
            // the re-render that follows each event callback.
            builder.AddAttribute(52, "Items", DeliveryList);
            builder.AddAttribute(53, "Class", "tbl-parent");
            builder.AddAttribute(54, "Style", "padding-bottom: 0px!important; margin-bottom: 0px!important;");
            builder.AddAttribute(55, "Elevation", 0);
            builder.AddAttribute(56, "Hover", true);
            builder.AddAttribute(57, "HeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudTh>(58);
                header.AddAttribute(59, "Class", "text-center");
                header.AddAttribute(60, "ChildContent", (RenderFragment)(cell => cell.AddContent(61, "Product Name")));
                header.CloseComponent();
                header.AddMarkupContent(62, "\n                ");
                header.OpenComponent<MudTh>(63);
                header.AddAttribute(64, "Class", "text-center");
                header.AddAttribute(65, "ChildContent", (RenderFragment)(cell => cell.AddContent(66, "Qty")));
                header.CloseComponent();
                header.AddMarkupContent(67, "\n                ");
                header.OpenComponent<MudTh>(68);
                header.CloseComponent();
            }));
            builder.AddAttribute(69, "RowTemplate", (RenderFragment<WarehouseDeliveryItemDTO>)(rowContext => row =>
            {
                row.OpenComponent<MudTd>(70);
                row.AddAttribute(71, "Class", "text-center pt-sm-3 pb-sm-3");
                row.AddAttribute(72, "DataLabel", "Product");
                row.AddAttribute(73, "ChildContent", (RenderFragment)(cell => cell.AddContent(74, productNames[rowContext.MasterProductId])));
                row.CloseComponent();
                row.AddMarkupContent(75, "\n                ");
                row.OpenComponent<MudTd>(76);
                row.AddAttribute(77, "Class", "text-center pt-sm-3 pb-sm-3 fw-bold");
                row.AddAttribute(78, "DataLabel", "Qty");
                row.AddAttribute(79, "ChildContent", (RenderFragment)(cell => cell.AddContent(80, rowContext.Qty)));
                row.CloseComponent();
                row.AddMarkupContent(81, "\n                ");
                row.OpenComponent<AddRemoveProduct>(82);
                // Both callbacks capture the row's MasterProductId. AddProduct rejects duplicates,
                // so that id identifies one row.
                row.AddAttribute(83, "Edit", EventCallback.Factory.Create(this, () => UpdateProduct(rowContext.MasterProductId)));
                row.AddAttribute(84, "Remove", EventCallback.Factory.Create(this, () => RemoveProduct(rowContext.MasterProductId)));
                row.CloseComponent();
            }));
            builder.AddAttribute(85, "NoRecordsContent", (RenderFragment)(empty =>
            {
                empty.OpenComponent<MudText>(86);
                empty.AddAttribute(87, "ChildContent", (RenderFragment)(text => text.AddContent(88, "No products found.")));
                empty.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// A null or empty query returns every name. Otherwise it returns names containing the
        /// query, ignoring case, in MasterProductList order. For example, "ap" matches both "Apple"
        /// and "Grape".
        /// </summary>
        private async Task<IEnumerable<string>> SearchProduct(string value)
        {
            var matchedValues = new List<string>();

            foreach (var product in MasterProductList)
            {
                if (string.IsNullOrEmpty(value) || product.Name.Contains(value, StringComparison.OrdinalIgnoreCase))
                {
                    matchedValues.Add(product.Name);
                }
            }

            return matchedValues;
        }

        /// <summary>
        /// Takes the first product whose name equals the text exactly. When nothing matches, for
        /// example after the text is cleared, MasterProduct.Id keeps its previous value.
        /// </summary>
        private void GetProductId()
        {
            var selectedProduct = MasterProductList.FirstOrDefault(product => product.Name == selectedProductName);
            if (selectedProduct != null)
            {
                MasterProduct.Id = selectedProduct.Id;
            }
        }


        /// <summary>
        /// In add mode it checks three things in order, stopping at the first failure with a
        /// warning: a product is chosen (Id 0 means none), the quantity is positive, and the
        /// product is not already listed. In edit mode it checks only the quantity before leaving
        /// edit mode.
        /// </summary>
        void AddProduct()
        {
            if (isAddMode)
            {
                if (MasterProduct.Id == 0)
                {
                    Snackbar.Add($"Please select a Product.", Severity.Warning, config =>
                    {
                        config.ShowTransitionDuration = 200;
                        config.HideTransitionDuration = 400;
                        config.VisibleStateDuration = 2500;
                    });
                    return;
                }
                if (WarehouseDeliveryItem.Qty <= 0)
                {
                    Snackbar.Add($"Please enter a valid qty.", Severity.Warning, config =>
                    {
                        config.ShowTransitionDuration = 200;
                        config.HideTransitionDuration = 400;
                        config.VisibleStateDuration = 2500;
                    });
                    return;
                }
                // Products are matched by id, so choosing an already listed product again warns
                // instead of adding its quantity to the row. For example, with id 5 listed, a
                // second pick of 5 is rejected.
                var isListed = DeliveryList.Any(s => s.MasterProductId == MasterProduct.Id);
                if (!isListed)
                {
                    WarehouseDeliveryItem.MasterProductId = MasterProduct.Id;
                    // Appends the current item object itself, not a copy.
                    DeliveryList.Add(WarehouseDeliveryItem);
                    // A fresh instance detaches the Qty field from the row just appended. Without
                    // it, later typing would change that row.
                    WarehouseDeliveryItem = new WarehouseDeliveryItemDTO();
                    selectedProductName = "";
                    return;
                }
                else
                {
                    Snackbar.Add($"Product already exists on the list.", Severity.Warning, config =>
                    {
                        config.ShowTransitionDuration = 200;
                        config.HideTransitionDuration = 400;
                        config.VisibleStateDuration = 2500;
                    });
                    return;
                }

            }
            // The row is edited in place, so a quantity of zero or less keeps edit mode open with
            // the same warning as in add mode.
            else if (WarehouseDeliveryItem.Qty <= 0)
            {
                Snackbar.Add($"Please enter a valid qty.", Severity.Warning, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                });
            }
            else
            {
                // Shows the picker again and replaces the bound item with a fresh DTO. The edited
                // row keeps the quantity that was typed into it.
                showProductSelect = true;
                isAddMode = true;
                WarehouseDeliveryItem = new WarehouseDeliveryItemDTO();
            }

        }

        /// <summary>
        /// Finds the listed row for the id and, if one exists, makes it the bound item and enters
        /// edit mode. If no row has that id, nothing changes.
        /// </summary>
        void UpdateProduct(int id)
        {

            var existingProduct = DeliveryList.Find(c=> c.MasterProductId == id);

            var product = MasterProductList.FirstOrDefault(p => p.Id == id);

            var name = product.Name;

            if (existingProduct != null)
            {
                showProductSelect = false;
                WarehouseDeliveryItem = existingProduct;
                isAddMode = false;
            }

        }
        /// <summary>
        /// Finds the row by id and takes the display name from MasterProductList. It shows an
        /// error-severity notice, then deletes the row.
        /// </summary>
        void RemoveProduct(int id)
        {
            var existingProduct = DeliveryList.Find(c => c.MasterProductId == id);

            var product = MasterProductList.FirstOrDefault(p => p.Id == id);
            var name = product.Name;
            if (existingProduct != null)
            {
                Snackbar.Add($"{name} has been removed.", Severity.Error, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                });
                // Removes the exact instance found above from the shared list.
                DeliveryList.Remove(existingProduct);
            }
        }
    }
}
