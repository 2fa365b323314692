/*
 * Wraps every page that uses this layout in the shell it needs. MudBlazor's theme, dialog,
 * snackbar and popover providers are emitted first, then a full-height, transparent main area
 * holds a large-width container that shows the routed page. BackgroundAnim is added last, as a
 * sibling after the layout. The tree is built by hand, so each call site keeps its own fixed
 * sequence number, which Blazor uses to match elements between renders.
 */
using PelriRa.Client.Components.Background;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Layout
{
    public class AuthMainLayout : LayoutComponentBase
    {
        private bool _drawerOpen = true;
        public string notif = "0";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudThemeProvider>(0);
            builder.CloseComponent();
            builder.OpenComponent<MudDialogProvider>(2);
            builder.CloseComponent();
            builder.OpenComponent<MudSnackbarProvider>(4);
            builder.CloseComponent();
            builder.OpenComponent<MudPopoverProvider>(5);
            builder.CloseComponent();

            builder.OpenComponent<MudLayout>(6);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(layoutBuilder =>
            {
                layoutBuilder.OpenComponent<MudMainContent>(8);
                layoutBuilder.AddComponentParameter(9, "Style", "height:100vh; background: transparent;");
                layoutBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<MudContainer>(11);
                    contentBuilder.AddComponentParameter(12, "MaxWidth", MaxWidth.Large);
                    contentBuilder.AddComponentParameter(13, "Class", "pt-4");
                    contentBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(containerBuilder =>
                    {
                        // Body is the routed page's content, which LayoutComponentBase supplies.
                        // Placing it here puts every page inside the padded container.
                        containerBuilder.AddContent(15, Body);
                    }));
                    contentBuilder.CloseComponent();
                }));
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<BackgroundAnim>(17);
            builder.CloseComponent();
        }

        /// <summary>
        /// Null or empty input is ignored, so notif keeps its previous value; for example, ""
        /// leaves the initial "0" in place. Any other value is stored and a re-render is requested.
        /// </summary>
        private void ChangeCascadingValue(String newValue)
        {
            if (!String.IsNullOrEmpty(newValue))
            {
                notif = newValue;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Flips the flag only and requests no render. Because it starts true, the first call gives
        /// false.
        /// </summary>
        private void DrawerToggle()
        {
            _drawerOpen = !_drawerOpen;
        }
    }
}
