// Part of the stand-in for the missing backend: the POS discount codes (api/posdiscount).
using PelriRa.Shared.Models.Sales;
using PelriRa.Shared.Response;

namespace PelriRa.Server.Endpoints;

public static class PosDiscountEndpoints
{
    public static void MapPosDiscountEndpoints(this WebApplication app)
    {
        var discount = app.MapGroup("api/posdiscount");

        // A new discount starts active. One without a code, a type or a value above zero is not made.
        discount.MapPost("add-discount", (SODiscount payload, Store store) =>
        {
            if (!Valid(payload)) return Results.Ok(0);
            lock (store.Gate)
            {
                var created = new SODiscount { Id = Store.NextId(store.Discounts, item => item.Id), IsActive = true };
                Copy(payload, created);
                store.Discounts.Add(created);
                return Results.Ok(created.Id);
            }
        });

        discount.MapGet("{id:int}", (int id, Store store) =>
            store.Discounts.FirstOrDefault(item => item.Id == id) is { } found ? Results.Ok(found) : Results.NotFound());

        discount.MapPut("update-discount/{id:int}", (int id, SODiscount payload, Store store) =>
        {
            if (!Valid(payload)) return Results.Ok(0);
            lock (store.Gate)
            {
                var found = store.Discounts.FirstOrDefault(item => item.Id == id);
                if (found == null) return Results.Ok(0);
                Copy(payload, found);
                return Results.Ok(found.Id);
            }
        });

        discount.MapGet("all-discount-paginated", (HttpRequest request, Store store) =>
        {
            int.TryParse(request.Query["Skip"], out var skip);
            int.TryParse(request.Query["Take"], out var take);
            return Results.Ok(Store.Page(store.Discounts.OrderByDescending(item => item.Id), skip, take));
        });

        discount.MapGet("search-discount", (HttpRequest request, Store store) =>
        {
            var search = request.Query["Search"].ToString().Trim();
            var list = store.Discounts.OrderByDescending(item => item.Id).Where(item => search == ""
                || item.Id.ToString() == search
                || (item.Code ?? "").Contains(search, StringComparison.OrdinalIgnoreCase)
                || (item.DiscType ?? "").Contains(search, StringComparison.OrdinalIgnoreCase)
                || (item.Description ?? "").Contains(search, StringComparison.OrdinalIgnoreCase)).ToList();
            return Results.Ok(new PaginatedTableResponse<SODiscount> { Count = list.Count, ResponseData = list });
        });

        discount.MapPut("enable-discount/{id:int}", (int id, Store store) => SetActive(id, true, store));

        discount.MapPut("disable-discount/{id:int}", (int id, Store store) => SetActive(id, false, store));
    }

    /// <summary>
    /// 0 when the discount is missing or already in that state.
    /// </summary>
    private static IResult SetActive(int id, bool active, Store store)
    {
        lock (store.Gate)
        {
            var found = store.Discounts.FirstOrDefault(item => item.Id == id);
            if (found == null || found.IsActive == active) return Results.Ok(0);
            found.IsActive = active;
            return Results.Ok(id);
        }
    }

    private static bool Valid(SODiscount payload) =>
        !string.IsNullOrWhiteSpace(payload.Code)
        && (payload.DiscType == "Amount" ? payload.Amount > 0 : payload.DiscType == "Percentage" && payload.Percentage > 0);

    /// <summary>
    /// A discount keeps only the value of its own type; the dates default to today when left empty,
    /// since the list shows both.
    /// </summary>
    private static void Copy(SODiscount from, SODiscount to)
    {
        to.Code = from.Code.Trim();
        to.Description = from.Description ?? "";
        to.DiscType = from.DiscType;
        to.Amount = from.DiscType == "Amount" ? from.Amount : 0;
        to.Percentage = from.DiscType == "Percentage" ? from.Percentage : 0;
        to.From = from.From ?? DateTime.Today;
        to.To = from.To ?? to.From;
    }
}
