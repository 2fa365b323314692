/*
 * Client wrapper for the petty-cash endpoints under api/pettycash. It adds entries, loads the full
 * list into pettyCashes, fetches a total and returns paginated or searched pages. AddPettyCash
 * reports its outcome through the snack bar. The paged and search reads fall back to empty results
 * when the reply body is null, and the total falls back to zero when its text does not parse.
 */
using System.Net.Http.Json;
using PelriRa.Client.Utilities;
using PelriRa.Shared.Models.PettyCash;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace PelriRa.Client.Services.ClientPettyCashService;

public class ClientPettyCashService : IClientPettyCashService
{
    private readonly HttpClient _http;
    private readonly NavigationManager _navigationManager;
    private readonly ModifiedSnackBar _modifiedSnackBar;

    public List<PettyCash> pettyCashes { get; set; } = new();

    public ClientPettyCashService(HttpClient http, NavigationManager navigationManager,
        ModifiedSnackBar modifiedSnackBar)
    {
        _http = http;
        _navigationManager = navigationManager;
        _modifiedSnackBar = modifiedSnackBar;
    }

    public async Task<int> AddPettyCash(PettyCash payload)
    {
        var response = await _http.PostAsJsonAsync("api/pettycash/add-petty-cash", payload);
        if (response.IsSuccessStatusCode)
        {
            var id = await response.Content.ReadFromJsonAsync<int>();
            // A zero id on a success status returns with no message, and pettyCashes is not
            // updated on either path.
            if (id == 0) return 0;

            _modifiedSnackBar.ShowMessage("Petty Cash Added Successfully", Severity.Success);


            return id;
        }

        _modifiedSnackBar.ShowMessage("Failed to Add Petty Cash", Severity.Error);

        return 0;
    }

    public async Task GetAllPettyCash()
    {
        var response = await _http.GetAsync("api/pettycash/all-petty-cash");
        // A failed status replaces the list with an empty one instead of keeping the earlier
        // entries.
        if (!response.IsSuccessStatusCode) { pettyCashes = new List<PettyCash>(); return; }

        var result = await response.Content.ReadFromJsonAsync<List<PettyCash>>();
        // An empty successful result empties the list; only a null body leaves the previous one.
        if (result != null) pettyCashes = result;
    }

    public async Task<decimal> PettyCashTotal()
    {
        // GetStringAsync throws on a non-success status; otherwise the body is read as plain text,
        // not JSON.
        var response = await _http.GetStringAsync("api/pettycash/petty-cash-total");
        // TryParse uses the current culture. For example, a body of 250 gives 250, while an empty
        // or non-numeric body gives 0.
        return decimal.TryParse(response, out decimal total) ? total : 0;
    }


  public async Task<PaginatedTableResponse<PettyCash>> GetAllPettyCashPaginated(GetPaginatedDTO request)
    {
        // If Status is null, the parameter goes out empty, as Status=.
        string url = $"api/pettycash/all-petty-cash-paginated?Take={request.Take}&Skip={request.Skip}&Status={request.Status}";
        var response = await _http.GetFromJsonAsync<PaginatedTableResponse<PettyCash>>(url);
        return response ?? new PaginatedTableResponse<PettyCash>();
    }

    public async Task<PaginatedTableResponse<PettyCash>> SearchPettyCash(string SearchText)
    {
        // The search text is escaped, so characters such as & or # stay part of the search.
        var url = $"api/pettycash/search-petty-cash?Search={Uri.EscapeDataString(SearchText ?? string.Empty)}";
        // A non-success status makes GetFromJsonAsync throw, so only a JSON null body reaches the
        // empty fallback.
        var result = await _http.GetFromJsonAsync<PaginatedTableResponse<PettyCash>>(url);
        return result ?? new PaginatedTableResponse<PettyCash>();
    }
}
