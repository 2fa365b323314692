/*
 * A page component that lists daily attendance records one page at a time and switches between a
 * plain listing and a search depending on whether search text is set. One shared Paginated object
 * carries Skip, Take and SearchValue from each handler to the attendance service calls. TextValue
 * decides which service call the paging handlers make. The first load runs at initialization and
 * then starts the TablePaginate script. Each handler sets tableLoading, fetches, stores the count
 * and rows, then re-renders.
 */
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientAttendanceService;
using PelriRa.Shared.DTOs.AttendanceDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Attendance;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;

namespace PelriRa.Client.Pages.Attendance
{
    [Authorize(Roles = "POWERUSER, WAREHOUSE_ADMIN, WAREHOUSE_EMPLOYEE")]
    [Route("/all-daily-attendance")]
    public partial class DailyAttendance
    {
        [Inject]
        private IJSRuntime JavaScript { get; set; } = default!;
        [Inject]
        private IClientAttendanceService ClientAttendanceService { get; set; } = default!;
        [Inject]
        private NavigationManager NavigationManager { get; set; } = default!;

        /// <summary>
        /// Remembered so that clearing the search restores the last page size chosen, not the
        /// starting one.
        /// </summary>
        private int RowsPerPage { get; set; } = 10;
        public string TextValue { get; set; } = string.Empty;
        /// <summary>
        /// Reused by every load, so a field left unset by one handler keeps the value an earlier
        /// call gave it.
        /// </summary>
        private GetPaginatedDTO Paginated = new();
        private List<GetAttendanceDTO> Attendances = new();
        private WarehouseAttendance singleWarehouseAttendance = new();
        private int TotalItems { get; set; }
        /// <summary>
        /// Cleared only after the first load, while tableLoading is raised again around every later
        /// fetch.
        /// </summary>
        private bool loadingProgress = true;
        private bool tableLoading = true;
        private void OpenDialogProof() { visibleProof = true; }
        private DialogOptions dialogOptionsProof = new() { MaxWidth = MaxWidth.ExtraSmall, FullWidth = true, Position = DialogPosition.TopCenter, CloseButton = true };
        private List<BreadcrumbItem> _items = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Attendance", href: "#", disabled: true),
            new BreadcrumbItem("Manage", href: "#", disabled: true),
            new BreadcrumbItem("Daily", href: "/all-daily-attendance", disabled: false),
        };
        protected override async Task OnInitializedAsync()
        {
            loadingProgress = true;
            tableLoading = true;
            var response = await ClientAttendanceService.GetAllDailyAttendancePaginated(Paginated);
            TotalItems = response.Count;
            Attendances = response.ResponseData;
            loadingProgress = false;
            tableLoading = false;
            // The table is rendered first, so the script finds its rows.
            StateHasChanged();
            // Invoked only here, after the first load; later page or search changes don't call the
            // script again.
            await JavaScript.InvokeVoidAsync("TablePaginate");
        }

        private int attendanceID;
        private AttendanceState attendanceState;
        private bool visibleProof;
        /// <summary>
        /// Toggles rather than sets the flag, so a second call closes the proof view while storing
        /// the new id and state.
        /// </summary>
        private void ShowImage(int id, AttendanceState state)
        {
            visibleProof = !visibleProof;
            attendanceState = state;
            attendanceID = id;
        }

        private async void HandleRowsPerPageChangedInRazor(TableStates state)
        {
            tableLoading = true;
            RowsPerPage = state.PageSize;
            // Turns a page number into a row offset: page 2 at 10 rows gives Skip 20, Take 10.
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;
            // Non-blank text sends the request to the search, which relies on the SearchValue set
            // in HandleSearchTextValue.
            var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientAttendanceService.GetAllDailyAttendancePaginated(Paginated)
                : await ClientAttendanceService.SearchDailyAttendance(Paginated);
            TotalItems = response.Count;
            Attendances = response.ResponseData;
            tableLoading = false;
            StateHasChanged();
        }
        private async void HandleSearchTextValue(string textValue)
        {
            // Kept so the paging handlers go on searching while the text is there.
            TextValue = textValue;
            if(!string.IsNullOrWhiteSpace(textValue))
            {
                tableLoading = true;
                // A new search starts at the first page, whatever page was last shown.
                Paginated.Skip = 0;
                Paginated.SearchValue = textValue;
                var response = await ClientAttendanceService.SearchDailyAttendance(Paginated);
                TotalItems = response.Count;
                Attendances = response.ResponseData;
                tableLoading = false;
                StateHasChanged();
            }
            else
            {
                // Blank text falls back to the plain listing from its first page, with the
                // remembered RowsPerPage as the page size.
                tableLoading = true;
                Paginated.Skip = 0;
                Paginated.Take = RowsPerPage;
                var response = await ClientAttendanceService.GetAllDailyAttendancePaginated(Paginated);
                TotalItems = response.Count;
                Attendances = response.ResponseData;
                tableLoading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Works like the rows-per-page handler but leaves RowsPerPage unchanged, so only a
        /// page-size change is remembered.
        /// </summary>
        private async void HandlePaginatedBtn(TableStates state)
        {
            tableLoading = true;
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;
            var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientAttendanceService.GetAllDailyAttendancePaginated(Paginated)
                : await ClientAttendanceService.SearchDailyAttendance(Paginated);
            TotalItems = response.Count;
            Attendances = response.ResponseData;
            tableLoading = false;
            StateHasChanged();
        }
    }
}
