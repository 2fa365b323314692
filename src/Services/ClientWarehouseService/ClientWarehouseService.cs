/*
 * Client-side wrapper over the warehouse HTTP endpoints for RFM entries and deliveries. Create and
 * update calls share one pattern: read an int result and stay silent when it is 0. Otherwise they
 * show a success snackbar and navigate to the matching list page, and a non-success status shows
 * an error and navigates anyway. Two public lists act as a cache, filled by GetAllDelivery and
 * GetAllDeliveryItems, for components to read after those calls finish. Paged and search reads
 * fall back to an empty response when the body is null.
 */
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.WarehouseDTO;
using PelriRa.Shared.Models.Warehouse;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Net.Http.Json;

namespace PelriRa.Client.Services.ClientWarehouseService;
public class ClientWarehouseService : IClientWarehouseService
{
    private readonly HttpClient _http;
    private readonly NavigationManager _navigationManager;
    private readonly ModifiedSnackBar _modifiedSnackBar;
    /// <summary>
    /// GetAllDelivery replaces this list by assignment rather than changing it in place, so a
    /// reference taken earlier still points at the old list.
    /// </summary>
    public List<WarehouseDelivery> WarehouseDeliveries { get; set; } = new List<WarehouseDelivery>();
    /// <summary>
    /// Holds the items of whichever delivery id GetAllDeliveryItems loaded last; the list is not
    /// keyed by id.
    /// </summary>
    public List<WarehouseDeliveryItem> WarehouseDeliveryItems { get; set; } = new List<WarehouseDeliveryItem>();

    public ClientWarehouseService(HttpClient http, NavigationManager navigationManager, ModifiedSnackBar modifiedSnackBar)
    {
        _http = http;
        _navigationManager = navigationManager;
        _modifiedSnackBar = modifiedSnackBar;
    }

    public async Task<int> CreateRFM(RFMDTO payload)
    {
        var response = await _http.PostAsJsonAsync("api/warehouse/add-rfm", payload);

        if (response.IsSuccessStatusCode)
        {
            var result = await response.Content.ReadFromJsonAsync<int>();
            if(result == 0)
            {
                return 0;
            }
            
            _modifiedSnackBar.ShowMessage("Entry Created Successfully", Severity.Success);
            _navigationManager.NavigateTo("all-rfms", forceLoad: false);
            return result;
        }
        _modifiedSnackBar.ShowMessage("Failed to Create Entry", Severity.Error);
        _navigationManager.NavigateTo("all-rfms", forceLoad: false);
        return 0;
    }

    //Update
    public async Task<int> UpdateRFM(RFMDTO payload,int id)
    {
        // Here the route uses the id argument, not a value taken from the payload.
        var response = await _http.PutAsJsonAsync($"api/warehouse/update-rfm/{id}", payload);

        if (response.IsSuccessStatusCode)
        {
            var result = await response.Content.ReadFromJsonAsync<int>();

            if (result == 0)
            {
                return 0;
            }

            _modifiedSnackBar.ShowMessage("RFM Updated Successfully", Severity.Success);
            _navigationManager.NavigateTo("all-rfms", forceLoad: false);
            return result;
        }
        _modifiedSnackBar.ShowMessage("Failed to Update RFM", Severity.Error);
        _navigationManager.NavigateTo("all-rfms", forceLoad: false);
        return 0;
    }

    //Get single
    public async Task<GetRFMDTO> GetSingleRFM(int id)
    {
        var response = await _http.GetAsync($"api/warehouse/{id}");
        // Only a 404 yields null; any other status goes on to deserialize the body as a GetRFMDTO.
        if(response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return null;
        }

        return await response.Content.ReadFromJsonAsync<GetRFMDTO>();
    }

    //Paginated
    public async Task<PaginatedTableResponse<GetRFMDTO>> GetAllRFMPaginated(GetPaginatedDTO request)
    {
        var result = await _http.GetFromJsonAsync<PaginatedTableResponse<GetRFMDTO>>($"api/warehouse/all-rfms-paginated?Take={request.Take}&Skip={request.Skip}&Status={request.Status}");

        return result ?? new PaginatedTableResponse<GetRFMDTO>();
    }

