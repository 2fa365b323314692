/*
 * Shows pending expenses to power users in a paged, searchable table, and lets them approve or
 * reject each pending row once a dialog confirms it. On first load it fetches one page of pending
 * expenses and shows a progress bar until that fetch is done. The table component reports page
 * changes, page-size changes and search text through callbacks. Each callback changes the shared
 * Paginated object in place and fetches again, using the search call when TextValue holds text and
 * the plain listing otherwise. After a successful approve or reject, the listing is fetched again
 * with the current Paginated so the table reflects the change.
 */
namespace PelriRa.Client.Pages.MasterExpense
{
    using PelriRa.Client.Components.ButtonContainer;
    using PelriRa.Client.Components.Dialog;
    using PelriRa.Client.Components.Progress;
    using PelriRa.Client.Components.TableContainer;
    using PelriRa.Client.Response;
    using PelriRa.Client.Services.ClientMasterExpenseService;
    using PelriRa.Shared.DTOs.MasterExpenseDTO;
    using PelriRa.Shared.Enums;
    using PelriRa.Shared.Models.MasterExpense;
    using PelriRa.Shared.Response;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.JSInterop;
    using MudBlazor;
    [Authorize(Roles = "POWERUSER")]
    [Route("/all-expense-approval")]
    public class AllMasterExpenseApproval : ComponentBase
    {
        [Inject]
        private IJSRuntime? JavaScript { get; set; }
        [Inject]
        private IDialogService? DialogService { get; set; }
        [Inject]
        private IClientMasterExpenseService? ClientMasterExpenseService { get; set; }
        [Inject]
        private NavigationManager? NavigationManager { get; set; }

        /// <summary>
        /// Passed to the table as the total for its pager and replaced by response.Count on every
        /// fetch, so it tracks the server's count rather than the rows held in MasterExpenses.
        /// </summary>
        int TotalItems { get; set; }
        /// <summary>
        /// Starts at 10 and changes only when the page size changes; clearing the search copies it
        /// back into Paginated.Take so the restored list keeps the chosen size.
        /// </summary>
        private int RowsPerPage { get; set; } = 10;
        /// <summary>
        /// An empty or whitespace value means list mode; any other text makes paging and page-size
        /// changes call the search endpoint instead.
        /// </summary>
        public string TextValue { set; get; } = string.Empty;
        /// <summary>
        /// One instance is shared by every fetch, so Skip, Take and SearchValue set by one handler
        /// carry into the next call from any other handler.
        /// </summary>
        private GetPaginatedDTO Paginated = new GetPaginatedDTO();
        private List<GetMasterExpenseDTO> MasterExpenses = [];
        MasterExpense singleMasterExpense = new MasterExpense();
        /// <summary>
        /// While true, BuildRenderTree emits only the progress bar; it becomes false once the first
        /// fetch in OnInitializedAsync has finished.
        /// </summary>
        private bool loadingProgress = true;
        /// <summary>
        /// Passed to the table so it can show its own loading state during refetches; each handler
        /// sets it before the service call and clears it after.
        /// </summary>
        private bool tableLoading = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returning early means no table exists in the render tree until the first data
            // arrives, which is why the script call in OnInitializedAsync waits for a render.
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
            builder.AddComponentParameter(9, "Class", "ml-n2 mb-n5");
            builder.CloseComponent();
            builder.AddMarkupContent(10, "\n\n        ");

