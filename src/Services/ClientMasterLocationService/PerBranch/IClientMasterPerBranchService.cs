/*
 * Declares per-branch dashboard cards for sales and PO totals over the day, week, month and year.
 * Each call takes a branch name and returns a DashboardCardResponse.
 */
using PelriRa.Shared.Response;

namespace PelriRa.Client.Services.ClientMasterLocationService.PerBranch;

public interface IClientMasterPerBranchService
{
    #region Pos: Today, Daily, Weekly, Monthly and Yearly SALES

    Task<DashboardCardResponse> GetTodaySales(string branchName);
    Task<DashboardCardResponse> GetWeeklySales(string branchName);
    Task<DashboardCardResponse> GetMonthlySales(string branchName);
    Task<DashboardCardResponse> GetYearlySales(string branchName);

    #region PO: Today, Daily, Weekly, Monthly and Yearly TOTAL PO Branch

    /// <summary>
    /// This region is nested inside the sales region; the two closing #endregion lines end PO
    /// first, then sales.
    /// </summary>
    Task<DashboardCardResponse> GetTodayBranchPO(string branchName);

    Task<DashboardCardResponse> GetWeeklyBranchPO(string branchName);

    Task<DashboardCardResponse> GetMonthlyBranchPO(string branchName);

    Task<DashboardCardResponse> GetYearlyBranchPO(string branchName);

    #endregion

    #endregion
}
