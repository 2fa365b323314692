// Part of the stand-in for the missing backend: warehouse attendance (time in, lunch, time out,
// with photos), its lists by period, and the names of the staff who take attendance.
using System.Globalization;
using PelriRa.Shared.DTOs.AttendanceDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Attendance;
using PelriRa.Shared.Response;

namespace PelriRa.Server.Endpoints;

public static class AttendanceEndpoints
{
    public static void MapAttendanceEndpoints(this WebApplication app)
    {
        app.MapPost("api/attendance/credential-validation", (WarehouseAttendanceDTO request, Store store) =>
        {
            lock (store.Gate)
            {
                var account = store.FindByAttendancePin(request.Email, request.Pin);
                if (account == null) return new CredValidationDTO();
                return new CredValidationDTO { IsValid = true, FullName = account.FullName, CurrentState = store.TodaysAttendance(account.Id)?.CurrentState };
            }
        });

        // 0 when the credentials are wrong, the state is not time in, or the employee has already
        // timed in today.
        app.MapPost("api/attendance/user-time-in", (WarehouseAttendanceDTO request, Store store) =>
        {
            lock (store.Gate)
            {
                var account = store.FindByAttendancePin(request.Email, request.Pin);
                if (account == null || request.AttendanceState != AttendanceState.TimeIn || store.TodaysAttendance(account.Id) != null) return 0;

                var now = AttendanceRecord.Now();
                var record = new AttendanceRecord
                {
                    Id = Store.NextId(store.Attendances, record => record.Id),
                    UserId = account.Id,
                    AttendanceDate = now.Date,
                    TimeIn = now,
                    TimeInImage = request.ImageUrl ?? "",
                    TimeOutImage = ""
                };
                store.Attendances.Add(record);
                return record.Id;
            }
        });

        // The day runs time in, lunch in, lunch out, time out; lunch may be skipped, but a started
        // lunch must end before time out. 0 for a step out of that order.
        app.MapPut("api/attendance/user-update-state", (WarehouseAttendanceDTO request, Store store) =>
        {
            lock (store.Gate)
            {
                var account = store.FindByAttendancePin(request.Email, request.Pin);
                var record = account == null ? null : store.TodaysAttendance(account.Id);
                if (record == null) return 0;

                var allowed = (record.CurrentState, request.AttendanceState) switch
                {
                    (AttendanceState.TimeIn, AttendanceState.LunchIn) => true,
                    (AttendanceState.LunchIn, AttendanceState.LunchOut) => true,
                    (AttendanceState.TimeIn, AttendanceState.TimeOut) => true,
                    (AttendanceState.LunchOut, AttendanceState.TimeOut) => true,
                    _ => false
                };
                if (!allowed) return 0;

                var now = AttendanceRecord.Now();
                switch (request.AttendanceState)
                {
                    case AttendanceState.LunchIn: record.LunchIn = now; break;
                    case AttendanceState.LunchOut: record.LunchOut = now; break;
                    default:
                        record.TimeOut = now;
                        record.TimeOutImage = request.ImageUrl ?? "";
                        break;
                }
                return record.Id;
            }
        });

        // Each time is set on the record's own date; an empty time clears it.
        app.MapPut("api/attendance/edit-attendance", (EditAttendanceDTO request, Store store) =>
        {
            lock (store.Gate)
            {
                var record = store.Attendances.FirstOrDefault(record => record.Id == request.AttendanceId);
                if (record == null) return 0;
                record.TimeIn = record.OnDay(request.TimeIn);
                record.TimeOut = record.OnDay(request.TimeOut);
                record.LunchIn = record.OnDay(request.LunchIn);
                record.LunchOut = record.OnDay(request.LunchOut);
                return record.Id;
            }
        });

        app.MapGet("api/attendance/attendance-image/{id:int}", (int id, Store store) =>
        {
            lock (store.Gate)
            {
                var record = store.Attendances.FirstOrDefault(record => record.Id == id);
                return record == null ? Results.NotFound() : Results.Ok(new WarehouseAttendance { TimeInImage = record.TimeInImage ?? "", TimeOutImage = record.TimeOutImage ?? "" });
            }
        });

        app.MapGet("api/attendance/single-attendance/{id:int}", (int id, Store store) =>
        {
            lock (store.Gate)
            {
                var record = store.Attendances.FirstOrDefault(record => record.Id == id);
                return record == null ? Results.NotFound() : Results.Ok(record.ToDTO(store.AttendanceName(record)));
            }
        });

        foreach (var (period, from) in Periods)
        {
            app.MapGet($"api/attendance/all-{period}-attendance-paginated", (int? take, int? skip, Store store) =>
                Page(store, record => record.AttendanceDate.Date >= from(), take, skip));

            app.MapGet($"api/attendance/search-{period}-attendance", (string searchValue, Store store) =>
                Search(store, record => record.AttendanceDate.Date >= from(), searchValue));
        }

        app.MapGet("api/attendance/all-attendance-paginated", (int? take, int? skip, string employeeName, string attendanceDateStart, string attendanceDateEnd, Store store) =>
        {
            var start = ParseDate(attendanceDateStart);
            var end = ParseDate(attendanceDateEnd);
            lock (store.Gate)
            {
                return Page(store, record =>
                    (string.IsNullOrEmpty(employeeName) || string.Equals(store.AttendanceName(record), employeeName, StringComparison.OrdinalIgnoreCase)) &&
                    (start == null || record.AttendanceDate.Date >= start.Value.Date) &&
                    (end == null || record.AttendanceDate.Date <= end.Value.Date), take, skip);
            }
        });

        app.MapGet("api/attendance/search-all-attendance", (string searchValue, Store store) =>
            Search(store, record => true, searchValue));

        // Full names of the staff who take attendance (those with an attendance PIN), in the form
        // the attendance lists show.
        app.MapGet("api/masteruser/all-employee-name", (Store store) =>
        {
            lock (store.Gate)
            {
                return store.Users.Where(user => !string.IsNullOrEmpty(user.Details.AttendancePin)).Select(user => user.FullName).OrderBy(name => name).ToList();
            }
        });
    }

