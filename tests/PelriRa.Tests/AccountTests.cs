using AngleSharp.Dom;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using PelriRa.Client.Components.Auth;
using PelriRa.Client.Layout;

namespace PelriRa.Tests;

public class AccountTests : AppTestContext
{
    // The machine may be busy: the server's answers get more than bUnit's default second.
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    // ---- register ----

    private IRenderedComponent<CRegister> FillRegisterForm(string email)
    {
        Render<MudPopoverProvider>();
        var form = Render<CRegister>();
        var values = new[] { email, "Franchise1!", "Franchise1!", "Liza", "Lim", "3 Bonifacio St", "Taguig", "NCR", "09171234567", "BGC Branch", "7 High St", "Taguig" };
        var inputs = form.FindAll("input");
        for (var i = 0; i < values.Length; i++) inputs[i].Input(values[i]);
        var picker = form.FindComponent<MudDatePicker>();
        form.InvokeAsync(() => picker.Instance.DateChanged.InvokeAsync(new DateTime(2025, 1, 15)));
        return form;
    }

    [Fact]
    public async Task A_new_franchisee_is_registered_with_a_first_branch_and_signs_in()
    {
        await SignInAsPowerUser();
        var form = FillRegisterForm("liza@pelrira.test");
        form.FindAll("button").Single(button => button.TextContent == "REGISTER").Click();

        Navigation.WaitFor(() => Navigation.Uri == "http://localhost/all-users");
        Assert.Contains("User Registered Successfully", Messages);
        var branch = Store.Branches.Single(branch => branch.BranchName == "BGC Branch");
        Assert.Equal("liza@pelrira.test", branch.Franchisee.UserDetails.User.Email);
        Assert.Equal(new DateTime(2025, 1, 15), branch.StartOfContract);
        await SignIn("liza@pelrira.test", "Franchise1!");
    }

    [Fact]
    public async Task Registering_a_taken_email_shows_the_server_message_and_stays()
    {
        await SignInAsPowerUser();
        var form = FillRegisterForm("POWER@pelrira.test");
        form.FindAll("button").Single(button => button.TextContent == "REGISTER").Click();

        form.WaitForAssertion(() => Assert.Contains("Email is already in use", Messages), Wait);
        Assert.DoesNotContain("User Registered Successfully", Messages);
        Assert.Empty(Store.Branches);
    }

    [Fact]
    public void Registering_with_a_required_field_empty_sends_nothing()
    {
        var form = FillRegisterForm("");
        form.FindAll("button").Single(button => button.TextContent == "REGISTER").Click();

        form.WaitForAssertion(() => Assert.Contains("Please fill in every required field.", Messages), Wait);
        Assert.Equal(3, Store.Users.Count);
    }

    // ---- forgot password ----

    private IRenderedComponent<CForgotPass> AskForCode(string email)
    {
        var form = Render<CForgotPass>();
        form.Find("input").Input(email);
        form.FindAll("button").Single(button => button.TextContent == "SEND CODE").Click();
        form.WaitForAssertion(() => Assert.Contains("Verification code sent", Messages), Wait);
        return form;
    }

    [Fact]
    public async Task A_password_is_reset_with_the_code_from_the_log_and_the_new_one_signs_in()
    {
        var form = AskForCode("employee@pelrira.test");
        var code = Store.VerificationCodes["employee@pelrira.test"].Code;
        form.Find("input").Input(code);
        form.FindAll("button").Single(button => button.TextContent == "VERIFY").Click();

        form.WaitForAssertion(() => Assert.Equal(2, form.FindAll("input").Count), Wait);
        form.FindAll("input")[0].Input("Fresh456!");
        form.FindAll("input")[1].Input("Fresh456!");
        form.FindAll("button").Single(button => button.TextContent == "RESET PASSWORD").Click();

        Navigation.WaitFor(() => Navigation.Uri == "http://localhost/login");
        await SignIn("employee@pelrira.test", "Fresh456!");
    }

    [Fact]
    public void A_wrong_code_is_refused_and_the_form_stays_on_the_code_step()
    {
        var form = AskForCode("employee@pelrira.test");
        var code = Store.VerificationCodes["employee@pelrira.test"].Code;
        form.Find("input").Input(code == "123456" ? "654321" : "123456");
        form.FindAll("button").Single(button => button.TextContent == "VERIFY").Click();

        form.WaitForAssertion(() => Assert.Contains("Invalid or expired verification code", Messages), Wait);
        Assert.Single(form.FindAll("button"), button => button.TextContent == "VERIFY");
    }

    [Fact]
    public void A_code_is_sent_only_to_an_email_that_has_an_account()
    {
        var form = Render<CForgotPass>();
        form.Find("input").Input("nobody@pelrira.test");
        form.FindAll("button").Single(button => button.TextContent == "SEND CODE").Click();

        form.WaitForAssertion(() => Assert.Contains("No account uses this email", Messages), Wait);
        Assert.Empty(Store.VerificationCodes);
    }

    // ---- the signed-in user's settings, opened from the right-hand menu ----

    private IRenderedComponent<IComponent> OpenFromSettings(string link)
    {
        var page = Render(builder =>
        {
            builder.OpenComponent<MudPopoverProvider>(0);
            builder.CloseComponent();
            builder.OpenComponent<MudDialogProvider>(1);
            builder.CloseComponent();
            builder.OpenComponent<NavMenuRight>(2);
            builder.CloseComponent();
        });
        page.FindAll("a, .mud-nav-link").First(item => item.TextContent.Trim() == link).Click();
        return page;
    }

    [Fact]
    public async Task The_signed_in_user_changes_the_password_in_the_dialog()
    {
        await SignInAsWarehouseAdmin();
        var page = OpenFromSettings("Change Password");

        page.WaitForAssertion(() => Assert.Contains("CHANGE PASSWORD", page.Markup), Wait);
        var inputs = page.FindAll(".mud-dialog input");
        inputs[0].Change("Admin123!");
        inputs[1].Change("Changed789!");
        inputs[2].Change("Changed789!");
        page.Find(".mud-dialog form").Submit();

        page.WaitForAssertion(() => Assert.Contains("Password Changed Successfully", Messages), Wait);
        await SignIn("whadmin@pelrira.test", "Changed789!");
    }

    [Fact]
    public async Task A_wrong_current_password_is_refused_and_the_password_stays()
    {
        await SignInAsWarehouseAdmin();
        var page = OpenFromSettings("Change Password");

        page.WaitForAssertion(() => Assert.Contains("CHANGE PASSWORD", page.Markup), Wait);
        var inputs = page.FindAll(".mud-dialog input");
        inputs[0].Change("NotMine1!");
        inputs[1].Change("Changed789!");
        inputs[2].Change("Changed789!");
        page.Find(".mud-dialog form").Submit();

        page.WaitForAssertion(() => Assert.Contains("Current password is incorrect", Messages), Wait);
        Assert.Equal("Admin123!", Store.FindUser("whadmin@pelrira.test").Password);
    }
}
