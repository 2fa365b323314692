/*
 * Backs a generic paged table whose parent supplies only the current rows in Items and the full
 * count in TotalItems. OnParametersSet derives the page count from TotalItems and PageSize, and
 * the handlers track page size, a zero-based current page and the search text. None of them
 * filters or slices Items. Each change goes back to the parent through a callback, with page and
 * size bundled in TableStates.
 */
using PelriRa.Client.Response;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace PelriRa.Client.Components.TableContainer
{
    public partial class TableWithPagination<TItem> : ComponentBase
    {
        [Parameter]
        public string? ID { get; set; }

        [Parameter]
        public RenderFragment TableHeader { get; set; }

        [Parameter]
        public int THCount { get; set; }
        

        [Parameter]
        public RenderFragment<TItem> RowTemplate { get; set; }


        [Parameter]
        public IEnumerable<TItem> Items { get; set; }

        [Parameter]
        public EventCallback<TableStates> RowsPerPageChanged { get; set; }

        [Parameter]
        public EventCallback<string> SearchBar { get; set; }

        [Parameter]
        public EventCallback<TableStates> Paginated { get; set; }

        [Parameter]
        public int TotalItems { get; set; }

        [Parameter]
        public bool tableLoading { get; set; }


        [Parameter]
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// This is not a parameter, so a parent re-render keeps a size chosen in
        /// HandleRowsPerPageChanged, and OnParametersSet uses it.
        /// </summary>
        public int PageSize { get; set; } = 10;

        public string SearchString { get; set; } = string.Empty;

        private int PaginationCount { get; set; } = 1;

        private int CurrPage { get; set; }

        [Inject] private IJSRuntime JavaScript { get; set; }


        protected async override Task OnInitializedAsync()
        {
            // Runs once per component instance, before the first OnParametersSet.
            await JavaScript.InvokeVoidAsync("export_excel");
        }

        protected override void OnParametersSet()
        {
            decimal totalCount = TotalItems;

            decimal pageSize = PageSize;

            // Decimal division lets Ceiling round up: 25 items at 10 per page gives 2.5, so 3
            // pages, and 0 items gives 0 pages.
            PaginationCount = (int)Math.Ceiling(totalCount / pageSize);
        }

        private async Task HandleRowsPerPageChanged(int newValue)
        {
            decimal totalCount = TotalItems;

            decimal pageSize = newValue;

            PageSize = newValue;

            // 25 items at 20 per page gives 2 pages, so an index of 2 is clamped to 1 below. A
            // newValue of 0 makes this decimal division throw.
            PaginationCount = (int)Math.Ceiling(totalCount / pageSize);

            // A larger size can leave fewer pages, so the page is kept within the new last page.
            CurrPage = Math.Min(CurrPage, Math.Max(PaginationCount - 1, 0));

            TableStates tableStates = new TableStates
            {
                Page = CurrPage,
                PageSize = PageSize
            };

            await RowsPerPageChanged.InvokeAsync(tableStates);
        }

        private async Task HandleSearchTextValue(string textValue)
        {
            SearchString = textValue;
            // The host shows a new search, or the list once the search is cleared, from its first row.
            CurrPage = 0;

            await SearchBar.InvokeAsync(textValue);
        }

        private async Task HandlePaginatedBtn(int pageValue)
        {
            // Page buttons count from 1, so button 3 becomes index 2.
            CurrPage = pageValue - 1;
            
            TableStates tableStates = new TableStates
            {
                Page = CurrPage,
                PageSize = PageSize
            };

            await Paginated.InvokeAsync(tableStates);
        }
    }
}
