/*
 * Renders a paged table for data the host loads page by page. The page shows a style block, a
 * title header, a search field, a page-size select, an export button, the table itself and a
 * pagination bar. The host passes in only the current page's rows through Items and the overall
 * count through TotalItems. The component keeps the current page index and page size itself. Each
 * search, size change or page click updates that state and raises an event callback, so the host
 * can fetch the matching rows and send new parameters. OnParametersSet recomputes the page count
 * each time parameters arrive.
 */
using PelriRa.Client.Response;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Net;
using System.IO;
using Microsoft.AspNetCore.SignalR.Client;

namespace PelriRa.Client.Components.TableContainer
{
    /// <summary>
    /// Generic over the row type; TItem is only handed to RowTemplate, so the component never reads
    /// item fields itself.
    /// </summary>
    public class TableWithPaginationAttendance<TItem> : ComponentBase
    {
        /// <summary>
        /// Emitted as raw markup at the top of every render. The rules under the 600px media query
        /// stack each cell as a block and print its data-title attribute as a label, so cells in a
        /// row template need data-title for those labels to appear on narrow screens.
        /// </summary>
        private const string TableStyles = """
            <style>
                .search-input {
                    background-color: #F5F7FC;
                    border-radius: 10px;
                    margin-bottom: 13px !important;
                }

                .total-items-text {
                    font-size: 14px !important;
                    letter-spacing: -.2px !important;
                    font-family: 'Poppins' !important;
                    color: #6F7E9F !important;
                }

                .mud-input.mud-input-outlined .mud-input-outlined-border {
                    border-color: #E1E5E9 !important;
                    border-radius: 10px !important;
                    font-size: 13px !important;
                }

                .mud-input-control > .mud-input-control-input-container > .mud-input-label-outlined.mud-input-label-inputcontrol {
                    font-size: 14px !important;
                    letter-spacing: .5px !important;
                    font-family: 'Poppins' !important;
                    background-color: #F5F7FC;
                    color: #7482A3 !important;
                }

                .mud-input > textarea.mud-input-root-outlined.mud-input-root-margin-dense, .mud-input > input.mud-input-root-outlined.mud-input-root-margin-dense, div.mud-input-slot.mud-input-root-outlined.mud-input-root-margin-dense {
                    font-size: 14px !important;
                    padding-top: 14px !important;
                    padding-bottom: 14px !important;
                }

                .mud-button-filled.mud-button-filled-warning {
                    box-shadow: none !important;
                    background-color: #39853F !important;
                }

                .table td {
                    white-space: nowrap !important;
                }

                tr td {
                    padding-left: 25px !important;
                    padding-right: 25px !important;
                }

                .dt-button {
                    font-family: 'Poppins' !important;
                    font-size: 13px !important;
                    letter-spacing: .5px !important;
                    font-weight: 400 !important;
                    border-radius: 7px !important;
                    text-transform: uppercase !important;
                    color: #fff !important;
                    border: 0px !important;
                    background: #FF5F5F !important; /* fallback for old browsers */
                    padding-top: 9px !important;
                    padding-bottom: 9px !important;
                }

                div.dt-buttons > .dt-button:first-child, div.dt-buttons > div.dt-button-split .dt-button:first-child {
                    margin-bottom: 23px;
                }

                div.dt-button-collection {
                    background: #FF5F5F !important; /* fallback for old browsers */
                }

                @media only screen and (max-width: 600px) {
                    /* Force table to not be like tables anymore */
                    #no-more-tables table,
                    #no-more-tables thead,
                    #no-more-tables tbody,
                    #no-more-tables th,
                    #no-more-tables td,
                    #no-more-tables tr {
                        display: block;
                    }
                        /* Hide table headers (but not display: none;, for accessibility) */
                        #no-more-tables thead tr {
                            position: absolute;
                            top: -9999px;
                            left: -9999px;
                        }

                    #no-more-tables tr {
                        border-bottom: 2px solid #E4E7EF;
                    }

                    #no-more-tables td {
                        /* Behave  like a "row" */
                        border: none;
                        border-bottom: 1px solid #E4E7EF;
                        position: relative;
                        padding-left: 50%;
                        white-space: normal;
                        text-align: left;
                        color: #536B89 !important;
                        border-radius: 0px;
                        font-size: 12px !important;
                    }

                        #no-more-tables td:before {
                            /* Now like a table header */
                            position: absolute;
                            /* Top/left values mimic padding */
                            top: 12px;
                            left: 18px;
                            width: 45%;
                            padding-right: 10px;
                            white-space: nowrap;
                            text-align: left;
                            font-weight: 500;
                            color: #536B89 !important;
                            letter-spacing: .3px !important;
                        }
                        /*
                Label the data
                */
                        #no-more-tables td:before {
                            content: attr(data-title);
                        }
            </style>

            """;

