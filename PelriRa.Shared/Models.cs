/*
 * Entity shapes for products and stock, purchase orders and their payment, expenses, petty cash,
 * discounts, warehouse deliveries, attendance images, users and branches. They link through
 * navigation properties and id fields rather than methods. A MasterPO reaches its Branch, that
 * Branch reaches its Franchisee, and that Franchisee reaches its UserDetails and User. POitem and
 * WarehouseDeliveryItem each pair a parent record with a MasterProduct and a quantity. None of the
 * types holds logic.
 */
using PelriRa.Shared.Enums;
namespace PelriRa.Shared.Models
{
    public class MenuItem
    {
        public int Id { get; set; }
        public string ItemName { get; set; }
        public int Size { get; set; }
        public decimal Price { get; set; }
        public bool IsActive { get; set; }
    }
}
namespace PelriRa.Shared.Models.MasterProduct
{
    public class MasterProduct
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SKU { get; set; }
        public string UOM { get; set; }
        public decimal PkgQnty { get; set; }
        public decimal PkgCost { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Links a product to one stock record, whose MasterProductId points back at this Id.
        /// </summary>
        public MasterInventory MasterInventory { get; set; }
    }
    public class MasterInventory
    {
        public int Id { get; set; }
        public int MasterProductId { get; set; }
        /// <summary>
        /// Qty and MinimumQty are whole numbers, while PkgQnty on MasterProduct is decimal, so
        /// package sizes can be fractional but stock counts cannot.
        /// </summary>
        public int Qty { get; set; }
        public int MinimumQty { get; set; }
        public decimal SRP { get; set; }
        public decimal DCP { get; set; }
        public decimal WSP { get; set; }
    }
}
namespace PelriRa.Shared.Models.PaymentCycle
{
    using PelriRa.Shared.Models.Franchise;
    public class MasterPO
    {
        public int Id { get; set; }
        public DateTime Created { get; set; }
        public string Description { get; set; }
        public Branch Branch { get; set; }
        public DeliveryMethod DeliveryMethod { get; set; }
        /// <summary>
        /// Order approval and invoice approval are two separate ApprovalStatus values, each
        /// defaulting to Pending.
        /// </summary>
        public ApprovalStatus OrderApprovalStatus { get; set; }
        public ApprovalStatus InvoiceApprovalStatus { get; set; }
        public string OrderRejectReason { get; set; }
        /// <summary>
        /// The payment hangs off the order here, and MasterPayment.MasterPOId points back at it.
        /// </summary>
        public MasterPayment MasterPayment { get; set; }
    }
    public class MasterPayment
    {
        public int Id { get; set; }
        public int MasterPOId { get; set; }
        public ApprovalStatus PaymentApproval { get; set; }
        public string PaymentImage { get; set; }
        public decimal ShippingFee { get; set; }
        public string Description { get; set; }
        public string PaymentRejectReason { get; set; }
    }
    /// <summary>
    /// One line of an order. MasterPOId and the MasterPO reference name the same order, and
    /// OrderQty is a whole-number count of the MasterProduct.
    /// </summary>
    public class POitem
    {
        public int MasterPOId { get; set; }
        public MasterPO MasterPO { get; set; }
        public PelriRa.Shared.Models.MasterProduct.MasterProduct MasterProduct { get; set; }
        public int OrderQty { get; set; }
    }
}
namespace PelriRa.Shared.Models.MasterExpense
{
    public class MasterExpense
    {
        public string ReceiptImage { get; set; }
        public DateTime? ExpenseDate { get; set; }
        public string Description { get; set; }
        public string PaidCompany { get; set; }
        public decimal Amount { get; set; }
        public string ReceiptNo { get; set; }
        /// <summary>
        /// The category comes from the ExpenseCategories enum, not from the ExpenseCategory class
        /// below with its own Id and Name.
        /// </summary>
        public ExpenseCategories ExpenseCategories { get; set; }
        public TaxType TaxType { get; set; }
    }
    public class ExpenseCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
namespace PelriRa.Shared.Models.PettyCash
{
    public class PettyCash
    {
        public int Id { get; set; }
        public decimal Amount { get; set; }
        public string CreatedBy { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
namespace PelriRa.Shared.Models.Sales
{
    public class SODiscount
    {
        public int Id { get; set; }
        /// <summary>
        /// Required makes data-annotation validation reject a Code that is null, empty or only
        /// white space.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        public string Code { get; set; }
        public string Description { get; set; }
        public string DiscType { get; set; }
        public decimal Amount { get; set; }
        public decimal Percentage { get; set; }
        /// <summary>
        /// From and To are nullable, so a discount can be stored with an open start or end.
        /// </summary>
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }
        public bool IsActive { get; set; }
    }
}
namespace PelriRa.Shared.Models.Warehouse
{
    public class WarehouseDelivery
    {
        public int Id { get; set; }
        public string PersonInCharge { get; set; }
        public DateTime DateCreated { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string ProofUrl { get; set; }
    }
    public class WarehouseDeliveryItem
    {
        /// <summary>
        /// Same shape as POitem: the parent id and reference name one WarehouseDelivery, paired
        /// with a product and a whole-number Qty.
        /// </summary>
        public int WarehouseDeliveryId { get; set; }
        public WarehouseDelivery WarehouseDelivery { get; set; }
        public PelriRa.Shared.Models.MasterProduct.MasterProduct MasterProduct { get; set; }
        public int Qty { get; set; }
    }
}
namespace PelriRa.Shared.Models.Attendance
{
    public class WarehouseAttendance
    {
        public string TimeInImage { get; set; }
        public string TimeOutImage { get; set; }
    }
}
namespace PelriRa.Shared.Models.Auth
{
    public class UserDetails
    {
        public Guid UserId { get; set; }
        /// <summary>
        /// Nullable, so a user need not belong to a franchisee.
        /// </summary>
        public int? FranchiseeId { get; set; }
        public string Avatar { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserAddress { get; set; }
        public string UserCity { get; set; }
        public string UserRegion { get; set; }
        public string UserPhone { get; set; }
        public string AttendancePin { get; set; }
        public User User { get; set; }
    }
    public class User
    {
        public string Email { get; set; }
        /// <summary>
        /// Role is a plain string, not a UserRoles value, so it holds whatever text was stored.
        /// </summary>
        public string Role { get; set; }
        public bool IsActive { get; set; }
    }
}
namespace PelriRa.Shared.Models.Franchise
{
    public class Branch
    {
        public int Id { get; set; }
        public string BranchName { get; set; }
        public string BranchAddress { get; set; }
        public string BranchLocation { get; set; }
        public DateTime? StartOfContract { get; set; }
        public DateTime? EndOfContract { get; set; }
        public Franchisee Franchisee { get; set; }
    }
    public class Franchisee
    {
        public PelriRa.Shared.Models.Auth.UserDetails UserDetails { get; set; }
    }
}

