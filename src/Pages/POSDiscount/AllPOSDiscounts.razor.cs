/*
 * Shows a page, reachable only by the POWERUSER role, that lists discounts in a paged and
 * searchable table, with a link to edit each one and a button to enable or disable it. Paging,
 * page-size and search events from the table all come back to this component. Each handler sets
 * tableLoading, fetches either a page window or search results, stores the count and rows, clears
 * the flag and re-renders. The shared Paginated window and TextValue decide which fetch runs.
 * Until OnInitializedAsync finishes its first load, only a progress bar is drawn.
 */
using PelriRa.Client.Services.ClientPOSDiscountService;
using PelriRa.Client.Response;
using PelriRa.Shared.Models.Sales;
using PelriRa.Shared.Response;
using MudBlazor;
using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Progress;
using PelriRa.Client.Components.TableContainer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace PelriRa.Client.Pages.POSDiscount
{
    /// <summary>
    /// The same role also gates the enable/disable column through the AuthorizeView inside each
    /// row.
    /// </summary>
    [Authorize(Roles = "POWERUSER")]
    [Route("/all-discounts")]
    public class AllPOSDiscounts : ComponentBase
    {
        [Inject]
        private IDialogService DialogService { get; set; }
        [Inject]
        private IClientPOSDiscountService ClientPOSDiscountService { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Remembered so that clearing the search goes back to page one at the page size last
        /// chosen; 10 holds until the table reports a change.
        /// </summary>
        private int RowsPerPage { get; set; } = 10;
        public string TextValue { get; set; } = string.Empty;
        /// <summary>
        /// Shared paging window. The paging handlers overwrite Skip and Take, and the
        /// enable/disable refresh reuses them, so a refresh reloads the page on screen. The first
        /// load sends the window just as it was constructed.
        /// </summary>
        private GetPaginatedDTO Paginated = new GetPaginatedDTO();
        private List<SODiscount> SODiscounts { get; set; } = new();
        private SODiscount singleSODiscount = new();
        /// <summary>
        /// While true, BuildRenderTree emits nothing but the progress bar, so the table does not
        /// exist yet.
        /// </summary>
        private bool loadingProgress = true;
        /// <summary>
        /// Passed to the table on every render; each fetch sets it before awaiting and clears it
        /// afterwards.
        /// </summary>
        private bool tableLoading = true;
        private int TotalItems { get; set; }
        private List<BreadcrumbItem> _items = new List<BreadcrumbItem>
        {
                  new BreadcrumbItem("Discount", "#", disabled: true),
                  new BreadcrumbItem("Manage", href: "/all-discounts", disabled: false),
        };

        /// <summary>
        /// The page is built by hand. Each sequence number is a fixed constant for its call site,
        /// and the numbers rise within each builder so Blazor can diff renders. Gaps such as 10 and
        /// 14 are harmless, but reusing a number for a different call site would confuse the diff.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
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
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(title => title.AddContent(6, "DISCOUNTS")));
            builder.CloseComponent();

            builder.OpenComponent<MudBreadcrumbs>(7);
            builder.AddComponentParameter(8, "Items", _items);
            builder.AddComponentParameter(9, "Class", "ml-n2");
            builder.CloseComponent();

            builder.OpenComponent<AddButton>(11);
            builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create(this, CreateDiscount));
            builder.AddComponentParameter(13, "button_name", "Add Discount");
            builder.CloseComponent();

            // The table raises three callbacks: page size changed, search text entered, and page
            // button pressed. Each is wired to one handler below.
            builder.OpenComponent<TableWithPagination<SODiscount>>(15);
            builder.AddComponentParameter(16, "RowsPerPageChanged", EventCallback.Factory.Create<TableStates>(this, HandleRowsPerPageChangedInRazor));
            builder.AddComponentParameter(17, "SearchBar", EventCallback.Factory.Create<string>(this, HandleSearchTextValue));
            builder.AddComponentParameter(18, "Paginated", EventCallback.Factory.Create<TableStates>(this, HandlePaginatedBtn));
            builder.AddComponentParameter(19, "TotalItems", TotalItems);
            builder.AddComponentParameter(20, "tableLoading", tableLoading);
            builder.AddComponentParameter(21, "THCount", 8);
            builder.AddComponentParameter(22, "Title", "DISCOUNT");
            builder.AddComponentParameter(23, "Items", SODiscounts);
            builder.AddComponentParameter(24, "ID", "table");
            builder.AddComponentParameter(25, "TableHeader", (RenderFragment)(header =>
            {
                header.AddMarkupContent(26, "<th class=\"text-center\">No.</th>");
                header.AddMarkupContent(27, "<th class=\"text-center\">Code</th>");
                header.AddMarkupContent(28, "<th class=\"text-center\">Discount Type</th>");
                header.AddMarkupContent(29, "<th class=\"text-center\">Amount</th>");
                header.AddMarkupContent(30, "<th class=\"text-center\">Percentage</th>");
                header.AddMarkupContent(31, "<th class=\"text-center\">Start</th>");
                header.AddMarkupContent(32, "<th class=\"text-center\">End</th><th></th><th></th>");
            }));
            // Each discount yields seven data cells through AddCell, then an edit cell and a
            // status cell. The cell sequences step by six because AddCell uses four consecutive
            // numbers.
            builder.AddComponentParameter(33, "RowTemplate", (RenderFragment<SODiscount>)(discount => row =>
            {
                AddCell(row, 34, "No.", discount.Id.ToString());
                AddCell(row, 40, "Code", discount.Code);
                AddCell(row, 46, "Discount Type", discount.DiscType);
                // Amount has two decimals and group separators, so 1500 shows as "P 1,500.00".
                // Percentage has no decimals, so 15 shows as "15%". Separators follow the current
                // culture.
                AddCell(row, 52, "Amount", $"P {discount.Amount:N2}");
                AddCell(row, 58, "Percentage", $"{discount.Percentage:N0}%");
                // Dates print month first with a four-digit year.
                AddCell(row, 64, "Start", discount.From.Value.ToString("MM/dd/yyyy"));
                AddCell(row, 70, "End", discount.To.Value.ToString("MM/dd/yyyy"));

                row.OpenElement(76, "td");
                row.AddAttribute(77, "class", "text-end text-sm-start");
                row.OpenComponent<UpdateButton>(78);
                // The lambda captures this row's discount, so each button navigates with its own
                // Id.
                row.AddComponentParameter(79, "OnClick", EventCallback.Factory.Create(this, () => ShowDiscount(discount.Id)));
                row.CloseComponent();
                row.CloseElement();

                row.OpenElement(80, "td");
                row.AddAttribute(81, "class", "text-end text-sm-start");
                row.OpenComponent<AuthorizeView>(82);
                row.AddComponentParameter(83, "Roles", "POWERUSER");
                // Only users in the role see this fragment. It shows one button per row: ENABLE
                // when IsActive is false, DISABLE when it is true.
                row.AddComponentParameter(84, "Authorized", (RenderFragment<AuthenticationState>)(context => actions =>
                {
                    if (!discount.IsActive)
                    {
                        AddStatusButton(actions, "Enable Discount", Color.Primary,
                            "background: #5AC0FF !important; width: 80px!important;", "custom-button mt-2 mr-2",
                            EventCallback.Factory.Create<MouseEventArgs>(this, () => EnableDiscount(discount.Id)), "ENABLE");
                    }
                    else
                    {
                        AddStatusButton(actions, "Disable Discount", Color.Error,
                            "background: #FF5F5F !important; width: 80px!important;", "custom-button mt-2",
                            EventCallback.Factory.Create<MouseEventArgs>(this, () => DisableDiscount(discount.Id)), "DISABLE");
                    }
                }));
                row.CloseComponent();
                row.CloseElement();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Writes one td using sequence through sequence+3. Callers must space their starting
        /// numbers at least four apart, and the rows use steps of six.
        /// </summary>
        private static void AddCell(RenderTreeBuilder row, int sequence, string title, string content)
        {
            row.OpenElement(sequence, "td");
            row.AddAttribute(sequence + 1, "data-title", title);
            row.AddAttribute(sequence + 2, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(sequence + 3, content);
            row.CloseElement();
        }

        /// <summary>
        /// Builds a tooltip-wrapped MudButton. Its numbering starts at 0 because it writes into the
        /// Authorized fragment's own builder, not the row builder.
        /// </summary>
        private static void AddStatusButton(RenderTreeBuilder actions, string tooltip, Color color, string style, string cssClass, EventCallback<MouseEventArgs> onClick, string label)
        {
            actions.OpenComponent<MudTooltip>(0);
            actions.AddComponentParameter(1, "Text", tooltip);
            actions.AddComponentParameter(2, "Arrow", true);
            actions.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudButton>(4);
                content.AddComponentParameter(5, "Variant", Variant.Filled);
                content.AddComponentParameter(6, "Size", Size.Small);
                content.AddComponentParameter(7, "Color", color);
                content.AddComponentParameter(8, "Style", style);
                content.AddComponentParameter(9, "Class", cssClass);
                content.AddComponentParameter(10, "DropShadow", false);
                content.AddComponentParameter(11, "OnClick", onClick);
                content.AddComponentParameter(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, label)));
                content.CloseComponent();
            }));
            actions.CloseComponent();
        }

        /// <summary>
        /// Both flags are set again before the first fetch, so the progress bar covers the whole
        /// load. The rows come from the paginated call with the initial window, not from search.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            loadingProgress = true;
            tableLoading = true;
            var response = await ClientPOSDiscountService.GetAllDiscountPaginated(Paginated);
            TotalItems = response.Count;
            SODiscounts = response.ResponseData;

            loadingProgress = false;
            tableLoading = false;
            // The table is drawn first, so the TablePaginate script finds it.
            StateHasChanged();
            // Runs only after the render forced above, so the table element is in the DOM when the
            // script looks for it.
            await JavaScript.InvokeVoidAsync("TablePaginate");
        }
        [Inject] private IJSRuntime JavaScript { get; set; }
        /// <summary>
        /// The path is relative, so it resolves against the app's base URI. forceLoad false keeps
        /// navigation inside the running client app.
        /// </summary>
        private void ShowDiscount(int id)
        {
            NavigationManager.NavigateTo($"single-discount/{id}", forceLoad: false);
        }
        /// <summary>
        /// Opens the same single-discount page without an id.
        /// </summary>
        public void CreateDiscount()
        {
            NavigationManager.NavigateTo("/single-discount", forceLoad: false);
        }
        /// <summary>
        /// Asks for confirmation through ApprovalDialog, then calls the service. The list is
        /// reloaded only when the confirmed call succeeds.
        /// </summary>
        private async Task EnableDiscount(int id)
        {
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure you want enable this discount?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", Color.Success);

            var dialog = DialogService.Show<ApprovalDialog>("Enable Discount", parameters);
            var dialogResult = await dialog.Result;

            // The dialog returns true when confirmed. Closing the dialog without that value does
            // nothing.
            if (dialogResult.Data is bool confirmed && confirmed)
            {
                var response = await ClientPOSDiscountService.EnableDiscount(id);
                // Only a positive result counts as success; zero or less leaves the list as it is,
                // with no message. The reload uses the current Skip/Take without TextValue, so it
                // returns the paged list even while a search term is set. No StateHasChanged is
                // needed, because the EventCallback bound to this Task-returning handler
                // re-renders after the task completes.
                if (response > 0)
                {
                    var paginatedResponse = await ClientPOSDiscountService.GetAllDiscountPaginated(Paginated);
                    TotalItems = paginatedResponse.Count;
                    SODiscounts = paginatedResponse.ResponseData;
                }
            }
        }

        /// <summary>
        /// Mirrors EnableDiscount with a Warning-colored dialog and the service's disable call,
        /// including the same success check and paged reload.
        /// </summary>
        private async Task DisableDiscount(int id)
        {
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure you want disable this discount?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", Color.Warning);

            var dialog = DialogService.Show<ApprovalDialog>("Disable Discount", parameters);
            var dialogResult = await dialog.Result;

            if (dialogResult.Data is bool confirmed && confirmed)
            {
                var response = await ClientPOSDiscountService.DisableDiscount(id);
                if (response > 0)
                {
                    var paginatedResponse = await ClientPOSDiscountService.GetAllDiscountPaginated(Paginated);
                    TotalItems = paginatedResponse.Count;
                    SODiscounts = paginatedResponse.ResponseData;
                }
            }
        }
        /// <summary>
        /// Turns the table state into a window; for example, page 2 at size 25 gives Skip 50 and
        /// Take 25. When a search term is set, SearchDiscount is called with the text alone, so the
        /// window is not sent. These handlers return void, so the callback re-renders before the
        /// await finishes; the explicit StateHasChanged at the end draws the fetched rows.
        /// </summary>
        private async void HandleRowsPerPageChangedInRazor(TableStates state)
        {
            tableLoading = true;
            RowsPerPage = state.PageSize;
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;
            var result = string.IsNullOrWhiteSpace(TextValue) ? await ClientPOSDiscountService.GetAllDiscountPaginated(Paginated) : await ClientPOSDiscountService.SearchDiscount(TextValue);
            TotalItems = result.Count;
            SODiscounts = result.ResponseData;
            tableLoading = false;
            StateHasChanged();
        }
        /// <summary>
        /// A non-blank term runs SearchDiscount. A blank term resets to the first page (Skip 0,
        /// Take RowsPerPage) and reloads the paged list.
        /// </summary>
        private async void HandleSearchTextValue(string textValue)
        {
            // Kept so that paging and page-size changes search again while a term is in force.
            TextValue = textValue;
            if (!string.IsNullOrWhiteSpace(textValue))
            {
                tableLoading = true;
                var response = await ClientPOSDiscountService.SearchDiscount(textValue);
                TotalItems = response.Count;
                SODiscounts = response.ResponseData;
                tableLoading = false;
                StateHasChanged();
            }
            else
            {
                tableLoading = true;
                Paginated.Skip = 0;
                Paginated.Take = RowsPerPage;
                var response = await ClientPOSDiscountService.GetAllDiscountPaginated(Paginated);
                TotalItems = response.Count;
                SODiscounts = response.ResponseData;
                tableLoading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Works like the page-size handler but leaves RowsPerPage untouched. A later cleared
        /// search therefore restarts with the last size set by a page-size change.
        /// </summary>
        private async void HandlePaginatedBtn(TableStates state)
        {
            tableLoading = true;
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;
            var result = string.IsNullOrWhiteSpace(TextValue) ? await ClientPOSDiscountService.GetAllDiscountPaginated(Paginated) : await ClientPOSDiscountService.SearchDiscount(TextValue);
            TotalItems = result.Count;
            SODiscounts = result.ResponseData;
            tableLoading = false;
            StateHasChanged();
        }
    }
}
