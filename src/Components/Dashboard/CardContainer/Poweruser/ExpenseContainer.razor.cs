/*
 * Shows four expense cards in a MudGrid, one StatusCard each for today, the week, the month and
 * the year. The four DashboardCardResponse fields start as empty objects, so the first render
 * already has a value for every card. OnInitializedAsync then replaces each field with a result
 * from the injected dashboard service, and Blazor renders again with the fetched values.
 * BuildRenderTree only reads the fields, and AddStatusCard turns each one into a card.
 */
using PelriRa.Client.Services.ClientDashboardService;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Components.Dashboard.CardContainer.Poweruser;

public class ExpenseContainer : ComponentBase
{
    /// <summary>
    /// SVG markup for each period's card, passed unchanged to the StatusCard Icon parameter.
    /// </summary>
    private const string TodayIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 3h-1V1h-2v2H7V1H5v2H4c-1.1 0-2 .9-2 2v16c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm0 18H4V10h16v11zm0-13H4V5h16v3z\"/>";
    private const string WeeklyIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 3h-1V1h-2v2H8V1H6v2H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm0 16H5V9h14v10zm0-12H5V5h14v2zM7 11h5v5H7z\"/>";
    private const string MonthlyIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M7 11h2v2H7v-2zm14-5v14c0 1.1-.9 2-2 2H5c-1.11 0-2-.9-2-2l.01-14c0-1.1.88-2 1.99-2h1V2h2v2h8V2h2v2h1c1.1 0 2 .9 2 2zM5 8h14V6H5v2zm14 12V10H5v10h14zm-4-7h2v-2h-2v2zm-4 0h2v-2h-2v2z\"/>";
    private const string YearlyIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M19,8H5V6h14V8z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18 h-2v-2h2V18z\"/></g>";

    [Inject] IClientDashboardService ClientDashboardService { get; set; }

    /// <summary>
    /// Starts as an empty object rather than null, so the render before the service answers still
    /// has something to pass as the card's Value.
    /// </summary>
    private DashboardCardResponse TodayExpenseTotal = new DashboardCardResponse();

    private DashboardCardResponse WeeklyExpenseTotal = new DashboardCardResponse();

    private DashboardCardResponse MonthlyExpenseTotal = new DashboardCardResponse();

    private DashboardCardResponse YearlyExpenseTotal = new DashboardCardResponse();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "data-aos", "fade-up");
        // The grid's content is a fragment in which each card gets its own sequence number from 3
        // to 6. This lets the renderer match the same card across renders.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
        {
            AddStatusCard(grid, 3, "Today", TodayIcon, TodayExpenseTotal);
            AddStatusCard(grid, 4, "Weekly", WeeklyIcon, WeeklyExpenseTotal);
            AddStatusCard(grid, 5, "Monthly", MonthlyIcon, MonthlyExpenseTotal);
            AddStatusCard(grid, 6, "Yearly", YearlyIcon, YearlyExpenseTotal);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The region gives each call its own sequence space, so the inner numbers 0 to 4 can repeat
    /// across all four cards. Only the region's sequence, passed in by the caller, has to differ
    /// between them.
    /// </summary>
    private static void AddStatusCard(RenderTreeBuilder builder, int sequence, string date, string icon, DashboardCardResponse value)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<StatusCard>(0);
        builder.AddComponentParameter(1, "Title", "Expense");
        builder.AddComponentParameter(2, "Date", date);
        builder.AddComponentParameter(3, "Icon", icon);
        builder.AddComponentParameter(4, "Value", value);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The four requests run one after another, each awaited before the next starts. If one throws,
    /// the fields after it keep their empty defaults.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        TodayExpenseTotal = await ClientDashboardService.GetTodayExpenseTotal();

        WeeklyExpenseTotal = await ClientDashboardService.GetWeeklyExpenseTotal();

        MonthlyExpenseTotal = await ClientDashboardService.GetMonthlyExpenseTotal();

        YearlyExpenseTotal = await ClientDashboardService.GetYearlyExpenseTotal();
    }
}
