/*
 * A routed Blazor page for authorised roles that lists RFM records in a paged, searchable table,
 * builds its markup by hand in BuildRenderTree, and shows one record in a dialog.
 * OnInitializedAsync loads the first page while a progress bar stands in for the page. The table's
 * paging, page-size and search events then refill RFMs and TotalItems through the warehouse
 * service. All three handlers share Paginated for offsets and TextValue for the search text, which
 * decides between the paged list and a search. Rows open the dialog in place, or navigate to the
 * edit and create routes.
 */
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Progress;
using PelriRa.Client.Components.TableContainer;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientWarehouseService;
using PelriRa.Shared.DTOs.WarehouseDTO;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;

namespace PelriRa.Client.Pages.WarehouseRFM
{
    [Route("/all-rfms")]
    [Authorize(Roles = "POWERUSER, WAREHOUSE_ADMIN")]
    public class AllRFMs : ComponentBase
    {
        [Inject]
        private IJSRuntime JavaScript { get; set; }

        [Inject]
        private IClientWarehouseService ClientWarehouseService { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// The page size for resetting to the first page after a search is cleared. Only the
        /// rows-per-page handler updates it; the page-button handler does not.
        /// </summary>
        private int RowsPerPage { get; set; } = 10;

        private int TotalItems { get; set; }

        /// <summary>
        /// While this holds non-whitespace text, both paging handlers call SearchRFM instead of the
        /// paged list.
        /// </summary>
        public string TextValue { get; set; } = string.Empty;

        /// <summary>
        /// Holds Skip and Take for GetAllRFMPaginated. The same instance is sent again by every
        /// handler after they overwrite its fields.
        /// </summary>
        private GetPaginatedDTO Paginated = new();
        private List<GetRFMDTO> RFMs = new();
        /// <summary>
        /// Set by ShowRFM and passed as the Id of the ViewRFM inside the dialog.
        /// </summary>
        private int RFMID;

        private bool visible;

        /// <summary>
        /// When true, BuildRenderTree emits only the progress bar. It starts true, so the first
        /// render happens before any data arrives.
        /// </summary>
        private bool loadingProgress = true;

        private bool tableLoading = true;
        private DialogOptions dialogOptions = new() { MaxWidth = MaxWidth.ExtraLarge, FullWidth = true, CloseButton = true };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The early return skips the table, so the TablePaginate script can only find rows
            // after this flag is cleared.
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
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(title => title.AddContent(6, "WAREHOUSE")));
            builder.CloseComponent();

            builder.OpenComponent<MudBreadcrumbs>(7);
            builder.AddComponentParameter(8, "Items", _items);
            builder.AddComponentParameter(9, "Class", "ml-n2");
            builder.CloseComponent();
            builder.AddMarkupContent(10, "\n\n        ");

            builder.OpenComponent<AddButton>(11);
            builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create(this, CreateRFM));
            builder.AddComponentParameter(13, "button_name", "Add Entry");
            builder.CloseComponent();
            builder.AddMarkupContent(14, "\n\n        ");

            // Six header cells: five labelled and a blank one over the button column. This matches
            // THCount below.
            RenderFragment headerContent = header =>
            {
                header.AddMarkupContent(26, "<th class=\"text-center\">No.</th>\n                ");
                header.AddMarkupContent(27, "<th class=\"text-center\">Batch</th>\n                ");
                header.AddMarkupContent(28, "<th class=\"text-center\">Person In Charge</th>\n                ");
                header.AddMarkupContent(29, "<th class=\"text-center\">Weight Raw</th>\n                ");
                header.AddMarkupContent(30, "<th class=\"text-center\">Weight Peeled</th>\n                <th></th>");
            };

