/*
 * Tests the power user's product, inventory and menu item pages with bUnit by rendering each page,
 * driving its inputs and buttons, and checking both the markup and the objects held in the
 * server's in-memory Store. Each test seeds what it needs through Product and MenuItem, then calls
 * Open, which signs in and renders the MudBlazor popover and dialog providers before the page.
 * Most checks wait in one of two ways. WaitForAssertion covers the page's own renders. Until polls
 * for changes that land outside them, such as navigation, snackbar Messages and Store fields.
 * Every test runs against its own test context, so seeded ids and counts start fresh per test.
 */
using AngleSharp.Dom;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using PelriRa.Client.Components.Dashboard;
using PelriRa.Client.Pages.MasterInventory;
using PelriRa.Client.Pages.MasterProduct;
using PelriRa.Client.Pages.MenuItem;
using PelriRa.Server;
using PelriRa.Shared.DTOs.MenuItemDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.MasterProduct;

namespace PelriRa.Tests;

/// <summary>
/// The power user's products, their stock and the menu items made from them.
/// </summary>
public class ProductsTests : AppTestContext
{
    /// <summary>
    /// Host for MudBlazor popovers such as the autocomplete list, which renders here rather than
    /// inside the page, so PickProduct queries it.
    /// </summary>
    private IRenderedComponent<MudPopoverProvider> popovers;

    /// <summary>
    /// Host for MudBlazor dialogs; confirm and edit dialogs are searched in this component, not in
    /// the page.
    /// </summary>
    private IRenderedComponent<MudDialogProvider> dialogs;

    /// <summary>
    /// Renders the two providers before the page so any popover or dialog the page opens has a host
    /// to appear in; both are reassigned on every call, so a test should call Open once. With no
    /// parameters an empty builder is passed and the page renders with its defaults.
    /// </summary>
    private async Task<IRenderedComponent<TPage>> Open<TPage>(Action<ComponentParameterCollectionBuilder<TPage>> parameters = null) where TPage : IComponent
    {
        await SignInAsPowerUser();
        popovers = Render<MudPopoverProvider>();
        dialogs = Render<MudDialogProvider>();
        return Render(parameters ?? (_ => { }));
    }

    /// <summary>
    /// Puts a product straight into the server's store, as if made earlier on /single-product.
    /// </summary>
    private MasterProduct Product(string name, int qty = 0, int minimumQty = 0, string sku = "")
    {
        // The inventory row reuses the product's id for its own Id and points back through
        // MasterProductId, so one id finds both.
        var id = Store.NextId(Store.Products, product => product.Id);
        var product = new MasterProduct
        {
            Id = id, Name = name, SKU = sku, UOM = "pc", IsActive = true,
            MasterInventory = new MasterInventory { Id = id, MasterProductId = id, Qty = qty, MinimumQty = minimumQty }
        };
        // The returned object is the one in the store, so tests read the server's later changes
        // straight from it.
        Store.Products.Add(product);
        return product;
    }

    private StoredMenuItem MenuItem(string name, params (int productId, int count)[] ingredients)
    {
        // Each ingredient tuple becomes an IngredientsDTO in the given order; the fixed image url
        // lets an edit test check the image survives a save without a new upload.
        var item = new StoredMenuItem
        {
            Id = Store.NextId(Store.MenuItems, item => item.Id), ItemName = name, Size = 16, Price = 99, IsActive = true,
            ImageUrl = "/uploads/shake.png",
            Ingredients = ingredients.Select(ingredient => new IngredientsDTO { MasterProductId = ingredient.productId, Count = ingredient.count }).ToList()
        };
        Store.MenuItems.Add(item);
        return item;
    }

    private static IElement Field<T>(IRenderedComponent<T> component, string label) where T : IComponent
    {
        // Takes the first label whose text starts with the given label and follows its for
        // attribute to the control's id, so a label that is a prefix of an earlier one can pick
        // the wrong field.
        var id = component.FindAll("label").First(element => element.TextContent.StartsWith(label)).GetAttribute("for");
        return component.Find($"#{id}");
    }

