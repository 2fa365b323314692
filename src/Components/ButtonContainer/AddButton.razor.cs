/*
 * Shows a filled button labelled with button_name, but only inside an AuthorizeView limited to the
 * POWERUSER role. Only an Authorized template is supplied, so users outside that role get no
 * markup from this component. A click passes through to the parent's OnClick.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.ButtonContainer
{
    public class AddButton : ComponentBase
    {
        [Parameter]
        public EventCallback OnClick { get; set; }

        /// <summary>
        /// Defaults to empty, so the button renders with no label when the parent omits it, instead
        /// of receiving null.
        /// </summary>
        [Parameter]
        public string button_name { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddComponentParameter(1, "Roles", "POWERUSER");

            // RenderFragment<AuthenticationState> maps the authorization context to a fragment.
            // The context is not read here; it only satisfies the template's signature.
            RenderFragment<AuthenticationState> authorized = context => content =>
            {
                content.OpenElement(3, "div");
                // The utility classes align the button to the start on the smallest screens and to
                // the end from the sm breakpoint up, where a negative top margin also pulls it
                // upward.
                content.AddAttribute(4, "class", "d-flex justify-content-start justify-content-sm-end mt-2 mt-sm-n15");

                content.OpenComponent<MudButton>(5);
                content.AddComponentParameter(6, "Class", "rounded-3 custom-button-add bn632-hover bn21");
                content.AddComponentParameter(7, "Variant", Variant.Filled);
                content.AddComponentParameter(8, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                content.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync()));
                content.AddComponentParameter(10, "DropShadow", false);
                content.AddComponentParameter(11, "Style", "color: #FFFCEA ; background: #FFE378; border: none!important;");
                // AddContent HTML-encodes button_name, so any tags in the name appear as literal
                // text rather than as markup.
                content.AddAttribute(12, "ChildContent", (RenderFragment)(buttonContent => buttonContent.AddContent(13, button_name)));
                content.CloseComponent();

                content.CloseElement();
            };

            builder.AddAttribute(2, "Authorized", authorized);
            builder.CloseComponent();
        }
    }
}
