/*
 * Shows monthly attendance records in a paged table that can be searched, and opens a proof dialog
 * for a chosen record. The first page loads on initialization, the table is re-rendered and then
 * the TablePaginate script runs. Every later fetch goes through one shared Paginated object, so
 * Skip, Take and SearchValue carry over from one handler to the next. The paging handlers use the
 * search endpoint whenever TextValue is not blank and the plain paginated list otherwise.
 */
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientAttendanceService;
using PelriRa.Shared.DTOs;
using PelriRa.Shared.DTOs.AttendanceDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Attendance;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.Text.Json;

namespace PelriRa.Client.Pages.Attendance
{
    [Route("/all-monthly-attendance")]
    [Authorize(Roles = "POWERUSER, WAREHOUSE_ADMIN, WAREHOUSE_EMPLOYEE")]
    public partial class MonthlyAttendance : ComponentBase
    {
        [Inject]
        private IJSRuntime JavaScript { get; set; }
        [Inject]
        private IClientAttendanceService ClientAttendanceService { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Defaults to 10. Only the rows-per-page handler changes it, and clearing the search uses
        /// it to reset Take.
        /// </summary>
        private int RowsPerPage { get; set; } = 10;
        /// <summary>
        /// A non-blank value makes both paging handlers call SearchMonthlyAttendance instead of the
        /// plain list.
        /// </summary>
        public string TextValue { get; set; } = string.Empty;
        /// <summary>
        /// Shared query state that each fetch both reads and updates, so any Skip, Take or
        /// SearchValue left by one handler stays for the next.
        /// </summary>
        GetPaginatedDTO Paginated = new GetPaginatedDTO();
        List<GetAttendanceDTO> Attendances = new List<GetAttendanceDTO>();
        WarehouseAttendance singleWarehouseAttendance = new WarehouseAttendance();
        private bool loadingProgress = true;
        private bool tableLoading = true;
        DialogOptions dialogOptionsProof = new DialogOptions { MaxWidth = MaxWidth.ExtraExtraLarge, FullWidth = true, Position = DialogPosition.TopCenter, CloseButton = true };

        List<BreadcrumbItem> _items = new List<BreadcrumbItem>
       {
            new BreadcrumbItem("Attendance", href: "#", disabled: true),
            new BreadcrumbItem("Manage", href: "#", disabled: true),
            new BreadcrumbItem("Monthly", href: "/all-monthly-attendance")
       };
        /// <summary>
        /// Taken from response.Count on every fetch, not from the number of rows on the current
        /// page.
        /// </summary>
        private int TotalItems { get; set; }
        /// <summary>
        /// ShowImage sets this together with attendanceState, and the two describe which record the
        /// proof dialog is for.
        /// </summary>
        int attendanceID;
        AttendanceState attendanceState;
        private bool visibleProof;
        private void OpenDialogProof()
        {
            visibleProof = true;
        }
        protected override async Task OnInitializedAsync()
        {
            loadingProgress = true;
            tableLoading = true;
            // This first request sends Paginated as constructed, since no handler has set Skip,
            // Take or SearchValue yet.
            var response = await this.ClientAttendanceService.GetAllMonthlyAttendancePaginated(Paginated);
            TotalItems = response.Count;
            this.Attendances = response.ResponseData;
            this.loadingProgress = false;

            this.tableLoading = false;
            // The table is rendered first, so the script sees the loaded rows.
            StateHasChanged();
            await JavaScript.InvokeVoidAsync("TablePaginate");
        }
        /// <summary>
        /// Toggles visibility, so a second call closes the dialog, but it still overwrites the id
        /// and state.
        /// </summary>
        void ShowImage(int id, AttendanceState state)
        {

            visibleProof = !visibleProof;
            attendanceState = state;
            attendanceID = id;
        }
        private async void HandleRowsPerPageChangedInRazor(TableStates state)
        {
            this.tableLoading = true;
            this.RowsPerPage = state.PageSize;
            // MudBlazor page indexes start at zero, so page 2 with a size of 10 gives Skip 20 and
            // Take 10.
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;
            var response = string.IsNullOrWhiteSpace(TextValue) ? await this.ClientAttendanceService.GetAllMonthlyAttendancePaginated(Paginated)
                : await this.ClientAttendanceService.SearchMonthlyAttendance(Paginated);
            TotalItems = response.Count;
            this.Attendances = response.ResponseData;
            this.tableLoading = false;
            StateHasChanged();
        }

        private async void HandleSearchTextValue(string textValue)
        {
            // Kept so the paging handlers go on searching while the text is there.
            TextValue = textValue;
            if (!string.IsNullOrWhiteSpace(textValue))
            {
                this.tableLoading = true;
                // SearchValue stays on the shared Paginated object, and the paging handlers send
                // it along with every later page request. A new search starts at the first page.
                Paginated.Skip = 0;
                Paginated.SearchValue = textValue;
                // Take is left as the last page size set, so the search returns a page of that
                // size.
                var response = await this.ClientAttendanceService.SearchMonthlyAttendance(Paginated);
                TotalItems = response.Count;
                this.Attendances = response.ResponseData;
                this.tableLoading = false;
                StateHasChanged();
            }
            else
            {
                // With the text cleared, TextValue is now blank and later paging goes back to the
                // plain list.
                this.tableLoading = true;
                Paginated.Skip = 0;
                // Restores the page size chosen through the rows-per-page handler.
                Paginated.Take = RowsPerPage;
                var response = await this.ClientAttendanceService.GetAllMonthlyAttendancePaginated(Paginated);
                TotalItems = response.Count;
                this.Attendances = response.ResponseData;
                this.tableLoading = false;
                StateHasChanged();
            }

        }

        /// <summary>
        /// Works like the rows-per-page handler but leaves RowsPerPage unchanged, so a later search
        /// reset uses the size set there.
        /// </summary>
        private async void HandlePaginatedBtn(TableStates state)
        {
            this.tableLoading = true;
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;
            var response = string.IsNullOrWhiteSpace(TextValue) ? await this.ClientAttendanceService.GetAllMonthlyAttendancePaginated(Paginated)
                : await this.ClientAttendanceService.SearchMonthlyAttendance(Paginated);
            TotalItems = response.Count;
            this.Attendances = response.ResponseData;
            this.tableLoading = false;
            StateHasChanged();
        }
    }
}
