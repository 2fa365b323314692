/*
 * Renders a right-aligned, filled button labelled CLOSE that forwards clicks to OnClick. The
 * wrapping div's class list can be extended by the caller through classText.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.ButtonContainer
{
    public class CloseButton : ComponentBase
    {
        [Parameter]
        public EventCallback OnClick { get; set; }

        /// <summary>
        /// Appended after "text-end " on the wrapper div. For example, "mt-4" gives "text-end
        /// mt-4", while the empty default leaves just "text-end " with a harmless trailing space.
        /// </summary>
        [Parameter]
        public string classText { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "text-end " + classText);

            builder.OpenComponent<MudButton>(2);
            builder.AddComponentParameter(3, "Class", "close-btn");
            // ButtonType.Button keeps the button from submitting an enclosing form.
            builder.AddComponentParameter(4, "ButtonType", ButtonType.Button);
            builder.AddComponentParameter(5, "Variant", Variant.Filled);
            builder.AddComponentParameter(6, "Color", Color.Info);
            builder.AddComponentParameter(7, "Size", Size.Medium);
            builder.AddComponentParameter(8, "DropShadow", false);
            builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync()));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(11, "\n            CLOSE\n    ")));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
