/*
 * Code-behind holding the single title parameter a parent passes to this header.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace PelriRa.Client.Components.Header
{
    public partial class HeaderInfos : ComponentBase
    {
        [Parameter] public string title { get; set; } = string.Empty;

    }
}
