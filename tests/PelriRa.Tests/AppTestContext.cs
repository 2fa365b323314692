using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using PelriRa.Client;
using PelriRa.Client.Services.ClientAuthService;
using PelriRa.Server;

namespace PelriRa.Tests;

/// <summary>
/// Renders the client's components with the program's own registrations, talking to the stand-in
/// server in-process; every test gets a fresh server and store.
/// </summary>
public abstract class AppTestContext : BunitContext
{
    protected readonly WebApplicationFactory<ServiceHub> Server = new();

    protected AppTestContext()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        ClientServices.Add(Services, "http://localhost/");

        // The browser's fetch and WebSocket are replaced by the in-process server's handler.
        Services.AddScoped(_ => Server.CreateClient());
        Services.AddScoped(_ => new HubConnectionBuilder()
            .WithUrl("http://localhost/serviceHub", options =>
            {
                options.HttpMessageHandlerFactory = _ => Server.Server.CreateHandler();
                options.Transports = HttpTransportType.LongPolling;
            })
            .Build());
        // App supplies the authentication state to the pages; a page rendered alone gets it here.
        Services.AddCascadingAuthenticationState();
        // bUnit's placeholder authorization service comes before the program's AddAuthorizationCore,
        // which adds the real one only when none is there; AuthorizeView needs the real one.
        Services.AddTransient<IAuthorizationService, DefaultAuthorizationService>();
        Services.AddTransient<IAuthorizationPolicyProvider, DefaultAuthorizationPolicyProvider>();
        // The in-process server can be slow to answer on a busy machine.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
    }

    protected Store Store => Server.Services.GetRequiredService<Store>();

    protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    protected IEnumerable<string> Messages => Services.GetRequiredService<ISnackbar>().ShownSnackbars.Select(snackbar => snackbar.Message);

    /// <summary>
    /// Signs in through the client's own auth service, as CLogin does.
    /// </summary>
    protected async Task SignIn(string email, string password)
    {
        var result = await Services.GetRequiredService<IClientAuthService>().LoginAsync(new() { Email = email, Password = password });
        Assert.Equal("success", result);
        await Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
    }

    protected Task SignInAsPowerUser() => SignIn("power@pelrira.test", "Admin123!");

    protected Task SignInAsWarehouseAdmin() => SignIn("whadmin@pelrira.test", "Admin123!");

    protected Task SignInAsEmployee() => SignIn("employee@pelrira.test", "Employee123!");

    /// <summary>
    /// Opens a list page with its TablePaginate call held: the table is drawn before the script
    /// runs. Then searches the page for the text, changes its page size and moves to its first
    /// page: the rows stay the ones the search found.
    /// </summary>
    protected async Task OpenSearchAndPage(Type list, string text)
    {
        var script = JSInterop.SetupVoid("TablePaginate");
        var page = Render(builder => { builder.OpenComponent(0, list); builder.CloseComponent(); });
        string Rows() => string.Join("|", page.FindAll("tbody tr").Select(row => row.TextContent));
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("tbody tr")));
        await page.InvokeAsync(() => Assert.Single(script.Invocations));
        await page.InvokeAsync(script.SetVoidResult);
        var all = Rows();
        page.FindComponents<MudTextField<string>>().Single(field => field.Instance.Label == "Search").Find("input").Change(text);
        page.WaitForAssertion(() => Assert.True(Rows() != all && Rows() != ""));
        var found = Rows();

        await page.InvokeAsync(() => page.FindComponent<MudSelect<int>>().Instance.ValueChanged.InvokeAsync(20));
        page.WaitForAssertion(() => Assert.Equal(found, Rows()));
        await page.InvokeAsync(() => page.FindComponent<MudPagination>().Instance.SelectedChanged.InvokeAsync(1));
        page.WaitForAssertion(() => Assert.Equal(found, Rows()));
    }

    /// <summary>
    /// MudBlazor's services dispose only asynchronously, so the synchronous dispose goes through
    /// DisposeAsync.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!disposing) return;
        DisposeAsync().AsTask().GetAwaiter().GetResult();
        Server.Dispose();
    }
}
