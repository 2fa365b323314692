// Part of the stand-in for the missing backend.
namespace PelriRa.Server.Endpoints;

public static class DashboardEndpoints
{
    public static void MapDashboardEndpoints(this WebApplication app)
    {
    }
}
