/*
 * Declares dashboard card queries for the day, week, month and year. Sales come back as plain
 * strings, while expense and PO totals come wrapped in DashboardCardResponse.
 */
using PelriRa.Shared.DTOs.NotificationDTO;
using PelriRa.Shared.Response;

namespace PelriRa.Client.Services.ClientDashboardService;

public interface IClientDashboardService
{
    Task<string> GetTodaySales();

    Task<string> GetWeeklySales();

    Task<string> GetMonthlySales();

    Task<string> GetYearlySales();

    Task<DashboardCardResponse> GetTodayExpenseTotal();

    Task<DashboardCardResponse> GetWeeklyExpenseTotal();

    Task<DashboardCardResponse> GetMonthlyExpenseTotal();

    Task<DashboardCardResponse> GetYearlyExpenseTotal();

    Task<DashboardCardResponse> GetTodayPOTotal();

    Task<DashboardCardResponse> GetWeeklyPOTotal();

    Task<DashboardCardResponse> GetMonthlyPOTotal();

    Task<DashboardCardResponse> GetYearlyPOTotal();

    /// <summary>
    /// The notification count comes back inside a DTO, not as a bare number.
    /// </summary>
    Task<GetNotificationDTO> GetNotificationCount();
}
