/*
 * Wraps the attendance API for the client. It has three write calls that post or put a payload and
 * return the server's int, readers for one attendance record or its image, a credential check, and
 * paired list and search calls for daily, weekly, monthly, yearly and all attendance. The write
 * calls share one shape: a success status with a nonzero int shows a success snackbar, a zero int
 * returns 0 silently, and any other status shows an error snackbar and returns 0. The list and
 * search calls replace a null body with an empty PaginatedTableResponse, so callers get a non-null
 * object unless the request throws.
 */
using System.Net;
using System.Net.Http.Json;
using PelriRa.Shared.DTOs.AttendanceDTO;
using Microsoft.AspNetCore.Components;
using PelriRa.Client.Utilities;
using MudBlazor;
using PelriRa.Shared.Models.Attendance;
using PelriRa.Shared.Response;

namespace PelriRa.Client.Services.ClientAttendanceService
{
    public class ClientAttendanceService : IClientAttendanceService
    {
        private readonly HttpClient _http;
        private readonly NavigationManager _navigationManager;
        private readonly ModifiedSnackBar _modifiedSnackBar;

        public ClientAttendanceService(HttpClient http, NavigationManager navigationManager, ModifiedSnackBar modifiedSnackBar)
        {
            _http = http;
            _navigationManager = navigationManager;
            _modifiedSnackBar = modifiedSnackBar;

        }

        /// <summary>
        /// Returns 0 both for a failed status and for a success whose body is 0, so the return
        /// value alone can't tell them apart; only the snackbar differs.
        /// </summary>
        public async Task<int> UserTimeIn(WarehouseAttendanceDTO payload)
        {
            var response = await _http.PostAsJsonAsync<WarehouseAttendanceDTO>("api/attendance/user-time-in", payload);

            if (response.IsSuccessStatusCode)
            {
                // The body must be a bare JSON integer; any other body makes ReadFromJsonAsync
                // throw rather than return 0.
                var responseValue = await response.Content.ReadFromJsonAsync<int>();

                if (responseValue == 0)
                {
                    return 0;
                }


                _modifiedSnackBar.ShowMessage(message: "Time In Successful", Severity.Success);

                return responseValue;
            }

            // Reached for any non-success status, including 404, since no status is singled out
            // here.
            _modifiedSnackBar.ShowMessage(message: "Time In Has Failed", Severity.Error);
            return 0;
        }

        /// <summary>
        /// Sends EditAttendanceDTO by PUT; outcomes follow the same shape as UserTimeIn, with the
        /// Attendance Submitted wording.
        /// </summary>
        public async Task<int> EditAttendance(EditAttendanceDTO payload)
        {
            var response = await _http.PutAsJsonAsync<EditAttendanceDTO>("api/attendance/edit-attendance", payload);

            if (response.IsSuccessStatusCode)
            {
                var responseValue = await response.Content.ReadFromJsonAsync<int>();

                if (responseValue == 0)
                {
                    return 0;
                }

                _modifiedSnackBar.ShowMessage(message: "Attendance Submitted", Severity.Success);

                return responseValue;
            }

            _modifiedSnackBar.ShowMessage(message: "Attendance Submit Has Failed", Severity.Error);
            return 0;
        }


        /// <summary>
        /// Shares EditAttendance's messages, so the snackbar text alone doesn't show which of the
        /// two ran; it sends the same WarehouseAttendanceDTO type as UserTimeIn, by PUT to a
        /// different route.
        /// </summary>
        public async Task<int> UpdateUserState(WarehouseAttendanceDTO payload)
        {
            var response = await _http.PutAsJsonAsync<WarehouseAttendanceDTO>("api/attendance/user-update-state", payload);

            if (response.IsSuccessStatusCode)
            {
                var responseValue = await response.Content.ReadFromJsonAsync<int>();

                if (responseValue == 0)
                {
                    return 0;
                }

                _modifiedSnackBar.ShowMessage(message: "Attendance Submitted", Severity.Success);

                return responseValue;
            }

            _modifiedSnackBar.ShowMessage(message: "Attendance Submit Has Failed", Severity.Error);
            return 0;
        }

        /// <summary>
        /// Returns the WarehouseAttendance model rather than a DTO; 404 gives null, and any other
        /// status goes on to parse the body.
        /// </summary>
        public async Task<WarehouseAttendance> GetAttendanceImage(int id)
        {
            var response = await _http.GetAsync($"api/attendance/attendance-image/{id}");

            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<WarehouseAttendance>();
        }


        /// <summary>
        /// Same 404-to-null rule as GetAttendanceImage, returning a GetAttendanceDTO from the
        /// single-attendance route.
        /// </summary>
        public async Task<GetAttendanceDTO> GetSingleAttendance(int id)
        {
            var response = await _http.GetAsync($"api/attendance/single-attendance/{id}");

            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<GetAttendanceDTO>();
        }

