/*
 * Wraps the MudBlazor snackbar so every message uses the same timing: 200 ms to appear, 2500 ms
 * visible and 400 ms to fade, whatever configuration the caller passes.
 */
using MudBlazor;

namespace PelriRa.Client.Utilities;
public class ModifiedSnackBar
{
    private readonly ISnackbar Snackbar;

    public ModifiedSnackBar(ISnackbar snackbar)
    {
        Snackbar = snackbar;
    }

    public void ShowMessage(string message,Severity severity, SnackbarConfiguration? configuration = null)
    {
        Snackbar.Add(message,severity,config=>
        {
            config.ShowTransitionDuration = 200;
            config.HideTransitionDuration = 400;
            config.VisibleStateDuration = 2500;
        }, "");

        
    }
}
