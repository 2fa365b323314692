/*
 * Shows a MudBlazor dialog, built by hand as a render tree, for editing the four time fields of
 * one attendance record. When parameters are set, it loads the record by the Id of the incoming
 * GetAttendanceDTO and rebuilds EditAttendanceDTO from it, keeping only the time of day of each
 * timestamp. The four time pickers write their changes straight into EditAttendanceDTO through
 * setter callbacks. The EDIT button closes the dialog with that DTO as its Ok result, so the
 * component makes no save call itself and leaves that to the code that opened the dialog.
 */
using PelriRa.Client.Services.ClientAttendanceService;
using PelriRa.Shared.DTOs.AttendanceDTO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Components.Dialog
{
    [Authorize]
    public class EditAttendance : ComponentBase
    {
        [Inject] private IClientAttendanceService ClientAttendanceService { get; set; } = null!;
        /// <summary>
        /// Supplied by the enclosing dialog host through cascading. Close and Cancel act on this
        /// instance, so the component has to be shown as a MudBlazor dialog for them to close
        /// anything.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();

        /// <summary>
        /// Any value the caller passes here is replaced in OnParametersSetAsync, so the dialog
        /// always edits a fresh copy built from the loaded record.
        /// </summary>
        [Parameter] public EditAttendanceDTO EditAttendanceDTO { get; set; } = new EditAttendanceDTO();
        /// <summary>
        /// On entry only its Id is read. After that, the whole object is replaced by the record
        /// returned from the service.
        /// </summary>
        [Parameter] public GetAttendanceDTO GetAttendanceDTO { get; set; } = new GetAttendanceDTO();

        /// <summary>
        /// While true, the button is disabled and shows a small spinner instead of the EDIT label.
        /// </summary>
        public bool isLoading = false; //button
        public bool loadingProgress = false;  //contents

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so the renderer's diff can match frames across
            // renders. They must stay unique and increasing within each fragment.
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudPaper>(2);
                content.AddComponentParameter(3, "Class", "px-sm-4 pt-2 px-1");
                content.AddComponentParameter(4, "Elevation", 0);
                content.AddAttribute(5, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenElement(6, "div");
                    paper.AddAttribute(7, "class", "text-start mb-n2");
                    paper.OpenComponent<MudText>(8);
                    paper.AddComponentParameter(9, "Typo", Typo.h4);
                    paper.AddComponentParameter(10, "Style", "font-size: 15px!important; font-weight: 600!important; letter-spacing: .2px!important; border-bottom: 1px solid #E4E7EF; padding-bottom: 20px; margin-bottom: 35px;");
                    paper.AddComponentParameter(11, "Class", "");
                    paper.AddAttribute(12, "ChildContent", (RenderFragment)(title =>
                    {
                        title.OpenComponent<MudImage>(13);
                        title.AddComponentParameter(14, "Style", "height:24px; width:25px; margin-bottom: 2px;");
                        title.AddComponentParameter(15, "Class", "mr-1");
                        title.AddComponentParameter(16, "Src", "images/form_tables_imgs/information.png");
                        title.CloseComponent();
                        title.AddMarkupContent(17, "\n                    EDIT ATTENDANCE\n                ");
                    }));
                    paper.CloseComponent();
                    paper.CloseElement();

                    paper.OpenElement(18, "div");
                    paper.AddAttribute(19, "class", "mt-7");
                    // Each picker takes one outer sequence number and opens its own region inside
                    // AddTimePicker. That lets the inner numbers 0 to 8 repeat across the four
                    // calls without clashing. Each lambda writes into whichever EditAttendanceDTO
                    // instance is current when the picker fires.
                    AddTimePicker(paper, 20, "Time In", EditAttendanceDTO.TimeIn, value => EditAttendanceDTO.TimeIn = value);
                    AddTimePicker(paper, 21, "Time Out", EditAttendanceDTO.TimeOut, value => EditAttendanceDTO.TimeOut = value);
                    AddTimePicker(paper, 22, "Lunch In", EditAttendanceDTO.LunchIn, value => EditAttendanceDTO.LunchIn = value);
                    AddTimePicker(paper, 23, "Lunch Out", EditAttendanceDTO.LunchOut, value => EditAttendanceDTO.LunchOut = value);
                    paper.CloseElement();
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(24, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenElement(25, "div");
                actions.AddAttribute(26, "class", "pb-6 pr-sm-8 pr-6 mt-n2");
                actions.OpenComponent<MudButton>(27);
                actions.AddComponentParameter(28, "Class", "edit-btn");
                actions.AddComponentParameter(29, "Variant", Variant.Filled);
                actions.AddComponentParameter(30, "Disabled", isLoading);
                // The EventCallback is created with this component as receiver, so Blazor
                // re-renders the dialog after HandleSubmit runs.
                actions.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSubmit));
                actions.AddComponentParameter(32, "DropShadow", false);
                actions.AddAttribute(33, "ChildContent", (RenderFragment)(button =>
                {
                    // The label and the spinner use different sequence numbers, so switching
                    // isLoading swaps the button content instead of reusing the old frame.
                    if (!isLoading)
                    {
                        button.OpenComponent<MudText>(34);
                        button.AddComponentParameter(35, "style", "font-size: 14px; letter-spacing: .5px;");
                        button.AddAttribute(36, "ChildContent", (RenderFragment)(text => text.AddContent(37, "EDIT")));
                        button.CloseComponent();
                    }
                    else
                    {
                        button.OpenComponent<MudProgressCircular>(38);
                        button.AddComponentParameter(39, "Color", Color.Primary);
                        button.AddComponentParameter(40, "Size", Size.Small);
                        button.AddComponentParameter(41, "Indeterminate", true);
                        button.CloseComponent();
                    }
                }));
                actions.CloseComponent();
                actions.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one MudTimePicker in 12-hour AM/PM mode, bound one way to time, with changes pushed
        /// back through setTime. A null time shows an empty picker.
        /// </summary>
        private void AddTimePicker(RenderTreeBuilder builder, int sequence, string label, TimeSpan? time, Action<TimeSpan?> setTime)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTimePicker>(0);
            builder.AddComponentParameter(1, "Class", "mb-5");
            builder.AddComponentParameter(2, "PickerVariant", PickerVariant.Dialog);
            builder.AddComponentParameter(3, "Label", label);
            builder.AddComponentParameter(4, "AmPm", true);
            builder.AddComponentParameter(5, "Variant", Variant.Outlined);
            builder.AddComponentParameter(6, "Margin", Margin.Dense);
            builder.AddComponentParameter(7, "Time", time);
            // When the user picks a value, setTime stores it. Because the receiver is this
            // component, the following re-render passes the new value back in as Time.
            builder.AddComponentParameter(8, "TimeChanged", EventCallback.Factory.Create<TimeSpan?>(this, setTime));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Dismisses the dialog with a canceled result, so no DTO reaches the caller.
        /// </summary>
        private void Cancel() => MudDialog.Cancel();


        protected override async Task OnParametersSetAsync()
        {
            // This runs every time parameters are set, so a parameter update reloads the record
            // and discards any picker edits not yet submitted. During mapping, a stored TimeIn of
            // 08:30 on any date becomes a TimeSpan of 08:30:00, and a null timestamp stays null.
            GetAttendanceDTO = await ClientAttendanceService.GetSingleAttendance(GetAttendanceDTO.Id);

            // Map GetAttendanceDTO to EditAttendanceDTO to display the existing data in the EditAttendance component
            EditAttendanceDTO = new EditAttendanceDTO
            {
                AttendanceId = GetAttendanceDTO.Id,
                TimeIn = GetAttendanceDTO.TimeIn?.TimeOfDay, // Convert DateTime? to TimeSpan? for TimeIn
                TimeOut = GetAttendanceDTO.TimeOut?.TimeOfDay, // Convert DateTime? to TimeSpan? for TimeOut
                LunchIn = GetAttendanceDTO.LunchIn?.TimeOfDay, // Convert DateTime? to TimeSpan? for LunchIn
                LunchOut = GetAttendanceDTO.LunchOut?.TimeOfDay // Convert DateTime? to TimeSpan? for LunchOut
            };
        }

        // RESUBMIT 
        private async Task HandleSubmit() => MudDialog.Close(DialogResult.Ok(EditAttendanceDTO));

    }
}
