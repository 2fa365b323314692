/*
 * Renders a small floating action button inside a tooltip labelled "Approve", with fixed colours,
 * an SVG path icon and no drop shadow. A click is passed on to the parent through OnClick, so the
 * parent decides what approving does.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.ButtonContainer
{
    public partial class ApproveButton : ComponentBase
    {
        [Parameter]
        public EventCallback OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTooltip>(0);
            builder.AddComponentParameter(1, "Text", "Approve");
            builder.AddComponentParameter(2, "Arrow", true);

            RenderFragment tooltipContent = content =>
            {
                content.OpenComponent<MudFab>(4);
                content.AddComponentParameter(5, "Style", "color: #FFFFFF ; background: #73FFA8");
                content.AddComponentParameter(6, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>");
                content.AddComponentParameter(7, "Size", Size.Small);
                content.AddComponentParameter(8, "Class", "mr-2 ml-2 custom-button");
                content.AddComponentParameter(9, "DropShadow", false);
                // The MudFab click is wrapped in a new callback whose receiver is this component.
                // The mouse event arguments are dropped and only the bound OnClick is invoked.
                content.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync()));
                content.CloseComponent();
            };

            builder.AddAttribute(3, "ChildContent", tooltipContent);
            builder.CloseComponent();
        }
    }
}
