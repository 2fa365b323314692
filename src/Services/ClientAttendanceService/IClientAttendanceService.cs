/*
 * Declares the attendance operations that ClientAttendanceService carries out over HTTP. The three
 * int-returning write methods give 0 when the call fails or the server returns 0, and the two
 * single-record readers give null on 404.
 */
using System.Threading.Tasks;
using PelriRa.Shared.DTOs.AttendanceDTO;
using PelriRa.Shared.Models.Attendance;
using PelriRa.Shared.Response;

namespace PelriRa.Client.Services.ClientAttendanceService
{
    public interface IClientAttendanceService
    {

        Task<int> UserTimeIn(WarehouseAttendanceDTO payload);
        Task<int> UpdateUserState(WarehouseAttendanceDTO payload);
        Task<int> EditAttendance(EditAttendanceDTO payload);
        Task<WarehouseAttendance> GetAttendanceImage(int id);
        Task<GetAttendanceDTO> GetSingleAttendance(int id);
        /// <summary>
        /// The returned DTO is non-null once the call completes; a non-success status throws
        /// instead.
        /// </summary>
        Task<CredValidationDTO> CredentialValidation(string email, string pin);
        /// <summary>
        /// Each list method pairs with a Search counterpart that sends only SearchValue from the
        /// same GetPaginatedDTO.
        /// </summary>
        Task<PaginatedTableResponse<GetAttendanceDTO>> GetAllDailyAttendancePaginated(GetPaginatedDTO request);
        Task<PaginatedTableResponse<GetAttendanceDTO>> SearchDailyAttendance(GetPaginatedDTO request);
        Task<PaginatedTableResponse<GetAttendanceDTO>> GetAllWeeklyAttendancePaginated(GetPaginatedDTO request);
        Task<PaginatedTableResponse<GetAttendanceDTO>> SearchWeeklyAttendance(GetPaginatedDTO request);
        Task<PaginatedTableResponse<GetAttendanceDTO>> GetAllMonthlyAttendancePaginated(GetPaginatedDTO request);
        Task<PaginatedTableResponse<GetAttendanceDTO>> SearchMonthlyAttendance(GetPaginatedDTO request);
        Task<PaginatedTableResponse<GetAttendanceDTO>> GetAllYearlyAttendancePaginated(GetPaginatedDTO request);
        Task<PaginatedTableResponse<GetAttendanceDTO>> SearchYearlyAttendance(GetPaginatedDTO request);
        Task<PaginatedTableResponse<GetAttendanceDTO>> GetAllAttendancePaginated(GetPaginatedDTO request);
        Task<PaginatedTableResponse<GetAttendanceDTO>> SearchAllAttendance(GetPaginatedDTO request);
    }
}
