/*
 * Renders the dashboard home, its status cards, the sales container with its report dialogs, the
 * chart page and the notification buttons against data the tests put into the Store. Sold, Ordered
 * and Spent build rows with fixed defaults. UseData swaps those rows into the Store, and RunLowOn
 * leaves one product below its minimum so the low-stock alert shows. Where a test signs in or
 * answers a JS call, it does so before rendering. Most expected figures are sums of the seeded
 * rows, worked out next to their assertions.
 */
using System.Text.Json;
using Bunit.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using PelriRa.Client.Components.Dashboard.CardContainer;
using PelriRa.Client.Components.Dashboard.CardContainer.Poweruser;
using PelriRa.Client.Components.Navbar;
using PelriRa.Client.Pages;
using PelriRa.Client.Pages.Report;
using PelriRa.Client.Response;
using PelriRa.Server;
using PelriRa.Shared.DTOs.NotificationSubscriptionDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.MasterProduct;
using PelriRa.Shared.Models.PaymentCycle;
using PelriRa.Shared.Response;

namespace PelriRa.Tests;

public class DashboardTests : AppTestContext
{
    /// <summary>
    /// One sale line on branch 1. Subtotal is the line amount before Discount, and the sale counts
    /// as cash unless cash is false.
    /// </summary>
    private static Sale Sold(DateTime date, string name, int size, int qty, decimal subtotal, decimal discount = 0, bool cash = true) =>
        new() { BranchId = 1, Date = date, MenuItemName = name, MenuItemSize = size, Variant = "Regular", Qty = qty, Subtotal = subtotal, Discount = discount, IsCash = cash };

    /// <summary>
    /// Each order carries one line of 2 at 150, so 300 per order. A payment record with the order's
    /// Id is added only when a payment status is given.
    /// </summary>
    private static Order Ordered(int id, DateTime created, ApprovalStatus order, ApprovalStatus invoice = ApprovalStatus.Pending, ApprovalStatus? payment = null) => new()
    {
        Id = id, BranchId = 1, Created = created, OrderApprovalStatus = order, InvoiceApprovalStatus = invoice,
        MasterPayment = payment == null ? null : new MasterPayment { Id = id, PaymentApproval = payment.Value },
        Items = { new OrderLine { MasterProductId = 1, OrderQty = 2, Price = 150 } },
    };

    /// <summary>
    /// The Id is the amount cut to an int, so expenses in one UseData call need different whole
    /// amounts to get different Ids.
    /// </summary>
    private static Expense Spent(DateTime date, decimal amount, ApprovalStatus status = ApprovalStatus.Approved) =>
        new() { Id = (int)amount, ExpenseDate = date, Amount = amount, ApprovalStatus = status, Description = "Gas" };

    /// <summary>
    /// Clears all three lists even when an argument is null, so a test starts from only the rows it
    /// passes.
    /// </summary>
    private void UseData(IEnumerable<Sale> sales = null, IEnumerable<Order> orders = null, IEnumerable<Expense> expenses = null)
    {
        Store.Sales.Clear();
        Store.Sales.AddRange(sales ?? []);
        Store.Orders.Clear();
        Store.Orders.AddRange(orders ?? []);
        Store.Expenses.Clear();
        Store.Expenses.AddRange(expenses ?? []);
    }

    private void RunLowOn(string product)
    {
        Store.Products.Clear();
        // Replaces every product with one holding 2 against a minimum of 10.
        Store.Products.Add(new MasterProduct { Id = 1, Name = product, MasterInventory = new MasterInventory { Qty = 2, MinimumQty = 10 } });
    }

    /// <summary>
    /// Takes any fragment, so tests can wrap a page, a container or a cascading value in the
    /// popover and dialog providers.
    /// </summary>
    private IRenderedComponent<ContainerFragment> RenderWithProviders(RenderFragment content) => Render(builder =>
    {
        builder.OpenComponent<MudPopoverProvider>(0);
        builder.CloseComponent();
        builder.OpenComponent<MudDialogProvider>(1);
        builder.CloseComponent();
        builder.AddContent(2, content);
    });

