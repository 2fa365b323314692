// Part of the stand-in for the missing backend.
namespace PelriRa.Server.Endpoints;

public static class AttendanceEndpoints
{
    public static void MapAttendanceEndpoints(this WebApplication app)
    {
    }
}