            // Each row's buttons capture that row's rfm.Id, so each click acts on its own record.
            RenderFragment<GetRFMDTO> rowContent = rfm => row =>
            {
                const string cellClass = "py-sm-5 py-3 text-end text-sm-center";

                row.OpenElement(32, "td");
                row.AddAttribute(33, "data-title", "No.");
                row.AddAttribute(34, "class", cellClass);
                row.AddContent(35, rfm.Id);
                row.CloseElement();
                row.AddMarkupContent(36, "\n                ");

                row.OpenElement(37, "td");
                row.AddAttribute(38, "data-title", "Batch");
                row.AddAttribute(39, "class", cellClass);
                // Only the exact string "Farm" gives the prefix F. Any other Location, including
                // null, gives W.
                if (rfm.Location == "Farm")
                {
                    row.AddContent(40, "F");
                }
                else
                {
                    row.AddContent(41, "W");
                }
                // This literal includes leading spaces before the dash, so they become part of the
                // cell text.
                row.AddContent(42, "                    -");
                row.AddContent(43, rfm.BatchName);
                row.AddContent(44, "-");
                // Month, day and two-digit year, then a dash and 24-hour hour and minute. A batch
                // "A1" from a farm reads roughly F-A1-MMddyy-HHmm.
                row.AddContent(45, rfm.DateCreated.ToString("MMddyy-HHmm"));
                row.CloseElement();
                row.AddMarkupContent(46, "\n                ");

                row.OpenElement(47, "td");
                row.AddAttribute(48, "data-title", "PersonInCharge");
                row.AddAttribute(49, "class", cellClass);
                row.AddContent(50, rfm.PersonInCharge);
                row.CloseElement();
                row.AddMarkupContent(51, "\n                ");

                row.OpenElement(52, "td");
                row.AddAttribute(53, "data-title", "WeightRaw");
                row.AddAttribute(54, "class", cellClass);
                // N2 uses the current culture. Under en-US, 1234.5 shows as 1,234.50.
                row.AddContent(55, string.Format("{0:N2}", rfm.WeightRaw));
                row.CloseElement();
                row.AddMarkupContent(56, "\n                ");

                row.OpenElement(57, "td");
                row.AddAttribute(58, "data-title", "WeightPeeled");
                row.AddAttribute(59, "class", cellClass);
                row.AddContent(60, string.Format("{0:N2}", rfm.WeightPeeled));
                row.CloseElement();
                row.AddMarkupContent(61, "\n                ");

                row.OpenElement(62, "td");
                row.AddAttribute(63, "style", "white-space: nowrap");
                row.OpenElement(64, "div");
                row.AddAttribute(65, "class", "d-flex justify-content-end justify-content-sm-start");

                row.OpenComponent<ViewButton>(66);
                row.AddComponentParameter(67, "OnClick", EventCallback.Factory.Create(this, () => ShowRFM(rfm.Id)));
                row.CloseComponent();

                // The edit button appears only while the record has no peeled images. Once
                // ImagePeeleds has any entry, only the view button is left.
                if (rfm.ImagePeeleds.Count == 0)
                {
                    row.OpenComponent<UpdateButton>(68);
                    row.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create(this, () => UpdateRFM(rfm.Id)));
                    row.CloseComponent();
                }

