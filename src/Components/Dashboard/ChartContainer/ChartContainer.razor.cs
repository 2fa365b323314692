/*
 * Renders one dashboard chart card: a responsive MudItem grid cell holding a white rounded panel
 * with a title, a fixed subtitle, an optional row of percentage figures, and then the chart markup
 * passed in Content. BuildRenderTree sets up the grid cell and hands its body to RenderBody.
 * RenderBody picks the figure row by matching Title against two exact strings and checks that Data
 * is long enough. StatRow lays the figures out side by side, and Stat draws one label above its
 * value with a percent sign.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;
using System.Collections.Generic;

namespace PelriRa.Client.Components.Dashboard.ChartContainer
{
    public class ChartContainer : ComponentBase
    {
        /// <summary>
        /// Default label style for Stat; the Current figure appends a tighter letter-spacing to it
        /// rather than replacing it.
        /// </summary>
        private const string StatLabelStyle = "color: #45576F!important; font-size: 14px !important; font-weight: 500!important;";

        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public RenderFragment Content { get; set; }

        /// <summary>
        /// Xs, Sm, md and lg go straight to MudItem as its breakpoint column widths; ChartFilter
        /// passes 12 up to md and 6 at lg, so two cards share a row only on large screens.
        /// </summary>
        [Parameter]
        public int Xs { get; set; }

        [Parameter]
        public int Sm { get; set; }

        [Parameter]
        public int md { get; set; }

        [Parameter]
        public int lg { get; set; }

        /// <summary>
        /// Percentages shown above the chart; read only when Title matches one of the two values
        /// RenderBody checks, and ignored when null or too short.
        /// </summary>
        [Parameter]
        public List<decimal> Data { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<style>\n    .chart-div{\n        background: white;\n        border-radius: 12px;\n    }\n</style>\n\n");
            builder.OpenComponent<MudItem>(1);
            builder.AddComponentParameter(2, "xs", Xs);
            builder.AddComponentParameter(3, "sm", Sm);
            builder.AddComponentParameter(4, "md", md);
            builder.AddComponentParameter(5, "lg", lg);
            builder.AddComponentParameter(6, "data-aos", "fade-up");
            // The body is passed as a method group, so each time MudItem renders its content
            // RenderBody runs again and reads the current parameters.
            builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderBody);
            builder.CloseComponent();
        }

        private void RenderBody(RenderTreeBuilder body)
        {
            body.OpenElement(0, "div");
            body.OpenElement(1, "div");
            body.AddAttribute(2, "class", "w-100 h-100 chart-div pa-sm-10 pa-5");

            body.OpenElement(3, "div");
            body.AddAttribute(4, "class", "mb-10 mt-n2");
            body.OpenComponent<MudText>(5);
            body.AddComponentParameter(6, "Typo", Typo.subtitle1);
            body.AddComponentParameter(7, "Style", "font-size: 14px !important; font-weight: 500!important; letter-spacing: .5px!important;");
            body.AddAttribute(8, "ChildContent", (RenderFragment)(title =>
            {
                // Title is printed as given followed by " CHART", so a Title of QUARTERLY NET
                // shows as QUARTERLY NET CHART.
                title.AddContent(0, Title);
                title.AddContent(1, " CHART");
            }));
            body.CloseComponent();
            body.OpenComponent<MudText>(9);
            body.AddComponentParameter(10, "Typo", Typo.subtitle2);
            body.AddComponentParameter(11, "Style", "color:" + Colors.BlueGray.Darken1 + "; font-size: 13px !important;");
            body.AddAttribute(12, "ChildContent", (RenderFragment)(subtitle => subtitle.AddContent(0, "Chart Overview")));
            body.CloseComponent();
            body.CloseElement();

            // The match is exact and case-sensitive. With Data [4, 6, 9] and Y as the local
            // clock's current year, the row reads Y-2: 4%, Y-1: 6%, Current: 9%; entries past the
            // third are not shown.
            if (Title == "YEARLY GROSS" && Data != null && Data.Count >= 3)
            {
                body.AddContent(13, StatRow("mb-7",
                    Stat((DateTime.Now.Year - 2).ToString(), Data[0]),
                    Stat((DateTime.Now.Year - 1).ToString(), Data[1]),
                    Stat("Current", Data[2], StatLabelStyle + " letter-spacing: .1px!important")));
            }
            else if (Title == "QUARTERLY NET" && Data != null && Data.Count >= 4)
            {
                body.AddContent(14, StatRow("mb-5",
                    Stat("Q1", Data[0]),
                    Stat("Q2", Data[1]),
                    Stat("Q3", Data[2]),
                    Stat("Q4", Data[3])));
            }

            body.AddContent(15, Content);
            body.CloseElement();
            body.CloseElement();
        }

        /// <summary>
        /// Wraps the given stat fragments in two nested divs spread evenly across the width; margin
        /// is appended to the outer div's classes.
        /// </summary>
        private RenderFragment StatRow(string margin, params RenderFragment[] stats) => row =>
        {
            row.OpenElement(0, "div");
            row.AddAttribute(1, "class", "w-100 h-auto px-4 " + margin);
            row.OpenElement(2, "div");
            row.AddAttribute(3, "class", "w-100 d-flex justify-content-around align-items-center");
            foreach (var stat in stats)
            {
                // Every stat reuses sequence 4 because sequence numbers mark a position in the
                // code, not a pass through the loop.
                row.AddContent(4, stat);
            }
            row.CloseElement();
            row.CloseElement();
        };

        private RenderFragment Stat(string label, decimal value, string labelStyle = StatLabelStyle) => stat =>
        {
            stat.OpenElement(0, "div");
            stat.AddAttribute(1, "style", "font-weight:bold;font-size:1.2rem;color:#45576F");
            stat.AddAttribute(2, "class", "d-flex justify-content-center align-items-center gap-1 flex-column");
            stat.OpenComponent<MudText>(3);
            stat.AddComponentParameter(4, "Typo", Typo.subtitle2);
            stat.AddComponentParameter(5, "Style", labelStyle);
            stat.AddComponentParameter(6, "Class", "text-center");
            stat.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, label)));
            stat.CloseComponent();
            // The value is printed without rounding using the current culture, so 12.5 shows as
            // 12.5% under en-US and as 12,5% under a comma-decimal culture.
            stat.AddContent(8, value.ToString() + "%");
            stat.CloseElement();
        };
    }
}
