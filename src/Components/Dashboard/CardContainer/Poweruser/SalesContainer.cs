/*
 * Builds the power-user sales row. On initialisation it asks the injected dashboard service for
 * four sales totals, one each for today, the week, the month and the year. It then shows them as
 * four SalesCard components. Each card's click calls ShowSession with its own DateStatus, which
 * flips the visible flag and records the chosen period. The following render passes that period
 * and branchName to a SalesReportDialog hosted in a MudDialog bound to visible. When the dialog
 * closes itself, VisibleChanged writes the flag back, so this component and the dialog agree on
 * whether it is open.
 */
using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Services.ClientDashboardService;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Components.Dashboard.CardContainer.Poweruser
{
    public class SalesContainer : ComponentBase
    {
        [Inject] private IClientDashboardService ClientDashboardService { get; set; }

        /// <summary>
        /// "0.00" is what the cards show until the service calls finish. Blazor renders once at the
        /// first incomplete await in OnInitializedAsync and again when the method completes.
        /// </summary>
        [Parameter] public string TodaySalesTotal { get; set; } = "0.00";
        [Parameter] public string WeeklySalesTotal { get; set; } = "0.00";
        [Parameter] public string MonthlySalesTotal { get; set; } = "0.00";
        [Parameter] public string YearlySalesTotal { get; set; } = "0.00";

        /// <summary>
        /// Forwarded unchanged to SalesReportDialog; this component does not read it otherwise.
        /// </summary>
        [Parameter] public string branchName {  get; set; }

        /// <summary>
        /// Null until a card is clicked. It is then set to that card's period and forwarded to the
        /// report dialog.
        /// </summary>
        private DateStatus? dateStatus;

        /// <summary>
        /// The four requests run one after another, each awaited before the next starts. If one
        /// throws, the totals after it keep their previous values.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            TodaySalesTotal = await ClientDashboardService.GetTodaySales();
            WeeklySalesTotal = await ClientDashboardService.GetWeeklySales();
            MonthlySalesTotal = await ClientDashboardService.GetMonthlySales();
            YearlySalesTotal = await ClientDashboardService.GetYearlySales();
        }

        /// <summary>
        /// Bound to the dialog's Visible; the VisibleChanged callback writes it back when the
        /// dialog closes itself.
        /// </summary>
        private bool visible;
        /// <summary>
        /// The dialog spans the extra-large width at the top centre and has its own close button.
        /// Closing through that button raises VisibleChanged.
        /// </summary>
        private DialogOptions dialogOptions = new()
        {
            MaxWidth = MaxWidth.ExtraLarge,
            FullWidth = true,
            Position = DialogPosition.TopCenter,
            CloseButton = true
        };

        private void OpenDialog()
        {
            visible = true;
        }

        /// <summary>
        /// This toggles visible rather than setting it, so a call while the dialog is open would
        /// close it. The period is stored either way. Because the callback is created with this
        /// component as receiver, Blazor re-renders it after the call, and that re-render shows or
        /// hides the dialog.
        /// </summary>
        private void ShowSession(DateStatus status)
        {
            visible = !visible;
            dateStatus = status;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddComponentParameter(1, "data-aos", "fade-up");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<SalesCard>(3);
                grid.AddComponentParameter(4, "Title", "Sales");
                grid.AddComponentParameter(5, "Date", "Today");
                grid.AddComponentParameter(6, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 3h-1V1h-2v2H7V1H5v2H4c-1.1 0-2 .9-2 2v16c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm0 18H4V10h16v11zm0-13H4V5h16v3z\"/>");
                grid.AddComponentParameter(7, "Value", TodaySalesTotal);
                // Each card's callback captures a fixed DateStatus, so the dialog learns which
                // period was clicked. For example, the weekly card passes DateStatus.Weekly.
                grid.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create(this, () => ShowSession(DateStatus.Today)));
                grid.CloseComponent();

                grid.OpenComponent<SalesCard>(10);
                grid.AddComponentParameter(11, "Title", "Sales");
                grid.AddComponentParameter(12, "Date", "Weekly");
                grid.AddComponentParameter(13, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 3h-1V1h-2v2H8V1H6v2H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm0 16H5V9h14v10zm0-12H5V5h14v2zM7 11h5v5H7z\"/>");
                grid.AddComponentParameter(14, "Value", WeeklySalesTotal);
                grid.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create(this, () => ShowSession(DateStatus.Weekly)));
                grid.CloseComponent();

                grid.OpenComponent<SalesCard>(17);
                grid.AddComponentParameter(18, "Title", "Sales");
                grid.AddComponentParameter(19, "Date", "Monthly");
                grid.AddComponentParameter(20, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M7 11h2v2H7v-2zm14-5v14c0 1.1-.9 2-2 2H5c-1.11 0-2-.9-2-2l.01-14c0-1.1.88-2 1.99-2h1V2h2v2h8V2h2v2h1c1.1 0 2 .9 2 2zM5 8h14V6H5v2zm14 12V10H5v10h14zm-4-7h2v-2h-2v2zm-4 0h2v-2h-2v2z\"/>");
                grid.AddComponentParameter(21, "Value", MonthlySalesTotal);
                grid.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create(this, () => ShowSession(DateStatus.Monthly)));
                grid.CloseComponent();

                grid.OpenComponent<SalesCard>(24);
                grid.AddComponentParameter(25, "Title", "Sales");
                grid.AddComponentParameter(26, "Date", "Yearly");
                grid.AddComponentParameter(27, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M19,8H5V6h14V8z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18 h-2v-2h2V18z\"/></g>");
                grid.AddComponentParameter(28, "Value", YearlySalesTotal);
                grid.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create(this, () => ShowSession(DateStatus.Yearly)));
                grid.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudDialog>(31);
            builder.AddComponentParameter(32, "Options", dialogOptions);
            builder.AddComponentParameter(33, "Style", "overflow-y: auto!important;");
            // Visible and VisibleChanged together form a two-way binding on the private visible
            // field.
            builder.AddComponentParameter(34, "Visible", visible);
            // When the dialog closes itself, this writes the new state back. Without it, visible
            // would stay true and the next ShowSession would flip it to false instead of reopening
            // the dialog.
            builder.AddComponentParameter(35, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { visible = value; }));
            builder.AddAttribute(36, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<SalesReportDialog>(37);
                // The parameter names must match SalesReportDialog's own parameter names, because
                // they are passed as strings.
                content.AddComponentParameter(38, "dateStatus", dateStatus);
                content.AddComponentParameter(39, "branchName", branchName);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
