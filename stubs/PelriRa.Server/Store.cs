// Part of the stand-in for the missing backend: the in-memory store, loaded from seed.json.
// Each area keeps its own lists in a partial file Store.<Area>.cs; the records several areas read
// are here.
using System.Text.Json;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Auth;
using PelriRa.Shared.Models.Franchise;
using PelriRa.Shared.Models.MasterExpense;
using PelriRa.Shared.Models.MasterProduct;
using PelriRa.Shared.Models.PaymentCycle;
using PelriRa.Shared.Models.PettyCash;
using PelriRa.Shared.Response;

namespace PelriRa.Server;

public partial class Store
{
    public List<Account> Users { get; set; } = new();
    public List<Branch> Branches { get; set; } = new();
    public List<MasterProduct> Products { get; set; } = new();
    public List<Order> Orders { get; set; } = new();
    public List<Expense> Expenses { get; set; } = new();
    public List<PettyCash> PettyCash { get; set; } = new();
    public List<Sale> Sales { get; set; } = new();

    /// <summary>
    /// One lock for every change, since requests run in parallel.
    /// </summary>
    public object Gate { get; } = new();

    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    public static Store Load(string path)
    {
        var store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), Json) : new Store();
        // Seeded records made by other programs are dated relative to the day the server starts.
        foreach (var order in store.Orders.Where(order => order.DaysAgo != null)) order.Created = DateTime.Now.AddDays(-order.DaysAgo.Value);
        foreach (var sale in store.Sales.Where(sale => sale.DaysAgo != null)) sale.Date = DateTime.Now.AddDays(-sale.DaysAgo.Value);
        return store;
    }

    /// <summary>
    /// One page of the rows, which come in their list order; Count is the number of all of them, and
    /// a missing or 0 Take is the client's first page of 10.
    /// </summary>
    public static PaginatedTableResponse<T> Page<T>(IEnumerable<T> rows, int? skip, int? take)
    {
        var all = rows.ToList();
        return new() { Count = all.Count, ResponseData = all.Skip(Math.Max(skip ?? 0, 0)).Take(take > 0 ? take.Value : 10).ToList() };
    }

    public static int NextId<T>(IEnumerable<T> items, Func<T, int> id) => items.Select(id).DefaultIfEmpty(0).Max() + 1;

    public Account FindUser(string email) =>
        Users.FirstOrDefault(user => string.Equals(user.Details.User.Email, email, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The signed-in user named by the request's Bearer token, or null.
    /// </summary>
    public Account CurrentUser(HttpContext context)
    {
        var id = context.RequestServices.GetRequiredService<Tokens>().UserId(context.Request.Headers.Authorization.ToString());
        return id == null ? null : Users.FirstOrDefault(user => user.Id == id);
    }
}

/// <summary>
/// A user account: the password stays here, the profile the client sees is Details.
/// </summary>
public class Account
{
    public Guid Id { get; set; }
    public string Password { get; set; }
    public UserDetails Details { get; set; } = new();

    public string FullName => $"{Details.UserFirstName} {Details.UserLastName}".Trim();
}

/// <summary>
/// A branch's purchase order through its whole cycle: order, invoice, payment, delivery.
/// </summary>
public class Order : MasterPO
{
    public int BranchId { get; set; }
    public int? DaysAgo { get; set; }
    public List<OrderLine> Items { get; set; } = new();
    public DeliveryStatus DeliveryStatus { get; set; }
    public DateTime? ETA { get; set; }
    public string DeliveryNotes { get; set; } = "";
    public List<string> DeliveryImages { get; set; } = new();
    public DateTime PaymentLastUpdate { get; set; }
    public DateTime DeliveryLastUpdate { get; set; }
    public string DeliveryAddress { get; set; } = "";
    public string InvoiceRejectReason { get; set; } = "";
    public OrderReceiveStatus OrderReceiveStatus { get; set; }
    public string Comments { get; set; } = "";
}

public class OrderLine
{
    public int MasterProductId { get; set; }
    public int OrderQty { get; set; }
    public decimal Price { get; set; }
}

public class Expense : MasterExpense
{
    public int Id { get; set; }
    public ApprovalStatus ApprovalStatus { get; set; }
    public string CreatedBy { get; set; }
}

/// <summary>
/// One menu item line sold by a branch's POS.
/// </summary>
public class Sale
{
    public int Id { get; set; }
    public int BranchId { get; set; }
    public DateTime Date { get; set; }
    public int? DaysAgo { get; set; }
    public string MenuItemName { get; set; }
    public string MenuItemImage { get; set; } = "";
    public int MenuItemSize { get; set; }
    public string Variant { get; set; }
    public int Qty { get; set; }
    public decimal Subtotal { get; set; }
    public decimal Discount { get; set; }
    public bool IsCash { get; set; } = true;
}
