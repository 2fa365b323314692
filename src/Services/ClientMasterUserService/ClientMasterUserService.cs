/*
 * Wraps the master-user endpoints of the server API for the client. Each method builds a relative
 * URL under api/masteruser, sends it through the injected HttpClient and turns the JSON reply into
 * shared models. GetAllUsers stores its result in the Users list for callers to read afterwards,
 * while the other methods return their results directly. The enable and disable calls also report
 * the outcome through the snack bar, and both treat a zero reply as no result.
 */
using System.Net.Http.Json;
using PelriRa.Client.Utilities;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Auth;
using PelriRa.Shared.Models.Franchise;
using PelriRa.Shared.Response;

namespace PelriRa.Client.Services.ClientMasterUserService;

public class ClientMasterUserService : IClientMasterUserService
{
    private readonly HttpClient _http;
    private readonly ModifiedSnackBar _modifiedSnackBar;

    /// <summary>
    /// Only GetAllUsers fills this list, so it stays empty until that call completes.
    /// </summary>
    public List<UserDetails> Users { get; set; } = new();


    public ClientMasterUserService(HttpClient http, ModifiedSnackBar modifiedSnackBar)
    {
        _http = http;
        _modifiedSnackBar = modifiedSnackBar;
    }

    public async Task GetAllUsers()
    {
        var response = await _http.GetAsync("api/masteruser/all-users");
        // A failed request or an empty successful result clears Users.
        if (!response.IsSuccessStatusCode) { Users = new List<UserDetails>(); return; }

        var result = await response.Content.ReadFromJsonAsync<List<UserDetails>>();
        if (result != null) Users = result;
    }

    public async Task<List<string>> GetAllEmployeeNames()
    {
        var response =
            await _http.GetFromJsonAsync<List<string>>("api/masteruser/all-employee-name");
        return response ?? new List<string>();
    }

    public async Task<PaginatedTableResponse<UserDetails>> GetAllUsersPaginated(GetPaginatedDTO request)
    {
        // A null UserRoles is sent as an empty value, e.g. Take=10&Skip=20&UserRoles= with nothing
        // after the equals sign.
        string url =
            $"api/masteruser/all-users-paginated?Take={request.Take}&Skip={request.Skip}&UserRoles={request.UserRoles}";
        // GetFromJsonAsync throws on a non-success status, so the empty-response fallback below is
        // reached only when the body is JSON null.
        var response = await _http.GetFromJsonAsync<PaginatedTableResponse<UserDetails>>(url);
        return response ?? new PaginatedTableResponse<UserDetails>();
    }

    public async Task<PaginatedTableResponse<UserDetails>> SearchUser(string SearchText, UserRoles? roles)
    {
        var url =
            $"api/masteruser/search-users?Search={Uri.EscapeDataString(SearchText ?? string.Empty)}&Roles={roles}";
        var result = await _http.GetFromJsonAsync<PaginatedTableResponse<UserDetails>>(url);
        return result ?? new PaginatedTableResponse<UserDetails>();
    }

    public async Task<int> EnableAccount(Guid userId)
    {
        var response =
            await _http.PutAsync($"api/masteruser/enable-acc/{userId}", null);
        if (response.IsSuccessStatusCode)
        {
            var id = await response.Content.ReadFromJsonAsync<int>();
            // A zero id on a success status returns without any snack bar message, unlike an error
            // status, which shows the failure message.
            if (id == 0) return 0;

            _modifiedSnackBar.ShowMessage("Account Successfully Enabled", MudBlazor.Severity.Success);

            return id;
        }

        _modifiedSnackBar.ShowMessage("Failed to Enable Account", MudBlazor.Severity.Error);
        return 0;
    }

    public async Task<int> DisableAccount(Guid userId)
    {
        var response =
            await _http.PutAsync($"api/masteruser/disable-acc/{userId}", null);
        if (response.IsSuccessStatusCode)
        {
            var id = await response.Content.ReadFromJsonAsync<int>();
            if (id == 0) return 0;

            _modifiedSnackBar.ShowMessage("Account Successfully Disabled", MudBlazor.Severity.Success);

            return id;
        }

        _modifiedSnackBar.ShowMessage("Failed to Disable Account", MudBlazor.Severity.Error);
        return 0;
    }


    public async Task<List<Branch>> GetBranches(int? id)
    {
        var response =
            await _http.GetFromJsonAsync<List<Branch>>($"api/masteruser/get-branches?id={id}");
        return response ?? new List<Branch>();
    }
}