    [Fact]
    public async Task Home_shows_the_power_user_the_cards_a_dismissable_low_stock_alert_and_stores_the_push_subscription()
    {
        var now = DateTime.Now;
        // Today: sales of 170 gross with 20 off, approved order 1, pending order 4, an approved
        // expense of 500 and a pending 999. Yesterday: sales of 85, approved orders 2 and 3, and
        // an approved expense of 400.
        UseData(
            sales: [Sold(now, "Mango Float", 12, 2, 170, discount: 20), Sold(now.AddDays(-1), "Mango Float", 12, 1, 85)],
            orders: [Ordered(1, now, ApprovalStatus.Approved), Ordered(2, now.AddDays(-1), ApprovalStatus.Approved), Ordered(3, now.AddDays(-1), ApprovalStatus.Approved),
                     Ordered(4, now, ApprovalStatus.Pending)],
            expenses: [Spent(now, 500), Spent(now.AddDays(-1), 400), Spent(now, 999, ApprovalStatus.Pending)]);
        RunLowOn("Mango puree");
        // The script's reply is the subscription the page is expected to store for the signed-in
        // user.
        JSInterop.Setup<NotificationSubscriptionDTO>("blazorPushNotifications.requestSubscription")
            .SetResult(new NotificationSubscriptionDTO { Url = "https://push.example/endpoint", P256dh = "key", Auth = "secret" });
        await SignInAsPowerUser();

        var cut = RenderWithProviders(builder => { builder.OpenComponent<Home>(0); builder.CloseComponent(); });

        cut.WaitForAssertion(() => Assert.Contains("RUNNING LOW ON STOCK", cut.Markup));
        // Cards come in groups of four, and the first of each group shows today's figure. Sales
        // are 170 − 20 = 150. Orders are 2 × 150 = 300 for the one approved order, leaving out the
        // pending one. Expenses are the approved 500, leaving out the pending 999.
        cut.WaitForAssertion(() => Assert.Equal(["P 150.00", "P 300.00", "P 500.00"],
            cut.FindAll(".container-parent").Where((card, index) => index % 4 == 0).Select(card => card.QuerySelector(".mud-typography-subtitle1").TextContent.Trim())));
        var cards = cut.FindAll(".container-parent");
        Assert.Contains("Today Invoice", cards[4].TextContent);
        // Today's 300 in invoices against yesterday's 600 from two approved orders is a 50 %
        // decrease.
        Assert.Equal("50.00 %", cards[4].QuerySelector(".dec-div").TextContent.Trim());
        Assert.Contains("Today Expense", cards[8].TextContent);
        // Today's 500 against yesterday's 400 is (500 − 400) / 400 = 25 % up.
        Assert.Equal("25.00 %", cards[8].QuerySelector(".inc-div").TextContent.Trim());
        Assert.Equal(4, cut.FindAll("button").Count);
        Assert.Contains("DASHBOARD", cut.Markup);
        Assert.DoesNotContain("Hello,", cut.Markup);
        var subscription = Assert.Single(Store.NotificationSubscriptions);
        Assert.Equal(("https://push.example/endpoint", "key", "secret"), (subscription.Url, subscription.P256dh, subscription.Auth));
        Assert.Equal(Store.FindUser("power@pelrira.test").Id, subscription.UserId);

        // Clicking the alert box removes it from the markup straight away.
        cut.Find("div.position-relative").Click();
        Assert.DoesNotContain("RUNNING LOW ON STOCK", cut.Markup);
    }

    [Fact]
    public async Task Home_greets_the_warehouse_admin_with_the_low_stock_alert_but_no_cards_and_sends_no_subscription_without_one()
    {
        RunLowOn("Mango puree");
        await SignInAsWarehouseAdmin();

        var cut = RenderWithProviders(builder => { builder.OpenComponent<Home>(0); builder.CloseComponent(); });

        cut.WaitForAssertion(() => Assert.Contains("Hello, whadmin@pelrira.test", cut.Markup));
        cut.WaitForAssertion(() => Assert.Contains("RUNNING LOW ON STOCK", cut.Markup));
        Assert.DoesNotContain("DASHBOARD", cut.Markup);
        Assert.Empty(cut.FindAll(".container-parent"));
        // No answer is set for the subscription script here, and the Store stays without a
        // subscription.
        Assert.Empty(Store.NotificationSubscriptions);
    }

    [Fact]
    public void A_card_shows_an_increase_a_decrease_or_no_change_with_its_percentage()
    {
        // Renders the same card with only the status changed, so the three renders differ only in
        // arrow, box and wording.
        IRenderedComponent<StatusCard> Card(CardStatus status) => Render<StatusCard>(parameters => parameters
            .Add(card => card.Title, "Expense").Add(card => card.Date, "Weekly")
            .Add(card => card.Value, new DashboardCardResponse { Data = 1234.5m, Status = status, VaryTotal = 12.5m }));

        var increase = Card(CardStatus.Increase);
        // 1234.5 is shown with a thousands separator and two decimals. VaryTotal 12.5 keeps its
        // single decimal.
        Assert.Contains("P 1,234.50", increase.Markup);
        Assert.Equal("12.5 %", increase.Find(".inc-div").TextContent.Trim());
        Assert.NotNull(increase.Find(".fa-arrow-trend-up"));

        var decrease = Card(CardStatus.Decrease);
        Assert.Equal("12.5 %", decrease.Find(".dec-div").TextContent.Trim());
        Assert.NotNull(decrease.Find(".fa-arrow-trend-down"));

        var noChange = Card(CardStatus.NoChange);
        Assert.Contains("no changes", noChange.Markup);
        // With no change, the equals icon's parent holds no percentage.
        Assert.DoesNotContain("%", noChange.Find(".fa-equals").ParentElement.TextContent);
    }

