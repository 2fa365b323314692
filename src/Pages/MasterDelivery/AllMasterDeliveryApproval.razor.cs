using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientMasterDeliveryService;
using PelriRa.Shared.DTOs.PaymentCycleDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;

namespace PelriRa.Client.Pages.MasterDelivery
{
    [Authorize(Roles = "POWERUSER")]
    [Route("/all-delivery-approval")]
    public partial class AllMasterDeliveryApproval
    {
        private int poId;
        private bool visible;

        private int TotalItems { get; set; }

        protected override async Task OnInitializedAsync()
        {
            int screenWidth = await JavaScript.InvokeAsync<int>("screenResolution.getWidth"); //this will return the width of the screen

            // Narrow screens (600px or less) get a full-screen dialog, wider ones a wide dialog
            // centred at the top.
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

            // The list opens on the orders whose payment is approved and that wait for shipment.
            Paginated.DeliveryStatus = SelectedStatus;
            StatusCounts = await ClientMasterDeliveryService.GetApprovalStatusCounts(Paginated);

            await LoadDeliveries();

            loadingProgress = false;
            tableLoading = false;
            // The table is drawn first, so the TablePaginate script finds it.
            StateHasChanged();
            await JavaScript.InvokeVoidAsync("TablePaginate");
        }

        /// <summary>
        /// Loads the page that Paginated names, or searches again while a search is in force.
        /// TotalItems is the total of matching rows for the pager, not the size of this page.
        /// </summary>
        private async Task LoadDeliveries()
        {
            var deliveryPaginated = string.IsNullOrWhiteSpace(Paginated.SearchValue) ? await ClientMasterDeliveryService.GetAllDeliveryPaginated(Paginated) : await ClientMasterDeliveryService.SearchDelivery(Paginated);
            TotalItems = deliveryPaginated.Count;
            MasterDeliveries = deliveryPaginated.ResponseData;
        }

        private void ShowOrder(int id)
        {
            // Toggles rather than opens, so clicking View while the dialog is visible hides it.
            visible = !visible;
            poId = id;
        }

        private async Task SetDelivery(int Id)
        {
            var parameters = new DialogParameters();
            parameters.Add("Id", Id);
            parameters.Add("ButtonText", "SUBMIT");
            parameters.Add("Color", Color.Success);
            var options = new DialogOptions() { MaxWidth = MaxWidth.Small, FullWidth = true, Position = DialogPosition.TopCenter, CloseButton = true };
            var dialog = DialogService.Show<SetDeliveryDialog>("Set Delivery", parameters, options);

            // The dialog closes itself with Cancel after a delivery is set as well as when the
            // user leaves it, so the list and counts are reloaded either way.
            await dialog.Result;

            tableLoading = true;
            StatusCounts = await ClientMasterDeliveryService.GetApprovalStatusCounts(Paginated);
            // Pushes the orders still waiting for shipment to whoever shares the counter, such as
            // the navbar badge; skipped when nobody has subscribed.
            ValueCallBackContainer.DeliveryCallBack?.Invoke(StatusCounts.PrepShipmentCount.ToString());

            await LoadDeliveries();
            tableLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// A null status lists every paid order whatever its delivery state. Skip and Take are
        /// kept.
        /// </summary>
        private async Task ChangeSelectedStatus(DeliveryStatus? status)
        {
            tableLoading = true;
            SelectedStatus = status;
            Paginated.DeliveryStatus = status;

            await LoadDeliveries();
            tableLoading = false;
            StateHasChanged();
        }

        //SEARCH and PAGINATE STARTS HERE
        private async void HandleRowsPerPageChangedInRazor(TableStates state)
        {
            tableLoading = true;
            RowsPerPage = state.PageSize;
            // Skip is a zero-based page index times page size, e.g. page 2 with 10 rows gives Skip
            // 20, Take 10.
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;

            await LoadDeliveries();
            tableLoading = false;
            StateHasChanged();
        }

        private async void HandleSearchTextValue(string textValue)
        {
            // Kept in Paginated, so that paging and page-size changes search again while a term
            // is in force.
            Paginated.SearchValue = textValue;
            if (!string.IsNullOrWhiteSpace(textValue))
            {
                tableLoading = true;
                // The search looks through every paid order, whatever status is selected.
                var deliveryPaginated = await ClientMasterDeliveryService.SearchDelivery(Paginated);
                TotalItems = deliveryPaginated.Count;
                MasterDeliveries = deliveryPaginated.ResponseData;

                tableLoading = false;
                StateHasChanged();
            }
            else
            {
                tableLoading = true;
                // Clearing the search resets to the first page with the current rows per page.
                Paginated.Skip = 0;
                Paginated.Take = RowsPerPage;
                await LoadDeliveries();
                tableLoading = false;
                StateHasChanged();
            }
        }

        private async void HandlePaginatedBtn(TableStates state)
        {
            tableLoading = true;
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;

            await LoadDeliveries();

            tableLoading = false;
            StateHasChanged();
        }
        //SEARCH and PAGINATE ENDS HERE

        [CascadingParameter]
        private ValueCallBackContainer<string> ValueCallBackContainer { get; set; } = new();

        [Inject]
        IJSRuntime JavaScript { get; set; } = default!;

        [Inject]
        private IDialogService DialogService { get; set; } = default!;

        [Inject]
        private IClientMasterDeliveryService ClientMasterDeliveryService { get; set; } = default!;

        private int RowsPerPage { get; set; } = 10;

        private GetPaginatedDTO Paginated = new GetPaginatedDTO();
        private List<GetDeliveryDTO> MasterDeliveries = new List<GetDeliveryDTO>();
        private PaginatedCountsResponse StatusCounts = new PaginatedCountsResponse();
        private DeliveryStatus? SelectedStatus = DeliveryStatus.Pending;

        private bool loadingProgress = true;
        private bool tableLoading = true;

        //dialog options
        DialogOptions dialogOptions = new();

        //breadcrumbs
        List<BreadcrumbItem> _items = new List<BreadcrumbItem>
    {

        new BreadcrumbItem("Delivery", "#", disabled: true),
        new BreadcrumbItem("For Approval", href: "/all-delivery-approval")
    };
    }
}
