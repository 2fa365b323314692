/*
 * Code-behind for a dialog that fetches one order's items by poId when it initializes, sums their
 * subtotals into a total, and keeps a loading flag raised until both steps finish.
 */
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Header;
using PelriRa.Client.Components.Progress;
using PelriRa.Client.Components.Timeline;
using PelriRa.Client.Services.ClientMasterPOService;
using PelriRa.Shared.DTOs.PaymentCycleDTO;
using PelriRa.Shared.Models.PaymentCycle;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelriRa.Client.Components.Dialog;

public partial class OrderDialog
{
    [CascadingParameter] MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();
    [Parameter] public string title { get; set; } = string.Empty;
	private string remarksPlaceholder = "NONE";
    [Parameter] public int poId { get; set; }
    [Inject] private IJSRuntime JavaScript { get; set; } = null!;
    [Inject] private IClientMasterPOService ClientMasterPOService { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    /// <summary>
    /// Starts true so the first render, which can happen before the fetch completes, already shows
    /// the loading state.
    /// </summary>
    private bool loadingProgress = true;
    List<POitem> POItemList = new List<POitem>();
    GetOrderDTO orderDTO = new GetOrderDTO();
    private decimal TotalAmount;

    protected override async Task OnInitializedAsync()
    {
        loadingProgress = true;
        orderDTO = await ClientMasterPOService.GetPOItems(poId);
        // Must follow the fetch, since before it orderDTO is the empty default.
        CalculateTotalAmount();
        loadingProgress = false;
    }

    private void CalculateTotalAmount()
    {
        // Adds every item's Subtotal, e.g. 10.50 and 4.25 give 14.75; an empty item list gives 0.
        TotalAmount = orderDTO.OrderItems.Sum(item => item.Subtotal);
    }

}
