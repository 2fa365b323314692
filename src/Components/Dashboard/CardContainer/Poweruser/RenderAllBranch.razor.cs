/*
 * Shows a branch picker to an authorized user and, after a branch is filtered, a panel of sales
 * and invoice totals for that branch. OnInitializedAsync fills branchNames for the dropdown. The
 * select writes selectedBranch, and the Filter button passes it to FilterBranch, which fetches
 * eight DashboardCardResponse values from the per-branch service and then sets RenderBranch and
 * displayBranch. BuildRenderTree reads those fields, and the results panel appears only while
 * RenderBranch is true. That panel holds FSalesContainer, FInvoiceContainer, the branch heading
 * and a Close button. Close only clears that flag, so the last totals stay in the fields until the
 * next filter replaces them.
 */
using MudBlazor;
using PelriRa.Shared.Response;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static MudBlazor.Icons;
using PelriRa.Client.Services.ClientBranchService;
using PelriRa.Client.Services.ClientMasterLocationService.PerBranch;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using PelriRa.Client.Components.Dashboard.CardContainer.Franchiser;

namespace PelriRa.Client.Components.Dashboard.CardContainer.Poweruser
{
    [Authorize]
    public class RenderAllBranch : ComponentBase
    {
        [Inject]
        private ISnackbar Snackbar { get; set; }

        [Inject]
        private IClientBranchService ClientBranchService { get; set; }

        [Inject]
        private IClientMasterPerBranchService ClientMasterPerBranchService { get; set; }

        /// <summary>
        /// Stays false until FilterBranch runs with a non-empty name, and false hides the whole
        /// results panel. CloseBranch and an empty selection both set it back to false.
        /// </summary>
        private bool RenderBranch;
        /// <summary>
        /// Bound to the dropdown and updated on every pick, but nothing is fetched until the Filter
        /// button hands it to FilterBranch.
        /// </summary>
        private string selectedBranch = string.Empty;
        /// <summary>
        /// The name shown in the results heading and passed to FSalesContainer. It is set only
        /// after a successful filter, so picking another branch in the dropdown does not relabel
        /// totals that were fetched for the previous one.
        /// </summary>
        private string displayBranch = string.Empty;
        /// <summary>
        /// Starts empty, so the first render, which happens before GetAllBranches completes, shows
        /// the disabled placeholder item instead of branch names.
        /// </summary>
        private List<string> branchNames = new List<string>();

        /// <summary>
        /// Each total starts as an empty response, so the child containers receive a non-null
        /// object even before any branch has been filtered.
        /// </summary>
        private DashboardCardResponse TodaySalesTotal = new DashboardCardResponse();
        private DashboardCardResponse WeeklySalesTotal = new DashboardCardResponse();
        private DashboardCardResponse MonthlySalesTotal = new DashboardCardResponse();
        private DashboardCardResponse YearlySalesTotal = new DashboardCardResponse();

