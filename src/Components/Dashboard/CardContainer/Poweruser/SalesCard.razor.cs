using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.Dashboard.CardContainer.Poweruser
{
    /// <summary>
    /// A single dashboard card showing a date, a title and an amount, with a button that forwards
    /// clicks to the parent through OnClick.
    /// </summary>
    public class SalesCard : ComponentBase
    {
        [Parameter] public string Title { get; set; } = string.Empty;

        [Parameter] public string Date { get; set; } = string.Empty;

        [Parameter] public string Icon { get; set; } = string.Empty;

        /// <summary>
        /// The amount arrives as text and is rendered after the "P " prefix, with two decimals and
        /// group separators when it reads as a number.
        /// </summary>
        [Parameter] public string Value { get; set; } = string.Empty;

        /// <summary>
        /// If the parent does not set this, invoking it does nothing, so the VIEW button is
        /// harmless when unbound.
        /// </summary>
        [Parameter] public EventCallback OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // These styles target the global MudBlazor subtitle classes, so while any SalesCard is
            // rendered they restyle every subtitle1 and subtitle2 text on the page.
            __builder.AddMarkupContent(0, "<style>\r\n    .icon-class {\r\n        background: #FFE85A !important;\r\n        color: #F7FFF1 !important;\r\n        padding: 13px !important;\r\n        font-size: 50px !important;\r\n        border-radius: 7px !important;\r\n    }\r\n\r\n    .mud-typography-subtitle1 {\r\n        font-weight: 700 !important;\r\n        letter-spacing: .2px !important;\r\n        font-size: 16px !important;\r\n        color: #45576F !important;\r\n    }\r\n\r\n    .mud-typography-subtitle2 {\r\n        font-family: 'Poppins' !important;\r\n        font-weight: 400 !important;\r\n        letter-spacing: .6px !important;\r\n        font-size: 13px !important;\r\n        color: #A3B2C2 !important;\r\n        text-transform: uppercase !important;\r\n    }\r\n</style>\r\n\r\n");
            __builder.OpenComponent<MudItem>(1);
            // The card spans 12 of 12 columns on extra-small screens, 6 on small and 3 on large,
            // which fits one, two or four cards per row.
            __builder.AddComponentParameter(2, "xs", 12);
            __builder.AddComponentParameter(3, "sm", 6);
            __builder.AddComponentParameter(4, "lg", 3);
            __builder.AddAttribute(5, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenElement(6, "div");
                __builder2.AddAttribute(7, "class", "mud-width-full container-parent");
                // The fixed 220 px height keeps cards in the same row aligned whatever the title
                // length.
                __builder2.AddAttribute(8, "style", "height: 220px; border-radius: 12px;");
                __builder2.OpenElement(9, "div");
                __builder2.AddAttribute(10, "class", "d-block pt-7 px-7");
                __builder2.OpenComponent<MudIcon>(11);
                __builder2.AddComponentParameter(12, "Icon", Icon);
                __builder2.AddComponentParameter(13, "Class", "icon-class");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(14, "\r\n            ");
                __builder2.OpenElement(15, "div");
                __builder2.AddAttribute(16, "class", "mt-6 mb-2");
                __builder2.OpenComponent<MudText>(17);
                __builder2.AddComponentParameter(18, "Typo", Typo.subtitle2);
                __builder2.AddComponentParameter(19, "Style", "color:" + Colors.BlueGray.Darken1 + "; font-size: 13px !important;");
                __builder2.AddAttribute(20, "ChildContent", (RenderFragment)((__builder3) =>
                {
                    // Date and title are joined with one space. If Date is empty, the title is
                    // shown with a leading space.
                    __builder3.AddContent(21, Date);
                    __builder3.AddContent(22, " ");
                    __builder3.AddContent(23, Title);
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(24, "\r\n                ");
                __builder2.OpenComponent<MudText>(25);
                __builder2.AddComponentParameter(26, "Typo", Typo.subtitle1);
                __builder2.AddComponentParameter(27, "Style", "font-size: 16px !important;");
                __builder2.AddAttribute(28, "ChildContent", (RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(29, "P ");
                    __builder3.AddContent(30, decimal.TryParse(Value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var amount) ? string.Format("{0:N2}", amount) : Value);
                }
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(31, "\r\n             ");
                __builder2.OpenComponent<MudTooltip>(32);
                __builder2.AddComponentParameter(33, "Text", "View Report");
                __builder2.AddComponentParameter(34, "Arrow", true);
                __builder2.AddAttribute(35, "ChildContent", (RenderFragment)((__builder3) =>
                {
                    __builder3.OpenComponent<MudButton>(36);
                    __builder3.AddComponentParameter(37, "Variant", Variant.Filled);
                    __builder3.AddComponentParameter(38, "Size", Size.Small);
                    __builder3.AddComponentParameter(39, "Color", Color.Primary);
                    __builder3.AddComponentParameter(40, "Style", "background: #5AC0FF !important; width: 70px!important; font-family: 'Poppins'!important; font-weight: 500!important; letter-spacing: .5px!important; border-radius: 6px;");
                    __builder3.AddComponentParameter(41, "Class", "custom-button mt-2 mr-2");
                    __builder3.AddComponentParameter(42, "DropShadow", false);
                    // The callback is wrapped so the MouseEventArgs from the button is dropped,
                    // because the parent's OnClick takes no arguments.
                    __builder3.AddComponentParameter(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync()));
                    __builder3.AddAttribute(44, "ChildContent", (RenderFragment)((__builder4) =>
                    {
                        __builder4.AddContent(45, "VIEW");
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }
    }
}
