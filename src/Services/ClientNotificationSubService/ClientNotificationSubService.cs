/*
 * Posts a notification subscription to the server API as JSON and returns the subscription the
 * server sends back, or null when the request fails.
 */
using System.Net.Http.Json;
using PelriRa.Shared.DTOs.NotificationSubscriptionDTO;

namespace PelriRa.Client.Services.ClientNotificationSubService
{
    public class ClientNotificationSubService : IClientNotificationSubService
    {
        
        private readonly HttpClient _http;

        public ClientNotificationSubService(HttpClient http)
        {
            _http = http;
            
        }

        public async Task<NotificationSubscriptionDTO> CreateSubscription(NotificationSubscriptionDTO subscription)
        {
            var response = await _http.PostAsJsonAsync("api/NotificationSub/create-subscription", subscription);
            if (response.IsSuccessStatusCode)
            {
               return await response.Content.ReadFromJsonAsync<NotificationSubscriptionDTO>();

            }

            // Any non-success status ends here with null, so callers must check the result before
            // using it.
            return null;
        }
    }
}
