// Part of the stand-in for the missing backend.
namespace PelriRa.Server.Endpoints;

public static class MasterLocationEndpoints
{
    public static void MapMasterLocationEndpoints(this WebApplication app)
    {
    }
}
