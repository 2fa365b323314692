/*
 * Builds the forgot-password screen at /forgot-password under AuthMainLayout: a logo sized by
 * screen width, a centered title, and the CForgotPass component that holds the form. The tree is
 * written directly against RenderTreeBuilder. Each Open must be matched by a Close in the same
 * nesting order. Each sequence number must stay a fixed literal that rises through the method,
 * which lets Blazor's diff match frames between renders.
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
    [Route("/forgot-password")]

    public class ForgotPassword : ComponentBase
    {
        [Inject] private IJSRuntime JavaScript { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // This is emitted first so the white outlined-input rules and the darker submit-hover
            // rule are in the document when CForgotPass renders. The rules stay global while the
            // page is shown.
            builder.AddMarkupContent(0, "<style>\n    .btn-submit:hover {\n        background-color: #235027 !important;\n    }\n    .mud-input.mud-input-outlined {\n        background: white !important;\n        border-radius: 5px !important;\n    }\n    .mud-input.mud-input-outlined.mud-input-adorned-end{\n        background: white !important;\n        border-radius: 5px !important;\n    }\n</style>\n\n");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "data-aos", "fade-down");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex justify-content-center mt-5 mb-10 ");

            // Two MudHidden blocks show the same logo at two sizes. With Invert set, content shows
            // only at the given breakpoint, so the 350px image appears at sm and wider and the
            // 270px image appears only on extra-small screens.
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
            builder.AddAttribute(20, "class", "d-flex flex-column justify-content-center col-12 col-md-6");

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "d-flex px-sm-10 justify-content-center flex-column mb-7");

            // The title is centered here, unlike the start-aligned headings on the login and
            // register pages. Its bottom border and padding draw the divider above the form.
            builder.OpenComponent<MudText>(23);
            builder.AddComponentParameter(24, "Typo", Typo.h4);
            builder.AddComponentParameter(25, "Class", "fw-bold text-center");
            builder.AddComponentParameter(26, "Style", "letter-spacing: .5px; font-size: 28px!important; z-index: 5; color: #FFFEF9 ; font-family: 'Poppins'; font-weight: 500!important; border-bottom: 1px solid #DDFFCD; padding-bottom: 18px;");
            builder.AddComponentParameter(27, "ChildContent", new RenderFragment(title =>
            {
                title.AddContent(28, "FORGOT PASSWORD");
            }));
            builder.CloseComponent();

            builder.CloseElement();

            builder.AddMarkupContent(29, "\n            ");
            builder.OpenComponent<CForgotPass>(30);
            builder.CloseComponent();

            // These closes unwind the three nested layout divs opened at sequences 21, 19 and 17.
            // The logo row was already closed after its two MudHidden blocks.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
