/*
 * Holds four sales totals and a branch name supplied by the parent component, and tracks which
 * date period's session dialog is open. OpenDialog and ShowSession share the visible flag:
 * OpenDialog only sets it, while ShowSession flips it and records the chosen DateStatus.
 */
using Microsoft.AspNetCore.Components;
using PelriRa.Shared.Response;
using PelriRa.Client.Services.ClientDashboardService;
using PelriRa.Client.Components.Dialog;
using MudBlazor;
using PelriRa.Shared.Enums;

namespace PelriRa.Client.Components.Dashboard.CardContainer.Franchiser
{
    public partial class FSalesContainer
    {
        private const string TodayIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 3h-1V1h-2v2H7V1H5v2H4c-1.1 0-2 .9-2 2v16c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm0 18H4V10h16v11zm0-13H4V5h16v3z\"/>";

        private const string WeeklyIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 3h-1V1h-2v2H8V1H6v2H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm0 16H5V9h14v10zm0-12H5V5h14v2zM7 11h5v5H7z\"/>";

        private const string MonthlyIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M7 11h2v2H7v-2zm14-5v14c0 1.1-.9 2-2 2H5c-1.11 0-2-.9-2-2l.01-14c0-1.1.88-2 1.99-2h1V2h2v2h8V2h2v2h1c1.1 0 2 .9 2 2zM5 8h14V6H5v2zm14 12V10H5v10h14zm-4-7h2v-2h-2v2zm-4 0h2v-2h-2v2z\"/>";

        private const string YearlyIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M19,8H5V6h14V8z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18 h-2v-2h2V18z\"/></g>";

        [Inject]
        private IClientDashboardService ClientDashboardService { get; set; } = null!;

        /// <summary>
        /// Each total starts as an empty response, so the component has a non-null object to read
        /// before the parent passes a value.
        /// </summary>
        [Parameter]
        public DashboardCardResponse TodaySalesTotal { get; set; } = new DashboardCardResponse();

        [Parameter]
        public DashboardCardResponse WeeklySalesTotal { get; set; } = new DashboardCardResponse();

        [Parameter]
        public DashboardCardResponse MonthlySalesTotal { get; set; } = new DashboardCardResponse();

        [Parameter]
        public DashboardCardResponse YearlySalesTotal { get; set; } = new DashboardCardResponse();

        [Parameter]
        public string branchName { get; set; }

        /// <summary>
        /// These options give a large, full-width dialog pinned to the top center, with a close
        /// button.
        /// </summary>
        DialogOptions dialogOptions = new DialogOptions()
        {
            MaxWidth = MaxWidth.Large,
            FullWidth = true,
            Position = DialogPosition.TopCenter,
            CloseButton = true
        };

        /// <summary>
        /// Stays null until ShowSession first records a period, and keeps the last period after the
        /// dialog is hidden.
        /// </summary>
        private DateStatus? dateStatus = null;

        private bool visible;

        /// <summary>
        /// Sets the flag rather than toggling it, so repeated calls keep the dialog shown.
        /// </summary>
        private void OpenDialog()
        {
            visible = true;
        }

        /// <summary>
        /// The tuple assignment toggles visibility and stores the status together. From hidden,
        /// ShowSession(status) shows the dialog; calling it again hides it but still overwrites
        /// dateStatus.
        /// </summary>
        private void ShowSession(DateStatus status) => (visible, dateStatus) = (!visible, status);
    }
}
