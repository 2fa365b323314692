/*
 * A Blazor page, open only to the POWERUSER role at /all-menus, lists menu items in a paged,
 * searchable table with buttons to add, open, enable or disable an item. BuildRenderTree builds
 * the markup by hand, and RenderHeader and RenderRow supply the table's header and row templates.
 * Every load goes through the injected menu item service and writes the same pair, TotalItems and
 * MenuItems. Paginated holds the current skip and take and TextValue the current search term; the
 * paging handlers read both to choose between a paged fetch and a search. Enable and disable first
 * ask for a yes in a dialog.
 */
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Components.Progress;
using PelriRa.Client.Components.TableContainer;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientMenuItemService;
using PelriRa.Shared.Models;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using MenuModels = PelriRa.Shared.Models;

namespace PelriRa.Client.Pages.MenuItem;

[Authorize(Roles = "POWERUSER")]
[Route("/all-menus")]
public class AllMenuItems : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // loadingProgress starts true and is cleared only once OnInitializedAsync has its first
        // response, so until then the page shows nothing but the progress bar.
        if (loadingProgress)
        {
            builder.OpenComponent<ProgressBar>(0);
            builder.CloseComponent();
            return;
        }

        // Sequence numbers are fixed literals so the renderer's diff can match frames between
        // renders; keep each one constant per call site when editing.
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "Class", "pa-xxl-10 pa-5");

        builder.OpenComponent<MudText>(3);
        builder.AddAttribute(4, "Typo", Typo.h4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(title => title.AddContent(6, "MENU ITEMS")));
        builder.CloseComponent();

        builder.OpenComponent<MudBreadcrumbs>(7);
        builder.AddAttribute(8, "Items", _items);
        builder.AddAttribute(9, "Class", "ml-n2");
        builder.CloseComponent();

        builder.AddMarkupContent(10, "\n\n            ");

        builder.OpenComponent<AddButton>(11);
        builder.AddAttribute(12, "OnClick", EventCallback.Factory.Create(this, CreateItem));
        builder.AddAttribute(13, "button_name", "Add Menu");
        builder.CloseComponent();

        builder.AddMarkupContent(14, "\n\n            ");

        builder.OpenComponent<TableWithPagination<MenuModels.MenuItem>>(15);
        // These three callbacks lead to the async void handlers below, which reload the data and
        // call StateHasChanged themselves.
        builder.AddAttribute(16, "RowsPerPageChanged", EventCallback.Factory.Create<TableStates>(this, HandleRowsPerPageChangedInRazor));
        builder.AddAttribute(17, "SearchBar", EventCallback.Factory.Create<string>(this, HandleSearchTextValue));
        builder.AddAttribute(18, "Paginated", EventCallback.Factory.Create<TableStates>(this, HandlePaginatedBtn));
        // Six matches the six th cells that RenderHeader emits: four labelled columns plus two
        // empty ones over the button columns.
        builder.AddAttribute(19, "THCount", 6);
        // TotalItems is the count reported by the service, not the number of rows in MenuItems, so
        // the table can page past the rows it holds.
        builder.AddAttribute(20, "TotalItems", TotalItems);
        builder.AddAttribute(21, "tableLoading", tableLoading);
        builder.AddAttribute(22, "Title", "MENU ITEM");
        builder.AddAttribute(23, "Items", MenuItems);
        builder.AddAttribute(25, "TableHeader", (RenderFragment)RenderHeader);
        // For each item the template returns a fragment that hands its own builder and that item
        // to RenderRow.
        builder.AddAttribute(30, "RowTemplate", (RenderFragment<MenuModels.MenuItem>)(menu => row => RenderRow(row, menu)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderHeader(RenderTreeBuilder header)
    {
        header.AddMarkupContent(26, "<th class=\"text-center\">No.</th>");
        header.AddMarkupContent(27, "<th class=\"text-center\">Item Name</th>");
        header.AddMarkupContent(28, "<th class=\"text-center\">Size</th>");
        header.AddMarkupContent(29, "<th class=\"text-center\">Price</th><th></th><th></th>");
    }

    private void RenderRow(RenderTreeBuilder row, MenuModels.MenuItem menu)
    {
        row.OpenElement(31, "td");
        row.AddAttribute(32, "data-title", "No.");
        row.AddAttribute(33, "class", "py-sm-5 py-3 text-end text-sm-center");
        // The No. column shows the item's Id, not its position on the page.
        row.AddContent(34, menu.Id);
        row.CloseElement();

        row.OpenElement(36, "td");
        row.AddAttribute(37, "data-title", "Name");
        row.AddAttribute(38, "class", "py-sm-5 py-3 text-end text-sm-center");
        row.AddContent(39, menu.ItemName);
        row.CloseElement();

        row.OpenElement(41, "td");
        row.AddAttribute(42, "data-title", "Size");
        row.AddAttribute(43, "class", "py-sm-5 py-3 text-end text-sm-center");
        row.AddContent(44, menu.Size);
        row.CloseElement();

        row.OpenElement(46, "td");
        row.AddAttribute(47, "data-title", "Price");
        row.AddAttribute(48, "class", "py-sm-5 py-3 text-end text-sm-center");
        row.AddContent(49, menu.Price);
        row.CloseElement();

        row.OpenElement(51, "td");
        row.AddAttribute(52, "class", "text-end text-sm-start");
        row.OpenComponent<UpdateButton>(53);
        // The lambda captures this row's menu, so an item with Id 7 navigates to single-menu/7.
        row.AddAttribute(54, "OnClick", EventCallback.Factory.Create(this, () => ShowItem(menu.Id)));
        row.CloseComponent();
        row.CloseElement();

        row.OpenElement(56, "td");
        row.AddAttribute(57, "class", "text-end text-sm-start");
        // The status button is built only in the Authorized content, so a user outside POWERUSER
        // gets an empty cell here.
        row.OpenComponent<AuthorizeView>(58);
        row.AddAttribute(59, "Roles", "POWERUSER");
        row.AddAttribute(60, "Authorized", (RenderFragment<AuthenticationState>)(context => status => RenderStatusButton(status, menu)));
        row.CloseComponent();
        row.CloseElement();
    }

    private void RenderStatusButton(RenderTreeBuilder status, MenuModels.MenuItem menu)
    {
        // Exactly one button is emitted per row: inactive items get a blue ENABLE, active ones a
        // red DISABLE.
        if (!menu.IsActive)
        {
            status.OpenComponent<MudTooltip>(61);
            status.AddAttribute(62, "Text", "Enable Product");
            status.AddAttribute(63, "Arrow", true);
            status.AddAttribute(64, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<MudButton>(65);
                button.AddAttribute(66, "Variant", Variant.Filled);
                button.AddAttribute(67, "Size", Size.Small);
                button.AddAttribute(68, "Color", Color.Primary);
                button.AddAttribute(69, "Style", "background: #5AC0FF !important; width: 80px!important;");
                button.AddAttribute(70, "Class", "custom-button mt-2 mr-2");
                button.AddAttribute(71, "DropShadow", false);
                // EnableItem is wrapped as a Func<Task> so the EventCallback awaits it and
                // re-renders the component when it finishes; EnableItem does not call
                // StateHasChanged itself.
                button.AddAttribute(72, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => EnableItem(menu.Id))));
                button.AddAttribute(73, "ChildContent", (RenderFragment)(label => label.AddContent(74, "ENABLE")));
                button.CloseComponent();
            }));
            status.CloseComponent();
            return;
        }

        status.OpenComponent<MudTooltip>(75);
        status.AddAttribute(76, "Text", "Disable Product");
        status.AddAttribute(77, "Arrow", true);
        status.AddAttribute(78, "ChildContent", (RenderFragment)(button =>
        {
            button.OpenComponent<MudButton>(79);
            button.AddAttribute(80, "Variant", Variant.Filled);
            button.AddAttribute(81, "Size", Size.Small);
            button.AddAttribute(82, "Color", Color.Error);
            button.AddAttribute(83, "Style", "background: #FF5F5F !important; width: 80px!important;");
            button.AddAttribute(84, "Class", "custom-button mt-2");
            button.AddAttribute(85, "DropShadow", false);
            button.AddAttribute(86, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => DisableItem(menu.Id))));
            button.AddAttribute(87, "ChildContent", (RenderFragment)(label => label.AddContent(88, "DISABLE")));
            button.CloseComponent();
        }));
        status.CloseComponent();
    }

    private int TotalItems { get; set; }
    protected override async Task OnInitializedAsync()
    {
        loadingProgress = true;
        tableLoading = true;

        // The first fetch uses Paginated as it stands when the page is created; no search term
        // applies yet.
        var response = await ClientMenuItemService.GetAllMenuPaginated(Paginated);


        TotalItems = response.Count;
        MenuItems = response.ResponseData;

        loadingProgress = false;
        tableLoading = false;
        // The table is drawn first, so the TablePaginate script finds it.
        StateHasChanged();
        await JavaScript.InvokeVoidAsync("TablePaginate");
    }

    void ShowItem(int id)
    {
        // The relative path is resolved against the app's base URI.
        NavigationManager.NavigateTo($"single-menu/{id}");

    }
    void CreateItem()
    {
        // Navigating without an id opens the same single-menu route as ShowItem, but for a new
        // item.
        NavigationManager.NavigateTo($"/single-menu");

    }
    private async Task EnableItem(int id)
    {
        var parameters = new DialogParameters();
        parameters.Add("ContentText", "Are you sure you want enable this item?");
        parameters.Add("ButtonText", "Yes");
        parameters.Add("Color", Color.Success);

        var dialog = DialogService.Show<ApprovalDialog>("Enable Item", parameters);
        var results = await dialog.Result;

        // Only a result whose Data is the boolean true goes on; a cancelled dialog or any other
        // data leaves the item untouched.
        if (results.Data is bool data && data == true)
        {
            int status = await ClientMenuItemService.EnableItem(id);

            // A status above zero counts as success; at zero or below the list is not reloaded.
            // The reload uses Paginated even while a search term is set, so the table shows the
            // current page of the full list.
            if (status > 0)
            {
                var response = await ClientMenuItemService.GetAllMenuPaginated(Paginated);
                TotalItems = response.Count;
                MenuItems = response.ResponseData;
            }
        }
    }
    private async Task DisableItem(int id)
    {
        var parameters = new DialogParameters();
        parameters.Add("ContentText", "Are you sure you want disable this item?");
        parameters.Add("ButtonText", "Yes");
        parameters.Add("Color", Color.Success);

        var dialog = DialogService.Show<ApprovalDialog>("Disable Item", parameters);
        var results = await dialog.Result;

        if (results.Data is bool data && data == true)
        {
            // Disable follows the same confirm, call and reload steps as EnableItem, with the
            // status check below.
            int status = await ClientMenuItemService.DisableItem(id);

            if (status > 0)
            {
                var response = await ClientMenuItemService.GetAllMenuPaginated(Paginated);

                TotalItems = response.Count;
                MenuItems = response.ResponseData;
            }
        }
    }
    /// <summary>
    /// Because this is async void, the callback sees only the part before the first await, which
    /// renders tableLoading as true; the closing StateHasChanged renders the results.
    /// </summary>
    private async void HandleRowsPerPageChangedInRazor(TableStates state)
    {
        tableLoading = true;
        // RowsPerPage is stored so that clearing the search later restarts at the first page with
        // this size.
        RowsPerPage = state.PageSize;
        // For example Page 2 with PageSize 25 gives Skip 50 and Take 25; Page 0 gives Skip 0.
        Paginated.Skip = state.Page * state.PageSize;
        Paginated.Take = state.PageSize;

        // While a term is set, SearchMenu gets only the term, so the Skip and Take just stored do
        // not reach it.
        var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientMenuItemService.GetAllMenuPaginated(Paginated) : await ClientMenuItemService.SearchMenu(TextValue);
        TotalItems = response.Count;
        MenuItems = response.ResponseData;


        tableLoading = false;
        StateHasChanged();
    }
    private async void HandleSearchTextValue(string textValue)
    {
        // Kept so that paging and page-size changes search again while a term is in force.
        TextValue = textValue;
        // A term that is empty or only whitespace counts as cleared and restores the paged list.
        if (!string.IsNullOrWhiteSpace(textValue))
        {
            tableLoading = true;

            // A search result replaces both the rows and TotalItems. Paginated is left as it was;
            // the next page or page-size event searches again with the kept TextValue.
            var response = await ClientMenuItemService.SearchMenu(textValue);
            TotalItems = response.Count;
            MenuItems = response.ResponseData;

            tableLoading = false;
            StateHasChanged();
        }
        else
        {
            tableLoading = true;

            // Clearing the search goes back to the first page at the kept size, for example Skip 0
            // and Take 10 by default.
            Paginated.Skip = 0;
            Paginated.Take = RowsPerPage;

            var getResponse = await ClientMenuItemService.GetAllMenuPaginated(Paginated);

            TotalItems = getResponse.Count;
            MenuItems = getResponse.ResponseData;

            tableLoading = false;
            StateHasChanged();
        }

    }

    /// <summary>
    /// Same steps as the page-size handler, except RowsPerPage is left unchanged.
    /// </summary>
    private async void HandlePaginatedBtn(TableStates state)
    {
        tableLoading = true;
        Paginated.Skip = state.Page * state.PageSize;
        Paginated.Take = state.PageSize;

        var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientMenuItemService.GetAllMenuPaginated(Paginated) : await ClientMenuItemService.SearchMenu(TextValue);
        TotalItems = response.Count;
        MenuItems = response.ResponseData;

        tableLoading = false;
        StateHasChanged();
    }

    /// <summary>
    /// The framework sets the injected services before OnInitializedAsync runs, which relies on
    /// them.
    /// </summary>
    [Inject]
    private IDialogService DialogService { get; set; }

    [Inject]
    private IJSRuntime JavaScript { get; set; }

    [Inject]
    private IClientMenuItemService ClientMenuItemService { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    /// <summary>
    /// Ten is used when the search is cleared before any page-size change.
    /// </summary>
    private int RowsPerPage { get; set; } = 10;

    public string TextValue { get; set; } = string.Empty;

    /// <summary>
    /// Paginated is one shared, mutable object: the paging handlers write it, and the initial load,
    /// the search-clear path and the enable and disable reloads read it.
    /// </summary>
    private GetPaginatedDTO Paginated = new GetPaginatedDTO();
    private List<MenuModels.MenuItem> MenuItems = new List<MenuModels.MenuItem>();
    private MenuModels.MenuItem singleMenuItem = new MenuModels.MenuItem();
    private bool loadingProgress = true;
    private bool tableLoading = true;

    /// <summary>
    /// The third argument marks the first crumb disabled, so only Manage links anywhere.
    /// </summary>
    private List<BreadcrumbItem> _items = new List<BreadcrumbItem>
    {
        new BreadcrumbItem("Menu Items", "#", true),
        new BreadcrumbItem("Manage", "/all-menus", false)
    };
}
