/*
 * Shows all announcements as cards, newest state coming from the client announcement service, with
 * an ANNOUNCE button and a remove button on each card. OnInitializedAsync loads the list once;
 * BuildRenderTree draws a header, the button and one card per entry in AnnouncementList. The
 * ANNOUNCE button only navigates to the single-announcement page. The remove button calls
 * DeleteAnnouncement with that card's Id, and the list that call returns replaces
 * AnnouncementList, which is the only state the render reads.
 */
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Services.ClientAnnouncementService;
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.AnnouncementDTO;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Pages.Announcements
{
    /// <summary>
    /// Routable page whose markup is built in code in BuildRenderTree instead of a Razor template.
    /// </summary>
    [Route("/all-announcement")]
    public class AllAnnouncement : ComponentBase
    {
        [Inject] private ModifiedSnackBar ModifiedSnackBar { get; set; }

        [Inject] private NavigationManager NavigationManager { get; set; }

        [Inject] private IClientAnnouncementService ClientAnnouncementService { get; set; }


        /// <summary>
        /// Starts empty, so the first render, which runs before the fetch in OnInitializedAsync
        /// finishes, shows only the header and the button. It is only ever replaced whole, never
        /// edited in place.
        /// </summary>
        List<GetAnnouncementDTO> AnnouncementList = new List<GetAnnouncementDTO>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Defines the remove-icon class that each card's close button uses further down.
            builder.AddMarkupContent(0, "<style>\n    .remove-icon {\n        margin-top: 4px;\n        background: #FF5F5F !important;\n        color: white !important;\n        border-radius: 8px !important;\n    }\n</style>\n\n");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "overflow-x: overflow-hidden; px-sm-5");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "text-center mb-n2");
            builder.OpenComponent<MudText>(5);
            builder.AddAttribute(6, "Typo", Typo.h4);
            builder.AddAttribute(7, "Style", "font-size: 30px!important; font-weight: 600!important; letter-spacing: .2px!important; padding-bottom: 20px; margin-bottom: 35px;");
            builder.AddAttribute(8, "Class", "mt-3");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudImage>(10);
                title.AddAttribute(11, "Style", "height:80px; width:80px; margin-bottom: 2px;");
                title.AddAttribute(12, "Class", "mr-1");
                title.AddAttribute(13, "Src", "images/loud-speaker.png");
                title.CloseComponent();
                title.AddMarkupContent(14, "\n            ANNOUNCEMENTS\n        ");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "mb-5");
            builder.OpenComponent<AddButton>(17);
            // The button takes no arguments, so a plain EventCallback wraps CreateAnnouncement,
            // and it re-renders this page after the click.
            builder.AddAttribute(18, "OnClick", EventCallback.Factory.Create(this, CreateAnnouncement));
            builder.AddAttribute(19, "button_name", "ANNOUNCE");
            builder.CloseComponent();
            builder.CloseElement();

            // Cards follow the service's order, and every pass reuses the same sequence numbers,
            // so the renderer matches cards to earlier ones by position.
            foreach (var announce in AnnouncementList)
            {
                builder.OpenComponent<MudPaper>(20);
                builder.AddAttribute(21, "Class", "px-sm-4 mb-3 pb-5 pt-5 px-1");
                builder.AddAttribute(22, "Elevation", 0);
                builder.AddAttribute(23, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenElement(24, "div");
                    paper.AddAttribute(25, "class", "d-flex justify-content-start align-items-center position-relative");

                    paper.OpenElement(26, "div");
                    paper.AddAttribute(27, "class", "mr-4 text-center");
                    paper.OpenComponent<MudText>(28);
                    paper.AddAttribute(29, "Typo", Typo.h4);
                    paper.AddAttribute(30, "Style", "font-size: 12px!important; font-weight: 600!important; letter-spacing: .2px!important; padding-bottom: 20px; margin-bottom: 35px; color: #8899BF !important; white-space: nowrap !important;");
                    paper.AddAttribute(31, "Class", "mt-5 mr-4");
                    // A null Created date adds null content and shows nothing. Otherwise the
                    // format gives the full month name, a two-digit day and a four-digit year.
                    paper.AddAttribute(32, "ChildContent", (RenderFragment)(date => date.AddContent(33, announce.Created?.ToString("MMMM dd yyyy"))));
                    paper.CloseComponent();
                    paper.CloseElement();

                    paper.OpenElement(34, "div");
                    paper.AddAttribute(35, "class", "d-flex flex-column");
                    paper.OpenComponent<MudText>(36);
                    paper.AddAttribute(37, "Typo", Typo.h4);
                    paper.AddAttribute(38, "Style", "font-size: 15px!important; font-weight: 600!important; letter-spacing: .2px!important; padding-bottom: 20px;  text-transform: uppercase;");
                    paper.AddAttribute(39, "Class", "mt-5");
                    paper.AddAttribute(40, "ChildContent", (RenderFragment)(text => text.AddContent(41, announce.Title)));
                    paper.CloseComponent();

                    paper.OpenComponent<MudText>(42);
                    paper.AddAttribute(43, "Typo", Typo.h4);
                    paper.AddAttribute(44, "Style", "font-size: 13px!important; font-weight: 400!important; letter-spacing: .2px!important; padding-bottom: 20px; white-space: pre-wrap !important;");
                    paper.AddAttribute(45, "Class", "");
                    // pre-wrap keeps the line breaks and spacing typed into the description.
                    paper.AddAttribute(46, "ChildContent", (RenderFragment)(text => text.AddContent(47, announce.Description)));
                    paper.CloseComponent();
                    paper.CloseElement();

                    paper.OpenElement(48, "div");
                    paper.AddAttribute(49, "class", "position-absolute");
                    paper.AddAttribute(50, "style", "right: 5px; top: 5px;");
                    paper.OpenComponent<MudTooltip>(51);
                    paper.AddAttribute(52, "Text", "Remove");
                    paper.AddAttribute(53, "Arrow", true);
                    paper.AddAttribute(54, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<MudIconButton>(55);
                        tooltip.AddAttribute(56, "Class", "remove-icon");
                        tooltip.AddAttribute(57, "Icon", Icons.Material.Filled.Close);
                        tooltip.AddAttribute(58, "Variant", Variant.Filled);
                        tooltip.AddAttribute(59, "Color", Color.Error);
                        tooltip.AddAttribute(60, "Size", Size.Small);
                        tooltip.AddAttribute(61, "DropShadow", false);
                        // A foreach variable is fresh on each pass, so each lambda keeps its own
                        // announcement and removes only that card's Id.
                        tooltip.AddAttribute(62, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAnnouncement(announce.Id)));
                        tooltip.CloseComponent();
                    }));
                    paper.CloseComponent();
                    paper.CloseElement();

                    paper.CloseElement();
                }));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // The list the service returns replaces the empty one, and the framework renders again
            // once this task ends.
            AnnouncementList = await ClientAnnouncementService.GetAllAnnouncement();
        }

        private void CreateAnnouncement()
        {
            // Only moves to the single-announcement page; the list here is not reloaded.
            NavigationManager.NavigateTo("/single-announcement");
        }

        private async Task DeleteAnnouncement(int Id)
        {
            // The delete call returns the list to show, which replaces the local one outright
            // rather than removing the item locally. A failed delete returns null and keeps the
            // list shown.
            AnnouncementList = await ClientAnnouncementService.DeleteAnnouncement(Id) ?? AnnouncementList;
            // The click callback re-renders at the first await, before the new list arrives, and
            // again when this task ends; a failure reaches the callback instead of ending the app.
            StateHasChanged();
        }
    }
}
