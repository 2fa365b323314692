/*
 * Opens a small, full-width, closable MudBlazor dialog that renders SetAttendance for one
 * warehouse attendance record.
 */
using PelriRa.Client.Pages.Attendance;
using PelriRa.Shared.DTOs.AttendanceDTO;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using MudBlazor;

namespace PelriRa.Client.Components.Sidebar
{
    public partial class WHEmployeeAuthorize : ComponentBase
    {
        [Inject]
        private IDialogService DialogService { get; set; } = null!;
        /// <summary>
        /// The same instance goes to every dialog this component opens.
        /// </summary>
        WarehouseAttendanceDTO warehouseAttendanceDTO = new();
        private async Task AddAttendance()
        {
            // The key must match a SetAttendance parameter name for the value to be bound.
            var parameters = new DialogParameters {
                {"WarehouseAttendanceDTO", warehouseAttendanceDTO }
            };

            var options = new DialogOptions
            {
                MaxWidth = MaxWidth.Small,
                FullWidth = true,
                CloseButton = true,
            };
            // The title is empty; awaiting Result waits until the dialog closes, and the result is
            // ignored.
            await DialogService.Show<SetAttendance>("", parameters, options).Result;
        }
    }
}
