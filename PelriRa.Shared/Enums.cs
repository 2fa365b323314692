/*
 * Fixed value sets used across the DTOs, models and pages. Members number from 0 in order, so a
 * non-nullable field of any of these types defaults to its first member, for example
 * ApprovalStatus to Pending. Reordering members changes those defaults.
 */
namespace PelriRa.Shared.Enums
{
    public enum UserRoles { POWERUSER, CUSTOMER, WAREHOUSE_ADMIN, WAREHOUSE_EMPLOYEE, User, FRANCHISEE, WHADMIN, WHEMPLOYEE }
    /// <summary>
    /// Names passed through nameof into Authorize role lists, such as "POWERUSER, WAREHOUSE_ADMIN"
    /// on the expense page, so renaming a member changes the role string.
    /// </summary>
    public enum AuthRoles { POWERUSER, WAREHOUSE_ADMIN }
    public enum ApprovalStatus { Pending, Approved, Rejected, NotPaid, InReview }
    public enum DeliveryStatus { Pending, Preparing, InTransit, Arrived, Delivered }
    public enum DateStatus { Today, Weekly, Monthly, Yearly }
    public enum CardStatus { Increase, Decrease, NoChange }
    public enum CustomChartType { Bar, Line }
    public enum AttendanceState { TimeIn, TimeOut, LunchIn, LunchOut }
    public enum AnnouncementRole { All, POWERUSER, WAREHOUSE_ADMIN, WAREHOUSE_EMPLOYEE, FRANCHISEE, CUSTOMER }
    public enum ExpenseCategories { Supplies, Utilities, Rent, Transportation, Repairs, Salaries, Other }
    public enum TaxType { Vat, NonVat, ZeroRated, VatExempt }
    public enum DeliveryMethod { Pickup, Delivery }
    public enum OrderReceiveStatus { Pending, Received, Rejected }
    public enum MenuVariant { Regular, Premium, Float }
    public enum FruitType { Mango, Avocado, Buko, Durian, Guyabano }
}

