using Microsoft.AspNetCore.Components;

namespace PelriRa.Client.Components.Progress
{
    public partial class ProgressBar : ComponentBase
    {
    }
}
