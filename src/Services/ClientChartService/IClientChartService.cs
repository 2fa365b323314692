using PelriRa.Shared.Response;

namespace PelriRa.Client.Services.ClientChartService;

/// <summary>
/// Declares two chart queries that return net figures as nested string collections.
/// </summary>
public interface IClientChartService
{
    Task<ChartResponse<string[][]>> QuarterlyNet();

    Task<ChartResponse<List<List<string>>>> YearlyNetByMonth();
}
