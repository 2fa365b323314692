// Part of the stand-in for the missing backend.
namespace PelriRa.Server.Endpoints;

public static class AnnouncementEndpoints
{
    public static void MapAnnouncementEndpoints(this WebApplication app)
    {
    }
}
