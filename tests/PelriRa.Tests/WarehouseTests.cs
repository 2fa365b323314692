/*
 * Exercises the warehouse pages through rendered components: creating and completing raw-material
 * batches, the batch list, recording stock deliveries and the delivery list. Every test signs in
 * through SignInWithProviders, which also renders a popover provider, because select and
 * autocomplete options are rendered there and not inside the page. The Choose, Type and AddLine
 * helpers fill forms the way a user would, and they depend on that provider being present.
 * Outcomes are checked against the shared Store collections, the Messages the pages raise and the
 * navigation URI.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Dropdowns;
using PelriRa.Client.Pages.WarehouseDelivery;
using PelriRa.Client.Pages.WarehouseRFM;
using PelriRa.Server;
using PelriRa.Shared.DTOs.WarehouseDTO;
using PelriRa.Shared.Models.MasterProduct;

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
    /// Assigned only by SignInWithProviders; Choose and AddLine dereference it, so calling them
    /// before signing in throws a NullReferenceException.
    /// </summary>
    private IRenderedComponent<MudPopoverProvider> popovers;

    private async Task SignInWithProviders()
    {
        await SignInAsWarehouseAdmin();
        // Rendered after signing in so that option lists opened by the page appear in this
        // provider's markup, which is where the helpers look for them.
        popovers = Render<MudPopoverProvider>();
    }

    private void Choose<T>(IRenderedComponent<T> page, string label, string option) where T : class, IComponent
    {
        // Single makes the test fail if no select, or more than one, carries the label; clicking
        // the input control is what opens the option list.
        page.FindComponents<MudSelect<string>>().Single(select => select.Instance.Label == label).Find("div.mud-input-control").Click();
        // The option list fills asynchronously after the click, so the lookup and the click are
        // retried until exactly one item has the trimmed text.
        popovers.WaitForAssertion(() => popovers.FindAll(".mud-list-item").Single(item => item.TextContent.Trim() == option).Click());
    }

    /// <summary>
    /// Types into the field named by its label; a field marked Immediate takes the text as it is typed.
    /// </summary>
    private static void Type<TValue, T>(IRenderedComponent<T> page, string label, string text) where T : class, IComponent
    {
        var field = page.FindComponents<MudTextField<TValue>>().Single(field => field.Instance.Label == label);
        // Non-immediate fields update on change, and the selector also matches textarea so
        // multiline fields work too.
        if (field.Instance.Immediate) field.Find("input").Input(text);
        else field.Find("input,textarea").Change(text);
    }

    [Fact]
    public async Task An_admin_creates_a_batch_with_raw_photos_and_completes_it_with_peeled_and_rotten_photos()
    {
        await SignInWithProviders();
        var create = Render<SingleRFM>();
        create.WaitForElement("form");
        // Raw photos are picked before the dropdowns and text fields, and the later assertion
        // expects both of them to be saved.
        create.FindComponent<InputFile>().UploadFiles(Photo("raw1.png"), Photo("raw2.png"));
        Choose(create, "Location", "Farm");
        Choose(create, "Batch Name", "MANGO");
        Type<string, SingleRFM>(create, "Person In Charge", "Nina Reyes");
        Type<decimal, SingleRFM>(create, "Weight (MAY BALAT)", "42.5");
        create.Find("form").Submit();

        // Reaching the batch list URI is the only sign that the creation succeeded.
        Navigation.WaitFor(() => Navigation.Uri == "http://localhost/all-rfms");
        var batch = Store.Rfms.Single(rfm => rfm.PersonInCharge == "Nina Reyes");
        // Comparing one tuple checks all five values at once; a new batch starts with no peeled
        // photos.
        Assert.Equal(("Farm", "MANGO", 42.5m, 2, 0), (batch.Location, batch.BatchName, batch.WeightRaw, batch.ImageRaws.Count, batch.ImagePeeleds.Count));

        // Passing Id opens the same page for an existing batch, which turns it into the completion
        // form.
        var complete = Render<SingleRFM>(parameters => parameters.Add(page => page.Id, batch.Id));
        complete.WaitForElement("form");
        // The first file input takes peeled photos and the second takes rotten ones, which the
        // uploads below rely on.
        var inputs = complete.FindComponents<InputFile>();
        inputs[0].UploadFiles(Photo("peeled.png"));
        inputs[1].UploadFiles(Photo("rotten.png"));
        Type<decimal, SingleRFM>(complete, "Weight (NABALATAN)", "30");
        complete.Find("form").Submit();

        complete.WaitForAssertion(() => Assert.Contains("RFM Updated Successfully", Messages));
        // The batch fetched earlier is read again without a new query, so this relies on the
        // update changing that object in place; the raw weight and the two raw photos must survive
        // the completion.
        Assert.Equal((42.5m, 30m, 2, 1, 1), (batch.WeightRaw, batch.WeightPeeled, batch.ImageRaws.Count, batch.ImagePeeleds.Count, batch.ImageRottens.Count));
    }

    [Fact]
    public async Task The_batch_list_searches_views_the_three_photo_sets_and_offers_edit_only_before_peeling()
    {
        await SignInWithProviders();
        var dialogs = Render<MudDialogProvider>();
        // The paging script is left without an answer: the rows must not wait for it.
        JSInterop.SetupVoid("TablePaginate");
        var list = Render<AllRFMs>();
        list.WaitForElement("tbody tr");

        // Seeded: batch 1 (Farm, mango) is peeled, batch 2 (Warehouse, avocado) is not.
        var rows = list.FindAll("tbody tr");
        Assert.Equal(2, rows.Count);
        Assert.Contains("W                    -AVOCADO-011525-0910", rows[0].TextContent);
        // The unpeeled batch shows a view and an update button, while the peeled batch below it
        // shows only view.
        Assert.Equal(2, rows[0].QuerySelectorAll("button").Length);
        Assert.Equal(1, rows[1].QuerySelectorAll("button").Length);

        // Single also proves that only one row offers editing; for batch 2 it leads to
        // /single-rfm/2.
        list.FindComponents<UpdateButton>().Single().Find("button").Click();
        Navigation.WaitFor(() => Navigation.Uri == "http://localhost/single-rfm/2");

        // The lowercase search still matches the upper-case batch name, which leaves only batch 1.
        list.Find("input.mud-input-root").Change("mango");
        list.WaitForAssertion(() => Assert.Single(list.FindAll("tbody tr")));

        list.FindComponent<ViewButton>().Find("button").Click();
        // Waiting for the rotten-photo heading confirms that the dialog has finished rendering
        // before its contents are checked.
        dialogs.WaitForAssertion(() => Assert.Contains("NABUBULOK", dialogs.Markup));
        Assert.Contains("F -MANGO-011425-0745", dialogs.Markup);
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
        create.WaitForElement("form");
        Choose(create, "Location", "Warehouse");
        Choose(create, "Batch Name", "BUKO");
        Type<string, SingleRFM>(create, "Person In Charge", "Nina Reyes");
        Type<decimal, SingleRFM>(create, "Weight (MAY BALAT)", "10");
        create.Find("form").Submit();

        // The create form is refused before anything is stored, so the store still holds only its
        // two seeded batches.
        create.WaitForAssertion(() => Assert.Contains("Raw image is required.", Messages));
        Assert.Equal(2, Store.Rfms.Count);

        // Batch 2 is the seeded batch that has not been peeled, so this opens its completion form.
        var complete = Render<SingleRFM>(parameters => parameters.Add(page => page.Id, 2));
        complete.WaitForElement("form");
        complete.FindComponents<InputFile>()[1].UploadFiles(Photo("rotten.png"));
        // Eleven peeled photos at once, then a PDF: each is refused with a message, none is taken.
        complete.FindComponents<InputFile>()[0].UploadFiles(Enumerable.Range(1, 11).Select(n => Photo($"peeled{n}.png")).ToArray());
        Assert.Contains("The maximum number of files accepted is 10, but 11 were supplied.", Messages);
        complete.FindComponents<InputFile>()[1].UploadFiles(InputFileContent.CreateFromText("notes", "notes.pdf", contentType: "application/pdf"));
        Assert.Contains("This file is application/pdf", Messages);
        Type<decimal, SingleRFM>(complete, "Weight (NABALATAN)", "50");
        complete.Find("form").Submit();

        // The peeled photo is checked on submit even though the rotten photo and the weight are
        // present.
        complete.WaitForAssertion(() => Assert.Contains("Peeled image is required.", Messages));
        var batch = Store.Rfms.Single(rfm => rfm.Id == 2);
        // Nothing from the refused completion reaches the batch.
        Assert.Empty(batch.ImagePeeleds);

        // Once the peeled photo is given, the rotten photo picked before the refusal goes up once.
        complete.FindComponents<InputFile>()[0].UploadFiles(Photo("peeled.png"));
        complete.Find("form").Submit();
        complete.WaitForAssertion(() => Assert.Contains("RFM Updated Successfully", Messages));
        Assert.Equal((1, 1), (batch.ImagePeeleds.Count, batch.ImageRottens.Count));
    }

    private MasterProduct AddProduct(string name, int qty)
    {
        // The Id comes from Store.NextId over the existing product ids; the product is active and
        // starts with the given stock.
        var product = new MasterProduct { Id = Store.NextId(Store.Products, item => item.Id), Name = name, IsActive = true, MasterInventory = new() { Qty = qty } };
        Store.Products.Add(product);
        return product;
    }

    private void AddLine(IRenderedComponent<SingleWarehouseDelivery> page, string product, string qty)
    {
        // A null product skips the autocomplete, so the line uses whatever product is already
        // selected or none; the tests use this both to trigger the missing-product refusal and to
        // edit an existing line.
        if (product != null)
        {
            page.FindComponent<MudAutocomplete<string>>().Find("input").Input(product);
            popovers.WaitForAssertion(() => popovers.FindAll(".mud-list-item").Single(item => item.TextContent.Trim() == product).Click());
        }
        Type<int, SingleWarehouseDelivery>(page, "Qty", qty);
        // The button reads ADD for a new line and EDIT while a line is being edited; Single fails
        // if both are shown.
        page.FindComponent<ProductSelection>().FindAll("button").Single(button => button.TextContent.Trim() is "ADD" or "EDIT").Click();
    }

    [Fact]
    public async Task An_admin_records_a_delivery_of_two_products_whose_stock_then_rises()
    {
        // Products are added before signing in so the delivery page can load them.
        var pulp = AddProduct("Mango Pulp Pack", 5);
        var cups = AddProduct("Cup Lid 16oz", 100);
        await SignInWithProviders();
        var page = Render<SingleWarehouseDelivery>();
        page.WaitForElement("form");
        AddLine(page, "Mango Pulp Pack", "12");
        // Photos picked between two lines leave the first line as it was.
        var uploads = page.FindComponents<InputFile>();
        uploads[0].UploadFiles(Photo("receipt.png"));
        uploads[1].UploadFiles(Photo("proof.png"));
        Type<string, SingleWarehouseDelivery>(page, "Person In Charge", "Joel Santos");
        Type<string, SingleWarehouseDelivery>(page, "Description﹙optional﹚", "Supplier truck, morning");
        AddLine(page, "Cup Lid 16oz", "250");
        page.Find("form").Submit();

        Navigation.WaitFor(() => Navigation.Uri == "http://localhost/all-ware-delivery");
        var delivery = Store.WarehouseDeliveries.Single();
        Assert.Equal(("Joel Santos", "Supplier truck, morning", 2), (delivery.PersonInCharge, delivery.Description, delivery.Items.Count));
        Assert.StartsWith("/uploads/", delivery.ImageUrl);
        Assert.StartsWith("/uploads/", delivery.ProofUrl);
        // Each delivered quantity is added to the stock: 5 + 12 = 17 and 100 + 250 = 350.
        Assert.Equal((17, 350), (pulp.MasterInventory.Qty, cups.MasterInventory.Qty));
    }

    [Fact]
    public async Task The_delivery_list_searches_and_views_a_delivery_with_its_items_notes_and_photos()
    {
        var pulp = AddProduct("Mango Pulp Pack", 5);
        Store.WarehouseDeliveries.Add(new StockDelivery { Id = 1, PersonInCharge = "Joel Santos", Description = "Supplier truck", DateCreated = DateTime.Now.AddDays(-1), ImageUrl = "/uploads/receipt.png", ProofUrl = "/uploads/proof.png", Items = { new WarehouseDeliveryItemDTO { MasterProductId = pulp.Id, Qty = 12 } } });
        // The second delivery has an empty description and no photo URLs, yet it still lists as a
        // row.
        Store.WarehouseDeliveries.Add(new StockDelivery { Id = 2, PersonInCharge = "Ana Cruz", Description = "", DateCreated = DateTime.Now, ImageUrl = "", ProofUrl = "", Items = { new WarehouseDeliveryItemDTO { MasterProductId = pulp.Id, Qty = 3 } } });
        await SignInWithProviders();
        var dialogs = Render<MudDialogProvider>();
        JSInterop.SetupVoid("TablePaginate");
        var list = Render<AllWarehouseDelivery>();
        list.WaitForElement("tbody tr");
        Assert.Equal(2, list.FindAll("tbody tr").Count);

        // A lowercase search matches the first delivery's person in charge and hides the other
        // row.
        list.Find("input.mud-input-root").Change("joel");
        list.WaitForAssertion(() => Assert.Single(list.FindAll("tbody tr")));
        // A new page size keeps the search.
        var rows = list.FindComponent<MudSelect<int>>();
        // ValueChanged is invoked directly with 20, inside the renderer's dispatcher, to change
        // the page size without opening the select.
        await list.InvokeAsync(() => rows.Instance.ValueChanged.InvokeAsync(20));
        list.WaitForAssertion(() => Assert.Single(list.FindAll("tbody tr")));
        list.FindComponent<ViewButton>().Find("button").Click();

        dialogs.WaitForAssertion(() => Assert.Contains("Mango Pulp Pack", dialogs.Markup));
        Assert.Contains("DELIVERY # 1", dialogs.Markup);
        Assert.Contains("Supplier truck", dialogs.Markup);
        // Matching the angle brackets ensures that 12 is a cell's whole text, not part of another
        // number.
        Assert.Contains(">12<", dialogs.Markup);
        var photos = dialogs.FindAll("img").Select(image => image.GetAttribute("src")).ToList();
        Assert.Contains("/uploads/receipt.png", photos);
        Assert.Contains("/uploads/proof.png", photos);

        // A delivery without product lines shows its number and an empty product table.
        Store.WarehouseDeliveries.Add(new StockDelivery { Id = 3, PersonInCharge = "Rosa Lim", DateCreated = DateTime.Now });
        // Delivery 3 has an empty Items list, which the view must still render with its number.
        var empty = Render<ViewWarehouseDelivery>(parameters => parameters.Add(view => view.Id, 3));
        empty.WaitForAssertion(() => Assert.Contains("No products found.", empty.Markup));
        Assert.Contains("DELIVERY # 3", empty.Markup);
    }

    [Fact]
    public async Task A_line_without_product_or_quantity_and_a_delivery_without_its_proof_photo_are_refused()
    {
        AddProduct("Mango Pulp Pack", 5);
        await SignInWithProviders();
        var page = Render<SingleWarehouseDelivery>();
        page.WaitForElement("form");

        // With no product chosen, the line is refused even though the quantity is valid.
        AddLine(page, null, "4");
        page.WaitForAssertion(() => Assert.Contains("Please select a Product.", Messages));
        // A quantity of 0 is refused, so the product table stays empty after both attempts.
        AddLine(page, "Mango Pulp Pack", "0");
        Assert.Contains("Please enter a valid qty.", Messages);
        Assert.Empty(page.FindComponent<ProductSelection>().FindAll("tbody tr.mud-table-row"));

        // A line is edited in place and removed again.
        Type<int, SingleWarehouseDelivery>(page, "Qty", "4");
        // The product chosen in the refused attempt is still selected, so this adds a line for it
        // with quantity 4.
        page.FindComponent<ProductSelection>().FindAll("button").Single(button => button.TextContent.Trim() == "ADD").Click();
        // The first button of the row puts the line into edit mode, which is why the next AddLine
        // finds an EDIT button and needs no product.
        page.FindComponent<AddRemoveProduct>().FindAll("button")[0].Click();
        AddLine(page, null, "9");
        Assert.Contains(">9<", page.FindComponent<MudTable<WarehouseDeliveryItemDTO>>().Markup);
        // The second button removes the line and reports the removal by product name.
        page.FindComponent<AddRemoveProduct>().FindAll("button")[1].Click();
        Assert.Contains("Mango Pulp Pack has been removed.", Messages);
        AddLine(page, "Mango Pulp Pack", "6");

        page.FindComponents<InputFile>()[0].UploadFiles(Photo("receipt.png"));
        // A proof photo over 5 MB is refused with a message and not kept.
        page.FindComponents<InputFile>()[1].UploadFiles(InputFileContent.CreateFromBinary(new byte[6 * 1024 * 1024], "proof.png", contentType: "image/png"));
        Assert.Contains("Change this file proof.png with smaller Image Size", Messages);
        Type<string, SingleWarehouseDelivery>(page, "Person In Charge", "Joel Santos");
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains("Proof image is required.", Messages));
        // The refused delivery leaves the store untouched, even though its line, receipt photo and
        // person in charge were all valid.
        Assert.Empty(Store.WarehouseDeliveries);
    }
}
