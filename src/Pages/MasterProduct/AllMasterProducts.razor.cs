using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientMasterProductService;
using PelriRa.Shared.Models.MasterProduct;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using MasterProductShared = PelriRa.Shared.Models.MasterProduct.MasterProduct;

namespace PelriRa.Client.Pages.MasterProduct
{
    [Authorize(Roles = "POWERUSER")]
    [Route("/all-products")]


    public partial class AllMasterProducts
    {
        [Inject]
        private IJSRuntime JavaScript { get; set; } = default!;
        [Inject]
        private IDialogService DialogService { get; set; } = default!;
        [Inject]
        private IClientMasterProductService ClientMasterProductService { get; set; } = default!;
        [Inject]
        private NavigationManager NavigationManager { get; set; } = default!;
        /// <summary>
        /// Total number of items available for pagination.
        /// </summary>
        private int TotalItems { get; set; }

        /// <summary>
        /// Number of rows to display per page in the table.
        /// </summary>
        private int RowsPerPage { get; set; } = 10;

        /// <summary>
        /// Text value used for search functionality.
        /// </summary>
        public string TextValue { get; set; } = string.Empty;

        /// <summary>
        /// Object representing pagination parameters.
        /// </summary>
        private GetPaginatedDTO Paginated = new();

        /// <summary>
        /// List of MasterProducts retrieved from the server.
        /// </summary>
        private List<MasterProductShared> MasterProducts = new();

        /// <summary>
        /// Selected MasterProduct for display in single mode.
        /// </summary>
        private MasterProductShared singleMasterProduct = new();

        /// <summary>
        /// Flag to indicate whether data is currently being loaded (e.g., for progress indicators).
        /// </summary>
        private bool loadingProgress = true;

        /// <summary>
        /// Flag to indicate whether a table operation is in progress (to disable interactions).
        /// </summary>
        private bool tableLoading = true;

        // Breadcrumbs
        private List<BreadcrumbItem> _items = new()
        {
            new BreadcrumbItem("Products", href: "#", disabled: true),
            new BreadcrumbItem("Manage", href: "/all-products", disabled: false)
        };

        protected override async Task OnInitializedAsync()
        {
            loadingProgress = true;
            tableLoading = true;

            // This first load runs with a default-constructed Paginated. Later loads always set
            // Skip and Take themselves.
            var paginatedResponse = await ClientMasterProductService.GetAllProductPaginated(Paginated);
            TotalItems = paginatedResponse.Count;
            MasterProducts = paginatedResponse.ResponseData;

            // Both flags start true, so the progress bar shows in place of the whole page until
            // the first load has finished.
            loadingProgress = false;
            tableLoading = false;
            // The table is drawn first, so the TablePaginate script finds it.
            StateHasChanged();
            await JavaScript.InvokeVoidAsync("TablePaginate");
        }

        /// <summary>
        /// Navigates to the page for viewing a specific product.
        /// </summary>
        /// <param name="id">The ID of the product to view.</param>
        private void ShowProduct(int id)
        {
            NavigationManager.NavigateTo($"single-product/{id}");
        }

        /// <summary>
        /// Navigates to the page for creating a new product.
        /// </summary>
        public void CreateProduct()
        {
            NavigationManager.NavigateTo("/single-product");
        }

        /// <summary>
        /// Asks for confirmation, then enables the product and reloads the current page when the
        /// change succeeds.
        /// </summary>
        private async Task EnableProduct(int id)
        {
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure you want enable this product?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", Color.Secondary);

            var dialog = DialogService.Show<ApprovalDialog>("Enable Product", parameters);
            var result = await dialog.Result;
            // The list is changed only when the dialog returns a true bool. Cancel, a close with
            // no data, or any other value does nothing.
            if (result.Data is bool confirmed && confirmed)
            {
                var response = await ClientMasterProductService.EnableProduct(id);
                // The list is reloaded only when the service returns a positive number. Zero or a
                // negative result leaves the table as it was, and nothing is shown to the user.
                if (response > 0)
                {
                    // The reload reuses the current Paginated, so the user stays on the same page.
                    // A search filter active at that moment is not applied again.
                    var paginatedResponse = await ClientMasterProductService.GetAllProductPaginated(Paginated);
                    TotalItems = paginatedResponse.Count;
                    MasterProducts = paginatedResponse.ResponseData;
                }
            }
        }

