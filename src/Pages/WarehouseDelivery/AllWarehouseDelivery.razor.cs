/*
 * Builds in code a page listing warehouse deliveries in a searchable, paged table, with a button
 * that opens a creation page and a dialog that shows one delivery. OnInitializedAsync loads the
 * first page and clears the loading flags, and until then only a progress bar is drawn. The
 * table's paging, page-size and search callbacks share the Paginated window, TextValue and
 * RowsPerPage. Each callback refetches, either the paged list or the search results, then replaces
 * Deliveries and TotalItems and re-renders. A row's view button stores the delivery id and toggles
 * the flag that the dialog's Visible parameter is bound to.
 */
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Progress;
using PelriRa.Client.Components.TableContainer;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientWarehouseService;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;

namespace PelriRa.Client.Pages.WarehouseDelivery;

using PelriRa.Shared.Models.Warehouse;

/// <summary>
/// Only users in one of the two listed roles can reach this route.
/// </summary>
[Authorize(Roles = "POWERUSER, WAREHOUSE_ADMIN")]
[Route("/all-ware-delivery")]
public class AllWarehouseDelivery : ComponentBase
{
    #region "Call DIs"
    [Inject]
    private IJSRuntime JavaScript { get; set; }
    [Inject]
    private IClientWarehouseService ClientWarehouseService { get; set; }
    [Inject]
    private NavigationManager NavigationManager { get; set; }

    #endregion

    /// <summary>
    /// The page size last picked in the table, reused when clearing the search restarts paging.
    /// </summary>
    private int RowsPerPage { get; set; } = 10;
    /// <summary>
    /// Non-blank text switches both paging handlers from the paged list to the search call.
    /// </summary>
    public string TextValue { get; set; } = string.Empty;
    /// <summary>
    /// Skip/Take window sent to the paged query; it is rewritten on each page or size change.
    /// </summary>
    private GetPaginatedDTO Paginated = new GetPaginatedDTO();
    /// <summary>
    /// Id handed to the dialog's ViewWarehouseDelivery, set just before the dialog is shown.
    /// </summary>
    private int WarehouseDeliveryID;
    private int TotalItems { get; set; }
    private List<WarehouseDelivery> Deliveries = new();
    bool loadingProgress = true;
    bool tableLoading = true;
    bool visible;
    DialogOptions dialogOptions = new() { MaxWidth = MaxWidth.ExtraLarge, FullWidth = true, CloseButton = true };
    private void OpenDialog() => visible = true;

    List<BreadcrumbItem> _items =
    [
        new BreadcrumbItem("Warehouse", href: "#", disabled: true),
        new BreadcrumbItem("Delivery", href: "#", disabled: true),
        new BreadcrumbItem("Manage", href: "/all-ware-delivery", disabled: false)
    ];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While the first load runs, nothing but the progress bar is drawn, so the table never
        // sees the empty initial list.
        if (loadingProgress)
        {
            builder.OpenComponent<ProgressBar>(0);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "Class", "pa-xxl-10 pa-5");

        builder.OpenComponent<MudText>(3);
        builder.AddComponentParameter(4, "Typo", Typo.h4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(title => title.AddContent(6, "WAREHOUSE")));
        builder.CloseComponent();

        builder.OpenComponent<MudBreadcrumbs>(7);
        builder.AddComponentParameter(8, "Items", _items);
        builder.AddComponentParameter(9, "Class", "ml-n2");
        builder.CloseComponent();

