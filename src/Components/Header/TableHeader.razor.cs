/*
 * Code-behind taking a title parameter from the parent.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace PelriRa.Client.Components.Header
{
    public partial class TableHeader : ComponentBase
    {
        [Parameter] public string title { get; set; } = string.Empty;
        /// <summary>
        /// Not a parameter, so parents cannot change it.
        /// </summary>
        string dot = ".";
    }
}
