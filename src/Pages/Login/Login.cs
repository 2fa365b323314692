/*
 * Renders the login screen at /login inside AuthMainLayout: a responsive logo, a start-aligned
 * LOGIN heading, and the CLogin component that carries the sign-in form. Its structure matches the
 * forgot-password page and differs only in the heading text, its alignment and the child
 * component. A layout change made here usually has to be repeated on the other two auth pages.
 */
namespace PelriRa.Client.Pages.Login
{
    using PelriRa.Client.Components.Auth;
    using PelriRa.Client.Layout;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.JSInterop;
    using MudBlazor;

    [Layout(typeof(AuthMainLayout))]
    [Route("/login")]

    public class Login : ComponentBase
    {
        [Inject] private IJSRuntime JavaScript { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // This is the first frame, so the input and button rules exist before CLogin's fields
            // render. Because the style element lands in the document, the rules apply page-wide
            // while the login page is shown.
            builder.AddMarkupContent(0, "<style>\n    .btn-submit:hover {\n        background-color: #235027 !important;\n    }\n    .mud-input.mud-input-outlined {\n        background: white !important;\n        border-radius: 5px !important;\n    }\n    .mud-input.mud-input-outlined.mud-input-adorned-end{\n        background: white !important;\n        border-radius: 5px !important;\n    }\n</style>\n\n");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "data-aos", "fade-down");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex justify-content-center mt-5 mb-10 ");

            // With Invert, MudHidden shows content only at its breakpoint. SmAndUp keeps the 350px
            // logo for small screens and up, and Xs keeps the 270px logo for phones, so exactly
            // one of the two is visible at a time.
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
            // col-12 takes the full width below the md breakpoint, and col-md-6 narrows the form
            // column to half the row from md up.
            builder.AddAttribute(20, "class", "d-flex flex-column justify-content-center col-12 col-md-6");

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "d-flex px-sm-10 justify-content-start flex-column mb-7");

            builder.OpenComponent<MudText>(23);
            builder.AddComponentParameter(24, "Typo", Typo.h4);
            builder.AddComponentParameter(25, "Class", "fw-bold text-start");
            builder.AddComponentParameter(26, "Style", "letter-spacing: .5px; font-size: 28px!important; z-index: 5; color: #FFFEF9 ; font-family: 'Poppins'; font-weight: 500!important; border-bottom: 1px solid #DDFFCD; padding-bottom: 18px;");
            builder.AddComponentParameter(27, "ChildContent", new RenderFragment(title =>
            {
                title.AddContent(28, "LOGIN");
            }));
            builder.CloseComponent();

            builder.CloseElement();

            builder.AddMarkupContent(29, "\n            ");
            // Sequence 30 is the last number used in this method. Any frame added after it needs a
            // higher literal so frame matching between renders stays stable.
            builder.OpenComponent<CLogin>(30);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
