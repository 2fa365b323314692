/*
 * Renders a small floating action button inside an arrowed tooltip and passes each click on to the
 * parent's OnClick callback. The button is not added to the tree directly. It is handed to the
 * tooltip as its ChildContent fragment, so the tooltip decides where the button is placed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.ButtonContainer
{
    public class AddBranchButton : ComponentBase
    {
        [Parameter]
        public EventCallback OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTooltip>(0);
            builder.AddComponentParameter(1, "Text", "Add Branch");
            builder.AddComponentParameter(2, "Arrow", true);

            // The fragment is a lambda that runs whenever the tooltip renders its child content.
            // Its sequence numbers are fixed literals so that Blazor's diffing can match the same
            // frames from one render to the next.
            RenderFragment tooltipContent = content =>
            {
                content.OpenComponent<MudFab>(4);
                content.AddComponentParameter(5, "Style", "color: #F1F6FF ; background: #7CABFF");
                content.AddComponentParameter(6, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                content.AddComponentParameter(7, "Size", Size.Small);
                content.AddComponentParameter(8, "Class", "custom-button");
                content.AddComponentParameter(9, "DropShadow", false);
                // The mouse event arguments are dropped and OnClick is raised with no data. If the
                // parent never set OnClick, the default EventCallback does nothing when invoked.
                content.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync()));
                content.CloseComponent();
            };

            builder.AddAttribute(3, "ChildContent", tooltipContent);
            builder.CloseComponent();
        }
    }
}
