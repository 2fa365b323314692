using Microsoft.AspNetCore.Components;

namespace PelriRa.Client.Components.CssOverride
{
    public partial class Override
    {

    }
}
