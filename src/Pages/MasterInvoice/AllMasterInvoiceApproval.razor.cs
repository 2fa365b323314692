/*
 * Shows invoices awaiting approval to users in the POWERUSER role, and lets them page, search,
 * filter by approval status, approve or reject. Shared state is the Paginated request (Skip, Take,
 * ApprovalStatus), the search term TextValue, and the TotalItems and MasterPOs pair that every
 * handler rewrites from one service response. Start-up picks dialog options from the screen width,
 * loads the first page, renders it, and only then runs the TablePaginate script. After a
 * successful approve or reject, the current page is fetched again and the new total is pushed to
 * the cascading InvoiceCallBack.
 */
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientMasterInvoiceService;
using PelriRa.Client.Utilities;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.PaymentCycle;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;

namespace PelriRa.Client.Pages.MasterInvoice;
using MasterPO = PelriRa.Shared.Models.PaymentCycle.MasterPO;

[Route("/all-invoice-approval")]
[Authorize(Roles = "POWERUSER")]
public partial class AllMasterInvoiceApproval
{
    [Inject] private IJSRuntime JavaScript { get; set; }
    [Inject] private ModifiedSnackBar ModifiedSnackBar { get; set; }
    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private IClientMasterInvoiceService ClientMasterInvoiceService { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    /// <summary>
    /// When no ancestor cascades a container, this empty instance stays in place, so the
    /// InvoiceCallBack calls below do not hit a null container.
    /// </summary>
    [CascadingParameter] ValueCallBackContainer<string> ValueCallBackContainer { get; set; } = new();

    private int RowsPerPage { get; set; } = 10;
    public string TextValue { get; set; } = string.Empty;
    private GetPaginatedDTO Paginated = new GetPaginatedDTO();
    private List<MasterPO> MasterPOs = new List<MasterPO>();
    private MasterPO singleMasterPO = new MasterPO();
    private bool loadingProgress = true;
    private bool tableLoading = true;
    private int TotalItems { get; set; }
    private DialogOptions dialogOptions = new DialogOptions();

    private List<BreadcrumbItem> _items = new()
    {
        new BreadcrumbItem("Invoice", href: "#", true),
        new BreadcrumbItem("For Approval", href: "/all-invoice-approval", false),
    };


    private int poId;
    private bool visible;

    void OpenDialog() => visible = true;

    protected override async Task OnInitializedAsync()
    {
        // A width of 600 or less gets a full-screen dialog; anything wider gets a large,
        // top-centred, full-width one.
        var screenWidth = await JavaScript.InvokeAsync<int>("screenResolution.getWidth");

        if (screenWidth <= 600)
        {
            dialogOptions = new DialogOptions() { FullScreen = true, CloseButton = true };
        }
        else
        {
            dialogOptions = new DialogOptions() { MaxWidth = MaxWidth.Large, FullWidth = true, Position = DialogPosition.TopCenter, CloseButton = true };
        }

        // Loading Circle Indicator
        loadingProgress = true;
        tableLoading = true;

        // The return value is discarded; only the paginated call below fills the table.
        await ClientMasterInvoiceService.GetAllPendingInvoice();

        // Pagination
        PaginatedTableResponse<MasterPO> invoiceResponse = await ClientMasterInvoiceService.GetAllPendingInvoicePaginated(Paginated);

        TotalItems = invoiceResponse.Count;
        MasterPOs = invoiceResponse.ResponseData;
        // Loading Circle Indicator
        loadingProgress = false;
        tableLoading = false;
        // The table is drawn first, so the TablePaginate script finds it.
        StateHasChanged();
        await JavaScript.InvokeVoidAsync("TablePaginate");
    }

    private void ShowOrder(int id)
    {
        // Toggles rather than sets visible, so a second click closes the panel even when it is for
        // a different id; poId is updated either way.
        visible = !visible;
        poId = id;
    }

    private async Task ApproveOrder(int Id)
    {
        DialogParameters Parameters = new DialogParameters();
        Parameters.Add("ContentText", "Are you sure you want approve this invoice?");
        Parameters.Add("ButtonText", "Yes");
        Parameters.Add("Color", Color.Success);

        var formDialog = DialogService.Show<ApprovalDialog>("Approve Invoice", Parameters);

        var result = await formDialog.Result;

        // Only an explicit true in the dialog result counts as consent; a cancel, a null or a
        // non-bool value leaves everything untouched.
        if (result.Data is bool confirmed && confirmed)
        {
            int responseScalar = await ClientMasterInvoiceService.ApprovedInvoice(Id);

            // Any positive count means success; zero or less silently keeps the old table.
            if (responseScalar > 0)
            {
                // Pagination
                PaginatedTableResponse<MasterPO> invoiceResponse = await ClientMasterInvoiceService.GetAllPendingInvoicePaginated(Paginated);
                // The refreshed total is sent as text, and the null-conditional call skips it when
                // no listener is set.
                ValueCallBackContainer.InvoiceCallBack?.Invoke(invoiceResponse.Count.ToString());

                TotalItems = invoiceResponse.Count;
                MasterPOs = invoiceResponse.ResponseData;
                StateHasChanged();
            }
        }
    }

    private async Task RejectOrder(int Id)
    {
        // The invoice comes from the service's own MasterPOs list, not this page's list. Find
        // returns null for an unknown id, yet the dialog still opens; the null case only shows the
        // error snackbar after the user confirms.
        var singleMasterPO = ClientMasterInvoiceService.MasterPOs.Find(x => x.Id == Id);

        DialogParameters Parameters = new DialogParameters();
        Parameters.Add("ContentText", "Are you sure you want reject this invoice?");
        Parameters.Add("ButtonText", "Yes");
        Parameters.Add("Color", Color.Error);
        Parameters.Add("MasterPO", singleMasterPO);

        var formDialog = DialogService.Show<RejectWithReasonDialog>("Reject Invoice", Parameters);

        var result = await formDialog.Result;

        if (result.Data is bool confirmed && confirmed)
        {
            if (singleMasterPO is not null)
            {
                // The local variable shadows the field, so this copies the found invoice into the
                // field before it is sent with the reject call.
                this.singleMasterPO = singleMasterPO;
                int responseScalar = await ClientMasterInvoiceService.RejectInvoice(Id, this.singleMasterPO);

                if (responseScalar > 0)
                {
                    // Pagination
                    PaginatedTableResponse<MasterPO> invoiceResponse = await ClientMasterInvoiceService.GetAllPendingInvoicePaginated(Paginated);
                    ValueCallBackContainer.InvoiceCallBack?.Invoke(invoiceResponse.Count.ToString());

                    TotalItems = invoiceResponse.Count;
                    MasterPOs = invoiceResponse.ResponseData;
                    StateHasChanged();
                }
            }
            else
            {
                ModifiedSnackBar.ShowMessage("Failed to Reject Invoice", Severity.Error);
            }
        }
    }

    /// <summary>
    /// Skip is page index times page size, for example page 2 at 10 rows gives Skip 20, Take 10.
    /// While a search term is set, the search call takes only the term, so Skip and Take do not
    /// narrow its results.
    /// </summary>
    async void HandleRowsPerPageChangedInRazor(TableStates state)
    {
        tableLoading = true;

        // Pagination
        RowsPerPage = state.PageSize;
        Paginated.Skip = state.Page * state.PageSize;
        Paginated.Take = state.PageSize;
        PaginatedTableResponse<MasterPO> invoiceResponse = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterInvoiceService.GetAllPendingInvoicePaginated(Paginated) : await ClientMasterInvoiceService.SearchPendingInvoice(TextValue);

        TotalItems = invoiceResponse.Count;
        MasterPOs = invoiceResponse.ResponseData;

        tableLoading = false;
        StateHasChanged();
    }

    async void HandleSearchTextValue(string textValue)
    {
        // Kept so that paging and page-size changes search again while a term is in force.
        TextValue = textValue;
        // A whitespace-only term counts as no term and restores normal paging.
        if (!string.IsNullOrWhiteSpace(textValue))
        {
            tableLoading = true;
            var invoiceResponse = await ClientMasterInvoiceService.SearchPendingInvoice(textValue);

            TotalItems = invoiceResponse.Count;
            MasterPOs = invoiceResponse.ResponseData;

            tableLoading = false;
            StateHasChanged();
        }
        else
        {
            // Pagination
            tableLoading = true;
            // Returns to the first page and uses the last page size chosen, 10 by default, so
            // clearing a search does not keep an old offset.
            Paginated.Skip = 0;
            Paginated.Take = RowsPerPage;
            PaginatedTableResponse<MasterPO> invoiceResponse = await ClientMasterInvoiceService.GetAllPendingInvoicePaginated(Paginated);

            TotalItems = invoiceResponse.Count;
            MasterPOs = invoiceResponse.ResponseData;

            tableLoading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Same flow as the page-size handler, except RowsPerPage is not updated, so a later search
    /// reset keeps the size stored there.
    /// </summary>
    async void HandlePaginatedBtn(TableStates state)
    {
        tableLoading = true;

        Paginated.Skip = state.Page * state.PageSize;
        Paginated.Take = state.PageSize;

        // Pagination
        PaginatedTableResponse<MasterPO> invoiceResponse = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterInvoiceService.GetAllPendingInvoicePaginated(Paginated) : await ClientMasterInvoiceService.SearchPendingInvoice(TextValue);
        TotalItems = invoiceResponse.Count;
        MasterPOs = invoiceResponse.ResponseData;
        tableLoading = false;
        StateHasChanged();
    }

    private async Task ChangeSelectedStatus(ApprovalStatus? status)
    {
        // The status stays in Paginated, so later paging calls keep this filter. Skip is not
        // reset, and tableLoading is not set here.
        Paginated.ApprovalStatus = status;
        var invoiceResponse = await ClientMasterInvoiceService.GetAllPendingInvoicePaginated(Paginated);
        TotalItems = invoiceResponse.Count;
        MasterPOs = invoiceResponse.ResponseData;
        StateHasChanged();
    }
}
