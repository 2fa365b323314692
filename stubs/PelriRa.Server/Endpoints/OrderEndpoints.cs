// Part of the stand-in for the missing backend: the order cycle, api/masterpo, api/masterinvoice,
// api/masterpayment and api/masterdelivery. Approving a PO opens its invoice and its payment (not
// paid yet); the branch's app uploads the proof; approving the payment queues the delivery;
// shipping takes the ordered quantities out of stock.
using PelriRa.Shared.DTOs.PaymentCycleDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.PaymentCycle;

namespace PelriRa.Server.Endpoints;

public static class OrderEndpoints
{
    public static void MapOrderEndpoints(this WebApplication app)
    {
        CopySeededProofs(app);
        DateSeededSteps(app.Services.GetRequiredService<Store>());
        MapPurchaseOrders(app);
        MapInvoices(app);
        MapPayments(app);
        MapDeliveries(app);
    }

    /// <summary>
    /// The payment proofs of the seeded orders were uploaded by the branches' app; their placeholder
    /// images are put where uploads are served from.
    /// </summary>
    private static void CopySeededProofs(WebApplication app)
    {
        var source = Path.Combine(app.Environment.ContentRootPath, "SeedUploads");
        var target = Path.Combine(app.Environment.ContentRootPath, "uploads");
        if (!Directory.Exists(source)) return;
        Directory.CreateDirectory(target);
        foreach (var file in Directory.GetFiles(source))
        {
            var copy = Path.Combine(target, Path.GetFileName(file));
            if (!File.Exists(copy)) File.Copy(file, copy);
        }
    }

    /// <summary>
    /// Seeded orders past payment or shipment get those steps dated a day after the order, like
    /// the order's own date relative to the day the server starts.
    /// </summary>
    private static void DateSeededSteps(Store store)
    {
        foreach (var order in store.Orders)
        {
            if (order.PaymentLastUpdate == default && Store.PaymentApprovalOf(order) is ApprovalStatus.Approved or ApprovalStatus.Rejected) order.PaymentLastUpdate = order.Created.AddDays(1);
            if (order.DeliveryLastUpdate == default && Store.PaymentApprovalOf(order) == ApprovalStatus.Approved) order.DeliveryLastUpdate = order.Created.AddDays(order.DeliveryStatus == DeliveryStatus.Pending ? 1 : 2);
            if (order.ETA == null && order.DeliveryStatus is DeliveryStatus.InTransit or DeliveryStatus.Arrived) order.ETA = order.Created.AddDays(4).Date;
        }
    }

    private static T? Parse<T>(string value) where T : struct => Enum.TryParse<T>(value, true, out var parsed) ? parsed : null;

    private static void MapPurchaseOrders(WebApplication app)
    {
        static bool Pending(Order order) => order.OrderApprovalStatus == ApprovalStatus.Pending;

        app.MapGet("api/masterpo/all-po", (Store store) => store.Orders.Select(store.PurchaseOrder).ToList());

        app.MapGet("api/masterpo/all-pending-po", (Store store) => store.Orders.Where(Pending).Select(store.PurchaseOrder).ToList());

        app.MapGet("api/masterpo/all-po-items", (Store store) => store.Orders.SelectMany(store.PurchaseOrderItems).ToList());

        app.MapGet("api/masterpo/single-po-items/{id:int}", (int id, Store store) =>
            store.FindOrder(id) is { } order ? store.PurchaseOrderItems(order) : new List<POitem>());

        app.MapGet("api/masterpo/get-po-items", (int? orderId, Store store) =>
            store.FindOrder(orderId ?? 0) is { } order ? Results.Ok(store.OrderDto(order)) : Results.NotFound());

        app.MapGet("api/masterpo/{id:int}", (int id, Store store) =>
            store.FindOrder(id) is { } order ? Results.Ok(store.PurchaseOrder(order)) : Results.NotFound());

        app.MapPut("api/masterpo/approve-po", (int? id, Store store) =>
        {
            lock (store.Gate)
            {
                var order = store.FindOrder(id ?? 0);
                if (order == null || !Pending(order)) return 0;
                order.OrderApprovalStatus = ApprovalStatus.Approved;
                // The invoice opens, and the payment waits for the branch's proof.
                order.InvoiceApprovalStatus = ApprovalStatus.Pending;
                order.MasterPayment ??= new MasterPayment { Id = Store.NextId(store.Orders.Where(other => other.MasterPayment != null), other => other.MasterPayment.Id), MasterPOId = order.Id, PaymentApproval = ApprovalStatus.NotPaid, PaymentImage = "", Description = "" };
                return order.Id;
            }
        });

        app.MapPut("api/masterpo/reject-po/{id:int}", (int id, MasterPO payload, Store store) =>
        {
            lock (store.Gate)
            {
                var order = store.FindOrder(id);
                if (order == null || !Pending(order)) return 0;
                order.OrderApprovalStatus = ApprovalStatus.Rejected;
                order.OrderRejectReason = payload?.OrderRejectReason ?? "";
                return order.Id;
            }
        });

        app.MapGet("api/masterpo/all-po-paginated", (int? take, int? skip, string approvalStatus, Store store) =>
        {
            var status = Parse<ApprovalStatus>(approvalStatus);
            return Store.Page(store.Orders.Where(order => status == null || order.OrderApprovalStatus == status), skip, take, store.OrderDto);
        });

        app.MapGet("api/masterpo/all-pending-po-paginated", (int? take, int? skip, string approvalStatus, Store store) =>
        {
            var status = Parse<ApprovalStatus>(approvalStatus) ?? ApprovalStatus.Pending;
            return Store.Page(store.Orders.Where(order => order.OrderApprovalStatus == status), skip, take, store.OrderDto);
        });

        app.MapGet("api/masterpo/search-po", (string searchValue, Store store) =>
            Store.Page(store.Orders.Where(order => store.Matches(order, searchValue)), 0, int.MaxValue, store.OrderDto));

        app.MapGet("api/masterpo/search-pending-po", (string searchValue, Store store) =>
            Store.Page(store.Orders.Where(order => Pending(order) && store.Matches(order, searchValue)), 0, int.MaxValue, store.OrderDto));
    }

