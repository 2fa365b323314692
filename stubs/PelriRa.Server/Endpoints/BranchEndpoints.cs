// Part of the stand-in for the missing backend.
namespace PelriRa.Server.Endpoints;

public static class BranchEndpoints
{
    public static void MapBranchEndpoints(this WebApplication app)
    {
    }
}
