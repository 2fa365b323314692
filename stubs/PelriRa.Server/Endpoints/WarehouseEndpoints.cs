// Part of the stand-in for the missing backend: raw-fruit batches (RFM) in two stages and the
// warehouse's stock deliveries, each delivery adding its quantities to the products' stock.
using PelriRa.Shared.DTOs.WarehouseDTO;
using PelriRa.Shared.Models.Warehouse;
using PelriRa.Shared.Response;

namespace PelriRa.Server.Endpoints;

public static class WarehouseEndpoints
{
    public static void MapWarehouseEndpoints(this WebApplication app)
    {
        app.MapPost("api/warehouse/add-rfm", (RFMDTO payload, Store store) =>
        {
            if (payload.WeightRaw <= 0 || payload.ImageRaws == null || payload.ImageRaws.Count == 0) return Results.Ok(0);
            lock (store.Gate)
            {
                var rfm = new GetRFMDTO
                {
                    Id = Store.NextId(store.Rfms, item => item.Id),
                    Location = payload.Location,
                    BatchName = payload.BatchName,
                    PersonInCharge = payload.PersonInCharge,
                    Description = payload.Description ?? "",
                    WeightRaw = payload.WeightRaw,
                    DateCreated = DateTime.Now,
                    ImageRaws = Images(payload.ImageRaws)
                };
                store.Rfms.Add(rfm);
                return Results.Ok(rfm.Id);
            }
        });

        // The second stage: a batch takes its peeled photos once; the raw weight and photos stay
        // unless the payload brings new ones.
        app.MapPut("api/warehouse/update-rfm/{id:int}", (int id, RFMDTO payload, Store store) =>
        {
            lock (store.Gate)
            {
                var rfm = store.Rfms.FirstOrDefault(item => item.Id == id);
                if (rfm == null || rfm.ImagePeeleds.Count > 0) return Results.Ok(0);
                if (payload.WeightPeeled <= 0 || payload.ImagePeeleds == null || payload.ImagePeeleds.Count == 0) return Results.Ok(0);
                rfm.Location = payload.Location ?? rfm.Location;
                rfm.BatchName = payload.BatchName ?? rfm.BatchName;
                rfm.PersonInCharge = payload.PersonInCharge ?? rfm.PersonInCharge;
                rfm.Description = payload.Description ?? rfm.Description;
                if (payload.WeightRaw > 0) rfm.WeightRaw = payload.WeightRaw;
                if (payload.ImageRaws is { Count: > 0 }) rfm.ImageRaws = Images(payload.ImageRaws);
                rfm.WeightPeeled = payload.WeightPeeled;
                rfm.ImagePeeleds = Images(payload.ImagePeeleds);
                rfm.ImageRottens = Images(payload.ImageRottens);
                return Results.Ok(rfm.Id);
            }
        });

        app.MapGet("api/warehouse/{id:int}", (int id, Store store) =>
        {
            var rfm = store.Rfms.FirstOrDefault(item => item.Id == id);
            return rfm == null ? Results.NotFound() : Results.Ok(rfm);
        });

        app.MapGet("api/warehouse/all-rfms-paginated", (int? take, int? skip, string status, Store store) =>
            Results.Ok(Store.Page(FilterRfms(store.Rfms, status), skip, take)));

        app.MapGet("api/warehouse/search-rfm", (string search, string status, Store store) =>
        {
            var text = search ?? "";
            var matches = FilterRfms(store.Rfms, status)
                .Where(rfm => rfm.Id.ToString() == text.Trim()
                    || Contains(rfm.BatchName, text) || Contains(rfm.PersonInCharge, text)
                    || Contains(rfm.Location, text) || Contains(rfm.Description, text))
                .ToList();
            return Results.Ok(new PaginatedTableResponse<GetRFMDTO> { Count = matches.Count, ResponseData = matches });
        });

        app.MapGet("api/warehouse/all-delivery", (Store store) =>
            Results.Ok(store.WarehouseDeliveries.OrderByDescending(delivery => delivery.DateCreated).Select(Header).ToList()));

        app.MapGet("api/warehouse/all-delivery-items/{id:int}", (int id, Store store) =>
        {
            var delivery = store.WarehouseDeliveries.FirstOrDefault(item => item.Id == id);
            return Results.Ok(delivery == null ? new List<WarehouseDeliveryItem>() : Lines(delivery, store));
        });

        app.MapGet("api/warehouse/single-delivery/{id:int}", (int id, Store store) =>
        {
            var delivery = store.WarehouseDeliveries.FirstOrDefault(item => item.Id == id);
            var line = delivery == null ? null : Lines(delivery, store).FirstOrDefault();
            return line == null ? Results.NotFound() : Results.Ok(line);
        });

        app.MapPost("api/warehouse/add-delivery", (WarehouseDeliveryDTO payload, Store store) =>
        {
            lock (store.Gate)
            {
                var lines = payload.WarehouseDeliveryItem ?? new();
                if (lines.Count == 0 || lines.Any(line => line.Qty <= 0 || store.Products.All(product => product.Id != line.MasterProductId))) return Results.Ok(0);
                var delivery = new StockDelivery
                {
                    Id = Store.NextId(store.WarehouseDeliveries, item => item.Id),
                    PersonInCharge = payload.PersonInCharge,
                    Description = payload.Description ?? "",
                    ImageUrl = payload.ImageUrl ?? "",
                    ProofUrl = payload.ProofUrl ?? "",
                    DateCreated = DateTime.Now,
                    Items = lines.Select(line => new WarehouseDeliveryItemDTO { MasterProductId = line.MasterProductId, Qty = line.Qty }).ToList()
                };
                store.WarehouseDeliveries.Add(delivery);
                foreach (var line in delivery.Items)
                {
                    var product = store.Products.First(item => item.Id == line.MasterProductId);
                    product.MasterInventory ??= new();
                    product.MasterInventory.Qty += line.Qty;
                }
                return Results.Ok(delivery.Id);
            }
        });

        app.MapGet("api/warehouse/all-delivery-paginated", (int? take, int? skip, Store store) =>
        {
            return Results.Ok(Store.Page(store.WarehouseDeliveries.OrderByDescending(delivery => delivery.DateCreated).Select(Header), skip, take));
        });

        app.MapGet("api/warehouse/search-delivery", (string search, Store store) =>
        {
            var text = search ?? "";
            var matches = store.WarehouseDeliveries
                .Where(delivery => delivery.Id.ToString() == text.Trim() || Contains(delivery.PersonInCharge, text) || Contains(delivery.Description, text))
                .OrderByDescending(delivery => delivery.DateCreated).Select(Header).ToList();
            return Results.Ok(new PaginatedTableResponse<WarehouseDelivery> { Count = matches.Count, ResponseData = matches });
        });
    }

