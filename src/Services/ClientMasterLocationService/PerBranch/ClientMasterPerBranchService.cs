/*
 * Fetches dashboard card figures for one branch from api/masterlocation. There is one method for
 * each metric (sales or purchase orders) and each period (today, weekly, monthly, yearly). Every
 * method follows the same steps: a GET with the branch name as the last path segment, a JSON read
 * on success, and a new DashboardCardResponse when the status fails or the body is null. As a
 * result, callers get an object back even though the return types are nullable, and cannot tell a
 * failed request from a card holding default values.
 */
using PelriRa.Shared.Response;
using MudBlazor;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;

namespace PelriRa.Client.Services.ClientMasterLocationService.PerBranch
{
    public class ClientMasterPerBranchService : IClientMasterPerBranchService
    {
        /// <summary>
        /// This is the only dependency, and no state is kept between calls, so the methods can be
        /// awaited in any order.
        /// </summary>
        private readonly HttpClient _http;

        public ClientMasterPerBranchService(HttpClient http)
        {
            _http = http;
        }

        /// <summary>
        /// Example: a branchName of Main requests api/masterlocation/branch-sales-today/Main. A 404
        /// and a null body both produce a new, empty DashboardCardResponse.
        /// </summary>
        public async Task<DashboardCardResponse?> GetTodaySales(string branchName)
        {
            var response = await _http.GetAsync($"api/masterlocation/branch-sales-today/{branchName}");

            if (response.IsSuccessStatusCode)
            {
                var todaySales = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();
                if (todaySales != null)
                {
                    return todaySales;
                }
            }

            // Reached on a failed status or a null body. Returning a default object keeps callers
            // free of null checks.
            return new DashboardCardResponse();
        }

        public async Task<DashboardCardResponse?> GetWeeklySales(string branchName)
        {
            var response = await _http.GetAsync($"api/masterlocation/branch-sales-weekly/{branchName}");

            if (response.IsSuccessStatusCode)
            {
                var weeklySales = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();
                if (weeklySales != null)
                {
                    return weeklySales;
                }
            }

            return new DashboardCardResponse();
        }

        public async Task<DashboardCardResponse?> GetMonthlySales(string branchName)
        {
            var response = await _http.GetAsync($"api/masterlocation/branch-sales-monthly/{branchName}");

            if (response.IsSuccessStatusCode)
            {
                var monthlySales = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();
                if (monthlySales != null)
                {
                    return monthlySales;
                }
            }

            return new DashboardCardResponse();
        }

        public async Task<DashboardCardResponse?> GetYearlySales(string branchName)
        {
            var response = await _http.GetAsync($"api/masterlocation/branch-sales-yearly/{branchName}");

            if (response.IsSuccessStatusCode)
            {
                var yearlySales = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();
                if (yearlySales != null)
                {
                    return yearlySales;
                }
            }

            return new DashboardCardResponse();
        }

        /// <summary>
        /// The purchase-order methods repeat the sales pattern against the branch-po routes; only
        /// the route and the local names differ.
        /// </summary>
        public async Task<DashboardCardResponse?> GetTodayBranchPO(string branchName)
        {
            var response = await _http.GetAsync($"api/masterlocation/branch-po-today/{branchName}");

            if (response.IsSuccessStatusCode)
            {
                var todayPO = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();
                if (todayPO != null)
                {
                    return todayPO;
                }
            }

            return new DashboardCardResponse();
        }

        public async Task<DashboardCardResponse?> GetWeeklyBranchPO(string branchName)
        {
            var response = await _http.GetAsync($"api/masterlocation/branch-po-weekly/{branchName}");

            if (response.IsSuccessStatusCode)
            {
                var weeklyPO = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();
                if (weeklyPO != null)
                {
                    return weeklyPO;
                }
            }

            return new DashboardCardResponse();
        }

        public async Task<DashboardCardResponse?> GetMonthlyBranchPO(string branchName)
        {
            var response = await _http.GetAsync($"api/masterlocation/branch-po-monthly/{branchName}");

            if (response.IsSuccessStatusCode)
            {
                var monthlyPO = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();
                if (monthlyPO != null)
                {
                    return monthlyPO;
                }
            }

            return new DashboardCardResponse();
        }

        /// <summary>
        /// Like the others, this returns an empty card on a non-success status instead of throwing.
        /// A body that is not valid JSON for DashboardCardResponse can still throw from
        /// ReadFromJsonAsync.
        /// </summary>
        public async Task<DashboardCardResponse?> GetYearlyBranchPO(string branchName)
        {
            var response = await _http.GetAsync($"api/masterlocation/branch-po-yearly/{branchName}");

            if (response.IsSuccessStatusCode)
            {
                var yearlyPO = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();
                if (yearlyPO != null)
                {
                    return yearlyPO;
                }
            }

            return new DashboardCardResponse();
        }
    }
}