    /// <summary>
    /// Single throws unless exactly one body row contains the text, so the text must be unique
    /// among the rows shown; the match is case-sensitive.
    /// </summary>
    private static IElement Row<T>(IRenderedComponent<T> page, string text) where T : IComponent =>
        page.FindAll("tbody tr").Single(row => row.TextContent.Contains(text));

    /// <summary>
    /// WaitForElements waits until at least one button renders, then the first button whose trimmed
    /// text equals the given text exactly is clicked.
    /// </summary>
    private static void Click<T>(IRenderedComponent<T> component, string text) where T : IComponent =>
        component.WaitForElements("button").First(button => button.TextContent.Trim() == text).Click();

    /// <summary>
    /// Unlike Click, this looks only inside one row and requires exactly one button with that text
    /// there.
    /// </summary>
    private static void ClickInRow<T>(IRenderedComponent<T> page, string row, string text) where T : IComponent =>
        Row(page, row).QuerySelectorAll("button").Single(button => button.TextContent.Trim() == text).Click();

    /// <summary>
    /// For what shows outside the page's own renders (the snackbar, the store, the address).
    /// </summary>
    private void Until(Func<bool> condition)
    {
        // Polls every 20 ms until the condition holds or DefaultWaitTimeout passes; the closing
        // assert evaluates it once more, so a timeout fails the test instead of returning quietly.
        var until = DateTime.Now + DefaultWaitTimeout;
        while (!condition() && DateTime.Now < until) Thread.Sleep(20);
        Assert.True(condition());
    }

    private void PickProduct(IRenderedComponent<SingleMenuItem> page, string product)
    {
        // Typing into the autocomplete fills its list in the popover host; the wait is needed
        // because the list appears only after the search renders there.
        Field(page, "Products").Input(product);
        // Waits for an item whose trimmed text equals the product name exactly, so a name that
        // only contains the typed text does not count.
        popovers.WaitForAssertion(() => Assert.Contains(popovers.FindAll(".mud-list-item"), item => item.TextContent.Trim() == product));
        popovers.FindAll(".mud-list-item").First(item => item.TextContent.Trim() == product).Click();
    }

    /// <summary>
    /// Types into the ingredient picker, picks the product from its list and adds the count. Two
    /// adds in a row take different counts: under bUnit the count field keeps its text after ADD
    /// resets the count, so the same text typed again changes nothing (a browser shows 0 again).
    /// </summary>
    private void AddIngredient(IRenderedComponent<SingleMenuItem> page, string product, int count)
    {
        PickProduct(page, product);
        Field(page, "Count").Input(count.ToString());
        Click(page, "ADD");
    }

    // ---------------------------------------------------------------- products

    [Fact]
    public async Task A_new_product_is_added_and_then_edited()
    {
        // The form opens without an Id, so submitting it creates a product.
        var form = await Open<SingleMasterProduct>();
        // Snapshot of the products already in the store, so that Except below leaves only the one
        // this form creates.
        var seeded = Store.Products.ToList();
        Field(form, "Product Name").Change("Mango Puree");
        Field(form, "SKU").Change("MNG-001");
        Field(form, "UOM").Change("kg");
        Field(form, "Packaging Qty").Change("5");
        Field(form, "Packaging Cost").Change("450");
        form.Find("form").Submit();

        // Saving a new product navigates to the product list; the uri changes outside the form's
        // render, hence Until.
        Until(() => Navigation.Uri == "http://localhost/all-products");
        var product = Assert.Single(Store.Products.Except(seeded));
        Assert.Equal(("Mango Puree", "MNG-001", "kg", 5m, 450m, true), (product.Name, product.SKU, product.UOM, product.PkgQnty, product.PkgCost, product.IsActive));

        // Reopening the form with the new Id loads the saved product, so the name field fills only
        // after that load completes.
        var edit = Render<SingleMasterProduct>(builder => builder.Add(page => page.Id, product.Id));
        edit.WaitForAssertion(() => Assert.Equal("Mango Puree", Field(edit, "Product Name").GetAttribute("value")));
        Field(edit, "Packaging Cost").Change("480");
        edit.Find("form").Submit();

        // An update shows a message and does not navigate, so the test waits on Messages.
        Until(() => Messages.Contains("Product Updated Successfully"));
        Assert.Equal(480m, Store.FindProduct(product.Id).PkgCost);
    }

