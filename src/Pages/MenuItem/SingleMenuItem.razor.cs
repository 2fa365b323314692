/*
 * Routed Blazor page for power users that creates a new menu item or edits an existing one. The
 * page is built by hand in BuildRenderTree and its Render* helpers rather than from markup.
 * OnInitializedAsync loads the master product list, the breadcrumb trail and an id-to-name lookup.
 * OnParametersSetAsync then loads the item (or a blank one when Id is 0) and clears
 * loadingProgress, which until then limits the page to a progress bar. The form edits the shared
 * menuItem and hands the ingredient state to an IngredientSelection child. HandleSubmit checks for
 * an image, uploads any picked file through the blob service, and then updates or creates the
 * item.
 */
using System.Linq.Expressions;
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Header;
using PelriRa.Client.Components.Progress;
using PelriRa.Client.Services.ClientMenuItemService;
using PelriRa.Client.Services.ClientBlobStorageService;
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs;
using MenuItemDTO = PelriRa.Shared.DTOs.MenuItemDTO;
using PelriRa.Shared.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using PelriRa.Client.Services.ClientMasterProductService;

namespace PelriRa.Client.Pages.MenuItem
{
    using PelriRa.Shared.Models.MasterProduct;

    [Authorize(Roles = "POWERUSER")]
    [Route("/single-menu")]
    [Route("/single-menu/{id:int}")]
    public class SingleMenuItem : ComponentBase
    {
        /// <summary>
        /// Raw style block emitted as markup at the top of every render, including while the
        /// progress bar is shown, so it applies to the whole page.
        /// </summary>
        private const string PageStyle = "<style>\n    body{\n        overflow-x: hidden!important;\n    }\n\n    .table-text-center .mud-input-slot {\n        text-align: center;\n        font-family: 'Poppins' !important;\n        font-size: 14px !important;\n        font-weight: 400 !important;\n        letter-spacing: -.4px !important;\n        color: #8899BF !important;\n    }\n\n        .table-text-center .mud-input-slot:focus {\n            outline: 2px solid #8899BF !important;\n            border-radius: 4px;\n        }\n\n    .mud-input > textarea.mud-input-root-outlined.mud-input-root-margin-dense, .mud-input > input.mud-input-root-outlined.mud-input-root-margin-dense, div.mud-input-slot.mud-input-root-outlined.mud-input-root-margin-dense {\n    }\n\n    input[type=number]::-webkit-inner-spin-button,\n    input[type=number]::-webkit-outer-spin-button {\n        -webkit-appearance: none;\n        margin: 0;\n    }\n</style>";

        /// <summary>
        /// The fixed choices offered by the size select, listed in this order.
        /// </summary>
        private static readonly int[] SizeOptions = { 11, 12, 15, 16, 20, 21, 22 };

        /// <summary>
        /// Route value from "/single-menu/{id:int}"; 0 means a new item is being added, and any
        /// other value selects edit mode for that item.
        /// </summary>
        [Parameter] public int Id { get; set; }
        private string mudFileName = string.Empty;
        [Inject] private ModifiedSnackBar ModifiedSnackBar { get; set; } = default!;
        [Inject] private IClientMasterProductService ClientMasterProductService { get; set; } = null!;
        [Inject] private IClientBlobStorageService ClientBlobStorageService { get; set; } = default!;
        [Inject] private IClientMenuItemService ClientMenuItemService { get; set; } = default!;
        [Inject] private NavigationManager NavigationManager { get; set; } = default!;

        private string selectedProductName = "";
        /// <summary>
        /// The single model bound by the EditForm; it is replaced (not mutated) each time
        /// parameters are set, with either a blank item or the fetched one.
        /// </summary>
        private MenuItemsDTO menuItem = new MenuItemsDTO();
        private MenuItemDTO.IngredientsDTO IngredientsDTO = new MenuItemDTO.IngredientsDTO();
        /// <summary>
        /// The same list object is passed to IngredientSelection and, on create, attached to the
        /// new item in HandleSubmit, so entries the child adds to it are what gets sent.
        /// </summary>
        private List<MenuItemDTO.IngredientsDTO> IngredientsDTOList = new List<MenuItemDTO.IngredientsDTO>();

