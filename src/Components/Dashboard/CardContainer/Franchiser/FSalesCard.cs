/*
 * Draws one dashboard tile inside a responsive MudItem. The tile shows an icon and a trend badge
 * chosen from Value.Status, then a "Date Title" caption and the amount Value.Data, written with a
 * "P " prefix and two decimals. A style block is emitted ahead of the tile and defines the classes
 * the icon and badges use. It also restyles the MudText subtitle typography. A VIEW button inside
 * a tooltip is added only when the parent binds OnClick, and pressing it simply raises that
 * callback. The component holds no state of its own, so each render depends only on its five
 * parameters.
 */
using PelriRa.Shared.Enums;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MudBlazor.Utilities;

namespace PelriRa.Client.Components.Dashboard.CardContainer.Franchiser
{
    public class FSalesCard : ComponentBase
    {
        [Parameter] public EventCallback OnClick { get; set; }
        [Parameter] public string Title { get; set; } = string.Empty;
        [Parameter] public string Date { get; set; } = string.Empty;
        [Parameter] public string Icon { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to an empty response so Status, VaryTotal and Data can be read without a null
        /// check. A parent that passes null explicitly would make those reads throw during
        /// rendering.
        /// </summary>
        [Parameter] public DashboardCardResponse Value { get; set; } = new();

        /// <summary>
        /// The inline stylesheet is written as a literal style element. Its rules are not scoped,
        /// so the subtitle1 and subtitle2 overrides restyle every MudText of those typos on the
        /// page once any card has rendered.
        /// </summary>
        private const string CardStyles = "<style>\n    .icon-class {\n        background: #FFE85A !important;\n        color: #F7FFF1 !important;\n        padding: 13px !important;\n        font-size: 50px !important;\n        border-radius: 7px !important;\n    }\n\n    .inc-div {\n        background: #EAFFF0 !important;\n        color: #0CD54B !important;\n        padding: 0px 10px !important;\n        padding-top: 4px !important;\n        padding-bottom: 6px !important;\n        border-radius: 8px !important;\n        font-size: 12px !important;\n        height: 35px !important;\n    }\n\n    .dec-div {\n        background: #FFEFEF !important;\n        color: #DD3F3F !important;\n        padding: 0px 10px !important;\n        padding-top: 4px !important;\n        padding-bottom: 6px !important;\n        border-radius: 8px !important;\n        font-size: 12px !important;\n        height: 33px !important;\n    }\n\n    .mud-typography-subtitle1 {\n        font-weight: 700 !important;\n        letter-spacing: .2px !important;\n        font-size: 16px !important;\n        color: #45576F !important;\n    }\n\n    .mud-typography-subtitle2 {\n        font-family: 'Poppins' !important;\n        font-weight: 400 !important;\n        letter-spacing: .6px !important;\n        font-size: 13px !important;\n        color: #A3B2C2 !important;\n        text-transform: uppercase !important;\n    }\n</style>\n\n";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The style block is added as a sibling before the MudItem, so each card instance
            // emits its own copy of the stylesheet.
            builder.AddMarkupContent(0, CardStyles);
            builder.OpenComponent<MudItem>(1);
            // On MudBlazor's 12-column grid these widths give one card per row on extra-small
            // screens, two on small screens and four from large screens up.
            builder.AddComponentParameter(2, "xs", 12);
            builder.AddComponentParameter(3, "sm", 6);
            builder.AddComponentParameter(4, "lg", 3);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenElement(6, "div");
                item.AddAttribute(7, "class", "mud-width-full container-parent");
                item.AddAttribute(8, "style", "height: 220px; border-radius: 12px;");

                item.OpenElement(9, "div");
                item.AddAttribute(10, "class", "d-block pt-7 px-6");

                // The header row is a flex row with the icon on the left and the trend badge
                // pushed to the right by justify-content-between.
                item.OpenElement(11, "div");
                item.AddAttribute(12, "class", "d-flex justify-content-between");
                item.OpenComponent<MudIcon>(13);
                item.AddComponentParameter(14, "Icon", Icon);
                item.AddComponentParameter(15, "Class", "icon-class");
                item.CloseComponent();

                // Only Increase, Decrease and NoChange draw a badge. Any other Status leaves the
                // header row holding just the icon.
                if (Value.Status == CardStatus.Increase)
                {
                    item.OpenElement(16, "div");
                    item.AddAttribute(17, "class", "d-flex gap-1 inc-div");
                    item.AddMarkupContent(18, "<i class=\"fa-solid fa-arrow-trend-up\" style=\"margin-top: 6px;\"></i>\n                        ");
                    item.OpenComponent<MudText>(19);
                    item.AddComponentParameter(20, "Typo", Typo.body2);
                    item.AddComponentParameter(21, "Class", "mt-1");
                    item.AddComponentParameter(22, "Style", "font-size: 12px!important;");
                    item.AddAttribute(23, "ChildContent", (RenderFragment)(text =>
                    {
                        // VaryTotal is written as it renders, followed by " %". For example, a
                        // value of 12.5 shows as "12.5 %". No sign is added, because the arrow
                        // icon and colour show the direction.
                        text.AddContent(24, Value.VaryTotal);
                        text.AddContent(25, " %");
                    }));
                    item.CloseComponent();
                    item.CloseElement();
                }
                else if (Value.Status == CardStatus.Decrease)
                {
                    item.OpenElement(26, "div");
                    // The decrease badge uses gap-2, while the increase badge uses gap-1. The two
                    // also differ in height through the inc-div and dec-div classes.
                    item.AddAttribute(27, "class", "d-flex gap-2 dec-div");
                    item.AddMarkupContent(28, "<i class=\"fa-solid fa-arrow-trend-down\" style=\"margin-top: 6px;\"></i>\n                        ");
                    item.OpenComponent<MudText>(29);
                    item.AddComponentParameter(30, "Typo", Typo.body2);
                    item.AddComponentParameter(31, "Class", "mt-1");
                    item.AddComponentParameter(32, "Style", "font-size: 12px!important;");
                    item.AddAttribute(33, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(34, Value.VaryTotal);
                        text.AddContent(35, " %");
                    }));
                    item.CloseComponent();
                    item.CloseElement();
                }
                else if (Value.Status == CardStatus.NoChange)
                {
                    item.OpenElement(36, "div");
                    item.AddAttribute(37, "class", "d-flex gap-2");
                    item.AddMarkupContent(38, "<i class=\"fa-solid fa-equals mt-1\" style=\"color: #868686; font-size: 18px;\"></i>\n                        ");
                    item.OpenComponent<MudText>(39);
                    item.AddComponentParameter(40, "Typo", Typo.body2);
                    item.AddComponentParameter(41, "Class", "mt-1");
                    item.AddComponentParameter(42, "Style", "color: #868686");
                    item.AddAttribute(43, "ChildContent", (RenderFragment)(text =>
                    {
                        // A NoChange status shows fixed text and ignores VaryTotal.
                        text.AddContent(44, "no changes");
                    }));
                    item.CloseComponent();
                    item.CloseElement();
                }
                // This closes the header flex row opened for the icon and badge.
                item.CloseElement();

