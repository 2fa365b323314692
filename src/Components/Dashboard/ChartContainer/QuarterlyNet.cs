/*
 * Renders an empty canvas and, after each render that has data, passes a chart configuration to a
 * JavaScript function named setup through IJSRuntime. Each row of Data.Data becomes one dataset,
 * paired by index with BackgroundColors, DataLabels and BorderColors, and Labels become the
 * category labels. Id is both the canvas element id and the first argument to setup, which ties
 * the call to this canvas, so each instance on a page needs its own Id.
 */
using PelriRa.Client.Services.ClientChartService;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelriRa.Client.Components.Dashboard.ChartContainer
{
    public class QuarterlyNet : ComponentBase
    {
        [Parameter]
        public string Id { get; set; }
        [Parameter]
        public ChartResponse<string[][]> Data { get; set; } = new ChartResponse<string[][]>();
        [Parameter]
        public CustomChartType Type { get; set; }
        [Parameter]
        public List<string> BackgroundColors { get; set; }
        [Parameter]
        public string[] Labels { get; set; }
        [Parameter]
        public string[] DataLabels { get; set; }
        [Parameter]
        public List<string> BorderColors { get; set; }
        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Blazor renders only this empty canvas; the chart itself comes from the setup call
            // made after render.
            builder.OpenElement(0, "canvas");
            builder.AddAttribute(1, "id", Id);
            builder.AddAttribute(2, "style", "height:100%!important; display: block;");
            builder.CloseElement();
        }

        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            // The chart is drawn once the data has arrived, and drawn again when it changes.
            if (Data.Data is not null)
            {
                List<object> data = new List<object>();

                for (int i = 0; i < Data.Data.Length; i++)
                {
                    // With three rows, dataset 1 takes BackgroundColors[1], DataLabels[1] and
                    // BorderColors[1]. All datasets carry the same stack key, "stackId".
                    var dataset = new
                    {
                        data = Data.Data[i],
                        backgroundColor = BackgroundColors[i],
                        label = DataLabels[i],
                        pointStyle = "circle",
                        borderColor = BorderColors[i],
                        borderWidth = 0.2,
                        borderRadius = 10,
                        barPercentage = 15,
                        stack = "stackId",
                        barThickness = 50,
                    };
                    data.Add(dataset);
                }

                var config = new
                {
                    type = Type.ToString().ToLower(),
                    options = new
                    {
                        responsive = true,
                        plugins = new
                        {
                            legend = new
                            {
                                position = "top",
                                labels = new
                                {
                                    padding = 20
                                }
                            },
                            title = new
                            {
                                color = "#F4F4F4",
                            }
                        }
                    },
                    data = new
                    {
                        datasets = data.ToArray(),
                        labels = Labels
                    }
                };

                // This call sits in OnAfterRenderAsync because the canvas exists in the DOM only
                // after render. The anonymous objects are serialized to JSON with their property
                // names as written.
                await JSRuntime.InvokeVoidAsync("setup", Id, config);
            }
        }
    }
}
