/*
 * Builds the Blazor authentication state from the JWT held in the injected client auth service's
 * Token. It also keeps the shared HttpClient's Bearer header matched to that state.
 * GetAuthenticationStateAsync drives the flow: ParseClaimsFromJwt reads claims out of the token's
 * payload, and ParseBase64WithoutPadding decodes that payload from base64url. Token, a generic
 * value-and-callback container and a page/page-size pair are plain holder types.
 */
using PelriRa.Client.Services.ClientAuthService;
using MudBlazor;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Json;
using AuthenticationState = Microsoft.AspNetCore.Components.Authorization.AuthenticationState;

namespace PelriRa.Client.Response
{
    public class CustomAuthStateProvider : Microsoft.AspNetCore.Components.Authorization.AuthenticationStateProvider
    {

        private readonly IClientAuthService _clientAuthService;
        private readonly HttpClient _http;

        public CustomAuthStateProvider(IClientAuthService clientAuthService, HttpClient http)
        {
            _clientAuthService = clientAuthService;
            _http = http;

        }

        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {

            var jwt = _clientAuthService.Token.value;

            var identity = new ClaimsIdentity();


            // Cleared on every call before the check, so once the token is emptied, later requests
            // from this HttpClient carry no stale Bearer header.
            _http.DefaultRequestHeaders.Authorization = null;

            if (!string.IsNullOrEmpty(jwt))
            {
                // Giving an authentication type ("jwt") makes the identity report IsAuthenticated
                // as true; the parameterless ClaimsIdentity above does not.
                identity = new ClaimsIdentity(ParseClaimsFromJwt(jwt), "jwt");

                // Double quotes are stripped for the header only; ParseClaimsFromJwt receives the
                // token unchanged.
                _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", jwt.Replace("\"", ""));

            }

            var state = new AuthenticationState(new ClaimsPrincipal(identity));

            NotifyAuthenticationStateChanged(Task.FromResult(state));


            return state;

        }


        public static IEnumerable<Claim> ParseClaimsFromJwt(string jwt)
        {
            // Segment 1 of header.payload.signature holds the claims; a string with no dot throws
            // IndexOutOfRangeException here.
            var payload = jwt.Split('.')[1];
            var jsonBytes = ParseBase64WithoutPadding(payload);
            var keyValuePairs = JsonSerializer.Deserialize<Dictionary<string, object>>(jsonBytes);

            return keyValuePairs.Select(kvp => new Claim(kvp.Key, kvp.Value.ToString()));
        }

        private static byte[] ParseBase64WithoutPadding(string base64)
        {
            // Converts base64url to standard base64 and restores padding: a 10-character payload
            // gives 10 % 4 = 2, so "==" brings it to 12. A remainder of 1 gets no padding and
            // Convert.FromBase64String throws FormatException.
            base64 = base64.Replace('-', '+').Replace('_', '/');
            switch (base64.Length % 4)
            {
                case 2: base64 += "=="; break;
                case 3: base64 += "="; break;
            }
            return Convert.FromBase64String(base64);
        }


    }

    public class Token
    {
        public string value { get; set; } = string.Empty;
    }
    public class ValueCallBackContainer<T>
    {

        public T POValue { get; set; }
        public Action<T> POCallBack { get; set; }

        public T InvoiceValue { get; set; }
        public Action<T> InvoiceCallBack { get; set; }

        public T PaymentValue { get; set; }
        public Action<T> PaymentCallBack { get; set; }

        public T DeliveryValue { get; set; }
        public Action<T> DeliveryCallBack { get; set; }
    }

    public class TableStates
    {
        public int Page { get; set; }
        public int PageSize { get; set; }

    }
}
