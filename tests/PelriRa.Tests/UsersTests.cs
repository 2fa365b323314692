/*
 * Tests the power user's user, franchisee, warehouse staff and branch pages with bUnit against the
 * seeded store. Open signs in, renders the MudBlazor popover and dialog providers and waits until
 * the page shows at least one table row, so tests can count rows right away. Account toggles, new
 * branches and sales totals are checked both on screen and in Store, the shared in-memory data the
 * pages read and write. Until polls for changes that happen outside a render, and AddBranch fills
 * and confirms the new-branch dialog.
 */
using AngleSharp.Dom;
using MudBlazor;
using PelriRa.Client.Components.Auth;
using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Pages.Branches;
using PelriRa.Client.Pages.MasterUser;

namespace PelriRa.Tests;

/// <summary>
/// The power user's user, franchisee, warehouse staff and branch pages, on the seeded franchisees
/// Carla Mendoza (branch PelriRa Makati), Jonas Villanueva (PelriRa Quezon City) and Mae Dela Cruz
/// (PelriRa Cebu and PelriRa Davao).
/// </summary>
public class UsersTests : AppTestContext
{
    /// <summary>
    /// Id of one seeded user; CarlaIsActive parses it to look up that user in the store.
    /// </summary>
    private const string Carla = "7d3f1c2a-2222-4a7e-9c55-000000000011";

        /// <summary>
        /// Dialog host kept so tests can find the confirm, branch and details dialogs.
        /// </summary>
        private IRenderedComponent<MudDialogProvider> dialogs;