        /// <summary>
        /// The disable flow matches the enable flow apart from the dialog text, the colour and the
        /// service call.
        /// </summary>
        private async Task DisableProduct(int id)
        {
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure you want disable this product?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", Color.Error);

            var dialog = DialogService.Show<ApprovalDialog>("Disable Product", parameters);
            var result = await dialog.Result;
            if (result.Data is bool confirmed && confirmed)
            {
                var response = await ClientMasterProductService.DisableProduct(id);
                // A positive service result is the only case that refreshes the table, and the
                // reload keeps the current page offset.
                if (response > 0)
                {
                    var paginatedResponse = await ClientMasterProductService.GetAllProductPaginated(Paginated);
                    TotalItems = paginatedResponse.Count;
                    MasterProducts = paginatedResponse.ResponseData;
                }
            }
        }

        /// <summary>
        /// Asynchronous method to load MasterProducts and update TotalItems.
        /// </summary>
        /// <param name="state">The virtualization event Datas</param>
        private async void HandleRowsPerPageChangedInRazor(TableStates state)
        {
            tableLoading = true;
            RowsPerPage = state.PageSize; // Update RowsPerPage with the selected value

            // Skip is page index times page size, counted from zero: page 2 at 10 rows gives Skip
            // 20 and Take 10. The rows-per-page change runs through the same formula, so the
            // current page index is kept and the offset is rescaled to the new size.
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;
            var paginatedResponse = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterProductService.GetAllProductPaginated(Paginated) : await ClientMasterProductService.SearchProduct(TextValue);
            TotalItems = paginatedResponse.Count;
            MasterProducts = paginatedResponse.ResponseData;

            tableLoading = false;

            // StateHasChanged is called explicitly because an async void handler that the caller
            // does not await is not followed by an automatic re-render once the response arrives.
            StateHasChanged();
        }

        /// <summary>
        /// Asynchronous method to search SKU MasterProducts
        /// </summary>
        /// <param name="textValue">The searched SKU MasterProduct</param>
        private async void HandleSearchTextValue(string textValue)
        {
            // Kept so that paging and page-size changes search again while a term is in force.
            TextValue = textValue;
            if (!string.IsNullOrWhiteSpace(textValue))
            {
                tableLoading = true;

                // A search call sends only the text, so Paginated is left unchanged. The next page
                // or size change searches again with the kept TextValue.
                var paginatedResponse = await ClientMasterProductService.SearchProduct(textValue);
                TotalItems = paginatedResponse.Count;
                MasterProducts = paginatedResponse.ResponseData;
                tableLoading = false;
                StateHasChanged();
            }
            else
            {
                tableLoading = true;
                // Clearing the search restarts from the first page at the current page size, so an
                // offset left over from earlier paging is dropped.
                Paginated.Skip = 0;
                Paginated.Take = RowsPerPage;
                var paginatedResponse = await ClientMasterProductService.GetAllProductPaginated(Paginated);
                TotalItems = paginatedResponse.Count;
                MasterProducts = paginatedResponse.ResponseData;
                tableLoading = false;
                StateHasChanged();
            }

        }

        /// <summary>
        /// Asynchronous method to paginate table MasterProducts
        /// </summary>
        /// <param name="state">The virtualization event Datas</param>
        private async void HandlePaginatedBtn(TableStates state)
        {
            tableLoading = true;
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;

            var paginatedResponse = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterProductService.GetAllProductPaginated(Paginated) : await ClientMasterProductService.SearchProduct(TextValue);
            TotalItems = paginatedResponse.Count;
            MasterProducts = paginatedResponse.ResponseData;
            tableLoading = false;
            StateHasChanged();
        }

    }
}
