/*
 * Renders a right-hand panel: a coloured paper holding the user's avatar, a divider and a Settings
 * group with Edit Profile, Change Password and Logout links, followed by two dialogs for the
 * profile and password forms. The avatar URL is fetched from the client auth service once, when
 * the component initializes. Each dialog's visibility lives in a bool field. A link click flips
 * the field, and the dialog writes it back through its VisibleChanged callback when it closes
 * itself. Logout first asks the auth service and leaves the page only when that call reports
 * success.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using MudBlazor;
using PelriRa.Client.Components.Auth;
using PelriRa.Client.Pages.Login;
using PelriRa.Client.Services.ClientAuthService;
namespace PelriRa.Client.Layout
{
    public class NavMenuRight : ComponentBase
    {
        /// <summary>
        /// SVG path markup, passed as the Settings group's icon.
        /// </summary>
        private const string SettingsIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19.43 12.98c.04-.32.07-.64.07-.98 0-.34-.03-.66-.07-.98l2.11-1.65c.19-.15.24-.42.12-.64l-2-3.46c-.09-.16-.26-.25-.44-.25-.06 0-.12.01-.17.03l-2.49 1c-.52-.4-1.08-.73-1.69-.98l-.38-2.65C14.46 2.18 14.25 2 14 2h-4c-.25 0-.46.18-.49.42l-.38 2.65c-.61.25-1.170.59-1.69.98l-2.49-1c-.06-.02-.12-.03-.18-.03-.17 0-.34.09-.43.25l-2 3.46c-.13.22-.07.49.12.64l2.11 1.65c-.04.32-.07.65-.07.98 0 .33.03.66.07.98l-2.11 1.65c-.19.15-.24.42-.12.64l2 3.46c.09.16.26.25.44.25.06 0 .12-.01.17-.03l2.49-1c.52.4 1.08.73 1.69.98l.38 2.65c.03.24.24.42.49.42h4c.25 0 .46-.18.49-.42l.38-2.65c.61-.25 1.17-.59 1.69-.98l2.49 1c.06.02.12.03.18.03.17 0 .34-.09.43-.25l2-3.46c.12-.22.07-.49-.12-.64l-2.11-1.65zm-1.98-1.71c.04.31.05.52.05.73 0 .21-.02.43-.05.73l-.14 1.13.89.7 1.08.84-.7 1.21-1.27-.51-1.04-.42-.9.68c-.43.32-.84.56-1.25.73l-1.06.43-.16 1.13-.2 1.35h-1.4l-.19-1.35-.16-1.13-1.06-.43c-.43-.18-.83-.41-1.23-.71l-.91-.7-1.06.43-1.27.51-.7-1.21 1.08-.84.89-.7-.14-1.13c-.03-.31-.05-.54-.05-.74s.02-.43.05-.73l.14-1.13-.89-.7-1.08-.84.7-1.21 1.27.51 1.04.42.9-.68c.43-.32.84-.56 1.25-.73l1.06-.43.16-1.13.2-1.35h1.39l.19 1.35.16 1.13 1.06.43c.43.18.83.41 1.23.71l.91.7 1.06-.43 1.27-.51.7 1.21-1.07.85-.89.7.14 1.13zM12 8c-2.21 0-4 1.79-4 4s1.79 4 4 4 4-1.79 4-4-1.79-4-4-4zm0 6c-1.1 0-2-.9-2-2s.9-2 2-2 2 .9 2 2-.9 2-2 2z\"/>";

        /// <summary>
        /// Read on every render as the password dialog's Visible value, and written both by the
        /// menu link and by the dialog's VisibleChanged callback.
        /// </summary>
        private bool visibleChangePass;
        private bool visibleEditProfile;
        private string UserRole { get; set; }
        /// <summary>
        /// Stays null until the awaited avatar call in OnInitializedAsync returns, so the first
        /// render can show the image with no source.
        /// </summary>
        public string avatar { get; set; }

        /// <summary>
        /// The tree is built by hand with fixed sequence numbers. They run from 0 to 56 across this
        /// method, BuildNavMenu and BuildDialog, and must stay unique and increasing in source
        /// order so the diffing can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "py-3");
            builder.AddComponentParameter(2, "Elevation", 0);
            builder.AddComponentParameter(3, "Style", "background-color: #FFE378;");
            // The method group is cast to a RenderFragment delegate, so the menu is built inside
            // the paper's child content.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildNavMenu);
            builder.CloseComponent();
            builder.AddMarkupContent(41, "\n\n");

            // BuildDialog takes 42 to 47 for the dialog frame and its five attributes, so the
            // nested content starts at 48. The next markup uses 49.
            BuildDialog(builder, 42, dialogOptionsChangePass, visibleChangePass, value => visibleChangePass = value, content =>
            {
                content.OpenComponent<Pages.Login.ChangePassword>(48);
                content.CloseComponent();
            });
            builder.AddMarkupContent(49, "\n\n");

            // This dialog uses 50 to 55, and its content uses 56.
            BuildDialog(builder, 50, dialogOptionsProfile, visibleEditProfile, value => visibleEditProfile = value, content =>
            {
                content.OpenComponent<CEditProfile>(56);
                content.CloseComponent();
            });
        }

        private void BuildNavMenu(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudNavMenu>(5);
            builder.AddComponentParameter(6, "Rounded", true);
            builder.AddComponentParameter(7, "Margin", Margin.Normal);
            builder.AddComponentParameter(8, "Color", Color.Warning);
            builder.AddComponentParameter(9, "Class", "pl-5 pr-5");
            // Each nested lambda receives its own builder, but its sequence numbers keep counting
            // on from the enclosing frames.
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenElement(11, "div");
                menu.AddAttribute(12, "class", "d-flex justify-content-center mt-7");
                menu.OpenComponent<MudAvatar>(13);
                menu.AddComponentParameter(14, "Style", "width: 140px; height: 140px;");
                menu.AddAttribute(15, "ChildContent", (RenderFragment)(avatarContent =>
                {
                    avatarContent.OpenComponent<MudImage>(16);
                    avatarContent.AddComponentParameter(17, "Src", avatar);
                    avatarContent.CloseComponent();
                }));
                menu.CloseComponent();
                menu.CloseElement();
                menu.AddMarkupContent(18, "\n\n        ");

                menu.OpenComponent<MudDivider>(19);
                menu.AddComponentParameter(20, "Class", "mt-5 mb-5");
                menu.AddComponentParameter(21, "Style", "border-color: #92A9CB");
                menu.CloseComponent();
                menu.AddMarkupContent(22, "\n\n        ");

                menu.OpenComponent<MudNavGroup>(23);
                menu.AddComponentParameter(24, "Icon", SettingsIcon);
                menu.AddComponentParameter(25, "Title", "Settings");
                menu.AddAttribute(26, "ChildContent", (RenderFragment)(group =>
                {
                    group.OpenComponent<MudNavLink>(27);
                    // The callback is created with this component as receiver, so after
                    // EditProfile runs the component re-renders and the dialog receives the new
                    // flag.
                    group.AddComponentParameter(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EditProfile));
                    group.AddAttribute(29, "ChildContent", (RenderFragment)(link => link.AddContent(30, "Edit Profile")));
                    group.CloseComponent();
                    group.AddMarkupContent(31, "\n            ");

                    group.OpenComponent<MudNavLink>(32);
                    group.AddComponentParameter(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangePassword));
                    group.AddAttribute(34, "ChildContent", (RenderFragment)(link => link.AddContent(35, "Change Password")));
                    group.CloseComponent();
                    group.AddMarkupContent(36, "\n            ");

                    group.OpenComponent<MudNavLink>(37);
                    group.AddComponentParameter(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BeginLogOut));
                    group.AddAttribute(39, "ChildContent", (RenderFragment)(link => link.AddContent(40, "Logout")));
                    group.CloseComponent();
                }));
                menu.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The dialog consumes sequence through sequence+5, so callers must leave that gap. For
        /// example, 42 uses 42 to 47. VisibleChanged routes the close button's change back into the
        /// caller's field through setVisible, and the callback re-renders this component.
        /// </summary>
        private void BuildDialog(RenderTreeBuilder builder, int sequence, DialogOptions options, bool isVisible, Action<bool> setVisible, RenderFragment dialogContent)
        {
            builder.OpenComponent<MudDialog>(sequence);
            builder.AddComponentParameter(sequence + 1, "Class", "no-dialog");
            builder.AddComponentParameter(sequence + 2, "Options", options);
            builder.AddComponentParameter(sequence + 3, "Visible", isVisible);
            builder.AddComponentParameter(sequence + 4, "VisibleChanged", EventCallback.Factory.Create<bool>(this, setVisible));
            builder.AddAttribute(sequence + 5, "DialogContent", dialogContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Sets the flag to true outright rather than toggling it, so calling it while the dialog
        /// is open keeps it open.
        /// </summary>
        void OpenDialogChangePass()
        {
            visibleChangePass = true; //visible is now true, and the dialog will open
        }
        void OpenDialogProfile()
        {
            visibleEditProfile = true; //visible is now true, and the dialog will open
        }
        /// <summary>
        /// Runs once per component instance, so a changed avatar appears only when the component is
        /// created again.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            avatar = await ClientAuthService.GetSingleUserAvatar(); //Get the avatar of the specific user
        }

        //log the user out
        async Task BeginLogOut()
        {
            // Only the exact string "success" continues. Any other result leaves the user on the
            // page with no message.
            if (await ClientAuthService.Logout() == "success")
            {
                // The returned state is not used here; only the call itself is made.
                await AuthStateProvider.GetAuthenticationStateAsync(); //refresh authentication
                // Passes "/login" to the WebAssembly authentication NavigateToLogout extension.
                NavigationManager.NavigateToLogout("/login"); //navigate back to login page
            }
        }

        /// <summary>
        /// Flips rather than sets the flag, so a second click on the link while the dialog is open
        /// closes it.
        /// </summary>
        private void ChangePassword()
        {
            visibleChangePass = !visibleChangePass; //the parameter of the dialog
        }

        private void EditProfile()
        {
            visibleEditProfile = !visibleEditProfile;
        }

        [Inject] private AuthenticationStateProvider AuthStateProvider { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IDialogService DialogService { get; set; }	    	 
	    [Inject] private IClientAuthService ClientAuthService { get; set; }
        /// <summary>
        /// Each dialog gets its own options instance with the same values, so editing one leaves
        /// the other unchanged.
        /// </summary>
        private DialogOptions dialogOptionsChangePass = new() { MaxWidth = MaxWidth.Small, FullWidth = true, CloseButton = true };
        private DialogOptions dialogOptionsProfile = new() { MaxWidth = MaxWidth.Small, FullWidth = true, CloseButton = true };
    }
}
