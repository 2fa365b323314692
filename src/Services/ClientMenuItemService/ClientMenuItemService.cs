/*
 * Client-side wrapper for the menu-item endpoints under api/menuitem. Each method sends one HTTP
 * request and maps the JSON reply to MenuItem models, DTOs or paginated results. GetAllMenuItems
 * caches its list in menuItems for later reads, while the rest return their results. Create and
 * both update calls show a snack bar message and then navigate to all-menus, on success or
 * failure. The exception is a successful reply carrying id 0, which returns at once with neither.
 * Enable and disable report through the snack bar without navigating.
 */
using System.Net.Http.Json;
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace PelriRa.Client.Services.ClientMenuItemService;

public class ClientMenuItemService : IClientMenuItemService
{
    private readonly HttpClient _http;
    private readonly NavigationManager _navigationManager;
    private readonly ModifiedSnackBar _modifiedSnackBar;

    /// <summary>
    /// Cache that callers read after GetAllMenuItems; no other method here changes it.
    /// </summary>
    public List<MenuItem> menuItems { get; set; } = new();

    public ClientMenuItemService(HttpClient http, NavigationManager navigationManager,
        ModifiedSnackBar modifiedSnackBar)
    {
        _http = http;
        _navigationManager = navigationManager;
        _modifiedSnackBar = modifiedSnackBar;
    }

    public async Task<int> CreateMenuItem(MenuItemsDTO payload)
    {
        var response = await _http.PostAsJsonAsync("api/menuitem/add-menu", payload);
        if (response.IsSuccessStatusCode)
        {
            var id = await response.Content.ReadFromJsonAsync<int>();
            // Id 0 on a success status returns before both the message and the redirect, so the
            // user stays on the current page.
            if (id == 0) return 0;

            _modifiedSnackBar.ShowMessage("Menu Created Successfully", Severity.Success);

            // The redirect follows the message on both the success and the failure path, so the
            // message is raised before the page changes.
            _navigationManager.NavigateTo("all-menus");

            return id;
        }

        _modifiedSnackBar.ShowMessage("Failed to Create Menu", Severity.Error);

        _navigationManager.NavigateTo("all-menus");

        return 0;
    }

    public async Task GetAllMenuItems()
    {
        var response = await _http.GetAsync("api/menuitem/all-menus");
        // A failed request or an empty successful result empties the cache.
        if (!response.IsSuccessStatusCode) { menuItems = new List<MenuItem>(); return; }

        var result = await response.Content.ReadFromJsonAsync<List<MenuItem>>();
        if (result != null) menuItems = result;
    }

    public async Task<MenuItemsDTO> GetSingleMenuItem(int id)
    {
        
        var response = await _http.GetAsync($"api/menuitem/{id}");
        // Only a 404 yields null; any other non-success status still goes on to read the body as a
        // MenuItemsDTO.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
            
            return null;
        }

        return await response.Content.ReadFromJsonAsync<MenuItemsDTO>();
    }

    public async Task<int> UpdateMenuItem(int Id ,MenuItemsDTO payload)
    {
        var response = await _http.PutAsJsonAsync($"api/menuitem/update-menu/{Id}", payload);
        if (response.IsSuccessStatusCode)
        {
            var id = await response.Content.ReadFromJsonAsync<int>();
            if (id == 0) return 0;

            _modifiedSnackBar.ShowMessage("Menu Updated Successfully", Severity.Success);

            _navigationManager.NavigateTo("all-menus");

            return id;
        }

        _modifiedSnackBar.ShowMessage("Failed to Update Menu", Severity.Error);

        _navigationManager.NavigateTo("all-menus");

        return 0;
    }


    /// <summary>
    /// Same flow as UpdateMenuItem, but it targets update-menu-item rather than update-menu.
    /// </summary>
    public async Task<int> UpdateMenuItems(int Id, MenuItemsDTO payload)
    {
        var response = await _http.PutAsJsonAsync($"api/menuitem/update-menu-item/{Id}", payload);
        if (response.IsSuccessStatusCode)
        {
            var id = await response.Content.ReadFromJsonAsync<int>();
            if (id == 0) return 0;

            _modifiedSnackBar.ShowMessage("Menu Updated Successfully", Severity.Success);

            _navigationManager.NavigateTo("all-menus");

            return id;
        }

        _modifiedSnackBar.ShowMessage("Failed to Update Menu", Severity.Error);

        _navigationManager.NavigateTo("all-menus");

        return 0;
    }


    public async Task<PaginatedTableResponse<MenuItem>> GetAllMenuPaginated(GetPaginatedDTO request)
    {   
        // If Status is null, the parameter is sent with an empty value, as Status=.
        string url = $"api/menuitem/all-menu-paginated?Take={request.Take}&Skip={request.Skip}&Status={request.Status}";
        // A non-success status makes GetFromJsonAsync throw rather than return the empty fallback
        // below.
        var response = await _http.GetFromJsonAsync<PaginatedTableResponse<MenuItem>>(url);
        return response ?? new PaginatedTableResponse<MenuItem>();
    }

    public async Task<PaginatedTableResponse<MenuItem>> SearchMenu(string SearchText)
    {
        // Search text is escaped before it is placed in the query.
        var url = $"api/menuitem/search-menu?Search={Uri.EscapeDataString(SearchText ?? string.Empty)}";
        var result = await _http.GetFromJsonAsync<PaginatedTableResponse<MenuItem>>(url);
        return result ?? new PaginatedTableResponse<MenuItem>();
    }

    public async Task<int> EnableItem(int id)
    {
        var response = await _http.PutAsync($"api/menuitem/enable-item/{id}", null);
        if (response.IsSuccessStatusCode)
        {
            var result = await response.Content.ReadFromJsonAsync<int>();
            // A zero result returns without any snack bar message; only an error status shows the
            // failure message.
            if (result == 0) return 0;

            _modifiedSnackBar.ShowMessage("Item Successfully Enabled", Severity.Success);

            return result;
        }

        _modifiedSnackBar.ShowMessage("Failed to Enable Item", Severity.Error);
        return 0;
    }

    public async Task<int> DisableItem(int id)
    {
        // Mirrors EnableItem against disable-item. Neither call updates the menuItems cache, so it
        // keeps the old state until GetAllMenuItems runs again.
        var response = await _http.PutAsync($"api/menuitem/disable-item/{id}", null);
        if (response.IsSuccessStatusCode)
        {
            var result = await response.Content.ReadFromJsonAsync<int>();
            if (result == 0) return 0;

            _modifiedSnackBar.ShowMessage("Item Successfully Disabled", Severity.Success);

            return result;
        }

        _modifiedSnackBar.ShowMessage("Failed to Disable Item", Severity.Error);
        return 0;
    }
}
