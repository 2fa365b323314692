// Part of the stand-in for the missing backend: how the order cycle's records look to the client
// (purchase order, invoice, payment, delivery), built from the shared Orders, Branches and Products.
using PelriRa.Shared.DTOs.PaymentCycleDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Franchise;
using PelriRa.Shared.Models.MasterProduct;
using PelriRa.Shared.Models.PaymentCycle;
using PelriRa.Shared.Response;

namespace PelriRa.Server;

public partial class Store
{
    public Order FindOrder(int id) => Orders.FirstOrDefault(order => order.Id == id);

    public Branch BranchOf(Order order) => Branches.FirstOrDefault(branch => branch.Id == order.BranchId) ?? order.Branch;

    public MasterProduct FindProduct(int id) => Products.FirstOrDefault(product => product.Id == id);

    /// <summary>
    /// A line's price is the one the branch ordered at; a line without one costs the product's DCP.
    /// </summary>
    public decimal PriceOf(OrderLine line) => line.Price > 0 ? line.Price : FindProduct(line.MasterProductId)?.MasterInventory?.DCP ?? 0;

    public decimal TotalOf(Order order) => order.Items.Sum(line => line.OrderQty * PriceOf(line));

    public static ApprovalStatus PaymentApprovalOf(Order order) => order.MasterPayment?.PaymentApproval ?? ApprovalStatus.NotPaid;

    /// <summary>
    /// The purchase order as the MasterPO the client reads, with its branch and payment.
    /// </summary>
    public MasterPO PurchaseOrder(Order order) => new()
    {
        Id = order.Id,
        Created = order.Created,
        Description = order.Description ?? "",
        Branch = BranchOf(order),
        DeliveryMethod = order.DeliveryMethod,
        OrderApprovalStatus = order.OrderApprovalStatus,
        InvoiceApprovalStatus = order.InvoiceApprovalStatus,
        OrderRejectReason = order.OrderRejectReason ?? "",
        MasterPayment = order.MasterPayment,
    };

    public List<POitem> PurchaseOrderItems(Order order)
    {
        var purchaseOrder = PurchaseOrder(order);
        return order.Items.Select(line => new POitem
        {
            MasterPOId = order.Id,
            MasterPO = purchaseOrder,
            MasterProduct = FindProduct(line.MasterProductId),
            OrderQty = line.OrderQty,
        }).ToList();
    }

    public GetOrderDTO OrderDto(Order order)
    {
        var branch = BranchOf(order);
        var buyer = branch?.Franchisee?.UserDetails;
        return new GetOrderDTO
        {
            OrderId = order.Id,
            BranchId = order.BranchId,
            BranchName = branch?.BranchName ?? "",
            BranchLocation = branch?.BranchLocation ?? "",
            CreatedAt = order.Created,
            Deliveryaddress = string.IsNullOrEmpty(order.DeliveryAddress) ? branch?.BranchAddress ?? "" : order.DeliveryAddress,
            OrderDescription = order.Description ?? "",
            FullName = buyer == null ? "" : $"{buyer.UserFirstName} {buyer.UserLastName}".Trim(),
            Contact = buyer?.UserPhone ?? "",
            Email = buyer?.User?.Email ?? "",
            DeliveryMethod = order.DeliveryMethod,
            OrderApprovalStatus = order.OrderApprovalStatus,
            PaymentApproval = PaymentApprovalOf(order),
            DeliveryStatus = order.DeliveryStatus,
            OrderReceiveStatus = order.OrderReceiveStatus,
            OrderRejectReason = order.OrderRejectReason ?? "",
            PaymentRejectReason = order.MasterPayment?.PaymentRejectReason ?? "",
            Comments = order.Comments ?? "",
            ETA = order.ETA,
            DeliveryNotes = order.DeliveryNotes ?? "",
            DeliveryLastUpdate = order.DeliveryLastUpdate,
            PaymentLastUpdate = order.PaymentLastUpdate,
            OrderItems = order.Items.Select(line => new OrderItemDTO
            {
                MasterProductId = line.MasterProductId,
                ProductName = FindProduct(line.MasterProductId)?.Name ?? "",
                OrderQty = line.OrderQty,
                Price = PriceOf(line),
                Subtotal = line.OrderQty * PriceOf(line),
            }).ToList(),
        };
    }

    public GetPaymentDTO PaymentDto(Order order) => new()
    {
        OrderId = order.Id,
        BranchName = BranchOf(order)?.BranchName ?? "",
        CreatedAt = order.Created,
        DeliveryMethod = order.DeliveryMethod,
        ShippingFee = order.MasterPayment?.ShippingFee ?? 0,
        PaymentAmount = TotalOf(order) + (order.MasterPayment?.ShippingFee ?? 0),
        PaymentApproval = PaymentApprovalOf(order),
        ImageUploadStatus = !string.IsNullOrEmpty(order.MasterPayment?.PaymentImage),
        PaymentImage = order.MasterPayment?.PaymentImage ?? "",
    };

    public GetDeliveryDTO DeliveryDto(Order order) => new()
    {
        OrderId = order.Id,
        BranchName = BranchOf(order)?.BranchName ?? "",
        CreatedAt = order.Created,
        DeliveryMethod = order.DeliveryMethod,
        DeliveryStatus = order.DeliveryStatus,
        ETA = order.ETA,
        DeliveryNotes = order.DeliveryNotes ?? "",
        Carousels = order.DeliveryImages.Select(url => new CarouselDTO { ImageURL = url }).ToList(),
    };

    /// <summary>
    /// Whether the search text names the order: its number, its branch or its delivery method.
    /// </summary>
    public bool Matches(Order order, string search) =>
        string.IsNullOrWhiteSpace(search)
        || order.Id.ToString() == search.Trim()
        || (BranchOf(order)?.BranchName ?? "").Contains(search.Trim(), StringComparison.OrdinalIgnoreCase)
        || order.DeliveryMethod.ToString().Contains(search.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// One page of the matches, newest order first; a Take of 0 or less means the first load's 10.
    /// </summary>
    public static PaginatedTableResponse<T> Page<T>(IEnumerable<Order> orders, int? skip, int? take, Func<Order, T> view)
    {
        return Page(orders.OrderByDescending(order => order.Created).ThenByDescending(order => order.Id).Select(view), skip, take);
    }
}
