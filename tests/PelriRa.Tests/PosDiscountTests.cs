/*
 * Exercises the POS discount list and edit page as a signed-in power user against the shared
 * Store: the list's cells and search, the update button's navigation, disabling and enabling
 * behind a confirm dialog, creating and editing codes, and refusing invalid ones. The helpers
 * Fill, Type, Press and Answer drive MudBlazor fields, buttons and dialogs by their labels or
 * texts, so a test names fields exactly as the page labels them. Each test signs in before
 * rendering its page.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Pages.POSDiscount;

namespace PelriRa.Tests;

/// <summary>
/// The POS discount codes: listed, made, edited, enabled and disabled.
/// </summary>
public class PosDiscountTests : AppTestContext
{
    /// <summary>
    /// Selects and date pickers on these pages need a popover provider in the same context.
    /// </summary>
    public PosDiscountTests()
    {
        Render<MudPopoverProvider>();
    }

    [Fact]
    public async Task The_discount_list_shows_each_code_with_its_values_and_searches()
    {
        await SignInAsPowerUser();
        var page = Render<AllPOSDiscounts>();
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("tbody tr").Count));

        // The cells marked with data-title in row 0, in order: id, code, type, amount, percentage,
        // start and end.
        Assert.Equal(new[] { "2", "LESS20", "Amount", "P 20.00", "0%", "11/01/2026", "11/30/2026" },
            page.FindAll("tbody tr")[0].QuerySelectorAll("td[data-title]").Select(cell => cell.TextContent.Trim()));
        // The rows are listed as 2, 1, so row 1 is discount 1.
        Assert.Equal("OPENING10", page.FindAll("tbody tr")[1].QuerySelector("td[data-title=Code]").TextContent);

        // The page has several string fields, so the search field is picked by its label.
        page.FindComponents<MudTextField<string>>().Single(field => field.Instance.Label == "Search").Find("input").Change("opening");
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tbody tr")));
        Assert.Contains("OPENING10", page.Find("tbody tr").TextContent);

        // Update navigates to the single page for that row's id, here 1.
        page.FindComponent<UpdateButton>().Find("button").Click();
        Assert.Equal("http://localhost/single-discount/1", Navigation.Uri);
    }

    [Fact]
    public async Task The_list_is_drawn_before_its_script_and_keeps_a_search_when_paged_or_resized()
    {
        await SignInAsPowerUser();
        await OpenSearchAndPage(typeof(AllPOSDiscounts), "opening");
    }

    [Fact]
    public async Task A_discount_is_disabled_and_enabled_again_only_after_a_confirm()
    {
        await SignInAsPowerUser();
        var dialogs = Render<MudDialogProvider>();
        var page = Render<AllPOSDiscounts>();
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("tbody tr").Count));

        // Row 1 is discount 1; Cancel must leave it active.
        Press(page, 1, "DISABLE");
        Answer(dialogs, "Cancel");
        Assert.True(Store.Discounts.Single(discount => discount.Id == 1).IsActive);

        Press(page, 1, "DISABLE");
        Answer(dialogs, "Yes");
        // After Yes, the row's button flips to ENABLE and the Store records it as inactive.
        page.WaitForAssertion(() => Assert.Contains("ENABLE", page.FindAll("tbody tr")[1].TextContent));
        Assert.False(Store.Discounts.Single(discount => discount.Id == 1).IsActive);
        Assert.Contains("Discount Successfully Disabled", Messages);

        Press(page, 1, "ENABLE");
        Answer(dialogs, "Yes");
        page.WaitForAssertion(() => Assert.Contains("DISABLE", page.FindAll("tbody tr")[1].TextContent));
        Assert.True(Store.Discounts.Single(discount => discount.Id == 1).IsActive);
        Assert.Contains("Discount Successfully Enabled", Messages);
    }

    [Fact]
    public async Task The_power_user_creates_an_amount_discount_for_a_period()
    {
        await SignInAsPowerUser();
        var page = Render<SinglePOSDiscount>();

        await Fill(page, "SHAKE15", "Amount", "15");
        // The label is matched exactly as the page writes it, including its parenthesis
        // characters.
        Type(page, "Description﹙optional﹚", "Fifteen off for the holidays");
        page.Find("form").Submit();

        // A successful save navigates back to the list.
        page.WaitForAssertion(() => Assert.Equal("http://localhost/all-discounts", Navigation.Uri));
        // The new code takes id 3, after the existing 1 and 2.
        var created = Store.Discounts.Single(discount => discount.Id == 3);
        Assert.Equal(("SHAKE15", "Fifteen off for the holidays", "Amount", 15m, true, new DateTime(2026, 12, 20), new DateTime(2027, 1, 5)),
            (created.Code, created.Description, created.DiscType, created.Amount, created.IsActive, created.From, created.To));
        Assert.Contains("Discount Created Successfully", Messages);
    }

    [Fact]
    public async Task An_opened_discount_is_edited_in_place()
    {
        await SignInAsPowerUser();
        var page = Render<SinglePOSDiscount>(parameters => parameters.Add(p => p.Id, 2));
        // The page is ready once the first string field holds the loaded code.
        page.WaitForAssertion(() => Assert.Equal("LESS20", page.FindComponents<MudTextField<string>>()[0].Instance.Value));

        Type(page, "Code", "LESS25");
        Type(page, "Amount", "25");
        page.Find("form").Submit();

        page.WaitForAssertion(() => Assert.Contains("Discount Updated Successfully", Messages));
        var edited = Store.Discounts.Single(discount => discount.Id == 2);
        // The edit keeps the discount inactive, and the count below shows no record was added.
        Assert.Equal(("LESS25", 25m, false), (edited.Code, edited.Amount, edited.IsActive));
        Assert.Equal(2, Store.Discounts.Count);
    }

    /// <summary>
    /// An empty code fails the required-field check; a zero amount or percentage is refused with
    /// its own message.
    /// </summary>
    [Theory]
    [InlineData("", "Amount", "15", "The Code field is required.")]
    [InlineData("FREE", "Amount", "0", "Invalid Amount")]
    [InlineData("FREE", "Percentage", "0", "Invalid Percentage")]
    public async Task A_discount_without_a_code_or_a_value_is_refused(string code, string type, string value, string message)
    {
        await SignInAsPowerUser();
        var page = Render<SinglePOSDiscount>();

        await Fill(page, code, type, value);
        page.Find("form").Submit();

        // The message may show either in the form's markup or among the app's messages, so both
        // are accepted.
        page.WaitForAssertion(() => Assert.True(page.Markup.Contains(message) || Messages.Contains(message)));
        Assert.Equal(2, Store.Discounts.Count);
        // The Uri is unchanged, so a refused save does not navigate.
        Assert.Equal("http://localhost/", Navigation.Uri);
    }

    private static async Task Fill(IRenderedComponent<SinglePOSDiscount> page, string code, string type, string value)
    {
        // The form is awaited first because the page may draw it only once it has loaded.
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("form")));
        Type(page, "Code", code);
        // The type is set through the select's ValueChanged on the dispatcher so the page shows
        // the matching Amount or Percentage field, which is then typed into by that label.
        await page.InvokeAsync(() => page.FindComponent<MudSelect<string>>().Instance.ValueChanged.InvokeAsync(type));
        Type(page, type, value);
        var pickers = page.FindComponents<MudDatePicker>();
        // pickers[0] is the start date and pickers[1] the end date.
        await page.InvokeAsync(() => pickers[0].Instance.DateChanged.InvokeAsync(new DateTime(2026, 12, 20)));
        await page.InvokeAsync(() => pickers[1].Instance.DateChanged.InvokeAsync(new DateTime(2027, 1, 5)));
    }

    private static void Type(IRenderedComponent<SinglePOSDiscount> page, string label, string value)
    {
        // Amount and Percentage are decimal fields; all other labels are string fields, and the
        // selector covers the Description textarea as well as inputs.
        if (label is "Amount" or "Percentage")
            page.FindComponents<MudTextField<decimal>>().Single(field => field.Instance.Label == label).Find("input").Change(value);
        else
            page.FindComponents<MudTextField<string>>().Single(field => field.Instance.Label == label).Find("input, textarea").Change(value);
    }

    /// <summary>
    /// The button is looked up inside the row by its trimmed label, and Single needs exactly one
    /// match.
    /// </summary>
    private static void Press(IRenderedComponent<AllPOSDiscounts> page, int row, string label) =>
        page.FindAll("tbody tr")[row].QuerySelectorAll("button").Single(button => button.TextContent.Trim() == label).Click();

    /// <summary>
    /// The click runs inside the wait, so it is retried until the dialog's button exists; Last
    /// picks the final button with that text.
    /// </summary>
    private static void Answer(IRenderedComponent<MudDialogProvider> dialogs, string text) =>
        dialogs.WaitForAssertion(() => dialogs.FindAll(".mud-dialog button").Last(element => element.TextContent.Trim() == text).Click());
}
