/*
 * Shows a paged, searchable table of yearly attendance records to the roles the page allows, with
 * a dialog that shows a time-in or time-out image. All data flows through one shared
 * GetPaginatedDTO: each handler sets its Skip and Take (and the search handler its SearchValue),
 * then asks the attendance service for either the plain yearly page or the search page. The choice
 * between them rests on TextValue. The result's Count and ResponseData replace TotalItems and
 * Attendances, which the table reads on the next render. The flags loadingProgress and
 * tableLoading switch between a full-page progress bar and the table's own loading state.
 * ShowImage sets the record Id and state that the dialog receives.
 */
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientAttendanceService;
using PelriRa.Shared.DTOs.AttendanceDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Attendance;
using PelriRa.Shared.Response;
using MudBlazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using PelriRa.Client.Components.Progress;
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Components.TableContainer;

namespace PelriRa.Client.Pages.Attendance;

/// <summary>
/// Only users in one of these three roles reach the page.
/// </summary>
[Authorize(Roles = "POWERUSER, WAREHOUSE_ADMIN, WAREHOUSE_EMPLOYEE")]
[Route("/all-yearly-attendance")]
public class YearlyAttendance : ComponentBase
{
    [Inject] private IJSRuntime JavaScript { get; set; }

    [Inject] private IClientAttendanceService ClientAttendanceService { get; set; }

    [Inject] private NavigationManager NavigationManager { get; set; }

    /// <summary>
    /// Remembered so that clearing the search goes back to the page size the user last picked. It
    /// starts at 10.
    /// </summary>
    private int RowsPerPage { get; set; } = 10;

    /// <summary>
    /// When this holds non-blank text, the paging handlers call the search endpoint instead of the
    /// plain list.
    /// </summary>
    public string TextValue { get; set; } = string.Empty;

    /// <summary>
    /// Shared by every load, so Skip, Take and SearchValue carry over from one call to the next.
    /// </summary>
    private GetPaginatedDTO Paginated = new();

    private List<GetAttendanceDTO> Attendances = new();

    private WarehouseAttendance singleWarehouseAttendance = new();

    private int TotalItems { get; set; }

    /// <summary>
    /// True until the first load ends. While set, the whole page is just a progress bar.
    /// </summary>
    private bool loadingProgress = true;

    /// <summary>
    /// Passed to the table so it can show its own loading state during later page or search loads.
    /// </summary>
    private bool tableLoading = true;

    /// <summary>
    /// Set by ShowImage just before the dialog opens, and passed to it with attendanceState.
    /// </summary>
    int attendanceID;

    AttendanceState attendanceState;

    bool visibleProof;

    DialogOptions dialogOptionsProof = new DialogOptions()
    {
        MaxWidth = MaxWidth.ExtraSmall,
        FullWidth = true,
        Position = DialogPosition.TopCenter,
        CloseButton = true
    };

    private void OpenDialogProof()
    {
        visibleProof = true;
    }

