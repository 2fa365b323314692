/*
 * Shows one warehouse RFM entry, fetched by Id, read-only inside a MudBlazor dialog.
 * OnParametersSetAsync loads the entry through the warehouse service, copies its scalar fields
 * into rfm and its image URLs into three lists (raw, peeled and rotten), then clears the loading
 * flag. BuildRenderTree builds the render tree by hand from that state: a progress bar while
 * loading, otherwise a heading with the batch code, a details section of read-only fields, and an
 * image section whose grid RenderImageGrid fills with captions and carousels. Each helper wraps
 * its output in a region so it can number its frames from zero.
 */
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Progress;
using PelriRa.Client.Services.ClientWarehouseService;
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.WarehouseDTO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Pages.WarehouseRFM
{
    /// <summary>
    /// Access is limited to users in either listed role; holding any one of them is enough.
    /// </summary>
    [Authorize(Roles = "POWERUSER, WAREHOUSE_ADMIN")]
    public class ViewRFM : ComponentBase
    {
        /// <summary>
        /// Entry to show. Only values above zero trigger a fetch; any other value reports an error
        /// and closes the dialog.
        /// </summary>
        [Parameter] public int Id { get; set; }

        #region Inject

        [Inject] private ModifiedSnackBar ModifiedSnackBar { get; set; }
        [Inject] private IClientWarehouseService ClientWarehouseService { get; set; }
        /// <summary>
        /// Supplied by the enclosing MudBlazor dialog. Cancel and the close button both close that
        /// dialog through it.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();

        #endregion Inject

        #region Variables

        /// <summary>
        /// Holds only the scalar fields of the loaded entry, while image URLs live in the three
        /// lists below. It starts as an empty DTO so rendering has an object before any load
        /// finishes.
        /// </summary>
        private GetRFMDTO rfm = new();

        /// <summary>
        /// Shown in the notes field when the entry's description is the empty string.
        /// </summary>
        private string NoNotes = "No Given Notes";
        /// <summary>
        /// Starts true, so the first render shows only the progress bar until loading finishes.
        /// </summary>
        private bool loadingProgress = true;

        private const string SectionBorderStyle = "border: 1px solid #E4E7EF; border-radius: 12px;";
        private const string CaptionBorderStyle = "border-top: 1px solid #E4E7EF";

        /// <summary>
        /// Emitted as a raw style element on every render, including while loading. The rules are
        /// not scoped, so they reach matching MudBlazor elements anywhere on the page while this
        /// component is shown.
        /// </summary>
        private const string PageStyle = @"<style>
        .mud-typography-subtitle2 {
            font-family: 'Poppins' !important;
            font-weight: 400 !important;
            letter-spacing: .1px !important;
            font-size: 13px !important;
            color: #5F6E85 !important;
            text-transform: uppercase !important;
        }

        .entry-details {
            font-family: 'Poppins' !important;
            font-weight: 400 !important;
            letter-spacing: .1px !important;
            font-size: 15px !important;
            text-transform: uppercase !important;
            color: #929FAD !important;
        }

        .footer-text{
            padding-bottom: 4px;
            margin-bottom: 10px;
            padding-left: 5px;
            padding-right: 5px;
        }

        .mud-input-control > .mud-input-control-input-container > .mud-input-label.mud-input-label-inputcontrol {
            font-size: 19px !important;
            letter-spacing: -.2px !important;
            font-family: 'Poppins' !important;
            color: #929FAD !important;
            font-weight: 500 !important;
            text-transform: uppercase !important;
        }

        .mud-input > textarea.mud-input-root.mud-input-root-margin-dense,
        .mud-input > input.mud-input-root.mud-input-root-margin-dense, div.mud-input-slot.mud-input-root.mud-input-root-margin-dense {
            color: #42546A !important;
            padding-bottom: 5px !important;
            font-family: 'Poppins' !important;
            padding-top: 12px !important;
            font-size: 15px !important;
            font-weight: 400 !important;
        }

        .mud-input-control > .mud-input-control-input-container > div.mud-input.mud-input-text {
            border-bottom: 1px solid #F3F8FF !important;
        }
    </style>";

        #endregion Variables

        #region Lists

        /// <summary>
        /// Image URLs per stage, filled in service order by OnParametersSetAsync and handed to the
        /// carousels. Raw images always get a carousel; the other two lists get one only when they
        /// are non-empty.
        /// </summary>
        List<string> raw_imgs = new();
        List<string> peeled_imgs = new();
        List<string> rotten_imgs = new();

        #endregion Lists

        #region Methods

        /// <summary>
        /// Runs on the first parameter set and whenever parameters change. Because it awaits the
        /// service, Blazor renders once with loadingProgress true and again after the method
        /// returns. A null response leaves rfm and the lists as they were and simply ends loading.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            loadingProgress = true;
            if (Id > 0)
            {
                var response = await ClientWarehouseService.GetSingleRFM(Id);
                if (response is not null)
                {
                    rfm = response;
                    // The rebuilt DTO keeps only the listed scalar fields, so rfm carries no image
                    // collections; those are read from response below.
                    rfm = new GetRFMDTO
                    {
                        Id = response.Id,
                        BatchName = response.BatchName,
                        PersonInCharge = response.PersonInCharge,
                        Description = response.Description,
                        WeightRaw = response.WeightRaw,
                        WeightPeeled = response.WeightPeeled,
                        Location = response.Location,
                        DateCreated = response.DateCreated
                    };

                    // The lists are emptied first, so parameters set again, for example when Id
                    // changes, show only this entry's URLs. The loops assume the service returns
                    // non-null collections.
                    raw_imgs.Clear();
                    peeled_imgs.Clear();
                    rotten_imgs.Clear();
                    foreach (var itemRaw in response.ImageRaws)
                    {
                        raw_imgs.Add(itemRaw.ImageURL);
                    }

                    foreach (var itemPeeled in response.ImagePeeleds)
                    {
                        peeled_imgs.Add(itemPeeled.ImageURL);
                    }

                    foreach (var itemRotten in response.ImageRottens)
                    {
                        rotten_imgs.Add(itemRotten.ImageURL);
                    }
                }
            }
            else
            {
                // An Id of zero or less shows the error and closes the dialog, and loadingProgress
                // is still cleared afterwards.
                ModifiedSnackBar.ShowMessage("Something went wrong please try again.", Severity.Error);
                Cancel();
            }
            loadingProgress = false;
        }

        private void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// Sequence numbers are fixed per call site so Blazor's diff can match frames between
        /// renders. Regions opened by the helpers give each helper its own numbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, PageStyle);

            // Returning here skips everything else, so only the style and the progress bar are
            // drawn while loading.
            if (loadingProgress)
            {
                builder.OpenComponent<ProgressBar>(1);
                builder.CloseComponent();
                return;
            }

            if (rfm is null)
                return;

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "Class", "pa-1 pa-sm-3 pb-5 pb-sm-6 pt-5 pt-sm-8");

            builder.OpenComponent<MudText>(4);
            builder.AddComponentParameter(5, "Typo", Typo.h4);
            builder.AddComponentParameter(6, "Class", "mb-3 mt-n7");
            builder.AddComponentParameter(7, "Style", "font-size: 19px!important;");
            // With Id 42 the heading reads "ENTRY # 42".
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(title => title.AddContent(0, $"ENTRY # {Id}")));
            builder.CloseComponent();

            builder.OpenComponent<MudText>(9);
            builder.AddComponentParameter(10, "Typo", Typo.h4);
            builder.AddComponentParameter(11, "Class", "mb-6 text-uppercase entry-details");
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(code => code.AddContent(0, BatchCode())));
            builder.CloseComponent();

            builder.OpenComponent<MudDivider>(13);
            builder.AddComponentParameter(14, "Class", "mb-8");
            builder.AddComponentParameter(15, "Style", "border-bottom: 1px solid #738CAF");
            builder.CloseComponent();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "px-md-6 px-6 pt-7 pb-2 mb-5");
            builder.AddAttribute(18, "style", SectionBorderStyle);
            RenderSectionTitle(builder, 19, "25px", "3px", "images/form_tables_imgs/information.png", "ENTRY DETAILS :");
            // Only the empty string selects the fallback text; any other description, null
            // included, goes to the field as is. The two branches use different sequence numbers,
            // so switching between them replaces the field rather than updating it.
            if (rfm.Description != "")
                RenderReadOnlyField(builder, 20, "Notes :", rfm.Description, value => rfm.Description = value, 4);
            else
                RenderReadOnlyField(builder, 21, "Notes :", NoNotes, value => NoNotes = value, 4);
            RenderReadOnlyField(builder, 22, "PERSON IN CHARGE :", rfm.PersonInCharge, value => rfm.PersonInCharge = value);
            builder.CloseElement();

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "px-md-8 px-6 pt-7 pb-9");
            builder.AddAttribute(25, "style", SectionBorderStyle);
            RenderSectionTitle(builder, 26, "35px", "4px", "images/form_tables_imgs/gallery.png", "UPLOADED IMAGES :");
            builder.OpenComponent<MudGrid>(27);
            // The grid's content is the RenderImageGrid method itself, run each time MudGrid
            // renders its children.
            builder.AddAttribute(28, "ChildContent", (RenderFragment)RenderImageGrid);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenComponent<CloseButton>(29);
            // Closes the dialog the same way Cancel does, by calling the cascaded instance
            // directly.
            builder.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create(this, MudDialog.Cancel));
            builder.AddComponentParameter(31, "classText", "mt-2 mb-3 mr-1");
            builder.CloseComponent();
        }

        private string BatchCode()
        {
            // Only the exact, case-sensitive string "Farm" yields "F"; every other value,
            // including null or "farm", falls through to "W". Example: Location "Farm", BatchName
            // "B12", created 2024-03-07 09:05 gives "F -B12-030724-0905".
            var prefix = rfm.Location == "Farm" ? "F" : "W";
            // Hours and minutes are two digits each, so 09:05 renders as "0905" and 19:45 as "1945".
            return $"{prefix} -{rfm.BatchName}-{rfm.DateCreated.ToString("MMddyy-HHmm")}";
        }

        /// <summary>
        /// Draws a heading with an icon before the title. The margins come from the caller so the
        /// two sections can space their titles differently.
        /// </summary>
        private static void RenderSectionTitle(RenderTreeBuilder builder, int sequence, string marginBottom, string iconMarginBottom, string iconSrc, string title)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.h4);
            builder.AddComponentParameter(2, "Style", $"font-size: 14px!important; font-weight: 600!important; letter-spacing: .2px!important; border-bottom: 1px solid #E4E7EF; padding-bottom: 20px; margin-bottom: {marginBottom};");
            builder.AddComponentParameter(3, "Class", "");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(text =>
            {
                text.OpenComponent<MudImage>(0);
                text.AddComponentParameter(1, "Style", $"height:23px; width:23px; margin-bottom: {iconMarginBottom};");
                text.AddComponentParameter(2, "Class", "mr-1");
                text.AddComponentParameter(3, "Src", iconSrc);
                text.CloseComponent();
                text.AddContent(4, " " + title);
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The fields are read-only, but each still gets a ValueChanged callback that writes back
        /// through onChanged. That callback targets this component, so the component re-renders
        /// after it runs. Lines is set only when given; otherwise MudTextField keeps its default.
        /// </summary>
        private void RenderReadOnlyField(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> onChanged, int? lines = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTextField<string>>(0);
            if (lines.HasValue)
                builder.AddComponentParameter(1, "Lines", lines.Value);
            builder.AddComponentParameter(2, "Margin", Margin.Dense);
            builder.AddComponentParameter(3, "Class", "mt-5 mb-5");
            builder.AddComponentParameter(4, "Label", label);
            builder.AddComponentParameter(5, "Variant", Variant.Text);
            builder.AddComponentParameter(6, "ReadOnly", true);
            builder.AddComponentParameter(7, "Value", value);
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, onChanged));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The raw caption is always drawn and formatted with N1, so a WeightRaw of 1234.56 shows
        /// as "1,234.6" under an en-US culture. The raw carousels sit inside their own full-width
        /// MudItem, while the peeled and rotten carousels are added straight to the grid after
        /// their captions.
        /// </summary>
        private void RenderImageGrid(RenderTreeBuilder grid)
        {
            RenderCaption(grid, 0, "text-center", null, $"( MAY BALAT - {rfm.WeightRaw:N1} KG)");

            grid.OpenComponent<MudItem>(1);
            grid.AddComponentParameter(2, "xs", 12);
            grid.AddComponentParameter(3, "Class", "text-center");
            grid.AddAttribute(4, "ChildContent", (RenderFragment)(item => RenderCarousels(item, 0, raw_imgs)));
            grid.CloseComponent();

            // The peeled and rotten sections, captions included, appear only when their lists hold
            // at least one URL.
            if (peeled_imgs.Count > 0)
            {
                RenderCaption(grid, 5, "text-center mt-4 pt-8 mb-3", CaptionBorderStyle, $"( NABALATAN - {rfm.WeightPeeled:N1} KG)");
                RenderCarousels(grid, 6, peeled_imgs);
            }

            if (rotten_imgs.Count > 0)
            {
                RenderCaption(grid, 7, "text-center mt-8 pt-8 mb-3", CaptionBorderStyle, "( NABUBULOK )");
                RenderCarousels(grid, 8, rotten_imgs);
            }
        }

        /// <summary>
        /// The Style parameter is added only when itemStyle is given, so null leaves the item's
        /// style unset; the first caption in RenderImageGrid relies on this.
        /// </summary>
        private static void RenderCaption(RenderTreeBuilder builder, int sequence, string itemClass, string? itemStyle, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 12);
            builder.AddComponentParameter(2, "Class", itemClass);
            if (itemStyle is not null)
                builder.AddComponentParameter(3, "Style", itemStyle);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenElement(0, "span");
                item.AddAttribute(1, "class", "order-text");
                item.AddAttribute(2, "style", "font-weight: 600!important; color: #4A5C83!important;");
                item.AddContent(3, text);
                item.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Both carousels get the same images. One is set for small-and-up screens at 400 px with
        /// bullets, the other for extra-small screens at 250 px without bullets.
        /// </summary>
        private static void RenderCarousels(RenderTreeBuilder builder, int sequence, List<string> images)
        {
            builder.OpenRegion(sequence);
            RenderCarousel(builder, 0, images, Breakpoint.SmAndUp, 400, true);
            RenderCarousel(builder, 1, images, Breakpoint.Xs, 250, false);
            builder.CloseRegion();
        }

        private static void RenderCarousel(RenderTreeBuilder builder, int sequence, List<string> images, Breakpoint breakpoint, int height, bool showBullets)
        {
            builder.OpenRegion(sequence);
            // With Invert true, MudHidden shows its content only at the given breakpoint instead
            // of hiding it there. Since SmAndUp and Xs cover complementary widths, one of the two
            // carousels is visible at a time.
            builder.OpenComponent<MudHidden>(0);
            builder.AddComponentParameter(1, "Breakpoint", breakpoint);
            builder.AddComponentParameter(2, "Invert", true);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(hidden =>
            {
                hidden.OpenComponent<MudCarousel<object>>(0);
                hidden.AddComponentParameter(1, "Class", "mud-width-full");
                hidden.AddComponentParameter(2, "Style", $"height:{height}px; border-radius: 12px!important;");
                hidden.AddComponentParameter(3, "ShowArrows", true);
                hidden.AddComponentParameter(4, "ShowBullets", showBullets);
                hidden.AddComponentParameter(5, "EnableSwipeGesture", true);
                // Slides change only through the arrows, the bullets or a swipe.
                hidden.AddComponentParameter(6, "AutoCycle", false);
                hidden.AddAttribute(7, "ChildContent", (RenderFragment)(carousel =>
                {
                    // Each URL becomes one slide, in list order. The loop reuses the same sequence
                    // numbers, so slides are matched by position when the list changes. An empty
                    // list yields a carousel with no slides.
                    foreach (var img in images)
                    {
                        carousel.OpenComponent<MudCarouselItem>(0);
                        carousel.AddComponentParameter(1, "Color", Color.Primary);
                        carousel.AddAttribute(2, "ChildContent", (RenderFragment)(slide =>
                        {
                            slide.OpenElement(0, "div");
                            slide.AddAttribute(1, "class", "d-flex justify-content-center");
                            slide.AddAttribute(2, "style", "height:100%; background: #39853F!important");
                            slide.OpenComponent<MudImage>(3);
                            slide.AddComponentParameter(4, "Src", img);
                            // The image height is the same value used for the carousel's height.
                            slide.AddComponentParameter(5, "Height", (int?)height);
                            slide.CloseComponent();
                            slide.CloseElement();
                        }));
                        carousel.CloseComponent();
                    }
                }));
                hidden.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        #endregion Methods
    }
}
