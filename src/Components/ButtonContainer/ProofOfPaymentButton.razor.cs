/*
 * Renders a small floating action button wrapped in a tooltip with an arrow reading "View POP",
 * and forwards its click to the parent's OnClick callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.ButtonContainer
{
    public class ProofOfPaymentButton : ComponentBase
    {
        private const string ImageIcon =
            "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M21 19V5c0-1.1-.9-2-2-2H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2zM8.5 13.5l2.5 3.01L14.5 12l4.5 6H5l3.5-4.5z\"/>";

        [Parameter] public EventCallback OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTooltip>(0);
            builder.AddComponentParameter(1, "Text", "View POP");
            builder.AddComponentParameter(2, "Arrow", true);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudFab>(4);
                // The inline Style sets text and background colours directly, and MudBlazor's
                // Color parameter is left unset.
                content.AddComponentParameter(5, "Style", "color: #EFA13A ; background: #FFF3E3");
                content.AddComponentParameter(6, "StartIcon", ImageIcon);
                content.AddComponentParameter(7, "Size", Size.Small);
                content.AddComponentParameter(8, "Class", "mr-2 custom-button");
                content.AddComponentParameter(9, "DropShadow", false);
                // The lambda drops the MouseEventArgs that MudFab passes and calls the
                // parameterless OnClick; with this component as receiver, it re-renders after the
                // click.
                content.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync()));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
