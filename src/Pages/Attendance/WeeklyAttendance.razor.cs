/*
 * Renders a paged, searchable table of the week's attendance records and a dialog that shows the
 * proof image for a time-in or time-out. On first load only a progress bar shows. The first page
 * is then requested with the shared paging DTO, and the table is drawn before the TablePaginate
 * script runs. The table's page-size, page and search events all write into that one paging DTO.
 * The page and page-size handlers pick the search or plain endpoint by whether the stored search
 * text is blank, and every reply replaces both the row list and the total count. Clicking a proof
 * icon stores the row id and punch state, which the dialog passes to its image view.
 */
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Components.Progress;
using PelriRa.Client.Components.TableContainer;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientAttendanceService;
using PelriRa.Shared.DTOs.AttendanceDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Attendance;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;

namespace PelriRa.Client.Pages.Attendance;

[Authorize(Roles = "POWERUSER, WAREHOUSE_ADMIN, WAREHOUSE_EMPLOYEE")]
[Route("/all-weekly-attendance")]
public class WeeklyAttendance : ComponentBase
{
    [Inject]
    private IJSRuntime JavaScript { get; set; }

    [Inject]
    private IClientAttendanceService ClientAttendanceService { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }


    // Flags & Observers
    private int RowsPerPage { get; set; } = 10;
    /// <summary>
    /// Last text from the table's search bar. While it is non-blank, the page and page-size
    /// handlers call the search endpoint instead of the plain weekly list.
    /// </summary>
    public string TextValue { get; set; } = string.Empty;
    /// <summary>
    /// Total record count reported by the server, passed to the table for its pager, while
    /// Attendances holds only the rows of the current page.
    /// </summary>
    private int TotalItems { get; set; }
    /// <summary>
    /// One paging DTO is reused for every request, so Skip, Take and SearchValue written by one
    /// handler stay in place for the next request.
    /// </summary>
    private GetPaginatedDTO Paginated = new GetPaginatedDTO();
    private List<GetAttendanceDTO> Attendances = new List<GetAttendanceDTO>();
    private WarehouseAttendance singleWarehouseAttendance = new();


    // Dialog
    private DialogOptions dialogOptionsProof = new() { MaxWidth = MaxWidth.ExtraSmall, FullWidth = true, Position = DialogPosition.TopCenter, CloseButton = true };

    // Loaders
    private bool loadingProgress = true;
    /// <summary>
    /// Drives the table's own loading state during later fetches, while loadingProgress hides the
    /// whole page only until the first fetch ends.
    /// </summary>
    private bool tableLoading = true;

    // NavComponents
    List<BreadcrumbItem> _items = new List<BreadcrumbItem>() {
        new BreadcrumbItem("Attendance", "#", true),
        new BreadcrumbItem("Manage", "#", true),
        new BreadcrumbItem("Weekly", "/all-weekly-attendance", false)
        };

    /// <summary>
    /// Id and punch of the row whose proof icon was clicked last; they are handed to
    /// AttendanceImageDialog on the next render.
    /// </summary>
    private int attendanceID;
    private AttendanceState attendanceState;

    private bool visibleProof = false;


    private void OpenDialogProof()
    {
        visibleProof = true;
    }

    #region LAYOUT

    /// <summary>
    /// Builds the markup by hand: a title, breadcrumbs and the paged table inside a padded div,
    /// then the proof dialog after it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Show only the progress bar while loading
        if (loadingProgress)
        {
            builder.OpenComponent<ProgressBar>(0);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "Class", "pa-xxl-10 pa-5");

