// Part of the stand-in for the missing backend.
namespace PelriRa.Server.Endpoints;

public static class OrderEndpoints
{
    public static void MapOrderEndpoints(this WebApplication app)
    {
    }
}
