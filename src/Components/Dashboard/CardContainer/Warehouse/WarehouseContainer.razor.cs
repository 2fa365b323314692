/*
 * Greets the signed-in user with a logo image and a line made of "Hello, " followed by their
 * email. The same greeting is built twice, once for small screens and up and once for extra-small
 * screens, and each copy is shown only at its own breakpoint. OnInitializedAsync reads the email
 * from the authentication state. Until it finishes, email is null and the text shows only "Hello,
 * ".
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Components.Dashboard.CardContainer.Warehouse;

public class WarehouseContainer : ComponentBase
{
    [Inject] AuthenticationStateProvider AuthStateProvider { get; set; }
    private string email { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // SmAndUp and Xs together cover every width, so one copy shows at any size. The Xs copy
        // uses a narrower image, a smaller heading and centred text.
        AddGreeting(builder, 0, Breakpoint.SmAndUp, "width: 200px;", Typo.h4, "d-flex justify-content-center");
        AddGreeting(builder, 1, Breakpoint.Xs, "width: 150px;", Typo.h5, "d-flex justify-content-center text-center");
    }

    /// <summary>
    /// A region per call lets both greetings reuse the inner sequence numbers 0 to 17.
    /// </summary>
    private void AddGreeting(RenderTreeBuilder builder, int sequence, Breakpoint breakpoint, string imageStyle, Typo textTypo, string textClass)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudHidden>(0);
        builder.AddComponentParameter(1, "Breakpoint", breakpoint);
        // Invert makes MudHidden show its content only at the given breakpoint instead of hiding
        // it there.
        builder.AddComponentParameter(2, "Invert", true);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(4, "div");
            content.AddAttribute(5, "class", "d-flex justify-content-center mt-5");
            content.OpenComponent<MudImage>(6);
            content.AddComponentParameter(7, "Src", "images/beltaren_imgs/beltaren-icon.png");
            content.AddComponentParameter(8, "ObjectFit", ObjectFit.Fill);
            content.AddComponentParameter(9, "Alt", "pritera_logo");
            content.AddComponentParameter(10, "Class", "rounded-pill");
            content.AddComponentParameter(11, "Style", imageStyle);
            content.CloseComponent();
            content.CloseElement();
            content.OpenComponent<MudText>(12);
            content.AddComponentParameter(13, "Typo", textTypo);
            content.AddComponentParameter(14, "Class", textClass);
            content.AddAttribute(15, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(16, "Hello, ");
                // Read at render time, so the re-render after OnInitializedAsync shows the email
                // once it is set.
                text.AddContent(17, email);
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    protected override async Task OnInitializedAsync()
    {
        var authState = await AuthStateProvider.GetAuthenticationStateAsync();
        var user = authState.User;
        // Takes the first claim whose type is the standard email-address claim type. If there is
        // no such claim, or no user, email stays null and the greeting ends after "Hello, ".
        email = user?.Claims
            .FirstOrDefault(claim => claim.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress")?.Value;
    }
}
