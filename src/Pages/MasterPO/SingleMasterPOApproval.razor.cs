/*
 * Loads one order's data by the route id, totals its value and lets the user approve or reject the
 * order through confirmation dialogs. Initialization fetches the order DTO and the item list from
 * the client PO service, computes TotalAmount from those items and takes the order entity from the
 * first item whose MasterPOId equals Id. ApproveOrder and RejectOrder call the service only when
 * their dialog returns true. Rejection also passes masterPO to both the dialog and the service,
 * and shows an error snackbar when masterPO is null.
 */
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientMasterPOService;
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs;
using PelriRa.Shared.DTOs.PaymentCycleDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.PaymentCycle;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;

namespace PelriRa.Client.Pages.MasterPO
{
    [Route("/single-po-approval/{id:int}")]
    public partial class SingleMasterPOApproval
    {
        /// <summary>
        /// Set from the int-constrained route segment, so a path with a non-integer id does not
        /// match this page.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        [Inject] IJSRuntime JavaScript { get; set; }
        [Inject] ModifiedSnackBar ModifiedSnackBar { get; set; }
        [Inject] IDialogService DialogService { get; set; }
        /// <summary>
        /// If no ancestor cascades a container, the initializer's fresh instance is kept.
        /// </summary>
        [CascadingParameter] ValueCallBackContainer<string> ValueCallBackContainer { get; set; } = new ValueCallBackContainer<string>();
        [Inject] IClientMasterPOService ClientMasterPOService { get; set; }
        [Inject] NavigationManager NavigationManager { get; set; }

        private string none { get; set; } = "NONE";

        /// <summary>
        /// Starts true so the first render, before the awaits in OnInitializedAsync finish, already
        /// sees the loading state.
        /// </summary>
        private bool loadingProgress = true;

        List<Shared.Models.PaymentCycle.MasterPO> MasterPOs = new List<Shared.Models.PaymentCycle.MasterPO>();
        private Shared.Models.PaymentCycle.MasterPO singleMasterPO = new Shared.Models.PaymentCycle.MasterPO();
        private GetOrderDTO orderDTO = new GetOrderDTO();
        List<POitem> POItemList = new List<POitem>();
        Shared.Models.PaymentCycle.MasterPO masterPO = new Shared.Models.PaymentCycle.MasterPO();

        protected override async Task OnInitializedAsync()
        {
            loadingProgress = true;
            orderDTO = await ClientMasterPOService.GetPOItems(Id);
            POItemList = await ClientMasterPOService.GetSinglePOItems(Id);
            // Must run after POItemList is fetched, because it reads that list.
            CalculateTotalAmount();
            loadingProgress = false;
            // Runs after loadingProgress is cleared, so masterPO is set before the page first
            // renders the approval buttons. An order with no item of its own leaves masterPO null,
            // and the page then shows no order details and no approval buttons.
            masterPO = POItemList.FirstOrDefault(x => x.MasterPOId == Id)?.MasterPO;
        }

        private decimal TotalAmount;

        private void CalculateTotalAmount()
        {
            // Each item adds OrderQty times DCP; a null MasterProduct, MasterInventory or DCP
            // makes the product null and ?? 0 counts it as zero. Example: quantity 2 at DCP 10
            // plus quantity 3 with no inventory gives 20 + 0 = 20; an empty list gives 0.
            TotalAmount = POItemList.Sum(item => (item.OrderQty * item.MasterProduct?.MasterInventory?.DCP) ?? 0);
        }

        /// <summary>
        /// The parameter Id shadows the component's route Id property.
        /// </summary>
        private async Task ApproveOrder(int Id)
        {
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure you want approve this order?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", MudBlazor.Color.Success);

            var dialogResult = await DialogService.Show<ApprovalDialog>("Approve Order", parameters).Result;

            // A cancelled dialog or any Data other than a boolean true leaves the order untouched.
            if (dialogResult.Data is bool confirmed && confirmed)
            {
                await ClientMasterPOService.ApprovedPO(Id);
            }
        }

        private async Task RejectOrder(int Id)
        {
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure you want reject this order?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", MudBlazor.Color.Error);
            // The reject dialog receives masterPO itself, and the same object is then passed to
            // RejectPO.
            parameters.Add("MasterPO", masterPO);

            // Same confirmation rule as approval: only a boolean true result proceeds.
            var dialogResult = await DialogService.Show<RejectWithReasonDialog>("Reject Order", parameters).Result;

            if (dialogResult.Data is bool confirmed && confirmed)
            {
                // masterPO reaches here only when the first item matching Id has a null MasterPO;
                // then no reject call is made.
                if (masterPO != null)
                {
                    // singleMasterPO becomes the same reference as masterPO rather than a copy.
                    singleMasterPO = masterPO;
                    await ClientMasterPOService.RejectPO(Id, singleMasterPO);
                }
                else
                {
                    // Shown only after the user has confirmed the rejection.
                    ModifiedSnackBar.ShowMessage("Failed to Reject Order", Severity.Error);
                }
            }
        }

    }
}