    private static List<RFMImageDTO> Images(List<string> urls) =>
        (urls ?? new()).Select(url => new RFMImageDTO { ImageURL = url }).ToList();

    /// <summary>
    /// Status "true" keeps the batches that have their peeled photos, "false" those still waiting,
    /// anything else all of them; newest first.
    /// </summary>
    private static IEnumerable<GetRFMDTO> FilterRfms(IEnumerable<GetRFMDTO> rfms, string status) =>
        rfms.Where(rfm => !bool.TryParse(status, out var peeled) || (rfm.ImagePeeleds.Count > 0) == peeled).OrderByDescending(rfm => rfm.DateCreated);

    private static bool Contains(string value, string text) =>
        !string.IsNullOrWhiteSpace(text) && value != null && value.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// The delivery as the lists show it, without its lines.
    /// </summary>
    private static WarehouseDelivery Header(StockDelivery delivery) => new()
    {
        Id = delivery.Id,
        PersonInCharge = delivery.PersonInCharge,
        DateCreated = delivery.DateCreated,
        Description = delivery.Description,
        ImageUrl = delivery.ImageUrl,
        ProofUrl = delivery.ProofUrl
    };

    private static List<WarehouseDeliveryItem> Lines(StockDelivery delivery, Store store)
    {
        var header = Header(delivery);
        return delivery.Items.Select(line => new WarehouseDeliveryItem
        {
            WarehouseDeliveryId = delivery.Id,
            WarehouseDelivery = header,
            MasterProduct = store.Products.FirstOrDefault(product => product.Id == line.MasterProductId),
            Qty = line.Qty
        }).ToList();
    }
}
