/*
 * Renders a small, pill-shaped, filled button labelled Claim with inline text and background
 * colours, and forwards clicks to the parent's OnClick.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.ButtonContainer
{
    public class ClaimButton : ComponentBase
    {
        [Parameter]
        public EventCallback OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddComponentParameter(1, "Variant", Variant.Filled);
            builder.AddComponentParameter(2, "Style", "color: #3BCEF3 ; background: #E3FAFF");
            builder.AddComponentParameter(3, "Size", Size.Small);
            builder.AddComponentParameter(4, "Class", "rounded-pill pl-4 pr-4 custom-button");
            builder.AddComponentParameter(5, "DropShadow", false);
            // The mouse event arguments are dropped. An unset OnClick makes the click a no-op.
            builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync()));
            // The label is passed as raw markup, and its surrounding newlines collapse to
            // whitespace in the browser.
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(8, "\n        Claim\n")));
            builder.CloseComponent();
        }
    }
}