    [Fact]
    public async Task The_product_list_pages_and_searches_by_name_or_sku()
    {
        // Twelve syrups with SKUs SYR-01 to SYR-12 plus one cup product give more than one page at
        // the default ten rows.
        for (var number = 1; number <= 12; number++) Product($"Syrup {number}", sku: $"SYR-{number:00}");
        Product("Plastic Cups (16oz)", sku: "CUP-016");

        var page = await Open<AllMasterProducts>();
        // The first page shows ten rows, and the footer counts every product in the store, seeded
        // ones included.
        page.WaitForAssertion(() => Assert.Equal(10, page.FindAll("tbody tr").Count));
        Assert.Contains($"of {Store.Products.Count} entries", page.Markup);

        // From page 2 to 20 rows a page, which leaves one page: every product shows, none is lost.
        var emptied = false;
        // Records any render that shows the empty message while paging or resizing, so even a
        // momentary empty table fails the test at the end.
        page.OnMarkupUpdated += (_, _) => emptied |= page.Markup.Contains("No results found");
        page.FindAll(".mud-pagination-item button").Single(button => button.TextContent == "2").Click();
        // Page 2 holds the remainder; with 13 products that is 3 rows.
        page.WaitForAssertion(() => Assert.Equal(Store.Products.Count - 10, page.FindAll("tbody tr").Count));
        // A search from page 2 shows its matches as page 1, and so does the list once it is cleared.
        page.FindAll("input")[0].Change("syrup");
        page.WaitForAssertion(() => Assert.Contains("Showing 1 to 12 of 12 entries", page.Markup));
        Assert.Equal("1", page.Find(".mud-pagination-item-selected").TextContent);
        // Clearing the search restores the full list, again starting on page 1.
        page.FindAll("input")[0].Change("");
        page.WaitForAssertion(() => Assert.Equal(10, page.FindAll("tbody tr").Count));
        Assert.Equal("1", page.Find(".mud-pagination-item-selected").TextContent);
        page.FindAll(".mud-pagination-item button").Single(button => button.TextContent == "2").Click();
        page.WaitForAssertion(() => Assert.Equal(Store.Products.Count - 10, page.FindAll("tbody tr").Count));
        var size = page.FindComponent<MudSelect<int>>();
        // Raises the page size select's ValueChanged with 20 directly, rather than opening its
        // dropdown, on the renderer's dispatcher.
        await page.InvokeAsync(() => size.Instance.ValueChanged.InvokeAsync(20));
        // At 20 rows a page every product fits on one page, which holds while the store has no
        // more than 20 products.
        page.WaitForAssertion(() => Assert.Equal(Store.Products.Count, page.FindAll("tbody tr").Count));
        Assert.False(emptied);

        page.FindAll("input")[0].Change("plastic");
        page.WaitForAssertion(() => Assert.Contains("Plastic Cups", Assert.Single(page.FindAll("tbody tr")).TextContent));
        // "syr-1" matches SYR-10, SYR-11 and SYR-12 but not SYR-01, which gives 3 rows and shows
        // the SKU search ignores case.
        page.FindAll("input")[0].Change("syr-1");
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll("tbody tr").Count));
    }

    [Fact]
    public async Task The_product_and_menu_lists_are_drawn_before_their_script_and_keep_a_search_when_paged_or_resized()
    {
        // Two menu items, only one of them matching "mango", give the menu list something to
        // filter.
        MenuItem("Mango Shake");
        MenuItem("Avocado Shake");
        await SignInAsPowerUser();
        Render<MudPopoverProvider>();
        // The same helper runs against both list pages with one search text, first products and
        // then menu items.
        await OpenSearchAndPage(typeof(AllMasterProducts), "mango");
        await OpenSearchAndPage(typeof(AllMenuItems), "mango");
    }

    [Fact]
    public async Task A_product_is_disabled_and_enabled_again_only_after_the_confirm()
    {
        var cups = Product("Plastic Cups (16oz)");
        var page = await Open<AllMasterProducts>();
        page.WaitForAssertion(() => Row(page, "Plastic Cups"));

        // Cancel in the confirm dialog must leave the product as it was.
        ClickInRow(page, "Plastic Cups", "DISABLE");
        Click(dialogs, "Cancel");
        // No buttons in the dialog host means the dialog has closed, so the store check that
        // follows happens after the cancel has finished.
        dialogs.WaitForAssertion(() => Assert.Empty(dialogs.FindAll("button")));
        Assert.True(cups.IsActive);

        ClickInRow(page, "Plastic Cups", "DISABLE");
        Click(dialogs, "Yes");
        // After Yes the row's button flips to ENABLE once the page re-renders.
        page.WaitForAssertion(() => Assert.Contains("ENABLE", Row(page, "Plastic Cups").TextContent));
        Assert.False(cups.IsActive);

        ClickInRow(page, "Plastic Cups", "ENABLE");
        Click(dialogs, "Yes");
        page.WaitForAssertion(() => Assert.Contains("DISABLE", Row(page, "Plastic Cups").TextContent));
        Assert.True(cups.IsActive);
    }

    // ---------------------------------------------------------------- inventory

    [Fact]
    public async Task Stock_typed_in_the_grid_is_saved_with_enter_and_a_row_under_its_minimum_turns_red()
    {
        // 300 in stock against a minimum of 100 starts the row above its minimum, so its name cell
        // has no red style.
        var cups = Product("Plastic Cups (16oz)", qty: 300, minimumQty: 100);
        // The paging script is left without an answer: the rows must not wait for it.
        JSInterop.SetupVoid("TablePaginate");
        var page = await Open<AllMasterInventory>();
        page.WaitForAssertion(() => Row(page, "Plastic Cups"));
        // The second cell holds the product name, and its inline style carries the low-stock
        // color.
        var name = Row(page, "Plastic Cups").QuerySelectorAll("td")[1];
        Assert.DoesNotContain("FF5B5B", name.GetAttribute("style") ?? "");

        // The first input in the row is the quantity; typing alone does not save, as the unchanged
        // store value just below shows.
        var quantity = Row(page, "Plastic Cups").QuerySelectorAll("input")[0];
        quantity.Input("40");
        Assert.Equal(300, cups.MasterInventory.Qty);
        // Enter saves the typed value; 40 is under the minimum of 100, so the name cell turns red.
        quantity.KeyDown(new KeyboardEventArgs { Key = "Enter" });

        Until(() => cups.MasterInventory.Qty == 40);
        page.WaitForAssertion(() => Assert.Contains("FF5B5B", Row(page, "Plastic Cups").QuerySelectorAll("td")[1].GetAttribute("style")));

        // The row's inputs are looked up again because the save re-rendered the row.
        var prices = Row(page, "Plastic Cups").QuerySelectorAll("input");
        // The fourth input in the row is saved into DCP, again on Enter.
        prices[3].Input("3.75");
        prices[3].KeyDown(new KeyboardEventArgs { Key = "Enter" });
        Until(() => cups.MasterInventory.DCP == 3.75m);
    }

    [Fact]
    public async Task One_products_stock_is_edited_on_its_own_page()
    {
        var cups = Product("Plastic Cups (16oz)", qty: 40, minimumQty: 100);
        // The page loads the inventory for the given product id; the wait covers that load.
        var page = await Open<SingleMasterInventory>(page => page.Add(inventory => inventory.Id, cups.Id));
        page.WaitForAssertion(() => Assert.Equal("40", Field(page, "Quantity").GetAttribute("value")));

        // Only Quantity and WHP are typed; MinimumQty stays at its seeded 100 through the save.
        Field(page, "Quantity").Input("250");
        Field(page, "WHP").Input("3.25");
        page.Find("form").Submit();

        Until(() => Navigation.Uri == "http://localhost/all-inventories");
        // The value typed under WHP is checked in WSP.
        Assert.Equal((250, 100, 3.25m), (cups.MasterInventory.Qty, cups.MasterInventory.MinimumQty, cups.MasterInventory.WSP));

        // Opened without a number, the page shows the empty form.
        var blank = Render<SingleMasterInventory>();
        blank.WaitForAssertion(() => Assert.Equal("0", Field(blank, "Quantity").GetAttribute("value")));
    }

    [Fact]
    public async Task The_low_stock_popup_lists_only_products_under_their_minimum_and_a_click_hides_it()
    {
        // Stock equal to the minimum (10 of 10) is not low; only 9 of 10 is, and 500 of 10 is well
        // above.
        Product("Mango Puree", qty: 10, minimumQty: 10);
        Product("Plastic Cups (16oz)", qty: 9, minimumQty: 10);
        Product("Dome Lids (16oz)", qty: 500, minimumQty: 10);

        var popup = await Open<LowOnStocks>();
        popup.WaitForAssertion(() => Assert.Contains("Plastic Cups (16oz)", popup.Markup));
        Assert.Contains("9 / 10", popup.Markup);
        Assert.DoesNotContain("Mango Puree", popup.Markup);
        Assert.DoesNotContain("Dome Lids", popup.Markup);

        // The inventory page shows the same low-stock banner, and a click on its wrapper hides it.
        var page = Render<AllMasterInventory>();
        page.WaitForAssertion(() => Assert.Contains("RUNNING LOW ON STOCK", page.Markup));
        page.Find("div.position-relative").Click();
        // Checked right after the click with no wait, so hiding the banner must happen in the
        // render the click triggers.
        Assert.DoesNotContain("RUNNING LOW ON STOCK", page.Markup);
    }

    // ---------------------------------------------------------------- menu items

    [Fact]
    public async Task A_menu_item_is_made_from_two_products_with_its_image_and_a_count_edited_before_saving()
    {
        var mango = Product("Mango Puree");
        var cups = Product("Plastic Cups (16oz)");
        var form = await Open<SingleMenuItem>();
        form.WaitForElement("form");

        // Uploads a four-byte file named shake.png through the form's InputFile, which is enough
        // for the form to accept an image.
        form.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[] { 137, 80, 78, 71 }, "shake.png", contentType: "image/png"));
        Field(form, "Item Name").Change("Mango Shake");
        // The cast to object selects the MudSelect overload that takes a value, run on the
        // renderer's dispatcher.
        await form.InvokeAsync(() => form.FindComponent<MudSelect<int>>().Instance.SelectOption((object)16));
        await form.InvokeAsync(() => form.FindComponent<MudSelect<MenuVariant>>().Instance.SelectOption((object)MenuVariant.Premium));
        Field(form, "Price").Change("99");
        Field(form, "Description").Change("Fresh mango blended with ice");
        // The counts 2 and 1 differ because two adds in a row need different count texts.
        AddIngredient(form, "Mango Puree", 2);
        AddIngredient(form, "Plastic Cups (16oz)", 1);
        form.WaitForAssertion(() => Assert.Equal(2, form.FindAll("tbody tr").Count));
        // The first button in an ingredient row opens the count edit dialog for that ingredient.
        Row(form, "Mango Puree").QuerySelectorAll("button")[0].Click();
        // The dialog markup is upper-cased so the product name matches whatever case the dialog
        // uses.
        dialogs.WaitForAssertion(() => Assert.Contains("MANGO PUREE", dialogs.Markup.ToUpperInvariant()));
        dialogs.Find(".mud-dialog input").Input("3");
        Click(dialogs, "EDIT");
        // Once the dialog has closed, the add form's count no longer writes into the edited row.
        dialogs.WaitForAssertion(() => Assert.DoesNotContain("ENTER COUNT", dialogs.Markup));
        // Typing 5 into the add form after the edit must not change the mango row, which the final
        // check confirms still holds 3.
        Field(form, "Count").Input("5");
        form.Find("form").Submit();

        Until(() => Navigation.Uri == "http://localhost/all-menus");
        var item = Assert.Single(Store.MenuItems);
        Assert.Equal(("Mango Shake", 16, MenuVariant.Premium, 99m, true), (item.ItemName, item.Size, item.Variant, item.Price, item.IsActive));
        Assert.StartsWith("/uploads/", item.ImageUrl);
        // Ingredients are saved in the order they were added, with the edited count: mango at 3,
        // then cups at 1.
        Assert.Equal(new[] { (mango.Id, 3), (cups.Id, 1) }, item.Ingredients.Select(ingredient => (ingredient.MasterProductId, ingredient.Count)));
    }

    [Fact]
    public async Task A_menu_items_price_and_ingredients_are_edited()
    {
        var mango = Product("Mango Puree");
        var cups = Product("Plastic Cups (16oz)");
        // An existing item with two ingredients; opening the form with its Id loads both rows.
        var item = MenuItem("Mango Shake", (mango.Id, 2), (cups.Id, 1));
        var form = await Open<SingleMenuItem>(page => page.Add(menu => menu.Id, item.Id));
        form.WaitForAssertion(() => Assert.Equal(2, form.FindAll("tbody tr").Count));

        Field(form, "Price").Change("109");
        Row(form, "Mango Puree").QuerySelectorAll("button")[0].Click();
        dialogs.WaitForAssertion(() => Assert.Contains("ENTER COUNT", dialogs.Markup));
        dialogs.Find(".mud-dialog input").Input("4");
        Click(dialogs, "EDIT");
        dialogs.WaitForAssertion(() => Assert.DoesNotContain("ENTER COUNT", dialogs.Markup));
        // The second button in an ingredient row removes that ingredient.
        Row(form, "Plastic Cups").QuerySelectorAll("button")[1].Click();
        form.WaitForAssertion(() => Assert.Single(form.FindAll("tbody tr")));
        form.Find("form").Submit();

        Until(() => Navigation.Uri == "http://localhost/all-menus");
        Assert.Equal(109m, item.Price);
        Assert.Equal(new[] { (mango.Id, 4) }, item.Ingredients.Select(ingredient => (ingredient.MasterProductId, ingredient.Count)));
        // No new image was uploaded, so the stored url is left as it was.
        Assert.Equal("/uploads/shake.png", item.ImageUrl);
    }

    [Fact]
    public async Task The_menu_list_searches_and_disables_an_item_only_after_the_confirm()
    {
        var shake = MenuItem("Mango Shake");
        MenuItem("Avocado Shake");
        var page = await Open<AllMenuItems>();
        // Both seeded items show before the search narrows the list to one.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("tbody tr").Count));
        page.FindAll("input")[0].Change("mango");
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tbody tr")));

        // With one row left, the first DISABLE button on the page belongs to that row.
        Click(page, "DISABLE");
        Click(dialogs, "Cancel");
        dialogs.WaitForAssertion(() => Assert.Empty(dialogs.FindAll("button")));
        Assert.True(shake.IsActive);

        Click(page, "DISABLE");
        Click(dialogs, "Yes");
        page.WaitForAssertion(() => Assert.Contains("ENABLE", Row(page, "Mango Shake").TextContent));
        Assert.False(shake.IsActive);
        // The success message appears only after the confirm.
        Assert.Contains("Item Successfully Disabled", Messages);
    }

    [Fact]
    public async Task The_menu_search_keeps_an_ampersand_or_a_plus_in_its_text()
    {
        MenuItem("Mango & Cream");
        MenuItem("Mango+Ube");
        var page = await Open<AllMenuItems>();
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("tbody tr").Count));

        // The search text must match the name exactly as typed, with the ampersand and the plus
        // kept, leaving one row each time.
        page.FindAll("input")[0].Change("mango & cream");
        page.WaitForAssertion(() => Assert.Contains("Mango & Cream", Assert.Single(page.FindAll("tbody tr")).TextContent));
        page.FindAll("input")[0].Change("mango+ube");
        page.WaitForAssertion(() => Assert.Contains("Mango+Ube", Assert.Single(page.FindAll("tbody tr")).TextContent));
    }

    [Fact]
    public async Task The_ingredient_picker_refuses_no_product_no_count_and_a_product_twice()
    {
        Product("Mango Puree");
        var form = await Open<SingleMenuItem>();
        form.WaitForElement("form");

        // ADD with no product picked is refused with a message.
        Click(form, "ADD");
        Assert.Contains("Please select a Product.", Messages);

        PickProduct(form, "Mango Puree");
        // A picked product with no count typed is refused too.
        Click(form, "ADD");
        Assert.Contains("Please enter a valid qty.", Messages);

        Field(form, "Count").Input("2");
        Click(form, "ADD");
        // A second add of the same product, with a different count so the field changes, is
        // refused, and the existing row keeps its count of 2.
        Field(form, "Count").Input("3");
        Click(form, "ADD");
        Assert.Contains("Product already exists on the list.", Messages);
        Assert.Contains("2", Assert.Single(form.FindAll("tbody tr")).TextContent);
    }

    [Fact]
    public async Task Removing_a_cup_removes_its_lid_too()
    {
        Product("Mango Puree");
        Product("Plastic Cups (16oz)");
        Product("Dome Lids (16oz)");
        var form = await Open<SingleMenuItem>();
        form.WaitForElement("form");
        // Counts alternate 2, 1, 2 so each add types text that differs from the one before.
        AddIngredient(form, "Mango Puree", 2);
        AddIngredient(form, "Plastic Cups (16oz)", 1);
        AddIngredient(form, "Dome Lids (16oz)", 2);
        form.WaitForAssertion(() => Assert.Equal(3, form.FindAll("tbody tr").Count));

        // Removing the cup row also removes the lid row, leaving only the mango row and a message
        // naming the lid.
        Row(form, "Plastic Cups").QuerySelectorAll("button")[1].Click();

        form.WaitForAssertion(() => Assert.Contains("Mango Puree", Assert.Single(form.FindAll("tbody tr")).TextContent));
        Assert.Contains("Dome Lids (16oz) has been removed.", Messages);
    }

    [Fact]
    public async Task An_ingredient_count_of_zero_is_refused_in_the_edit_dialog()
    {
        var mango = Product("Mango Puree");
        var item = MenuItem("Mango Shake", (mango.Id, 2));
        var form = await Open<SingleMenuItem>(page => page.Add(menu => menu.Id, item.Id));
        form.WaitForAssertion(() => Assert.Single(form.FindAll("tbody tr")));

        Row(form, "Mango Puree").QuerySelectorAll("button")[0].Click();
        dialogs.WaitForAssertion(() => Assert.Contains("ENTER COUNT", dialogs.Markup));
        // A count of 0 is refused, and the dialog stays open with its prompt still shown.
        dialogs.Find(".mud-dialog input").Input("0");
        Click(dialogs, "EDIT");

        Assert.Contains("Please enter a valid qty.", Messages);
        Assert.Contains("ENTER COUNT", dialogs.Markup);
    }

    [Fact]
    public async Task A_menu_item_without_an_image_is_refused_and_nothing_is_made()
    {
        Product("Mango Puree");
        var form = await Open<SingleMenuItem>();
        form.WaitForElement("form");
        Field(form, "Item Name").Change("Mango Shake");
        Field(form, "Price").Change("99");
        AddIngredient(form, "Mango Puree", 2);
        // Submitted with no image uploaded.
        form.Find("form").Submit();

        form.WaitForAssertion(() => Assert.Contains("Image is required.", Messages));
        Assert.Empty(Store.MenuItems);
        // The form does not navigate on refusal, so the uri stays at the test host's root.
        Assert.Equal("http://localhost/", Navigation.Uri);
    }
}
