// Part of the stand-in for the missing backend: how a branch leads to the account of its owner.
using PelriRa.Shared.Models.Franchise;

namespace PelriRa.Server;

public partial class Store
{
    /// <summary>
    /// A branch holds its owner's details (a copy when seeded), so the account is found by the user id.
    /// </summary>
    public Account OwnerOf(Branch branch) =>
        branch.Franchisee?.UserDetails == null ? null : Users.FirstOrDefault(user => user.Id == branch.Franchisee.UserDetails.UserId);
}
