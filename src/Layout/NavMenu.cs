/*
 * Builds the left drawer's content: a coloured paper panel holding a MudNavMenu with a logo, the
 * signed-in user's email and role, and three role components. OnInitializedAsync reads the email
 * and role from the authentication state's claims, once per instance. Both fields start empty, so
 * any render before that read shows blank text.
 */
using System.Linq;
using System.Threading.Tasks;
using PelriRa.Client.Components.Sidebar;
using PelriRa.Client.Services.ClientAuthService;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Layout
{
    [Authorize]
    public class NavMenu : ComponentBase
    {
        /// <summary>
        /// Scope attribute written on the inline style block and on the two wrapper divs.
        /// </summary>
        private const string CssScope = "b-z7b02dvrh8";

        [Inject] private AuthenticationStateProvider AuthStateProvider { get; set; }
        [Inject] private IClientAuthService ClientAuthService { get; set; }
        [Inject] private IDialogService DialogService { get; set; }

        string email = string.Empty;
        string role = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Gives the drawer's content area the same background colour as the paper panel below
            // it.
            builder.AddMarkupContent(0, "<style " + CssScope + ">\n    .mud-drawer .mud-drawer-content {\n        background-color: #FFE378;\n    }\n</style>");

            builder.OpenComponent<MudPaper>(1);
            builder.AddComponentParameter(2, "Class", "py-3");
            builder.AddComponentParameter(3, "Elevation", 0);
            builder.AddComponentParameter(4, "Style", "background-color: #FFE378; border-radius: 0;");
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudNavMenu>(6);
                paper.AddComponentParameter(7, "Rounded", true);
                paper.AddComponentParameter(8, "Margin", Margin.Normal);
                paper.AddComponentParameter(9, "Color", Color.Warning);
                paper.AddComponentParameter(10, "Class", "pl-5 pr-5");
                paper.AddComponentParameter(11, "ChildContent", (RenderFragment)(menu =>
                {
                    menu.OpenElement(12, "div");
                    menu.AddAttribute(13, "class", "d-flex justify-content-center mt-7 mb-3");
                    menu.AddAttribute(14, CssScope);
                    menu.OpenComponent<MudImage>(15);
                    menu.AddComponentParameter(16, "Src", "images/beltaren_imgs/beltaren-icon.png");
                    menu.AddComponentParameter(17, "ObjectFit", ObjectFit.Fill);
                    menu.AddComponentParameter(18, "Class", "rounded-pill");
                    menu.AddComponentParameter(19, "Style", "width: 150px; filter: drop-shadow(0 0 0.75rem #FFFF);");
                    menu.CloseComponent();
                    menu.CloseElement();

                    menu.OpenElement(20, "div");
                    menu.AddAttribute(21, "class", "text-center d-flex flex-column");
                    menu.AddAttribute(22, CssScope);

                    menu.OpenComponent<MudText>(23);
                    menu.AddComponentParameter(24, "Typo", Typo.caption);
                    menu.AddComponentParameter(25, "Align", Align.Center);
                    menu.AddComponentParameter(26, "Color", Color.Dark);
                    menu.AddComponentParameter(27, "Class", "text-break fw-bold");
                    menu.AddComponentParameter(28, "style", "font-size: 12px!important; color: #94790B!important");
                    // The text-break class lets a long address wrap instead of widening the
                    // drawer.
                    menu.AddComponentParameter(29, "ChildContent", (RenderFragment)(text => text.AddContent(30, email)));
                    menu.CloseComponent();

                    menu.OpenComponent<MudText>(31);
                    menu.AddComponentParameter(32, "Typo", Typo.caption);
                    menu.AddComponentParameter(33, "Align", Align.Center);
                    menu.AddComponentParameter(34, "Class", "text-break");
                    menu.AddComponentParameter(35, "style", "font-size: 12px!important; color: #94790B !important");
                    // Only the first role claim found is shown, so a user with several roles sees
                    // just one of them here.
                    menu.AddComponentParameter(36, "ChildContent", (RenderFragment)(text => text.AddContent(37, role)));
                    menu.CloseComponent();

                    menu.CloseElement();

                    // All three role components are added for every user; this menu makes no role
                    // check of its own.
                    menu.OpenComponent<PoweruserAuthorize>(38);
                    menu.CloseComponent();
                    menu.OpenComponent<WHAdminAuthorize>(39);
                    menu.CloseComponent();
                    menu.OpenComponent<WHEmployeeAuthorize>(40);
                    menu.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Reads the claims once per menu instance, so a different user only shows up after a new
        /// instance is created.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            var state = await AuthStateProvider.GetAuthenticationStateAsync();
            var user = state.User;

            // These are the standard ClaimTypes.Email and ClaimTypes.Role URIs. When the claim is
            // missing, FirstOrDefault gives null and the ?. leaves the field null, which renders
            // as empty text.
            email = user.Claims.FirstOrDefault(claim => claim.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress")?.Value;
            role = user.Claims.FirstOrDefault(claim => claim.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role")?.Value;
        }
    }
}
