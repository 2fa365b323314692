// Part of the stand-in for the missing backend.
namespace PelriRa.Server.Endpoints;

public static class MenuItemEndpoints
{
    public static void MapMenuItemEndpoints(this WebApplication app)
    {
    }
}
