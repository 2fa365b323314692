using AngleSharp.Dom;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using PelriRa.Client.Components.Auth;
using PelriRa.Client.Layout;

namespace PelriRa.Tests;

/// <summary>
/// Runs each account flow through the rendered page, then checks the result in Store and in the
/// messages the page showed.
/// </summary>
public class AccountTests : AppTestContext
{
    // The machine may be busy: the server's answers get more than bUnit's default second.
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    // ---- register ----

    private IRenderedComponent<CRegister> FillRegisterForm(string email)
    {
        // MudDatePicker needs a MudPopoverProvider in the same test context, so one is rendered
        // before the form.
        Render<MudPopoverProvider>();
        var form = Render<CRegister>();
        // Values are typed into the form's inputs by position, so their order must follow the
        // form's. The password appears twice because the second box is its confirmation.
        var values = new[] { email, "Franchise1!", "Franchise1!", "Liza", "Lim", "3 Bonifacio St", "Taguig", "NCR", "09171234567", "BGC Branch", "7 High St", "Taguig" };
        var inputs = form.FindAll("input");
        for (var i = 0; i < values.Length; i++) inputs[i].Input(values[i]);
        var picker = form.FindComponent<MudDatePicker>();
        // The date is set through the picker's DateChanged on the renderer's dispatcher. The first
        // test expects this exact date back as the branch's StartOfContract.
        form.InvokeAsync(() => picker.Instance.DateChanged.InvokeAsync(new DateTime(2025, 1, 15)));
        return form;
    }

    [Fact]
    public async Task A_new_franchisee_is_registered_with_a_first_branch_and_signs_in()
    {
        // The form is filled by a signed-in power user. On success it moves on to /all-users.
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
        var branches = Store.Branches.Count;
        // The email is in upper case on purpose. The seeded power@ account must still count as
        // taken, so the check ignores case.
        var form = FillRegisterForm("POWER@pelrira.test");
        form.FindAll("button").Single(button => button.TextContent == "REGISTER").Click();

        form.WaitForAssertion(() => Assert.Contains("Email is already in use", Messages), Wait);
        Assert.DoesNotContain("User Registered Successfully", Messages);
        // A refused registration must not leave a branch behind.
        Assert.Equal(branches, Store.Branches.Count);
    }

    [Fact]
    public void Registering_with_a_required_field_empty_sends_nothing()
    {
        // No sign-in here: the empty email is caught before anything is sent, so the user count
        // must not change.
        var users = Store.Users.Count;
        var form = FillRegisterForm("");
        form.FindAll("button").Single(button => button.TextContent == "REGISTER").Click();

        form.WaitForAssertion(() => Assert.Contains("Please fill in every required field.", Messages), Wait);
        Assert.Equal(users, Store.Users.Count);
    }

    // ---- forgot password ----

    private IRenderedComponent<CForgotPass> AskForCode(string email)
    {
        var form = Render<CForgotPass>();
        form.Find("input").Input(email);
        form.FindAll("button").Single(button => button.TextContent == "SEND CODE").Click();
        // Waiting for this message means the code has been issued and stored before the caller
        // reads it.
        form.WaitForAssertion(() => Assert.Contains("Verification code sent", Messages), Wait);
        return form;
    }

    [Fact]
    public async Task A_password_is_reset_with_the_code_from_the_log_and_the_new_one_signs_in()
    {
        var form = AskForCode("employee@pelrira.test");
        // The test reads the issued code from the store instead of from anything sent to the user.
        var code = Store.VerificationCodes["employee@pelrira.test"].Code;
        // The VERIFY step appears only after sending, so the test waits for its button before
        // typing.
        form.WaitForAssertion(() => form.FindAll("button").Single(button => button.TextContent == "VERIFY"), Wait);
        form.Find("input").Input(code);
        form.FindAll("button").Single(button => button.TextContent == "VERIFY").Click();

        // The reset step has exactly two inputs: the new password and its confirmation.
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
        // Whichever of two fixed codes was not issued is used, so the code typed is never the
        // right one.
        form.Find("input").Input(code == "123456" ? "654321" : "123456");
        form.FindAll("button").Single(button => button.TextContent == "VERIFY").Click();

        form.WaitForAssertion(() => Assert.Contains("Invalid or expired verification code", Messages), Wait);
        // The form must still be on the code step.
        Assert.Single(form.FindAll("button"), button => button.TextContent == "VERIFY");
    }

    [Fact]
    public void A_code_is_sent_only_to_an_email_that_has_an_account()
    {
        var form = Render<CForgotPass>();
        form.Find("input").Input("nobody@pelrira.test");
        form.FindAll("button").Single(button => button.TextContent == "SEND CODE").Click();

        form.WaitForAssertion(() => Assert.Contains("No account uses this email", Messages), Wait);
        // This assumes each test starts with no codes, so any entry here would come from the
        // unknown email.
        Assert.Empty(Store.VerificationCodes);
    }

    // ---- the signed-in user's settings, opened from the right-hand menu ----

    private IRenderedComponent<IComponent> OpenFromSettings(string link)
    {
        // The providers and NavMenuRight share one render tree, so a dialog opened from the menu
        // appears in this markup.
        var page = Render(builder =>
        {
            builder.OpenComponent<MudPopoverProvider>(0);
            builder.CloseComponent();
            builder.OpenComponent<MudDialogProvider>(1);
            builder.CloseComponent();
            builder.OpenComponent<NavMenuRight>(2);
            builder.CloseComponent();
        });
        // Menu items are matched by anchors or by MudNavLink markup and by their trimmed text.
        page.FindAll("a, .mud-nav-link").First(item => item.TextContent.Trim() == link).Click();
        return page;
    }

