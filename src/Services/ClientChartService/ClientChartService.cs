/*
 * Fetches net chart data from the server, both quarterly and yearly by month. When the status
 * fails or the body is JSON null, each method returns an empty ChartResponse instead of throwing.
 */
using PelriRa.Shared.Response;
using System.Net.Http.Json;

namespace PelriRa.Client.Services.ClientChartService
{
    public class ClientChartService : IClientChartService
    {
        private readonly HttpClient _http;
        public ClientChartService(HttpClient http)
        {
            _http = http;
        }

        public async Task<ChartResponse<string[][]>> QuarterlyNet()
        {
            // This default object is the fallback for both a failed status and a null body.
            ChartResponse<string[][]> data = new ChartResponse<string[][]>();
            var response = await _http.GetAsync("api/chart/quarterly-net-chart");
            if (response.IsSuccessStatusCode)
            {
                var conversion = await response.Content.ReadFromJsonAsync<ChartResponse<string[][]>>();
                if (conversion is not null)
                {
                    data = conversion;
                }
            }
            return data;
        }

        /// <summary>
        /// Same flow as QuarterlyNet, except the series arrive as nested lists rather than a jagged
        /// array; both shapes hold rows of strings.
        /// </summary>
        public async Task<ChartResponse<List<List<string>>>> YearlyNetByMonth()
        {
            ChartResponse<List<List<string>>> data = new ChartResponse<List<List<string>>>();
            var response = await _http.GetAsync("api/chart/yearly-net-chart");
            if (response.IsSuccessStatusCode)
            {
                var conversion = await response.Content.ReadFromJsonAsync<ChartResponse<List<List<string>>>>();
                if (conversion is not null)
                {
                    data = conversion;
                }
            }
            return data;
        }
    }
}
