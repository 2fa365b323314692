/*
 * Paging input, and the shapes returned for tables, status counts, dashboard cards and charts.
 */
using PelriRa.Shared.Enums;
namespace PelriRa.Shared.Response
{
    public class GetPaginatedDTO
    {
        /// <summary>
        /// Take defaults to 10, matching the pages' RowsPerPage. The expense page sets Skip to page
        /// × page size, so page 2 at 10 rows asks for Skip 20.
        /// </summary>
        public int Take { get; set; } = 10;
        public int Skip { get; set; }
        public bool? Status { get; set; }
        public string SearchValue { get; set; }
        public ApprovalStatus? ApprovalStatus { get; set; }
        public DeliveryStatus? DeliveryStatus { get; set; }
        public UserRoles? UserRoles { get; set; }
        public string EmployeeName { get; set; }
        public DateTime? AttendanceDateStart { get; set; }
        public DateTime? AttendanceDateEnd { get; set; }
    }
    public class PaginatedTableResponse<T>
    {
        public List<T> ResponseData { get; set; } = new();
        /// <summary>
        /// Count goes to the table as TotalItems, while ResponseData holds only one page of rows.
        /// </summary>
        public int Count { get; set; }
    }
    public class PaginatedCountsResponse
    {
        public int AllCount { get; set; }
        public int PendingCount { get; set; }
        public int ApprovedCount { get; set; }
        public int RejectedCount { get; set; }
        public int PrepShipmentCount { get; set; }
        public int InTransitCount { get; set; }
        public int ArrivedCount { get; set; }
    }
    public class DashboardCardResponse
    {
        public decimal Data { get; set; }
        public CardStatus Status { get; set; }
        public decimal VaryTotal { get; set; }
    }
    public class ChartResponse<T>
    {
        public T Data { get; set; }
        public string[] XAxisLabel { get; set; }
        public List<decimal> Percentage { get; set; }
    }
}