        builder.OpenComponent<MudText>(3);
        builder.AddComponentParameter(4, "Typo", Typo.h4);
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(title => title.AddContent(6, "ATTENDANCE")));
        builder.CloseComponent();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "d-lg-flex d-sm-block mb-n5 justify-space-between align-start");
        builder.OpenComponent<MudBreadcrumbs>(9);
        builder.AddComponentParameter(10, "Items", _items);
        builder.AddComponentParameter(11, "Class", "ml-n2");
        builder.CloseComponent();
        builder.CloseElement();

        // Attendance Table
        builder.OpenComponent<TableWithPagination<GetAttendanceDTO>>(12);
        // These three callbacks are the only paths that refetch rows after the first load, and
        // each writes Skip, Take or SearchValue on Paginated.
        builder.AddComponentParameter(13, "RowsPerPageChanged", EventCallback.Factory.Create<TableStates>(this, HandleRowsPerPageChangedInRazor));
        builder.AddComponentParameter(14, "SearchBar", EventCallback.Factory.Create<string>(this, HandleSearchTextValue));
        builder.AddComponentParameter(15, "Paginated", EventCallback.Factory.Create<TableStates>(this, HandlePaginatedBtn));
        builder.AddComponentParameter(16, "TotalItems", TotalItems);
        builder.AddComponentParameter(17, "tableLoading", tableLoading);
        // Matches the seven header cells added in TableHeader below.
        builder.AddComponentParameter(18, "THCount", 7);
        builder.AddComponentParameter(19, "Title", "WEEKLY ATTENDANCE");
        builder.AddComponentParameter(20, "Items", Attendances);
        builder.AddComponentParameter(22, "TableHeader", (RenderFragment)(header =>
        {
            header.AddMarkupContent(23, "<th class=\"text-center\">Name</th>");
            header.AddMarkupContent(24, "<th class=\"text-center\">Date</th>");
            header.AddMarkupContent(25, "<th class=\"text-center\">Time In</th>");
            header.AddMarkupContent(26, "<th class=\"text-center\">Time Out</th>");
            header.AddMarkupContent(27, "<th class=\"text-center\">Lunch In</th>");
            header.AddMarkupContent(28, "<th class=\"text-center\">Lunch Out</th>");
            header.AddMarkupContent(29, "<th class=\"text-center\">Duration</th>");
        }));
        // The table calls this template once per item in Attendances, so each lambda below
        // captures its own row's id for the proof buttons.
        builder.AddComponentParameter(30, "RowTemplate", (RenderFragment<GetAttendanceDTO>)(attendance => row =>
        {
            row.OpenElement(31, "td");
            row.AddAttribute(32, "data-title", "Name");
            row.AddAttribute(33, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(34, attendance.FullName);
            row.CloseElement();

            row.OpenElement(35, "td");
            row.AddAttribute(36, "data-title", "Date");
            row.AddAttribute(37, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(38, attendance.AttendanceDate.ToString("yyyy-MM-dd"));
            row.CloseElement();

            // Time In with proof image
            row.OpenElement(39, "td");
            row.AddAttribute(40, "data-title", "Time In");
            row.AddAttribute(41, "class", "text-end text-sm-center");
            row.OpenElement(42, "div");
            row.AddAttribute(43, "class", "d-flex justify-content-end justify-content-sm-center");
            // The proof button is rendered only when the row's image URL differs from the empty
            // string; the time text is shown beside it either way.
            if (attendance.TimeInImageURL != "")
            {
                row.OpenComponent<ViewAttendance>(44);
                row.AddComponentParameter(45, "OnClick", EventCallback.Factory.Create(this, () => ShowImage(attendance.Id, AttendanceState.TimeIn)));
                row.CloseComponent();
            }
            row.OpenElement(46, "div");
            row.AddAttribute(47, "class", "ml-2 mt-3");
            // Shown in 12-hour form, for example 13:05 as 01:05 PM; a missing time shows N/A.
            row.AddContent(48, attendance.TimeIn.HasValue ? attendance.TimeIn.Value.ToString("hh:mm tt") : "N/A");
            row.CloseElement();
            row.CloseElement();
            row.CloseElement();

            // Time Out with proof image
            row.OpenElement(49, "td");
            row.AddAttribute(50, "data-title", "Time Out");
            row.AddAttribute(51, "class", "text-end text-sm-center");
            row.OpenElement(52, "div");
            row.AddAttribute(53, "class", "d-flex justify-content-end justify-content-sm-center");
            if (attendance.TimeOutImageURL != "")
            {
                row.OpenComponent<ViewAttendance>(54);
                row.AddComponentParameter(55, "OnClick", EventCallback.Factory.Create(this, () => ShowImage(attendance.Id, AttendanceState.TimeOut)));
                row.CloseComponent();
            }
            row.OpenElement(56, "div");
            row.AddAttribute(57, "class", "ml-2 mt-3");
            row.AddContent(58, attendance.TimeOut.HasValue ? attendance.TimeOut.Value.ToString("hh:mm tt") : "N/A");
            row.CloseElement();
            row.CloseElement();
            row.CloseElement();

            row.OpenElement(59, "td");
            row.AddAttribute(60, "data-title", "Lunch In");
            row.AddAttribute(61, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(62, attendance.LunchIn.HasValue ? attendance.LunchIn.Value.ToString("hh:mm tt") : "N/A");
            row.CloseElement();

            row.OpenElement(63, "td");
            row.AddAttribute(64, "data-title", "Lunch Out");
            row.AddAttribute(65, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(66, attendance.LunchOut.HasValue ? attendance.LunchOut.Value.ToString("hh:mm tt") : "N/A");
            row.CloseElement();

            // Worked hours minus lunch break
            row.OpenElement(67, "td");
            row.AddAttribute(68, "data-title", "Duration");
            row.AddAttribute(69, "class", "py-sm-5 py-3 text-end text-sm-center");
            // A duration needs all four times; missing in or out, or either lunch time, gives N/A.
            if (attendance.TimeIn.HasValue && attendance.TimeOut.HasValue)
            {
                if (attendance.LunchIn.HasValue && attendance.LunchOut.HasValue)
                {
                    double lunchHours = (attendance.LunchOut.Value - attendance.LunchIn.Value).TotalHours;
                    // Example: in 08:00, out 17:00, lunch 12:00 to 13:00 gives 9 − 1 = 8, rounded
                    // to two decimals and shown as 8 followed by hrs.
                    double workedHours = Math.Round((attendance.TimeOut.Value - attendance.TimeIn.Value).TotalHours - lunchHours, 2);
                    row.AddContent(70, string.Format("{0:N0}", workedHours.ToString()));
                    row.AddContent(71, "hrs");
                }
                else
                {
                    row.AddContent(72, "N/A");
                }
            }
            else
            {
                row.AddContent(73, "N/A");
            }
            row.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();

        // Proof Image Dialog
        builder.OpenComponent<MudDialog>(74);
        builder.AddComponentParameter(75, "Options", dialogOptionsProof);
        builder.AddComponentParameter(76, "Visible", visibleProof);
        // Writes the dialog's own close back into visibleProof, so the next render does not open
        // it again.
        builder.AddComponentParameter(77, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { visibleProof = value; }));
        builder.AddComponentParameter(78, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<AttendanceImageDialog>(79);
            content.AddComponentParameter(80, "attendanceID", attendanceID);
            content.AddComponentParameter(81, "attendanceState", attendanceState);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #endregion

    /// <summary>
    /// Runs once when the page is created and fills the first page before any table event can fire.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Set Loaders to show
        loadingProgress = true;
        tableLoading = true;

        // Intialize Table Usage
        PaginatedTableResponse<GetAttendanceDTO> response = await ClientAttendanceService.GetAllWeeklyAttendancePaginated(Paginated);
        // TotalItems and Attendances are set from the same reply, so the pager and the rows agree.
        TotalItems = response.Count;
        Attendances = response.ResponseData;

        // Removes Loaders
        loadingProgress = false;
        tableLoading = false;

        // The table is rendered first, so the script runs against loaded rows.
        StateHasChanged();
        await JavaScript.InvokeVoidAsync("TablePaginate");
    }

    /// <summary>
    /// Toggles the dialog instead of setting it open, and records which row and which punch the
    /// dialog should load; the click callback's re-render hands these values to the dialog.
    /// </summary>
    private void ShowImage(int id, AttendanceState state)
    {
        visibleProof = !visibleProof;
        attendanceState = state;
        attendanceID = id;
    }

    #region TABLE FEATURES

    /// <summary>
    /// Example: page 2 at 25 rows gives Skip 50 and Take 25. The size is kept in RowsPerPage, so
    /// clearing the search later reloads with the same size.
    /// </summary>
    private async void HandleRowsPerPageChangedInRazor(TableStates state)
    {
        // Set Table State Loader to True
        tableLoading = true;

        // Assign State Page Size to the Paginated Get DTO
        RowsPerPage = state.PageSize;


        Paginated.Skip = state.Page * state.PageSize;
        Paginated.Take = state.PageSize;

        // A non-blank TextValue means SearchValue is still on Paginated, so the search endpoint is
        // paged instead of the plain list.
        PaginatedTableResponse<GetAttendanceDTO> response = string.IsNullOrWhiteSpace(TextValue) ? await ClientAttendanceService.GetAllWeeklyAttendancePaginated(Paginated)
            : await ClientAttendanceService.SearchWeeklyAttendance(Paginated);

        TotalItems = response.Count;
        Attendances = response.ResponseData;

        // Set Table State Loader to False
        tableLoading = false;

        // As an async void handler, it returns to the caller at its first await, so the automatic
        // re-render comes before the data arrives; this call renders the new rows.
        StateHasChanged();
    }
    private async void HandleSearchTextValue(string textValue)
    {
        // Only non-blank text runs a search; empty or whitespace text reloads the plain weekly
        // list. TextValue keeps it, so the paging handlers go on searching while it is there.
        TextValue = textValue;
        if (!string.IsNullOrWhiteSpace(textValue))
        {

            tableLoading = true;

            // The search text stays on the shared paging DTO, so the same object carries it into
            // later paging requests. A new search starts at the first page.
            Paginated.Skip = 0;
            Paginated.SearchValue = textValue;
            // The search endpoint receives only the paging DTO, so the text reaches it through
            // SearchValue set just above.
            PaginatedTableResponse<GetAttendanceDTO> response = await ClientAttendanceService.SearchWeeklyAttendance(Paginated);
            TotalItems = response.Count;
            Attendances = response.ResponseData;


            tableLoading = false;

            StateHasChanged();
        }
        else
        {
            tableLoading = true;

            // Cleared search returns to the first page at the page size last chosen in the table.
            Paginated.Skip = 0;
            Paginated.Take = RowsPerPage;

            PaginatedTableResponse<GetAttendanceDTO> response = await ClientAttendanceService.GetAllWeeklyAttendancePaginated(Paginated);
            TotalItems = response.Count;
            Attendances = response.ResponseData;

            tableLoading = false;

            StateHasChanged();

        }

    }
    /// <summary>
    /// Runs on the table's page buttons and computes Skip and Take from the page and size just like
    /// the page-size handler.
    /// </summary>
    private async void HandlePaginatedBtn(TableStates state)
    {
        tableLoading = true;

        Paginated.Skip = state.Page * state.PageSize;
        Paginated.Take = state.PageSize;

        // Still pages through search results while search text is present, since SearchValue stays
        // on the shared DTO.
        PaginatedTableResponse<GetAttendanceDTO> response = string.IsNullOrWhiteSpace(TextValue) ? await ClientAttendanceService.GetAllWeeklyAttendancePaginated(Paginated)
            : await ClientAttendanceService.SearchWeeklyAttendance(Paginated);

        TotalItems = response.Count;
        Attendances = response.ResponseData;

        tableLoading = false;

        StateHasChanged();
    }

    #endregion
}