                row.CloseElement();
                row.CloseElement();
            };

            // The table reports paging and search through callbacks, and receives data only
            // through TotalItems, tableLoading and Items. Each handler must set those and
            // re-render so the table can update.
            builder.OpenComponent<TableWithPagination<GetRFMDTO>>(15);
            builder.AddComponentParameter(16, "RowsPerPageChanged", EventCallback.Factory.Create<TableStates>(this, HandleRowsPerPageChangedInRazor));
            builder.AddComponentParameter(17, "SearchBar", EventCallback.Factory.Create<string>(this, HandleSearchTextValue));
            builder.AddComponentParameter(18, "Paginated", EventCallback.Factory.Create<TableStates>(this, HandlePaginatedBtn));
            builder.AddComponentParameter(19, "THCount", 6);
            builder.AddComponentParameter(20, "TotalItems", TotalItems);
            builder.AddComponentParameter(21, "tableLoading", tableLoading);
            builder.AddComponentParameter(22, "Title", "WAREHOUSE");
            builder.AddComponentParameter(23, "Items", RFMs);
            builder.AddComponentParameter(25, "TableHeader", headerContent);
            builder.AddComponentParameter(31, "RowTemplate", rowContent);
            builder.CloseComponent();

            builder.CloseElement();

            // The dialog stays in the tree on every render, and Visible decides whether it shows.
            builder.OpenComponent<MudDialog>(70);
            builder.AddComponentParameter(71, "Options", dialogOptions);
            // VisibleChanged writes the dialog's own close action back into visible. Without it,
            // the next ShowRFM toggle would start from a stale value.
            builder.AddComponentParameter(72, "Visible", visible);
            builder.AddComponentParameter(73, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => visible = value));
            // ViewRFM gets RFMID as it stands at render time, so ShowRFM sets the Id before the
            // re-render that opens the dialog.
            builder.AddComponentParameter(74, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ViewRFM>(75);
                content.AddComponentParameter(76, "Id", RFMID);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void OpenDialog()
        {
            visible = true;
        }

        /// <summary>
        /// Both loading flags clear once the service call returns, before the JS call. If the
        /// service call throws, the progress bar stays in place of the page.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            loadingProgress = true;
            tableLoading = true;

            // The Paginated object is still in its default state here, so its initial Skip and
            // Take decide the first page.
            var response = await ClientWarehouseService.GetAllRFMPaginated(Paginated);
            TotalItems = response.Count;
            RFMs = response.ResponseData;

            loadingProgress = false;
            tableLoading = false;

            // The table is rendered first, so the script finds its rows.
            StateHasChanged();
            await JavaScript.InvokeVoidAsync("TablePaginate");
        }

        /// <summary>
        /// Called from a row's view button.
        /// </summary>
        private void ShowRFM(int id)
        {
            // This toggles visible rather than setting it to true. It relies on VisibleChanged
            // to have reset it to false when the dialog closed.
            visible = !visible;
            RFMID = id;
        }
        /// <summary>
        /// Sends the record's Id as a route segment. It is reached only from rows without peeled
        /// images.
        /// </summary>
        private void UpdateRFM(int id)
        {
            NavigationManager.NavigateTo($"/single-rfm/{id}");
        }

        /// <summary>
        /// The same route as editing, but with no Id segment.
        /// </summary>
        private void CreateRFM()
        {
            NavigationManager.NavigateTo("/single-rfm");
        }

        /// <summary>
        /// These handlers are async void. The event callback re-renders once the synchronous part
        /// returns, before the awaited data arrives, so each handler calls StateHasChanged itself
        /// at the end.
        /// </summary>
        private async void HandleRowsPerPageChangedInRazor(TableStates state)
        {
            tableLoading = true;

            RowsPerPage = state.PageSize;
            // Page is zero-based here: page 2 with a page size of 10 gives Skip 20 and Take 10.
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;

            // The search branch passes TextValue and null, not Paginated, so the computed Skip and
            // Take reach the service only when no search text is present.
            var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientWarehouseService.GetAllRFMPaginated(Paginated)
                : await ClientWarehouseService.SearchRFM(TextValue, null);
            TotalItems = response.Count;
            RFMs = response.ResponseData;

            tableLoading = false;
            StateHasChanged();
        }

        private async void HandleSearchTextValue(string textValue)
        {
            // Null, empty or whitespace-only text is not sent to the search service. It resets the
            // table to the first unfiltered page instead. TextValue keeps the text, so the paging
            // handlers go on searching while it is there.
            TextValue = textValue;
            if (!string.IsNullOrWhiteSpace(textValue))
            {
                tableLoading = true;

                var response = await ClientWarehouseService.SearchRFM(textValue, null);

                TotalItems = response.Count;
                RFMs = response.ResponseData;

                tableLoading = false;
                StateHasChanged();
            }
            else
            {
                tableLoading = true;
                // Clearing the search always returns to the first page at the last page size
                // chosen. For example, with RowsPerPage 25 this sets Skip 0 and Take 25.
                Paginated.Skip = 0;
                Paginated.Take = RowsPerPage;

                var response = await ClientWarehouseService.GetAllRFMPaginated(Paginated);
                TotalItems = response.Count;
                RFMs = response.ResponseData;

                tableLoading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// The same as the rows-per-page handler, except that RowsPerPage is left as it was.
        /// </summary>
        private async void HandlePaginatedBtn(TableStates state)
        {
            tableLoading = true;

            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;

            var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientWarehouseService.GetAllRFMPaginated(Paginated)
                : await ClientWarehouseService.SearchRFM(TextValue, null);
            TotalItems = response.Count;
            RFMs = response.ResponseData;

            tableLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// The first two crumbs are disabled placeholders with "#" links. Only "Manage" links back
        /// to this page's route.
        /// </summary>
        private List<BreadcrumbItem> _items = new()
        {
            new("Warehouse", href: "#", disabled: true),
            new("RFM", href: "#", disabled: true),
            new("Manage", href: "/all-rfms")
        };
    }
}
