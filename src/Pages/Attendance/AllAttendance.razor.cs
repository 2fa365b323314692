/*
 * Code-behind for a role-restricted Blazor page that shows attendance records in a paged table
 * with search, employee-name and date-range filters. The first load fetches employee names and the
 * first page, then calls a JavaScript pagination routine once the table has rendered. Every
 * paging, search and filter handler writes into one shared Paginated request and then asks the
 * attendance service for a page. Paging handlers call the search endpoint when TextValue holds
 * non-whitespace text and the listing endpoint otherwise. Editing opens a dialog, saves whatever
 * DTO it returns, and reloads with the same request.
 */
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientAttendanceService;
using PelriRa.Client.Services.ClientMasterUserService;
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.AttendanceDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Attendance;
using PelriRa.Shared.Models.Auth;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.Net.Http.Json;

namespace PelriRa.Client.Pages.Attendance
{
    [Route("/all-attendance")]
    [Authorize(Roles = "POWERUSER, WAREHOUSE_ADMIN, WAREHOUSE_EMPLOYEE, WHOUSE_DELI, WHOUSE_PAY, WHOUSE_INV")]
    public partial class AllAttendance
    {
        // Service Inject
        [Inject] private IDialogService DialogService { get; set; }
        [Inject] private IJSRuntime JavaScript { get; set; }
        [Inject] private ModifiedSnackBar ModifiedSnackBar { get; set; }
        [Inject] private IClientMasterUserService ClientMasterUserService { get; set; }
        [Inject] private IClientAttendanceService ClientAttendanceService { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }

        // Table
        private int RowsPerPage { get; set; } = 10;
        /// <summary>
        /// Set only by HandleSearchTextValue. The paging handlers read it to choose between
        /// searching and plain listing.
        /// </summary>
        public string TextValue { get; set; } = string.Empty;
        private int TotalItems { get; set; }

        // UI
        private double TotalDuration { get; set; } = 5;
        /// <summary>
        /// The paging handlers copy this into Paginated.EmployeeName on every page change.
        /// </summary>
        private string? selectedEmployee = string.Empty;
        private DateTime? dateRangeStart = null;
        private DateTime? dateRangeEnd = null;

        // Models
        private GetPaginatedDTO Paginated = new GetPaginatedDTO();
        private List<GetAttendanceDTO> Attendances = new();
        private WarehouseAttendance singleWarehouseAttendance = new();
        private List<UserDetails> users = new();
        private EditAttendanceDTO editAttendanceDTO = new EditAttendanceDTO();

        // Bool
        private bool loadingProgress = true;
        private bool tableLoading = true;

        private List<string> employeeNames = new();

        private int attendanceID;
        private AttendanceState attendanceState;

        DialogOptions dialogOptionsProof = new DialogOptions()
        {
            MaxWidth = MaxWidth.ExtraSmall,
            FullWidth = true,
            Position = DialogPosition.TopCenter,
            CloseButton = true
        };

        bool visibleProof;
        void OpenDialogProof() => visibleProof = true;

        List<BreadcrumbItem> _items = new List<BreadcrumbItem>()
        {
            new BreadcrumbItem("Attendance", "#" , true),
            new BreadcrumbItem("Manage", "#" , true),
            new BreadcrumbItem("All", href: "/all-attendance", disabled: false),

        };

        protected override async Task OnInitializedAsync()
        {
            loadingProgress = true;
            tableLoading = true;
            // Employee names are fetched before the first page, so the name filter has its options
            // when loading ends.
            employeeNames = await ClientMasterUserService.GetAllEmployeeNames();

            var response = await ClientAttendanceService.GetAllAttendancePaginated(Paginated);
            TotalItems = response.Count;
            Attendances = response.ResponseData;

            loadingProgress = false;
            tableLoading = false;

            // The table is rendered first, so the script finds its rows.
            StateHasChanged();
            await JavaScript.InvokeVoidAsync("TablePaginate");
        }

