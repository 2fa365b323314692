/*
 * Shows a dialog with the photo taken at one attendance record's time-in or time-out. On
 * initialization it fetches the record by attendanceID through the attendance service. Rendering
 * then picks the time-in or time-out image according to attendanceState. Each image goes through
 * ResponsiveImage, which emits two sized copies and lets MudHidden show one of them per screen
 * width, and Image builds each MudImage. The render tree is written directly in C# with
 * RenderTreeBuilder calls rather than Razor markup.
 */
using PelriRa.Client.Services.ClientAttendanceService;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Attendance;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Components.Dialog
{
    public class AttendanceImageDialog : ComponentBase
    {
        [Inject] IClientAttendanceService ClientAttendanceService { get; set; }
        [Inject] NavigationManager NavigationManager { get; set; }
        [CascadingParameter] MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();

        [Parameter] public int attendanceID { get; set; }
        [Parameter] public AttendanceState attendanceState { get; set; }

        /// <summary>
        /// Starts as an empty record because the first render runs before the await in
        /// OnInitializedAsync completes. That render finds no image strings, so it draws nothing
        /// for time-in and the placeholder for time-out.
        /// </summary>
        WarehouseAttendance userAttendance = new WarehouseAttendance();

        private const string NoImageSource = "images/form_tables_imgs/noimg.jpg";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "text-start mb-n6");
            builder.OpenComponent<MudText>(2);
            builder.AddComponentParameter(3, "Typo", Typo.h4);
            builder.AddComponentParameter(4, "Style", "font-size: 15px!important; font-weight: 600!important; letter-spacing: .2px!important; border-bottom: 1px solid #E4E7EF; padding-bottom: 20px; margin-bottom: 35px;");
            builder.AddComponentParameter(5, "Class", "");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudImage>(7);
                title.AddComponentParameter(8, "Style", "height:24px; width:25px; margin-bottom: 2px;");
                title.AddComponentParameter(9, "Class", "mr-1");
                title.AddComponentParameter(10, "Src", "images/form_tables_imgs/gallery.png");
                title.CloseComponent();
                title.AddMarkupContent(11, "\n        ATTENDANCE IMAGE\n    ");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<MudPaper>(12);
            builder.AddComponentParameter(13, "Class", "pt-2 pb-4 d-flex justify-center");
            builder.AddComponentParameter(14, "Elevation", 0);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
            {
                // The two state checks are independent. A state other than TimeIn or TimeOut
                // leaves the outer paper empty.
                if (attendanceState == AttendanceState.TimeIn)
                {
                    content.OpenComponent<MudPaper>(16);
                    content.AddComponentParameter(17, "Class", "py-4 d-flex justify-center");
                    content.AddComponentParameter(18, "Elevation", 0);
                    content.AddAttribute(19, "ChildContent", (RenderFragment)(inner =>
                    {
                        // Time-in has no placeholder, so a null or empty path leaves the inner
                        // paper empty.
                        if (!string.IsNullOrEmpty(userAttendance.TimeInImage))
                        {
                            inner.AddContent(20, ResponsiveImage(userAttendance.TimeInImage, 500, 480));
                        }
                    }));
                    content.CloseComponent();
                }
                if (attendanceState == AttendanceState.TimeOut)
                {
                    if (!string.IsNullOrEmpty(userAttendance.TimeOutImage))
                    {
                        content.AddContent(21, ResponsiveImage(userAttendance.TimeOutImage, 500, 480));
                    }
                    else
                    {
                        // The placeholder is drawn slightly smaller than a real photo, at 470 and
                        // 460 high instead of 500 and 480.
                        content.AddContent(22, ResponsiveImage(NoImageSource, 470, 460));
                    }
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the same image twice. With Invert set, each MudHidden shows its content only when
        /// the screen matches its breakpoint. The 400-wide copy with largeHeight appears from the
        /// small breakpoint up, and the 270-wide fluid copy with smallHeight appears only at
        /// extra-small. Sequence numbers restart at 0 because each fragment has its own sequence
        /// space.
        /// </summary>
        private static RenderFragment ResponsiveImage(string source, int largeHeight, int smallHeight) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-column");
            builder.OpenComponent<MudHidden>(2);
            builder.AddComponentParameter(3, "Breakpoint", Breakpoint.SmAndUp);
            builder.AddComponentParameter(4, "Invert", true);
            builder.AddAttribute(5, "ChildContent", Image(source, 400, largeHeight, false));
            builder.CloseComponent();
            builder.OpenComponent<MudHidden>(6);
            builder.AddComponentParameter(7, "Breakpoint", Breakpoint.Xs);
            builder.AddComponentParameter(8, "Invert", true);
            builder.AddAttribute(9, "ChildContent", Image(source, 270, smallHeight, true));
            builder.CloseComponent();
            builder.CloseElement();
        };

        /// <summary>
        /// Fluid is added only when true, so the non-fluid copy keeps MudImage's default. The int?
        /// casts match the nullable type of the Width and Height parameters.
        /// </summary>
        private static RenderFragment Image(string source, int width, int height, bool fluid) => builder =>
        {
            builder.OpenComponent<MudImage>(0);
            builder.AddComponentParameter(1, "Src", source);
            builder.AddComponentParameter(2, "Width", (int?)width);
            builder.AddComponentParameter(3, "Height", (int?)height);
            if (fluid)
            {
                builder.AddComponentParameter(4, "Fluid", true);
            }
            builder.AddComponentParameter(5, "Elevation", 0);
            builder.AddComponentParameter(6, "Class", "rounded mt-0 mb-0");
            builder.CloseComponent();
        };

        void Cancel()
        {
            MudDialog.Cancel();
        }
        /// <summary>
        /// The service must return a non-null record, because the next render reads TimeInImage or
        /// TimeOutImage from it. ComponentBase re-renders automatically once this task finishes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            userAttendance = await ClientAttendanceService.GetAttendanceImage(attendanceID);
        }
    }
}
