/*
 * A Blazor component for editing a menu item's ingredient list: the user picks a master product by
 * name in an autocomplete, types a count and presses ADD, and each row of the table below can be
 * edited in a dialog or removed. When Id is nonzero the component works on
 * MenuItemsDTO.IngredientsDTO, otherwise on the IngredientsDTOList parameter; each handler first
 * points IngredientsDTOList at the menu item's list in the nonzero case, so both modes share one
 * code path. The typed name lives in selectedProductName, and GetProductId resolves it into
 * MasterProduct.Id, which AddProduct then reads, so a name must be resolved before ADD is pressed.
 * IngredientsDTO is the form model: it is replaced by a fresh object after an add or a removal,
 * and it becomes the row object itself while a row is being edited. The TypeInference helpers open
 * the generic MudBlazor autocomplete, text field and table with their item types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Utilities;
using MudBlazor;
using PelriRa.Shared.DTOs;
using PelriRa.Shared.DTOs.MenuItemDTO;

namespace PelriRa.Client.Pages.MenuItem
{
    using PelriRa.Shared.Models.MasterProduct;

    /// <summary>
    /// Renders the same form and table in two branches chosen by Id, followed by one edit dialog,
    /// and keeps all selection and form state in its own fields.
    /// </summary>
    public class IngredientSelection : ComponentBase
    {
        /// <summary>
        /// Shows the validation warnings and the removal notices raised by AddProduct and
        /// RemoveProduct.
        /// </summary>
        [Inject] private ModifiedSnackBar ModifiedSnackBar { get; set; }
        /// <summary>
        /// Source list for both the autocomplete suggestions and the name-to-id lookup in
        /// GetProductId.
        /// </summary>
        [Parameter]
        public List<MasterProduct> MasterProductList { get; set; } = new List<MasterProduct>();
        /// <summary>
        /// Bound to the Count text field and handed to the edit dialog; AddProduct copies its Count
        /// into a new row rather than adding this object itself.
        /// </summary>
        [Parameter]
        public IngredientsDTO IngredientsDTO { get; set; } = new IngredientsDTO();
        /// <summary>
        /// Its IngredientsDTO list is the list the component edits and the table shows whenever Id
        /// is nonzero.
        /// </summary>
        [Parameter]
        public MenuItemsDTO MenuItemsDTO { get; set; } = new MenuItemsDTO();
        /// <summary>
        /// Holds the rows when Id is zero; in the nonzero case the handlers overwrite it with a
        /// reference to MenuItemsDTO.IngredientsDTO.
        /// </summary>
        [Parameter]
        public List<IngredientsDTO> IngredientsDTOList { get; set; } = new List<IngredientsDTO>();
        /// <summary>
        /// Only its Id is used here: GetProductId writes the resolved product id into it, and
        /// AddProduct reads it, treating 0 as "no product selected".
        /// </summary>
        [Parameter]
        public MasterProduct MasterProduct { get; set; } = new MasterProduct();
        /// <summary>
        /// Nonzero means the rows belong to MenuItemsDTO; zero selects the IngredientsDTOList
        /// branch in rendering and in every handler.
        /// </summary>
        [Parameter]
        public int Id { get; set; }
        /// <summary>
        /// Maps MasterProductId to the display name; the table cells and RemoveProduct index it
        /// directly, and RemoveProduct also searches it by value to find a partner product.
        /// </summary>
        [Parameter]
        public Dictionary<int, string> productNames { get; set; } = new Dictionary<int, string>();

        /// <summary>
        /// Options for the edit dialog: large maximum width, stretched to full width, with a close
        /// button.
        /// </summary>
        DialogOptions dialogOptionsEditProduct = new()
            {
                MaxWidth = MaxWidth.Large,
                FullWidth = true,
                CloseButton = true,
            };

        /// <summary>
        /// Drives the dialog's Visible parameter; OpenDialogEditProduct sets it, UpdateProduct
        /// flips it, and the dialog's VisibleChanged callback writes it back.
        /// </summary>
        bool visibleEditProduct;
        bool showProductSelect = true;
        bool isAddMode = true;
        bool showDeliveryItems;
        /// <summary>
        /// Bound two-way to the autocomplete's Value; UpdateProduct also sets it so the picker
        /// shows the product of the row being edited.
        /// </summary>
        string selectedProductName = "";

        /// <summary>
        /// Shows the edit dialog on the next render without loading a row into IngredientsDTO,
        /// unlike UpdateProduct.
        /// </summary>
        private void OpenDialogEditProduct()
        {
            visibleEditProduct = true;
        }

        /// <summary>
        /// SearchFunc for the autocomplete; it returns the names in MasterProductList order, and
        /// the autocomplete's MaxItems of 100 limits how many are listed.
        /// </summary>
        private async Task<IEnumerable<string>> SearchProduct(string value)
        {
            var matchingProducts = new List<string>();

            foreach (var product in MasterProductList)
            {
                // Empty or null input matches every product; otherwise the match is a
                // case-insensitive substring, so "cup" matches "Plastic Cups (16oz)".
                if (string.IsNullOrEmpty(value) || product.Name.Contains(value, StringComparison.OrdinalIgnoreCase))
                {
                    matchingProducts.Add(product.Name);
                }
            }

            return matchingProducts;
        }

        /// <summary>
        /// Called when the autocomplete's open state changes, and copies the id of the first
        /// product whose name equals selectedProductName exactly into MasterProduct.Id.
        /// </summary>
        void GetProductId()
        {
            var product = MasterProductList.FirstOrDefault(product => product.Name == selectedProductName);
            // If no name matches, MasterProduct.Id keeps its previous value, so an earlier
            // selection can still be the one AddProduct uses.
            if (product != null)
            {
                this.MasterProduct.Id = product.Id;
            }
        }

        /// <summary>
        /// Validates and appends one ingredient row, built from MasterProduct.Id and
        /// IngredientsDTO.Count, to the active list.
        /// </summary>
        private void AddProduct()
        {
            // Pointing IngredientsDTOList at the menu item's own list makes the duplicate check
            // and the Add act on the rows the Id != 0 table shows.
            if (Id != 0)
            {
                IngredientsDTOList = MenuItemsDTO.IngredientsDTO;
            }
            string productName = "";
            productNames.TryGetValue(MasterProduct.Id, out productName);
            // Checks run in order and only the first failing one warns: no product resolved, then
            // a count of zero or less, then a product already in the list.
            if (MasterProduct.Id == 0)
            {
                ModifiedSnackBar.ShowMessage("Please select a Product.", Severity.Warning);
            }
            else if (IngredientsDTO.Count <= 0)
            {
                ModifiedSnackBar.ShowMessage("Please enter a valid qty.", Severity.Warning);
            }
            else if (!IngredientsDTOList.Any(s => s.MasterProductId == MasterProduct.Id) )
            {

                // A new object is added, so later edits to the form model do not change the stored
                // row; for example, product 5 with count 3 becomes the row {MasterProductId = 5,
                // Count = 3}.
                IngredientsDTO ingredients = new()
                {
                    MasterProductId = MasterProduct.Id,
                    Count = IngredientsDTO.Count
                };    
                IngredientsDTOList.Add(ingredients);
                // Replacing the form model clears the Count field for the next entry;
                // MasterProduct.Id and selectedProductName are kept, so pressing ADD again with a
                // valid count reports the duplicate.
                IngredientsDTO = new();
            }
            else
            {
                ModifiedSnackBar.ShowMessage("Product already exists on the list.", Severity.Warning);
            }
                     
        }

        /// <summary>
        /// Loads the row for the given MasterProductId into the form and toggles the edit dialog.
        /// </summary>
        void UpdateProduct(int id)
        {
            if (Id != 0)
            {
                IngredientsDTOList = MenuItemsDTO.IngredientsDTO;
            }
            // The dialog visibility is flipped before the lookup, so it changes even when no row
            // matches the id.
            visibleEditProduct = !visibleEditProduct;
            // Looks the row up in the list the table shows, as RemoveProduct does.
            var ingredients = IngredientsDTOList.Find(c => c.MasterProductId == id);
            var masterProduct = MasterProductList.FirstOrDefault(product => product.Id == id).Name;
            if (ingredients != null)
            {
                showProductSelect = true;
                // The form model becomes the row object itself, so the dialog and the Count text
                // field now edit the stored row directly, with no separate save step.
                IngredientsDTO = ingredients;
                isAddMode = false;
                // Shows the row's product in the autocomplete; MasterProduct.Id is not changed
                // here.
                selectedProductName = masterProduct;
            }
        }

        /// <summary>
        /// Removes the row for the given product, then removes the matching cup or lid row of the
        /// same size, announcing each removal.
        /// </summary>
        void RemoveProduct(int id)
        {
            if (Id != 0)
            {
                IngredientsDTOList = MenuItemsDTO.IngredientsDTO;
            }
            var ingredients = IngredientsDTOList.Find(c => c.MasterProductId == id);
            var masterProduct = MasterProductList.FirstOrDefault(product => product.Id == id).Name;
            if (ingredients != null)
            {
                ModifiedSnackBar.ShowMessage($"{masterProduct} has been removed.", Severity.Error);
                // The snackbar is raised before the removal; Remove uses reference equality, so
                // exactly the row found above is deleted.
                IngredientsDTOList.Remove(ingredients);

                string productName = productNames[id];
                // Pairs each cup size with the lid of the same size in both directions, so
                // removing either item of a pair also removes the other.
                Dictionary<string, string> packingMapping = new Dictionary<string, string>
                {
                    { "Dome Lids (32oz)", "Plastic Cups (32oz)" },
                    { "Plastic Cups (32oz)", "Dome Lids (32oz)" },
                    { "Dome Lids (22oz)", "Plastic Cups (22oz)" },
                    { "Plastic Cups (22oz)", "Dome Lids (22oz)" },
                    { "Dome Lids (16oz)", "Plastic Cups (16oz)" },
                    { "Plastic Cups (16oz)", "Dome Lids (16oz)" },
                    { "Dome Lids (12oz)", "Plastic Cups (12oz)" },
                    { "Plastic Cups (12oz)", "Dome Lids (12oz)" }
                };

                // Products without a partner skip the rest; for "Plastic Cups (16oz)" the partner
                // name is "Dome Lids (16oz)".
                if (packingMapping.TryGetValue(productName, out string relatedProductName))
                {
                    // Reverse lookup by display name: the first entry with that value supplies the
                    // id, and if there is none the default pair gives Key 0.
                    var relatedProductId = productNames.FirstOrDefault(x => x.Value == relatedProductName).Key;

                    // A key of 0 means the partner name is not in productNames, so nothing more is
                    // removed.
                    if (relatedProductId != 0)
                    {
                        // FindAll copies the matches into a separate list first, so removing rows
                        // inside the loop does not change the list being enumerated.
                        var relatedIngredients = IngredientsDTOList.FindAll(item => item.MasterProductId == relatedProductId);

                        // One snackbar is shown per removed partner row, so removing a 16oz cup
                        // with one 16oz lid row shows two notices in total.
                        foreach (var relatedIngredient in relatedIngredients)
                        {
                            ModifiedSnackBar.ShowMessage($"{relatedProductName} has been removed.", Severity.Error);
                            IngredientsDTOList.Remove(relatedIngredient);
                        }
                    }
                }

                // Resets the form model so the Count field is no longer tied to any row that may
                // have been removed or loaded for editing.
                showProductSelect = true;
                IngredientsDTO = new IngredientsDTO();
            }
        }

        /// <summary>
        /// Draws the style block, then the picker form and table for the active mode, then the edit
        /// dialog; the two branches use separate sequence-number ranges so the renderer's diff does
        /// not match frames across them.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            // Page-level CSS for the ADD and update buttons, the table and the subtitle
            // typography; it is emitted once, before either branch.
            builder.AddMarkupContent(0, "<style>\n    .mud-table-empty-row {\n        background: #fff !important;\n        border-radius: 12px !important;\n    }\n\n    .add-btn {\n        color: #FBFFFD !important;\n        background: #FFDC50 !important;\n        height: 40px;\n        border-radius: 9px;\n        font-weight: 400;\n    }\n\n        .add-btn:hover {\n            background: #FFD117 !important;\n        }\n\n    .update-btn {\n        color: #FBFFFD !important;\n        background: #27E485 !important;\n        height: 40px;\n        border-radius: 9px;\n        font-weight: 400;\n    }\n\n        .update-btn:hover {\n            background: #21B66B !important;\n        }\n\n    .order-list:first-child {\n        border-top-right-radius: 8px;\n        border-top-left-radius: 8px;\n    }\n\n    .order-list:last-child {\n        border-bottom-right-radius: 8px;\n        border-bottom-left-radius: 8px;\n    }\n\n    .p-table-div {\n        /* background: #E2C6A4; */\n    }\n\n    .tbl-parent {\n        box-shadow: none;\n        background-color: white;\n        border-radius: 12px;\n    }\n\n        .tbl-parent th {\n            font-family: \'Poppins\' !important;\n            font-weight: 600 !important;\n            white-space: nowrap !important;\n            padding-bottom: 18px !important;\n            padding-top: 21px !important;\n            letter-spacing: .3px !important;\n            text-transform: uppercase !important;\n            color: #43576F !important;\n            font-size: 13px !important;\n            border-bottom: 0px !important;\n            border-top: 0px !important;\n            background-color: #F6F7FB;\n            border-bottom: 1px solid #E4E7EF !important;\n        }\n\n        .tbl-parent td {\n            font-family: \'Poppins\' !important;\n            font-weight: 400 !important;\n            letter-spacing: -.2px !important;\n            color: #43576F !important;\n            border-bottom: 1px solid #E4E7EF !important;\n        }\n\n    .mud-typography-subtitle1 {\n        font-family: \'Poppins\' !important;\n        color: #43576F !important;\n        font-weight: 500 !important;\n        font-size: 13px !important;\n        margin-top: 2px !important;\n        text-transform: uppercase;\n    }\n</style>");
            // Edit mode: the form below is the same as in the other branch, but the table reads
            // MenuItemsDTO.IngredientsDTO.
            if (Id !=0)
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "Class", "mb-6");
                builder.OpenComponent<MudBlazor.MudGrid>(3);
                builder.AddComponentParameter(4, "Spacing", (object)RuntimeHelpers.TypeCheck<int>(2));
                builder.AddAttribute(5, "ChildContent", (RenderFragment)((grid) =>
                {
                    grid.OpenComponent<MudBlazor.MudItem>(6);
                    grid.AddComponentParameter(7, "xs", (object)RuntimeHelpers.TypeCheck<int>(12));
                    grid.AddComponentParameter(8, "sm", (object)RuntimeHelpers.TypeCheck<int>(6));
                    grid.AddAttribute(9, "ChildContent", (RenderFragment)((item) =>
                    {
                        // The autocomplete is left out while MasterProductList is null.
                        if (MasterProductList != null)
                        {
                            // Label "Products", MaxItems 100, dense outlined layout; OpenChanged
                            // runs GetProductId, and Value/ValueChanged keep selectedProductName
                            // in sync with the picker.
                            __Blazor.PelriRa.Client.Pages.MenuItem.IngredientSelection.TypeInference.CreateMudAutocomplete_0<string>(item, 10, 11, "Products", 12, 100, 13, new Func<string, System.Threading.CancellationToken, System.Threading.Tasks.Task<IEnumerable<string>>>((value, token) => SearchProduct(value)), 14, Margin.Dense, 15, false, 16, "mt-2", 17, Variant.Outlined, 18, EventCallback.Factory.Create<bool>((object)this, new Action(GetProductId)), 19, selectedProductName, 20, EventCallback.Factory.Create<string>((object)this, RuntimeHelpers.CreateInferredEventCallback(this, value => selectedProductName = value, selectedProductName)));
                        }
                    }
                    ));
                    grid.CloseComponent();
                    grid.AddMarkupContent(21, "\n\n        ");
                    grid.OpenComponent<MudBlazor.MudItem>(22);
                    grid.AddComponentParameter(23, "xs", (object)RuntimeHelpers.TypeCheck<int>(12));
                    grid.AddComponentParameter(24, "sm", (object)RuntimeHelpers.TypeCheck<int>(6));
                    grid.AddAttribute(25, "ChildContent", (RenderFragment)((item) =>
                    {
                        item.OpenElement(26, "div");
                        item.AddAttribute(27, "class", "d-flex align-items-center");
                        // Numeric Count field bound to IngredientsDTO.Count with Immediate set, so
                        // the value is written on every input; if IngredientsDTO is a table row at
                        // that moment, the row itself changes.
                        __Blazor.PelriRa.Client.Pages.MenuItem.IngredientSelection.TypeInference.CreateMudTextField_1<int>(item, 28, 29, "w-100 mt-2", 30, (System.Linq.Expressions.Expression<Func<int>>)(() => IngredientsDTO.Count), 31, Adornment.End, 32, "Count", 33, InputType.Number, 34, Variant.Outlined, 35, Margin.Dense, 36, true, 37, IngredientsDTO.Count, 38, EventCallback.Factory.Create<int>((object)this, RuntimeHelpers.CreateInferredEventCallback(this, value => IngredientsDTO.Count = value, IngredientsDTO.Count)));
                        item.AddMarkupContent(39, "\n\n                ");
                        item.OpenComponent<MudBlazor.MudButton>(40);
                        item.AddComponentParameter(41, "Variant", (object)RuntimeHelpers.TypeCheck<Variant>(Variant.Filled));
                        item.AddComponentParameter(42, "Class", (object)"add-btn mt-1 ml-2");
                        item.AddComponentParameter(43, "Style", (object)"font-size: 13px!important;");
                        item.AddComponentParameter(44, "DropShadow", (object)false);
                        // The callback is created with this component as receiver, so after
                        // AddProduct runs the component re-renders and the table shows the new
                        // row.
                        item.AddComponentParameter(45, "OnClick", (object)RuntimeHelpers.TypeCheck<EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new Action(AddProduct))));
                        item.AddAttribute(46, "ChildContent", (RenderFragment)((label) =>
                        {
                            label.AddContent(47, "ADD");
                        }
                        ));
                        item.CloseComponent();
                        item.CloseElement();
                    }
                    ));
                    grid.CloseComponent();
                }
                ));
                builder.CloseComponent();
                builder.CloseElement();
                // The table is rendered only when the menu item has at least one ingredient; an
                // empty list shows just the form.
                if (MenuItemsDTO.IngredientsDTO.Count > 0)
                {
                    // Hoverable table of the menu item's rows with stacked layout below the Sm
                    // breakpoint, a Product/Count header and an empty header cell for the actions
                    // column.
                    __Blazor.PelriRa.Client.Pages.MenuItem.IngredientSelection.TypeInference.CreateMudTable_2<IngredientsDTO>(builder, 48, 49, MenuItemsDTO.IngredientsDTO, 50, "tbl-parent", 51, true, 52, Breakpoint.Sm, 53, Color.Info, 54, 0, 55, ((header) =>
                    {
                        header.OpenComponent<MudBlazor.MudTh>(56);
                        header.AddComponentParameter(57, "Class", (object)"pl-sm-7");
                        header.AddAttribute(58, "ChildContent", (RenderFragment)((cell) =>
                        {
                            cell.AddContent(59, "Product");
                        }
                        ));
                        header.CloseComponent();
                        header.AddMarkupContent(60, "\n                ");
                        header.OpenComponent<MudBlazor.MudTh>(61);
                        header.AddComponentParameter(62, "Class", (object)"text-center");
                        header.AddAttribute(63, "ChildContent", (RenderFragment)((cell) =>
                        {
                            cell.AddContent(64, "Count");
                        }
                        ));
                        header.CloseComponent();
                        header.AddMarkupContent(65, "\n                ");
                        header.OpenComponent<MudBlazor.MudTh>(66);
                        header.AddComponentParameter(67, "Class", (object)"text-center");
                        header.CloseComponent();
                    }
                    ), 68, ((IngredientsDTO orders) => ((row) =>
                    {
                        row.OpenComponent<MudBlazor.MudTd>(69);
                        row.AddComponentParameter(70, "DataLabel", (object)"Product");
                        row.AddComponentParameter(71, "Class", (object)"pl-sm-7");
                        row.AddAttribute(72, "ChildContent", (RenderFragment)((cell) =>
                        {
                            // Indexes productNames directly, so every MasterProductId in the list
                            // needs an entry to render its row.
                            cell.AddContent(73, productNames[orders.MasterProductId]);
                        }
                        ));
                        row.CloseComponent();
                        row.AddMarkupContent(74, "\n                    ");
                        row.OpenComponent<MudBlazor.MudTd>(75);
                        row.AddComponentParameter(76, "DataLabel", (object)"Count");
                        row.AddComponentParameter(77, "Class", (object)"text-center");
                        row.AddAttribute(78, "ChildContent", (RenderFragment)((cell) =>
                        {
                            cell.AddContent(79, orders.Count);
                        }
                        ));
                        row.CloseComponent();
                        row.AddMarkupContent(80, "\n                    ");
                        row.OpenComponent<MudBlazor.MudTd>(81);
                        row.AddComponentParameter(82, "DataLabel", (object)"Actions");
                        row.AddComponentParameter(83, "Class", (object)"text-center");
                        row.AddAttribute(84, "ChildContent", (RenderFragment)((cell) =>
                        {
                            cell.OpenComponent<AddRemoveProduct>(85);
                            // Each row's Edit and Remove buttons capture that row's
                            // MasterProductId, so they act on the row that is shown.
                            cell.AddComponentParameter(86, "Edit", (object)RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, new Action(() => UpdateProduct(orders.MasterProductId)))));
                            cell.AddComponentParameter(87, "Remove", (object)RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, new Action(() => RemoveProduct(orders.MasterProductId)))));
                            cell.CloseComponent();
                        }
                        ));
                        row.CloseComponent();
                    }
                    )));
                }
            }
            else
            {
                // New-item mode: the same form as above, with its own sequence numbers and with
                // the table fed by IngredientsDTOList.
                builder.OpenElement(88, "div");
                builder.AddAttribute(89, "Class", "mb-6");
                builder.OpenComponent<MudBlazor.MudGrid>(90);
                builder.AddComponentParameter(91, "Spacing", (object)RuntimeHelpers.TypeCheck<int>(2));
                builder.AddAttribute(92, "ChildContent", (RenderFragment)((grid) =>
                {
                    grid.OpenComponent<MudBlazor.MudItem>(93);
                    grid.AddComponentParameter(94, "xs", (object)RuntimeHelpers.TypeCheck<int>(12));
                    grid.AddComponentParameter(95, "sm", (object)RuntimeHelpers.TypeCheck<int>(6));
                    grid.AddAttribute(96, "ChildContent", (RenderFragment)((item) =>
                    {
                        // As in the other branch, the picker is skipped while MasterProductList is
                        // null.
                        if (MasterProductList != null)
                        {
                            __Blazor.PelriRa.Client.Pages.MenuItem.IngredientSelection.TypeInference.CreateMudAutocomplete_0<string>(item, 97, 98, "Products", 99, 100, 100, new Func<string, System.Threading.CancellationToken, System.Threading.Tasks.Task<IEnumerable<string>>>((value, token) => SearchProduct(value)), 101, Margin.Dense, 102, false, 103, "mt-2", 104, Variant.Outlined, 105, EventCallback.Factory.Create<bool>((object)this, new Action(GetProductId)), 106, selectedProductName, 107, EventCallback.Factory.Create<string>((object)this, RuntimeHelpers.CreateInferredEventCallback(this, value => selectedProductName = value, selectedProductName)));
                        }

                    }
                    ));
                    grid.CloseComponent();
                    grid.AddMarkupContent(108, "\n\n         ");
                    grid.OpenComponent<MudBlazor.MudItem>(109);
                    grid.AddComponentParameter(110, "xs", (object)RuntimeHelpers.TypeCheck<int>(12));
                    grid.AddComponentParameter(111, "sm", (object)RuntimeHelpers.TypeCheck<int>(6));
                    grid.AddAttribute(112, "ChildContent", (RenderFragment)((item) =>
                    {
                        item.OpenElement(113, "div");
                        item.AddAttribute(114, "class", "d-flex align-items-center");
                        __Blazor.PelriRa.Client.Pages.MenuItem.IngredientSelection.TypeInference.CreateMudTextField_1<int>(item, 115, 116, "w-100 mt-2", 117, (System.Linq.Expressions.Expression<Func<int>>)(() => IngredientsDTO.Count), 118, Adornment.End, 119, "Count", 120, InputType.Number, 121, Variant.Outlined, 122, Margin.Dense, 123, true, 124, IngredientsDTO.Count, 125, EventCallback.Factory.Create<int>((object)this, RuntimeHelpers.CreateInferredEventCallback(this, value => IngredientsDTO.Count = value, IngredientsDTO.Count)));
                        item.AddMarkupContent(126, "\n\n                    ");
                        item.OpenComponent<MudBlazor.MudButton>(127);
                        item.AddComponentParameter(128, "Variant", (object)RuntimeHelpers.TypeCheck<Variant>(Variant.Filled));
                        item.AddComponentParameter(129, "Class", (object)"add-btn mt-1 ml-2");
                        item.AddComponentParameter(130, "Style", (object)"font-size: 13px!important;");
                        item.AddComponentParameter(131, "DropShadow", (object)false);
                        item.AddComponentParameter(132, "OnClick", (object)RuntimeHelpers.TypeCheck<EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new Action(AddProduct))));
                        item.AddAttribute(133, "ChildContent", (RenderFragment)((label) =>
                        {
                            label.AddContent(134, "ADD");
                        }
                        ));
                        item.CloseComponent();
                        item.CloseElement();
                    }
                    ));
                    grid.CloseComponent();
                }
                ));
                builder.CloseComponent();
                builder.CloseElement();
                // The table appears once the first row has been added to IngredientsDTOList.
                if (IngredientsDTOList.Count > 0)
                {
                    // Same column layout as the edit-mode table, but its Items are the
                    // IngredientsDTOList rows.
                    __Blazor.PelriRa.Client.Pages.MenuItem.IngredientSelection.TypeInference.CreateMudTable_2<IngredientsDTO>(builder, 135, 136, IngredientsDTOList, 137, "tbl-parent", 138, true, 139, Breakpoint.Sm, 140, Color.Info, 141, 0, 142, ((header) =>
                    {
                        header.OpenComponent<MudBlazor.MudTh>(143);
                        header.AddComponentParameter(144, "Class", (object)"pl-sm-7");
                        header.AddAttribute(145, "ChildContent", (RenderFragment)((cell) =>
                        {
                            cell.AddContent(146, "Product");
                        }
                        ));
                        header.CloseComponent();
                        header.AddMarkupContent(147, "\n                ");
                        header.OpenComponent<MudBlazor.MudTh>(148);
                        header.AddComponentParameter(149, "Class", (object)"text-center");
                        header.AddAttribute(150, "ChildContent", (RenderFragment)((cell) =>
                        {
                            cell.AddContent(151, "Count");
                        }
                        ));
                        header.CloseComponent();
                        header.AddMarkupContent(152, "\n                ");
                        header.OpenComponent<MudBlazor.MudTh>(153);
                        header.AddComponentParameter(154, "Class", (object)"text-center");
                        header.CloseComponent();
                    }
                    ), 155, ((IngredientsDTO orders) => ((row) =>
                    {
                        row.OpenComponent<MudBlazor.MudTd>(156);
                        row.AddComponentParameter(157, "DataLabel", (object)"Product");
                        row.AddComponentParameter(158, "Class", (object)"pl-sm-7");
                        row.AddAttribute(159, "ChildContent", (RenderFragment)((cell) =>
                        {
                            // Row label from productNames by id, as in the edit-mode table.
                            cell.AddContent(160, productNames[orders.MasterProductId]);
                        }
                        ));
                        row.CloseComponent();
                        row.AddMarkupContent(161, "\n                    ");
                        row.OpenComponent<MudBlazor.MudTd>(162);
                        row.AddComponentParameter(163, "DataLabel", (object)"Count");
                        row.AddComponentParameter(164, "Class", (object)"text-center");
                        row.AddAttribute(165, "ChildContent", (RenderFragment)((cell) =>
                        {
                            cell.AddContent(166, orders.Count);
                        }
                        ));
                        row.CloseComponent();
                        row.AddMarkupContent(167, "\n                    ");
                        row.OpenComponent<MudBlazor.MudTd>(168);
                        row.AddComponentParameter(169, "DataLabel", (object)"Actions");
                        row.AddComponentParameter(170, "Class", (object)"text-center");
                        row.AddAttribute(171, "ChildContent", (RenderFragment)((cell) =>
                        {
                            cell.OpenComponent<AddRemoveProduct>(172);
                            // Row actions call the same handlers as in edit mode; those handlers
                            // check Id again, so they work on the list that belongs to the current
                            // mode.
                            cell.AddComponentParameter(173, "Edit", (object)RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, new Action(() => UpdateProduct(orders.MasterProductId)))));
                            cell.AddComponentParameter(174, "Remove", (object)RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, new Action(() => RemoveProduct(orders.MasterProductId)))));
                            cell.CloseComponent();
                        }
                        ));
                        row.CloseComponent();
                    }
                    )));
                }
            }
            // The dialog is rendered in both modes and receives the same IngredientsDTO instance
            // that UpdateProduct bound to the selected row. Closing it gives the add form a fresh
            // object again, so its count field no longer writes into that row.
            builder.OpenComponent<MudBlazor.MudDialog>(175);
            // Applies the "no-dialog" class and the large, full-width options defined above.
            builder.AddComponentParameter(176, "Class", "no-dialog");
            builder.AddComponentParameter(177, "Options", (object)RuntimeHelpers.TypeCheck<DialogOptions>(dialogOptionsEditProduct));
            // Visibility comes from visibleEditProduct, which is set by OpenDialogEditProduct or
            // UpdateProduct and written back by VisibleChanged below.
            builder.AddComponentParameter(178, "Visible", (object)RuntimeHelpers.TypeCheck<bool>(visibleEditProduct));
            // When the dialog reports it was closed, the form model is replaced on the same event,
            // before the next render.
            builder.AddComponentParameter(179, "VisibleChanged", (object)RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>((object)this, RuntimeHelpers.CreateInferredEventCallback(this, value => { visibleEditProduct = value; if (!value) IngredientsDTO = new IngredientsDTO(); }, visibleEditProduct))));
            builder.AddAttribute(180, "DialogContent", (RenderFragment)((dialog) =>
            {
                dialog.OpenComponent<PelriRa.Client.Components.Dialog.CEditProduct>(181);
                // Passes the id-to-name map so the dialog content can show the product's name.
                dialog.AddComponentParameter(182, "ProductNames", (object)RuntimeHelpers.TypeCheck<Dictionary<int, string>>(productNames));
                // Passes the current form model, which after UpdateProduct is the row object, so
                // changes made in the dialog reach the list directly.
                dialog.AddComponentParameter(183, "IngredientsDTO", (object)RuntimeHelpers.TypeCheck<IngredientsDTO>(IngredientsDTO));
                dialog.CloseComponent();
            }
            ));
            builder.CloseComponent();
        }
    }
}

