/*
 * Lays out every authorized page with MudBlazor providers, an app bar, a left navigation drawer, a
 * right temporary drawer and the routed page body, plus a fixed petty cash box for the POWERUSER
 * and WAREHOUSE_ADMIN roles. BuildRenderTree builds the tree by hand and hands the app bar,
 * drawers and main content to three helpers that read the layout's fields. Four notification
 * strings reach descendants through a cascading container, and descendants send new values back
 * through its callbacks, which update the fields and re-render. The petty cash total is fetched
 * once at initialization, and a hub handler refreshes it whenever the server sends
 * UpdatePettyCash, until Dispose removes that handler.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PelriRa.Client.Components.CssOverride;
using PelriRa.Client.Components.Navbar;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientAuthService;
using PelriRa.Client.Services.ClientPettyCashService;
using PelriRa.Shared.DTOs.NotificationDTO;
using PelriRa.Shared.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using MudBlazor;

namespace PelriRa.Client.Layout
{
    [Authorize]
    public class MainLayout : LayoutComponentBase, IDisposable
    {
        /// <summary>
        /// Scope attribute written on the inline style block and on the petty cash box, so both
        /// carry the same marker.
        /// </summary>
        private const string CssScope = "b-3fhm5k2mst";

        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private HubConnection HubConnection { get; set; }
        [Inject] private AuthenticationStateProvider AuthStateProvider { get; set; }
        [Inject] private IClientAuthService ClientAuthService { get; set; }
        [Inject] private IClientPettyCashService ClientPettyCashService { get; set; }

        /// <summary>
        /// Left drawer state. It starts open, and the drawer's OpenChanged callback keeps it in
        /// step.
        /// </summary>
        bool open = true;
        decimal pettyTotal = decimal.Zero;
        /// <summary>
        /// Right drawer state. It starts closed and is toggled from the avatar in the app bar.
        /// </summary>
        bool openEnd = false;
        /// <summary>
        /// Set only after the hub handler is registered and the connection is running.
        /// </summary>
        bool isInitialized = false;
        /// <summary>
        /// The layout's own "UpdatePettyCash" handler on the shared connection, removed when the
        /// layout goes, so a layout made again does not leave the old one's handler behind.
        /// </summary>
        IDisposable pettyCashHandler;
        /// <summary>
        /// Current notification strings handed to descendants. They start as whatever a new DTO
        /// holds and change only through the Change callbacks.
        /// </summary>
        GetNotificationDTO notification = new ();

        /// <summary>
        /// Sequence numbers stay fixed per source position so the renderer can diff one render
        /// against the next. Each render builds a new ValueCallBackContainer from the current
        /// notification fields, so a cascading subscriber sees fresh values after a Change callback
        /// calls StateHasChanged.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudThemeProvider>(0);
            builder.CloseComponent();
            builder.OpenComponent<MudDialogProvider>(1);
            builder.CloseComponent();
            builder.OpenComponent<MudSnackbarProvider>(2);
            builder.CloseComponent();
            builder.OpenComponent<MudPopoverProvider>(2);
            builder.CloseComponent();

            // Inline style that gives the app bar its background colour; RenderAppBar sets the
            // matching class on MudAppBar.
            builder.AddMarkupContent(3, "<style " + CssScope + ">\n    .app-bar {\n       background: #F5F5FB; /* fallback for old browsers */\n    }\n</style>");

            builder.OpenComponent<Override>(4);
            builder.CloseComponent();

            // Everything below, including the routed Body, sits inside this cascade. Any
            // descendant that asks for a ValueCallBackContainer<string> gets the values and the
            // callbacks that write back to this layout.
            builder.OpenComponent<CascadingValue<ValueCallBackContainer<string>>>(5);
            builder.AddComponentParameter(6, "Value", new ValueCallBackContainer<string>()
            {
                POValue = notification.PONotif,
                POCallBack = new Action<string>(ChangePOValue),
                InvoiceValue = notification.InvoiceNotif,
                InvoiceCallBack = new Action<string>(ChangeInvoiceValue),
                PaymentValue = notification.PaymentNotif,
                PaymentCallBack = new Action<string>(ChangePaymentValue),
                DeliveryValue = notification.DeliveryNotif,
                DeliveryCallBack = new Action<string>(ChangeDeliveryValue)
            });
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(cascade =>
            {
                cascade.OpenComponent<MudLayout>(8);
                cascade.AddComponentParameter(9, "ChildContent", (RenderFragment)(layout =>
                {
                    // Render order follows call order: the app bar first, then both drawers, then
                    // the page content.
                    RenderAppBar(layout);
                    RenderDrawers(layout);
                    RenderMainContent(layout);
                }));
                cascade.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the top bar from left to right. A menu image toggles the left drawer, a spacer
        /// pushes the rest to the right, notification buttons appear only for POWERUSER, and a
        /// badged avatar toggles the right drawer.
        /// </summary>
        void RenderAppBar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudAppBar>(10);
            builder.AddComponentParameter(11, "Elevation", 0);
            builder.AddComponentParameter(12, "Class", "app-bar");
            builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(bar =>
            {
                bar.OpenComponent<MudTooltip>(14);
                bar.AddComponentParameter(15, "Text", "Menu");
                bar.AddComponentParameter(16, "Arrow", true);
                bar.AddComponentParameter(17, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<MudImage>(18);
                    tooltip.AddComponentParameter(19, "Style", "height:29px; width:29px; cursor: pointer;");
                    tooltip.AddComponentParameter(20, "Src", "images/navbar_imgs/menu5.png");
                    // The callback is created with this layout as receiver, so the layout
                    // re-renders after ToggleDrawer and the drawer gets the new Open value without
                    // an explicit StateHasChanged.
                    tooltip.AddComponentParameter(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDrawer));
                    tooltip.CloseComponent();
                }));
                bar.CloseComponent();

                bar.OpenComponent<MudSpacer>(22);
                bar.CloseComponent();

                bar.OpenComponent<AuthorizeView>(23);
                // Only one role is listed, so WAREHOUSE_ADMIN users see no notification buttons
                // even though they see the petty cash box.
                bar.AddComponentParameter(24, "Roles", "POWERUSER");
                bar.AddComponentParameter(25, "Authorized", (RenderFragment<AuthenticationState>)(context => view =>
                {
                    view.OpenComponent<NotifButtons>(26);
                    view.CloseComponent();
                }));
                bar.CloseComponent();

                bar.OpenComponent<MudBadge>(27);
                bar.AddComponentParameter(28, "Color", Color.Success);
                bar.AddComponentParameter(29, "Overlap", true);
                bar.AddComponentParameter(30, "Bordered", true);
                bar.AddComponentParameter(31, "Style", "margin-top: 11px!important");
                bar.AddComponentParameter(32, "Class", "mr-3 ml-3");
                bar.AddComponentParameter(33, "ChildContent", (RenderFragment)(badge =>
                {
                    badge.OpenComponent<MudAvatar>(34);
                    badge.AddComponentParameter(35, "Style", "cursor: pointer; height:29px; width:29px;");
                    badge.AddComponentParameter(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleEndDrawer));
                    // This fragment has its own builder, so its sequence numbers can start again
                    // from zero without clashing with the outer ones.
                    badge.AddComponentParameter(37, "ChildContent", (RenderFragment)(avatar => { avatar.OpenComponent<MudImage>(0); avatar.AddComponentParameter(1, "Src", "images/beltaren_imgs/user-account.png"); avatar.CloseComponent(); }));
                    badge.CloseComponent();
                }));
                bar.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Both drawers use the same two-way pattern. The field goes in as Open, and OpenChanged
        /// writes back any change the drawer makes by itself, so the next toggle starts from the
        /// drawer's real state.
        /// </summary>
        void RenderDrawers(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDrawer>(40);
            builder.AddComponentParameter(41, "Class", "scroll-bar");
            builder.AddComponentParameter(42, "Open", open);
            builder.AddComponentParameter(43, "OpenChanged", EventCallback.Factory.Create<bool>(this, value => open = value));
            builder.AddComponentParameter(44, "ChildContent", (RenderFragment)(drawer =>
            {
                // No Roles are set here, so every authenticated user gets the navigation menu.
                drawer.OpenComponent<AuthorizeView>(45);
                drawer.AddComponentParameter(46, "Authorized", (RenderFragment<AuthenticationState>)(context => view =>
                {
                    view.OpenComponent<NavMenu>(47);
                    view.CloseComponent();
                }));
                drawer.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudDrawer>(48);
            builder.AddComponentParameter(49, "Anchor", Anchor.End);
            // The temporary variant overlays the page from the end side instead of pushing the
            // content aside.
            builder.AddComponentParameter(50, "Variant", DrawerVariant.Temporary);
            builder.AddComponentParameter(51, "Open", openEnd);
            builder.AddComponentParameter(52, "OpenChanged", EventCallback.Factory.Create<bool>(this, value => openEnd = value));
            builder.AddComponentParameter(53, "ChildContent", (RenderFragment)(drawer =>
            {
                drawer.OpenComponent<NavMenuRight>(54);
                drawer.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the routed page. For POWERUSER or WAREHOUSE_ADMIN it also adds a fixed box in
        /// the lower right corner showing the petty cash total.
        /// </summary>
        void RenderMainContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudMainContent>(60);
            builder.AddComponentParameter(61, "ChildContent", (RenderFragment)(main =>
            {
                main.OpenComponent<MudContainer>(62);
                main.AddComponentParameter(63, "MaxWidth", MaxWidth.Large);
                main.AddComponentParameter(64, "Class", "h-100 pt-2 px-0 px-lg-16");
                main.AddComponentParameter(65, "ChildContent", (RenderFragment)(container =>
                {
                    container.AddContent(66, Body);

                    container.OpenComponent<AuthorizeView>(67);
                    // The roles are split on commas and the user needs any one of them, the same
                    // pair that OnInitializedAsync checks before fetching.
                    container.AddComponentParameter(68, "Roles", "POWERUSER, WAREHOUSE_ADMIN");
                    container.AddComponentParameter(69, "Authorized", (RenderFragment<AuthenticationState>)(context => cash =>
                    {
                        cash.OpenElement(70, "div");
                        cash.AddAttribute(71, "class", "layout-cash");
                        cash.AddAttribute(72, "style", "z-index: 100; position: fixed; bottom: 20px; right: 20px; padding: 8px; padding-left: 11px; padding-right: 11px; border-radius: 5px; font-size: 13px; font-family: 'Poppins'");
                        cash.AddAttribute(73, CssScope);
                        cash.AddContent(74, "PETTY CASH ( P ");
                        // N2 adds group separators and two decimals in the current culture. For
                        // example, 1234.5 shows as 1,234.50 under an English culture, so the box
                        // reads PETTY CASH ( P 1,234.50 ).
                        cash.AddContent(75, String.Format("{0:N2}", pettyTotal));
                        cash.AddContent(76, " )");
                        cash.CloseElement();
                    }));
                    container.CloseComponent();
                }));
                main.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Called from the menu image click. The re-render comes from the event callback's
        /// receiver.
        /// </summary>
        void ToggleDrawer()
        {
            open = !open;
        }

        /// <summary>
        /// Runs once per layout instance. Blazor renders after the first incomplete await, so the
        /// page can appear with a 0.00 total before the fetch returns.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            var state = await AuthStateProvider.GetAuthenticationStateAsync();
            var user = state.User;

            // Every role claim counts, as in the box's AuthorizeView; with no role claim no total
            // is fetched.
            if (user.IsInRole(UserRoles.POWERUSER.ToString()) || user.IsInRole(UserRoles.WAREHOUSE_ADMIN.ToString()))
            {
                // This is the only direct fetch; later changes arrive through the hub handler
                // registered below.
                pettyTotal = await ClientPettyCashService.PettyCashTotal();
            }

            if (isInitialized == false)
            {
                // The injected connection is the program's one to /serviceHub, resolved against the
                // app's base address, so the client and server must share the same origin or base path.

                pettyCashHandler = HubConnection.On("UpdatePettyCash", async () =>
                {
                    // The message carries no arguments, so the handler fetches the whole total
                    // again instead of reading a value from it.
                    pettyTotal = await ClientPettyCashService.PettyCashTotal();
                    // The call comes from the hub, not from a UI event, so the layout does not
                    // re-render by itself, and the render is asked for on the renderer's dispatcher.
                    await InvokeAsync(StateHasChanged);
                });

                // If this throws, isInitialized stays false and the exception leaves
                // OnInitializedAsync. The connection is the program's, shared and kept open: a
                // layout made again after a navigation finds it already started and adds its own
                // handler.
                if (HubConnection.State == HubConnectionState.Disconnected)
                    await HubConnection.StartAsync();
                isInitialized = true;
            }
        }

        /// <summary>
        /// Callback handed to descendants through the cascading container. A null or empty value is
        /// ignored, so a descendant cannot clear the PO notification. A new value re-renders the
        /// layout, which rebuilds the container with that value.
        /// </summary>
        void ChangePOValue(string POValue)
        {
            if (!string.IsNullOrEmpty(POValue))
            {
                notification.PONotif = POValue;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Same rule as ChangePOValue, applied to the invoice notification.
        /// </summary>
        void ChangeInvoiceValue(string invoiceValue)
        {
            if (!string.IsNullOrEmpty(invoiceValue))
            {
                notification.InvoiceNotif = invoiceValue;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Same rule as ChangePOValue, applied to the payment notification.
        /// </summary>
        void ChangePaymentValue(string paymentValue)
        {
            if (!string.IsNullOrEmpty(paymentValue))
            {
                notification.PaymentNotif = paymentValue;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Same rule as ChangePOValue, applied to the delivery notification.
        /// </summary>
        void ChangeDeliveryValue(string deliveryValue)
        {
            if (!string.IsNullOrEmpty(deliveryValue))
            {
                notification.DeliveryNotif = deliveryValue;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Called from the avatar click. The callback's receiver re-renders the layout, so the
        /// right drawer opens or closes.
        /// </summary>
        void ToggleEndDrawer()
        {
            openEnd = !openEnd;
        }

        /// <summary>
        /// Removes only this layout's UpdatePettyCash handler and leaves the shared connection
        /// running. The null check covers a layout disposed before the handler was registered, for
        /// example after the total fetch threw.
        /// </summary>
        public void Dispose() => pettyCashHandler?.Dispose();
    }
}