        /// <summary>
        /// Passed to the submit button on each render; set for the duration of HandleSubmit.
        /// </summary>
        public bool isLoading;
        /// <summary>
        /// File picked through the upload button; it is kept here and only uploaded when the form
        /// is submitted.
        /// </summary>
        public IBrowserFile? FileData;
        /// <summary>
        /// Starts true so the first render, made while OnInitializedAsync is still awaiting, shows
        /// only the progress bar.
        /// </summary>
        private bool loadingProgress = true;
        /// <summary>
        /// Product id to name lookup filled from MasterProductList and handed to the ingredient
        /// selector.
        /// </summary>
        private Dictionary<int, string> productNames = new Dictionary<int, string>();
        private MasterProduct MasterProduct = new MasterProduct();
        private List<MasterProduct> MasterProductList = new List<MasterProduct>();
        private List<BreadcrumbItem> _items = new List<BreadcrumbItem>();

        /// <summary>
        /// Sequence numbers are fixed literals so the diffing stays stable between renders; the two
        /// Id branches are exclusive, which lets both call RenderEditForm with the same numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, PageStyle);
            // Returning early here skips the whole form until OnParametersSetAsync has set
            // menuItem.
            if (loadingProgress)
            {
                builder.OpenComponent<ProgressBar>(1);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "Class", "pa-5 pa-xxl-10");

            builder.OpenComponent<MudText>(4);
            builder.AddComponentParameter(5, "Typo", Typo.h4);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(title => title.AddContent(7, "MENU ITEMS")));
            builder.CloseComponent();

