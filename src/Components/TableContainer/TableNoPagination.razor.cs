/*
 * Declares the parameters a parent sets on a generic table without paging: an optional ID, a
 * header fragment, a per-item row template and the items.
 */
using Microsoft.AspNetCore.Components;

namespace PelriRa.Client.Components.TableContainer
{
    public partial class TableNoPagination<TItem> : ComponentBase
    {
        [Parameter]
        public string? ID { get; set; }

        [Parameter]
        public RenderFragment TableHeader { get; set; }


        [Parameter]
        public RenderFragment<TItem> RowTemplate { get; set; }


        [Parameter]
        public IEnumerable<TItem> Items { get; set; }
    }
}
