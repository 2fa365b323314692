/*
 * Renders a small floating action button inside a tooltip labelled "Reject", with its own colours
 * and an icon kept in a constant. A click is passed on to the parent through OnClick, so the
 * parent decides what rejecting does.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.ButtonContainer
{
    public partial class RejectButton : ComponentBase
    {
        /// <summary>
        /// SVG path markup passed to the button as its StartIcon.
        /// </summary>
        private const string CloseIcon =
            "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z\"/>";

        [Parameter] public EventCallback OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTooltip>(0);
            builder.AddComponentParameter(1, "Text", "Reject");
            builder.AddComponentParameter(2, "Arrow", true);
            // The tooltip's child content is the button, given as an inline render fragment. Its
            // sequence numbers are fixed constants in source order so Blazor's diff can match
            // frames across renders.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudFab>(4);
                content.AddComponentParameter(5, "Style", "color: #FFFAFA ; background: #FF5C5C");
                content.AddComponentParameter(6, "StartIcon", CloseIcon);
                content.AddComponentParameter(7, "Size", Size.Small);
                content.AddComponentParameter(8, "Class", "custom-button");
                content.AddComponentParameter(9, "DropShadow", false);
                content.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync()));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