    /// <summary>
    /// Unlike the product tests' version, this one takes no parameters and waits until the table
    /// has at least one row before returning.
    /// </summary>
    private async Task<IRenderedComponent<TPage>> Open<TPage>() where TPage : Microsoft.AspNetCore.Components.IComponent
    {
        await SignInAsPowerUser();
        Render<MudPopoverProvider>();
        dialogs = Render<MudDialogProvider>();
        var page = Render<TPage>();
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("tbody tr")));
        return page;
    }

    private static IElement Row<T>(IRenderedComponent<T> page, string text) where T : Microsoft.AspNetCore.Components.IComponent =>
        page.FindAll("tbody tr").Single(row => row.TextContent.Contains(text));

    private static void Click<T>(IRenderedComponent<T> component, string text) where T : Microsoft.AspNetCore.Components.IComponent =>
        component.WaitForElements("button").First(button => button.TextContent.Trim() == text).Click();

    /// <summary>
    /// For what shows outside the page's own renders (the snackbar, the store).
    /// </summary>
    private static void Until(Func<bool> condition)
    {
        // Polls every 20 ms up to DefaultWaitTimeout, then asserts the condition once more so a
        // timeout fails the test.
        var until = DateTime.Now + DefaultWaitTimeout;
        while (!condition() && DateTime.Now < until) Thread.Sleep(20);
        Assert.True(condition());
    }

    /// <summary>
    /// Reads the live store on every access, so each use sees the latest saved state.
    /// </summary>
    private bool CarlaIsActive => Store.Users.Single(user => user.Id == Guid.Parse(Carla)).Details.User.IsActive;

    [Fact]
    public async Task The_user_list_finds_a_user_whose_account_is_disabled_and_enabled_again()
    {
        var page = await Open<AllMasterUsers>();
        // Six seeded users show, all on one page.
        Assert.Equal(6, page.FindAll("tbody tr").Count);

        // The search ignores case, so "carla" narrows the list to one row.
        page.FindAll("input")[0].Change("carla");
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tbody tr")));
        Click(page, "DISABLE");
        Click(dialogs, "Yes");
        page.WaitForAssertion(() => Assert.Contains("ENABLE", Row(page, "Carla").TextContent));
        Assert.False(CarlaIsActive);
        Assert.Contains("Account Successfully Disabled", Messages);

        Click(page, "ENABLE");
        Click(dialogs, "Yes");
        page.WaitForAssertion(() => Assert.Contains("DISABLE", Row(page, "Carla").TextContent));
        Assert.True(CarlaIsActive);
    }

    /// <summary>
    /// Each list page is tried with a search text, "nobody" being the text used for the two
    /// warehouse lists.
    /// </summary>
    [Theory]
    [InlineData(typeof(AllMasterUsers), "carla")]
    [InlineData(typeof(AllFranchisees), "mendoza")]
    [InlineData(typeof(AllWHAdmin), "nobody")]
    [InlineData(typeof(AllWHEmployee), "nobody")]
    public async Task A_list_is_drawn_before_its_script_and_keeps_a_search_when_paged_or_resized(Type list, string text)
    {
        await SignInAsPowerUser();
        Render<MudPopoverProvider>();
        await OpenSearchAndPage(list, text);
    }

    [Fact]
    public async Task An_account_changes_only_after_the_confirm()
    {
        var page = await Open<AllMasterUsers>();

        // The first button in the row is the enable or disable toggle.
        Row(page, "Carla").QuerySelector("button").Click();
        Click(dialogs, "Cancel");
        dialogs.WaitForAssertion(() => Assert.Empty(dialogs.FindAll("button")));

        Assert.True(CarlaIsActive);
        Assert.Contains("DISABLE", Row(page, "Carla").TextContent);
        // A cancelled confirm leaves the account, the button text and the messages unchanged.
        Assert.DoesNotContain("Account Successfully Disabled", Messages);
    }

    [Fact]
    public async Task A_disabled_user_is_refused_at_sign_in_with_the_message_the_login_answers()
    {
        var page = await Open<AllMasterUsers>();
        Row(page, "Carla").QuerySelector("button").Click();
        Click(dialogs, "Yes");
        // The store changes after the dialog closes, hence the poll.
        Until(() => !CarlaIsActive);

        Navigation.NavigateTo("/login");
        var login = Render<CLogin>();
        login.FindAll("input")[0].Change("carla.mendoza@pelrira.test");
        login.FindAll("input")[1].Change("Franchise123!");
        // The disabled user's correct credentials are refused with the message the login returns,
        // and the page stays on login.
        login.Find("form").Submit();

        login.WaitForAssertion(() => Assert.Contains("Your account is disabled", Messages));
        Assert.Equal("http://localhost/login", Navigation.Uri);
    }

    [Fact]
    public async Task A_franchisee_gets_a_second_branch_and_shows_both()
    {
        var page = await Open<AllFranchisees>();
        // Three seeded franchisees; the search narrows them to one.
        Assert.Equal(3, page.FindAll("tbody tr").Count);
        page.FindAll("input")[0].Change("mendoza");
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tbody tr")));

        AddBranch(page, "PelriRa Taguig");
        Until(() => Messages.Contains("Branch Created Successfully"));

        // Closes the branch dialog through its close button on the renderer's dispatcher, so the
        // details dialog opened next is the only one shown.
        await dialogs.InvokeAsync(() => dialogs.Find("[aria-label='Close dialog']").Click());
        // Clicking the name cell opens the owner's details, which must list the new branch and the
        // existing one but no other franchisee's branch.
        await page.InvokeAsync(() => Row(page, "Carla").QuerySelector("td[data-title=Name]").Click());
        dialogs.WaitForAssertion(() => Assert.Contains("PelriRa Taguig", dialogs.Markup));
        Assert.Contains("PelriRa Makati", dialogs.Markup);
        Assert.DoesNotContain("PelriRa Cebu", dialogs.Markup);
    }

    [Fact]
    public async Task A_branch_name_in_use_is_refused_with_its_message()
    {
        var page = await Open<AllFranchisees>();

        // The lowercase form of an existing branch name is refused, so the in-use check ignores
        // case and the store keeps its four branches.
        AddBranch(page, "pelrira cebu", "Carla");

        Until(() => Messages.Contains("Branch Name is already in use."));
        Assert.Equal(4, Store.Branches.Count);
    }

    private void AddBranch(IRenderedComponent<AllFranchisees> page, string name, string owner = "Carla")
    {
        // The first button in the owner's row opens the new-branch dialog; its first three inputs
        // take the name, street and city.
        Row(page, owner).QuerySelector("button").Click();
        var inputs = dialogs.WaitForElements("input");
        inputs[0].Change(name);
        inputs[1].Change("7 Market St");
        inputs[2].Change("Taguig");
        var picker = dialogs.FindComponent<MudDatePicker>();
        // The date is set through the picker's DateChanged rather than its calendar.
        picker.InvokeAsync(() => picker.Instance.DateChanged.InvokeAsync(DateTime.Today));
        Click(dialogs, "SUBMIT");
        // SUBMIT asks for confirmation, and Yes confirms it.
        Click(dialogs, "Yes");
    }

    [Fact]
    public async Task The_warehouse_lists_show_the_users_who_sign_in_with_those_roles_and_their_pins()
    {
        var admins = await Open<AllWHAdmin>();
        // Each warehouse list shows its user's pin in that user's row, and the admin list has one
        // row.
        Assert.Contains("2468", Row(admins, "Ward Santos").TextContent);
        Assert.Single(admins.FindAll("tbody tr"));

        var employees = Render<AllWHEmployee>();
        employees.WaitForAssertion(() => Assert.Contains("1357", Row(employees, "Emil Cruz").TextContent));
        // Searching the employee list for the admin's name finds nothing, so each list shows only
        // users with its own role.
        employees.FindAll("input")[0].Change("ward");
        employees.WaitForAssertion(() => Assert.Contains("No results found", employees.Markup));
    }

    [Fact]
    public async Task The_branch_page_shows_a_chosen_branchs_cards_and_report_and_a_branchs_owner()
    {
        // The paging script is left without an answer: the rows must not wait for it.
        JSInterop.SetupVoid("TablePaginate");
        var page = await Open<AllBranches>();
        Assert.Equal(4, page.FindAll("tbody tr").Count);
        // The fab button with no branch chosen is refused with a message.
        page.Find("button.mud-fab").Click();
        page.WaitForAssertion(() => Assert.Contains("Please select a branch.", Messages));

        var branches = page.FindComponent<MudSelect<string>>();
        await branches.InvokeAsync(() => branches.Instance.ValueChanged.InvokeAsync("PelriRa Makati"));
        page.Find("button.mud-fab").Click();
        // Today's total for branch 1 is the sum of Subtotal minus Discount over its sales since
        // midnight, formatted with N2 (two decimals, with group separators per the current
        // culture) to match the card.
        var today = Store.Sales.Where(sale => sale.BranchId == 1 && sale.Date >= DateTime.Today).Sum(sale => sale.Subtotal - sale.Discount);
        page.WaitForAssertion(() => Assert.Contains(string.Format("{0:N2}", today), page.Markup));
        Click(page, "VIEW");
        // The report dialog opened by VIEW carries the chosen branch's name in its branchName
        // field.
        dialogs.WaitForAssertion(() => Assert.Equal("PelriRa Makati", dialogs.FindComponent<SalesReportDialog>().Instance.branchName));

        page.Find(".search-input input").Change("davao");
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tbody tr")));
        // Clicking a branch's name cell opens its owner's details, including the owner's name and
        // region.
        Row(page, "PelriRa Davao").QuerySelector("td[data-title=Name]").Click();
        dialogs.WaitForAssertion(() => Assert.Contains("Dela Cruz", dialogs.Markup));
        Assert.Contains("Central Visayas", dialogs.Markup);
    }

    [Fact]
    public async Task A_last_order_outside_this_month_is_red_and_a_branch_without_orders_says_so()
    {
        // Each branch id gets one case: branch 4 has no orders, branch 1 ordered now, and branch 2
        // last ordered two months ago.
        Store.Orders.RemoveAll(order => order.BranchId == 4);
        Store.Orders.Where(order => order.BranchId == 1).ToList().ForEach(order => order.Created = DateTime.Now);
        Store.Orders.Where(order => order.BranchId == 2).ToList().ForEach(order => order.Created = DateTime.Now.AddMonths(-2));

        var page = await Open<AllBranches>();

        // A last order in the current month leaves the cell unstyled, an older one is shown in
        // red, and a branch with no orders shows a text in its place.
        Assert.Null(Row(page, "PelriRa Makati").QuerySelector("td[data-title=LDO] span").GetAttribute("style"));
        Assert.Contains("#FF4F4F", Row(page, "PelriRa Quezon City").QuerySelector("td[data-title=LDO] span").GetAttribute("style"));
        Assert.Contains("No Orders Yet", Row(page, "PelriRa Davao").TextContent);
    }
}
