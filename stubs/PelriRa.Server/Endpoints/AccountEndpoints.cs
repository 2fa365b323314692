// Part of the stand-in for the missing backend: sign-up, the forgot-password codes, the signed-in
// user's password and profile. Mail cannot be sent here, so a verification code is written to the
// server's log instead.
using System.Security.Cryptography;
using PelriRa.Shared.DTOs.AuthDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Auth;
using PelriRa.Shared.Models.Franchise;

namespace PelriRa.Server.Endpoints;

public static class AccountEndpoints
{
    private const string DefaultAvatar = "images/navbar_imgs/user.png";
    private static readonly TimeSpan CodeLifetime = TimeSpan.FromMinutes(10);

    public static void MapAccountEndpoints(this WebApplication app)
    {
        // Users are added by a power user from the user list; the form always carries the first
        // branch, so a sign-up makes a franchisee.
        app.MapPost("api/auth/register", (RegisterDTO request, Store store, HttpContext context) =>
        {
            var branch = request.BranchRequest;
            if (store.CurrentUser(context)?.Details.User.Role != nameof(UserRoles.POWERUSER)) return Results.Text("Only a power user can add users", statusCode: StatusCodes.Status403Forbidden);
            if (string.IsNullOrWhiteSpace(request.Email) || string.IsNullOrWhiteSpace(request.Password)) return Failed("Email and password are required");
            if (request.Password != request.ConfirmPassword) return Failed("Passwords do not match");
            if (branch == null || string.IsNullOrWhiteSpace(branch.BranchName)) return Failed("The first branch needs a name");
            lock (store.Gate)
            {
                if (store.FindUser(request.Email.Trim()) != null) return Failed("Email is already in use");
                if (store.Branches.Any(existing => string.Equals(existing.BranchName, branch.BranchName.Trim(), StringComparison.OrdinalIgnoreCase))) return Failed("Branch Name is already in use.");

                var franchiseeId = Store.NextId(store.Users, user => user.Details.FranchiseeId ?? 0);
                var id = Guid.NewGuid();
                var details = new UserDetails
                {
                    UserId = id,
                    FranchiseeId = franchiseeId,
                    UserFirstName = request.UserFirstName,
                    UserLastName = request.UserLastName,
                    UserAddress = request.UserAddress,
                    UserCity = request.UserCity,
                    UserRegion = request.UserRegion,
                    UserPhone = request.UserPhone,
                    User = new User { Email = request.Email.Trim(), Role = nameof(UserRoles.FRANCHISEE), IsActive = true }
                };
                store.Users.Add(new Account { Id = id, Password = request.Password, Details = details });
                store.Branches.Add(new Branch
                {
                    Id = Store.NextId(store.Branches, existing => existing.Id),
                    BranchName = branch.BranchName.Trim(),
                    BranchAddress = branch.BranchAddress,
                    BranchLocation = branch.BranchLocation,
                    StartOfContract = branch.StartOfContract,
                    Franchisee = new Franchisee { UserDetails = details }
                });
                return Results.Ok(franchiseeId);
            }
        });

        app.MapPost("api/auth/send-verification", (string email, Store store, ILoggerFactory loggers) =>
        {
            lock (store.Gate)
            {
                if (store.FindUser(email) == null) return Failed("No account uses this email");

                var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
                store.VerificationCodes[email] = new VerificationCode { Code = code, Expires = DateTime.UtcNow + CodeLifetime };
                loggers.CreateLogger("PelriRa.Server.Account").LogInformation("Verification code for {Email}: {Code} (mail is not sent by the stand-in)", email, code);
                return Results.Ok(1);
            }
        });

        app.MapPost("api/auth/verify-code", (VerifyCodeDTO request, Store store) =>
        {
            lock (store.Gate)
            {
                var sent = ValidCode(store, request.Email, request.Code);
                if (sent == null) return Failed("Invalid or expired verification code");
                sent.Verified = true;
                return Results.Ok(1);
            }
        });

        app.MapPost("api/auth/forgot-password", (ForgotPasswordDTO request, Store store) =>
        {
            lock (store.Gate)
            {
                var sent = ValidCode(store, request.Email, request.Code);
                if (sent == null || !sent.Verified) return Failed("Invalid or expired verification code");
                if (string.IsNullOrWhiteSpace(request.NewPassword)) return Failed("The new password is required");
                if (request.NewPassword != request.ConfirmPassword) return Failed("Passwords do not match");

                store.FindUser(request.Email).Password = request.NewPassword;
                store.VerificationCodes.Remove(request.Email);
                return Results.Ok(1);
            }
        });

        app.MapPut("api/auth/change-password", (ChangePassDTO request, Store store, HttpContext context) =>
        {
            lock (store.Gate)
            {
                var account = store.CurrentUser(context);
                if (account == null) return Results.Text("Not signed in", statusCode: StatusCodes.Status401Unauthorized);
                if (account.Password != request.CurrentPassword) return Failed("Current password is incorrect");
                if (string.IsNullOrWhiteSpace(request.NewPassword)) return Failed("The new password is required");
                if (request.NewPassword != request.ConfirmPassword) return Failed("Passwords do not match");

                account.Password = request.NewPassword;
                return Results.Ok(1);
            }
        });

        app.MapGet("api/auth/get-user", (Store store, HttpContext context) =>
        {
            var details = store.CurrentUser(context)?.Details;
            if (details == null) return Results.NotFound();
            return Results.Ok(new EditProfileDTO
            {
                Avatar = details.Avatar,
                UserFirstName = details.UserFirstName,
                UserLastName = details.UserLastName,
                UserAddress = details.UserAddress,
                UserCity = details.UserCity,
                UserRegion = details.UserRegion,
                UserPhone = details.UserPhone
            });
        });

        app.MapPut("api/auth/update-user", (EditProfileDTO request, Store store, HttpContext context) =>
        {
            lock (store.Gate)
            {
                var details = store.CurrentUser(context)?.Details;
                if (details == null) return Results.Text("Not signed in", statusCode: StatusCodes.Status401Unauthorized);

                details.Avatar = request.Avatar;
                details.UserFirstName = request.UserFirstName;
                details.UserLastName = request.UserLastName;
                details.UserAddress = request.UserAddress;
                details.UserCity = request.UserCity;
                details.UserRegion = request.UserRegion;
                details.UserPhone = request.UserPhone;
                return Results.Ok(1);
            }
        });

        app.MapGet("api/auth/get-avatar", (Store store, HttpContext context) =>
        {
            var avatar = store.CurrentUser(context)?.Details.Avatar;
            return Results.Text(string.IsNullOrEmpty(avatar) ? DefaultAvatar : avatar);
        });
    }

    /// <summary>
    /// The unexpired code last sent to that email, when it is the one given.
    /// </summary>
    private static VerificationCode ValidCode(Store store, string email, string code) =>
        email != null && store.VerificationCodes.TryGetValue(email, out var sent) && sent.Code == code?.Trim() && sent.Expires > DateTime.UtcNow ? sent : null;

    private static IResult Failed(string message) => Results.Text(message, statusCode: StatusCodes.Status400BadRequest);
}
