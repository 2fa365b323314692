using MudBlazor;
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Pages.Announcements;
using PelriRa.Shared.Enums;

namespace PelriRa.Tests;

/// <summary>
/// Announcements posted for a role, listed newest first, and deleted.
/// </summary>
public class AnnouncementTests : AppTestContext
{
    /// <summary>
    /// MudSelect opens its list in a popover, which needs a MudPopoverProvider in this context.
    /// </summary>
    public AnnouncementTests()
    {
        Render<MudPopoverProvider>();
    }

    [Fact]
    public async Task The_power_user_posts_an_announcement_for_a_role()
    {
        await SignInAsPowerUser();
        var page = Render<SingleAnnouncement>();
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("form")));

        // The role is set through ValueChanged on the renderer's dispatcher instead of opening the
        // list.
        await page.InvokeAsync(() => page.FindComponent<MudSelect<AnnouncementRole>>().Instance.ValueChanged.InvokeAsync(AnnouncementRole.FRANCHISEE));
        Type(page, "Title", "New cup sizes");
        Type(page, "Description", "Large cups arrive on Monday.");
        page.Find("form").Submit();

        page.WaitForAssertion(() => Assert.Equal("http://localhost/all-announcement", Navigation.Uri));
        // The seed holds announcement 1, so the new one is numbered 2.
        var posted = Store.Announcements.Single(announcement => announcement.Id == 2);
        Assert.Equal(("New cup sizes", "Large cups arrive on Monday.", AnnouncementRole.FRANCHISEE), (posted.Title, posted.Description, posted.Role));
        Assert.Contains("Announcement Created Successfully", Messages);
    }

    [Fact]
    public async Task An_announcement_opened_by_its_number_is_shown_read_only()
    {
        await SignInAsPowerUser();
        var page = Render<SingleAnnouncement>(parameters => parameters.Add(p => p.Id, 1));

        page.WaitForAssertion(() => Assert.Equal("Inventory count", page.FindComponents<MudTextField<string>>()[0].Instance.Value));
        Assert.All(page.FindComponents<MudTextField<string>>(), field => Assert.True(field.Instance.ReadOnly));
        Assert.Empty(page.FindComponents<SubmitEditButton>());
    }

    [Fact]
    public async Task The_list_shows_announcements_newest_first_and_deletes_one()
    {
        // This announcement is given a later date than the seeded one, so it must be listed first.
        Store.Announcements.Add(new() { Id = 2, Title = "Holiday hours", Description = "Closed on the 25th.", Created = new DateTime(2026, 12, 12) });
        await SignInAsPowerUser();
        var page = Render<AllAnnouncement>();
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".remove-icon").Count));
        Assert.True(page.Markup.IndexOf("Holiday hours") < page.Markup.IndexOf("Inventory count"));
        // The date is shown as full month name, day and year.
        Assert.Contains("December 12 2026", page.Markup);

        // The first remove icon belongs to the newest announcement.
        page.FindAll(".remove-icon")[0].Click();

        page.WaitForAssertion(() => Assert.Single(page.FindAll(".remove-icon")));
        Assert.DoesNotContain("Holiday hours", page.Markup);
        Assert.Equal(1, Store.Announcements.Single().Id);
        Assert.Contains("Announcement Deleted Successfully", Messages);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task Only_the_power_user_sees_announce(bool powerUser)
    {
        if (powerUser) await SignInAsPowerUser();
        else await SignInAsWarehouseAdmin();
        var page = Render<AllAnnouncement>();
        // The test waits for the seeded row, so the button count is taken after the list has
        // loaded.
        page.WaitForAssertion(() => Assert.Single(page.FindAll(".remove-icon")));

        // AddButton renders its button only for the power user.
        Assert.Equal(powerUser ? 1 : 0, page.FindComponent<AddButton>().FindAll("button").Count);
    }

    private static void Type(IRenderedComponent<SingleAnnouncement> page, string label, string value) =>
        page.FindComponents<MudTextField<string>>().Single(field => field.Instance.Label == label).Find("input, textarea").Change(value);
}
