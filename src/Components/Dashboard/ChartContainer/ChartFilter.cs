/*
 * Builds the dashboard's chart section: a heading, then a MudGrid with two ChartContainer cards,
 * one wrapping a QuarterlyNet bar chart and one wrapping a YearlySales line chart.
 * OnInitializedAsync fetches the quarterly and yearly responses from IClientChartService, then
 * fills the colour and label fields that the render tree reads. Each response's Percentage list
 * goes to its card for the figure row, and the response itself goes to the chart inside.
 * ChartContainer picks the figure row by the exact titles used here, so changing a title drops
 * that card's row.
 */
using PelriRa.Client.Services.ClientChartService;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelriRa.Client.Components.Dashboard.ChartContainer
{
    public class ChartFilter : ComponentBase
    {
        [Inject]
        private IClientChartService ClientChartService { get; set; }
        /// <summary>
        /// Quarter names for the bar chart's category axis; the line chart gets its month names
        /// from GenerateMonths instead.
        /// </summary>
        public string[] ChartLabels { get; set; }
        /// <summary>
        /// Shared by both charts. QuarterlyNet indexes these lists by dataset, so each needs at
        /// least as many entries as the quarterly data has rows.
        /// </summary>
        public List<string> ChartSalesBackgroundColors = new List<string>();
        public List<string> ChartSalesBorderColors = new List<string>();

        /// <summary>
        /// The response fields start as empty objects, so the first render, before the service
        /// calls return, can read XAxisLabel and Percentage without a null response.
        /// </summary>
        private ChartResponse<List<List<string>>> YearlyNetResponse = new ChartResponse<List<List<string>>>();
        private ChartResponse<string[]> ExpenseResponse = new ChartResponse<string[]>();
        private ChartResponse<string[][]> QuarterlyNetResponse = new ChartResponse<string[][]>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // This style element is not scoped, so while the component is on the page its rule
            // applies to every element with the subtitle2 class, including those rendered by
            // ChartContainer and Stat.
            builder.AddMarkupContent(0, "<style>\n    .mud-typography-subtitle2 {\n        font-family: 'Poppins' !important;\n        font-weight: 400 !important;\n        letter-spacing: .6px !important;\n        font-size: 13px !important;\n        color: #A3B2C2 !important;\n        text-transform: uppercase !important;\n    }\n</style>\n    ");

            builder.OpenComponent<MudText>(1);
            builder.AddComponentParameter(2, "Typo", Typo.h4);
            builder.AddComponentParameter(3, "Class", "mt-7 mb-7");
            builder.AddComponentParameter(4, "Style", "font-size: 17px!important; letter-spacing: -.2px!important");
            builder.AddComponentParameter(5, "data-aos", "fade-up");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(heading =>
            {
                heading.OpenComponent<MudImage>(0);
                heading.AddComponentParameter(1, "Style", "height:23px; width:23px;");
                heading.AddComponentParameter(2, "Class", "mb-1 mr-1");
                heading.AddComponentParameter(3, "Src", "images/form_tables_imgs/growth.png");
                heading.CloseComponent();
                heading.AddContent(4, " CHARTS");
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(7);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(grid =>
            {
                // The child chart components draw once the data has arrived. The colour and label
                // lists also start empty or null until OnInitializedAsync fills them in.
                grid.AddContent(0, ChartBox("QUARTERLY NET", QuarterlyNetResponse.Percentage, chart =>
                {
                    chart.OpenComponent<QuarterlyNet>(0);
                    chart.AddComponentParameter(1, "Id", "QuarterlySale");
                    chart.AddComponentParameter(2, "Type", CustomChartType.Bar);
                    chart.AddComponentParameter(3, "Data", QuarterlyNetResponse);
                    chart.AddComponentParameter(4, "BackgroundColors", ChartSalesBackgroundColors);
                    chart.AddComponentParameter(5, "Labels", ChartLabels);
                    chart.AddComponentParameter(6, "DataLabels", QuarterlyNetResponse.XAxisLabel);
                    chart.AddComponentParameter(7, "BorderColors", ChartSalesBorderColors);
                    chart.CloseComponent();
                }));

                // The yearly card gets a new month array from GenerateMonths on every render of
                // the grid.
                grid.AddContent(1, ChartBox("YEARLY GROSS", YearlyNetResponse.Percentage, chart =>
                {
                    chart.OpenComponent<YearlySales>(0);
                    chart.AddComponentParameter(1, "Id", "YearlySales");
                    chart.AddComponentParameter(2, "Type", CustomChartType.Line);
                    chart.AddComponentParameter(3, "Data", YearlyNetResponse);
                    chart.AddComponentParameter(4, "Labels", GenerateMonths());
                    chart.AddComponentParameter(5, "DataLabels", YearlyNetResponse.XAxisLabel);
                    chart.AddComponentParameter(6, "BorderColors", ChartSalesBorderColors);
                    chart.AddComponentParameter(7, "BackgroundColors", ChartSalesBackgroundColors);
                    chart.CloseComponent();
                }));
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps a chart fragment in a ChartContainer that is full width up to md and half width at
        /// lg; title selects which figure row is drawn, and data supplies its values.
        /// </summary>
        private static RenderFragment ChartBox(string title, List<decimal> data, RenderFragment content) => box =>
        {
            box.OpenComponent<ChartContainer>(0);
            box.AddComponentParameter(1, "Xs", 12);
            box.AddComponentParameter(2, "Sm", 12);
            box.AddComponentParameter(3, "md", 12);
            box.AddComponentParameter(4, "lg", 6);
            box.AddComponentParameter(5, "Title", title);
            box.AddComponentParameter(6, "Data", data);
            box.AddAttribute(7, "Content", content);
            box.CloseComponent();
        };

        protected override async Task OnInitializedAsync()
        {
            // The two requests run one after the other. The component renders once at the first
            // await with the empty responses, and again when this method finishes.
            YearlyNetResponse = await ClientChartService.YearlyNetByMonth();
            QuarterlyNetResponse = await ClientChartService.QuarterlyNet();
            await GetExpense();

            // Entries line up by index with the quarterly datasets, so background colour i, border
            // colour i and legend label i all describe row i of the data.
            ChartSalesBackgroundColors = new List<string>
            {
                "RGB(64, 241, 118, 0.55)",
                "RGB(64, 255, 191)",
                "RGB(64, 215, 64, 0.61)",
            };

            ChartSalesBorderColors = new List<string>
            {
                 "RGB(64, 224, 102)",
                 "RGB(64, 255, 191)",
                 "RGB(64, 215, 0)",
            };

            ChartLabels = new string[]
            {
                "Quarter 1",
                "Quarter 2",
                "Quarter 3",
                "Quarter 4"
            };
        }

        public async Task<ChartResponse<string[]>> GetExpense()
        {
            ExpenseResponse = new ChartResponse<string[]>();
            ExpenseResponse.Data = new string[] { "10", "20", "30" };
            ExpenseResponse.XAxisLabel = new string[] { "Gas", "Petty Cash", "Transport" };
            return ExpenseResponse;
        }

        /// <summary>
        /// Builds twelve abbreviated month names for the line chart's category axis; the year and
        /// day are fixed because only the month part is formatted.
        /// </summary>
        private string[] GenerateMonths()
        {
            string[] months = new string[12];

            for (int i = 0; i < 12; i++)
            {
                DateTime month = new DateTime(2000, i + 1, 1);
                // "MMM" follows the current culture, so under en-US the array runs Jan to Dec.
                months[i] = month.ToString("MMM");
            }

            return months;
        }
    }
}