    [Fact]
    public void View_on_a_sales_card_opens_that_period_s_report_with_its_rows_and_totals()
    {
        var now = DateTime.Now;
        // Forty days before the current week starts, so this sale falls outside the weekly report.
        var lastMonth = Store.PeriodOf(DateStatus.Weekly, now).Start.AddDays(-40);
        UseData(sales:
        [
            Sold(now, "Mango Float", 12, 2, 170, discount: 20),
            Sold(now, "Buko Pandan", 16, 2, 180, cash: false),
            Sold(now, "Mango Float", 12, 1, 85),
            Sold(lastMonth, "Ube Macapuno", 16, 9, 900),
        ]);
        var cut = RenderWithProviders(builder => { builder.OpenComponent<SalesContainer>(0); builder.CloseComponent(); });

        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("button").Count));
        // The second button opens the weekly report.
        cut.FindAll("button")[1].Click();

        cut.WaitForAssertion(() => Assert.Contains("WEEKLY SALES REPORT", cut.Markup));
        var rows = cut.FindAll("tbody tr").Select(row => row.TextContent).ToList();
        Assert.Equal(2, rows.Count);
        // Lines group by name and size. Mango Float 12 sold 2 + 1 = 3 for 170 + 85 = 255. Buko
        // Pandan 16 sold 2 for 180.
        Assert.Contains("Mango Float 12OZ", rows[0]);
        Assert.Contains("3", cut.FindAll("tbody tr")[0].QuerySelectorAll("td")[1].TextContent);
        Assert.Contains("P 255.00", rows[0]);
        Assert.Contains("Buko Pandan 16OZ", rows[1]);
        Assert.Contains("P 180.00", rows[1]);
        var summary = cut.Markup;
        // Items total 3 + 2 = 5 and gross 255 + 180 = 435. Cash is 255 less its 20 discount, so
        // 235, and e-cash is 180. Net is 435 − 20 = 415.
        Assert.Matches(@">5</p>\s*<p[^>]*>P 435.00</p>", summary);
        Assert.Matches(@"Cash Total :\s*</span>\s*<span[^>]*>\s*P 235.00", summary);
        Assert.Matches(@"E-Cash Total :\s*</span>\s*<span[^>]*>\s*P 180.00", summary);
        Assert.Matches(@"Discount :\s*</span>\s*<span[^>]*>\s*P 20.00", summary);
        Assert.Matches(@"Net Sales :\s*</span>\s*<span[^>]*>\s*P 415.00", summary);
        Assert.DoesNotContain("Ube Macapuno", summary);
    }

    [Fact]
    public void A_period_without_sales_reports_that_nothing_is_sold()
    {
        // The only sale is a year old, so today's report is empty.
        UseData(sales: [Sold(DateTime.Now.AddYears(-1), "Mango Float", 12, 2, 170)]);
        var cut = RenderWithProviders(builder => { builder.OpenComponent<SalesContainer>(0); builder.CloseComponent(); });

        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll("button").Count));
        // The first button opens today's report.
        cut.FindAll("button")[0].Click();

        cut.WaitForAssertion(() => Assert.Contains("TODAY SALES REPORT", cut.Markup));
        Assert.Contains("NOTHING IS SOLD.", cut.Markup);
        Assert.Empty(cut.FindAll("tbody tr"));
    }

    [Fact]
    public async Task The_report_page_draws_both_charts_with_the_data_that_arrives_and_their_percentages()
    {
        var year = DateTime.Now.Year;
        // 300 this January against 200 last January.
        UseData(sales: [Sold(new DateTime(year, 1, 15), "Mango Float", 12, 3, 300), Sold(new DateTime(year - 1, 1, 15), "Mango Float", 12, 2, 200)]);
        await SignInAsPowerUser();

        var cut = Render<Chart>();

        // The renderer records the calls on its own thread while the test waits, so each look takes
        // a copy there.
        Task<List<JSRuntimeInvocation>> Calls() => cut.InvokeAsync(() => JSInterop.Invocations["setup"].ToList());
        // Polls every 50 ms, for up to 30 s, until the setup script has been called for two
        // different canvases. The assertion below then fails if that never happened.
        var until = DateTime.Now.AddSeconds(30);
        while ((await Calls()).Select(call => call.Arguments[0]).Distinct().Count() < 2 && DateTime.Now < until) await Task.Delay(50);
        var calls = await Calls();
        Assert.Equal(2, calls.Select(call => call.Arguments[0]).Distinct().Count());
        foreach (var call in calls)
        {
            // Serializing the argument to JSON lets the test read the chart config by property
            // name, whatever its .NET type.
            var config = JsonSerializer.SerializeToElement(call.Arguments[1]);
            var datasets = config.GetProperty("data").GetProperty("datasets");
            Assert.Equal(3, datasets.GetArrayLength());
            // Three datasets, oldest year first, so the current year sits at index 2 and its first
            // entry holds January's 300.
            Assert.Equal((year - 2).ToString(), datasets[0].GetProperty("label").GetString());
            Assert.Equal(year.ToString(), datasets[2].GetProperty("label").GetString());
            // The QuarterlySale canvas draws bars and the other canvas draws a line.
            Assert.Equal(call.Arguments[0] is "QuarterlySale" ? "bar" : "line", config.GetProperty("type").GetString());
            Assert.Equal("300.00", datasets[2].GetProperty("data")[0].GetString());
        }
        var text = cut.Find(".mud-grid").TextContent;
        Assert.Contains("QUARTERLY NET CHART", text);
        // First quarter: (300 − 200) / 200 = 50 %.
        Assert.Contains("Q150.00%", text.Replace(" ", ""));
        Assert.Contains("YEARLY GROSS CHART", text);
        // Two years back has no sales and shows 0.00 %. The current year is 50 % over the previous
        // year's 200.
        Assert.Contains($"{year - 2}0.00%{year - 1}100.00%Current50.00%", text.Replace(" ", "").Replace("\n", ""));
    }

    [Fact]
    public async Task The_badges_show_the_pending_counts_and_follow_an_approval()
    {
        var now = DateTime.Now;
        UseData(orders:
        [
            Ordered(1, now, ApprovalStatus.Pending), Ordered(2, now, ApprovalStatus.Pending),
            Ordered(3, now, ApprovalStatus.Approved, ApprovalStatus.Approved, ApprovalStatus.InReview),
            Ordered(4, now, ApprovalStatus.Approved, ApprovalStatus.Approved, ApprovalStatus.Approved),
            Ordered(5, now, ApprovalStatus.Approved, ApprovalStatus.Approved, ApprovalStatus.Approved),
        ]);
        // Index 4 is the order with Id 5, since UseData adds orders in the order given. Two orders
        // await PO approval, and order 3 has its payment in review.
        Store.Orders[4].DeliveryStatus = DeliveryStatus.InTransit;
        await SignInAsPowerUser();

        // Renders NotifButtons under a cascading ValueCallBackContainer whose callbacks write each
        // reported count back into that same container. Each call builds a fresh container and
        // render.
        IRenderedComponent<ContainerFragment> Badges()
        {
            var counts = new ValueCallBackContainer<string>();
            counts.POCallBack = value => counts.POValue = value;
            counts.PaymentCallBack = value => counts.PaymentValue = value;
            counts.DeliveryCallBack = value => counts.DeliveryValue = value;
            return RenderWithProviders(builder =>
            {
                builder.OpenComponent<CascadingValue<ValueCallBackContainer<string>>>(0);
                builder.AddComponentParameter(1, "Value", counts);
                builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(inner => { inner.OpenComponent<NotifButtons>(0); inner.CloseComponent(); }));
                builder.CloseComponent();
            });
        }
        // Reads the badge inside the link to the given approval page.
        string Badge(IRenderedComponent<ContainerFragment> cut, string page) => cut.Find($"a[href='{page}'] .mud-badge").TextContent.Trim();

        var before = Badges();
        before.WaitForAssertion(() => Assert.Equal("2", Badge(before, "/all-po-approval")));
        Assert.Equal("1", Badge(before, "/all-payment-approval"));
        Assert.Equal("1", Badge(before, "/all-delivery-approval"));

        // Approves order 1 through the client service, outside any page, leaving one order pending
        // PO approval.
        await Services.GetRequiredService<PelriRa.Client.Services.ClientMasterPOService.IClientMasterPOService>().ApprovedPO(1);

        // A new render, so its counts are read after the approval.
        var after = Badges();
        after.WaitForAssertion(() => Assert.Equal("1", Badge(after, "/all-po-approval")));
        Assert.Equal("1", Badge(after, "/all-payment-approval"));
    }
}
