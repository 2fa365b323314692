/*
 * Tests sign-in with bUnit: an anonymous render of the app redirects to the login page, and the
 * CLogin form either signs in the seeded power user, who lands on the root with the POWERUSER
 * role, or refuses a wrong password and stays on the login page. NavigationWait adds a polling
 * wait on the test NavigationManager's uri that throws on timeout.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using PelriRa.Client;
using PelriRa.Client.Components.Auth;

namespace PelriRa.Tests;

public class SignInTests : AppTestContext
{
    [Fact]
    public void A_visitor_who_is_not_signed_in_is_sent_to_the_sign_in_page()
    {
        // Rendering the whole app with no user signed in triggers the redirect.
        Render<App>();

        Navigation.WaitFor(() => Navigation.Uri == "http://localhost/login");
    }

    [Fact]
    public async Task A_seeded_user_signs_in_with_the_right_password_and_lands_on_the_dashboard()
    {
        // The login component is rendered directly, so the uri is set to the login page first to
        // match where it would normally be shown.
        Navigation.NavigateTo("/login");
        var login = Render<CLogin>();
        login.FindAll("input")[0].Change("power@pelrira.test");
        login.FindAll("input")[1].Change("Admin123!");
        login.Find("form").Submit();

        Navigation.WaitFor(() => Navigation.Uri == "http://localhost/");
        // The role is read from the same AuthenticationStateProvider the app uses, so it reflects
        // what the sign-in stored.
        var state = await Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        Assert.True(state.User.IsInRole("POWERUSER"));
    }

    [Fact]
    public void A_wrong_password_is_refused_with_a_message()
    {
        Navigation.NavigateTo("/login");
        var login = Render<CLogin>();
        login.FindAll("input")[0].Change("power@pelrira.test");
        login.FindAll("input")[1].Change("wrong");
        login.Find("form").Submit();

        login.WaitForAssertion(() => Assert.Contains("Invalid email or password", Messages));
        // The failed sign-in leaves the uri on the login page.
        Assert.Equal("http://localhost/login", Navigation.Uri);
    }
}

/// <summary>
/// Polls the condition every 20 ms for up to 10 seconds and throws a TimeoutException naming the
/// current uri; the NavigationManager argument is used only for that message.
/// </summary>
internal static class NavigationWait
{
    public static void WaitFor(this Microsoft.AspNetCore.Components.NavigationManager navigation, Func<bool> condition)
    {
        var until = DateTime.Now.AddSeconds(10);
        while (!condition())
        {
            if (DateTime.Now > until) throw new TimeoutException($"Still at {navigation.Uri}");
            Thread.Sleep(20);
        }
    }
}
