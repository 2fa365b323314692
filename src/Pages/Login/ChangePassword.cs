/*
 * Renders the change-password panel: a header with a lock icon and title above the ChangePass
 * form. The Authorize attribute limits it to signed-in users. It has no route, so another
 * component must place it; the cascaded MudDialogInstance links it to a hosting MudBlazor dialog.
 */
namespace PelriRa.Client.Pages.Login
{
    using PelriRa.Client.Components.Auth;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using MudBlazor;

    [Authorize]
    public class ChangePassword : ComponentBase
    {
        /// <summary>
        /// A hosting dialog fills this value. When no instance cascades, the default created here
        /// stays, so Cancel still has an object to call.
        /// </summary>
        [CascadingParameter] MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();
        private void Cancel() => MudDialog.Cancel();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Once rendered, this style element applies to the whole document. While the panel is
            // shown, every outlined MudBlazor input on the page gets a white rounded background,
            // including the fields inside ChangePass.
            builder.AddMarkupContent(0, "<style>\n\n    .mud-input.mud-input-outlined {\n        background: white !important;\n        border-radius: 5px !important;\n    }\n\n    .mud-input.mud-input-outlined.mud-input-adorned-end {\n        background: white !important;\n        border-radius: 5px !important;\n    }\n</style>\n\n\n    ");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "d-flex flex-column justify-content-center");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex px-sm-3 justify-content-start flex-column mb-5");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "text-start mb-n8");

            builder.OpenComponent<MudText>(7);
            builder.AddComponentParameter(8, "Typo", Typo.h4);
            builder.AddComponentParameter(9, "Style", "font-size: 15px!important; font-weight: 600!important; letter-spacing: .2px!important; border-bottom: 1px solid #E4E7EF; padding-bottom: 20px; margin-bottom: 35px;");
            builder.AddComponentParameter(10, "Class", "");
            builder.AddComponentParameter(11, "ChildContent", new RenderFragment(title =>
            {
                title.OpenComponent<MudImage>(12);
                title.AddComponentParameter(13, "Style", "height:24px; width:25px; margin-bottom: 5px;");
                title.AddComponentParameter(14, "Class", "mr-1");
                title.AddComponentParameter(15, "Src", "images/form_tables_imgs/lock.png");
                title.CloseComponent();
                title.AddMarkupContent(16, "\n                    CHANGE PASSWORD\n                ");
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(17, "\n        ");
            // The form is a sibling of the header div inside the outer column, so it sits below
            // the bordered title. It receives no parameters from here.
            builder.OpenComponent<ChangePass>(18);
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