        private DashboardCardResponse TodayInvoiceTotal = new DashboardCardResponse();
        private DashboardCardResponse WeeklyInvoiceTotal = new DashboardCardResponse();
        private DashboardCardResponse MonthlyInvoiceTotal = new DashboardCardResponse();
        private DashboardCardResponse YearlyInvoiceTotal = new DashboardCardResponse();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A plain style element is global. While this component is rendered, these rules make
            // every outlined dense input on the page white with 12px corners, not only the branch
            // select.
            builder.AddMarkupContent(0, "<style>\r\n    .mud-input.mud-input-outlined.mud-input-adorned-end {\r\n        background-color: #fff !important;\r\n        border-radius: 12px !important;\r\n    }\r\n\r\n    .mud-input > textarea.mud-input-root-outlined.mud-input-root-margin-dense, .mud-input > input.mud-input-root-outlined.mud-input-root-margin-dense, div.mud-input-slot.mud-input-root-outlined.mud-input-root-margin-dense {\r\n        background: #fff !important;\r\n        border-radius: 12px !important;\r\n    }\r\n</style>\r\n\r\n");
            builder.OpenComponent<MudText>(1);
            builder.AddComponentParameter(2, "Typo", Typo.h4);
            builder.AddComponentParameter(3, "Class", "mt-7 mb-5");
            builder.AddComponentParameter(4, "Style", "font-size: 17px!important; letter-spacing: -.2px!important");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(heading =>
            {
                heading.OpenComponent<MudImage>(6);
                heading.AddComponentParameter(7, "Style", "height:23px; width:23px;");
                heading.AddComponentParameter(8, "Class", "mb-1 mr-1");
                heading.AddComponentParameter(9, "Src", "images/form_tables_imgs/filter1.png");
                heading.CloseComponent();
                heading.AddMarkupContent(10, "\r\n    BRANCH FILTER\r\n");
            }
            ));
            builder.CloseComponent();
            builder.AddMarkupContent(11, "\r\n\r\n");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "d-flex mb-4");
            builder.OpenComponent<MudSelect<string>>(14);
            builder.AddComponentParameter(15, "Class", "mb-5");
            builder.AddComponentParameter(16, "AnchorOrigin", Origin.BottomCenter);
            builder.AddComponentParameter(17, "Margin", Margin.Dense);
            builder.AddComponentParameter(18, "Label", "Branches");
            builder.AddComponentParameter(19, "Variant", Variant.Outlined);
            builder.AddComponentParameter(20, "Value", selectedBranch);
            // Because this component is the receiver, the callback stores the pick and triggers a
            // re-render, so the Value handed back to the select matches what the user chose.
            builder.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedBranch = value));
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(items =>
                        {
                            // While branches are still loading, or when the service returns none,
                            // a single disabled item stands in so the select never opens blank.
                            if (branchNames.Count == 0)
                            {
                                items.OpenComponent<MudSelectItem<string>>(23);
                                items.AddComponentParameter(24, "Value", "YOU HAVE NO BRANCH");
                                items.AddComponentParameter(25, "Disabled", true);
                                items.CloseComponent();
                            }
                            else
                            {
                                // Every item in the loop reuses the same sequence numbers and
                                // carries no key, so Blazor matches items by position when the
                                // list changes.
                                foreach (var branch in branchNames)
                                {
                                    items.OpenComponent<MudSelectItem<string>>(26);
                                    items.AddComponentParameter(27, "Value", branch);
                                    items.AddAttribute(28, "ChildContent", (RenderFragment)(text =>
                                    {
                                        text.AddContent(29, branch);
                                    }
                                    ));
                                    items.CloseComponent();
                                }
                            }
                        }
                        ));
            builder.CloseComponent();
            builder.AddMarkupContent(30, "\r\n    ");
            builder.OpenComponent<MudTooltip>(31);
            builder.AddComponentParameter(32, "Text", "Filter");
            builder.AddComponentParameter(33, "Arrow", true);
            builder.AddAttribute(34, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<MudFab>(35);
                tooltip.AddComponentParameter(36, "Style", $"color:{Colors.Green.Lighten5}; background:{Colors.Green.Darken1}; margin-top: 4px");
                tooltip.AddComponentParameter(37, "StartIcon", Material.Filled.Search);
                tooltip.AddComponentParameter(38, "Size", Size.Small);
                tooltip.AddComponentParameter(39, "Class", "custom-button rounded ml-2");
                tooltip.AddComponentParameter(40, "DropShadow", false);
                // Reads selectedBranch at click time rather than render time, so the latest pick
                // is the one filtered. ComponentBase re-renders when the async handler first
                // yields and again when it completes, and the second render reveals the panel.
                tooltip.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => FilterBranch(selectedBranch)));
                tooltip.CloseComponent();
            }
            ));
            builder.CloseComponent();
            builder.CloseElement();
            if (RenderBranch)
            {
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "position-relative mt-16 scroll-class");
                builder.AddMarkupContent(44, "<div class=\"mt-4 mb-10\"></div>\r\n\r\n        ");
                builder.OpenComponent<FSalesContainer>(45);
                builder.AddComponentParameter(46, "TodaySalesTotal", this.TodaySalesTotal);
                builder.AddComponentParameter(47, "WeeklySalesTotal", this.WeeklySalesTotal);
                builder.AddComponentParameter(48, "MonthlySalesTotal", this.MonthlySalesTotal);
                builder.AddComponentParameter(49, "YearlySalesTotal", this.YearlySalesTotal);
                builder.AddComponentParameter(50, "branchName", this.displayBranch);
                builder.CloseComponent();
                builder.AddMarkupContent(51, "\r\n\r\n        <div class=\"mt-4 mb-8\" style=\"border-bottom: 1px solid #DAE4F3\"></div>\r\n\r\n        ");
                builder.OpenComponent<FInvoiceContainer>(52);
                builder.AddComponentParameter(53, "TodayInvoiceTotal", this.TodayInvoiceTotal);
                builder.AddComponentParameter(54, "WeeklyInvoiceTotal", this.WeeklyInvoiceTotal);
                builder.AddComponentParameter(55, "MonthlyInvoiceTotal", this.MonthlyInvoiceTotal);
                builder.AddComponentParameter(56, "YearlyInvoiceTotal", this.YearlyInvoiceTotal);
                builder.CloseComponent();
                builder.AddMarkupContent(57, "\r\n\r\n        <div class=\"mt-4 mb-8\"></div>\r\n        ");
                builder.OpenElement(58, "div");
                // The absolute offsets lift the branch heading and the Close button above the
                // container, into the space left by its mt-16 margin.
                builder.AddAttribute(59, "class", "position-absolute");
                builder.AddAttribute(60, "style", "top: -73px; left: 0;");
                builder.OpenComponent<MudText>(61);
                builder.AddComponentParameter(62, "Typo", Typo.h4);
                builder.AddComponentParameter(63, "Class", "mt-7 mb-5 text-uppercase");
                builder.AddComponentParameter(64, "Style", "font-size: 15px!important; letter-spacing: -.2px!important");
                builder.AddAttribute(65, "ChildContent", (RenderFragment)(heading =>
                {
                    heading.OpenComponent<MudImage>(66);
                    heading.AddComponentParameter(67, "Style", "height:23px; width:23px;");
                    heading.AddComponentParameter(68, "Class", "mb-1 mr-2 ml-1");
                    heading.AddComponentParameter(69, "Src", "images/form_tables_imgs/shops.png");
                    heading.CloseComponent();
                    heading.AddMarkupContent(70, "\r\n                ");
                    heading.AddContent(71, displayBranch);
                }
                ));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(72, "\r\n        ");
                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "position-absolute");
                builder.AddAttribute(75, "style", "top: -48px; right: 0;");
                builder.OpenComponent<MudButton>(76);
                builder.AddComponentParameter(77, "Variant", Variant.Filled);
                builder.AddComponentParameter(78, "Size", Size.Small);
                builder.AddComponentParameter(79, "Color", Color.Error);
                builder.AddComponentParameter(80, "DropShadow", false);
                builder.AddComponentParameter(81, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseBranch));
                builder.AddAttribute(82, "ChildContent", (RenderFragment)(button =>
                {
                    button.AddContent(83, "Close");
                }
                ));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Runs once per component instance. By the time the await resumes, the first render has
        /// already happened with an empty list, and ComponentBase renders again afterwards with the
        /// loaded names.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            branchNames = await ClientBranchService.GetAllBranches();
        }

        /// <summary>
        /// Awaits the eight requests one after another, so the panel can show only after all of
        /// them have returned in sequence. The totals are assigned before the name is checked. An
        /// empty name therefore still requests and overwrites them, while the panel stays hidden.
        /// </summary>
        private async Task FilterBranch(string branchName)
        {
            TodaySalesTotal = await ClientMasterPerBranchService.GetTodaySales(branchName);
            WeeklySalesTotal = await ClientMasterPerBranchService.GetWeeklySales(branchName);
            MonthlySalesTotal = await ClientMasterPerBranchService.GetMonthlySales(branchName);
            YearlySalesTotal = await ClientMasterPerBranchService.GetYearlySales(branchName);

            TodayInvoiceTotal = await ClientMasterPerBranchService.GetTodayBranchPO(branchName);
            WeeklyInvoiceTotal = await ClientMasterPerBranchService.GetWeeklyBranchPO(branchName);
            MonthlyInvoiceTotal = await ClientMasterPerBranchService.GetMonthlyBranchPO(branchName);
            YearlyInvoiceTotal = await ClientMasterPerBranchService.GetYearlyBranchPO(branchName);

            // A null or empty name means no branch was picked, because selectedBranch starts empty
            // and the placeholder item is disabled.
            if (!string.IsNullOrEmpty(branchName))
            {
                RenderBranch = true;
            }
            else
            {
                RenderBranch = false;
                // The warning stays visible for 2500 ms, with a 200 ms show transition and a 400
                // ms hide transition. The return that follows skips updating displayBranch.
                Snackbar.Add("Please select a branch.", Severity.Warning, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                }, string.Empty);
                return;
            }

            // Set after RenderBranch with no await in between, so the flag and the heading name
            // reach the same render together.
            displayBranch = branchName;
        }

        /// <summary>
        /// Only clears the flag. selectedBranch, displayBranch and the totals remain, and pressing
        /// Filter again fetches fresh values instead of reusing them.
        /// </summary>
        private void CloseBranch()
        {
            RenderBranch = false;
        }
    }
}
