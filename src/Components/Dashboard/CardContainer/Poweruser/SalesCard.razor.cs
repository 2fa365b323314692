/*
 * Renders one dashboard tile inside a MudBlazor grid cell: an icon, a caption made of Date and
 * Title, an amount prefixed with "P ", and a VIEW button. All content comes from parameters the
 * parent sets. The button forwards clicks to the parent through OnClick, so the tile keeps no
 * state of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.Dashboard.CardContainer.Poweruser
{
    public class SalesCard : ComponentBase
    {
        [Parameter] public string Title { get; set; } = string.Empty;

        /// <summary>
        /// Written before Title with a single space between them, so an empty Date leaves a leading
        /// space in front of the title.
        /// </summary>
        [Parameter] public string Date { get; set; } = string.Empty;

        /// <summary>
        /// Passed unchanged to MudIcon's Icon parameter, which takes the same kind of string as
        /// MudBlazor's Icons constants.
        /// </summary>
        [Parameter] public string Icon { get; set; } = string.Empty;

        /// <summary>
        /// The amount arrives as text and is rendered after the "P " prefix, with two decimals and
        /// group separators when it reads as a number.
        /// </summary>
        [Parameter] public string Value { get; set; } = string.Empty;

        /// <summary>
        /// Raised by the VIEW button. When the parent binds nothing, invoking it completes without
        /// doing anything.
        /// </summary>
        [Parameter] public EventCallback OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // These selectors are global, not scoped to the card. While any card is rendered,
            // every subtitle1 and subtitle2 MudText on the page takes these weights, sizes, colors
            // and uppercase styling.
            builder.AddMarkupContent(0, "<style>\r\n    .icon-class {\r\n        background: #FFE85A !important;\r\n        color: #F7FFF1 !important;\r\n        padding: 13px !important;\r\n        font-size: 50px !important;\r\n        border-radius: 7px !important;\r\n    }\r\n\r\n    .mud-typography-subtitle1 {\r\n        font-weight: 700 !important;\r\n        letter-spacing: .2px !important;\r\n        font-size: 16px !important;\r\n        color: #45576F !important;\r\n    }\r\n\r\n    .mud-typography-subtitle2 {\r\n        font-family: 'Poppins' !important;\r\n        font-weight: 400 !important;\r\n        letter-spacing: .6px !important;\r\n        font-size: 13px !important;\r\n        color: #A3B2C2 !important;\r\n        text-transform: uppercase !important;\r\n    }\r\n</style>\r\n\r\n");
            builder.OpenComponent<MudItem>(1);
            // On MudBlazor's 12-column grid, the tile is full width on extra-small screens, two
            // tiles per row from sm, and four per row from lg.
            builder.AddComponentParameter(2, "xs", 12);
            builder.AddComponentParameter(3, "sm", 6);
            builder.AddComponentParameter(4, "lg", 3);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenElement(6, "div");
                item.AddAttribute(7, "class", "mud-width-full container-parent");
                item.AddAttribute(8, "style", "height: 220px; border-radius: 12px;");
                item.OpenElement(9, "div");
                item.AddAttribute(10, "class", "d-block pt-7 px-7");
                item.OpenComponent<MudIcon>(11);
                item.AddComponentParameter(12, "Icon", Icon);
                item.AddComponentParameter(13, "Class", "icon-class");
                item.CloseComponent();
                item.AddMarkupContent(14, "\r\n            ");
                item.OpenElement(15, "div");
                item.AddAttribute(16, "class", "mt-6 mb-2");
                item.OpenComponent<MudText>(17);
                item.AddComponentParameter(18, "Typo", Typo.subtitle2);
                item.AddComponentParameter(19, "Style", "color:" + Colors.BlueGray.Darken1 + "; font-size: 13px !important;");
                item.AddAttribute(20, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(21, Date);
                    text.AddContent(22, " ");
                    text.AddContent(23, Title);
                }
                ));
                item.CloseComponent();
                item.AddMarkupContent(24, "\r\n                ");
                item.OpenComponent<MudText>(25);
                item.AddComponentParameter(26, "Typo", Typo.subtitle1);
                item.AddComponentParameter(27, "Style", "font-size: 16px !important;");
                item.AddAttribute(28, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(29, "P ");
                    // Parsing uses the invariant culture, so both "1234.5" and "1,234.5" are read
                    // as numbers. N2 then formats with the current culture, giving "1,234.50"
                    // under an English culture. Text that does not parse, such as "N/A" or an
                    // empty string, is shown unchanged as "P N/A" or just "P ".
                    text.AddContent(30, decimal.TryParse(Value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var amount) ? string.Format("{0:N2}", amount) : Value);
                }
                ));
                item.CloseComponent();
                item.CloseElement();
                item.AddMarkupContent(31, "\r\n             ");
                item.OpenComponent<MudTooltip>(32);
                item.AddComponentParameter(33, "Text", "View Report");
                item.AddComponentParameter(34, "Arrow", true);
                item.AddAttribute(35, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<MudButton>(36);
                    tooltip.AddComponentParameter(37, "Variant", Variant.Filled);
                    tooltip.AddComponentParameter(38, "Size", Size.Small);
                    tooltip.AddComponentParameter(39, "Color", Color.Primary);
                    tooltip.AddComponentParameter(40, "Style", "background: #5AC0FF !important; width: 70px!important; font-family: 'Poppins'!important; font-weight: 500!important; letter-spacing: .5px!important; border-radius: 6px;");
                    tooltip.AddComponentParameter(41, "Class", "custom-button mt-2 mr-2");
                    tooltip.AddComponentParameter(42, "DropShadow", false);
                    // The lambda invokes the parent's callback. Because this card is the receiver,
                    // the card itself also re-renders after each click.
                    tooltip.AddComponentParameter(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync()));
                    tooltip.AddAttribute(44, "ChildContent", (RenderFragment)(button =>
                    {
                        button.AddContent(45, "VIEW");
                    }
                    ));
                    tooltip.CloseComponent();
                }
                ));
                item.CloseComponent();
                item.CloseElement();
                item.CloseElement();
            }
            ));
            builder.CloseComponent();
        }
    }
}
