// Part of the stand-in for the missing backend: sign-in, token renewal and sign-out.
using PelriRa.Shared.DTOs.AuthDTO;

namespace PelriRa.Server.Endpoints;

public static class AuthEndpoints
{
    private const string RefreshCookie = "refreshToken";

    public static void MapAuthEndpoints(this WebApplication app)
    {
        app.MapPost("api/auth/login", (LoginDTO request, Store store, Tokens tokens, HttpContext context) =>
        {
            var account = store.FindUser(request.Email);
            if (account == null || account.Password != request.Password) return Results.Text("Invalid email or password", statusCode: StatusCodes.Status400BadRequest);
            if (!account.Details.User.IsActive) return Results.Text("Your account is disabled", statusCode: StatusCodes.Status400BadRequest);

            SetRefreshCookie(context, tokens.NewRefreshToken(account.Id));
            return Results.Text(tokens.AccessToken(account));
        });

        app.MapPost("api/auth/refresh-token", (Store store, Tokens tokens, HttpContext context) =>
        {
            var userId = tokens.UseRefreshToken(context.Request.Cookies[RefreshCookie]);
            var account = store.Users.FirstOrDefault(user => user.Id == userId);
            if (account == null || !account.Details.User.IsActive) return Results.Text("Not signed in", statusCode: StatusCodes.Status401Unauthorized);

            SetRefreshCookie(context, tokens.NewRefreshToken(account.Id));
            return Results.Text(tokens.AccessToken(account));
        });

        app.MapPost("api/auth/logout", (Tokens tokens, HttpContext context) =>
        {
            tokens.UseRefreshToken(context.Request.Cookies[RefreshCookie]);
            context.Response.Cookies.Delete(RefreshCookie, new CookieOptions { Path = "/api/auth" });
            return Results.Text("success");
        });
    }

    private static void SetRefreshCookie(HttpContext context, string token) =>
        context.Response.Cookies.Append(RefreshCookie, token, new CookieOptions
        {
            HttpOnly = true,
            SameSite = SameSiteMode.Strict,
            Path = "/api/auth",
            Expires = DateTimeOffset.UtcNow.AddDays(7)
        });
}
