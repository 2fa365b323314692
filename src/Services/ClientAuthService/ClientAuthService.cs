/*
 * Calls the auth endpoints over the shared HttpClient and reduces each answer to a simple result.
 * The string methods return the literal "success", or else the server's response text unchanged,
 * so callers must compare against "success" exactly. LoginAsync and RefreshToken store the success
 * body as the access token, and Logout clears it. The int methods all pass through ReadInt. The
 * profile getters hand back the server's data directly.
 */
using System.Net;
using System.Net.Http.Json;
using PelriRa.Client.Response;
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.AuthDTO;
using MudBlazor;

namespace PelriRa.Client.Services.ClientAuthService;

/// <summary>
/// Client-side wrapper over the auth endpoints. The access token lives in Token.value; the refresh
/// token stays in the server's HttpOnly cookie. Failed int calls show the server's message and
/// return 0.
/// </summary>
public class ClientAuthService : IClientAuthService
{
    private readonly HttpClient _http;
    private readonly ModifiedSnackBar _modifiedSnackBar;

    public Token Token { get; set; } = new();

    public ClientAuthService(HttpClient http, ModifiedSnackBar modifiedSnackBar)
    {
        _http = http;
        _modifiedSnackBar = modifiedSnackBar;
    }

    public async Task<string> LoginAsync(LoginDTO request)
    {
        var response = await _http.PostAsJsonAsync("api/auth/login", request);
        var body = await response.Content.ReadAsStringAsync();
        // On failure the token is left as it was, and the server's message becomes the return
        // value.
        if (!response.IsSuccessStatusCode) return body;

        Token.value = body;
        return "success";
    }

    public async Task<string> RefreshToken()
    {
        // The POST has no body; on success the response text replaces the current token.
        var response = await _http.PostAsync("api/auth/refresh-token", null);
        if (!response.IsSuccessStatusCode) return await response.Content.ReadAsStringAsync();

        Token.value = await response.Content.ReadAsStringAsync();
        return "success";
    }

    public async Task<string> Logout()
    {
        var response = await _http.PostAsync("api/auth/logout", null);
        if (!response.IsSuccessStatusCode) return await response.Content.ReadAsStringAsync();

        // Cleared only when the server accepts the logout; a failed logout keeps the old token.
        Token.value = string.Empty;
        return "success";
    }

    public async Task<int> Register(RegisterDTO request)
    {
        return await ReadInt(await _http.PostAsJsonAsync("api/auth/register", request));
    }

    public async Task<int> ChangePassword(ChangePassDTO payload)
    {
        return await ReadInt(await _http.PutAsJsonAsync("api/auth/change-password", payload));
    }

    public async Task<int> ForgotPass(ForgotPasswordDTO payload)
    {
        return await ReadInt(await _http.PostAsJsonAsync("api/auth/forgot-password", payload));
    }

    public async Task<int> VerifyCode(VerifyCodeDTO payload)
    {
        return await ReadInt(await _http.PostAsJsonAsync("api/auth/verify-code", payload));
    }

    public async Task<int> SendVerification(EmailVerificationDTO payload, string userEmail)
    {
        return await ReadInt(await _http.PostAsJsonAsync($"api/auth/send-verification?email={Uri.EscapeDataString(userEmail ?? "")}", payload));
    }

    public async Task<int> UpdateUser(EditProfileDTO request)
    {
        return await ReadInt(await _http.PutAsJsonAsync("api/auth/update-user", request));
    }

    public async Task<EditProfileDTO> GetSingleUser()
    {
        var response = await _http.GetAsync("api/auth/get-user");
        // Only 404 maps to null; any other status is read as a JSON profile.
        if (response.StatusCode == HttpStatusCode.NotFound) return null;
        return await response.Content.ReadFromJsonAsync<EditProfileDTO>();
    }

    public async Task<string> GetSingleUserAvatar()
    {
        // GetStringAsync throws HttpRequestException on a non-success status instead of returning
        // text.
        return await _http.GetStringAsync("api/auth/get-avatar");
    }

    private async Task<int> ReadInt(HttpResponseMessage response)
    {
        // A success body must be a JSON number, e.g. "42" gives 42.
        if (response.IsSuccessStatusCode) return await response.Content.ReadFromJsonAsync<int>();

        _modifiedSnackBar.ShowMessage(await response.Content.ReadAsStringAsync(), Severity.Error);
        return 0;
    }
}