        /// <summary>
        /// SVG path markup passed as the search field's adornment icon.
        /// </summary>
        private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";

        /// <summary>
        /// Choices in the page-size select; the default PageSize of 10 is among them, so the select
        /// opens on a listed value.
        /// </summary>
        private static readonly int[] PageSizeOptions = { 10, 20, 50, 100 };

        [Inject]
        private IJSRuntime JavaScript { get; set; }
        /// <summary>
        /// Written as the id attribute of the table element.
        /// </summary>
        [Parameter]
        public string ID { get; set; }
        [Parameter]
        public RenderFragment TableHeader { get; set; }
        /// <summary>
        /// Used as the colspan of the "No results found" cell, so it should equal the number of
        /// header cells for that message to span the table.
        /// </summary>
        [Parameter]
        public int THCount { get; set; }
        [Parameter]
        public RenderFragment<TItem> RowTemplate { get; set; }
        /// <summary>
        /// Holds only the current page's rows and must not be null, since rendering calls Any,
        /// iterates it and calls Count. A lazy query is therefore run several times per render.
        /// </summary>
        [Parameter]
        public IEnumerable<TItem> Items { get; set; }
        /// <summary>
        /// Receives the zero-based page index together with the newly chosen page size.
        /// </summary>
        [Parameter]
        public EventCallback<TableStates> RowsPerPageChanged { get;set; }
        /// <summary>
        /// Receives the search field's text each time the field reports a new value.
        /// </summary>
        [Parameter]
        public EventCallback<string> SearchBar { get;set; }
        /// <summary>
        /// Receives the zero-based page index the user picked, plus the current page size.
        /// </summary>
        [Parameter]
        public EventCallback<TableStates> Paginated { get;set; }
        [Parameter]
        public string Title { get; set; } = "";

        /// <summary>
        /// Count across all pages; it drives the number of pagination buttons and the figure after
        /// "of".
        /// </summary>
        [Parameter]
        public int TotalItems { get; set; }
        /// <summary>
        /// When true, a loading component is placed inside the table element in place of the header
        /// and body.
        /// </summary>
        [Parameter] 
        public bool tableLoading { get; set; }

        /// <summary>
        /// Not a parameter, so a host re-render does not reset it; only the page-size select
        /// changes it.
        /// </summary>
        public int PageSize { get; set; } = 10;

        /// <summary>
        /// Last text reported by the search field.
        /// </summary>
        public string SearchString { get; set; } = string.Empty;
        /// <summary>
        /// Ceiling of TotalItems over PageSize: 45 items at 10 per page gives 5. With TotalItems 0
        /// it is 0.
        /// </summary>
        private int PaginationCount { get; set; } = 1;
        /// <summary>
        /// Zero-based, while MudPagination counts from one, hence the +1 when binding Selected and
        /// the -1 in HandlePaginatedBtn.
        /// </summary>
        private int CurrPage { get; set; } = 0;

        /// <summary>
        /// Hand-written render tree. Sequence numbers must stay fixed constants tied to their place
        /// in the code, because Blazor's diffing matches frames by them. Gaps are allowed, but
        /// numbers should rise in code order and must not be computed at run time.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, TableStyles);

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "mt-11 px-6 px-sm-14 pt-0 pt-sm-3 pb-5 mb-15");
            builder.AddAttribute(3, "style", "background: white; border-radius: 15px;");

