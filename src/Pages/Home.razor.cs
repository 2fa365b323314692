/*
 * Renders the home dashboard, with AuthorizeView blocks choosing content by role: POWERUSER and
 * WAREHOUSE_ADMIN get a low-stock panel that closes when clicked, POWERUSER also gets a DASHBOARD
 * heading and the sales, invoice and expense containers, and WAREHOUSE_ADMIN and
 * WAREHOUSE_EMPLOYEE get the warehouse container. On initialization it asks browser JavaScript for
 * a push-notification subscription and, when one comes back, passes it to the subscription
 * service. runningLowPopUP is the page's only state: BuildRenderTree reads it, and
 * unrenderLowStock, reached through the panel's click handler, clears it.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using PelriRa.Shared.DTOs.NotificationSubscriptionDTO;
using PelriRa.Client.Components.Dashboard;
using PelriRa.Client.Components.Dashboard.CardContainer.Poweruser;
using PelriRa.Client.Components.Dashboard.CardContainer.Warehouse;
using PelriRa.Client.Services.ClientNotificationSubService;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace PelriRa.Client.Pages
{
    /// <summary>
    /// A visitor needs at least one of these roles to reach the page; each AuthorizeView below
    /// narrows what that visitor sees.
    /// </summary>
    [Authorize(Roles = "POWERUSER, WAREHOUSE_ADMIN, WAREHOUSE_EMPLOYEE")]
    [Route("/")]
    public class Home : ComponentBase
    {
        [Inject] private IClientNotificationSubService ClientNotificationSubService { get; set; }
        [Inject] private IJSRuntime JavaScript { get; set; }

        /// <summary>
        /// Starts true for every new Home instance, so the low-stock panel returns whenever the
        /// page is created again.
        /// </summary>
        private bool runningLowPopUP = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "pa-7 pb-10");
            if (runningLowPopUP)
            {
                // Shown only to POWERUSER and WAREHOUSE_ADMIN, and only while runningLowPopUP is
                // true.
                builder.OpenComponent<AuthorizeView>(2);
                builder.AddComponentParameter(3, "Roles", "POWERUSER, WAREHOUSE_ADMIN");
                builder.AddAttribute(4, "Authorized", new RenderFragment<AuthenticationState>(context => stockBuilder =>
                {
                    stockBuilder.OpenElement(5, "div");
                    stockBuilder.AddAttribute(6, "class", "position-relative");
                    // A click anywhere in the wrapper, including inside LowOnStocks, clears the
                    // flag; because the callback targets this component, Blazor re-renders it
                    // afterwards and the panel is removed.
                    stockBuilder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => unrenderLowStock()));
                    stockBuilder.OpenComponent<LowOnStocks>(8);
                    stockBuilder.CloseComponent();
                    stockBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }

            // Only POWERUSER gets the DASHBOARD heading; warehouse roles see no heading.
            builder.OpenComponent<AuthorizeView>(9);
            builder.AddComponentParameter(10, "Roles", "POWERUSER");
            builder.AddAttribute(11, "Authorized", new RenderFragment<AuthenticationState>(context => titleBuilder =>
            {
                titleBuilder.OpenElement(12, "div");
                titleBuilder.AddAttribute(13, "class", "pb-7 mb-8");
                titleBuilder.AddAttribute(14, "style", "border-bottom: 1px solid #DAE4F3");
                titleBuilder.AddAttribute(15, "data-aos", "fade-up");
                titleBuilder.OpenComponent<MudBlazor.MudText>(16);
                titleBuilder.AddComponentParameter(17, "Typo", MudBlazor.Typo.h4);
                titleBuilder.AddComponentParameter(18, "Class", "mt-3");
                titleBuilder.AddComponentParameter(19, "data-aos", "fade-up");
                titleBuilder.AddAttribute(20, "ChildContent", new RenderFragment(textBuilder =>
                {
                    textBuilder.AddContent(21, "DASHBOARD");
                }));
                titleBuilder.CloseComponent();
                titleBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(22, "\n\n    ");

            builder.OpenComponent<AuthorizeView>(23);
            builder.AddComponentParameter(24, "Roles", "WAREHOUSE_ADMIN, WAREHOUSE_EMPLOYEE");
            builder.AddAttribute(25, "Authorized", new RenderFragment<AuthenticationState>(context => warehouseBuilder =>
            {
                warehouseBuilder.OpenComponent<WarehouseContainer>(26);
                warehouseBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(27, "\n\n    ");

            builder.OpenComponent<AuthorizeView>(28);
            builder.AddComponentParameter(29, "Roles", "POWERUSER");
            builder.AddAttribute(30, "Authorized", new RenderFragment<AuthenticationState>(context => poweruserBuilder =>
            {
                poweruserBuilder.OpenComponent<SalesContainer>(31);
                poweruserBuilder.CloseComponent();
                poweruserBuilder.AddMarkupContent(32, "\n            <div class=\"mt-4 mb-8\" style=\"border-bottom: 1px solid #DAE4F3\"></div>\n            ");
                poweruserBuilder.OpenComponent<InvoiceContainer>(33);
                poweruserBuilder.CloseComponent();
                poweruserBuilder.AddMarkupContent(34, "\n            <div class=\"mt-4 mb-8\" style=\"border-bottom: 1px solid #DAE4F3\"></div>\n            ");
                poweruserBuilder.OpenComponent<ExpenseContainer>(35);
                poweruserBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Runs on every initialization of this page, so each new Home instance asks for a
            // subscription and sends it again.
            await RequestNotificationSubAsync();
        }

        private async Task RequestNotificationSubAsync()
        {
            // Calls the global JavaScript function by its dotted name and deserializes the JSON it
            // returns into the DTO.
            NotificationSubscriptionDTO subscription = await JavaScript.InvokeAsync<NotificationSubscriptionDTO>(
                "blazorPushNotifications.requestSubscription");

            // When the call yields null, nothing is sent to the service.
            if (subscription != null)
            {
                try
                {
                    await ClientNotificationSubService.CreateSubscription(subscription);
                }
                catch (AccessTokenNotAvailableException exception)
                {
                    // Redirect sends the browser to sign in so an access token can be obtained;
                    // other exceptions from CreateSubscription propagate out of
                    // OnInitializedAsync.
                    exception.Redirect();
                }
            }
        }

        private void unrenderLowStock()
        {
            runningLowPopUP = false;
        }
    }
}
