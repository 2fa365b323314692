// Part of the stand-in for the missing backend.
namespace PelriRa.Server.Endpoints;

public static class ExpenseEndpoints
{
    public static void MapExpenseEndpoints(this WebApplication app)
    {
    }
}