    [Fact]
    public async Task The_signed_in_user_changes_the_password_in_the_dialog()
    {
        await SignInAsWarehouseAdmin();
        var page = OpenFromSettings("Change Password");

        page.WaitForAssertion(() => Assert.Contains("CHANGE PASSWORD", page.Markup), Wait);
        // The dialog's inputs are in order: current password, new password, confirmation.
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
        // The stored password is still the seeded one.
        Assert.Equal("Admin123!", Store.FindUser("whadmin@pelrira.test").Password);
    }

    [Fact]
    public async Task The_signed_in_user_edits_the_profile_and_uploads_an_avatar_that_the_menu_then_shows()
    {
        await SignInAsEmployee();
        var page = OpenFromSettings("Edit Profile");

        // The test waits until the dialog is filled with the user's current details before editing
        // the first name.
        page.WaitForAssertion(() => Assert.Contains(page.FindAll(".mud-dialog input"), input => input.GetAttribute("value") == "Emil"), Wait);
        page.FindAll(".mud-dialog input").First(input => input.GetAttribute("value") == "Emil").Input("Emilio");
        var image = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
        // Two images picked at once: the first becomes the avatar.
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(image, "me.png", null, "image/png"), InputFileContent.CreateFromBinary(new byte[] { 9 }, "other.png", null, "image/png"));
        page.FindAll(".mud-dialog button").Single(button => button.TextContent.Trim() == "UPDATE").Click();

        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".mud-dialog")), Wait);
        var details = Store.FindUser("employee@pelrira.test").Details;
        Assert.Equal("Emilio", details.UserFirstName);
        // The avatar URL must serve exactly the bytes of the first file picked.
        Assert.Equal(image, await Server.CreateClient().GetByteArrayAsync(details.Avatar));
        var menu = Render<NavMenuRight>();
        // A menu rendered afterwards must show the new avatar URL.
        menu.WaitForAssertion(() => Assert.Equal(details.Avatar, menu.Find(".mud-avatar img").GetAttribute("src")), Wait);

        // A file that is not an image is refused and never uploaded as the avatar.
        page.FindAll("a, .mud-nav-link").First(item => item.TextContent.Trim() == "Edit Profile").Click();
        // Uploading is retried inside WaitForAssertion until the reopened dialog's InputFile
        // exists.
        page.WaitForAssertion(() => page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("notes", "notes.pdf", null, "application/pdf")), Wait);
        Assert.Contains("Please upload a valid image.", Messages);
        page.FindAll(".mud-dialog button").Single(button => button.TextContent.Trim() == "UPDATE").Click();
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".mud-dialog")), Wait);
        // After the refused file, UPDATE leaves the avatar that was set earlier.
        Assert.Equal(image, await Server.CreateClient().GetByteArrayAsync(Store.FindUser("employee@pelrira.test").Details.Avatar));
    }

    // ---- the role menus ----

    [Fact]
    public async Task Each_role_menu_links_only_pages_the_role_may_open_and_every_page_is_linked_for_an_allowed_role()
    {
        // Routes without a parameter; the single-* forms are opened from their lists' buttons, the
        // sign-in pages from each other.
        var pages = typeof(NavMenu).Assembly.GetTypes()
            .SelectMany(type => type.GetCustomAttributes(typeof(RouteAttribute), false).Cast<RouteAttribute>()
                .Select(route => (route.Template, Authorize: type.GetCustomAttributes(typeof(AuthorizeAttribute), true).Cast<AuthorizeAttribute>().FirstOrDefault())))
            .Where(page => !page.Template.Contains('{'))
            .ToDictionary(page => page.Template.ToLowerInvariant(), page => page.Authorize);
        // The route admits more roles than the page shows anything to.
        pages["/reports"] = new AuthorizeAttribute { Roles = "POWERUSER" };
        // Menu links found in an allowed role's menu count as linked.
        var linked = new HashSet<string>();
        var wrong = new List<string>();
        // These are the seeded accounts, one for each role.
        foreach (var (email, password, role) in new[] { ("power@pelrira.test", "Admin123!", "POWERUSER"), ("whadmin@pelrira.test", "Admin123!", "WAREHOUSE_ADMIN"), ("employee@pelrira.test", "Employee123!", "WAREHOUSE_EMPLOYEE") })
        {
            await SignIn(email, password);
            var menu = Render<NavMenu>();
            // The test waits until the menu shows the role's name, so links from a previous
            // sign-in are not counted.
            menu.WaitForAssertion(() => Assert.Contains(role, menu.Markup), Wait);
            // Hrefs are lowercased to match the route keys, which were lowercased too.
            foreach (var href in menu.FindAll("a[href]").Select(link => link.GetAttribute("href").ToLowerInvariant()))
            {
                // A page with no Authorize attribute, or with no Roles on it, is open to every
                // role. Role names are otherwise compared exactly, after splitting on commas and
                // trimming.
                if (!pages.TryGetValue(href, out var authorize)) wrong.Add($"{role} -> {href}: no such page");
                else if (authorize?.Roles != null && !authorize.Roles.Split(',').Select(name => name.Trim()).Contains(role)) wrong.Add($"{role} -> {href}: not allowed");
                else linked.Add(href);
            }
        }
        // Single-* forms and the sign-in pages are opened from other pages, so they need no menu
        // link.
        var unlinked = pages.Keys.Where(page => !page.StartsWith("/single-") && page is not "/login" and not "/register" and not "/forgot-password").Except(linked);
        var problems = wrong.Concat(unlinked.Select(page => $"{page}: in no allowed role's menu")).ToList();
        // Every problem is collected into one failure message instead of stopping at the first.
        Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
    }
}