    private static void MapInvoices(WebApplication app)
    {
        static bool Invoiced(Order order) => order.OrderApprovalStatus == ApprovalStatus.Approved;
        static bool Pending(Order order) => Invoiced(order) && order.InvoiceApprovalStatus == ApprovalStatus.Pending;

        app.MapGet("api/masterinvoice/all-invoice", (Store store) => store.Orders.Where(Invoiced).Select(store.PurchaseOrder).ToList());

        app.MapGet("api/masterinvoice/all-pending-invoice", (Store store) => store.Orders.Where(Pending).Select(store.PurchaseOrder).ToList());

        app.MapPut("api/masterinvoice/approve-invoice/{id:int}", (int id, Store store) =>
        {
            lock (store.Gate)
            {
                var order = store.FindOrder(id);
                if (order == null || !Pending(order)) return 0;
                // The order now waits for the branch to pay and upload its proof.
                order.InvoiceApprovalStatus = ApprovalStatus.Approved;
                return order.Id;
            }
        });

        app.MapPut("api/masterinvoice/reject-invoice/{id:int}", (int id, MasterPO payload, Store store) =>
        {
            lock (store.Gate)
            {
                var order = store.FindOrder(id);
                if (order == null || !Pending(order)) return 0;
                order.InvoiceApprovalStatus = ApprovalStatus.Rejected;
                order.InvoiceRejectReason = payload?.OrderRejectReason ?? "";
                return order.Id;
            }
        });

        app.MapGet("api/masterinvoice/all-invoice-paginated", (int? take, int? skip, string approvalStatus, Store store) =>
        {
            var status = Parse<ApprovalStatus>(approvalStatus);
            return Store.Page(store.Orders.Where(order => Invoiced(order) && (status == null || order.InvoiceApprovalStatus == status)), skip, take, store.PurchaseOrder);
        });

        app.MapGet("api/masterinvoice/all-pending-invoice-paginated", (int? take, int? skip, string approvalStatus, Store store) =>
        {
            var status = Parse<ApprovalStatus>(approvalStatus) ?? ApprovalStatus.Pending;
            return Store.Page(store.Orders.Where(order => Invoiced(order) && order.InvoiceApprovalStatus == status), skip, take, store.PurchaseOrder);
        });

        app.MapGet("api/masterinvoice/search-invoice", (string search, string status, Store store) =>
        {
            var approval = Parse<ApprovalStatus>(status);
            return Store.Page(store.Orders.Where(order => Invoiced(order) && (approval == null || order.InvoiceApprovalStatus == approval) && store.Matches(order, search)), 0, int.MaxValue, store.PurchaseOrder);
        });

        app.MapGet("api/masterinvoice/search-pending-invoice", (string search, Store store) =>
            Store.Page(store.Orders.Where(order => Pending(order) && store.Matches(order, search)), 0, int.MaxValue, store.PurchaseOrder));
    }

