// Part of the stand-in for the missing backend: the master products with their inventory (stock,
// minimum and the three prices), paged and searched, enabled and disabled, and the low-stock list.
using PelriRa.Shared.Models.MasterProduct;
using PelriRa.Shared.Response;

namespace PelriRa.Server.Endpoints;

public static class ProductEndpoints
{
    public static void MapProductEndpoints(this WebApplication app)
    {
        app.MapGet("api/masterproduct/all-products", (Store store) =>
        {
            lock (store.Gate) return Results.Ok(store.Products.OrderBy(product => product.Id).ToList());
        });

        app.MapGet("api/masterproduct/low-stocks", (Store store) =>
        {
            lock (store.Gate)
                return Results.Ok(store.Products
                    .Where(product => product.MasterInventory.Qty < product.MasterInventory.MinimumQty)
                    .OrderBy(product => product.Id).ToList());
        });

        app.MapGet("api/masterproduct/{id:int}", (int id, Store store) =>
        {
            lock (store.Gate)
            {
                var product = store.Products.FirstOrDefault(product => product.Id == id);
                return product == null ? Results.NotFound() : Results.Ok(product);
            }
        });

        app.MapPost("api/masterproduct/add-product", (MasterProduct request, Store store) =>
        {
            if (string.IsNullOrWhiteSpace(request.Name)) return Results.BadRequest("A product needs a name");
            lock (store.Gate)
            {
                var id = Store.NextId(store.Products, product => product.Id);
                store.Products.Add(new MasterProduct
                {
                    Id = id,
                    Name = request.Name.Trim(),
                    Description = request.Description ?? "",
                    SKU = request.SKU ?? "",
                    UOM = request.UOM ?? "",
                    PkgQnty = request.PkgQnty,
                    PkgCost = request.PkgCost,
                    IsActive = true,
                    // A new product starts with no stock and no prices.
                    MasterInventory = new MasterInventory
                    {
                        Id = Store.NextId(store.Products, product => product.MasterInventory.Id),
                        MasterProductId = id
                    }
                });
                return Results.Ok(id);
            }
        });

        app.MapPut("api/masterproduct/update-product/{id:int}", (int id, MasterProduct request, Store store) =>
        {
            if (string.IsNullOrWhiteSpace(request.Name)) return Results.BadRequest("A product needs a name");
            lock (store.Gate)
            {
                var product = store.Products.FirstOrDefault(product => product.Id == id);
                if (product == null) return Results.NotFound();
                product.Name = request.Name.Trim();
                product.Description = request.Description ?? "";
                product.SKU = request.SKU ?? "";
                product.UOM = request.UOM ?? "";
                product.PkgQnty = request.PkgQnty;
                product.PkgCost = request.PkgCost;
                return Results.Ok(id);
            }
        });

        app.MapPut("api/masterproduct/update-master-inventory/{id:int}", (int id, MasterInventory request, Store store) =>
            UpdateInventory(store, id, request));

        app.MapPut("api/masterproduct/update-inventory", (MasterInventory request, Store store) =>
            UpdateInventory(store, request.Id, request));

        app.MapGet("api/masterproduct/all-product-paginated", (HttpRequest request, Store store) =>
        {
            lock (store.Gate) return Results.Ok(Page(store.Products.OrderBy(product => product.Id), request));
        });

        app.MapGet("api/masterproduct/search-product", (HttpRequest request, Store store) =>
        {
            var text = request.Query["Search"].ToString().Trim();
            lock (store.Gate)
            {
                var matches = store.Products
                    .Where(product => product.Name.Contains(text, StringComparison.OrdinalIgnoreCase)
                        || (product.SKU ?? "").Contains(text, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(product => product.Id).ToList();
                return Results.Ok(new PaginatedTableResponse<MasterProduct> { ResponseData = matches, Count = matches.Count });
            }
        });

        app.MapPut("api/masterproduct/enable-product/{id:int}", (int id, Store store) => SetActive(store, id, true));

        app.MapPut("api/masterproduct/disable-product/{id:int}", (int id, Store store) => SetActive(store, id, false));
    }

    /// <summary>
    /// Overwrites the stock, the minimum and the three prices of the inventory with that id.
    /// </summary>
    private static IResult UpdateInventory(Store store, int id, MasterInventory request)
    {
        lock (store.Gate)
        {
            var inventory = store.Products.Select(product => product.MasterInventory).FirstOrDefault(inventory => inventory.Id == id);
            if (inventory == null) return Results.NotFound();
            inventory.Qty = request.Qty;
            inventory.MinimumQty = request.MinimumQty;
            inventory.SRP = request.SRP;
            inventory.DCP = request.DCP;
            inventory.WSP = request.WSP;
            return Results.Ok(id);
        }
    }

    /// <summary>
    /// The product's id when its state changed, 0 when it already was in that state.
    /// </summary>
    private static IResult SetActive(Store store, int id, bool active)
    {
        lock (store.Gate)
        {
            var product = store.Products.FirstOrDefault(product => product.Id == id);
            if (product == null) return Results.NotFound();
            if (product.IsActive == active) return Results.Ok(0);
            product.IsActive = active;
            return Results.Ok(id);
        }
    }

    /// <summary>
    /// One page by the request's Skip and Take (10 when missing); Count is the number of all rows.
    /// </summary>
    private static PaginatedTableResponse<MasterProduct> Page(IEnumerable<MasterProduct> products, HttpRequest request)
    {
        int.TryParse(request.Query["Skip"], out var skip);
        int.TryParse(request.Query["Take"], out var take);
        return Store.Page(products, skip, take);
    }
}
