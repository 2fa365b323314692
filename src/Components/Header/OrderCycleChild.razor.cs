/*
 * Code-behind exposing four string parameters a parent sets to fill one order-cycle entry.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace PelriRa.Client.Components.Header
{
    public partial class OrderCycleChild : ComponentBase
    {
        /// <summary>
        /// Each parameter defaults to empty, so an unset one renders blank rather than null.
        /// </summary>
        [Parameter] public string title { get; set; } = string.Empty;
        [Parameter] public string reason { get; set; } = string.Empty;
        [Parameter] public string titleStatus { get; set; } = string.Empty;
        [Parameter] public string imageSrc { get; set; } = string.Empty;
    }
}
