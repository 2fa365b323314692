// Part of the stand-in for the missing backend: one branch's POS sales and purchase-order totals for
// today, this week, this month and this year, each set against the period before.
using PelriRa.Shared.Enums;
using PelriRa.Shared.Response;

namespace PelriRa.Server.Endpoints;

public static class MasterLocationEndpoints
{
    private static readonly Dictionary<string, DateStatus> Periods = new()
    {
        ["today"] = DateStatus.Today,
        ["weekly"] = DateStatus.Weekly,
        ["monthly"] = DateStatus.Monthly,
        ["yearly"] = DateStatus.Yearly
    };

    public static void MapMasterLocationEndpoints(this WebApplication app)
    {
        foreach (var (name, period) in Periods)
        {
            // Sales count net of discounts.
            app.MapGet($"api/masterlocation/branch-sales-{name}/{{branchName}}", (string branchName, Store store) =>
            {
                lock (store.Gate)
                {
                    var branch = BranchEndpoints.FindBranch(store, branchName);
                    return Card(period, store.Sales.Where(sale => sale.BranchId == branch?.Id).Select(sale => (sale.Date, sale.Subtotal - sale.Discount)));
                }
            });

            // Rejected purchase orders count for nothing.
            app.MapGet($"api/masterlocation/branch-po-{name}/{{branchName}}", (string branchName, Store store) =>
            {
                lock (store.Gate)
                {
                    var branch = BranchEndpoints.FindBranch(store, branchName);
                    return Card(period, store.Orders.Where(order => order.BranchId == branch?.Id && order.OrderApprovalStatus != ApprovalStatus.Rejected)
                        .Select(order => (order.Created, order.Items.Sum(line => line.OrderQty * line.Price))));
                }
            });
        }
    }

    /// <summary>
    /// The total since the period began, and its change in percent against the whole period before
    /// (100 when the period before had nothing).
    /// </summary>
    public static DashboardCardResponse Card(DateStatus period, IEnumerable<(DateTime Date, decimal Amount)> amounts)
    {
        var start = Start(period, DateTime.Today);
        var before = period switch
        {
            DateStatus.Today => start.AddDays(-1),
            DateStatus.Weekly => start.AddDays(-7),
            DateStatus.Monthly => start.AddMonths(-1),
            _ => start.AddYears(-1)
        };
        var list = amounts.ToList();
        var current = list.Where(item => item.Date >= start).Sum(item => item.Amount);
        var previous = list.Where(item => item.Date >= before && item.Date < start).Sum(item => item.Amount);
        var change = previous == 0 ? (current == 0 ? 0 : 100) : Math.Round((current - previous) / previous * 100, 2);
        return new DashboardCardResponse
        {
            Data = current,
            Status = change > 0 ? CardStatus.Increase : change < 0 ? CardStatus.Decrease : CardStatus.NoChange,
            VaryTotal = Math.Abs(change)
        };
    }

    /// <summary>
    /// Weeks begin on Monday.
    /// </summary>
    private static DateTime Start(DateStatus period, DateTime today) => period switch
    {
        DateStatus.Today => today,
        DateStatus.Weekly => today.AddDays(-(((int)today.DayOfWeek + 6) % 7)),
        DateStatus.Monthly => new DateTime(today.Year, today.Month, 1),
        _ => new DateTime(today.Year, 1, 1)
    };
}
