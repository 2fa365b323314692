/*
 * Draws a chart by rendering an empty canvas with the given Id and, after rendering, passing that
 * Id and an options object to the JavaScript function setup. The options come from the parameters:
 * Type becomes the chart type in lower case, Labels becomes the shared labels, and each inner list
 * of Data.Data becomes one dataset. Nothing is sent until Data, its inner Data and all four label
 * and color collections are set.
 */
using PelriRa.Client.Services.ClientDashboardService;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace PelriRa.Client.Components.Dashboard.ChartContainer
{
    public class YearlySales : ComponentBase
    {
        /// <summary>
        /// Serves as both the canvas element id and the first argument to setup, which links the
        /// script to this canvas.
        /// </summary>
        [Parameter] public string Id {  get; set; }
        [Parameter] public CustomChartType Type { get; set; }
        [Parameter] public ChartResponse<List<List<string>>> Data { get; set; }
        [Inject] IJSRuntime JSRuntime { get; set; }
        [Parameter] public List<string> BackgroundColors { get; set; }
        [Parameter] public string[] Labels { get; set; }
        [Parameter] public string[] DataLabels { get; set; }
        [Parameter] public List<string> BorderColors { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "canvas");
            builder.AddAttribute(1, "id", Id);
            builder.AddAttribute(2, "style", "height:100%!important; display: block;");
            builder.CloseElement();
        }

        /// <summary>
        /// Runs after every render, not only the first, so each re-render sends the full options to
        /// setup again for the same canvas.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // If any of these is null the call is skipped and the canvas stays blank.
            if(Data is not null && Data.Data is not null && BackgroundColors is not null && Labels is not null && DataLabels is not null && BorderColors is not null)
            {
                // Dataset i takes BackgroundColors[i], DataLabels[i] and BorderColors[i]. With
                // three series in Data.Data, each of those lists needs at least three entries, or
                // the indexing throws.
                var chartOptions = new
                {
                    type = Type.ToString().ToLower(),
                    options = new
                    {
                        responsive = true,
                        plugins = new
                        {
                            legend = new
                            {
                                position = "top"
                            },
                            title = new
                            {
                                align = "top"
                            },
                            labels = new
                            {
                                fontColor = "#F4F4F4"
                            }
                        }
                    },
                    data = new
                    {
                        datasets = Data.Data.Select((data, index) => new
                        {
                            data = data,
                            backgroundColor = BackgroundColors[index],
                            label = DataLabels[index],
                            pointStyle = "rectRot",
                            borderColor = BorderColors[index],
                            borderWidth = 0.5,
                            showLine = true
                        }).ToArray(),
                        labels = Labels
                    }
                };

                // The anonymous object is serialized to JSON for the script, keeping its property
                // names as written here.
                await JSRuntime.InvokeVoidAsync("setup", Id, chartOptions);
            }
        }
    }
}