    public async Task<PaginatedTableResponse<GetRFMDTO>> SearchRFM(string SearchText, string status)
    {
        // Both values are escaped, and a null status is sent as an empty Status value, so the
        // server decides how to treat it.
        var result = await _http.GetFromJsonAsync<PaginatedTableResponse<GetRFMDTO>>($"api/warehouse/search-rfm?Search={Uri.EscapeDataString(SearchText ?? string.Empty)}" + $"&Status={Uri.EscapeDataString(status ?? string.Empty)}");

        return result ?? new PaginatedTableResponse<GetRFMDTO>();
    }


    public async Task GetAllDelivery()
    {
        var result = await _http.GetAsync("api/warehouse/all-delivery");

        // A failed status resets the cache to a new empty list, so callers never see deliveries
        // from an earlier successful call.
        if (!result.IsSuccessStatusCode)
        { 
            WarehouseDeliveries = new List<WarehouseDelivery>();
            return;
        }
        
        var data = await result.Content.ReadFromJsonAsync<List<WarehouseDelivery>>();

        // An empty list clears the cache too; only a null body leaves the earlier cache in place.
        if(data is not null)
        {
            WarehouseDeliveries = data;
        }
    }

    public async Task<List<WarehouseDeliveryItem>> GetAllDeliveryItems(int id)
    {
        // GetFromJsonAsync throws on a non-success status, so in that case the cache is left alone
        // and the exception reaches the caller.
        var result = await _http.GetFromJsonAsync<List<WarehouseDeliveryItem>>($"api/warehouse/all-delivery-items/{id}");

        if (result is not null)
        {
            WarehouseDeliveryItems = result;
        }

        // Returns the cached list, so after a null body the caller gets the items from the
        // previous call, which may belong to a different delivery id.
        return WarehouseDeliveryItems;
    }
    public async Task<WarehouseDeliveryItem> GetSingleDelivery(int id)
    {
        var response = await _http.GetAsync($"api/warehouse/single-delivery/{id}");
        // Only a 404 yields null; any other status goes on to deserialize the body as a single
        // delivery item.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            return null;
        }

        return await response.Content.ReadFromJsonAsync<WarehouseDeliveryItem>();
    }


    public async Task<int> CreateDelivery(WarehouseDeliveryDTO payload)
    {
        var response = await _http.PostAsJsonAsync("api/warehouse/add-delivery", payload);

        if (response.IsSuccessStatusCode)
        {
            var result = await response.Content.ReadFromJsonAsync<int>();
            if(result == 0)
            {
                return 0;
            }
            
            _modifiedSnackBar.ShowMessage("Delivery Created Successfully", Severity.Success);
            _navigationManager.NavigateTo("all-ware-delivery", forceLoad: false);
            return result;
        }
        _modifiedSnackBar.ShowMessage("Failed to Create Delivery", Severity.Error);
        _navigationManager.NavigateTo("all-ware-delivery", forceLoad: false);
        return 0;
    }

    public async Task<PaginatedTableResponse<WarehouseDelivery>> GetAllDeliveryPaginated(GetPaginatedDTO request)
    {
        // Unlike the RFM page query, no Status is sent, so request.Status has no effect on this
        // call.
        var result = await _http.GetFromJsonAsync<PaginatedTableResponse<WarehouseDelivery>>($"api/warehouse/all-delivery-paginated?Take={request.Take}&Skip={request.Skip}");

        return result ?? new PaginatedTableResponse<WarehouseDelivery>();
    }

    public async Task<PaginatedTableResponse<WarehouseDelivery>> SearchDelivery(string SearchText)
    {
        // A null search is sent as an empty escaped value, as in the other search calls.
        var result = await _http.GetFromJsonAsync<PaginatedTableResponse<WarehouseDelivery>>($"api/warehouse/search-delivery?Search={Uri.EscapeDataString(SearchText ?? string.Empty)}");

        return result ?? new PaginatedTableResponse<WarehouseDelivery>();
    }
}
