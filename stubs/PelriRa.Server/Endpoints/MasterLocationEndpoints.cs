// Part of the stand-in for the missing backend: one branch's POS sales and purchase-order totals for
// today, this week, this month and this year, each set against the period before, by the same rules
// as the dashboard's cards for all branches.
using PelriRa.Shared.Enums;

namespace PelriRa.Server.Endpoints;

public static class MasterLocationEndpoints
{
    private static readonly (string Route, DateStatus Status)[] Periods =
        { ("today", DateStatus.Today), ("weekly", DateStatus.Weekly), ("monthly", DateStatus.Monthly), ("yearly", DateStatus.Yearly) };

    public static void MapMasterLocationEndpoints(this WebApplication app)
    {
        foreach (var (route, status) in Periods)
        {
            // An unknown branch has nothing in any period.
            app.MapGet($"api/masterlocation/branch-sales-{route}/{{branchName}}", (string branchName, Store store) =>
            {
                lock (store.Gate)
                {
                    var branch = BranchEndpoints.FindBranch(store, branchName);
                    return Store.Card(status, (start, end) => store.Sales
                        .Where(sale => sale.BranchId == branch?.Id && sale.Date >= start && sale.Date < end).Sum(Store.NetOf));
                }
            });

            app.MapGet($"api/masterlocation/branch-po-{route}/{{branchName}}", (string branchName, Store store) =>
            {
                lock (store.Gate)
                {
                    var branch = BranchEndpoints.FindBranch(store, branchName);
                    return Store.Card(status, (start, end) => store.Orders
                        .Where(order => order.BranchId == branch?.Id && order.OrderApprovalStatus == ApprovalStatus.Approved && order.Created >= start && order.Created < end)
                        .Sum(store.OrderAmount));
                }
            });
        }
    }
}
