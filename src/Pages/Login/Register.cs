/*
 * Renders the registration screen at /register inside AuthMainLayout, built the same way as the
 * login page: a logo chosen by screen width, a REGISTER heading, and the CRegister component that
 * holds the sign-up form. The only layout difference is a wider form column from the md breakpoint
 * up.
 */
using PelriRa.Client.Components.Auth;

namespace PelriRa.Client.Pages.Login
{
    using PelriRa.Client.Layout;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.JSInterop;
    using MudBlazor;

    [Layout(typeof(AuthMainLayout))]
    [Route("/register")]

    public class Register : ComponentBase
    {
        [Inject] private IJSRuntime JavaScript { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // These rules are global. They give outlined MudBlazor inputs a white rounded
            // background, including those with an end adornment, and darken .btn-submit on hover.
            builder.AddMarkupContent(0, "<style>\n    .btn-submit:hover {\n        background-color: #235027 !important;\n    }\n\n    .mud-input.mud-input-outlined {\n        background: white !important;\n        border-radius: 5px !important;\n    }\n\n    .mud-input.mud-input-outlined.mud-input-adorned-end {\n        background: white !important;\n        border-radius: 5px !important;\n    }\n</style>\n\n");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "data-aos", "fade-down");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex justify-content-center mt-5 mb-10 ");

            // SmAndUp with Invert renders this 350px logo only from the sm breakpoint up. The
            // block at sequence 11 covers extra-small screens with a 270px copy.
            builder.OpenComponent<MudHidden>(5);
            builder.AddComponentParameter(6, "Breakpoint", Breakpoint.SmAndUp);
            builder.AddComponentParameter(7, "Invert", true);
            builder.AddComponentParameter(8, "ChildContent", new RenderFragment(logo =>
            {
                logo.AddMarkupContent(9, "<img src=\"/images/beltaren_imgs/beltaren-icon.png\" style=\"z-index: 5; width: 350px;\">");
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(10, "\n        ");

            builder.OpenComponent<MudHidden>(11);
            builder.AddComponentParameter(12, "Breakpoint", Breakpoint.Xs);
            builder.AddComponentParameter(13, "Invert", true);
            builder.AddComponentParameter(14, "ChildContent", new RenderFragment(logo =>
            {
                logo.AddMarkupContent(15, "<img src=\"/images/beltaren_imgs/beltaren-icon.png\" style=\"z-index: 5; width: 270px;\">");
            }));
            builder.CloseComponent();

            builder.CloseElement();

            builder.AddMarkupContent(16, "\n\n    ");

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "d-flex justify-content-center mt-sm-10 pb-10");

            builder.OpenElement(19, "div");
            // col-md-8 gives the register form two thirds of the row from md up. This is wider
            // than the col-md-6 column on the login and forgot-password pages.
            builder.AddAttribute(20, "class", "d-flex flex-column justify-content-center col-12 col-md-8");

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "d-flex px-sm-10 justify-content-start flex-column mb-7");

            // The heading's bottom border and padding draw the divider between title and form.
            // These styles are passed inline through MudText's Style parameter.
            builder.OpenComponent<MudText>(23);
            builder.AddComponentParameter(24, "Typo", Typo.h4);
            builder.AddComponentParameter(25, "Class", "fw-bold text-start");
            builder.AddComponentParameter(26, "Style", "letter-spacing: .5px; font-size: 28px!important; z-index: 5; color: #FFFEF9 ; font-family: 'Poppins'; font-weight: 500!important; border-bottom: 1px solid #DDFFCD; padding-bottom: 18px;");
            builder.AddComponentParameter(27, "ChildContent", new RenderFragment(title =>
            {
                title.AddContent(28, "REGISTER");
            }));
            builder.CloseComponent();

            builder.CloseElement();

            builder.AddMarkupContent(29, "\n            ");
            builder.OpenComponent<CRegister>(30);
            builder.CloseComponent();

            // Three closes unwind the column wrappers opened at sequences 21, 19 and 17 in reverse
            // order. A missing or extra close here misnests the rendered tree.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
