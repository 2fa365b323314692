/*
 * Renders a submit-type MudButton in a padded div, disabled and showing a small indeterminate
 * spinner while isLoading is true and the title otherwise. It has no click callback, so a click
 * acts only through the submit of an enclosing form.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Components.ButtonContainer
{
    public class SubmitEditButton : ComponentBase
    {
        /// <summary>
        /// Defaults to false, so the button starts enabled with its title shown.
        /// </summary>
        [Parameter] public bool isLoading { get; set; } = default!;
        [Parameter] public string title { get; set; } = string.Empty;
        [Parameter] public string classes { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "pt-2 mt-n1");
            builder.OpenComponent<MudButton>(2);
            // Caller-supplied classes go onto the MudButton itself, while the wrapping div keeps
            // its fixed spacing classes.
            builder.AddComponentParameter(3, "Class", classes);
            builder.AddComponentParameter(4, "ButtonType", ButtonType.Submit);
            builder.AddComponentParameter(5, "Variant", Variant.Filled);
            builder.AddComponentParameter(6, "Disabled", isLoading);
            builder.AddComponentParameter(7, "Color", Color.Info);
            builder.AddComponentParameter(8, "Size", Size.Medium);
            builder.AddComponentParameter(9, "DropShadow", false);
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
            {
                // The label branch uses sequence numbers 11–14 and the spinner branch 15–18, so
                // the diff treats them as different content when isLoading flips.
                if (!isLoading)
                {
                    content.OpenComponent<MudText>(11);
                    content.AddComponentParameter(12, "style", "font-size: 14px; letter-spacing: .5px;");
                    content.AddAttribute(13, "ChildContent", (RenderFragment)(text => text.AddContent(14, title)));
                    content.CloseComponent();
                    return;
                }

                content.OpenComponent<MudProgressCircular>(15);
                content.AddComponentParameter(16, "Color", Color.Primary);
                content.AddComponentParameter(17, "Size", Size.Small);
                content.AddComponentParameter(18, "Indeterminate", true);
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