    List<BreadcrumbItem> _items = new List<BreadcrumbItem>()
    {
        new BreadcrumbItem("Attendance", href: "#", disabled: true),
        new BreadcrumbItem("Manage", href: "#", disabled: true),
        new BreadcrumbItem("Yearly", href: "/all-yearly-attendance", disabled: false)
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The early return draws nothing else, so the table and the dialog are not built until the
        // first data arrives.
        if (loadingProgress)
        {
            builder.OpenComponent<ProgressBar>(0);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "Class", "pa-xxl-10 pa-5");

        builder.OpenComponent<MudText>(3);
        builder.AddAttribute(4, "Typo", Typo.h4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(6, "ATTENDANCE")));
        builder.CloseComponent();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "d-lg-flex d-sm-block mb-n5 justify-space-between align-start");
        builder.OpenComponent<MudBreadcrumbs>(9);
        builder.AddAttribute(10, "Items", _items);
        builder.AddAttribute(11, "Class", "ml-n2");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<TableWithPagination<GetAttendanceDTO>>(12);
        builder.AddAttribute(13, "RowsPerPageChanged", EventCallback.Factory.Create<TableStates>(this, HandleRowsPerPageChangedInRazor));
        builder.AddAttribute(14, "SearchBar", EventCallback.Factory.Create<string>(this, HandleSearchTextValue));
        builder.AddAttribute(15, "Paginated", EventCallback.Factory.Create<TableStates>(this, HandlePaginatedBtn));
        builder.AddAttribute(16, "TotalItems", TotalItems);
        builder.AddAttribute(17, "tableLoading", tableLoading);
        builder.AddAttribute(18, "THCount", 6);
        builder.AddAttribute(19, "Title", "YEARLY ATTENDANCE");
        builder.AddAttribute(20, "Items", Attendances);
        builder.AddAttribute(22, "TableHeader", (RenderFragment)(header =>
        {
            header.AddMarkupContent(23,
                "<th class=\"text-center\">Name</th>" +
                "<th class=\"text-center\">Date</th>" +
                "<th class=\"text-center\">Time In</th>" +
                "<th class=\"text-center\">Time Out</th>" +
                "<th class=\"text-center\">Lunch In</th>" +
                "<th class=\"text-center\">Lunch Out</th>" +
                "<th class=\"text-center\">Duration</th>");
        }));
        builder.AddAttribute(24, "RowTemplate", (RenderFragment<GetAttendanceDTO>)(attendance => row =>
        {
            row.OpenElement(25, "td");
            row.AddAttribute(26, "data-title", "Name");
            row.AddAttribute(27, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(28, attendance.FullName);
            row.CloseElement();

            row.OpenElement(29, "td");
            row.AddAttribute(30, "data-title", "Date");
            row.AddAttribute(31, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(32, attendance.AttendanceDate.ToString("yyyy-MM-dd"));
            row.CloseElement();

            row.OpenElement(33, "td");
            row.AddAttribute(34, "data-title", "Time In");
            row.AddAttribute(35, "class", "text-end text-sm-center");
            row.OpenElement(36, "div");
            row.AddAttribute(37, "class", "d-flex justify-content-end justify-content-sm-center");
            // The view button appears unless the time-in image URL is the empty string. Its click
            // passes this row's Id and the TimeIn state to ShowImage.
            if (attendance.TimeInImageURL != "")
            {
                row.OpenComponent<ViewAttendance>(38);
                row.AddAttribute(39, "OnClick", EventCallback.Factory.Create(this, () => ShowImage(attendance.Id, AttendanceState.TimeIn)));
                row.CloseComponent();
            }
            row.OpenElement(40, "div");
            row.AddAttribute(41, "class", "ml-2 mt-3");
            // hh:mm tt gives a twelve-hour time with AM or PM, for example 01:30 PM. A missing
            // time shows N/A.
            row.AddContent(42, attendance.TimeIn.HasValue ? attendance.TimeIn.Value.ToString("hh:mm tt") : "N/A");
            row.CloseElement();
            row.CloseElement();
            row.CloseElement();

            row.OpenElement(43, "td");
            row.AddAttribute(44, "data-title", "Time Out");
            row.AddAttribute(45, "class", "text-end text-sm-center");
            row.OpenElement(46, "div");
            row.AddAttribute(47, "class", "d-flex justify-content-end justify-content-sm-center");
            if (attendance.TimeOutImageURL != "")
            {
                row.OpenComponent<ViewAttendance>(48);
                row.AddAttribute(49, "OnClick", EventCallback.Factory.Create(this, () => ShowImage(attendance.Id, AttendanceState.TimeOut)));
                row.CloseComponent();
            }
            row.OpenElement(50, "div");
            row.AddAttribute(51, "class", "ml-2 mt-3");
            row.AddContent(52, attendance.TimeOut.HasValue ? attendance.TimeOut.Value.ToString("hh:mm tt") : "N/A");
            row.CloseElement();
            row.CloseElement();
            row.CloseElement();

            row.OpenElement(53, "td");
            row.AddAttribute(54, "data-title", "Lunch In");
            row.AddAttribute(55, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(56, attendance.LunchIn.HasValue ? attendance.LunchIn.Value.ToString("hh:mm tt") : "N/A");
            row.CloseElement();

            row.OpenElement(57, "td");
            row.AddAttribute(58, "data-title", "Lunch Out");
            row.AddAttribute(59, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(60, attendance.LunchOut.HasValue ? attendance.LunchOut.Value.ToString("hh:mm tt") : "N/A");
            row.CloseElement();

            row.OpenElement(61, "td");
            row.AddAttribute(62, "data-title", "Duration");
            row.AddAttribute(63, "class", "py-sm-5 py-3 text-end text-sm-center");
            // A duration needs all four times. Lunch is taken off the span from time in to time
            // out.
            if (attendance.TimeIn.HasValue && attendance.TimeOut.HasValue
                && attendance.LunchIn.HasValue && attendance.LunchOut.HasValue)
            {
                double lunchHours = (attendance.LunchOut.Value - attendance.LunchIn.Value).TotalHours;
                // Example: in 8:00, out 17:00, lunch 12:00 to 13:00 gives 9 − 1 = 8. A half-hour
                // lunch gives 8.5, rounded to two places.
                double workedHours = Math.Round((attendance.TimeOut.Value - attendance.TimeIn.Value).TotalHours - lunchHours, 2);
                // The argument is already a string, so the text is the rounded double as it
                // prints, such as 8.5, followed directly by hrs with no space.
                row.AddContent(64, string.Format("{0:N0}", workedHours.ToString()));
                row.AddContent(65, "hrs");
            }
            else
            {
                row.AddContent(66, "N/A");
            }
            row.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenComponent<MudDialog>(67);
        builder.AddAttribute(68, "Options", dialogOptionsProof);
        builder.AddAttribute(69, "Visible", visibleProof);
        // Writes the dialog's closed state back when the user dismisses it, so the next ShowImage
        // toggle opens it again.
        builder.AddAttribute(70, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => visibleProof = value));
        builder.AddAttribute(71, "DialogContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<AttendanceImageDialog>(72);
            dialog.AddAttribute(73, "attendanceID", attendanceID);
            dialog.AddAttribute(74, "attendanceState", attendanceState);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        loadingProgress = true;
        tableLoading = true;

        // The first load uses the default paging values, with no search text.
        var getAttendance = await ClientAttendanceService.GetAllYearlyAttendancePaginated(Paginated);
        TotalItems = getAttendance.Count;
        Attendances = getAttendance.ResponseData;
        loadingProgress = false;
        tableLoading = false;

        // The table is rendered first, so the page's JavaScript paging hook sees the first page
        // of rows.
        StateHasChanged();
        // Runs after the explicit render, so the script finds the table rows already in the page.
        await JavaScript.InvokeVoidAsync("TablePaginate");
    }

    private void ShowImage(int id, AttendanceState state)
    {
        // Toggles rather than sets. This works because closing the dialog writes false back
        // through VisibleChanged.
        visibleProof = !visibleProof;
        attendanceState = state;
        attendanceID = id;
    }

    /// <summary>
    /// The callback wraps a void-returning method, so it re-renders only once, while tableLoading
    /// is true. The StateHasChanged at the end is what shows the new rows.
    /// </summary>
    private async void HandleRowsPerPageChangedInRazor(TableStates state)
    {
        tableLoading = true;
        RowsPerPage = state.PageSize;
        // Page indexes start at zero. For example, page 2 at 25 rows skips 50 and takes 25.
        Paginated.Skip = (state.Page * state.PageSize);
        Paginated.Take = state.PageSize;

        // While search text is kept, a page-size change stays inside the search results.
        // SearchValue is still set from the last search.
        var attendance = string.IsNullOrWhiteSpace(TextValue) ? await ClientAttendanceService.GetAllYearlyAttendancePaginated(Paginated)
            : await ClientAttendanceService.SearchYearlyAttendance(Paginated);
        TotalItems = attendance.Count;
        Attendances = attendance.ResponseData;

        tableLoading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Non-blank text goes to the search endpoint from the first page. Blank or whitespace text
    /// clears back to the first page of the yearly list at RowsPerPage.
    /// </summary>
    private async void HandleSearchTextValue(string textValue)
    {
        // Kept so the paging handlers go on searching while the text is there.
        TextValue = textValue;
        // Each new search starts at the first page. Take stays whatever the last paging change
        // left it at.
        if (!string.IsNullOrWhiteSpace(textValue))
        {
            tableLoading = true;
            Paginated.Skip = 0;
            Paginated.SearchValue = textValue;

            var attendance = await ClientAttendanceService.SearchYearlyAttendance(Paginated);
            TotalItems = attendance.Count;
            Attendances = attendance.ResponseData;

            tableLoading = false;
            StateHasChanged();
        }
        else
        {
            tableLoading = true;
            Paginated.Skip = 0;
            // Both Skip and Take are reset here, so the table returns to the first page of the
            // full list at the remembered size.
            Paginated.Take = RowsPerPage;

            var attendance = await ClientAttendanceService.GetAllYearlyAttendancePaginated(Paginated);
            TotalItems = attendance.Count;
            Attendances = attendance.ResponseData;

            tableLoading = false;
            StateHasChanged();
        }
    }

    private async void HandlePaginatedBtn(TableStates state)
    {
        tableLoading = true;
        // Same paging arithmetic as a page-size change, but RowsPerPage is left as it is.
        Paginated.Skip = (state.Page * state.PageSize);
        Paginated.Take = state.PageSize;

        // The search or plain call is chosen per page, so paging through search results keeps
        // using the search endpoint.
        var attendance = string.IsNullOrWhiteSpace(TextValue) ? await ClientAttendanceService.GetAllYearlyAttendancePaginated(Paginated)
            : await ClientAttendanceService.SearchYearlyAttendance(Paginated);
        TotalItems = attendance.Count;
        Attendances = attendance.ResponseData;

        tableLoading = false;
        // Needed for the same reason as in the page-size handler: only the first await triggered a
        // render.
        StateHasChanged();
    }
}
