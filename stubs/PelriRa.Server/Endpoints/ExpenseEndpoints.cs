// Part of the stand-in for the missing backend: expenses (api/masterexpense) and petty cash
// (api/pettycash). The petty-cash balance is the cash added less the approved expenses; every change
// of it is told to the open layouts through the hub message UpdatePettyCash.
using System.Globalization;
using Microsoft.AspNetCore.SignalR;
using PelriRa.Shared.DTOs.MasterExpenseDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.MasterExpense;
using PelriRa.Shared.Models.PettyCash;
using PelriRa.Shared.Response;

namespace PelriRa.Server.Endpoints;

public static class ExpenseEndpoints
{
    public static void MapExpenseEndpoints(this WebApplication app)
    {
        var expense = app.MapGroup("api/masterexpense");

        expense.MapPost("create-expense", (MasterExpense payload, Store store, HttpContext context) =>
        {
            var user = store.CurrentUser(context);
            if (user == null) return Results.Unauthorized();
            if (payload.Amount <= 0 || string.IsNullOrEmpty(payload.ReceiptImage)) return Results.Ok(0);
            lock (store.Gate)
            {
                var created = new Expense
                {
                    Id = Store.NextId(store.Expenses, item => item.Id),
                    ExpenseDate = DateTime.Now,
                    ExpenseCategories = payload.ExpenseCategories,
                    TaxType = payload.TaxType,
                    Description = payload.Description,
                    PaidCompany = payload.PaidCompany,
                    Amount = payload.Amount,
                    ReceiptNo = payload.ReceiptNo,
                    ReceiptImage = payload.ReceiptImage,
                    ApprovalStatus = ApprovalStatus.Pending,
                    CreatedBy = Name(user)
                };
                store.Expenses.Add(created);
                return Results.Ok(created.Id);
            }
        });

        expense.MapGet("all-categories", (Store store) => Results.Ok(store.ExpenseCategories));

        expense.MapGet("all-expenses", (Store store) => Results.Ok(Newest(store.Expenses).ToList()));

        expense.MapGet("all-pending-expenses", (Store store) =>
            Results.Ok(Newest(store.Expenses).Where(item => item.ApprovalStatus == ApprovalStatus.Pending).ToList()));

        expense.MapGet("{id:int}", (int id, Store store) =>
            store.Expenses.FirstOrDefault(item => item.Id == id) is { } found ? Results.Ok(found) : Results.NotFound());

        expense.MapPut("approved-expense/{id:int}", (int id, Store store, IHubContext<ServiceHub> hub) =>
            Decide(id, ApprovalStatus.Approved, store, hub));

        expense.MapPut("reject-expense/{id:int}", (int id, Store store, IHubContext<ServiceHub> hub) =>
            Decide(id, ApprovalStatus.Rejected, store, hub));

        // Every expense, of one status when ApprovalStatus is given.
        expense.MapGet("all-expense-paginated", (HttpRequest request, Store store) =>
        {
            var status = Status(request);
            return Page(Newest(store.Expenses).Where(item => status == null || item.ApprovalStatus == status), request, Row);
        });

        // The approval queue: the pending expenses, or those of the status asked for.
        expense.MapGet("all-pending-expense-paginated", (HttpRequest request, Store store) =>
        {
            var status = Status(request) ?? ApprovalStatus.Pending;
            return Page(Newest(store.Expenses).Where(item => item.ApprovalStatus == status), request, Row);
        });

        expense.MapGet("search-expense", (HttpRequest request, Store store) =>
        {
            var status = Status(request);
            return All(Newest(store.Expenses).Where(item => (status == null || item.ApprovalStatus == status) && Matches(item, request.Query["SearchValue"])), Row);
        });

        expense.MapGet("search-pending-expense", (HttpRequest request, Store store) =>
            All(Newest(store.Expenses).Where(item => item.ApprovalStatus == ApprovalStatus.Pending && Matches(item, request.Query["SearchValue"])), Row));

        var pettyCash = app.MapGroup("api/pettycash");

        pettyCash.MapPost("add-petty-cash", async (PettyCash payload, Store store, HttpContext context, IHubContext<ServiceHub> hub) =>
        {
            var user = store.CurrentUser(context);
            if (user == null) return Results.Unauthorized();
            if (payload.Amount == 0) return Results.Ok(0);
            PettyCash added;
            lock (store.Gate)
            {
                added = new PettyCash
                {
                    Id = Store.NextId(store.PettyCash, item => item.Id),
                    Amount = payload.Amount,
                    CreatedBy = Name(user),
                    DateCreated = DateTime.Now
                };
                store.PettyCash.Add(added);
            }
            await hub.Clients.All.SendAsync("UpdatePettyCash");
            return Results.Ok(added.Id);
        });

        pettyCash.MapGet("all-petty-cash", (Store store) => Results.Ok(store.PettyCash.OrderByDescending(item => item.Id).ToList()));

        pettyCash.MapGet("petty-cash-total", (Store store) =>
        {
            lock (store.Gate)
            {
                var balance = store.PettyCash.Sum(item => item.Amount)
                    - store.Expenses.Where(item => item.ApprovalStatus == ApprovalStatus.Approved).Sum(item => item.Amount);
                return Results.Text(balance.ToString(CultureInfo.InvariantCulture));
            }
        });

        pettyCash.MapGet("all-petty-cash-paginated", (HttpRequest request, Store store) =>
            Page(store.PettyCash.OrderByDescending(item => item.Id), request, item => item));

        pettyCash.MapGet("search-petty-cash", (HttpRequest request, Store store) =>
        {
            var search = request.Query["Search"].ToString().Trim();
            return All(store.PettyCash.OrderByDescending(item => item.Id).Where(item => search == ""
                || Contains(item.CreatedBy, search)
                || item.Id.ToString() == search
                || item.Amount.ToString(CultureInfo.InvariantCulture).Contains(search)
                || item.DateCreated.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture).Contains(search)), item => item);
        });
    }

    /// <summary>
    /// Only a pending expense is decided; anything else answers 0. An approval spends petty cash,
    /// so the layouts are told to fetch the balance again.
    /// </summary>
    private static async Task<IResult> Decide(int id, ApprovalStatus decision, Store store, IHubContext<ServiceHub> hub)
    {
        lock (store.Gate)
        {
            var found = store.Expenses.FirstOrDefault(item => item.Id == id);
            if (found == null || found.ApprovalStatus != ApprovalStatus.Pending) return Results.Ok(0);
            found.ApprovalStatus = decision;
        }
        if (decision == ApprovalStatus.Approved) await hub.Clients.All.SendAsync("UpdatePettyCash");
        return Results.Ok(id);
    }

    private static string Name(Account user) => user.FullName != "" ? user.FullName : user.Details.User.Email;

    private static IEnumerable<Expense> Newest(IEnumerable<Expense> expenses) =>
        expenses.OrderByDescending(item => item.ExpenseDate).ThenByDescending(item => item.Id);

    private static ApprovalStatus? Status(HttpRequest request) =>
        Enum.TryParse<ApprovalStatus>(request.Query["ApprovalStatus"], true, out var status) ? status : null;

    private static bool Matches(Expense item, string search)
    {
        search = (search ?? "").Trim();
        return search == ""
            || item.Id.ToString() == search
            || Contains(item.PaidCompany, search)
            || Contains(item.Description, search)
            || Contains(item.ReceiptNo, search)
            || Contains(item.CreatedBy, search)
            || Contains(item.ExpenseCategories.ToString(), search);
    }

    private static bool Contains(string text, string search) => text != null && text.Contains(search, StringComparison.OrdinalIgnoreCase);

    private static GetMasterExpenseDTO Row(Expense item) => new()
    {
        Id = item.Id,
        ExpenseDate = item.ExpenseDate,
        ExpenseCategories = item.ExpenseCategories,
        PaidCompany = item.PaidCompany,
        Amount = item.Amount,
        ApprovalStatus = item.ApprovalStatus
    };

    /// <summary>
    /// One page by Skip and Take (a Take of 0, as a list's first load sends, means 10); Count is
    /// the number of all matches.
    /// </summary>
    private static IResult Page<TItem, TRow>(IEnumerable<TItem> matches, HttpRequest request, Func<TItem, TRow> row)
    {
        int.TryParse(request.Query["Skip"], out var skip);
        int.TryParse(request.Query["Take"], out var take);
        return Results.Ok(Store.Page(matches.Select(row), skip, take));
    }

    private static IResult All<TItem, TRow>(IEnumerable<TItem> matches, Func<TItem, TRow> row)
    {
        var list = matches.Select(row).ToList();
        return Results.Ok(new PaginatedTableResponse<TRow> { Count = list.Count, ResponseData = list });
    }
}
