/*
 * Lists expenses in a paged, searchable table, topped by four cards that show counts per approval
 * status and filter the table on click. OnInitializedAsync loads the counts and the first page;
 * until then BuildRenderTree draws only a progress bar. Every later change goes through one shared
 * GetPaginatedDTO, Paginated. The card and table handlers set its status, Skip, Take and search
 * term before each call to the expense service. A non-empty TextValue makes those handlers call
 * SearchExpenses instead of GetAllExpensesPaginated, so paging and filtering stay inside the
 * search.
 */
namespace PelriRa.Client.Pages.MasterExpense
{
    using PelriRa.Client.Components.ButtonContainer;
    using PelriRa.Client.Components.CardContainer;
    using PelriRa.Client.Components.Progress;
    using PelriRa.Client.Components.TableContainer;
    using PelriRa.Client.Response;
    using PelriRa.Client.Services.ClientMasterExpenseService;
    using PelriRa.Shared.DTOs.MasterExpenseDTO;
    using PelriRa.Shared.Enums;
    using PelriRa.Shared.Response;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.JSInterop;
    using MudBlazor;
    /// <summary>
    /// Every expense with its approval status. The same roles that file an expense can list them.
    /// </summary>
    [Authorize(Roles = nameof(AuthRoles.POWERUSER) + ", " + nameof(AuthRoles.WAREHOUSE_ADMIN))]
    [Route("/all-expense")]
    public class AllMasterExpense : ComponentBase
    {
        [Inject]
        private IJSRuntime JavaScript { get; set; }
        [Inject]
        private IClientMasterExpenseService ClientMasterExpenseService { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// The total of matching rows from the last response, used by the pager; MasterExpenses
        /// holds only the current page.
        /// </summary>
        int TotalItems { get; set; }
        /// <summary>
        /// The page size reused whenever the filter or search resets to the first page; only a
        /// rows-per-page change updates it.
        /// </summary>
        private int RowsPerPage { get; set; } = 10;
        /// <summary>
        /// The search term in force; an empty or white-space value means plain listing.
        /// </summary>
        public string TextValue { get; set; } = string.Empty;
        /// <summary>
        /// The status filter travels in Paginated.ApprovalStatus; null lists every expense.
        /// </summary>
        private GetPaginatedDTO Paginated = new GetPaginatedDTO();
        /// <summary>
        /// Fetched only in OnInitializedAsync, so the card counts stay as first loaded while the
        /// table is filtered, paged or searched.
        /// </summary>
        private PaginatedCountsResponse StatusCounts = new PaginatedCountsResponse();
        private List<GetMasterExpenseDTO> MasterExpenses = [];
        /// <summary>
        /// While true, BuildRenderTree draws the progress bar and nothing else.
        /// </summary>
        private bool loadingProgress = true;
        /// <summary>
        /// Passed to the table on each render, and set around every service call.
        /// </summary>
        private bool tableLoading = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Early return: the page body, and so the table, is not in the render tree until
            // loading ends.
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
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(title => title.AddContent(6, "EXPENSES")));
            builder.CloseComponent();

            builder.OpenComponent<MudBreadcrumbs>(7);
            builder.AddComponentParameter(8, "Items", _items);
            builder.AddComponentParameter(9, "Class", "ml-n2");
            builder.CloseComponent();

            // One card per approval status. A click filters the table by that status.
            builder.OpenComponent<MudGrid>(10);
            builder.AddComponentParameter(11, "Spacing", 3);
            builder.AddComponentParameter(12, "Class", "mt-3");
            builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(grid =>
            {
                // The All card passes null, which clears the status filter. The starts 14, 20, 26
                // and 32 keep the four cards' ranges 14–19, 20–25, 26–31 and 32–37 apart.
                AddStatusCard(grid, 14, "All", StatusCounts.AllCount, Icons.Material.Filled.ReceiptLong, "all-class", null);
                AddStatusCard(grid, 20, "Pending", StatusCounts.PendingCount, Icons.Material.Filled.PendingActions, "pending-class", ApprovalStatus.Pending);
                AddStatusCard(grid, 26, "Approved", StatusCounts.ApprovedCount, Icons.Material.Filled.CheckCircle, "approved-class", ApprovalStatus.Approved);
                AddStatusCard(grid, 32, "Rejected", StatusCounts.RejectedCount, Icons.Material.Filled.Cancel, "reject-class", ApprovalStatus.Rejected);
            }));
            builder.CloseComponent();