        /// <summary>
        /// The email and pin travel in the body of a POST, so the pin stays out of the address
        /// that logs and history keep.
        /// </summary>
        public async Task<CredValidationDTO> CredentialValidation(string email, string pin)
        {

            // EnsureSuccessStatusCode throws HttpRequestException on a non-success status, so
            // failures surface as exceptions here, not as an empty DTO.
            var response = await _http.PostAsJsonAsync("api/attendance/credential-validation", new WarehouseAttendanceDTO { Email = email, Pin = pin });
            var result = await response.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<CredValidationDTO>();

            if(result != null)
            {
                return result;
            }

            // A JSON null body becomes an empty CredValidationDTO, so a call that completes never
            // returns null.
            return new CredValidationDTO();
        }


        /// <summary>
        /// Take and Skip go into the query unchanged: Take=10 and Skip=20 produce
        /// ?Take=10&amp;Skip=20.
        /// </summary>
        public async Task<PaginatedTableResponse<GetAttendanceDTO>> GetAllDailyAttendancePaginated(GetPaginatedDTO request)
        {
            // GetFromJsonAsync throws HttpRequestException on a non-success status; the null check
            // below only covers a JSON null body.
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetAttendanceDTO>>($"api/attendance/all-daily-attendance-paginated?Take={request.Take}&Skip={request.Skip}");

            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetAttendanceDTO>();
        }


        public async Task<PaginatedTableResponse<GetAttendanceDTO>> SearchDailyAttendance(GetPaginatedDTO request)
        {
            // SearchValue is escaped, and null becomes an empty string. The search variants send
            // no Take or Skip.
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetAttendanceDTO>>($"api/attendance/search-daily-attendance?SearchValue={Uri.EscapeDataString(request.SearchValue ?? string.Empty)}");

            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetAttendanceDTO>();

        }

        /// <summary>
        /// Same shape as the daily call with only the route changed, and the same holds for the
        /// monthly and yearly pairs below.
        /// </summary>
        public async Task<PaginatedTableResponse<GetAttendanceDTO>> GetAllWeeklyAttendancePaginated(GetPaginatedDTO request)
        {
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetAttendanceDTO>>($"api/attendance/all-weekly-attendance-paginated?Take={request.Take}&Skip={request.Skip}");

            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetAttendanceDTO>();
        }

        public async Task<PaginatedTableResponse<GetAttendanceDTO>> SearchWeeklyAttendance(GetPaginatedDTO request)
        {
            // Like every search call here, only SearchValue is sent; the request's Take and Skip
            // are not part of the query.
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetAttendanceDTO>>($"api/attendance/search-weekly-attendance?SearchValue={Uri.EscapeDataString(request.SearchValue ?? string.Empty)}");

            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetAttendanceDTO>();
        }

        public async Task<PaginatedTableResponse<GetAttendanceDTO>> GetAllMonthlyAttendancePaginated(GetPaginatedDTO request)
        {
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetAttendanceDTO>>($"api/attendance/all-monthly-attendance-paginated?Take={request.Take}&Skip={request.Skip}");

            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetAttendanceDTO>();
        }

        public async Task<PaginatedTableResponse<GetAttendanceDTO>> SearchMonthlyAttendance(GetPaginatedDTO request)
        {
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetAttendanceDTO>>($"api/attendance/search-monthly-attendance?SearchValue={Uri.EscapeDataString(request.SearchValue ?? string.Empty)}");

            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetAttendanceDTO>();
        }


        public async Task<PaginatedTableResponse<GetAttendanceDTO>> GetAllYearlyAttendancePaginated(GetPaginatedDTO request)
        {
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetAttendanceDTO>>($"api/attendance/all-yearly-attendance-paginated?Take={request.Take}&Skip={request.Skip}");

            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetAttendanceDTO>();
        }

        public async Task<PaginatedTableResponse<GetAttendanceDTO>> SearchYearlyAttendance(GetPaginatedDTO request)
        {
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetAttendanceDTO>>($"api/attendance/search-yearly-attendance?SearchValue={Uri.EscapeDataString(request.SearchValue ?? string.Empty)}");

            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetAttendanceDTO>();
        }

        public async Task<PaginatedTableResponse<GetAttendanceDTO>> GetAllAttendancePaginated(GetPaginatedDTO request)
        {
            // Unlike the other list calls, this one also sends EmployeeName and the
            // AttendanceDateStart and AttendanceDateEnd range, interpolated in their default
            // string form and without the escaping the search calls apply to SearchValue.
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetAttendanceDTO>>($"api/attendance/all-attendance-paginated?Take={request.Take}&Skip={request.Skip}&EmployeeName={request.EmployeeName}&AttendanceDateStart={request.AttendanceDateStart}&AttendanceDateEnd={request.AttendanceDateEnd}");

            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetAttendanceDTO>();
        }

        public async Task<PaginatedTableResponse<GetAttendanceDTO>> SearchAllAttendance(GetPaginatedDTO request)
        {
            // Sends only SearchValue; the EmployeeName and date range used by
            // GetAllAttendancePaginated are not part of this query.
            var response = await _http.GetFromJsonAsync<PaginatedTableResponse<GetAttendanceDTO>>($"api/attendance/search-all-attendance?SearchValue={Uri.EscapeDataString(request.SearchValue ?? string.Empty)}");

            if (response != null)
            {
                return response;
            }

            return new PaginatedTableResponse<GetAttendanceDTO>();
        }


    }
}
