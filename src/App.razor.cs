/*
 * Holds back the whole UI until a startup session check finishes, then routes every address
 * through an authorization-aware router. OnInitializedAsync runs that check when the auth service
 * holds no access token: it tries a refresh and, if that fails or the refreshed authentication
 * state is unauthenticated or carries one of three role names, logs out and sends the browser to
 * /login. isCheckingToken is the only state the two methods share; it turns false at the end of
 * OnInitializedAsync, and the render Blazor performs after that task completes is the first one
 * that builds the router.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor.Services;
using PelriRa.Client.Layout;
using PelriRa.Client.Services.ClientAuthService;
using System.Security.Claims;
using PelriRa.Shared.Enums;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace PelriRa.Client
{
    public class App : ComponentBase
    {
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private AuthenticationStateProvider AuthStateProvider { get; set; }
        [Inject] private IClientAuthService ClientAuthService { get; set; }

        // STATES
        private bool isCheckingToken = true;

        /// <summary>
        /// Nothing renders while isCheckingToken is true, so no page or layout shows before the session
        /// has been renewed or signed out.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The router renders only after isCheckingToken turns false.
            if (!isCheckingToken)
            {
                // The integer arguments are render-tree sequence numbers that the diff uses to
                // match output between renders; each call site keeps its own fixed number, so
                // added calls need unused numbers.
                builder.OpenComponent<CascadingAuthenticationState>(0);
                builder.AddAttribute(1, "ChildContent", new RenderFragment(authBuilder =>
                {
                    authBuilder.OpenComponent<Router>(2);
                    // Routes are found by scanning this assembly for components with a Route
                    // attribute, such as Home at "/".
                    authBuilder.AddComponentParameter(3, "AppAssembly", typeof(App).Assembly);
                    authBuilder.AddAttribute(4, "Found", new RenderFragment<RouteData>(routeData => foundBuilder =>
                    {
                        foundBuilder.OpenComponent<AuthorizeRouteView>(5);
                        foundBuilder.AddComponentParameter(6, "RouteData", routeData);
                        foundBuilder.AddComponentParameter(7, "DefaultLayout", typeof(MainLayout));
                        // Empty fragment: a user who fails a page's Authorize requirement gets no
                        // content in place of that page.
                        foundBuilder.AddAttribute(8, "NotAuthorized", new RenderFragment<AuthenticationState>(context => notAuthorizedBuilder =>
                        {
                        }));
                        foundBuilder.CloseComponent();
                        foundBuilder.AddMarkupContent(9, "\n                ");
                        // After navigation to a found route, focus moves to the first element
                        // matching the h1 selector.
                        foundBuilder.OpenComponent<FocusOnNavigate>(10);
                        foundBuilder.AddComponentParameter(11, "RouteData", routeData);
                        foundBuilder.AddComponentParameter(12, "Selector", "h1");
                        foundBuilder.CloseComponent();
                    }));
                    // Used when no component in the assembly matches the address; shows a Not
                    // found title and an alert inside MainLayout.
                    authBuilder.AddAttribute(13, "NotFound", new RenderFragment(notFoundBuilder =>
                    {
                        notFoundBuilder.OpenComponent<PageTitle>(14);
                        notFoundBuilder.AddAttribute(15, "ChildContent", new RenderFragment(titleBuilder =>
                        {
                            titleBuilder.AddContent(16, "Not found");
                        }));
                        notFoundBuilder.CloseComponent();
                        notFoundBuilder.AddMarkupContent(17, "\n                ");
                        notFoundBuilder.OpenComponent<LayoutView>(18);
                        notFoundBuilder.AddComponentParameter(19, "Layout", typeof(MainLayout));
                        notFoundBuilder.AddAttribute(20, "ChildContent", new RenderFragment(layoutBuilder =>
                        {
                            layoutBuilder.AddMarkupContent(21, "<p role=\"alert\">Sorry, there's nothing at this address.</p>");
                        }));
                        notFoundBuilder.CloseComponent();
                    }));
                    authBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Runs once per App instance; when it completes, isCheckingToken ends false whatever the
        /// outcome, even if a logout does not report success and no navigation happens.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // With a token already held, the whole check is skipped and rendering proceeds at
            // once.
            if (string.IsNullOrEmpty(ClientAuthService.Token.value))
            {
                string refreshTokenRequest = await ClientAuthService.RefreshToken();
                // Only the exact, case-sensitive status success counts; any other status takes the
                // else branch and signs out.
                if (refreshTokenRequest == "success")
                {
                    AuthenticationState authState = await AuthStateProvider.GetAuthenticationStateAsync();
                    // Only the first role claim is read; a user with no role claim gets role null,
                    // which matches none of the names tested below.
                    Claim result = authState.User.Claims.FirstOrDefault(claim => claim.Type == ClaimTypes.Role);
                    string role = result?.Value;
                    // A null Identity skips both checks below and keeps the refreshed session.
                    if (authState.User.Identity != null)
                    {
                        var isAuthenticated = authState.User.Identity.IsAuthenticated;
                        if (!isAuthenticated)
                        {
                            string logoutRequest = await ClientAuthService.Logout();
                            if (logoutRequest == "success")
                            {
                                // The state is read again after logout and the result discarded;
                                // navigation to /login follows only when logout reports success.
                                await AuthStateProvider.GetAuthenticationStateAsync();
                                NavigationManager.NavigateToLogin("/login");
                            }
                        }

                        // Roles are compared as enum member names in text, e.g. a claim value of
                        // WAREHOUSE_ADMIN equals UserRoles.WAREHOUSE_ADMIN.ToString().
                        if (role == UserRoles.POWERUSER.ToString() || role == UserRoles.CUSTOMER.ToString() || role == UserRoles.WAREHOUSE_ADMIN.ToString())
                        {
                            string logoutRequest = await ClientAuthService.Logout();
                            if (logoutRequest == "success")
                            {
                                await AuthStateProvider.GetAuthenticationStateAsync();
                                NavigationManager.NavigateToLogin("/login");
                            }
                        }
                    }
                }
                else
                {
                    string logoutRequest = await ClientAuthService.Logout();
                    if (logoutRequest == "success")
                    {
                        await AuthStateProvider.GetAuthenticationStateAsync();
                        NavigationManager.NavigateToLogin("/login");
                    }
                }
            }
            isCheckingToken = false;
        }
    }
}
