/*
 * Calls the api/masterproduct endpoints from the client. Reads come in two forms.
 * GetAllMasterProducts refreshes the shared masterProducts list, which pages read after awaiting
 * it. The other reads return their own lists or pages, with an empty object in place of a null
 * body. Every write goes through ReadResult, which reads the id the server returns, shows a
 * snackbar and navigates to a list page when the caller names one. Because the service is scoped,
 * the cached list is shared by everything using the same instance.
 */
using System.Net.Http.Json;
using PelriRa.Client.Utilities;
using PelriRa.Shared.Models.MasterProduct;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace PelriRa.Client.Services.ClientMasterProductService;

/// <summary>
/// Wraps the master product endpoints, caching the last list in masterProducts; create and update
/// navigate back to their list page.
/// </summary>
public class ClientMasterProductService : IClientMasterProductService
{
    private readonly HttpClient _http;
    private readonly NavigationManager _navigationManager;
    private readonly ModifiedSnackBar _modifiedSnackBar;

    /// <summary>
    /// Replaced as a whole, never appended to, by GetAllMasterProducts.
    /// </summary>
    public List<MasterProduct> masterProducts { get; set; } = new();

    public ClientMasterProductService(HttpClient http, NavigationManager navigationManager,
        ModifiedSnackBar modifiedSnackBar)
    {
        _http = http;
        _navigationManager = navigationManager;
        _modifiedSnackBar = modifiedSnackBar;
    }

    public async Task GetAllMasterProducts()
    {
        var response = await _http.GetAsync("api/masterproduct/all-products");
        // A failure status empties the cache rather than leaving an older list in place.
        if (!response.IsSuccessStatusCode) { masterProducts = new List<MasterProduct>(); return; }

        var result = await response.Content.ReadFromJsonAsync<List<MasterProduct>>();
        // A JSON null body keeps the previous list.
        if (result != null) masterProducts = result;
    }

    public async Task<List<MasterProduct>> GetAllMasterProductsList()
    {
        // Unlike GetAllMasterProducts, this does not check the status. GetFromJsonAsync throws on
        // a failure status, and only a null body becomes an empty list.
        var result = await _http.GetFromJsonAsync<List<MasterProduct>>("api/masterproduct/all-products");
        return result ?? new List<MasterProduct>();
    }

    public async Task<List<MasterProduct>> GetAllLowStocks()
    {
        var result = await _http.GetFromJsonAsync<List<MasterProduct>>("api/masterproduct/low-stocks");
        return result ?? new List<MasterProduct>();
    }

    public async Task<MasterProduct> GetSingleMasterProduct(int id)
    {
        var response = await _http.GetAsync($"api/masterproduct/{id}");
        // Only 404 gives null; other statuses are parsed as a product.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound) return null;

        return await response.Content.ReadFromJsonAsync<MasterProduct>();
    }

    public async Task<int> CreateMasterProduct(MasterProduct payload)
    {
        var response = await _http.PostAsJsonAsync("api/masterproduct/add-product", payload);
        // "all-products" is a relative route, so navigation resolves it against the app's base
        // URI.
        return await ReadResult(response, "Product Created Successfully", "Failed to Create Product", "all-products");
    }

    public async Task<int> UpdateMasterProduct(MasterProduct payload)
    {
        var response = await _http.PutAsJsonAsync($"api/masterproduct/update-product/{payload.Id}", payload);
        return await ReadResult(response, "Product Updated Successfully", "Failed to Update Product", "all-products");
    }

    public async Task<int> UpdateMasterInventory(MasterInventory payload)
    {
        var response = await _http.PutAsJsonAsync($"api/masterproduct/update-master-inventory/{payload.Id}", payload);
        // This update returns to the inventory list instead of the product list.
        return await ReadResult(response, "Inventory Updated Successfully", "Failed to Update Inventory", "all-inventories");
    }

    public async Task<int> UpdateInventory(MasterInventory payload)
    {
        var response = await _http.PutAsJsonAsync("api/masterproduct/update-inventory", payload);
        // With no list page named, the user stays where they are, whatever the outcome.
        return await ReadResult(response, "Inventory Updated Successfully", "Failed to Update Inventory", null);
    }

    public async Task<PaginatedTableResponse<MasterProduct>> GetAllProductPaginated(GetPaginatedDTO request)
    {
        // Take and Skip page the results; for example, Take=10 and Skip=20 asks for the third page
        // of ten. These values are put in unescaped.
        string url = $"api/masterproduct/all-product-paginated?Take={request.Take}&Skip={request.Skip}&Status={request.Status}";
        var response = await _http.GetFromJsonAsync<PaginatedTableResponse<MasterProduct>>(url);
        return response ?? new PaginatedTableResponse<MasterProduct>();
    }

    public async Task<PaginatedTableResponse<MasterProduct>> SearchProduct(string SearchText)
    {
        // Search text is escaped, and null is sent as an empty search.
        var response = await _http.GetFromJsonAsync<PaginatedTableResponse<MasterProduct>>($"api/masterproduct/search-product?Search={Uri.EscapeDataString(SearchText ?? string.Empty)}");
        return response ?? new PaginatedTableResponse<MasterProduct>();
    }

    public async Task<int> EnableProduct(int id)
    {
        var response = await _http.PutAsync($"api/masterproduct/enable-product/{id}", null);
        // Enable and disable do not navigate, so the calling page must refresh its own data.
        return await ReadResult(response, "Product Enabled", "Failed to Enable Product", null);
    }

    public async Task<int> DisableProduct(int id)
    {
        var response = await _http.PutAsync($"api/masterproduct/disable-product/{id}", null);
        return await ReadResult(response, "Product Disabled", "Failed to Disable Product", null);
    }

    /// <summary>
    /// A zero id counts as "did nothing" and returns quietly; the list page is opened after a
    /// success or failure when one is named.
    /// </summary>
    private async Task<int> ReadResult(HttpResponseMessage response, string success, string failure, string listPage)
    {
        if (response.IsSuccessStatusCode)
        {
            var id = await response.Content.ReadFromJsonAsync<int>();
            // A success whose body is 0 shows no message and does not navigate, whereas a failure
            // status does both.
            if (id == 0) return 0;

            _modifiedSnackBar.ShowMessage(success, Severity.Success);
            // NavigateTo with a relative page keeps the app's base path, so "all-products" opens
            // the product list page.
            if (listPage != null) _navigationManager.NavigateTo(listPage);
            return id;
        }

        // The failure text is the caller's fixed message; the server's response body is not read
        // here.
        _modifiedSnackBar.ShowMessage(failure, Severity.Error);
        // Failures navigate as well. For example, a failed create shows "Failed to Create Product"
        // and returns to all-products, leaving the form.
        if (listPage != null) _navigationManager.NavigateTo(listPage);
        return 0;
    }
}
