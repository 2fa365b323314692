/*
 * Renders the invoice row of the dashboard as a MudGrid with four StatusCard components, one each
 * for today, the week, the month and the year. Each card gets the fixed title "Invoice", a period
 * label, an icon given as inline SVG markup, and the matching DashboardCardResponse parameter from
 * the parent. No data is fetched and no state is kept here. Whatever the parent passes flows
 * straight into the cards on every render, and no card is given a click handler.
 */
using PelriRa.Client.Services.ClientDashboardService;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Components.Dashboard.CardContainer.Franchiser
{
    public class FInvoiceContainer : ComponentBase
    {
        [Inject] private IClientDashboardService ClientDashboardService { get; set; }

        /// <summary>
        /// Each total defaults to an empty response, so a card still has a non-null Value when the
        /// parent leaves that parameter unset.
        /// </summary>
        [Parameter] public DashboardCardResponse TodayInvoiceTotal { get; set; } = new();
        [Parameter] public DashboardCardResponse WeeklyInvoiceTotal { get; set; } = new();
        [Parameter] public DashboardCardResponse MonthlyInvoiceTotal { get; set; } = new();
        [Parameter] public DashboardCardResponse YearlyInvoiceTotal { get; set; } = new();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed for each source position so the renderer can match old
            // and new trees while diffing. Gaps are harmless, but a number must not be reused for
            // a different call.
            builder.OpenComponent<MudGrid>(0);
            // All four cards sit inside one grid fragment, so they appear in the order written:
            // today, weekly, monthly, yearly.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<StatusCard>(2);
                grid.AddComponentParameter(3, "Title", "Invoice");
                grid.AddComponentParameter(4, "Date", "Today");
                // The icon is inner SVG markup passed as plain text, and the card hands it to
                // MudIcon unchanged.
                grid.AddComponentParameter(5, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 3h-1V1h-2v2H7V1H5v2H4c-1.1 0-2 .9-2 2v16c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm0 18H4V10h16v11zm0-13H4V5h16v3z\"/>");
                grid.AddComponentParameter(6, "Value", TodayInvoiceTotal);
                grid.CloseComponent();

                grid.OpenComponent<StatusCard>(8);
                grid.AddComponentParameter(9, "Title", "Invoice");
                grid.AddComponentParameter(10, "Date", "Weekly");
                grid.AddComponentParameter(11, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 3h-1V1h-2v2H8V1H6v2H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm0 16H5V9h14v10zm0-12H5V5h14v2zM7 11h5v5H7z\"/>");
                grid.AddComponentParameter(12, "Value", WeeklyInvoiceTotal);
                grid.CloseComponent();

                grid.OpenComponent<StatusCard>(14);
                grid.AddComponentParameter(15, "Title", "Invoice");
                grid.AddComponentParameter(16, "Date", "Monthly");
                grid.AddComponentParameter(17, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M7 11h2v2H7v-2zm14-5v14c0 1.1-.9 2-2 2H5c-1.11 0-2-.9-2-2l.01-14c0-1.1.88-2 1.99-2h1V2h2v2h8V2h2v2h1c1.1 0 2 .9 2 2zM5 8h14V6H5v2zm14 12V10H5v10h14zm-4-7h2v-2h-2v2zm-4 0h2v-2h-2v2z\"/>");
                grid.AddComponentParameter(18, "Value", MonthlyInvoiceTotal);
                grid.CloseComponent();

                grid.OpenComponent<StatusCard>(20);
                grid.AddComponentParameter(21, "Title", "Invoice");
                grid.AddComponentParameter(22, "Date", "Yearly");
                grid.AddComponentParameter(23, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M19,8H5V6h14V8z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18 h-2v-2h2V18z\"/></g>");
                grid.AddComponentParameter(24, "Value", YearlyInvoiceTotal);
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
