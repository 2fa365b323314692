/*
 * Fetches dashboard figures from the server, one GET per card and time window, using the injected
 * HttpClient. Sales figures come back as raw strings. Expense and purchase-order totals are read
 * as DashboardCardResponse, and the notification count is read as GetNotificationDTO. Each typed
 * method follows the same pattern: a success status with a non-null JSON body is returned as it
 * is, while an error status or a JSON null body yields a new default object, so callers get no
 * null from them. The class keeps no state besides the client, so its methods can be called in any
 * order.
 */
using PelriRa.Shared.DTOs.NotificationDTO;
using PelriRa.Shared.Response;
using MudBlazor;
using System.Net.Http.Json;

namespace PelriRa.Client.Services.ClientDashboardService
{
    public class ClientDashboardService : IClientDashboardService
    {
        /// <summary>
        /// Every request uses a relative path, so the injected client needs a base address; without
        /// one, HttpClient rejects the relative URI.
        /// </summary>
        private readonly HttpClient _http;

        public ClientDashboardService(HttpClient http)
        {
            _http = http;
        }


        /// <summary>
        /// GetStringAsync throws HttpRequestException on a non-success status instead of falling
        /// back the way the typed methods below do. The body is returned unparsed, so the caller
        /// decides how to read it.
        /// </summary>
        public async Task<string> GetTodaySales()
        {
            return await _http.GetStringAsync("api/dashboard/sales-today");
        }
        public async Task<string> GetWeeklySales()
        {
            return await _http.GetStringAsync("api/dashboard/sales-weekly");
        }
        public async Task<string> GetMonthlySales()
        {
            return await _http.GetStringAsync("api/dashboard/sales-monthly");
        }
        public async Task<string> GetYearlySales()
        {
            return await _http.GetStringAsync("api/dashboard/sales-yearly");
        }

        public async Task<DashboardCardResponse> GetTodayExpenseTotal()
        {
            // For example, a 500 from expense-today skips the JSON read and returns a default
            // DashboardCardResponse, the same result as a 200 whose body is the JSON literal null.
            var response = await _http.GetAsync("api/dashboard/expense-today");


            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();

                // ReadFromJsonAsync returns null only when the body is JSON null. A body that does
                // not match DashboardCardResponse throws instead of reaching the fallback.
                if (result != null)
                {
                    return result;
                }
            }

            return new DashboardCardResponse();

        }

        public async Task<DashboardCardResponse> GetWeeklyExpenseTotal()
        {
            var response = await _http.GetAsync("api/dashboard/expense-weekly");


            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();
               
                if (result != null)
                {
                    return result;
                }
            }

            return new DashboardCardResponse();
        }

        public async Task<DashboardCardResponse> GetMonthlyExpenseTotal()
        {
            var response = await _http.GetAsync("api/dashboard/expense-monthly");


            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();

                if (result != null)
                {
                    return result;
                }
            }

            return new DashboardCardResponse();

        }

        public async Task<DashboardCardResponse> GetYearlyExpenseTotal()
        {
            var response = await _http.GetAsync("api/dashboard/expense-yearly");

          
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();
      
                if (result != null)
                {
                    return result;
                }
            }

            return new DashboardCardResponse();
        }

        /// <summary>
        /// The purchase-order totals repeat the expense pattern exactly, against the po-*
        /// endpoints.
        /// </summary>
        public async Task<DashboardCardResponse> GetTodayPOTotal()
        {
            var response = await _http.GetAsync("api/dashboard/po-today");


            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();

                if (result != null)
                {
                    return result;
                }
            }

            return new DashboardCardResponse();

        }

        public async Task<DashboardCardResponse> GetWeeklyPOTotal()
        {
            var response = await _http.GetAsync("api/dashboard/po-weekly");


            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();

                if (result != null)
                {
                    return result;
                }
            }

            return new DashboardCardResponse();
        }

        public async Task<DashboardCardResponse> GetMonthlyPOTotal()
        {
            var response = await _http.GetAsync("api/dashboard/po-monthly");


            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();

                if (result != null)
                {
                    return result;
                }
            }

            return new DashboardCardResponse();

        }

        public async Task<DashboardCardResponse> GetYearlyPOTotal()
        {
            var response = await _http.GetAsync("api/dashboard/po-yearly");


            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<DashboardCardResponse>();

                if (result != null)
                {
                    return result;
                }
            }

            return new DashboardCardResponse();
        }

        /// <summary>
        /// The notification count has its own DTO but the same fallback: on failure the caller gets
        /// a new GetNotificationDTO rather than null.
        /// </summary>
        public async Task<GetNotificationDTO> GetNotificationCount()
        {
            var response = await _http.GetAsync("api/dashboard/notif-count");
          
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadFromJsonAsync<GetNotificationDTO>();

                if (result != null)
                {
                    return result;
                }
            }

            return new GetNotificationDTO();

        }

    }
}
