/*
 * Renders the /reports page as a padded container with two role-gated blocks, a "REPORT" heading
 * and then a divider followed by the ChartFilter component. The route admits three roles, but both
 * blocks are wrapped in AuthorizeView limited to POWERUSER, so only that role sees any content.
 */
using PelriRa.Client.Components.Dashboard.ChartContainer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Pages.Report
{
    /// <summary>
    /// The other two roles listed here can open the route but see only the empty padded div.
    /// </summary>
    [Authorize(Roles = "POWERUSER, WAREHOUSE_ADMIN, WAREHOUSE_EMPLOYEE")]
    [Route("/reports")]
    public class Chart : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so the renderer can match frames between
            // renders; they must stay unique and unchanged, including inside the nested fragments.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "pa-7 pb-10");

            // With no NotAuthorized fragment set, AuthorizeView renders nothing for users outside
            // POWERUSER.
            builder.OpenComponent<AuthorizeView>(2);
            builder.AddComponentParameter(3, nameof(AuthorizeView.Roles), "POWERUSER");
            builder.AddAttribute(4, nameof(AuthorizeView.Authorized), (RenderFragment<AuthenticationState>)(context => headingBuilder =>
            {
                headingBuilder.OpenComponent<MudText>(5);
                headingBuilder.AddComponentParameter(6, nameof(MudText.Typo), Typo.h4);
                headingBuilder.AddComponentParameter(7, nameof(MudText.Class), "mt-3");
                headingBuilder.AddComponentParameter(8, "data-aos", "fade-up");
                headingBuilder.AddAttribute(9, nameof(MudText.ChildContent), (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(10, "REPORT");
                }));
                headingBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(11, "\n\n");

            builder.OpenComponent<AuthorizeView>(12);
            builder.AddComponentParameter(13, nameof(AuthorizeView.Roles), "POWERUSER");
            builder.AddAttribute(14, nameof(AuthorizeView.Authorized), (RenderFragment<AuthenticationState>)(context => filterBuilder =>
            {
                // Thin horizontal rule separating the heading from the filter controls.
                filterBuilder.AddMarkupContent(15, "<div class=\"mt-4 mb-8\" style=\"border-bottom: 1px solid #DAE4F3\"></div>\n        ");
                filterBuilder.OpenComponent<ChartFilter>(16);
                filterBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