        private async Task EditTime(GetAttendanceDTO payload)
        {
            var parameters = new DialogParameters();
            // The same editAttendanceDTO instance is handed to each dialog until a save replaces
            // it.
            parameters.Add("EditAttendanceDTO", editAttendanceDTO);
            parameters.Add("GetAttendanceDTO", payload);

            var options = new DialogOptions()
            {
                MaxWidth = MaxWidth.Large,
                FullWidth = true,
                CloseButton = true,
            };

            var dialog = DialogService.Show<EditAttendance>(string.Empty, parameters, options);

            var result = await dialog.Result;

            // Nothing is saved or reloaded unless the dialog hands back an EditAttendanceDTO.
            if (result.Data is not null)
            {
                var data = result.Data as EditAttendanceDTO;

                if (data is not null)
                {
                    await ClientAttendanceService.EditAttendance(data);
                    // A fresh DTO keeps the next dialog from opening with the values just saved.
                    editAttendanceDTO = new EditAttendanceDTO();

                    // The reload reuses the current Paginated, so page size, skip and filters stay
                    // as they were before the edit.
                    var response = await ClientAttendanceService.GetAllAttendancePaginated(Paginated);
                    TotalItems = response.Count;
                    Attendances = response.ResponseData;
                }
            }
        }

        private void ShowImage(int id, AttendanceState state)
        {
            // This toggles rather than opens, so a second call with any id closes the dialog.
            visibleProof = !visibleProof;
            attendanceState = state;
            attendanceID = id;
        }

        private async void HandleRowsPerPageChangedInRazor(TableStates state)
        {
            tableLoading = true;

            RowsPerPage = state.PageSize;
            // Skip is the page index times the page size. Page 2 with PageSize 10 gives Skip 20
            // and Take 10.
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;
            Paginated.EmployeeName = selectedEmployee;

            // Whitespace-only text counts as no search, so the plain listing endpoint is used.
            var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientAttendanceService.GetAllAttendancePaginated(Paginated)
                : await ClientAttendanceService.SearchAllAttendance(Paginated);
            TotalItems = response.Count;
            Attendances = response.ResponseData;

            tableLoading = false;
            StateHasChanged();
        }

        private async void HandleSearchTextValue(string textValue)
        {
            // Kept so the paging handlers go on searching while the text is there.
            TextValue = textValue;
            if (!string.IsNullOrWhiteSpace(textValue))
            {
                tableLoading = true;

                // A new search starts at the first page.
                Paginated.Skip = 0;
                // Take is left unchanged here, so the search keeps the current rows-per-page.
                Paginated.SearchValue = textValue;

                var response = await ClientAttendanceService.SearchAllAttendance(Paginated);
                TotalItems = response.Count;
                Attendances = response.ResponseData;

                tableLoading = false;
                StateHasChanged();
            }
            else
            {
                tableLoading = true;

                // Clearing the search returns to the first page at the current rows-per-page,
                // using the listing endpoint.
                Paginated.Skip = 0;
                Paginated.Take = RowsPerPage;

                var response = await ClientAttendanceService.GetAllAttendancePaginated(Paginated);
                TotalItems = response.Count;
                Attendances = response.ResponseData;

                tableLoading = false;
                StateHasChanged();
            }
        }

        private async void HandlePaginatedBtn(TableStates state)
        {
            tableLoading = true;

            // Unlike the rows-per-page handler, this one leaves the RowsPerPage property as it is.
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.EmployeeName = selectedEmployee;
            Paginated.Take = state.PageSize;

            var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientAttendanceService.GetAllAttendancePaginated(Paginated)
                : await ClientAttendanceService.SearchAllAttendance(Paginated);
            TotalItems = response.Count;
            Attendances = response.ResponseData;

            tableLoading = false;
            StateHasChanged();
        }

        private async Task FilterByName(string? employeeName)
        {
            if(!string.IsNullOrEmpty(employeeName))
            {
                // The confirmation appears only for a non-empty name. Clearing the name still
                // re-runs the filter below.
                ModifiedSnackBar.ShowMessage(employeeName + " has been selected.", Severity.Success);
            }


            // The stored dates are rebuilt into a range, so changing the name re-applies whatever
            // date range is already chosen.
            DateRange filter = new DateRange(dateRangeStart, dateRangeEnd);
            // A null name is stored as-is, despite the null-forgiving operator.
            Paginated.EmployeeName = employeeName!;

            await FilterDateRange(filter);

        }

        private async Task FilterDateRange(DateRange filter)
        {
            // Start or End may be null when the picker is cleared. They are passed on unchanged.
            // A new filter starts at the first page.
            Paginated.Skip = 0;
            Paginated.AttendanceDateStart = filter.Start;
            Paginated.AttendanceDateEnd = filter.End;


            // The range is kept so a later name change can rebuild it.
            dateRangeStart = filter.Start;
            dateRangeEnd = filter.End;

            // This always uses the listing endpoint, even while TextValue is set.
            var response = await ClientAttendanceService.GetAllAttendancePaginated(Paginated);
            TotalItems = response.Count;
            Attendances = response.ResponseData;

            // tableLoading is not raised or cleared here.
            StateHasChanged();


        }
    }
}
