/*
 * Shows one announcement read-only when the route carries an integer id, or a create form when it
 * does not. OnInitializedAsync builds the breadcrumb trail for the mode, and OnParametersSetAsync
 * loads the record through the announcement service. The title and description are copied into
 * announcementDTO, the model that both forms bind. While loadingProgress is true, rendering shows
 * only a progress bar. HandleSubmit checks the required text fields and reports gaps through the
 * snackbar. Otherwise it sends the model to the service and replaces it with a blank one.
 */
using System.Linq.Expressions;
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Header;
using PelriRa.Client.Components.Progress;
using PelriRa.Client.Utilities;
using PelriRa.Client.Services.ClientAnnouncementService;
using PelriRa.Shared.DTOs.AnnouncementDTO;
using PelriRa.Shared.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Pages.Announcements
{
    [Route("/single-announcement")]
    [Route("/single-announcement/{id:int}")]
    public class SingleAnnouncement : ComponentBase
    {
        /// <summary>
        /// The model bound by both forms. It is swapped for a new instance rather than cleared, so
        /// fields re-render with fresh values.
        /// </summary>
        public CreateAnnouncementDTO announcementDTO = new CreateAnnouncementDTO();
        /// <summary>
        /// Holds the last record fetched for Id. It may be null when the service finds nothing.
        /// </summary>
        public GetAnnouncementDTO getAnnouncementDTO = new GetAnnouncementDTO();
        [Inject]
        private ModifiedSnackBar ModifiedSnackBar { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [Inject]
        private IClientAnnouncementService ClientAnnouncementService { get; set; }
        /// <summary>
        /// Starts true, so the first render shows only the progress bar until parameters have been
        /// processed.
        /// </summary>
        private bool loadingProgress = true;
        /// <summary>
        /// Passed to the submit button when the form renders, so the button reflects the value at
        /// the last render.
        /// </summary>
        public bool isLoading;
        /// <summary>
        /// Empty until OnInitializedAsync fills it for the current mode.
        /// </summary>
        private List<BreadcrumbItem> _items = [];

        /// <summary>
        /// Bound from the {id:int} route segment. It stays null on /single-announcement, and a
        /// non-integer segment matches neither route.
        /// </summary>
        [Parameter]
        public int? Id { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returning early means the form is never built from a model that is still being
            // replaced during a fetch.
            if (loadingProgress)
            {
                builder.OpenComponent<ProgressBar>(0);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "Class", "pa-5 pa-xxl-10");

            builder.OpenComponent<MudText>(3);
            builder.AddComponentParameter(4, "Typo", Typo.h4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(6, "ANNOUNCEMENT");
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudBreadcrumbs>(8);
            builder.AddComponentParameter(9, "Items", _items);
            builder.AddComponentParameter(10, "Class", "ml-n2");
            builder.CloseComponent();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "mt-n10");
            builder.OpenComponent<BackButton>(14);
            // Creating the callback with this as receiver makes Blazor re-render this component
            // after BackNavigation runs.
            builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create(this, BackNavigation));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "Class", "px-6 px-sm-13 py-3 pb-8 mt-5 container-parent");
            builder.AddAttribute(19, "style", "background: #fff");

            builder.OpenComponent<HeaderInfos>(20);
            builder.AddComponentParameter(21, "title", "ANNOUNCEMENT");
            builder.CloseComponent();

            // Id chooses the mode. View mode shows title and description read-only, with no
            // validator and no submit button. Create mode adds role selection, validation and a
            // submit button.
            if (Id.HasValue)
            {
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "mt-3");
                builder.OpenComponent<EditForm>(24);
                builder.AddComponentParameter(25, "Model", announcementDTO);
                builder.AddComponentParameter(26, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleSubmit));
                // EditForm passes its EditContext into this fragment, and the fields bind straight
                // to announcementDTO instead.
                builder.AddAttribute(27, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenComponent<MudTextField<string>>(28);
                    formBuilder.AddComponentParameter(29, "Class", "mb-5");
                    formBuilder.AddComponentParameter(30, "Label", "Title");
                    formBuilder.AddComponentParameter(31, "InputType", InputType.Text);
                    formBuilder.AddComponentParameter(32, "Variant", Variant.Outlined);
                    formBuilder.AddComponentParameter(33, "Margin", Margin.Dense);
                    // Read-only keeps the loaded text fixed, although ValueChanged would still
                    // write any change back into the model.
                    formBuilder.AddComponentParameter(34, "ReadOnly", true);
                    formBuilder.AddComponentParameter(35, "Value", announcementDTO.Title);
                    formBuilder.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { announcementDTO.Title = value; }));
                    formBuilder.CloseComponent();

                    formBuilder.OpenComponent<MudTextField<string>>(38);
                    formBuilder.AddComponentParameter(39, "Class", "mb-5");
                    formBuilder.AddComponentParameter(40, "Label", "Description");
                    formBuilder.AddComponentParameter(41, "Lines", 5);
                    formBuilder.AddComponentParameter(42, "InputType", InputType.Text);
                    formBuilder.AddComponentParameter(43, "Variant", Variant.Outlined);
                    formBuilder.AddComponentParameter(44, "Margin", Margin.Dense);
                    formBuilder.AddComponentParameter(45, "ReadOnly", true);
                    formBuilder.AddComponentParameter(46, "Value", announcementDTO.Description);
                    formBuilder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { announcementDTO.Description = value; }));
                    formBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "mt-3");
                builder.OpenComponent<EditForm>(50);
                builder.AddComponentParameter(51, "Model", announcementDTO);
                builder.AddComponentParameter(52, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleSubmit));
                builder.AddAttribute(53, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    // Checks any data-annotation attributes on CreateAnnouncementDTO, and
                    // HandleSubmit only runs via OnValidSubmit once they pass.
                    formBuilder.OpenComponent<DataAnnotationsValidator>(54);
                    formBuilder.CloseComponent();

                    formBuilder.OpenComponent<MudSelect<AnnouncementRole>>(56);
                    formBuilder.AddComponentParameter(57, "Class", "mb-5");
                    formBuilder.AddComponentParameter(58, "Margin", Margin.Dense);
                    formBuilder.AddComponentParameter(59, "AnchorOrigin", Origin.BottomCenter);
                    formBuilder.AddComponentParameter(60, "Label", "Roles");
                    formBuilder.AddComponentParameter(61, "Placeholder", "-Select Role-");
                    formBuilder.AddComponentParameter(62, "Variant", Variant.Outlined);
                    formBuilder.AddComponentParameter(63, "Value", announcementDTO.Role);
                    formBuilder.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<AnnouncementRole>(this, value => { announcementDTO.Role = value; }));
                    formBuilder.AddComponentParameter(65, "ChildContent", (RenderFragment)(selectBuilder =>
                    {
                        // One option per AnnouncementRole value in declared order. A new enum
                        // member appears in the list without further changes here.
                        foreach (AnnouncementRole role in Enum.GetValues(typeof(AnnouncementRole)))
                        {
                            selectBuilder.OpenComponent<MudSelectItem<AnnouncementRole>>(66);
                            selectBuilder.AddComponentParameter(67, "Value", role);
                            selectBuilder.CloseComponent();
                        }
                    }));
                    formBuilder.CloseComponent();

                    formBuilder.OpenComponent<MudTextField<string>>(69);
                    formBuilder.AddComponentParameter(70, "Class", "mb-5");
                    formBuilder.AddComponentParameter(71, "Label", "Title");
                    // The For expression tells the validator which property this field shows, so
                    // that property's messages appear beneath it.
                    formBuilder.AddComponentParameter(72, "For", (Expression<Func<string>>)(() => announcementDTO.Title));
                    formBuilder.AddComponentParameter(73, "InputType", InputType.Text);
                    formBuilder.AddComponentParameter(74, "Variant", Variant.Outlined);
                    formBuilder.AddComponentParameter(75, "Margin", Margin.Dense);
                    formBuilder.AddComponentParameter(76, "Value", announcementDTO.Title);
                    formBuilder.AddComponentParameter(77, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { announcementDTO.Title = value; }));
                    formBuilder.CloseComponent();

                    formBuilder.OpenComponent<MudTextField<string>>(79);
                    formBuilder.AddComponentParameter(80, "Class", "mb-5");
                    formBuilder.AddComponentParameter(81, "Label", "Description");
                    formBuilder.AddComponentParameter(82, "Lines", 5);
                    // Ties validation messages for Description to this multi-line field, which
                    // also grows with its text.
                    formBuilder.AddComponentParameter(83, "For", (Expression<Func<string>>)(() => announcementDTO.Description));
                    formBuilder.AddComponentParameter(84, "InputType", InputType.Text);
                    formBuilder.AddComponentParameter(85, "Variant", Variant.Outlined);
                    formBuilder.AddComponentParameter(86, "Margin", Margin.Dense);
                    formBuilder.AddComponentParameter(87, "AutoGrow", true);
                    formBuilder.AddComponentParameter(88, "Value", announcementDTO.Description);
                    formBuilder.AddComponentParameter(89, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { announcementDTO.Description = value; }));
                    formBuilder.CloseComponent();

                    formBuilder.OpenElement(91, "div");
                    formBuilder.AddAttribute(92, "class", "d-flex justify-content-end");
                    formBuilder.OpenComponent<SubmitEditButton>(93);
                    formBuilder.AddComponentParameter(94, "classes", "btn-submit submit-btn");
                    formBuilder.AddComponentParameter(95, "isLoading", isLoading);
                    formBuilder.AddComponentParameter(96, "title", "SUBMIT");
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs once per component instance, before the first OnParametersSetAsync, so the trail
        /// reflects Id as it was when the page first appeared.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (Id.HasValue)
            {
                // For /single-announcement/7 this gives Announcement > Manage > 7. Only Manage is
                // an active link, leading back to the list.
                _items =
                [
                    new BreadcrumbItem("Announcement", href: "#", disabled: true),
                    new BreadcrumbItem("Manage", href: "/all-announcement", disabled: false),
                    new BreadcrumbItem($"{Id}", href: "#", disabled: true)
                ];
            }
            else
            {
                _items =
                [
                    new BreadcrumbItem("Announcement", href: "#", disabled: true),
                    new BreadcrumbItem("Add Announcement", href: "/single-announcement", disabled: false)
                ];
            }
        }

        /// <summary>
        /// Runs on first load and whenever parameters change. For example, going from
        /// /single-announcement/3 to /single-announcement/5 reuses this instance and fetches again.
        /// Setting loadingProgress first lets the progress bar show during the await.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            loadingProgress = true;
            if (!Id.HasValue)
            {
                announcementDTO = new CreateAnnouncementDTO();
            }
            else
            {
                getAnnouncementDTO = await ClientAnnouncementService.GetSingleAnnouncement(Id.Value);
                // On null the previous announcementDTO is kept, which starts as an empty model.
                if (getAnnouncementDTO != null)
                {
                    // Only Title and Description are copied; Role is not shown in view mode.
                    announcementDTO = new CreateAnnouncementDTO
                    {
                        Title = getAnnouncementDTO.Title,
                        Description = getAnnouncementDTO.Description
                    };
                }
            }
            loadingProgress = false;
        }


        /// <summary>
        /// Both flags are raised first. Checks run in order, so a form with both fields blank
        /// reports only the missing title. Each early exit clears the flags and calls
        /// StateHasChanged before the warning appears.
        /// </summary>
        private async Task HandleSubmit()
        {
            loadingProgress = true;
            isLoading = true;

            if (string.IsNullOrEmpty(announcementDTO.Title))
            {
                loadingProgress = false;
                isLoading = false;
                StateHasChanged();
                ModifiedSnackBar.ShowMessage("Title is required.", Severity.Warning);
                return;
            }
            if (string.IsNullOrEmpty(announcementDTO.Description))
            {
                loadingProgress = false;
                isLoading = false;
                StateHasChanged();
                ModifiedSnackBar.ShowMessage("Description is required.", Severity.Warning);
                return;
            }            
            // After the awaited create, a blank model replaces the submitted one so the form
            // clears for the next entry. The event callback then re-renders with the flags
            // cleared.
            await ClientAnnouncementService.CreateAnnouncement(announcementDTO);
            announcementDTO = new CreateAnnouncementDTO();

            loadingProgress = false;
            isLoading = false;
        }


        public void BackNavigation()
        {
            // The two false arguments mean no full page reload and no replacement of the current
            // history entry, so the browser's back button returns here.
            NavigationManager.NavigateTo("/all-announcement", false, false);
        }
    }
}
