// Part of the stand-in for the missing backend.
namespace PelriRa.Server.Endpoints;

public static class PosDiscountEndpoints
{
    public static void MapPosDiscountEndpoints(this WebApplication app)
    {
    }
}
