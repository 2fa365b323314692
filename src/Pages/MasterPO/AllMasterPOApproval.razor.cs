/*
 * Blazor page for power users that lists pending master purchase orders in a paged, searchable
 * table and approves or rejects them through confirmation dialogs. On start it sizes dialogs to
 * the screen width, loads the pending orders, then shows the first page and runs the TablePaginate
 * script. Approving or rejecting reloads the current page from the service and sends the new count
 * through the cascading callback container. The paging, page-size and search handlers share the
 * Paginated DTO and TextValue, so a search term stays in force while the user pages.
 */
using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientMasterPOService;
using PelriRa.Client.Services.ClientNotificationSubService;
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.PaymentCycleDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.PaymentCycle;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.Net.Http.Json;

namespace PelriRa.Client.Pages.MasterPO
{
    [Authorize(Roles = "POWERUSER")]
    [Route("/all-po-approval")]
    public partial class AllMasterPOApproval
    {
        /// <summary>
        /// Id of the order last picked by ShowOrder.
        /// </summary>
        private int poId;
        private bool visible;

        private int TotalItems { get; set; }

        /// <summary>
        /// Only ever sets visible to true, unlike ShowOrder, which toggles it.
        /// </summary>
        private void OpenDialog()
        {
            visible = true;

        }

        protected override async Task OnInitializedAsync()
        {
            // Widths of 600 or less get a full-screen dialog; anything wider gets a full-width
            // dialog pinned to the top centre.
            int screenWidth = await JavaScript.InvokeAsync<int>("screenResolution.getWidth"); //this will return the width of the screen

            if (screenWidth <= 600)
            {
                dialogOptions = new DialogOptions() { FullScreen = true, CloseButton = true };
            }
            else
            {
                dialogOptions = new DialogOptions() { MaxWidth = MaxWidth.ExtraExtraLarge, FullWidth = true, Position = DialogPosition.TopCenter, CloseButton = true };
            }
            loadingProgress = true;
            tableLoading = true;

            // The return value is not used; RejectOrder later looks orders up in
            // ClientMasterPOService.MasterPOs, not in this page's MasterPOs.
            await ClientMasterPOService.GetAllPendingPOs();

            // Count feeds the pager's total and ResponseData holds only the rows for the window
            // set in Paginated.
            var poPaginated = await ClientMasterPOService.GetAllPendingPOPaginated(Paginated);
            TotalItems = poPaginated.Count;
            MasterPOs = poPaginated.ResponseData;

            loadingProgress = false;
            tableLoading = false;
            // The table is drawn first, so the TablePaginate script finds it.
            StateHasChanged();
            await JavaScript.InvokeVoidAsync("TablePaginate");
        }

        private void ShowOrder(int id)
        {
            // Toggling means a second click on the same row hides the view again, while poId still
            // takes the new id.
            visible = !visible;
            poId = id;
        }

        private async Task ApproveOrder(int Id)
        {
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure you want approve this order?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", Color.Success);
            var dialog = DialogService.Show<ApprovalDialog>("Approve Order", parameters);
            var result = await dialog.Result;

            // Only a Data of true goes on; a cancelled dialog or any other data leaves the order
            // as it is.
            if (result.Data is bool booleanResult && booleanResult)
            {

                var approveResult = await ClientMasterPOService.ApprovedPO(Id);
                // A result above zero counts as success; zero or less changes nothing and shows no
                // message.
                if (approveResult > 0)
                {
                    var poPaginated = await ClientMasterPOService.GetAllPendingPOPaginated(Paginated);
                    // The callback may be unset, hence the null check; if the reload reports a
                    // Count of 4, listeners receive "4".
                    ValueCallBackContainer.POCallBack?.Invoke(poPaginated.Count.ToString());
                    TotalItems = poPaginated.Count;
                    MasterPOs = poPaginated.ResponseData;

                    StateHasChanged();
                }
            }

        }

        private async Task RejectOrder(int Id)
        {

            // Looked up before the dialog opens so the dialog can be given the order; null when
            // the id is not in the service's list.
            var masterPO = ClientMasterPOService.MasterPOs.Find(x => x.Id == Id);
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure you want reject this order?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", Color.Error);
            parameters.Add("MasterPO", masterPO);
            var dialog = DialogService.Show<RejectWithReasonDialog>("Reject Order", parameters);
            var result = await dialog.Result;


            if (result.Data is bool booleanResult && booleanResult)
            {

                if (masterPO is not null)
                {
                    // The found order is kept in singleMasterPO and sent to RejectPO along with
                    // its id.
                    singleMasterPO = masterPO;

                    var rejectResult = await ClientMasterPOService.RejectPO(Id,singleMasterPO);
                    if (rejectResult > 0)
                    {
                        var poPaginated = await ClientMasterPOService.GetAllPendingPOPaginated(Paginated);
                        ValueCallBackContainer.POCallBack?.Invoke(poPaginated.Count.ToString());
                        TotalItems = poPaginated.Count;
                        MasterPOs = poPaginated.ResponseData;
                        StateHasChanged();
                    }
                }
                else
                {
                    // Reached only when the order was not found, after the user has already
                    // confirmed.
                    ModifiedSnackBar.ShowMessage("Failed to Reject Order", Severity.Error);
                }
             
            }
        }



