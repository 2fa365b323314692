// Part of the stand-in for the missing backend: the user lists by role, their search, enabling and
// disabling accounts and a franchisee's branches (the employees' names are the attendance area's).
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Auth;
using PelriRa.Shared.Response;

namespace PelriRa.Server.Endpoints;

public static class UserEndpoints
{
    public static void MapUserEndpoints(this WebApplication app)
    {
        app.MapGet("api/masteruser/all-users", (Store store) =>
        {
            lock (store.Gate) return store.Users.Select(user => user.Details).ToList();
        });

        app.MapGet("api/masteruser/all-users-paginated", (int? take, int? skip, string userRoles, Store store) =>
        {
            lock (store.Gate)
            {
                return Store.Page(store.Users.Where(user => HasRole(user, userRoles)).Select(user => user.Details), skip, take);
            }
        });

        app.MapGet("api/masteruser/search-users", (string search, string roles, Store store) =>
        {
            lock (store.Gate)
            {
                var matches = store.Users.Where(user => HasRole(user, roles) && Matches(user, search)).Select(user => user.Details).ToList();
                return new PaginatedTableResponse<UserDetails> { ResponseData = matches, Count = matches.Count };
            }
        });

        app.MapPut("api/masteruser/enable-acc/{userId:guid}", (Guid userId, Store store, HttpContext context) => SetActive(store, context, userId, true));

        app.MapPut("api/masteruser/disable-acc/{userId:guid}", (Guid userId, Store store, HttpContext context) => SetActive(store, context, userId, false));

        app.MapGet("api/masteruser/get-branches", (int? id, Store store) =>
        {
            lock (store.Gate) return store.Branches.Where(branch => id != null && store.OwnerOf(branch)?.Details.FranchiseeId == id).ToList();
        });
    }

    public static bool IsPowerUser(Store store, HttpContext context) =>
        store.CurrentUser(context)?.Details.User.Role == nameof(UserRoles.POWERUSER);

    private static bool HasRole(Account user, string role) =>
        string.IsNullOrWhiteSpace(role) || string.Equals(user.Details.User.Role, role.Trim(), StringComparison.OrdinalIgnoreCase);

    private static bool Matches(Account user, string search)
    {
        var text = (search ?? "").Trim();
        return new[] { user.FullName, user.Details.UserFirstName, user.Details.UserLastName, user.Details.User.Email, user.Details.UserPhone }
            .Any(value => value != null && value.Contains(text, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// 1 when the account changed, 0 when it already was in that state.
    /// </summary>
    private static IResult SetActive(Store store, HttpContext context, Guid userId, bool active)
    {
        lock (store.Gate)
        {
            if (!IsPowerUser(store, context)) return Results.Text("Only a power user manages accounts", statusCode: StatusCodes.Status403Forbidden);
            var account = store.Users.FirstOrDefault(user => user.Id == userId);
            if (account == null) return Results.NotFound();
            if (account.Details.User.IsActive == active) return Results.Ok(0);
            account.Details.User.IsActive = active;
            return Results.Ok(1);
        }
    }
}
