// Part of the stand-in for the missing backend: the menu items with their size, variant, fruit
// type, price, image and ingredients (products and counts), paged, searched, enabled and disabled.
using PelriRa.Shared.DTOs;
using PelriRa.Shared.DTOs.MenuItemDTO;
using PelriRa.Shared.Models;
using PelriRa.Shared.Response;

namespace PelriRa.Server.Endpoints;

public static class MenuItemEndpoints
{
    public static void MapMenuItemEndpoints(this WebApplication app)
    {
        app.MapPost("api/menuitem/add-menu", (MenuItemsDTO request, Store store) =>
        {
            if (string.IsNullOrWhiteSpace(request.ItemName)) return Results.BadRequest("A menu item needs a name");
            lock (store.Gate)
            {
                var item = new StoredMenuItem { Id = Store.NextId(store.MenuItems, item => item.Id), IsActive = true };
                Fill(item, request);
                store.MenuItems.Add(item);
                return Results.Ok(item.Id);
            }
        });

        app.MapGet("api/menuitem/all-menus", (Store store) =>
        {
            lock (store.Gate) return Results.Ok(store.MenuItems.OrderBy(item => item.Id).Select(AsListed).ToList());
        });

        app.MapGet("api/menuitem/{id:int}", (int id, Store store) =>
        {
            lock (store.Gate)
            {
                var item = store.MenuItems.FirstOrDefault(item => item.Id == id);
                if (item == null) return Results.NotFound();
                return Results.Ok(new MenuItemsDTO
                {
                    ItemName = item.ItemName,
                    Size = item.Size,
                    Variant = item.Variant,
                    FruitType = item.FruitType,
                    Price = item.Price,
                    Description = item.Description,
                    ImageUrl = item.ImageUrl,
                    IngredientsDTO = item.Ingredients.Select(ingredient => new IngredientsDTO { MasterProductId = ingredient.MasterProductId, Count = ingredient.Count }).ToList()
                });
            }
        });

        app.MapPut("api/menuitem/update-menu/{id:int}", (int id, MenuItemsDTO request, Store store) => Update(store, id, request));

        app.MapPut("api/menuitem/update-menu-item/{id:int}", (int id, MenuItemsDTO request, Store store) => Update(store, id, request));

        app.MapGet("api/menuitem/all-menu-paginated", (HttpRequest request, Store store) =>
        {
            lock (store.Gate)
            {
                int.TryParse(request.Query["Skip"], out var skip);
                int.TryParse(request.Query["Take"], out var take);
                return Results.Ok(Store.Page(store.MenuItems.OrderBy(item => item.Id).Select(AsListed), skip, take));
            }
        });

        app.MapGet("api/menuitem/search-menu", (HttpRequest request, Store store) =>
        {
            var text = request.Query["Search"].ToString().Trim();
            lock (store.Gate)
            {
                var matches = store.MenuItems
                    .Where(item => item.ItemName.Contains(text, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(item => item.Id).Select(AsListed).ToList();
                return Results.Ok(new PaginatedTableResponse<MenuItem> { ResponseData = matches, Count = matches.Count });
            }
        });

        app.MapPut("api/menuitem/enable-item/{id:int}", (int id, Store store) => SetActive(store, id, true));

        app.MapPut("api/menuitem/disable-item/{id:int}", (int id, Store store) => SetActive(store, id, false));
    }

    /// <summary>
    /// Replaces the item's fields and its whole ingredient list with the form's.
    /// </summary>
    private static IResult Update(Store store, int id, MenuItemsDTO request)
    {
        if (string.IsNullOrWhiteSpace(request.ItemName)) return Results.BadRequest("A menu item needs a name");
        lock (store.Gate)
        {
            var item = store.MenuItems.FirstOrDefault(item => item.Id == id);
            if (item == null) return Results.NotFound();
            Fill(item, request);
            return Results.Ok(id);
        }
    }

    private static void Fill(StoredMenuItem item, MenuItemsDTO request)
    {
        item.ItemName = request.ItemName.Trim();
        item.Size = request.Size;
        item.Variant = request.Variant;
        item.FruitType = request.FruitType;
        item.Price = request.Price;
        item.Description = request.Description ?? "";
        // An update sent without a new image keeps the stored one.
        if (!string.IsNullOrEmpty(request.ImageUrl)) item.ImageUrl = request.ImageUrl;
        item.Ingredients = (request.IngredientsDTO ?? new())
            .Select(ingredient => new IngredientsDTO { MasterProductId = ingredient.MasterProductId, Count = ingredient.Count })
            .ToList();
    }

    /// <summary>
    /// The columns the lists show, without the form's other fields.
    /// </summary>
    private static MenuItem AsListed(StoredMenuItem item) =>
        new() { Id = item.Id, ItemName = item.ItemName, Size = item.Size, Price = item.Price, IsActive = item.IsActive };

    /// <summary>
    /// The item's id when its state changed, 0 when it already was in that state.
    /// </summary>
    private static IResult SetActive(Store store, int id, bool active)
    {
        lock (store.Gate)
        {
            var item = store.MenuItems.FirstOrDefault(item => item.Id == id);
            if (item == null) return Results.NotFound();
            if (item.IsActive == active) return Results.Ok(0);
            item.IsActive = active;
            return Results.Ok(id);
        }
    }
}