            builder.OpenComponent<TableWithPagination<GetMasterExpenseDTO>>(40);
            // The three table handlers are async void, so they convert to plain Action callbacks.
            // The EventCallback cannot await them, so each one calls StateHasChanged itself once
            // its data arrives.
            builder.AddComponentParameter(41, "RowsPerPageChanged", EventCallback.Factory.Create<TableStates>(this, HandleRowsPerPageChangedInRazor));
            builder.AddComponentParameter(42, "SearchBar", EventCallback.Factory.Create<string>(this, HandleSearchTextValue));
            builder.AddComponentParameter(43, "Paginated", EventCallback.Factory.Create<TableStates>(this, HandlePaginatedBtn));
            // Matches the seven header cells below, the last being the empty one over the view
            // button.
            builder.AddComponentParameter(44, "THCount", 7);
            builder.AddComponentParameter(45, "TotalItems", TotalItems);
            builder.AddComponentParameter(46, "tableLoading", tableLoading);
            // For example, Pending gives "PENDING EXPENSE"; with no status the title is "EXPENSE".
            builder.AddComponentParameter(47, "Title", Paginated.ApprovalStatus is null ? "EXPENSE" : $"{Paginated.ApprovalStatus} EXPENSE".ToUpper());
            builder.AddComponentParameter(48, "Items", MasterExpenses);
            builder.AddComponentParameter(49, "ID", "table");
            builder.AddComponentParameter(50, "TableHeader", (RenderFragment)(header =>
            {
                header.AddMarkupContent(51, "<th class=\"text-center\">No.</th>\n                ");
                header.AddMarkupContent(52, "<th class=\"text-center\">Expense Date</th>\n                ");
                header.AddMarkupContent(53, "<th class=\"text-center\">Category</th>\n                ");
                header.AddMarkupContent(54, "<th class=\"text-center\">Paid Company</th>\n                ");
                header.AddMarkupContent(55, "<th class=\"text-center\">Amount</th>\n                ");
                header.AddMarkupContent(56, "<th class=\"text-center\">Status</th>\n                <th></th>");
            }));
            builder.AddComponentParameter(57, "RowTemplate", (RenderFragment<GetMasterExpenseDTO>)(expense => row =>
            {
                row.OpenElement(58, "td");
                row.AddAttribute(59, "data-title", "No.");
                row.AddAttribute(60, "class", "py-sm-5 py-3 text-end text-sm-center");
                // The No. column shows the expense Id, not a running row number.
                row.AddContent(61, expense.Id);
                row.CloseElement();

                row.OpenElement(62, "td");
                row.AddAttribute(63, "data-title", "Date");
                row.AddAttribute(64, "class", "py-sm-5 py-3 text-end text-sm-center");
                // A null ExpenseDate leaves the cell empty; otherwise the DateTime prints in its
                // default format for the current culture.
                row.AddContent(65, expense.ExpenseDate);
                row.CloseElement();

                row.OpenElement(66, "td");
                row.AddAttribute(67, "data-title", "Category");
                row.AddAttribute(68, "class", "py-sm-5 py-3 text-end text-sm-center");
                row.AddContent(69, expense.ExpenseCategories.ToString());
                row.CloseElement();

                row.OpenElement(70, "td");
                row.AddAttribute(71, "data-title", "PaidCompany");
                row.AddAttribute(72, "class", "py-sm-5 py-3 text-end text-sm-center");
                row.AddContent(73, expense.PaidCompany);
                row.CloseElement();

                row.OpenElement(74, "td");
                row.AddAttribute(75, "data-title", "Amount");
                row.AddAttribute(76, "class", "py-sm-5 py-3 text-end text-sm-center");
                row.AddContent(77, "P ");
                // N2 groups thousands and keeps two decimals in the current culture, so 1234.5
                // shows as 1,234.50 under en-US.
                row.AddContent(78, string.Format("{0:N2}", expense.Amount));
                row.CloseElement();

                row.OpenElement(79, "td");
                row.AddAttribute(80, "data-title", "Status");
                row.AddAttribute(81, "class", "py-3 text-end text-sm-center");
                // Only three statuses get a chip; NotPaid and InReview leave the cell empty.
                switch (expense.ApprovalStatus)
                {
                    case ApprovalStatus.Pending:
                        RenderStatusChip(row, Color.Warning, "Pending");
                        break;
                    case ApprovalStatus.Approved:
                        RenderStatusChip(row, Color.Success, "Approved");
                        break;
                    case ApprovalStatus.Rejected:
                        RenderStatusChip(row, Color.Error, "Rejected");
                        break;
                }
                row.CloseElement();

                row.OpenElement(82, "td");
                row.AddAttribute(83, "class", "text-end text-sm-start");
                row.OpenElement(84, "div");
                row.AddAttribute(85, "class", "d-flex justify-content-end justify-content-sm-start");
                row.OpenComponent<ViewButton>(86);
                // The lambda captures this row's expense, so each button opens its own Id.
                row.AddComponentParameter(87, "OnClick", EventCallback.Factory.Create(this, () => ShowExpense(expense.Id)));
                row.CloseComponent();
                row.CloseElement();
                row.CloseElement();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Each card takes six sequence numbers, from sequence to sequence + 5.
        /// </summary>
        private void AddStatusCard(RenderTreeBuilder grid, int sequence, string title, int value, string icon, string iconClass, ApprovalStatus? status)
        {
            grid.OpenComponent<CardCount>(sequence);
            grid.AddComponentParameter(sequence + 1, "Title", title);
            grid.AddComponentParameter(sequence + 2, "Value", value);
            grid.AddComponentParameter(sequence + 3, "Icon", icon);
            grid.AddComponentParameter(sequence + 4, "IconBGColor", iconClass);
            // Each card captures its own status. The callback awaits FilterByStatus and re-renders
            // the page once it finishes.
            grid.AddComponentParameter(sequence + 5, "OnClick", EventCallback.Factory.Create(this, () => FilterByStatus(status)));
            grid.CloseComponent();
        }

        /// <summary>
        /// Static, so it takes the row's builder as an argument; it is called from inside the row
        /// template's switch.
        /// </summary>
        private static void RenderStatusChip(RenderTreeBuilder builder, Color color, string label)
        {
            // Region 100 gives the chip its own sequence space, so its numbers 0 to 5 cannot clash
            // with the row's numbers 58 to 87 around it.
            builder.OpenRegion(100);
            builder.OpenComponent<MudChip<string>>(0);
            builder.AddComponentParameter(1, "Variant", Variant.Text);
            builder.AddComponentParameter(2, "Size", Size.Small);
            builder.AddComponentParameter(3, "Color", color);
            builder.AddComponentParameter(4, "Class", "rounded-3 text-uppercase");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, label)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        protected override async Task OnInitializedAsync()
        {
            loadingProgress = true;
            tableLoading = true;
            // Both calls use the initial Paginated: first page, 10 rows, no status and no search
            // term.
            StatusCounts = await ClientMasterExpenseService.GetApprovalStatusCounts(Paginated);
            var response = await ClientMasterExpenseService.GetAllExpensesPaginated(Paginated);
            TotalItems = response.Count;
            MasterExpenses = response.ResponseData;
            loadingProgress = false;
            tableLoading = false;
            // The table is drawn first, so the TablePaginate script finds it.
            StateHasChanged();
            await JavaScript.InvokeVoidAsync("TablePaginate");
        }

        void ShowExpense(int id)
        {
            // A relative path resolved against the app's base URI, so id 7 goes to
            // single-expense/7.
            NavigationManager.NavigateTo($"single-expense/{id}");
        }

        /// <summary>
        /// Switching the status returns to the first page with the last rows-per-page choice; a
        /// search in force is run again within the new status.
        /// </summary>
        async Task FilterByStatus(ApprovalStatus? status)
        {
            // There is no StateHasChanged here because this Task-returning handler runs through an
            // EventCallback, which re-renders the page after the task completes.
            tableLoading = true;
            Paginated.ApprovalStatus = status;
            Paginated.Skip = 0;
            Paginated.Take = RowsPerPage;

            var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterExpenseService.GetAllExpensesPaginated(Paginated) : await ClientMasterExpenseService.SearchExpenses(Paginated);

            TotalItems = response.Count;
            MasterExpenses = response.ResponseData;
            tableLoading = false;
        }

        async void HandleRowsPerPageChangedInRazor(TableStates state)
        {
            this.tableLoading = true;
            // The chosen size is kept so that later resets to the first page reuse it.
            RowsPerPage = state.PageSize;
            // For example, Page 3 with PageSize 25 gives Skip 75.
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;

            var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterExpenseService.GetAllExpensesPaginated(Paginated) : await ClientMasterExpenseService.SearchExpenses(Paginated);

            TotalItems = response.Count;
            MasterExpenses = response.ResponseData;
            this.tableLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// The search keeps the chosen status, so it looks only among the expenses shown.
        /// </summary>
        async void HandleSearchTextValue(string textValue)
        {
            // Kept so that paging and page-size changes search again while a term is in force.
            TextValue = textValue;
            if (!string.IsNullOrWhiteSpace(textValue))
            {
                this.tableLoading = true;
                // SearchValue is set only here, and Skip and Take keep their current values.
                Paginated.SearchValue = textValue;
                var response = await ClientMasterExpenseService.SearchExpenses(Paginated);

                TotalItems = response.Count;
                MasterExpenses = response.ResponseData;
                this.tableLoading = false;
                StateHasChanged();
            }
            else
            {
                this.tableLoading = true;
                // Clearing the term returns to the first page with the kept rows per page.
                Paginated.Skip = 0;
                Paginated.Take = RowsPerPage;

                var response = await ClientMasterExpenseService.GetAllExpensesPaginated(Paginated);

                TotalItems = response.Count;
                MasterExpenses = response.ResponseData;
                this.tableLoading = false;
                StateHasChanged();
            }
        }

        async void HandlePaginatedBtn(TableStates state)
        {
            this.tableLoading = true;
            // Same page arithmetic as the rows-per-page handler, but RowsPerPage stays unchanged.
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;

            var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterExpenseService.GetAllExpensesPaginated(Paginated) : await ClientMasterExpenseService.SearchExpenses(Paginated);

            TotalItems = response.Count;
            MasterExpenses = response.ResponseData;

            this.tableLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// The first crumb is disabled; the second links back to this page.
        /// </summary>
        List<BreadcrumbItem> _items =
        [
            new BreadcrumbItem("Expense", href: "#", disabled: true),
            new BreadcrumbItem("Manage", href: "/all-expense"),
        ];
    }
}