    private static void MapPayments(WebApplication app)
    {
        static bool Billed(Order order) => order.MasterPayment != null;
        // A proof uploaded by the branch waits for approval, as Pending or InReview.
        static bool Pending(Order order) => Billed(order) && order.InvoiceApprovalStatus == ApprovalStatus.Approved
            && order.MasterPayment.PaymentApproval is ApprovalStatus.Pending or ApprovalStatus.InReview;

        app.MapGet("api/masterpayment/all-payment", (Store store) => store.Orders.Where(Billed).Select(order => order.MasterPayment).ToList());

        app.MapGet("api/masterpayment/all-pending-payment", (Store store) => store.Orders.Where(Pending).Select(order => order.MasterPayment).ToList());

        app.MapPut("api/masterpayment/approve-payment/{id:int}", (int id, Store store) =>
        {
            lock (store.Gate)
            {
                var order = store.FindOrder(id);
                if (order == null || !Pending(order)) return 0;
                order.MasterPayment.PaymentApproval = ApprovalStatus.Approved;
                order.PaymentLastUpdate = DateTime.Now;
                // The paid order joins the delivery queue.
                order.DeliveryStatus = DeliveryStatus.Pending;
                order.DeliveryLastUpdate = DateTime.Now;
                return order.Id;
            }
        });

        app.MapPut("api/masterpayment/reject-payment/{id:int}", (int id, MasterPayment payload, Store store) =>
        {
            lock (store.Gate)
            {
                var order = store.FindOrder(id);
                if (order == null || !Pending(order)) return 0;
                order.MasterPayment.PaymentApproval = ApprovalStatus.Rejected;
                order.MasterPayment.PaymentRejectReason = payload?.PaymentRejectReason ?? "";
                order.PaymentLastUpdate = DateTime.Now;
                return order.Id;
            }
        });

        app.MapGet("api/masterpayment/all-payment-paginated", (int? take, int? skip, string approvalStatus, Store store) =>
        {
            var status = Parse<ApprovalStatus>(approvalStatus);
            return Store.Page(store.Orders.Where(order => Billed(order) && (status == null || order.MasterPayment.PaymentApproval == status)), skip, take, store.PaymentDto);
        });

        app.MapGet("api/masterpayment/all-pending-payment-paginated", (int? take, int? skip, string approvalStatus, Store store) =>
        {
            var status = Parse<ApprovalStatus>(approvalStatus);
            return Store.Page(store.Orders.Where(order => status == null ? Pending(order) : Billed(order) && order.MasterPayment.PaymentApproval == status), skip, take, store.PaymentDto);
        });

        app.MapGet("api/masterpayment/search-payment", (string searchValue, Store store) =>
            Store.Page(store.Orders.Where(order => Billed(order) && store.Matches(order, searchValue)), 0, int.MaxValue, store.PaymentDto));

        app.MapGet("api/masterpayment/search-pending-payment", (string searchValue, Store store) =>
            Store.Page(store.Orders.Where(order => Pending(order) && store.Matches(order, searchValue)), 0, int.MaxValue, store.PaymentDto));
    }

    private static void MapDeliveries(WebApplication app)
    {
        static bool Paid(Order order) => Store.PaymentApprovalOf(order) == ApprovalStatus.Approved;

        app.MapGet("api/masterdelivery/all-delivery", (Store store) => store.Orders.Where(Paid).Select(order => order.MasterPayment).ToList());

        app.MapGet("api/masterdelivery/all-delivery-paginated", (int? take, int? skip, string deliveryStatus, Store store) =>
        {
            var status = Parse<DeliveryStatus>(deliveryStatus);
            return Store.Page(store.Orders.Where(order => Paid(order) && (status == null || order.DeliveryStatus == status)), skip, take, store.DeliveryDto);
        });

        app.MapGet("api/masterdelivery/search-delivery", (string searchValue, Store store) =>
            Store.Page(store.Orders.Where(order => Paid(order) && store.Matches(order, searchValue)), 0, int.MaxValue, store.DeliveryDto));

        app.MapGet("api/masterdelivery/{id:int}", (int id, Store store) =>
            store.FindOrder(id) is { } order ? Results.Ok(store.DeliveryDto(order)) : Results.NotFound());

        // Shipping a paid order takes its quantities out of stock; a product short of stock stops
        // it whole and its id is the answer. Setting it again while in transit changes only the
        // ETA, notes and photos.
        app.MapPut("api/masterdelivery/set-delivery/{id:int}", (int id, MasterDeliveryDTO payload, Store store) =>
        {
            lock (store.Gate)
            {
                var order = store.FindOrder(id);
                if (order == null || !Paid(order) || order.DeliveryStatus is DeliveryStatus.Arrived or DeliveryStatus.Delivered) return Results.BadRequest(0);
                if (order.DeliveryStatus != DeliveryStatus.InTransit)
                {
                    var needed = order.Items.GroupBy(line => line.MasterProductId).Select(group => (Product: store.FindProduct(group.Key), Id: group.Key, Qty: group.Sum(line => line.OrderQty)));
                    var shortOfStock = needed.FirstOrDefault(item => item.Product?.MasterInventory == null || item.Product.MasterInventory.Qty < item.Qty);
                    if (shortOfStock.Id != 0) return Results.BadRequest(shortOfStock.Id);
                    foreach (var item in needed) item.Product.MasterInventory.Qty -= item.Qty;
                    order.DeliveryStatus = DeliveryStatus.InTransit;
                }
                order.ETA = payload.ETA;
                order.DeliveryNotes = payload.DeliveryNotes ?? "";
                if (payload.ImageURLs is { Count: > 0 }) order.DeliveryImages = payload.ImageURLs;
                order.DeliveryLastUpdate = DateTime.Now;
                return Results.Ok(order.Id);
            }
        });
    }
}
