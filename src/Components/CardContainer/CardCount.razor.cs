/*
 * Renders a clickable grid card showing an icon, a title and a count formatted with thousands
 * separators. A raw style block defines five coloured icon classes that callers choose between
 * through IconBGColor. The same block also restyles MudBlazor's subtitle1 and subtitle2 typography
 * and adds a hover zoom for the card. The card is a responsive MudItem, and the whole item is
 * wired to raise OnClick.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.CardContainer
{
    public class CardCount : ComponentBase
    {
        /// <summary>
        /// Written with AddContent, so the title is HTML-encoded text.
        /// </summary>
        [Parameter]
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// Shown with N0 formatting, meaning digit grouping and no decimal places.
        /// </summary>
        [Parameter]
        public int Value { get; set; }

        /// <summary>
        /// Passed unchanged to MudIcon as its icon value.
        /// </summary>
        [Parameter]
        public string Icon { get; set; } = string.Empty;

        /// <summary>
        /// Applied as the icon's CSS class rather than as a colour value. It is meant to hold one
        /// of the class names defined below, such as "pending-class".
        /// </summary>
        [Parameter]
        public string IconBGColor { get; set; } = string.Empty;

        [Parameter] 
        public EventCallback OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // These rules are global, not scoped to the card. While a card is on the page, the
            // subtitle1 and subtitle2 overrides apply to every MudText using those typos, and
            // item-div scales the card to 1.02 on hover with a 0.3s transition.
            builder.AddMarkupContent(0, "<style>\n    .all-class {\n        background: #5AC1FF !important;\n        color: #F2FAFF !important;\n        padding: 8px !important;\n        font-size: 40px !important;\n        border-radius: 7px !important;\n    }\n\n    .intransit-class{\n        background: #FFA55A !important;\n        color: #FFF6F3 !important;\n        padding: 8px !important;\n        font-size: 40px !important;\n        border-radius: 7px !important;\n    }\n\n    .pending-class {\n        background: #FFD25A !important;\n        color: #F7FFF1 !important;\n        padding: 8px !important;\n        font-size: 40px !important;\n        border-radius: 7px !important;\n    }\n\n    .approved-class {\n        background: #5AFF91 !important;\n        color: #F0FFF5 !important;\n        padding: 8px !important;\n        font-size: 40px !important;\n        border-radius: 7px !important;\n    }\n\n    .reject-class {\n        background: #FF5A5A !important;\n        color: #FFF8F8 !important;\n        padding: 8px !important;\n        font-size: 40px !important;\n        border-radius: 7px !important;\n    }\n\n    .mud-typography-subtitle1 {\n        font-weight: 700 !important;\n        letter-spacing: .2px !important;\n        font-size: 16px !important;\n        color: #45576F !important;\n    }\n\n    .mud-typography-subtitle2 {\n        font-family: 'Poppins' !important;\n        font-weight: 400 !important;\n        letter-spacing: .6px !important;\n        font-size: 13px !important;\n        color: #A3B2C2 !important;\n        text-transform: uppercase !important;\n    }\n\n    .item-div{\n        transition: .3s ease;\n        border-radius: 15px!important;\n    }\n\n    .item-div:hover {\n        /* background: #EEEEEE !important; */\n        transform: scale(1.02);\n        \n    }\n</style>\n\n    ");

            builder.OpenComponent<MudItem>(1);
            // On a 12-column grid, xs 12, sm 6 and lg 3 give one card per row on extra-small
            // screens, two from sm up, and four from lg up.
            builder.AddComponentParameter(2, "xs", 12);
            builder.AddComponentParameter(3, "sm", 6);
            builder.AddComponentParameter(4, "lg", 3);
            // The handler is attached to the whole item, and the pointer cursor style added next
            // tells users the item can be clicked.
            builder.AddComponentParameter(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync()));
            builder.AddComponentParameter(6, "Style", "cursor: pointer!important;");
            builder.AddComponentParameter(7, "Class", "item-div");

            RenderFragment cardContent = content =>
            {
                content.OpenElement(9, "div");
                content.AddAttribute(10, "class", "mud-width-full container-parent");
                // The fixed 145px height keeps cards in the same row equally tall whatever their
                // title length.
                content.AddAttribute(11, "style", "height: 145px; border-radius: 12px; margin-bottom: 0px!important");

                content.OpenElement(12, "div");
                content.AddAttribute(13, "class", "d-block pt-7 px-7");

                content.OpenComponent<MudIcon>(14);
                content.AddComponentParameter(15, "Icon", Icon);
                content.AddComponentParameter(16, "Class", IconBGColor);
                content.CloseComponent();

                content.AddMarkupContent(17, "\n                ");

                content.OpenElement(18, "div");
                content.AddAttribute(19, "class", "mt-3");

                content.OpenComponent<MudText>(20);
                content.AddComponentParameter(21, "Typo", Typo.subtitle2);
                // Colors.BlueGray.Darken1 is a MudBlazor palette string, concatenated into the
                // inline style together with a font size.
                content.AddComponentParameter(22, "Style", "color:" + Colors.BlueGray.Darken1 + "; font-size: 13px !important;");
                content.AddAttribute(23, "ChildContent", (RenderFragment)(titleContent => titleContent.AddContent(24, Title)));
                content.CloseComponent();

                content.AddMarkupContent(25, "\n                    ");

                content.OpenComponent<MudText>(26);
                content.AddComponentParameter(27, "Typo", Typo.subtitle1);
                content.AddComponentParameter(28, "Style", "font-size: 16px !important;");
                // Formatted with the current culture. Under en-US, 1234567 becomes "1,234,567",
                // -1500 becomes "-1,500", and 0 stays "0".
                content.AddAttribute(29, "ChildContent", (RenderFragment)(valueContent => valueContent.AddContent(30, string.Format("{0:N0}", Value))));
                content.CloseComponent();

                // These three calls close, innermost first, the mt-3 div, the d-block div and the
                // container-parent div. The order must mirror the opens above.
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
            };

            builder.AddAttribute(8, "ChildContent", cardContent);
            builder.CloseComponent();
        }
    }
}
