/*
 * Shows a sales summary for one branch over a chosen period. On initialisation it fetches session
 * details for branchName and dateStatus from the branch session service. A progress bar is shown
 * until that call returns, and then a DashboardSales panel is rendered with a title named after
 * the period. The fetch happens once per component instance, so later changes to the parameters do
 * not trigger a reload.
 */
using PelriRa.Client.Components.Dialog.SalesReport;
using PelriRa.Client.Components.Progress;
using PelriRa.Client.Services.ClientBranchSessionService;
using PelriRa.Shared.DTOs.BranchSessionDTO;
using PelriRa.Shared.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace PelriRa.Client.Components.Dialog
{
    public class SalesReportDialog : ComponentBase
    {
        [Inject] private IJSRuntime JavaScript { get; set; }
        [Inject] private IClientBranchSessionService ClientBranchSessionService { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Parameter] public string branchName {  get; set; }
        [Parameter] public DateStatus? dateStatus { get; set; }

        private bool loadingProgress = true;
        private GetBranchSessionDTO sessionDTO = new GetBranchSessionDTO();

        /// <summary>
        /// ComponentBase renders once when this await yields and again when the task completes, so
        /// loadingProgress decides which of those two renders shows the progress bar.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            loadingProgress = true;
            sessionDTO = await ClientBranchSessionService.GetSessionDetails(branchName, dateStatus);
            loadingProgress = false;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The style block is emitted before the loading check, so it is present both while
            // loading and once the panel appears.
            builder.AddMarkupContent(0, "<style>\n    .order-text {\n        font-family: 'Poppins' !important;\n        font-weight: 400 !important;\n        letter-spacing: -.2px !important;\n        font-size: 14px !important;\n        color: #4E5E78 !important;\n        text-transform: uppercase !important;\n    }\n</style>");

            if (loadingProgress)
            {
                builder.OpenComponent<ProgressBar>(1);
                builder.CloseComponent();
                // Returning here keeps the dashboard from rendering with the initial empty
                // sessionDTO.
                return;
            }

            // Each period maps to the same panel with a different title; for example, Weekly
            // yields DashboardSales titled WEEKLY. A null dateStatus or any other value renders
            // nothing after the style block.
            if (dateStatus == DateStatus.Today)
            {
                builder.OpenComponent<DashboardSales>(2);
                builder.AddComponentParameter(3, "sessionDTO", sessionDTO);
                builder.AddComponentParameter(4, "title", "TODAY");
                builder.CloseComponent();
            }
            else if (dateStatus == DateStatus.Weekly)
            {
                builder.OpenComponent<DashboardSales>(5);
                builder.AddComponentParameter(6, "sessionDTO", sessionDTO);
                builder.AddComponentParameter(7, "title", "WEEKLY");
                builder.CloseComponent();
            }
            else if (dateStatus == DateStatus.Monthly)
            {
                builder.OpenComponent<DashboardSales>(8);
                builder.AddComponentParameter(9, "sessionDTO", sessionDTO);
                builder.AddComponentParameter(10, "title", "MONTHLY");
                builder.CloseComponent();
            }
            else if (dateStatus == DateStatus.Yearly)
            {
                builder.OpenComponent<DashboardSales>(11);
                builder.AddComponentParameter(12, "sessionDTO", sessionDTO);
                builder.AddComponentParameter(13, "title", "YEARLY");
                builder.CloseComponent();
            }
        }
    }
}
