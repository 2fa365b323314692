/*
 * Code-behind for a MudBlazor dialog that takes a branch session DTO and a title from its caller
 * and holds its hosting dialog instance.
 */
using PelriRa.Shared.DTOs.BranchSessionDTO;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace PelriRa.Client.Components.Dialog.SalesReport;

public partial class DashboardSales : ComponentBase
{
    #region Injectables

    /// <summary>
    /// Blazor overwrites this default when the dialog host cascades its instance.
    /// </summary>
    [CascadingParameter]
    MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();
    #endregion

    #region Parameters
    [Parameter] public GetBranchSessionDTO sessionDTO { get; set; } = new GetBranchSessionDTO();

    [Parameter] public string title { get; set; } = string.Empty;
    #endregion
}
