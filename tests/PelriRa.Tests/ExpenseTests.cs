/*
 * Covers filing an expense with its receipt, the read-only view, the approval list with its
 * confirm dialog, the expense and petty cash lists, and the layout's petty cash balance. The tests
 * rely on the seeded Store of AppTestContext, as their assertions show: three expenses, of which
 * Id 3 is pending; two petty cash entries; and a balance of 5,749.50. Dialogs render in a
 * separately rendered MudDialogProvider, so clicks go to the page and answers go to the provider
 * through Answer. The last test also drives the server's HTTP API with a second client and watches
 * the layout follow.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Layout;
using PelriRa.Client.Pages.MasterExpense;
using PelriRa.Client.Pages.PettyCash;
using PelriRa.Shared.Enums;

namespace PelriRa.Tests;

/// <summary>
/// Expenses filed, listed and decided, and the petty cash they are paid from.
/// </summary>
public class ExpenseTests : AppTestContext
{
    private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

    /// <summary>
    /// xUnit builds the class once per test, so each test gets its own popover provider, rendered
    /// before any page whose selects and pickers need one.
    /// </summary>
    public ExpenseTests()
    {
        Render<MudPopoverProvider>();
    }

    [Fact]
    public async Task A_warehouse_admin_files_an_expense_with_its_receipt_and_it_waits_for_approval()
    {
        await SignInAsWarehouseAdmin();
        var page = Render<SingleMasterExpense>();

        FillExpense(page, receipt: true, amount: "450.75");
        // Category and tax type are set through their ValueChanged callbacks on the renderer's
        // dispatcher rather than through their popovers.
        await page.InvokeAsync(() => page.FindComponent<MudSelect<ExpenseCategories>>().Instance.ValueChanged.InvokeAsync(ExpenseCategories.Repairs));
        await page.InvokeAsync(() => page.FindComponent<MudRadioGroup<TaxType>>().Instance.ValueChanged.InvokeAsync(TaxType.NonVat));
        page.Find("form").Submit();

        page.WaitForAssertion(() => Assert.Contains("Expense Created Successfully", Messages));
        // Id 4 follows the three seeded expenses. CreatedBy is the signed-in warehouse admin's
        // name.
        var filed = Store.Expenses.Single(expense => expense.Id == 4);
        Assert.Equal((ApprovalStatus.Pending, "Ward Santos", 450.75m, "Aircon cleaning", "CoolAir Services", "OR-1001", ExpenseCategories.Repairs, TaxType.NonVat),
            (filed.ApprovalStatus, filed.CreatedBy, filed.Amount, filed.Description, filed.PaidCompany, filed.ReceiptNo, filed.ExpenseCategories, filed.TaxType));
        Assert.StartsWith("/uploads/", filed.ReceiptImage);

        // The form starts again empty: the next expense needs its own receipt.
        FillExpense(page, receipt: false, amount: "120");
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains("Receipt is required.", Messages));
        // Still 4: the second expense, without a receipt, was refused.
        Assert.Equal(4, Store.Expenses.Count);
    }

    [Theory]
    [InlineData(false, "150", "Receipt is required.")]
    [InlineData(true, "0", "Invalid amount value.")]
    public async Task The_page_refuses_an_expense_without_a_receipt_or_with_no_amount(bool receipt, string amount, string message)
    {
        await SignInAsWarehouseAdmin();
        var page = Render<SingleMasterExpense>();

        FillExpense(page, receipt, amount);
        page.Find("form").Submit();

        page.WaitForAssertion(() => Assert.Contains(message, Messages));
        // Either case leaves the three seeded expenses unchanged and the form still on the page.
        Assert.Equal(3, Store.Expenses.Count);
        Assert.NotEmpty(page.FindAll("form"));
    }

    [Fact]
    public async Task An_expense_opened_by_its_number_is_shown_read_only()
    {
        await SignInAsPowerUser();
        // Id 1 is a seeded expense, so the page opens it for viewing rather than as a new form.
        var page = Render<SingleMasterExpense>(parameters => parameters.Add(p => p.Id, 1));

        page.WaitForAssertion(() => Assert.Contains("Meralco", page.FindAll("input").Select(input => input.GetAttribute("value"))));
        // Every string field is read-only, and neither the submit button nor the file input is
        // rendered.
        Assert.All(page.FindComponents<MudTextField<string>>(), field => Assert.True(field.Instance.ReadOnly));
        Assert.Empty(page.FindComponents<SubmitEditButton>());
        Assert.Empty(page.FindComponents<InputFile>());
    }

    [Theory]
    [InlineData(true, "Expense Successfully Approved", ApprovalStatus.Approved)]
    [InlineData(false, "Expense Successfully Rejected", ApprovalStatus.Rejected)]
    public async Task The_power_user_decides_a_pending_expense_after_the_confirm_dialog(bool approve, string message, ApprovalStatus decided)
    {
        await SignInAsPowerUser();
        // Dialogs go to this provider, so confirm answers are clicked there, not on the page.
        var dialogs = Render<MudDialogProvider>();
        var page = Render<AllMasterExpenseApproval>();
        // Only expense 3 is pending, so the approval list holds one row.
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tbody tr")));
        Assert.Contains("Petron", page.Find("tbody tr").TextContent);

        if (approve) Approve(page);
        else page.FindComponent<RejectButton>().Find("button").Click();
        Answer(dialogs, "Yes");

        page.WaitForAssertion(() => Assert.Contains(message, Messages));
        Assert.Equal(decided, Store.Expenses.Single(expense => expense.Id == 3).ApprovalStatus);
        // Once decided, the expense leaves the list, which then shows its empty text.
        page.WaitForAssertion(() => Assert.Contains("No results found", page.Find("tbody").TextContent));
    }

    [Fact]
    public async Task A_decision_changes_nothing_when_cancelled_or_when_the_expense_is_no_longer_pending()
    {
        await SignInAsPowerUser();
        var dialogs = Render<MudDialogProvider>();
        var page = Render<AllMasterExpenseApproval>();
        page.WaitForAssertion(() => Assert.Single(page.FindComponents<ApproveButton>()));
        Assert.Single(page.FindComponents<RejectButton>());

        Approve(page);
        // Cancel must leave the pending status as it was.
        Answer(dialogs, "Cancel");
        Assert.Equal(ApprovalStatus.Pending, Store.Expenses.Single(expense => expense.Id == 3).ApprovalStatus);

        // Someone else rejects it while the list is open.
        Store.Expenses.Single(expense => expense.Id == 3).ApprovalStatus = ApprovalStatus.Rejected;
        Approve(page);
        // Confirmed after the status was changed under the list, the approval closes its dialog
        // without changing the status back or reporting success.
        Answer(dialogs, "Yes");

        page.WaitForAssertion(() => Assert.Empty(dialogs.FindAll(".mud-dialog")));
        Assert.Equal(ApprovalStatus.Rejected, Store.Expenses.Single(expense => expense.Id == 3).ApprovalStatus);
        Assert.DoesNotContain(Messages, text => text.StartsWith("Expense Successfully"));
    }

    [Fact]
    public async Task The_approval_list_searches_only_pending_expenses()
    {
        await SignInAsPowerUser();
        var page = Render<AllMasterExpenseApproval>();
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tbody tr")));

        // The first search matches only a non-pending expense, and the second matches the pending
        // one.
        Search(page, "meralco");
        page.WaitForAssertion(() => Assert.Contains("No results found", page.Find("tbody").TextContent));
        Search(page, "fuel");
        page.WaitForAssertion(() => Assert.Contains("Petron", page.Find("tbody").TextContent));
    }

    [Theory]
    [InlineData(typeof(AllMasterExpense), "Petron")]
    [InlineData(typeof(AllMasterExpenseApproval), "meralco")]
    [InlineData(typeof(AllPettyCash), "2000")]
    public async Task A_list_is_drawn_before_its_script_and_keeps_a_search_when_paged_or_resized(Type list, string text)
    {
        await SignInAsPowerUser();
        // OpenSearchAndPage from the base context gets the list type and a search text that
        // matches a row of that list.
        await OpenSearchAndPage(list, text);
    }

    [Fact]
    public async Task The_expense_list_shows_every_expense_with_its_status_and_filters_by_status()
    {
        await SignInAsPowerUser();
        var page = Render<AllMasterExpense>();
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll("tbody tr").Count));
        // Every seeded expense with its status chip, plus status boxes counting 3, 1, 1, 1, where
        // the first counts all rows.
        Assert.Equal(new[] { "Pending", "Rejected", "Approved" }, page.FindAll("tbody tr .mud-chip").Select(chip => chip.TextContent.Trim()));
        Assert.Equal(new[] { "3", "1", "1", "1" }, page.FindAll(".item-div .mud-typography-subtitle1").Select(count => count.TextContent.Trim()));

        // The third box filters to one row. A search for the pending expense then finds nothing
        // within that filter, and the first box brings it back.
        page.FindAll(".item-div")[2].Click();
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tbody tr")));
        Assert.Contains("Meralco", page.Find("tbody tr").TextContent);

        Search(page, "Petron");
        page.WaitForAssertion(() => Assert.Contains("No results found", page.Find("tbody").TextContent));
        page.FindAll(".item-div")[0].Click();
        Search(page, "Petron");
        page.WaitForAssertion(() => Assert.Contains("Petron", page.Find("tbody").TextContent));

        page.FindComponent<ViewButton>().Find("button").Click();
        // View goes to the single-expense page of expense 3.
        Navigation.WaitFor(() => Navigation.Uri == "http://localhost/single-expense/3");
    }

    [Fact]
    public async Task Cash_added_through_the_dialog_appears_in_the_petty_cash_list()
    {
        await SignInAsPowerUser();
        var dialogs = Render<MudDialogProvider>();
        var page = Render<AllPettyCash>();
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("tbody tr").Count));

        // Retries the click until the add button exists.
        page.WaitForAssertion(() => page.FindComponent<AddButton>().Find("button").Click());
        dialogs.WaitForElement(".mud-dialog input").Change("1500");
        // SUBMIT opens a confirm dialog, which the next line answers with Yes. Answer waits for
        // each button to appear.
        Answer(dialogs, "SUBMIT");
        Answer(dialogs, "Yes");

        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll("tbody tr").Count));
        // The new entry of 1,500.00 is listed first, with the signed-in power user's name.
        Assert.Contains("P 1,500.00", page.Find("tbody tr").TextContent);
        Assert.Contains("Paula Reyes", page.Find("tbody tr").TextContent);
        Assert.Contains("Petty Cash Added Successfully", Messages);
        // The next entry starts empty.
        page.FindComponent<AddButton>().Find("button").Click();
        // A second opening shows 0 in the amount input.
        Assert.Equal("0", dialogs.WaitForElement(".mud-dialog input").GetAttribute("value"));

        // Only one entry matches 2000.
        Search(page, "2000");
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tbody tr")));
    }

    [Fact]
    public async Task The_cash_dialog_closes_as_ok_once_the_cash_is_added()
    {
        await SignInAsPowerUser();
        var dialogs = Render<MudDialogProvider>();
        // Opens the dialog straight through IDialogService on the provider's dispatcher, keeping
        // its reference so the result can be read.
        var dialog = await dialogs.InvokeAsync(() => Services.GetRequiredService<IDialogService>().ShowAsync<SinglePettyCash>(""));

        dialogs.WaitForElement(".mud-dialog input").Change("1500");
        Answer(dialogs, "SUBMIT");
        Answer(dialogs, "Yes");

        // WaitAsync bounds the wait by DefaultWaitTimeout, so a dialog that never closes fails the
        // test instead of hanging it.
        Assert.False((await dialog.Result.WaitAsync(DefaultWaitTimeout)).Canceled);
        Assert.Equal(3, Store.PettyCash.Count);
    }

    [Fact]
    public async Task No_cash_is_added_with_an_amount_of_zero()
    {
        await SignInAsPowerUser();
        var dialogs = Render<MudDialogProvider>();
        var page = Render<AllPettyCash>();
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("tbody tr").Count));

        page.WaitForAssertion(() => page.FindComponent<AddButton>().Find("button").Click());
        // Submitted with the starting amount of 0. The refusal keeps the dialog open and the list
        // at two entries.
        Answer(dialogs, "SUBMIT");
        Answer(dialogs, "Yes");

        page.WaitForAssertion(() => Assert.Contains("Amount is required.", Messages));
        Assert.Equal(2, Store.PettyCash.Count);
        Assert.NotEmpty(dialogs.FindAll(".mud-dialog input"));
    }

    [Fact]
    public async Task The_layout_box_shows_the_balance_and_follows_the_hub_message_after_cash_or_an_approval_elsewhere()
    {
        await SignInAsWarehouseAdmin();
        // A layout left for a page with another layout, such as sign-in, and made again.
        var left = Render<MainLayout>(parameters => parameters.Add(p => p.Body, (RenderFragment)(body => body.AddContent(0, "page"))));
        left.WaitForAssertion(() => Assert.Contains("PETTY CASH ( P 5,749.50", left.Markup));
        var leftLayout = left.Instance;
        // DisposeComponentsAsync removes the first layout from the renderer, while the test keeps
        // its instance for the check below.
        await DisposeComponentsAsync();
        var layout = Render<MainLayout>(parameters => parameters.Add(p => p.Body, (RenderFragment)(body => body.AddContent(0, "page"))));
        layout.WaitForAssertion(() => Assert.Contains("PETTY CASH ( P 5,749.50", layout.Markup));

        // The power user, in another browser, adds cash and then approves the pending expense.
        using var other = Server.CreateClient();
        // The login response body is read as the raw bearer token for the second client.
        var token = await (await other.PostAsJsonAsync("api/auth/login", new { Email = "power@pelrira.test", Password = "Admin123!" })).Content.ReadAsStringAsync();
        other.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        await other.PostAsJsonAsync("api/pettycash/add-petty-cash", new { Amount = 1000m });
        // 5,749.50 + 1,000 = 6,749.50, shown once the hub message reaches the live layout.
        layout.WaitForAssertion(() => Assert.Contains("PETTY CASH ( P 6,749.50", layout.Markup));
        // The layout left follows no message: its handler went with it.
        Assert.Equal(5749.50m, typeof(MainLayout).GetField("pettyTotal", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(leftLayout));
        await other.PutAsync("api/masterexpense/approved-expense/3", null);
        // 6,749.50 − 4,649.50 = 2,100 comes off the balance when expense 3 is approved.
        layout.WaitForAssertion(() => Assert.Contains("PETTY CASH ( P 4,649.50", layout.Markup));
    }

    private static void FillExpense(IRenderedComponent<IComponent> page, bool receipt, string amount)
    {
        // Waits for the form before filling it. The receipt upload is optional so tests can check
        // the refusal without one.
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("form")));
        if (receipt) page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(Png, "receipt.png", contentType: "image/png"));
        Type<string>(page, "Description", "Aircon cleaning");
        Type<string>(page, "Paid Company", "CoolAir Services");
        Type<decimal>(page, "Amount", amount);
        Type<string>(page, "Receipt No.", "OR-1001");
    }

    /// <summary>
    /// Finds the text field by label and value type, so Amount must be typed as decimal or Single
    /// throws. "input, textarea" covers both single-line and multi-line fields.
    /// </summary>
    private static void Type<TValue>(IRenderedComponent<IComponent> page, string label, string value) =>
        page.FindComponents<MudTextField<TValue>>().Single(field => field.Instance.Label == label).Find("input, textarea").Change(value);

    private static void Search(IRenderedComponent<IComponent> page, string text) =>
        page.FindComponents<MudTextField<string>>().Single(field => field.Instance.Label == "Search").Find("input").Change(text);

    private static void Approve(IRenderedComponent<AllMasterExpenseApproval> page) =>
        page.FindComponent<ApproveButton>().Find("button").Click();

    /// <summary>
    /// Retries until a dialog button with that caption exists, then clicks the last match when
    /// several dialogs are open.
    /// </summary>
    private static void Answer(IRenderedComponent<MudDialogProvider> dialogs, string text) =>
        dialogs.WaitForAssertion(() => dialogs.FindAll(".mud-dialog button").Last(element => element.TextContent.Trim() == text).Click());
}