        builder.OpenComponent<AddButton>(10);
        builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create(this, CreateDelivery));
        builder.AddComponentParameter(12, "button_name", "Add Delivery");
        builder.CloseComponent();

        builder.OpenComponent<TableWithPagination<WarehouseDelivery>>(13);
        builder.AddComponentParameter(14, "RowsPerPageChanged", EventCallback.Factory.Create<TableStates>(this, HandleRowsPerPageChangedInRazor));
        builder.AddComponentParameter(15, "SearchBar", EventCallback.Factory.Create<string>(this, HandleSearchTextValue));
        builder.AddComponentParameter(16, "Paginated", EventCallback.Factory.Create<TableStates>(this, HandlePaginatedBtn));
        builder.AddComponentParameter(17, "THCount", 6);
        // TotalItems, not Deliveries.Count, is passed so the table can size its pager beyond the
        // rows held for the current page.
        builder.AddComponentParameter(18, "TotalItems", TotalItems);
        builder.AddComponentParameter(19, "tableLoading", tableLoading);
        builder.AddComponentParameter(20, "Title", "WAREHOUSE");
        builder.AddComponentParameter(21, "Items", Deliveries);
        builder.AddComponentParameter(23, "TableHeader", (RenderFragment)(header =>
        {
            header.AddMarkupContent(24, "<th class=\"text-center\">No.</th>");
            header.AddMarkupContent(25, "<th class=\"text-center\">Person In Charge</th>");
            header.AddMarkupContent(26, "<th class=\"text-center\">Date Added</th><th></th>");
        }));
        builder.AddComponentParameter(27, "RowTemplate", (RenderFragment<WarehouseDelivery>)(delivery => row =>
        {
            row.OpenElement(28, "td");
            row.AddAttribute(29, "data-title", "No.");
            row.AddAttribute(30, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(31, delivery.Id);
            row.CloseElement();

            row.OpenElement(32, "td");
            row.AddAttribute(33, "data-title", "InCharge");
            row.AddAttribute(34, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(35, delivery.PersonInCharge);
            row.CloseElement();

            row.OpenElement(36, "td");
            row.AddAttribute(37, "data-title", "Date");
            row.AddAttribute(38, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(39, delivery.DateCreated);
            row.CloseElement();

            row.OpenElement(40, "td");
            row.AddAttribute(41, "class", "text-end text-sm-start");
            row.OpenComponent<ViewButton>(42);
            // The lambda captures this row's delivery, so each button opens the dialog for its own
            // Id.
            row.AddComponentParameter(43, "OnClick", EventCallback.Factory.Create(this, () => ShowWarehouseDelivery(delivery.Id)));
            row.CloseComponent();
            row.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenComponent<MudDialog>(44);
        builder.AddComponentParameter(45, "Options", dialogOptions);
        builder.AddComponentParameter(46, "Visible", visible);
        // Writes the dialog's own close back into visible, so the next toggle in
        // ShowWarehouseDelivery starts from the right state.
        builder.AddComponentParameter(47, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => visible = value));
        builder.AddAttribute(48, "DialogContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<ViewWarehouseDelivery>(49);
            dialog.AddComponentParameter(50, "Id", (int?)WarehouseDeliveryID);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        loadingProgress = true;
        tableLoading = true;

        await ClientWarehouseService.GetAllDelivery();
        var result = await ClientWarehouseService.GetAllDeliveryPaginated(Paginated);
        // The Count returned by the service feeds the pager; Deliveries holds only the returned
        // rows.
        TotalItems = result.Count;
        Deliveries = result.ResponseData!;

        loadingProgress = false;
        tableLoading = false;
        // The first page is rendered before TablePaginate runs, so the script finds the data in
        // place.
        StateHasChanged();
        await JavaScript.InvokeVoidAsync("TablePaginate");
    }

    /// <summary>
    /// Flips visibility rather than setting it, relying on VisibleChanged to have reset it to false
    /// when the dialog was closed.
    /// </summary>
    private void ShowWarehouseDelivery(int id)
    {
        visible = !visible;
        WarehouseDeliveryID = id;
    }

    private void CreateDelivery()
    {
        NavigationManager.NavigateTo("/single-ware-delivery");
    }

    /// <summary>
    /// The handler is async void, so the table's callback finishes at the first await, and its
    /// automatic re-render shows only the loading state; the explicit StateHasChanged at the end
    /// draws the fetched rows.
    /// </summary>
    private async void HandleRowsPerPageChangedInRazor(TableStates state)
    {
        tableLoading = true;

        // Access the new RowsPerPage value
        this.RowsPerPage = state.PageSize;

        // Page 2 with a page size of 10 gives Skip 20, Take 10.
        Paginated.Skip = state.Page * state.PageSize;
        Paginated.Take = state.PageSize;

        // SearchDelivery takes only the text, so while a search is active a size change reruns the
        // same search and Paginated goes unused.
        var result = string.IsNullOrWhiteSpace(TextValue) ? await ClientWarehouseService.GetAllDeliveryPaginated(Paginated)
            : await ClientWarehouseService.SearchDelivery(TextValue);
        TotalItems = result.Count;
        Deliveries = result.ResponseData;

        tableLoading = false;
        this.StateHasChanged();
    }

    private async void HandleSearchTextValue(string textValue)
    {
        // Kept so the paging handlers go on searching while the text is there.
        TextValue = textValue;
        // Whitespace-only text counts as empty and falls through to the unfiltered list.
        if (!string.IsNullOrWhiteSpace(textValue))
        {
            tableLoading = true;
            var result = await ClientWarehouseService.SearchDelivery(textValue);
            TotalItems = result.Count;
            Deliveries = result.ResponseData;

            tableLoading = false;
            this.StateHasChanged();
        }
        else
        {
            tableLoading = true;
            // Clearing the search restarts at the first page with the last chosen size; a size of
            // 25 gives Skip 0, Take 25.
            Paginated.Skip = 0;
            Paginated.Take = this.RowsPerPage;
            var result = await ClientWarehouseService.GetAllDeliveryPaginated(Paginated);
            TotalItems = result.Count;
            Deliveries = result.ResponseData;

            tableLoading = false;
            this.StateHasChanged();
        }
    }

    /// <summary>
    /// Same flow as the size handler, without recording RowsPerPage, because a page change keeps
    /// the current size.
    /// </summary>
    private async void HandlePaginatedBtn(TableStates state)
    {
        tableLoading = true;
        Paginated.Skip = state.Page * state.PageSize;
        Paginated.Take = state.PageSize;
        var result = string.IsNullOrWhiteSpace(TextValue) ? await ClientWarehouseService.GetAllDeliveryPaginated(Paginated)
            : await ClientWarehouseService.SearchDelivery(TextValue);
        TotalItems = result.Count;
        Deliveries = result.ResponseData;

        tableLoading = false;
        this.StateHasChanged();
    }
}