            // Section title component; the Title parameter is passed under the name "title".
            builder.OpenComponent<PelriRa.Client.Components.Header.TableHeader>(4);
            builder.AddComponentParameter(5, "title", Title);
            builder.CloseComponent();

            // Toolbar row holding the search field on one side and the page-size select on the
            // other.
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-sm-flex d-block justify-content-sm-between mb-2 mt-n3");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "w-auto mb-3 mb-sm-0");
            builder.OpenComponent<MudTextField<string>>(11);
            builder.AddComponentParameter(12, "Adornment", Adornment.End);
            builder.AddComponentParameter(13, "Margin", Margin.Dense);
            builder.AddComponentParameter(14, "AdornmentIcon", SearchIcon);
            builder.AddComponentParameter(15, "Label", "Search");
            builder.AddComponentParameter(16, "Variant", Variant.Outlined);
            // Only ValueChanged is wired, with no Value, so the field keeps its own text. Each
            // reported change goes to HandleSearchTextValue.
            builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, HandleSearchTextValue));
            builder.AddComponentParameter(18, "Class", "search-input");
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "d-flex");
            builder.AddMarkupContent(22, "<p class=\"total-items-text mt-4 mr-2\">\n                Show\n            </p>");
            builder.OpenComponent<MudSelect<int>>(23);
            // One-way binding: the select shows PageSize, and a new choice goes through
            // HandleRowsPerPageChanged, which updates PageSize.
            builder.AddComponentParameter(24, "Value", PageSize);
            builder.AddComponentParameter(25, "Variant", Variant.Outlined);
            builder.AddComponentParameter(26, "AnchorOrigin", Origin.BottomCenter);
            builder.AddComponentParameter(27, "Style", "width:70px!important;");
            builder.AddComponentParameter(28, "Margin", Margin.Dense);
            builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<int>(this, HandleRowsPerPageChanged));
            // Child content gets its own builder. Sequence numbers 31 and 32 repeat for each
            // option, which is correct because they mark a position in code, not an item.
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(options =>
            {
                foreach (int size in PageSizeOptions)
                {
                    options.OpenComponent<MudSelectItem<int>>(31);
                    options.AddComponentParameter(32, "Value", size);
                    options.CloseComponent();
                }
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(43, "<p class=\"total-items-text mt-4 ml-2\">\n                Entries\n            </p>");
            builder.CloseElement();
            builder.CloseElement();

            // Rendered with no parameters.
            builder.OpenComponent<PelriRa.Client.Components.ButtonContainer.ExportButton>(45);
            builder.CloseComponent();

            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "style", "overflow-x: auto;");
            // This id is the one the narrow-screen rules in TableStyles target.
            builder.AddAttribute(49, "id", "no-more-tables");
            builder.OpenElement(50, "table");
            builder.AddAttribute(51, "class", "table tbl-parent w-100");
            builder.AddAttribute(52, "id", ID);
            if (tableLoading)
            {
                builder.OpenComponent<PelriRa.Client.Components.Progress.TableLoading>(53);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(54, "thead");
                builder.OpenElement(55, "tr");
                builder.AddContent(56, TableHeader);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(57, "tbody");
                // An empty page shows one message row instead of data rows.
                if (Items.Any())
                {
                    foreach (TItem item in Items)
                    {
                        // With no RowTemplate, nothing is written for any item, so the body stays
                        // empty rather than showing the message row.
                        if (RowTemplate != null)
                        {
                            builder.OpenElement(58, "tr");
                            builder.AddContent(59, RowTemplate(item));
                            builder.CloseElement();
                        }
                    }
                }
                else
                {
                    builder.OpenElement(60, "tr");
                    builder.OpenElement(61, "td");
                    // Spans the row across THCount columns.
                    builder.AddAttribute(62, "colspan", THCount);
                    builder.AddAttribute(63, "class", "py-sm-5 py-3");
                    builder.AddAttribute(64, "style", "font-size: 15px; white-space: nowrap; text-align: center;");
                    builder.AddContent(65, "No results found");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "d-sm-flex d-block text-center text-sm-start justify-content-sm-between");

            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "mt-7");
            builder.OpenElement(71, "p");
            builder.AddAttribute(72, "class", "total-items-text");
            // The range is that of the current page: page 2 of 10 rows shows 11 to 20. The figure
            // after "of" is TotalItems from the host.
            builder.AddMarkupContent(73, "\n                Showing ");
            // On a last, partial page with CurrPage 4, PageSize 10 and 3 items, this shows "41 to
            // 43". The upper bound uses the actual row count, not the page size.
            builder.AddContent(74, $"{CurrPage * PageSize + 1} to {CurrPage * PageSize + Items.Count()}");
            builder.AddContent(75, " of ");
            builder.AddContent(76, TotalItems);
            builder.AddMarkupContent(77, " entries\n            ");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "mt-2");
            builder.AddAttribute(81, "style", "text-align: end;");
            builder.OpenComponent<MudPagination>(82);
            builder.AddComponentParameter(83, "Rectangular", true);
            builder.AddComponentParameter(84, "ShowFirstButton", true);
            builder.AddComponentParameter(85, "ShowLastButton", true);
            builder.AddComponentParameter(86, "Color", Color.Warning);
            builder.AddComponentParameter(87, "Class", "mt-4");
            // Count comes from PaginationCount, which OnParametersSet or HandleRowsPerPageChanged
            // has just recomputed.
            builder.AddComponentParameter(88, "Count", PaginationCount);
            // One-based for MudPagination: CurrPage 0 selects button 1.
            builder.AddComponentParameter(89, "Selected", CurrPage + 1);
            builder.AddComponentParameter(90, "SelectedChanged", EventCallback.Factory.Create<int>(this, HandlePaginatedBtn));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs once per component instance. The identifier is resolved on the browser's global
        /// object, so the page must define a function named export_excel or the call fails with a
        /// JSException.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await JavaScript.InvokeVoidAsync("export_excel");
        }
        /// <summary>
        /// Runs after every parameter update, so a new TotalItems from the host resizes the
        /// pagination bar. Decimal division keeps the remainder: 45/10 as integers would give 4,
        /// but 4.5 rounds up to 5. PageSize is never 0 here, because it is only set from
        /// PageSizeOptions. CurrPage is not adjusted here.
        /// </summary>
        protected override void OnParametersSet()
        {
            decimal totalCount = TotalItems;
            decimal pageSize = PageSize;
            PaginationCount = (int)Math.Ceiling(totalCount / pageSize);
        }

        /// <summary>
        /// Recomputes the page count with the new size before notifying the host, so the state sent
        /// already matches the new layout.
        /// </summary>
        private async Task HandleRowsPerPageChanged(int newValue)
        {
            decimal totalCount = TotalItems;
            decimal pageSize = newValue;
            PageSize = newValue;
            PaginationCount = (int)Math.Ceiling(totalCount / pageSize);
            // CurrPage is zero-based; a larger size can leave fewer pages, so it is kept within
            // the new last page.
            CurrPage = Math.Min(CurrPage, Math.Max(PaginationCount - 1, 0));
            // State handed to the host; Page is zero-based.
            TableStates state = new()
            {
                Page = CurrPage,
                PageSize = PageSize,
            };
            await RowsPerPageChanged.InvokeAsync(state);
        }
        /// <summary>
        /// Any change of search text, including clearing it, resets paging and reports the raw text
        /// to the host.
        /// </summary>
        private async Task HandleSearchTextValue(string textValue)
        {
            SearchString = textValue;
            // The host shows a new search, or the list once the search is cleared, from its first row.
            CurrPage = 0;
            await SearchBar.InvokeAsync(textValue);
        }

        /// <summary>
        /// pageValue is the one-based button MudPagination reports: clicking 3 sets CurrPage to 2.
        /// </summary>
        private async Task HandlePaginatedBtn(int pageValue)
        {
            CurrPage = pageValue - 1;
            TableStates state = new()
            {
                Page = CurrPage,
                PageSize = PageSize,
            };
            // The host is expected to load that page and pass back new Items and TotalItems, which
            // triggers OnParametersSet and a re-render.
            await Paginated.InvokeAsync(state);
        }
    }
}
