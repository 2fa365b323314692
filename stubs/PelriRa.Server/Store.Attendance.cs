// Part of the stand-in for the missing backend: the attendance records of the warehouse staff.
using System.Text.Json.Serialization;
using PelriRa.Shared.DTOs.AttendanceDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Attendance;

namespace PelriRa.Server;

public partial class Store
{
    public List<AttendanceRecord> Attendances { get; set; } = new();

    /// <summary>
    /// The user whose email and attendance PIN both match, or null.
    /// </summary>
    public Account FindByAttendancePin(string email, string pin)
    {
        var account = FindUser(email);
        return account != null && account.Details.User.IsActive && !string.IsNullOrEmpty(account.Details.AttendancePin) && account.Details.AttendancePin == pin ? account : null;
    }

    public AttendanceRecord TodaysAttendance(Guid userId) =>
        Attendances.FirstOrDefault(record => record.UserId == userId && record.AttendanceDate.Date == AttendanceRecord.Now().Date);

    public string AttendanceName(AttendanceRecord record) =>
        Users.FirstOrDefault(user => user.Id == record.UserId)?.FullName ?? "";
}

/// <summary>
/// One employee's day: time in, lunch in (start of the break), lunch out (end of the break), time
/// out, with the photos taken at time in and time out.
/// </summary>
public class AttendanceRecord : WarehouseAttendance, IJsonOnDeserialized
{
    public int Id { get; set; }
    public Guid UserId { get; set; }
    public DateTime AttendanceDate { get; set; }
    public DateTime? TimeIn { get; set; }
    public DateTime? TimeOut { get; set; }
    public DateTime? LunchIn { get; set; }
    public DateTime? LunchOut { get; set; }

    /// <summary>
    /// Seeded records give the number of days before the server's start; their times keep only
    /// the time of day.
    /// </summary>
    public int? DaysAgo { get; set; }

    /// <summary>
    /// Times carry no zone, so the client shows them as they were taken.
    /// </summary>
    public static DateTime Now() => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);

    /// <summary>
    /// The last step of the day so far, or null before time in.
    /// </summary>
    [JsonIgnore]
    public AttendanceState? CurrentState =>
        TimeOut != null ? AttendanceState.TimeOut :
        LunchOut != null ? AttendanceState.LunchOut :
        LunchIn != null ? AttendanceState.LunchIn :
        TimeIn != null ? AttendanceState.TimeIn : null;

    public void OnDeserialized()
    {
        TimeInImage ??= "";
        TimeOutImage ??= "";
        if (DaysAgo == null) return;
        AttendanceDate = Now().Date.AddDays(-DaysAgo.Value);
        TimeIn = OnDay(TimeIn);
        TimeOut = OnDay(TimeOut);
        LunchIn = OnDay(LunchIn);
        LunchOut = OnDay(LunchOut);
    }

    /// <summary>
    /// The same time of day on the record's date; null stays null.
    /// </summary>
    public DateTime? OnDay(DateTime? time) => time == null ? null : AttendanceDate.Date + time.Value.TimeOfDay;

    public DateTime? OnDay(TimeSpan? time) => time == null ? null : AttendanceDate.Date + time.Value;

    public GetAttendanceDTO ToDTO(string fullName) => new()
    {
        Id = Id,
        FullName = fullName,
        AttendanceDate = AttendanceDate,
        TimeInImageURL = TimeInImage ?? "",
        TimeOutImageURL = TimeOutImage ?? "",
        TimeIn = TimeIn,
        TimeOut = TimeOut,
        LunchIn = LunchIn,
        LunchOut = LunchOut
    };
}