            builder.OpenComponent<MudBreadcrumbs>(8);
            builder.AddComponentParameter(9, "Items", _items);
            builder.AddComponentParameter(10, "Class", "ml-n2");
            builder.CloseComponent();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "mt-n10");
            builder.OpenComponent<BackButton>(13);
            builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create(this, BackNavigation));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "Class", "px-6 px-sm-13 py-3 pb-8 mt-5 container-parent");
            builder.AddAttribute(17, "style", "background: #fff");

            builder.OpenComponent<HeaderInfos>(18);
            builder.AddComponentParameter(19, "title", "MENU");
            builder.CloseComponent();

            // In edit mode the current image is previewed above the form; new items get a spacing
            // wrapper instead, and their form shows the upload button.
            if (Id != 0)
            {
                builder.OpenComponent<MudItem>(20);
                builder.AddComponentParameter(21, "xs", 12);
                builder.AddComponentParameter(22, "sm", 12);
                builder.AddComponentParameter(23, "Class", "text-center");
                builder.AddAttribute(24, "ChildContent", (RenderFragment)RenderImagePreview);
                builder.CloseComponent();

                RenderEditForm(builder, true);
            }
            else
            {
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "mt-3");
                RenderEditForm(builder, false);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders nothing for a new item, and only an empty spacer div when the loaded item has no
        /// image URL.
        /// </summary>
        private void RenderImagePreview(RenderTreeBuilder builder)
        {
            if (Id == 0)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mb-4");
            if (!string.IsNullOrEmpty(menuItem.ImageUrl))
            {
                builder.OpenComponent<MudImage>(2);
                builder.AddComponentParameter(3, "Src", menuItem.ImageUrl);
                builder.AddComponentParameter(4, "Width", (int?)300);
                builder.AddComponentParameter(5, "Fluid", true);
                builder.AddComponentParameter(6, "Elevation", 25);
                builder.AddComponentParameter(7, "Class", "rounded-lg mt-3 mb-0");
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// The EditForm context argument is ignored; the content comes from RenderFormContent.
        /// HandleSubmit runs only after the data-annotation validation rendered inside the form has
        /// passed.
        /// </summary>
        private void RenderEditForm(RenderTreeBuilder builder, bool isEditing)
        {
            builder.OpenComponent<EditForm>(30);
            builder.AddComponentParameter(31, "Model", menuItem);
            builder.AddComponentParameter(32, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleSubmit));
            builder.AddAttribute(33, "ChildContent", (RenderFragment<EditContext>)(context => form => RenderFormContent(form, isEditing)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out the detail fields and the ingredient section as two full-width grid rows,
        /// followed by a right-aligned submit button that reflects isLoading.
        /// </summary>
        private void RenderFormContent(RenderTreeBuilder builder, bool isEditing)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(2);
                grid.AddComponentParameter(3, "xs", 12);
                grid.AddComponentParameter(4, "sm", 12);
                grid.AddComponentParameter(5, "Class", "text-center");
                grid.AddAttribute(6, "ChildContent", (RenderFragment)(details => RenderDetailFields(details, isEditing)));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(7);
                grid.AddComponentParameter(8, "xs", 12);
                grid.AddComponentParameter(9, "sm", 12);
                grid.AddAttribute(10, "ChildContent", (RenderFragment)(ingredients => RenderIngredientSection(ingredients, isEditing)));
                grid.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "d-flex justify-content-end");
            builder.OpenComponent<SubmitEditButton>(13);
            builder.AddComponentParameter(14, "classes", "btn-submit submit-btn");
            builder.AddComponentParameter(15, "isLoading", isLoading);
            builder.AddComponentParameter(16, "title", "SUBMIT");
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// The upload button appears only for new items; uploads go through FileData, and the
        /// button can also set the URL directly through SetImageUrl.
        /// </summary>
        private void RenderDetailFields(RenderTreeBuilder builder, bool isEditing)
        {
            if (!isEditing)
            {
                builder.OpenComponent<FileUploadButton>(0);
                builder.AddComponentParameter(1, "Id", (int?)Id);
                builder.AddComponentParameter(2, "ObjectImg", menuItem.ImageUrl);
                builder.AddComponentParameter(3, "Title", "Menu");
                builder.AddComponentParameter(4, "OnFileDataChanged", EventCallback.Factory.Create<IBrowserFile>(this, HandleFileDataChanged));
                builder.AddComponentParameter(5, "FileData", FileData);
                builder.AddComponentParameter(6, "SetImageUrl", new Func<string, Task>(SetImageUrl));
                builder.CloseComponent();
            }

            builder.OpenComponent<DataAnnotationsValidator>(7);
            builder.CloseComponent();

            // Each helper call is wrapped in its own region so the helper's own sequence numbers,
            // which start at 0, do not clash with this method's numbers or with other calls.
            builder.OpenRegion(8);
            RenderTextField(builder, "mb-5 mt-5", "Item Name", () => menuItem.ItemName, InputType.Text, true, null,
                menuItem.ItemName, value => menuItem.ItemName = value);
            builder.CloseRegion();

            builder.OpenComponent<MudSelect<int>>(9);
            builder.AddComponentParameter(10, "Class", "mb-5");
            builder.AddComponentParameter(11, "Label", "Size (OZ)");
            builder.AddComponentParameter(12, "Variant", Variant.Outlined);
            builder.AddComponentParameter(13, "Margin", Margin.Dense);
            builder.AddComponentParameter(14, "AnchorOrigin", Origin.BottomCenter);
            builder.AddComponentParameter(15, "Value", menuItem.Size);
            // Selecting a size writes straight into menuItem; the other fields in this method are
            // bound the same way through their setValue delegates.
            builder.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<int>(this, value => menuItem.Size = value));
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(options =>
            {
                foreach (var size in SizeOptions)
                {
                    options.OpenComponent<MudSelectItem<int>>(18);
                    options.AddComponentParameter(19, "Value", size);
                    options.CloseComponent();
                }
            }));
            builder.CloseComponent();

            builder.OpenRegion(20);
            RenderEnumSelect(builder, "Variant", "-Select Variant-", menuItem.Variant, value => menuItem.Variant = value);
            builder.CloseRegion();

            builder.OpenRegion(21);
            RenderEnumSelect(builder, "Fruit Type", "-Select Type-", menuItem.FruitType, value => menuItem.FruitType = value);
            builder.CloseRegion();

            builder.OpenRegion(22);
            RenderTextField(builder, "mb-5", "Price", () => menuItem.Price, InputType.Number, true, null,
                menuItem.Price, value => menuItem.Price = value);
            builder.CloseRegion();

            builder.OpenRegion(23);
            RenderTextField(builder, "mb-5", "Description﹙optional﹚", () => menuItem.Description, InputType.Text, false, 5,
                menuItem.Description, value => menuItem.Description = value);
            builder.CloseRegion();
        }

        /// <summary>
        /// Shared builder for MudTextField bindings. The For expression ties the field to
        /// validation messages. Lines is only set when given (5 for the description), Required only
        /// when true, and number inputs get a step of 0.01 so two-decimal values such as 4.50 step
        /// cleanly.
        /// </summary>
        private void RenderTextField<T>(RenderTreeBuilder builder, string cssClass, string label, Expression<Func<T>> forExpression,
            InputType inputType, bool required, int? lines, T value, Action<T> setValue)
        {
            builder.OpenComponent<MudTextField<T>>(0);
            builder.AddComponentParameter(1, "Class", cssClass);
            if (lines.HasValue)
            {
                builder.AddComponentParameter(2, "Lines", lines.Value);
            }
            builder.AddComponentParameter(3, "Label", label);
            builder.AddComponentParameter(4, "For", forExpression);
            builder.AddComponentParameter(5, "InputType", inputType);
            builder.AddComponentParameter(6, "Variant", Variant.Outlined);
            builder.AddComponentParameter(7, "Margin", Margin.Dense);
            if (required)
            {
                builder.AddComponentParameter(8, "Required", true);
            }
            builder.AddComponentParameter(9, "Value", value);
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<T>(this, setValue));
            if (inputType == InputType.Number)
            {
                builder.AddComponentParameter(11, "step", "0.01");
            }
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds an outlined select whose options are every value Enum.GetValues returns for
        /// TEnum, in declaration order, with the placeholder shown until a value is chosen.
        /// </summary>
        private void RenderEnumSelect<TEnum>(RenderTreeBuilder builder, string label, string placeholder, TEnum value, Action<TEnum> setValue)
            where TEnum : struct, Enum
        {
            builder.OpenComponent<MudSelect<TEnum>>(0);
            builder.AddComponentParameter(1, "Class", "mb-5");
            builder.AddComponentParameter(2, "Margin", Margin.Dense);
            builder.AddComponentParameter(3, "AnchorOrigin", Origin.BottomCenter);
            builder.AddComponentParameter(4, "Label", label);
            builder.AddComponentParameter(5, "Placeholder", placeholder);
            builder.AddComponentParameter(6, "Variant", Variant.Outlined);
            builder.AddComponentParameter(7, "Value", value);
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<TEnum>(this, setValue));
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(options =>
            {
                foreach (var option in Enum.GetValues<TEnum>())
                {
                    options.OpenComponent<MudSelectItem<TEnum>>(10);
                    options.AddComponentParameter(11, "Value", option);
                    options.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the bordered ingredient panel with its icon heading, then the
        /// IngredientSelection child.
        /// </summary>
        private void RenderIngredientSection(RenderTreeBuilder builder, bool isEditing)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "Style", "border: 1px solid #E0EAF7; border-radius: 10px;");
            builder.AddAttribute(2, "Class", "pa-4 pa-md-7");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "mt-1");
            builder.OpenComponent<MudText>(5);
            builder.AddComponentParameter(6, "Typo", Typo.h4);
            builder.AddComponentParameter(7, "class", "");
            builder.AddComponentParameter(8, "style", "font-size: 14px !important; font-weight: 500!important; letter-spacing: .3px!important; color: #536B89 !important;");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudImage>(10);
                title.AddComponentParameter(11, "Style", "height:28px; width:28px; margin-bottom: 2px;");
                title.AddComponentParameter(12, "Class", "mr-1");
                title.AddComponentParameter(13, "Src", "images/navbar_imgs/bag.png");
                title.CloseComponent();
                title.AddMarkupContent(14, "\n                                        INGREDIENT SELECTION :\n                                    ");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<IngredientSelection>(15);
            builder.AddComponentParameter(16, "Id", Id);
            // The loaded item is handed to the child only in edit mode; for a new item that
            // parameter is not set at all.
            if (isEditing)
            {
                builder.AddComponentParameter(17, "MenuItemsDTO", menuItem);
            }
            builder.AddComponentParameter(18, "IngredientsDTO", IngredientsDTO);
            builder.AddComponentParameter(19, "IngredientsDTOList", IngredientsDTOList);
            builder.AddComponentParameter(20, "MasterProductList", MasterProductList);
            builder.AddComponentParameter(21, "productNames", productNames);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Runs once before the first OnParametersSetAsync; while it awaits the product list, the
        /// page renders with the progress bar.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            MasterProductList = await ClientMasterProductService.GetAllMasterProductsList();
            if (Id != 0)
            {
                // For Id 5 the trail reads "Menu Items" > "Manage" (linking to /all-menus) > "5",
                // with the first and last entries disabled.
                _items = new List<BreadcrumbItem>
            {
                new BreadcrumbItem("Menu Items", "#", disabled: true),
                new BreadcrumbItem("Manage", "/all-menus"),
                new BreadcrumbItem($"{Id}", "#", disabled: true)
            };
            }
            else
            {
                _items = new List<BreadcrumbItem>
            {
                new BreadcrumbItem("Menu Items", "#", disabled: true),
                new BreadcrumbItem("Add Item", "/single-menu"),
            };
            }

            // Indexer assignment means a repeated product id keeps the name of the last product
            // with that id instead of throwing.
            foreach (var product in MasterProductList)
            {
                productNames[product.Id] = product.Name;
            }
        }

        /// <summary>
        /// Runs after initialization and again whenever parameters change. The progress bar is
        /// shown while the item is fetched, and the form is then rebuilt around the new menuItem.
        /// </summary>
        protected async override Task OnParametersSetAsync()
        {
            loadingProgress = true;
            if (Id == 0)
            {
                mudFileName = "UPLOAD IMAGE";
                menuItem = new MenuItemsDTO();
            }
            else
            {
                mudFileName = "RE-UPLOAD IMAGE";
                menuItem = await ClientMenuItemService.GetSingleMenuItem(Id);
            }
            loadingProgress = false;
        }
        /// <summary>
        /// Callback from the upload button that sets the image URL directly on the model, which
        /// also satisfies the image check in HandleSubmit.
        /// </summary>
        private async Task SetImageUrl(string imageUrl)
        {
            menuItem.ImageUrl = imageUrl;
        }

        /// <summary>
        /// Only records the picked file; nothing is uploaded until HandleSubmit.
        /// </summary>
        public async Task HandleFileDataChanged(IBrowserFile fileData)
        {
            FileData = fileData;
        }
        /// <summary>
        /// Both flags are raised first so the button and page show progress, and every path that
        /// finishes resets them. An image is required: either the item already has a URL or a file
        /// has been picked.
        /// </summary>
        private async Task HandleSubmit()
        {
            loadingProgress = true;
            isLoading = true;
            if (string.IsNullOrEmpty(menuItem.ImageUrl) && FileData == null)
            {
                loadingProgress = false;
                isLoading = false;
                ModifiedSnackBar.ShowMessage("Image is required.", Severity.Warning);
                return;
            }
            if (Id != 0)
            {
                // When editing, a new file replaces the URL only if the upload returns a non-empty
                // one; otherwise the existing URL is kept and the update still goes ahead.
                if (FileData != null)
                {
                    string url = await ClientBlobStorageService.UploadMenuItem(FileData);
                    if (!string.IsNullOrEmpty(url))
                    {
                        menuItem.ImageUrl = url;
                    }
                }
                await ClientMenuItemService.UpdateMenuItems(Id, menuItem);
            }
            else
            {
                // A new item is created only when a file was picked and the upload returned a
                // non-empty URL. If the upload comes back empty, nothing is created and the user is
                // told so.
                if(FileData != null)
                {
                    string url = await ClientBlobStorageService.UploadMenuItem(FileData);
                    if (!string.IsNullOrEmpty(url))
                    {
                        // Ingredients gathered in the shared list are attached only on the create
                        // path, immediately before the create call.
                        menuItem.IngredientsDTO = IngredientsDTOList;
                        menuItem.ImageUrl = url;
                        await ClientMenuItemService.CreateMenuItem(menuItem);
                    }
                    else
                    {
                        ModifiedSnackBar.ShowMessage("Failed to Create Menu", Severity.Error);
                    }
                }
                
            }

            loadingProgress = false;
            isLoading = false;
        }

        /// <summary>
        /// Client-side navigation back to the menu list, without a forced reload; it pushes a new
        /// history entry rather than replacing the current one.
        /// </summary>
        public void BackNavigation()
        {
            NavigationManager.NavigateTo("/all-menus", false, false);
        }
    }
}
