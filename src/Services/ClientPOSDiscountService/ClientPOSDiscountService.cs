/*
 * Client-side wrapper over the POS discount HTTP endpoints that pages use to create, read, update,
 * page through, search, enable and disable discounts. Each write call reads an int from the
 * response body and treats 0 as a quiet failure. A nonzero result shows a success snackbar, and
 * create and update also go to the discount list. A non-success status shows an error snackbar and
 * returns 0, and create and update navigate away in that case too. Read calls return null on a
 * 404, or an empty response object when the body deserializes to null.
 */
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.WarehouseDTO;
using PelriRa.Shared.Models.Sales;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Net.Http.Json;

namespace PelriRa.Client.Services.ClientPOSDiscountService;

public class ClientPOSDiscountService : IClientPOSDiscountService
{
    private readonly HttpClient _http;
    private readonly NavigationManager _navigationManager;
    private readonly ModifiedSnackBar _modifiedSnackBar;

    public ClientPOSDiscountService(HttpClient http, NavigationManager navigationManager, ModifiedSnackBar modifiedSnackBar)
    {
        _http = http;
        _navigationManager = navigationManager;
        _modifiedSnackBar = modifiedSnackBar;
    }

    //Create
    public async Task<int> CreateDiscount(SODiscount payload)
    {
        var response = await _http.PostAsJsonAsync("api/posdiscount/add-discount", payload);

        if (response.IsSuccessStatusCode)
        {
            var result = await response.Content.ReadFromJsonAsync<int>();
            // A success status with a 0 body returns 0 with no snackbar and no navigation, so the
            // caller stays on the current page and shows no message.
            if(result == 0)
            {
                return 0;
            }
            
            _modifiedSnackBar.ShowMessage("Discount Created Successfully", Severity.Success);
            // With forceLoad false this is client-side navigation, so the app is not reloaded and
            // injected services keep their state.
            _navigationManager.NavigateTo("all-discounts", forceLoad: false);
            return result;
        }
        _modifiedSnackBar.ShowMessage("Failed to Create Discount", Severity.Error);
        _navigationManager.NavigateTo("all-discounts", forceLoad: false);
        return 0;
    }
    //single
    public async Task<SODiscount> GetSingleDiscount(int id)
    {
        var response = await _http.GetAsync($"api/posdiscount/{id}");
        // Only a 404 yields null; any other status goes on to deserialize the body as a discount.
        if(response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return null;
        }

        return await response.Content.ReadFromJsonAsync<SODiscount>();
    }

    //Update
    public async Task<int> UpdateDiscount(int id, SODiscount payload)
    {
        // The route is built from payload.Id, so the payload must carry the id of the discount
        // being updated.
        var response = await _http.PutAsJsonAsync($"api/posdiscount/update-discount/{payload.Id}", payload);

        if (response.IsSuccessStatusCode)
        {
            var result = await response.Content.ReadFromJsonAsync<int>();

            if (result == 0)
            {
                return 0;
            }

            _modifiedSnackBar.ShowMessage("Discount Updated Successfully", Severity.Success);
            _navigationManager.NavigateTo("all-discounts", forceLoad: false);
            return result;
        }
        _modifiedSnackBar.ShowMessage("Failed to Update Discount", Severity.Error);
        _navigationManager.NavigateTo("all-discounts", forceLoad: false);
        return 0;
    }

    //Paginated
    public async Task<PaginatedTableResponse<SODiscount>> GetAllDiscountPaginated(GetPaginatedDTO request)
    {
        // GetFromJsonAsync throws on a non-success status, so only a null JSON body reaches the
        // fallback below.
        var result = await _http.GetFromJsonAsync<PaginatedTableResponse<SODiscount>>($"api/posdiscount/all-discount-paginated?Take={request.Take}&Skip={request.Skip}&Status={request.Status}");

        return result ?? new PaginatedTableResponse<SODiscount>();
    }

    //Search
    public async Task<PaginatedTableResponse<SODiscount>> SearchDiscount(string SearchText)
    {
        // EscapeDataString percent-encodes the text, so "a&b" is sent as "a%26b" and cannot split
        // the query; a null search is sent as an empty value.
        var result = await _http.GetFromJsonAsync<PaginatedTableResponse<SODiscount>>($"api/posdiscount/search-discount?Search={Uri.EscapeDataString(SearchText ?? string.Empty)}");

        return result ?? new PaginatedTableResponse<SODiscount>();
    }


    /// <summary>
    /// Enable and disable follow the same 0-means-silent rule but stay on the current page after
    /// the snackbar, unlike create and update.
    /// </summary>
    public async Task<int> EnableDiscount(int id)
    {
        // Passing null content sends the PUT with no body; the id in the route is all the server
        // receives.
        var response = await _http.PutAsync($"api/posdiscount/enable-discount/{id}", null);

        if (response.IsSuccessStatusCode)
        {
            var result = await response.Content.ReadFromJsonAsync<int>();

            if (result == 0)
            {
                return 0;
            }

            _modifiedSnackBar.ShowMessage("Discount Successfully Enabled", Severity.Success);
            return result;
        }
        _modifiedSnackBar.ShowMessage("Failed to Enable Discount", Severity.Error);
        return 0;
    }

    public async Task<int> DisableDiscount(int id)
    {
        var response = await _http.PutAsync($"api/posdiscount/disable-discount/{id}", null);

        if (response.IsSuccessStatusCode)
        {
            var result = await response.Content.ReadFromJsonAsync<int>();

            if (result == 0)
            {
                return 0;
            }

            _modifiedSnackBar.ShowMessage("Discount Successfully Disabled", Severity.Success);
            return result;
        }
        _modifiedSnackBar.ShowMessage("Failed to Disable Discount", Severity.Error);
        return 0;
    }
}
