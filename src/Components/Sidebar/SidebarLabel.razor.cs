/*
 * Code-behind giving a sidebar label an optional Title, empty by default.
 */
using Microsoft.AspNetCore.Components;

namespace PelriRa.Client.Components.Sidebar
{
    public partial class SidebarLabel : ComponentBase
    {
        [Parameter]
        public string Title { get; set; } = string.Empty;
    }
}
