// Part of the stand-in for the missing backend: branch names, the paged and searched branch table
// with each branch's last order, a branch's owner, and adding a branch to a franchisee.
using PelriRa.Shared.DTOs.FranchiseeDTO;
using PelriRa.Shared.Models.Franchise;
using PelriRa.Shared.Response;

namespace PelriRa.Server.Endpoints;

public static class BranchEndpoints
{
    public static void MapBranchEndpoints(this WebApplication app)
    {
        app.MapGet("api/branch/all-branches", (Store store) =>
        {
            lock (store.Gate) return store.Branches.Select(branch => branch.BranchName).ToList();
        });

        app.MapGet("api/branch/all-branches-mf", (Store store) =>
        {
            lock (store.Gate) return store.Branches.Select(branch => branch.BranchName).ToList();
        });

        app.MapGet("api/branch/get-branch-owner", (string branchName, Store store) =>
        {
            lock (store.Gate)
            {
                var branch = FindBranch(store, branchName);
                var owner = branch == null ? null : store.OwnerOf(branch)?.Details ?? branch.Franchisee?.UserDetails;
                return owner == null ? Results.NotFound() : Results.Ok(owner);
            }
        });

        app.MapGet("api/branch/all-branch-paginated", (int? take, int? skip, Store store) =>
        {
            lock (store.Gate) return Store.Page(store.Branches.Select(branch => Row(store, branch)), skip, take);
        });

        app.MapGet("api/branch/search-branch", (string search, Store store) =>
        {
            var text = (search ?? "").Trim();
            lock (store.Gate)
            {
                var matches = store.Branches
                    .Where(branch => new[] { branch.BranchName, branch.BranchAddress, branch.BranchLocation }.Any(value => value != null && value.Contains(text, StringComparison.OrdinalIgnoreCase)))
                    .Select(branch => Row(store, branch)).ToList();
                return new PaginatedTableResponse<BranchDTO> { ResponseData = matches, Count = matches.Count };
            }
        });

        // Any refusal is read by the client as a branch name in use, so only that one answers 409.
        app.MapPost("api/branch/add-more-branch/{userId:guid}", (Guid userId, AddMoreBranchDTO request, Store store, HttpContext context) =>
        {
            lock (store.Gate)
            {
                if (!UserEndpoints.IsPowerUser(store, context)) return Results.Text("Only a power user adds branches", statusCode: StatusCodes.Status403Forbidden);
                var owner = store.Users.FirstOrDefault(user => user.Id == userId);
                if (owner?.Details.FranchiseeId == null) return Results.Text("No such franchisee", statusCode: StatusCodes.Status404NotFound);
                if (string.IsNullOrWhiteSpace(request.BranchName)) return Results.Text("Branch name is required", statusCode: StatusCodes.Status400BadRequest);
                if (FindBranch(store, request.BranchName) != null) return Results.Text("Branch Name is already in use.", statusCode: StatusCodes.Status409Conflict);

                var branch = new Branch
                {
                    Id = Store.NextId(store.Branches, existing => existing.Id),
                    BranchName = request.BranchName.Trim(),
                    BranchAddress = request.BranchAddress,
                    BranchLocation = request.BranchLocation,
                    StartOfContract = request.StartOfContract,
                    Franchisee = new Franchisee { UserDetails = owner.Details }
                };
                store.Branches.Add(branch);
                return Results.Ok(branch.Id);
            }
        });
    }

    public static Branch FindBranch(Store store, string name) =>
        store.Branches.FirstOrDefault(branch => string.Equals(branch.BranchName, (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase));

    private static BranchDTO Row(Store store, Branch branch) => new()
    {
        BranchName = branch.BranchName,
        BranchAddress = branch.BranchAddress,
        LastOrder = store.Orders.Where(order => order.BranchId == branch.Id).Select(order => (DateTime?)order.Created).Max(),
        StartOfContract = branch.StartOfContract,
        EndOfContract = branch.EndOfContract
    };
}
