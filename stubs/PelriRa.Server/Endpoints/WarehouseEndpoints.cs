// Part of the stand-in for the missing backend.
namespace PelriRa.Server.Endpoints;

public static class WarehouseEndpoints
{
    public static void MapWarehouseEndpoints(this WebApplication app)
    {
    }
}
