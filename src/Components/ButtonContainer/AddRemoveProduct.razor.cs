/*
 * Renders a centred pair of filled icon buttons, Edit and Remove, each wrapped in its own arrowed
 * tooltip and each raising its own callback. A raw style block is written first to define the
 * icon-edit and icon-remove classes the buttons use. Because that block is part of the component's
 * output, every instance on the page emits its own copy, and its rules are not scoped to the
 * component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.ButtonContainer
{
    public class AddRemoveProduct : ComponentBase
    {
        /// <summary>
        /// Edit and Remove are separate callbacks. Leaving either one unset makes only that button
        /// do nothing when clicked.
        /// </summary>
        [Parameter]
        public EventCallback Edit { get; set; }
        [Parameter]
        public EventCallback Remove { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // AddMarkupContent inserts this string as unencoded HTML, which is how a style element
            // can sit inside the component's output.
            builder.AddMarkupContent(0, "<style>\n    .icon-edit{\n        color: #FBFFFD !important;\n        background: #45FFA2 !important;\n        border-radius: 7px!important;\n    }\n    .icon-remove {\n        color: #FFF8F8 !important;\n        background: #FF6F6F !important;\n        border-radius: 7px !important;\n    }\n</style>\n\n");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "d-flex justify-content-center mt-2");

            builder.OpenComponent<MudTooltip>(3);
            builder.AddComponentParameter(4, "Text", "Edit");
            builder.AddComponentParameter(5, "Arrow", true);

            RenderFragment editContent = content =>
            {
                content.OpenComponent<MudIconButton>(7);
                content.AddComponentParameter(8, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                // mr-2 adds a right margin that separates the edit button from the remove button
                // beside it.
                content.AddComponentParameter(9, "Class", "mr-2 icon-edit");
                content.AddComponentParameter(10, "Variant", Variant.Filled);
                content.AddComponentParameter(11, "Color", Color.Success);
                content.AddComponentParameter(12, "Size", Size.Medium);
                content.AddComponentParameter(13, "DropShadow", false);
                content.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Edit.InvokeAsync()));
                content.CloseComponent();
            };

            builder.AddAttribute(6, "ChildContent", editContent);
            builder.CloseComponent();

            // This whitespace markup sits between the two tooltips, so the buttons are separated
            // by the same gap a Razor template would leave.
            builder.AddMarkupContent(15, "\n\n     ");

            builder.OpenComponent<MudTooltip>(16);
            builder.AddComponentParameter(17, "Text", "Remove");
            builder.AddComponentParameter(18, "Arrow", true);

            RenderFragment removeContent = content =>
            {
                content.OpenComponent<MudIconButton>(20);
                content.AddComponentParameter(21, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13H5v-2h14v2z\"/>");
                content.AddComponentParameter(22, "Class", "icon-remove");
                content.AddComponentParameter(23, "Variant", Variant.Filled);
                content.AddComponentParameter(24, "Color", Color.Error);
                content.AddComponentParameter(25, "Size", Size.Medium);
                content.AddComponentParameter(26, "DropShadow", false);
                content.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove.InvokeAsync()));
                content.CloseComponent();
            };

            // The ChildContent sequence number (19) comes before the fragment's own numbers (20 to
            // 27), following the same pattern as the edit tooltip.
            builder.AddAttribute(19, "ChildContent", removeContent);
            builder.CloseComponent();

            // Closes the flex div opened at the start. Every open call must be matched by a close
            // call, or the render tree is malformed.
            builder.CloseElement();
        }
    }
}
