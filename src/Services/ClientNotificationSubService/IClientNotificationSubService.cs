/*
 * Declares one call that sends a notification subscription and returns a
 * NotificationSubscriptionDTO.
 */
using PelriRa.Shared.DTOs.NotificationSubscriptionDTO;

namespace PelriRa.Client.Services.ClientNotificationSubService;

public interface IClientNotificationSubService
{
    Task<NotificationSubscriptionDTO> CreateSubscription(NotificationSubscriptionDTO subscription);
}