namespace __Blazor.PelriRa.Client.Pages.MenuItem.IngredientSelection
{
    /// <summary>
    /// Opens the generic MudBlazor components of IngredientSelection with their item type; each
    /// method sets the parameters in the order its call site passes them.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// Opens MudAutocomplete&lt;T&gt; and adds each parameter with the sequence number passed
        /// just before it, so the caller's numbers stay stable across renders.
        /// </summary>
        public static void CreateMudAutocomplete_0<T>(RenderTreeBuilder builder, int seq, int seqLabel, string label, int seqMaxItems, int? maxItems, int seqSearchFunc, Func<string, System.Threading.CancellationToken, Task<IEnumerable<T>>> searchFunc, int seqMargin, Margin margin, int seqDense, bool dense, int seqClass, string cssClass, int seqVariant, Variant variant, int seqOpenChanged, EventCallback<bool> openChanged, int seqValue, T value, int seqValueChanged, EventCallback<T> valueChanged)
        {
            builder.OpenComponent<MudAutocomplete<T>>(seq);
            builder.AddComponentParameter(seqLabel, "Label", label);
            // A nullable int; the call sites pass 100, which limits the suggestion list to that
            // many entries.
            builder.AddComponentParameter(seqMaxItems, "MaxItems", maxItems);
            // The search function also receives a CancellationToken; the call sites ignore it and
            // pass only the text to SearchProduct.
            builder.AddComponentParameter(seqSearchFunc, "SearchFunc", searchFunc);
            builder.AddComponentParameter(seqMargin, "Margin", margin);
            builder.AddComponentParameter(seqDense, "Dense", dense);
            builder.AddComponentParameter(seqClass, "Class", cssClass);
            builder.AddComponentParameter(seqVariant, "Variant", variant);
            // OpenChanged fires when the dropdown opens or closes; the call sites use it to
            // resolve the chosen name into a product id.
            builder.AddComponentParameter(seqOpenChanged, "OpenChanged", openChanged);
            builder.AddComponentParameter(seqValue, "Value", value);
            builder.AddComponentParameter(seqValueChanged, "ValueChanged", valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// Opens MudTextField&lt;T&gt; with the given parameters; the call sites use T = int for
        /// the Count field.
        /// </summary>
        public static void CreateMudTextField_1<T>(RenderTreeBuilder builder, int seq, int seqClass, string cssClass, int seqFor, Expression<Func<T>> forValue, int seqAdornment, Adornment adornment, int seqLabel, string label, int seqInputType, InputType inputType, int seqVariant, Variant variant, int seqMargin, Margin margin, int seqImmediate, bool immediate, int seqValue, T value, int seqValueChanged, EventCallback<T> valueChanged)
        {
            builder.OpenComponent<MudTextField<T>>(seq);
            builder.AddComponentParameter(seqClass, "Class", cssClass);
            // For receives an expression that identifies the bound property, here
            // IngredientsDTO.Count.
            builder.AddComponentParameter(seqFor, "For", forValue);
            builder.AddComponentParameter(seqAdornment, "Adornment", adornment);
            builder.AddComponentParameter(seqLabel, "Label", label);
            builder.AddComponentParameter(seqInputType, "InputType", inputType);
            builder.AddComponentParameter(seqVariant, "Variant", variant);
            builder.AddComponentParameter(seqMargin, "Margin", margin);
            // With Immediate true the field reports its value on each input rather than only when
            // it loses focus.
            builder.AddComponentParameter(seqImmediate, "Immediate", immediate);
            builder.AddComponentParameter(seqValue, "Value", value);
            builder.AddComponentParameter(seqValueChanged, "ValueChanged", valueChanged);
            builder.CloseComponent();
        }

        /// <summary>
        /// Opens MudTable&lt;T&gt; with its items, styling, header fragment and a row template that
        /// builds the cells for one item.
        /// </summary>
        public static void CreateMudTable_2<T>(RenderTreeBuilder builder, int seq, int seqItems, IEnumerable<T> items, int seqClass, string cssClass, int seqHover, bool hover, int seqBreakpoint, Breakpoint breakpoint, int seqLoadingProgressColor, Color loadingProgressColor, int seqElevation, int elevation, int seqHeaderContent, RenderFragment headerContent, int seqRowTemplate, RenderFragment<T> rowTemplate)
        {
            builder.OpenComponent<MudTable<T>>(seq);
            // The table reads the list it is given on each render, so rows added to or removed
            // from that list appear after the next render.
            builder.AddComponentParameter(seqItems, "Items", items);
            builder.AddComponentParameter(seqClass, "Class", cssClass);
            builder.AddComponentParameter(seqHover, "Hover", hover);
            builder.AddComponentParameter(seqBreakpoint, "Breakpoint", breakpoint);
            builder.AddComponentParameter(seqLoadingProgressColor, "LoadingProgressColor", loadingProgressColor);
            builder.AddComponentParameter(seqElevation, "Elevation", elevation);
            builder.AddComponentParameter(seqHeaderContent, "HeaderContent", headerContent);
            // The row template receives each item and returns the cells for it; the call sites
            // build the Product, Count and Actions cells there.
            builder.AddComponentParameter(seqRowTemplate, "RowTemplate", rowTemplate);
            builder.CloseComponent();
        }
    }
}
