/*
 * Backs a page listing master products with their inventory, fetched from the product service one
 * page at a time or as a text search. The shared Paginated object holds the current Skip and Take,
 * and TextValue decides whether paging events call the paged listing or the search. Each handler
 * sets tableLoading, awaits the service, copies the count and rows into TotalItems and
 * MasterProducts, and then clears the flag. Pressing Enter in a row saves that row's inventory and
 * reloads the paged listing.
 */
#pragma warning disable CS8603,CS8618,CS8600,CS8629,CS8620
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientMasterProductService;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
namespace PelriRa.Client.Pages.MasterInventory;
using PelriRa.Shared.Models.MasterProduct;

[Authorize(Roles = "POWERUSER, WAREHOUSE_ADMIN")]
[Route("/all-inventories")]
public partial class AllMasterInventory : ComponentBase
{


    [Inject]
    private IClientMasterProductService ClientMasterProductService { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IJSRuntime JavaScript { get; set; }
    //pagniation properties
    private int TotalItems { get; set; }
    /// <summary>
    /// Remembered apart from Paginated so that clearing the search can go back to the page size the
    /// user last chose.
    /// </summary>
    private int RowsPerPage { get; set; } = 10;
    public string TextValue { get; set; } = string.Empty;
    GetPaginatedDTO Paginated = new();
    List<MasterProduct> MasterProducts = new();
    private MasterProduct singleMasterProduct = new();
    private PelriRa.Shared.Models.MasterProduct.MasterInventory singleMasterInventory = new();
    /// <summary>
    /// runningLowPopUP starts true and is only cleared by unrenderLowStock.
    /// </summary>
    bool loadingProgress = true, tableLoading = true, runningLowPopUP = true;

    List<BreadcrumbItem> _items = new List<BreadcrumbItem>()
        {
    new BreadcrumbItem("Inventory", "#", true),
    new BreadcrumbItem("Manage", "/all-inventories", false)
        };

    protected override async Task OnInitializedAsync()
    {
        loadingProgress = true;
        tableLoading = true;
        // The first load uses Paginated as it was created, before any table state has set Skip or
        // Take.
        PaginatedTableResponse<MasterProduct> response = await ClientMasterProductService.GetAllProductPaginated(Paginated);
        TotalItems = response.Count;
        MasterProducts = response.ResponseData;
        loadingProgress = false;
        tableLoading = false;
        // The rows are rendered first, so the script sees them.
        StateHasChanged();
        await JavaScript.InvokeVoidAsync("TablePaginate");
    }
    private void unrenderLowStock() => runningLowPopUP = false;
    private void ShowInventory(int id) => NavigationManager.NavigateTo($"single-inventory/{id}", false, false);

    //start pagination
    private async Task HandleKeyDown(KeyboardEventArgs args, MasterProduct product)
    {
        // Other keys are ignored, so typing into the row does nothing until Enter is pressed.
        if (args.Key == "Enter")
        {
            await EditProductQty(product);
        }
    }
    //All below method ill use it in razor
    private async void HandleRowsPerPageChangedInRazor(TableStates state)
    {
        tableLoading = true;
        RowsPerPage = state.PageSize;
        // The page index starts at zero: page 2 with 10 rows gives Skip 20 and Take 10.
        Paginated.Skip = state.Page * state.PageSize;
        Paginated.Take = state.PageSize;
        // A search takes only the text, so while TextValue is set the Skip and Take stored above
        // are not sent.
        PaginatedTableResponse<MasterProduct> response = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterProductService.GetAllProductPaginated(Paginated)
            : await ClientMasterProductService.SearchProduct(TextValue);
        TotalItems = response.Count;
        MasterProducts = response.ResponseData;
        tableLoading = false;
        StateHasChanged();
    }
    private async void HandleSearchTextValue(string textValue)
    {
        // Kept so the paging handlers go on searching while the text is there.
        TextValue = textValue;
        if (!string.IsNullOrWhiteSpace(textValue))
        {
            tableLoading = true;
            PaginatedTableResponse<MasterProduct> response = await ClientMasterProductService.SearchProduct(textValue);
            TotalItems = response.Count;
            MasterProducts = response.ResponseData;
            tableLoading = false;
            StateHasChanged();
        }
        else
        {
            tableLoading = true;
            // Clearing the text goes back to the first page but keeps the chosen page size.
            Paginated.Skip = 0;
            Paginated.Take = RowsPerPage;
            PaginatedTableResponse<MasterProduct> response = await ClientMasterProductService.GetAllProductPaginated(Paginated);
            TotalItems = response.Count;
            MasterProducts = response.ResponseData;
            tableLoading = false;
            StateHasChanged();
        }
    }
    private async void HandlePaginatedBtn(TableStates state)
    {
        tableLoading = true;
        // Same offset rule as the rows-per-page handler: Skip is the page index times the page
        // size.
        Paginated.Skip = state.Page * state.PageSize;
        Paginated.Take = state.PageSize;
        PaginatedTableResponse<MasterProduct> response = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterProductService.GetAllProductPaginated(Paginated)
            : await ClientMasterProductService.SearchProduct(TextValue);
        TotalItems = response.Count;
        MasterProducts = response.ResponseData;
        tableLoading = false;
        StateHasChanged();
    }
    private async Task EditProductQty(MasterProduct product)
    {
        tableLoading = true;
        // Sends the row's MasterInventory, which holds any quantity typed in, before reloading.
        await ClientMasterProductService.UpdateInventory(product.MasterInventory);
        StateHasChanged();
        // Reloads with the stored Paginated offsets and not with the search, so the table shows
        // the current paged listing.
        PaginatedTableResponse<MasterProduct> response = await ClientMasterProductService.GetAllProductPaginated(Paginated);
        TotalItems = response.Count;
        MasterProducts = response.ResponseData;
        tableLoading = false;
    }

}
