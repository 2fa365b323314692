using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Pages.WarehouseRFM;

namespace PelriRa.Tests;

public class WarehouseTests : AppTestContext
{
    /// <summary>
    /// A 1x1 PNG, as the browser would hand over a picked photo.
    /// </summary>
    private static InputFileContent Photo(string name) => InputFileContent.CreateFromBinary(
        Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"),
        name, contentType: "image/png");

    /// <summary>
    /// The machine the tests run on is shared and slow; the pages wait for the stand-in.
    /// </summary>
    private static readonly TimeSpan Patience = TimeSpan.FromSeconds(15);

    private IRenderedComponent<MudPopoverProvider> popovers;

    /// <summary>
    /// AddButton's AuthorizeView needs the program's authorization service in place of bUnit's
    /// placeholder.
    /// </summary>
    public WarehouseTests() => Services.AddScoped<IAuthorizationService, DefaultAuthorizationService>();

    private async Task SignInWithProviders()
    {
        await SignInAsWarehouseAdmin();
        popovers = Render<MudPopoverProvider>();
    }

    private void Choose<T>(IRenderedComponent<T> page, string label, string option) where T : class, IComponent
    {
        page.FindComponents<MudSelect<string>>().Single(select => select.Instance.Label == label).Find("div.mud-input-control").Click();
        popovers.WaitForAssertion(() => popovers.FindAll(".mud-list-item").Single(item => item.TextContent.Trim() == option).Click(), Patience);
    }

    private static void Type<TValue, T>(IRenderedComponent<T> page, string label, string text) where T : class, IComponent =>
        page.FindComponents<MudTextField<TValue>>().Single(field => field.Instance.Label == label).Find("input,textarea").Change(text);

    [Fact]
    public async Task An_admin_creates_a_batch_with_raw_photos_and_completes_it_with_peeled_and_rotten_photos()
    {
        await SignInWithProviders();
        var create = Render<SingleRFM>();
        create.WaitForElement("form", Patience);
        create.FindComponent<InputFile>().UploadFiles(Photo("raw1.png"), Photo("raw2.png"));
        Choose(create, "Location", "Farm");
        Choose(create, "Batch Name", "MANGO");
        Type<string, SingleRFM>(create, "Person In Charge", "Nina Reyes");
        Type<decimal, SingleRFM>(create, "Weight (MAY BALAT)", "42.5");
        create.Find("form").Submit();

        Navigation.WaitFor(() => Navigation.Uri == "http://localhost/all-rfms");
        var batch = Store.Rfms.Single(rfm => rfm.PersonInCharge == "Nina Reyes");
        Assert.Equal(("Farm", "MANGO", 42.5m, 2, 0), (batch.Location, batch.BatchName, batch.WeightRaw, batch.ImageRaws.Count, batch.ImagePeeleds.Count));

        var complete = Render<SingleRFM>(parameters => parameters.Add(page => page.Id, batch.Id));
        complete.WaitForElement("form", Patience);
        var inputs = complete.FindComponents<InputFile>();
        inputs[0].UploadFiles(Photo("peeled.png"));
        inputs[1].UploadFiles(Photo("rotten.png"));
        Type<decimal, SingleRFM>(complete, "Weight (NABALATAN)", "30");
        complete.Find("form").Submit();

        complete.WaitForAssertion(() => Assert.Contains("RFM Updated Successfully", Messages), Patience);
        Assert.Equal((42.5m, 30m, 2, 1, 1), (batch.WeightRaw, batch.WeightPeeled, batch.ImageRaws.Count, batch.ImagePeeleds.Count, batch.ImageRottens.Count));
    }

    [Fact]
    public async Task The_batch_list_searches_views_the_three_photo_sets_and_offers_edit_only_before_peeling()
    {
        await SignInWithProviders();
        var dialogs = Render<MudDialogProvider>();
        var list = Render<AllRFMs>();
        list.WaitForElement("tbody tr", Patience);

        // Seeded: batch 1 (Farm, mango) is peeled, batch 2 (Warehouse, avocado) is not.
        var rows = list.FindAll("tbody tr");
        Assert.Equal(2, rows.Count);
        Assert.Contains("W                    -AVOCADO-011525-910", rows[0].TextContent);
        Assert.Equal(2, rows[0].QuerySelectorAll("button").Length);
        Assert.Equal(1, rows[1].QuerySelectorAll("button").Length);

        list.FindComponents<UpdateButton>().Single().Find("button").Click();
        Assert.Equal("http://localhost/single-rfm/2", Navigation.Uri);

        list.Find("input.mud-input-root").Change("mango");
        list.WaitForAssertion(() => Assert.Single(list.FindAll("tbody tr")), Patience);

        list.FindComponent<ViewButton>().Find("button").Click();
        dialogs.WaitForAssertion(() => Assert.Contains("NABUBULOK", dialogs.Markup), Patience);
        Assert.Contains("MAY BALAT - 120.5 KG", dialogs.Markup);
        Assert.Contains("NABALATAN - 84.3 KG", dialogs.Markup);
        Assert.Contains("Morning harvest, north field", dialogs.Markup);
        // Each photo set is a carousel shown at one screen size or the other.
        Assert.Equal(6, dialogs.FindComponents<MudHidden>().Count);
    }

    [Fact]
    public async Task A_batch_without_raw_photos_or_a_completion_without_peeled_photos_is_refused()
    {
        await SignInWithProviders();
        var create = Render<SingleRFM>();
        create.WaitForElement("form", Patience);
        Choose(create, "Location", "Warehouse");
        Choose(create, "Batch Name", "BUKO");
        Type<string, SingleRFM>(create, "Person In Charge", "Nina Reyes");
        Type<decimal, SingleRFM>(create, "Weight (MAY BALAT)", "10");
        create.Find("form").Submit();

        create.WaitForAssertion(() => Assert.Contains("Raw image is required.", Messages), Patience);
        Assert.Equal(2, Store.Rfms.Count);

        var complete = Render<SingleRFM>(parameters => parameters.Add(page => page.Id, 2));
        complete.WaitForElement("form", Patience);
        complete.FindComponents<InputFile>()[1].UploadFiles(Photo("rotten.png"));
        Type<decimal, SingleRFM>(complete, "Weight (NABALATAN)", "50");
        complete.Find("form").Submit();

        complete.WaitForAssertion(() => Assert.Contains("Peeled image is required.", Messages), Patience);
        var batch = Store.Rfms.Single(rfm => rfm.Id == 2);
        Assert.Empty(batch.ImagePeeleds);

        // Once the peeled photo is given, the rotten photo picked before the refusal goes up once.
        complete.FindComponents<InputFile>()[0].UploadFiles(Photo("peeled.png"));
        complete.Find("form").Submit();
        complete.WaitForAssertion(() => Assert.Contains("RFM Updated Successfully", Messages), Patience);
        Assert.Equal((1, 1), (batch.ImagePeeleds.Count, batch.ImageRottens.Count));
    }
}
