/*
 * Code-behind that receives an order DTO from the parent for the header markup.
 */
using PelriRa.Shared.DTOs.PaymentCycleDTO;
using PelriRa.Shared.Enums;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace PelriRa.Client.Components.Header
{
    public partial class OrderCycleHeader : ComponentBase
    {
        /// <summary>
        /// Starts as an empty DTO, so it is not null before a parent supplies one.
        /// </summary>
        [Parameter] public GetOrderDTO order { get; set; } = new GetOrderDTO();
    }
}
