// Part of the stand-in for the missing backend.
namespace PelriRa.Server.Endpoints;

public static class ProductEndpoints
{
    public static void MapProductEndpoints(this WebApplication app)
    {
    }
}
