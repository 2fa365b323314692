// Part of the stand-in for the missing backend: the dashboard's figures (sales, purchase-order and
// expense totals per period, the report charts, the session sales report, the badge counts) and the
// browsers' push subscriptions.
using System.Globalization;
using PelriRa.Shared.DTOs.BranchSessionDTO;
using PelriRa.Shared.DTOs.NotificationDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Response;

namespace PelriRa.Server;

public partial class Store
{
    public List<NotificationSubscription> NotificationSubscriptions { get; set; } = new();

    /// <summary>
    /// The period that holds now, as [start, end), and the start of the period before it.
    /// A week starts on Monday.
    /// </summary>
    public static (DateTime Start, DateTime End, DateTime PreviousStart) PeriodOf(DateStatus status, DateTime now)
    {
        var today = now.Date;
        return status switch
        {
            DateStatus.Weekly => (today.AddDays(-(((int)today.DayOfWeek + 6) % 7)), today.AddDays(7 - (((int)today.DayOfWeek + 6) % 7)), today.AddDays(-(((int)today.DayOfWeek + 6) % 7) - 7)),
            DateStatus.Monthly => (new DateTime(today.Year, today.Month, 1), new DateTime(today.Year, today.Month, 1).AddMonths(1), new DateTime(today.Year, today.Month, 1).AddMonths(-1)),
            DateStatus.Yearly => (new DateTime(today.Year, 1, 1), new DateTime(today.Year + 1, 1, 1), new DateTime(today.Year - 1, 1, 1)),
            _ => (today, today.AddDays(1), today.AddDays(-1)),
        };
    }

    /// <summary>
    /// A card's total for the current period, with its change against the period before: the
    /// direction in Status and the size of the change, in percent of the earlier total, in VaryTotal.
    /// </summary>
    public static DashboardCardResponse Card(DateStatus status, Func<DateTime, DateTime, decimal> total)
    {
        var (start, end, previousStart) = PeriodOf(status, DateTime.Now);
        var current = total(start, end);
        var previous = total(previousStart, start);
        return new DashboardCardResponse
        {
            Data = current,
            Status = current > previous ? CardStatus.Increase : current < previous ? CardStatus.Decrease : CardStatus.NoChange,
            VaryTotal = Math.Abs(Growth(current, previous)),
        };
    }

    /// <summary>
    /// The change from previous to current in percent of previous; from nothing to something is 100.
    /// </summary>
    public static decimal Growth(decimal current, decimal previous) =>
        previous == 0 ? (current == 0 ? 0.00m : 100.00m) : Math.Round((current - previous) / Math.Abs(previous) * 100, 2) + 0.00m;

    public static decimal NetOf(Sale sale) => sale.Subtotal - sale.Discount;

    public decimal SalesNet(DateTime start, DateTime end) =>
        Sales.Where(sale => sale.Date >= start && sale.Date < end).Sum(NetOf);

    public decimal SalesGross(DateTime start, DateTime end) =>
        Sales.Where(sale => sale.Date >= start && sale.Date < end).Sum(sale => sale.Subtotal);

    public decimal ApprovedExpenses(DateTime start, DateTime end) =>
        Expenses.Where(expense => expense.ApprovalStatus == ApprovalStatus.Approved && expense.ExpenseDate >= start && expense.ExpenseDate < end).Sum(expense => expense.Amount);

    /// <summary>
    /// Each ordered line at the price the branch ordered at, or at the product's DCP when it has none.
    /// </summary>
    public decimal OrderAmount(Order order) => order.Items.Sum(line => line.OrderQty *
        (line.Price > 0 ? line.Price : Products.FirstOrDefault(product => product.Id == line.MasterProductId)?.MasterInventory?.DCP ?? 0));

    public decimal ApprovedOrders(DateTime start, DateTime end) =>
        Orders.Where(order => order.OrderApprovalStatus == ApprovalStatus.Approved && order.Created >= start && order.Created < end).Sum(OrderAmount);

    /// <summary>
    /// The counts of the pending lists the badges link to: purchase orders waiting for approval,
    /// invoices of approved orders waiting for approval, payments with a proof waiting for approval,
    /// and paid orders whose delivery is not prepared yet.
    /// </summary>
    public GetNotificationDTO NotificationCounts() => new()
    {
        PONotif = Orders.Count(order => order.OrderApprovalStatus == ApprovalStatus.Pending).ToString(),
        InvoiceNotif = Orders.Count(order => order.OrderApprovalStatus == ApprovalStatus.Approved && order.InvoiceApprovalStatus == ApprovalStatus.Pending).ToString(),
        PaymentNotif = Orders.Count(order => order.MasterPayment != null && order.InvoiceApprovalStatus == ApprovalStatus.Approved
            && order.MasterPayment.PaymentApproval is ApprovalStatus.Pending or ApprovalStatus.InReview).ToString(),
        DeliveryNotif = Orders.Count(order => order.MasterPayment?.PaymentApproval == ApprovalStatus.Approved && order.DeliveryStatus == DeliveryStatus.Pending).ToString(),
    };

