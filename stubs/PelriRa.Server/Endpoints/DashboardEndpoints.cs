// Part of the stand-in for the missing backend: api/dashboard (the home page's cards and the navbar
// badges), api/branchsession (the sales report), api/chart (the report page's charts) and
// api/NotificationSub (the browsers' push subscriptions).
using System.Globalization;
using PelriRa.Shared.DTOs.NotificationSubscriptionDTO;
using PelriRa.Shared.Enums;

namespace PelriRa.Server.Endpoints;

public static class DashboardEndpoints
{
    private static readonly (string Route, DateStatus Status)[] Periods =
        { ("today", DateStatus.Today), ("weekly", DateStatus.Weekly), ("monthly", DateStatus.Monthly), ("yearly", DateStatus.Yearly) };

    public static void MapDashboardEndpoints(this WebApplication app)
    {
        foreach (var (route, status) in Periods)
        {
            // Net POS sales of all branches, as the text the card shows.
            app.MapGet($"api/dashboard/sales-{route}", (Store store) =>
            {
                lock (store.Gate)
                {
                    var (start, end, _) = Store.PeriodOf(status, DateTime.Now);
                    return Results.Text(store.SalesNet(start, end).ToString("N2", CultureInfo.InvariantCulture));
                }
            });

            app.MapGet($"api/dashboard/expense-{route}", (Store store) =>
            {
                lock (store.Gate) return Store.Card(status, store.ApprovedExpenses);
            });

            app.MapGet($"api/dashboard/po-{route}", (Store store) =>
            {
                lock (store.Gate) return Store.Card(status, store.ApprovedOrders);
            });
        }

        app.MapGet("api/dashboard/notif-count", (Store store) =>
        {
            lock (store.Gate) return store.NotificationCounts();
        });

        app.MapGet("api/branchsession/get-session-details", (string branch, string dateStatus, Store store) =>
        {
            DateStatus? status = Enum.TryParse<DateStatus>(dateStatus, true, out var parsed) ? parsed : null;
            lock (store.Gate) return store.SessionDetails(branch, status);
        });

        app.MapGet("api/chart/quarterly-net-chart", (Store store) =>
        {
            lock (store.Gate) return store.QuarterlyNetChart();
        });

        app.MapGet("api/chart/yearly-net-chart", (Store store) =>
        {
            lock (store.Gate) return store.YearlyGrossChart();
        });

        // One subscription per user and push address; it is echoed back.
        app.MapPost("api/NotificationSub/create-subscription", (NotificationSubscriptionDTO subscription, Store store, HttpContext context) =>
        {
            var user = store.CurrentUser(context);
            if (user == null) return Results.Unauthorized();
            lock (store.Gate)
            {
                var stored = store.NotificationSubscriptions.FirstOrDefault(item => item.UserId == user.Id && item.Url == subscription.Url);
                if (stored == null)
                {
                    stored = new NotificationSubscription { Id = Store.NextId(store.NotificationSubscriptions, item => item.Id), UserId = user.Id, Url = subscription.Url };
                    store.NotificationSubscriptions.Add(stored);
                }
                stored.P256dh = subscription.P256dh;
                stored.Auth = subscription.Auth;
            }
            return Results.Ok(subscription);
        });
    }
}