        //SEARCH and PAGINATE STARTS HERE
        private async void HandleRowsPerPageChangedInRazor(TableStates state)
        {

            // RowsPerPage is stored so that clearing a search later restores this page size.
            tableLoading = true;
            RowsPerPage = state.PageSize;
            // Page numbers start at zero: page 2 with 10 rows skips 20 rows and takes the next 10.
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;

            // A non-blank term sends the request to the search endpoint so paging stays inside the
            // results.
            var poPaginated = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterPOService.GetAllPendingPOPaginated(Paginated) : await ClientMasterPOService.SearchPendingPO(Paginated);
            TotalItems = poPaginated.Count;
            MasterPOs = poPaginated.ResponseData;
            tableLoading = false;
            StateHasChanged();
        }

        private async void HandleSearchTextValue(string textValue)
        {
            // Kept so that paging and page-size changes search again while a term is in force.
            TextValue = textValue;
            if (!string.IsNullOrWhiteSpace(textValue))
            {

                tableLoading = true;
                // SearchPendingPO receives only Paginated, so the term has to travel inside it.
                Paginated.SearchValue = textValue;         //IMPORTANT
                var poPaginated = await ClientMasterPOService.SearchPendingPO(Paginated);
                TotalItems = poPaginated.Count;
                MasterPOs = poPaginated.ResponseData;

                tableLoading = false;
                StateHasChanged();
            }
            else
            {
                tableLoading = true;
                // Clearing the term goes back to the first page at the stored page size.
                Paginated.Skip = 0;
                Paginated.Take = RowsPerPage;
                var poPaginated = await ClientMasterPOService.GetAllPendingPOPaginated(Paginated);
                TotalItems = poPaginated.Count;
                MasterPOs = poPaginated.ResponseData;
                tableLoading = false;
                StateHasChanged();
            }

        }

        /// <summary>
        /// Works like the page-size handler but leaves RowsPerPage unchanged.
        /// </summary>
        private async void HandlePaginatedBtn(TableStates state)
        {

            tableLoading = true;
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;

            var poPaginated = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterPOService.GetAllPendingPOPaginated(Paginated) : await ClientMasterPOService.SearchPendingPO(Paginated);
            TotalItems = poPaginated.Count;
            MasterPOs = poPaginated.ResponseData;

            tableLoading = false;
            StateHasChanged();
        }
        //SEARCH and PAGINATE ENDS HERE

        [CascadingParameter]
        private ValueCallBackContainer<string> ValueCallBackContainer { get; set; } = new();

        [Inject]
        private IClientNotificationSubService ClientNotificationSubService { get; set; } = default!;



        /// <summary>
        /// Used for the screen-width query and the TablePaginate call in OnInitializedAsync.
        /// </summary>
        [Inject]
        IJSRuntime JavaScript { get; set; } = default!;

        [Inject]
        ModifiedSnackBar ModifiedSnackBar { get; set; } = default!;

        [Inject]
        private IDialogService DialogService { get; set; } = default!;

        [Inject]
        private IClientMasterPOService ClientMasterPOService { get; set; } = default!;

        [Inject] 
        NavigationManager NavigationManager { get; set; } = default!;


        /// <summary>
        /// Page size used when a search is cleared; 10 until the user picks another.
        /// </summary>
        private int RowsPerPage { get; set; } = 10;
        /// <summary>
        /// Empty or blank means no search is in force.
        /// </summary>
        public string TextValue { get; set; } = string.Empty;

        /// <summary>
        /// Shared request state: Skip, Take and SearchValue are changed in place by every paging
        /// and search handler.
        /// </summary>
        private GetPaginatedDTO Paginated = new GetPaginatedDTO();
        /// <summary>
        /// Rows of the current page only, replaced after each load.
        /// </summary>
        private List<GetOrderDTO> MasterPOs = new List<GetOrderDTO>();

        private PelriRa.Shared.Models.PaymentCycle.MasterPO singleMasterPO = new PelriRa.Shared.Models.PaymentCycle.MasterPO();

        /// <summary>
        /// Both flags start true, so loading indicators show until OnInitializedAsync finishes its
        /// first load.
        /// </summary>
        private bool loadingProgress = true;
        private bool tableLoading = true;

        //dialog options
        DialogOptions dialogOptions = new();

        //breadcrumbs
        List<BreadcrumbItem> _items = new List<BreadcrumbItem>
    {

        new BreadcrumbItem("Purchase Order", "#", disabled: true),
        new BreadcrumbItem("For Approval", href: "/all-po-approval")
    };
    }
}