                // The caption block and the amount row below it are nested inside this div and
                // close together further down.
                item.OpenElement(46, "div");
                item.AddAttribute(47, "class", "mt-6 mb-2");
                item.OpenComponent<MudText>(48);
                item.AddComponentParameter(49, "Typo", Typo.subtitle2);
                // The BlueGray colour from MudBlazor's palette is joined into the inline style.
                // The 13px size repeats the stylesheet's subtitle2 rule.
                item.AddComponentParameter(50, "Style", "color:" + Colors.BlueGray.Darken1 + "; font-size: 13px !important;");
                item.AddAttribute(51, "ChildContent", (RenderFragment)(text =>
                {
                    // The caption reads Date, then a space, then Title. For example, "Today" and
                    // "Invoice" become "Today Invoice", which the subtitle2 rule's text-transform
                    // then shows as "TODAY INVOICE".
                    text.AddContent(52, Date);
                    text.AddContent(53, " ");
                    text.AddContent(54, Title);
                }));
                item.CloseComponent();

                item.OpenElement(56, "div");
                item.AddAttribute(57, "class", "d-flex justify-content-between");
                item.OpenComponent<MudText>(58);
                item.AddComponentParameter(59, "Typo", Typo.subtitle1);
                item.AddComponentParameter(60, "Style", "font-size: 16px !important;");
                item.AddAttribute(61, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(62, "P ");
                    // For a numeric Data, N2 gives group separators and exactly two decimals in
                    // the current culture. For example, 1234.5 becomes "1,234.50" under en-US, so
                    // the line reads "P 1,234.50".
                    text.AddContent(63, string.Format("{0:N2}", Value.Data));
                }));
                item.CloseComponent();
                // These two closes end the amount row and then the caption block, in that order.
                item.CloseElement();
                item.CloseElement();

                // The view button is drawn only where a report opens: StatusCard, which is this
                // card without OnClick, shows the figures alone.
                if (OnClick.HasDelegate)
                {
                    // The tooltip wraps the button, so hovering it shows "View Report" with an
                    // arrow.
                    item.OpenComponent<MudTooltip>(65);
                    item.AddComponentParameter(66, "Text", "View Report");
                    item.AddComponentParameter(67, "Arrow", true);
                    item.AddAttribute(68, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<MudButton>(69);
                        tooltip.AddComponentParameter(70, "Variant", Variant.Filled);
                        tooltip.AddComponentParameter(71, "Size", Size.Small);
                        tooltip.AddComponentParameter(72, "Color", Color.Primary);
                        tooltip.AddComponentParameter(73, "Style", "background: #5AC0FF !important; width: 70px!important; font-family: 'Poppins'!important; font-weight: 500!important; letter-spacing: .5px!important; border-radius: 6px;");
                        tooltip.AddComponentParameter(74, "Class", "custom-button mt-2 mr-2");
                        tooltip.AddComponentParameter(75, "DropShadow", false);
                        // Forwards the button click to the parent's OnClick.
                        tooltip.AddComponentParameter(76, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync()));
                        tooltip.AddAttribute(77, "ChildContent", (RenderFragment)(button =>
                        {
                            button.AddContent(78, "VIEW");
                        }));
                        tooltip.CloseComponent();
                    }));
                    item.CloseComponent();
                }

                // These two closes end the padded content div and the outer card div. The button
                // therefore sits inside the card, below the amount.
                item.CloseElement();
                item.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
