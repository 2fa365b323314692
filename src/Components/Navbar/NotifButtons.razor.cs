/*
 * On initialization, fetches notification counts from the dashboard service and pushes each
 * category's count into callbacks held by a container that an ancestor cascades down. Whichever
 * components set those callbacks receive the counts.
 */
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientDashboardService;
using PelriRa.Shared.DTOs.NotificationDTO;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Threading.Tasks;

namespace PelriRa.Client.Components.Navbar
{
    public partial class NotifButtons : ComponentBase
    {
        [Inject] private IClientDashboardService ClientDashboardService { get; set; }
        /// <summary>
        /// The initializer gives an empty container, so the invocations below still run when no
        /// ancestor cascades one.
        /// </summary>
        [CascadingParameter] private ValueCallBackContainer<string> ValueCallBackContainer { get; set; } = new ValueCallBackContainer<string>();

        GetNotificationDTO notifications = new GetNotificationDTO();

       protected override async Task OnInitializedAsync()
       {
            // The awaited call must finish before any callback fires.
            notifications = await ClientDashboardService.GetNotificationCount();

            // Null-conditional invocation skips any category whose callback was never set.
            ValueCallBackContainer.POCallBack?.Invoke(notifications.PONotif);
            ValueCallBackContainer.InvoiceCallBack?.Invoke(notifications.InvoiceNotif);
            ValueCallBackContainer.PaymentCallBack?.Invoke(notifications.PaymentNotif);
            ValueCallBackContainer.DeliveryCallBack?.Invoke(notifications.DeliveryNotif);
        }    
    }
}
