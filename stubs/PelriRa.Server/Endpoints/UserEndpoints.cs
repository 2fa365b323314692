// Part of the stand-in for the missing backend.
namespace PelriRa.Server.Endpoints;

public static class UserEndpoints
{
    public static void MapUserEndpoints(this WebApplication app)
    {
    }
}