            builder.OpenComponent<TableWithPagination<GetMasterExpenseDTO>>(11);
            builder.AddComponentParameter(12, "RowsPerPageChanged", EventCallback.Factory.Create<TableStates>(this, HandleRowsPerPageChangedInRazor));
            builder.AddComponentParameter(13, "SearchBar", EventCallback.Factory.Create<string>(this, HandleSearchTextValue));
            builder.AddComponentParameter(14, "Paginated", EventCallback.Factory.Create<TableStates>(this, HandlePaginatedBtn));
            // The value 6 matches the header below, which has five labeled columns plus an empty
            // one for the action buttons.
            builder.AddComponentParameter(15, "THCount", 6);
            builder.AddComponentParameter(16, "TotalItems", TotalItems);
            builder.AddComponentParameter(17, "tableLoading", tableLoading);
            builder.AddComponentParameter(18, "Title", "EXPENSE");
            builder.AddComponentParameter(19, "Items", MasterExpenses);
            builder.AddComponentParameter(20, "ID", "table");
            builder.AddComponentParameter(21, "TableHeader", (RenderFragment)(header =>
            {
                header.AddMarkupContent(22, "<th class=\"text-center\">No.</th>\n                ");
                header.AddMarkupContent(23, "<th class=\"text-center\">Expense Date</th>\n                ");
                header.AddMarkupContent(24, "<th class=\"text-center\">Category</th>\n                ");
                header.AddMarkupContent(25, "<th class=\"text-center\">Paid Company</th>\n                ");
                header.AddMarkupContent(26, "<th class=\"text-center\">Amount</th>\n                <th></th>");
            }));
            // Called once per expense; the row lambdas capture that expense, so each button acts
            // on its own row's Id.
            builder.AddComponentParameter(27, "RowTemplate", (RenderFragment<GetMasterExpenseDTO>)(expense => row =>
            {
                row.OpenElement(28, "td");
                row.AddAttribute(29, "data-title", "No.");
                row.AddAttribute(30, "class", "py-sm-5 py-3 text-end text-sm-center");
                row.AddContent(31, expense.Id);
                row.CloseElement();
                row.AddMarkupContent(32, "\n                ");

                row.OpenElement(33, "td");
                row.AddAttribute(34, "data-title", "Date");
                row.AddAttribute(35, "class", "py-sm-5 py-3 text-end text-sm-center");
                row.AddContent(36, expense.ExpenseDate);
                row.CloseElement();
                row.AddMarkupContent(37, "\n                ");

                row.OpenElement(38, "td");
                row.AddAttribute(39, "data-title", "Category");
                row.AddAttribute(40, "class", "py-sm-5 py-3 text-end text-sm-center");
                row.AddContent(41, expense.ExpenseCategories.ToString());
                row.CloseElement();
                row.AddMarkupContent(42, "\n                ");

                row.OpenElement(43, "td");
                row.AddAttribute(44, "data-title", "PaidCompany");
                row.AddAttribute(45, "class", "py-sm-5 py-3 text-end text-sm-center");
                row.AddContent(46, expense.PaidCompany);
                row.CloseElement();
                row.AddMarkupContent(47, "\n                ");

                row.OpenElement(48, "td");
                row.AddAttribute(49, "data-title", "Amount");
                row.AddAttribute(50, "class", "py-sm-5 py-3 text-end text-sm-center");
                row.AddContent(51, "P ");
                // With N2, an amount of 1234.5 renders as 1,234.50 under a culture that groups
                // with commas, giving P 1,234.50 together with the prefix above.
                row.AddContent(52, string.Format("{0:N2}", expense.Amount));
                row.CloseElement();
                row.AddMarkupContent(53, "\n                ");

                row.OpenElement(54, "td");
                row.AddAttribute(55, "class", "text-end text-sm-start");
                row.OpenElement(56, "div");
                row.AddAttribute(57, "class", "d-flex justify-content-end justify-content-sm-start");

                row.OpenComponent<ViewButton>(58);
                row.AddComponentParameter(59, "OnClick", EventCallback.Factory.Create(this, () => ShowExpenses(expense.Id)));
                row.CloseComponent();

                // Only pending rows get the approve and reject buttons; rows in any other status
                // show only the view button.
                if (expense.ApprovalStatus == ApprovalStatus.Pending)
                {
                    row.OpenComponent<ApproveButton>(60);
                    row.AddComponentParameter(61, "OnClick", EventCallback.Factory.Create(this, () => ApproveExpense(expense.Id)));
                    row.CloseComponent();
                    row.AddMarkupContent(62, "\n                            ");

                    row.OpenComponent<RejectButton>(63);
                    row.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create(this, () => RejectExpense(expense.Id)));
                    row.CloseComponent();
                }

                row.CloseElement();
                row.CloseElement();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            loadingProgress = true;
            tableLoading = true;
            // Paginated still holds its initial values at this point, so this loads the first page
            // the DTO describes.
            var response = await ClientMasterExpenseService!.GetAllPendingExpensesPaginated(Paginated);
            TotalItems = response.Count;
            MasterExpenses = response.ResponseData;
            loadingProgress = false;
            tableLoading = false;
            // The table is drawn first, so the TablePaginate script finds it.
            StateHasChanged();
            await JavaScript!.InvokeVoidAsync("TablePaginate");
        }

        void ShowExpenses(int id)
        {
            // The path has no leading slash, so NavigationManager resolves it against the app's
            // base URI.
            NavigationManager!.NavigateTo($"single-expense/{id}");
        }

        async Task ApproveExpense(int Id)
        {
            var parameters = new DialogParameters
            {
                { "ContentText", "Are you sure you want approve this expense?" },
                { "ButtonText", "Yes" },
                { "Color", Color.Success }
            };

            // Awaiting Result suspends until the dialog closes, whether it was confirmed or
            // dismissed.
            var dialogResult = await DialogService!.Show<ApprovalDialog>("Approve Expense", parameters).Result;

            // Only a true bool in Data proceeds; a dismissed dialog or any other data leaves the
            // list untouched.
            if (dialogResult!.Data is bool confirmed && confirmed)
            {
                var approveResult = await ClientMasterExpenseService!.ApprovedExpense(Id);
                // A positive return counts as success; otherwise nothing is refetched and no
                // message is shown.
                if (approveResult > 0)
                {
                    // The plain pending list is fetched here even when a search term is active;
                    // the current Skip and Take are reused.
                    var response = await ClientMasterExpenseService!.GetAllPendingExpensesPaginated(Paginated);

                    TotalItems = response.Count;
                    MasterExpenses = response.ResponseData;

                    StateHasChanged();

                }
            }
        }

        async Task RejectExpense(int Id)
        {
            var parameters = new DialogParameters
            {
                { "ContentText", "Are you sure you want reject this expense?" },
                { "ButtonText", "Yes" },
                { "Color", Color.Error }
            };

            // The flow matches ApproveExpense: confirm, call the reject endpoint, and refetch only
            // on a positive result.
            var dialogResult = await DialogService!.Show<RejectDialog>("Reject Expense", parameters).Result;

            if (dialogResult!.Data is bool confirmed && confirmed)
            {
                var rejectResult = await ClientMasterExpenseService!.RejectedExpense(Id);
                if (rejectResult > 0)
                {
                    var response = await ClientMasterExpenseService!.GetAllPendingExpensesPaginated(Paginated);

                    TotalItems = response.Count;
                    MasterExpenses = response.ResponseData;

                    StateHasChanged();

                }
            }
        }

        /// <summary>
        /// Called by the table when the page size changes; the new size is stored in RowsPerPage
        /// and applied to Paginated.
        /// </summary>
        async void HandleRowsPerPageChangedInRazor(TableStates state)
        {
            this.tableLoading = true;
            RowsPerPage = state.PageSize;
            // Page is used as a zero-based index: for example, page 2 with size 25 gives Skip 50
            // and Take 25, and page 0 starts at Skip 0.
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;

            // The search branch depends on Paginated.SearchValue, which only HandleSearchTextValue
            // sets, so TextValue and SearchValue stay in step through that handler.
            var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterExpenseService!.GetAllPendingExpensesPaginated(Paginated) : await ClientMasterExpenseService!.SearchPendingExpenses(Paginated);

            TotalItems = response.Count;
            MasterExpenses = response.ResponseData;
            this.tableLoading = false;
            StateHasChanged();
        }

        async void HandleSearchTextValue(string textValue)
        {
            // Kept so that paging and page-size changes search again while a term is in force.
            TextValue = textValue;
            // A whitespace-only term counts as cleared and goes to the else branch.
            if (!string.IsNullOrWhiteSpace(textValue))
            {
                this.tableLoading = true;
                // The search reuses the shared Paginated object and starts at the first page, so
                // an offset left from earlier paging does not go along with the search text.
                Paginated.Skip = 0;
                // Storing the term on Paginated lets later paging calls send it with the search
                // request without setting it again.
                Paginated.SearchValue = textValue;
                // Take is not changed here, so search results use whatever page size is already in
                // Paginated.
                var response = await ClientMasterExpenseService!.SearchPendingExpenses(Paginated);

                TotalItems = response.Count;
                MasterExpenses = response.ResponseData;
                this.tableLoading = false;
                StateHasChanged();
            }
            else
            {
                this.tableLoading = true;
                // Clearing the search returns to the first page and restores the remembered page
                // size before reloading the full pending list.
                Paginated.Skip = 0;
                Paginated.Take = RowsPerPage;

                var response = await ClientMasterExpenseService!.GetAllPendingExpensesPaginated(Paginated);

                TotalItems = response.Count;
                MasterExpenses = response.ResponseData;
                this.tableLoading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Computes Skip and Take the same way as the page-size handler but leaves RowsPerPage as
        /// it was, since only the page index is expected to change here.
        /// </summary>
        async void HandlePaginatedBtn(TableStates state)
        {
            this.tableLoading = true;
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;

            var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterExpenseService!.GetAllPendingExpensesPaginated(Paginated) : await ClientMasterExpenseService!.SearchPendingExpenses(Paginated);

            TotalItems = response.Count;
            MasterExpenses = response.ResponseData;

            this.tableLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// The first crumb is disabled, so only the second one links back to this page's own route.
        /// </summary>
        List<BreadcrumbItem> _items =
        [
            new BreadcrumbItem("Expense", href: "#", disabled: true),
            new BreadcrumbItem("For Approval", href: "/all-expense-approval"),
        ];


    }
}
