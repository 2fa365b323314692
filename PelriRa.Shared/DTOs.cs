/*
 * Plain data shapes passed between parts of the program, grouped by feature namespace, with no
 * behaviour of their own. Shown here, GetMasterExpenseDTO rows fill the expense table, and
 * GetDeliveryDTO rows fill the delivery approval list. RegisterDTO, MenuItemsDTO, GetOrderDTO and
 * the warehouse types nest other types declared alongside them. Every list property is created
 * empty with its object, so a new object carries no null list. Strings and nullable dates start as
 * null, and non-nullable enum properties start at their first member.
 */
using PelriRa.Shared.Enums;
namespace PelriRa.Shared.DTOs.FranchiseeDTO
{
    /// <summary>
    /// The branch fields for a new branch; RegisterDTO.BranchRequest carries this same shape during
    /// sign-up. Only the contract start is here, as a nullable date that stays null when not given.
    /// </summary>
    public class AddMoreBranchDTO
    {
        public string BranchName { get; set; }
        public string BranchAddress { get; set; }
        public string BranchLocation { get; set; }
        public DateTime? StartOfContract { get; set; }
    }
    /// <summary>
    /// A branch as read back: unlike AddMoreBranchDTO it has no BranchLocation, and it adds
    /// LastOrder and EndOfContract. Each date is nullable, so a branch with no order or no set end
    /// reads as null.
    /// </summary>
    public class BranchDTO
    {
        public string BranchName { get; set; }
        public string BranchAddress { get; set; }
        public DateTime? LastOrder { get; set; }
        public DateTime? StartOfContract { get; set; }
        public DateTime? EndOfContract { get; set; }
    }
}
namespace PelriRa.Shared.DTOs.AttendanceDTO
{
    /// <summary>
    /// One attendance row for display. AttendanceDate is always set, but the four clock times are
    /// nullable, so a day with only a time-in has TimeOut, LunchIn and LunchOut null.
    /// </summary>
    public class GetAttendanceDTO
    {
        public int Id { get; set; }
        public string FullName { get; set; }
        public DateTime AttendanceDate { get; set; }
        public string TimeInImageURL { get; set; }
        public string TimeOutImageURL { get; set; }
        public DateTime? TimeIn { get; set; }
        public DateTime? TimeOut { get; set; }
        public DateTime? LunchIn { get; set; }
        public DateTime? LunchOut { get; set; }
    }
    public class EditAttendanceDTO
    {
        public int AttendanceId { get; set; }
        /// <summary>
        /// These are TimeSpan? values with no date part, unlike the DateTime? times in
        /// GetAttendanceDTO; AttendanceId is this object's only link to a day.
        /// </summary>
        public TimeSpan? TimeIn { get; set; }
        public TimeSpan? TimeOut { get; set; }
        public TimeSpan? LunchIn { get; set; }
        public TimeSpan? LunchOut { get; set; }
    }
    public class WarehouseAttendanceDTO
    {
        public string Email { get; set; }
        public string Pin { get; set; }
        public string ImageUrl { get; set; }
        /// <summary>
        /// Not nullable, so an object built without setting it holds TimeIn, the first member of
        /// AttendanceState (value 0).
        /// </summary>
        public AttendanceState AttendanceState { get; set; }
    }
    public class CredValidationDTO
    {
        public bool IsValid { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// Nullable, unlike WarehouseAttendanceDTO.AttendanceState, so a result can carry no state
        /// at all.
        /// </summary>
        public AttendanceState? CurrentState { get; set; }
    }
}
namespace PelriRa.Shared.DTOs.AuthDTO
{
    public class LoginDTO
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }
    public class RegisterDTO
    {
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserAddress { get; set; }
        public string UserCity { get; set; }
        public string UserRegion { get; set; }
        public string UserPhone { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        /// <summary>
        /// A nested AddMoreBranchDTO that is not created with the object, so it stays null unless
        /// the sender fills it.
        /// </summary>
        public FranchiseeDTO.AddMoreBranchDTO BranchRequest { get; set; }
    }
    public class ChangePassDTO
    {
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
        public string ConfirmPassword { get; set; }
    }
    /// <summary>
    /// Carries the same Email and Code pair as VerifyCodeDTO, plus the new password pair, so one
    /// object carries both the code and the reset.
    /// </summary>
    public class ForgotPasswordDTO
    {
        public string Email { get; set; }
        public string Code { get; set; }
        public string NewPassword { get; set; }
        public string ConfirmPassword { get; set; }
    }
    public class VerifyCodeDTO
    {
        public string Email { get; set; }
        public string Code { get; set; }
    }
    public class EmailVerificationDTO { }
    /// <summary>
    /// Profile fields only: unlike RegisterDTO it has no Email or password, and it adds Avatar.
    /// </summary>
    public class EditProfileDTO
    {
        public string Avatar { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserAddress { get; set; }
        public string UserCity { get; set; }
        public string UserRegion { get; set; }
        public string UserPhone { get; set; }
    }
}
namespace PelriRa.Shared.DTOs.BranchSessionDTO
{
    public class GetBranchSessionDTO
    {
        /// <summary>
        /// Starts as an empty list, so a session with no items reads as zero rows rather than null.
        /// </summary>
        public List<SessionOrderItemDTO> OrderItems { get; set; } = new();
        public int PurchaseCountTotal { get; set; }
        public decimal SubTotal { get; set; }
        public decimal CashTotal { get; set; }
        public decimal ECashTotal { get; set; }
        public decimal DiscountTotal { get; set; }
        public decimal NetTotal { get; set; }
    }
    public class SessionOrderItemDTO
    {
        public string MenuItemImage { get; set; }
        public string MenuItemName { get; set; }
        public int MenuItemSize { get; set; }
        public string Variant { get; set; }
        public int PurchaseCount { get; set; }
        public decimal ItemSubtotal { get; set; }
    }
}
namespace PelriRa.Shared.DTOs.AnnouncementDTO
{
    public class CreateAnnouncementDTO
    {
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Not nullable, so an unset role means AnnouncementRole.All, the first member.
        /// </summary>
        public AnnouncementRole Role { get; set; }
    }
    public class GetAnnouncementDTO
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime? Created { get; set; }
    }
}
namespace PelriRa.Shared.DTOs.MasterExpenseDTO
{
    public class GetMasterExpenseDTO
    {
        public int Id { get; set; }
        public DateTime? ExpenseDate { get; set; }
        public ExpenseCategories ExpenseCategories { get; set; }
        public string PaidCompany { get; set; }
        public decimal Amount { get; set; }
        public ApprovalStatus ApprovalStatus { get; set; }
    }
}
namespace PelriRa.Shared.DTOs.MenuItemDTO
{
    /// <summary>
    /// Each entry pairs a MasterProduct id with a count, inside the list on MenuItemsDTO.
    /// </summary>
    public class IngredientsDTO
    {
        public int MasterProductId { get; set; }
        public int Count { get; set; }
    }
}
namespace PelriRa.Shared.DTOs
{
    public class MenuItemsDTO
    {
        public string ItemName { get; set; }
        public int Size { get; set; }
        public MenuVariant Variant { get; set; }
        public FruitType FruitType { get; set; }
        public decimal Price { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        /// <summary>
        /// The type is named in full because it sits in the MenuItemDTO namespace, apart from this
        /// class. The list starts empty.
        /// </summary>
        public List<PelriRa.Shared.DTOs.MenuItemDTO.IngredientsDTO> IngredientsDTO { get; set; } = new();
    }
}
namespace PelriRa.Shared.DTOs.NotificationDTO
{
    public class GetNotificationDTO
    {
        public string PONotif { get; set; }
        public string InvoiceNotif { get; set; }
        public string PaymentNotif { get; set; }
        public string DeliveryNotif { get; set; }
    }
}
namespace PelriRa.Shared.DTOs.NotificationSubscriptionDTO
{
    public class NotificationSubscriptionDTO
    {
        public string Url { get; set; }
        public string P256dh { get; set; }
        public string Auth { get; set; }
    }
}
namespace PelriRa.Shared.DTOs.PaymentCycleDTO
{
    /// <summary>
    /// One purchase order read in full: who ordered it and for which branch, the order, payment and
    /// delivery states with their reasons and timestamps, and its items.
    /// </summary>
    public class GetOrderDTO
    {
        public int OrderId { get; set; }
        public int BranchId { get; set; }
        public string BranchName { get; set; }
        public string BranchLocation { get; set; }
        public DateTime CreatedAt { get; set; }
        public string Deliveryaddress { get; set; }
        public string OrderDescription { get; set; }
        public string FullName { get; set; }
        public string Contact { get; set; }
        public string Email { get; set; }
        public DeliveryMethod DeliveryMethod { get; set; }
        /// <summary>
        /// Only the order approval is nullable. PaymentApproval, DeliveryStatus and
        /// OrderReceiveStatus default to Pending, their first members, when unset.
        /// </summary>
        public ApprovalStatus? OrderApprovalStatus { get; set; }
        public ApprovalStatus PaymentApproval { get; set; }
        public DeliveryStatus DeliveryStatus { get; set; }
        public OrderReceiveStatus OrderReceiveStatus { get; set; }
        public string OrderRejectReason { get; set; }
        public string PaymentRejectReason { get; set; }
        public string Comments { get; set; }
        public DateTime? ETA { get; set; }
        public string DeliveryNotes { get; set; }
        public DateTime DeliveryLastUpdate { get; set; }
        public DateTime PaymentLastUpdate { get; set; }
        public List<OrderItemDTO> OrderItems { get; set; } = new();
    }
    public class OrderItemDTO
    {
        public int MasterProductId { get; set; }
        public string ProductName { get; set; }
        public int OrderQty { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Price and Subtotal are both carried as given; this type does not compute one from the
        /// other.
        /// </summary>
        public decimal Subtotal { get; set; }
    }
    public class GetDeliveryDTO
    {
        public int OrderId { get; set; }
        public string BranchName { get; set; }
        public DateTime CreatedAt { get; set; }
        public DeliveryMethod DeliveryMethod { get; set; }
        public DeliveryStatus DeliveryStatus { get; set; }
        public DateTime? ETA { get; set; }
        public string DeliveryNotes { get; set; }
        /// <summary>
        /// The delivery approval page binds these rows from the service. Carousels holds one
        /// CarouselDTO per image URL and starts empty.
        /// </summary>
        public List<CarouselDTO> Carousels { get; set; } = new();
    }
    public class CarouselDTO
    {
        public string ImageURL { get; set; }
    }
    public class GetPaymentDTO
    {
        public int OrderId { get; set; }
        public string BranchName { get; set; }
        public DateTime CreatedAt { get; set; }
        public DeliveryMethod DeliveryMethod { get; set; }
        public decimal ShippingFee { get; set; }
        public decimal PaymentAmount { get; set; }
        public ApprovalStatus PaymentApproval { get; set; }
        public bool ImageUploadStatus { get; set; }
        public string PaymentImage { get; set; }
    }
    public class MasterDeliveryDTO
    {
        public DateTime? ETA { get; set; }
        public string DeliveryNotes { get; set; }
        /// <summary>
        /// A plain list of URL strings, where GetDeliveryDTO wraps each URL in a CarouselDTO.
        /// </summary>
        public List<string> ImageURLs { get; set; } = new();
    }
    public class SetPODeliveryDTO
    {
        public bool IsSuccess { get; set; }
        public int ProductId { get; set; }
    }
}
namespace PelriRa.Shared.DTOs.WarehouseDTO
{
    public class GetRFMDTO
    {
        public int Id { get; set; }
        public string BatchName { get; set; }
        public string PersonInCharge { get; set; }
        public string Description { get; set; }
        public decimal WeightRaw { get; set; }
        public decimal WeightPeeled { get; set; }
        public string Location { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// Raw, peeled and rotten images are kept as three separate lists of RFMImageDTO, each
        /// starting empty; RFMDTO holds the same three as bare URL strings.
        /// </summary>
        public List<RFMImageDTO> ImageRaws { get; set; } = new();
        public List<RFMImageDTO> ImagePeeleds { get; set; } = new();
        public List<RFMImageDTO> ImageRottens { get; set; } = new();
    }
    public class RFMImageDTO
    {
        public string ImageURL { get; set; }
    }
    public class RFMDTO
    {
        public string Location { get; set; }
        public string BatchName { get; set; }
        public string PersonInCharge { get; set; }
        public string Description { get; set; }
        public decimal WeightRaw { get; set; }
        /// <summary>
        /// The weights are decimal, so fractional values are kept exactly as sent.
        /// </summary>
        public decimal WeightPeeled { get; set; }
        public List<string> ImageRaws { get; set; } = new();
        public List<string> ImagePeeleds { get; set; } = new();
        public List<string> ImageRottens { get; set; } = new();
    }
    public class WarehouseDeliveryDTO
    {
        public string PersonInCharge { get; set; }
        public string Description { get; set; }
        public string ProofUrl { get; set; }
        public string ImageUrl { get; set; }
        /// <summary>
        /// Each item carries one MasterProductId and a Qty; the list starts empty and sits
        /// alongside the delivery's two image URLs.
        /// </summary>
        public List<WarehouseDeliveryItemDTO> WarehouseDeliveryItem { get; set; } = new();
    }
    public class WarehouseDeliveryItemDTO
    {
        public int MasterProductId { get; set; }
        public int Qty { get; set; }
    }
}

