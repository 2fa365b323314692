/*
 * Renders a right-aligned, filled, medium info-coloured button labelled BACK that raises the
 * parent's OnClick when clicked.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.ButtonContainer
{
    public class BackButton : ComponentBase
    {
        [Parameter]
        public EventCallback OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "text-end");

            builder.OpenComponent<MudButton>(2);
            builder.AddComponentParameter(3, "Class", "close-btn");
            // ButtonType.Button makes the element a plain button, so a click inside a form does
            // not submit it.
            builder.AddComponentParameter(4, "ButtonType", ButtonType.Button);
            builder.AddComponentParameter(5, "Variant", Variant.Filled);
            builder.AddComponentParameter(6, "Color", Color.Info);
            builder.AddComponentParameter(7, "Size", Size.Medium);
            builder.AddComponentParameter(8, "DropShadow", false);
            builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync()));
            // The label is raw markup that includes newlines and spaces. Browsers collapse these,
            // so the visible text is just BACK.
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(11, "\n         BACK\n     ")));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
