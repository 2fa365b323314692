/*
 * Renders a fixed EXPORT button that does not submit forms, preceded by its own style block. It
 * takes no parameters, so every render emits the same markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Components.ButtonContainer
{
    public class ExportButton : ComponentBase
    {
        /// <summary>
        /// Emitted as raw markup with every instance; the !important rules override the colour and
        /// font that Variant.Filled and Color.Info would otherwise give the button, and the hover
        /// rule darkens the background.
        /// </summary>
        private const string ExportStyles =
            "<style>\n    .export-btn {\n        color: #FBFFFD !important;\n        background: #FF5F5F !important;\n        font-weight: 400 !important;\n        font-size: 13px !important;\n        margin-bottom: 7px;\n        border-radius: 8px !important;\n    }\n\n        .export-btn:hover {\n            background: #BF3E3E !important;\n        }\n</style>\n\n";

        private const string ExportIcon =
            "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M4 12l1.41 1.41L11 7.83V20h2V7.83l5.58 5.59L20 12l-8-8-8 8z\"/>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, ExportStyles);
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "pt-2 mt-0 mb-6");
            builder.OpenComponent<MudButton>(3);
            builder.AddComponentParameter(4, "id", "export-excel");
            builder.AddComponentParameter(5, "Class", "export-btn");
            builder.AddComponentParameter(6, "StartIcon", ExportIcon);
            // ButtonType.Button keeps a click from submitting an enclosing form.
            builder.AddComponentParameter(7, "ButtonType", ButtonType.Button);
            builder.AddComponentParameter(8, "Variant", Variant.Filled);
            builder.AddComponentParameter(9, "Color", Color.Info);
            builder.AddComponentParameter(10, "Size", Size.Medium);
            builder.AddComponentParameter(11, "DropShadow", false);
            // The label is added as raw markup, so the surrounding newlines and spaces are part of
            // the button's content.
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(13, "\n        EXPORT\n    ")));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