    /// <summary>
    /// Each period runs from its first day to now: today, this week (from Monday), this month,
    /// this year.
    /// </summary>
    private static readonly (string, Func<DateTime>)[] Periods =
    {
        ("daily", () => AttendanceRecord.Now().Date),
        ("weekly", () => AttendanceRecord.Now().Date.AddDays(-(((int)AttendanceRecord.Now().DayOfWeek + 6) % 7))),
        ("monthly", () => new DateTime(AttendanceRecord.Now().Year, AttendanceRecord.Now().Month, 1)),
        ("yearly", () => new DateTime(AttendanceRecord.Now().Year, 1, 1)),
    };

    private static IEnumerable<AttendanceRecord> Ordered(Store store, Func<AttendanceRecord, bool> match) =>
        store.Attendances.Where(match).OrderByDescending(record => record.AttendanceDate).ThenBy(record => store.AttendanceName(record));

    private static PaginatedTableResponse<GetAttendanceDTO> Page(Store store, Func<AttendanceRecord, bool> match, int? take, int? skip)
    {
        lock (store.Gate) return Store.Page(Ordered(store, match).Select(record => record.ToDTO(store.AttendanceName(record))), skip, take);
    }

    private static PaginatedTableResponse<GetAttendanceDTO> Search(Store store, Func<AttendanceRecord, bool> match, string text)
    {
        lock (store.Gate)
        {
            var matches = Ordered(store, match)
                .Where(record => store.AttendanceName(record).Contains((text ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                .Select(record => record.ToDTO(store.AttendanceName(record))).ToList();
            return new() { Count = matches.Count, ResponseData = matches };
        }
    }

    /// <summary>
    /// The client sends the dates as its culture writes them, unescaped.
    /// </summary>
    private static DateTime? ParseDate(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        foreach (var culture in new[] { CultureInfo.InvariantCulture, CultureInfo.GetCultureInfo("en-US"), CultureInfo.CurrentCulture })
        {
            if (DateTime.TryParse(text, culture, DateTimeStyles.None, out var date)) return date;
        }
        return null;
    }
}
