// Part of the stand-in for the missing backend.
namespace PelriRa.Server.Endpoints;

public static class AccountEndpoints
{
    public static void MapAccountEndpoints(this WebApplication app)
    {
    }
}
