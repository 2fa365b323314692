/*
 * Starts the Blazor WebAssembly client. It builds the host, mounts App into the page and
 * HeadOutlet into head, and hands all service registration to ClientServices.Add before running.
 * Every registration is scoped. In a WebAssembly app one scope lasts as long as the page is open,
 * so the HttpClient, the hub connection, the auth token held by ClientAuthService and the product
 * cache in ClientMasterProductService are each shared by every component that injects them.
 * Components depend on the service interfaces, so each implementation is chosen in one place here.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.AspNetCore.SignalR.Client;
using MudBlazor.Services;
using PelriRa.Client;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientAnnouncementService;
using PelriRa.Client.Services.ClientAttendanceService;
using PelriRa.Client.Services.ClientAuthService;
using PelriRa.Client.Services.ClientBlobStorageService;
using PelriRa.Client.Services.ClientBranchService;
using PelriRa.Client.Services.ClientBranchSessionService;
using PelriRa.Client.Services.ClientChartService;
using PelriRa.Client.Services.ClientDashboardService;
using PelriRa.Client.Services.ClientMasterDeliveryService;
using PelriRa.Client.Services.ClientMasterExpenseService;
using PelriRa.Client.Services.ClientMasterInvoiceService;
using PelriRa.Client.Services.ClientMasterLocationService.PerBranch;
using PelriRa.Client.Services.ClientMasterPaymentService;
using PelriRa.Client.Services.ClientMasterPOService;
using PelriRa.Client.Services.ClientMasterProductService;
using PelriRa.Client.Services.ClientMasterUserService;
using PelriRa.Client.Services.ClientMenuItemService;
using PelriRa.Client.Services.ClientNotificationSubService;
using PelriRa.Client.Services.ClientPettyCashService;
using PelriRa.Client.Services.ClientPOSDiscountService;
using PelriRa.Client.Services.ClientWarehouseService;
using PelriRa.Client.Utilities;

// CreateDefault reads the host page's environment and configuration and gives the builder whose
// service collection is filled below.
var builder = WebAssemblyHostBuilder.CreateDefault(args);
// App renders into the element matched by the CSS selector "#app". HeadOutlet is inserted after
// the existing contents of head so pages can add title and meta tags.
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// BaseAddress is the URI the app was served from. Passing it in lets the tests supply their own.
ClientServices.Add(builder.Services, builder.HostEnvironment.BaseAddress);

// Registrations must all be done before Build; services added afterwards are not seen by the
// running app.
await builder.Build().RunAsync();

namespace PelriRa.Client
{
    /// <summary>
    /// The client's registrations, shared by the start above and by the tests.
    /// </summary>
    public static class ClientServices
    {
        public static void Add(IServiceCollection services, string baseAddress)
        {
            // Relative request paths used by the services, such as "api/auth/login", are resolved
            // against this base address.
            services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(baseAddress) });
            services.AddMudServices();
            services.AddAuthorizationCore();
            // Replaces the framework's authentication state source, so components asking for the
            // current user get CustomAuthStateProvider's answer. It relies on the authorization
            // services added just above.
            services.AddScoped<AuthenticationStateProvider, CustomAuthStateProvider>();
            services.AddScoped<ModifiedSnackBar>();
            // The connection is built on first resolve but not started; Build never starts it, so
            // a caller must call StartAsync. The leading slash makes "/serviceHub" resolve from
            // the host root rather than under the app's base path. Automatic reconnect retries
            // after a dropped connection.
            services.AddScoped(sp => new HubConnectionBuilder()
                .WithUrl(sp.GetRequiredService<NavigationManager>().ToAbsoluteUri("/serviceHub"))
                .WithAutomaticReconnect()
                .Build());

            // Each interface maps to exactly one implementation. Replacing an implementation, for
            // example with a fake in tests, means changing only its line here.
            services.AddScoped<IClientAuthService, ClientAuthService>();
            services.AddScoped<IClientAnnouncementService, ClientAnnouncementService>();
            services.AddScoped<IClientAttendanceService, ClientAttendanceService>();
            services.AddScoped<IClientBlobStorageService, ClientBlobStorageService>();
            services.AddScoped<IClientBranchService, ClientBranchService>();
            services.AddScoped<IClientBranchSessionService, ClientBranchSessionService>();
            services.AddScoped<IClientChartService, ClientChartService>();
            services.AddScoped<IClientDashboardService, ClientDashboardService>();
            services.AddScoped<IClientMasterDeliveryService, ClientMasterDeliveryService>();
            services.AddScoped<IClientMasterExpenseService, ClientMasterExpenseService>();
            services.AddScoped<IClientMasterInvoiceService, ClientMasterInvoiceService>();
            services.AddScoped<IClientMasterPerBranchService, ClientMasterPerBranchService>();
            services.AddScoped<IClientMasterPaymentService, ClientMasterPaymentService>();
            services.AddScoped<IClientMasterPOService, ClientMasterPOService>();
            services.AddScoped<IClientMasterProductService, ClientMasterProductService>();
            services.AddScoped<IClientMasterUserService, ClientMasterUserService>();
            services.AddScoped<IClientMenuItemService, ClientMenuItemService>();
            services.AddScoped<IClientNotificationSubService, ClientNotificationSubService>();
            services.AddScoped<IClientPettyCashService, ClientPettyCashService>();
            services.AddScoped<IClientPOSDiscountService, ClientPOSDiscountService>();
            services.AddScoped<IClientWarehouseService, ClientWarehouseService>();
        }
    }
}
