/*
 * Renders a submit-type MudButton inside a padded div and forwards its click to the parent's
 * OnClick callback. While isLoading is true the button is disabled and its label is swapped for a
 * small indeterminate spinner, so the parent drives the busy state by toggling that one flag.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.ButtonContainer
{
    public class EditAttendanceButton : ComponentBase
    {
        [Parameter] public EventCallback OnClick { get; set; }
        /// <summary>
        /// Defaults to false, so the button starts enabled and showing the title.
        /// </summary>
        [Parameter] public bool isLoading { get; set; } = default!;
        [Parameter] public string title { get; set; } = string.Empty;
        [Parameter] public string classes { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "pt-2 mt-n1");
            builder.OpenComponent<MudButton>(2);
            builder.AddComponentParameter(3, "Class", classes);
            // As a submit button inside a form, a click also submits that form, in addition to
            // invoking OnClick.
            builder.AddComponentParameter(4, "ButtonType", ButtonType.Submit);
            builder.AddComponentParameter(5, "Variant", Variant.Filled);
            builder.AddComponentParameter(6, "Disabled", isLoading);
            builder.AddComponentParameter(7, "Color", Color.Info);
            builder.AddComponentParameter(8, "Size", Size.Medium);
            builder.AddComponentParameter(9, "DropShadow", false);
            // MudButton expects a MouseEventArgs callback; the lambda drops the event args and
            // calls the parameterless OnClick, with this component as receiver so it re-renders
            // after the click.
            builder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync()));
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(content =>
            {
                // The label branch uses sequence numbers 12–15 and the spinner branch 16–19, so
                // the diff treats them as different content and swaps them when isLoading flips.
                if (!isLoading)
                {
                    content.OpenComponent<MudText>(12);
                    content.AddComponentParameter(13, "style", "font-size: 14px; letter-spacing: .5px;");
                    content.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, title)));
                    content.CloseComponent();
                    return;
                }

                content.OpenComponent<MudProgressCircular>(16);
                content.AddComponentParameter(17, "Color", Color.Primary);
                content.AddComponentParameter(18, "Size", Size.Small);
                content.AddComponentParameter(19, "Indeterminate", true);
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