    /// <summary>
    /// The POS sales of one branch (all branches when none is named) in the period, grouped by menu
    /// item, best sellers first; no period means all sales.
    /// </summary>
    public GetBranchSessionDTO SessionDetails(string branchName, DateStatus? status)
    {
        var sales = Sales.AsEnumerable();
        if (!string.IsNullOrWhiteSpace(branchName))
        {
            var branch = Branches.FirstOrDefault(branch => string.Equals(branch.BranchName, branchName.Trim(), StringComparison.OrdinalIgnoreCase));
            sales = sales.Where(sale => sale.BranchId == branch?.Id);
        }
        if (status != null)
        {
            var (start, end, _) = PeriodOf(status.Value, DateTime.Now);
            sales = sales.Where(sale => sale.Date >= start && sale.Date < end);
        }
        var lines = sales.ToList();
        return new GetBranchSessionDTO
        {
            OrderItems = lines.GroupBy(sale => (sale.MenuItemName, sale.MenuItemSize, sale.Variant))
                .Select(item => new SessionOrderItemDTO
                {
                    MenuItemImage = item.First().MenuItemImage,
                    MenuItemName = item.Key.MenuItemName,
                    MenuItemSize = item.Key.MenuItemSize,
                    Variant = item.Key.Variant,
                    PurchaseCount = item.Sum(sale => sale.Qty),
                    ItemSubtotal = item.Sum(sale => sale.Subtotal),
                })
                .OrderByDescending(item => item.PurchaseCount).ThenBy(item => item.MenuItemName).ToList(),
            PurchaseCountTotal = lines.Sum(sale => sale.Qty),
            SubTotal = lines.Sum(sale => sale.Subtotal),
            CashTotal = lines.Where(sale => sale.IsCash).Sum(NetOf),
            ECashTotal = lines.Where(sale => !sale.IsCash).Sum(NetOf),
            DiscountTotal = lines.Sum(sale => sale.Discount),
            NetTotal = lines.Sum(NetOf),
        };
    }

    /// <summary>
    /// Net (POS sales after discounts less approved expenses) per quarter for the current year and
    /// the two before; the percentages are each quarter of this year against the same quarter last
    /// year. Quarters still to come have no value and no change.
    /// </summary>
    public ChartResponse<string[][]> QuarterlyNetChart()
    {
        var now = DateTime.Now;
        var years = new[] { now.Year - 2, now.Year - 1, now.Year };
        decimal Net(int year, int quarter)
        {
            var start = new DateTime(year, quarter * 3 + 1, 1);
            return SalesNet(start, start.AddMonths(3)) - ApprovedExpenses(start, start.AddMonths(3));
        }
        bool Begun(int year, int quarter) => new DateTime(year, quarter * 3 + 1, 1) <= now;
        return new ChartResponse<string[][]>
        {
            Data = years.Select(year => Enumerable.Range(0, 4).Select(quarter => Begun(year, quarter) ? Number(Net(year, quarter)) : null).ToArray()).ToArray(),
            XAxisLabel = years.Select(year => year.ToString()).ToArray(),
            Percentage = Enumerable.Range(0, 4).Select(quarter => Begun(now.Year, quarter) ? Growth(Net(now.Year, quarter), Net(now.Year - 1, quarter)) : 0).ToList(),
        };
    }

    /// <summary>
    /// Gross POS sales (before discounts) per month for the current year and the two before; the
    /// percentages are each year's total against the year before it. Months still to come have no
    /// value.
    /// </summary>
    public ChartResponse<List<List<string>>> YearlyGrossChart()
    {
        var now = DateTime.Now;
        var years = new[] { now.Year - 2, now.Year - 1, now.Year };
        decimal Year(int year) => SalesGross(new DateTime(year, 1, 1), new DateTime(year + 1, 1, 1));
        return new ChartResponse<List<List<string>>>
        {
            Data = years.Select(year => Enumerable.Range(1, 12).Select(month => new DateTime(year, month, 1) <= now
                ? Number(SalesGross(new DateTime(year, month, 1), new DateTime(year, month, 1).AddMonths(1))) : null).ToList()).ToList(),
            XAxisLabel = years.Select(year => year.ToString()).ToArray(),
            Percentage = years.Select(year => Growth(Year(year), Year(year - 1))).ToList(),
        };
    }

    private static string Number(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);
}

public class NotificationSubscription
{
    public int Id { get; set; }
    public Guid UserId { get; set; }
    public string Url { get; set; }
    public string P256dh { get; set; }
    public string Auth { get; set; }
}
