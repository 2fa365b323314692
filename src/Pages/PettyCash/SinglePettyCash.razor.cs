/*
 * Shows a modal dialog where the user enters a petty cash amount and submits it. The markup is
 * built by hand in BuildRenderTree: a titled header, a decimal amount field bound to the pettyCash
 * model, and a submit button. Clicking submit first opens a confirmation dialog. A confirmed,
 * non-zero amount is sent through the petty cash service, the model is reset, and the dialog
 * closes as Ok. Declining closes it as cancelled. The isLoading field is shared between the
 * handler and the render code, and switches the button between its label and a spinner.
 */
using PelriRa.Client.Services.ClientPettyCashService;
using PelriRa.Client.Utilities;
using PelriRa.Shared.Models.PettyCash;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PelriRa.Client.Pages.PettyCash
{
   [Authorize]
   public class SinglePettyCash : ComponentBase
   {
      [CascadingParameter]
      private MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();

      [Parameter]
      public string ContentText { get; set; } = string.Empty;

      [Parameter]
      public string ButtonText { get; set; } = string.Empty;

      [Parameter]
      public Color Color { get; set; }

      /// <summary>
      /// Holds the amount being edited. HandleSubmit replaces it with a fresh instance after a
      /// successful add.
      /// </summary>
      [Parameter]
      public PelriRa.Shared.Models.PettyCash.PettyCash pettyCash { get; set; } = new PelriRa.Shared.Models.PettyCash.PettyCash();
      /// <summary>
      /// Read during rendering to disable the submit button and to swap its label for a progress
      /// spinner.
      /// </summary>
      public bool isLoading = false;

      [Inject]
      private IDialogService DialogService { get; set; } = default!;

      [Inject]
      private ModifiedSnackBar ModifiedSnackBar { get; set; } = default!;

      [Inject]
      private NavigationManager NavigationManager { get; set; } = default!;

      [Inject]
      private IClientPettyCashService ClientPettyCashService { get; set; } = default!;

      protected override void BuildRenderTree(RenderTreeBuilder builder)
      {
         // The sequence numbers must stay fixed literals that increase through the method, because
         // Blazor's diffing matches frames by these numbers between renders.
         builder.OpenComponent<MudDialog>(0);
         builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
         {
            content.OpenElement(2, "div");
            content.AddAttribute(3, "class", "px-4");

            content.OpenElement(4, "div");
            content.AddAttribute(5, "class", "text-start mb-n3");
            content.OpenComponent<MudText>(6);
            content.AddAttribute(7, "Typo", Typo.h4);
            content.AddAttribute(8, "Style", "font-size: 15px!important; font-weight: 600!important; letter-spacing: .2px!important; border-bottom: 1px solid #E4E7EF; padding-bottom: 20px; margin-bottom: 35px;");
            content.AddAttribute(9, "Class", "");
            content.AddAttribute(10, "ChildContent", (RenderFragment)(title =>
            {
               title.OpenComponent<MudImage>(11);
               title.AddAttribute(12, "Style", "height:24px; width:25px; margin-bottom: 5px;");
               title.AddAttribute(13, "Class", "mr-2");
               title.AddAttribute(14, "Src", "images/form_tables_imgs/money.png");
               title.CloseComponent();
               title.AddMarkupContent(15, "\n                    PETTY CASH\n                ");
            }));
            content.CloseComponent();
            content.CloseElement();

            content.OpenElement(16, "div");
            content.AddAttribute(17, "class", "py-3 mt-4 mb-2");
            content.OpenComponent<MudTextField<decimal>>(18);
            content.AddAttribute(19, "Label", "Amount");
            content.AddAttribute(20, "Adornment", Adornment.Start);
            content.AddAttribute(21, "AdornmentText", "P");
            content.AddAttribute(22, "Margin", Margin.Dense);
            content.AddAttribute(23, "Placeholder", "Enter Petty Cash");
            content.AddAttribute(24, "InputType", InputType.Number);
            content.AddAttribute(25, "Variant", Variant.Outlined);
            content.AddAttribute(26, "Required", true);
            content.AddAttribute(27, "Value", pettyCash.Amount);
            // Writes each typed value straight into the model. Because the callback is created
            // with this component as receiver, the component re-renders after every change.
            content.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => pettyCash.Amount = value));
            content.CloseComponent();
            content.CloseElement();

            content.CloseElement();
         }));
         builder.AddAttribute(29, "DialogActions", (RenderFragment)(actions =>
         {
            actions.OpenElement(30, "div");
            actions.AddAttribute(31, "class", "mb-5 pr-3 mt-n10 mr-4");
            actions.OpenElement(32, "div");
            actions.AddAttribute(33, "class", "pt-2 mt-n1");
            actions.OpenComponent<MudButton>(34);
            actions.AddAttribute(35, "Class", "submit-btn");
            actions.AddAttribute(36, "ButtonType", ButtonType.Submit);
            actions.AddAttribute(37, "Variant", Variant.Filled);
            actions.AddAttribute(38, "Disabled", isLoading);
            actions.AddAttribute(39, "Color", Color.Info);
            actions.AddAttribute(40, "Size", Size.Medium);
            // A click goes to the confirmation flow in HandleSubmit, not straight to the service.
            actions.AddAttribute(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSubmit));
            actions.AddAttribute(42, "DropShadow", false);
            actions.AddAttribute(43, "ChildContent", (RenderFragment)(buttonContent =>
            {
               // Decided each time the button content renders, so an explicit StateHasChanged is
               // needed to make a change to isLoading visible.
               if (!isLoading)
               {
                  buttonContent.OpenComponent<MudText>(44);
                  buttonContent.AddAttribute(45, "style", "font-size: 14px; letter-spacing: .5px;");
                  buttonContent.AddAttribute(46, "ChildContent", (RenderFragment)(text => text.AddContent(47, "SUBMIT")));
                  buttonContent.CloseComponent();
                  return;
               }
               buttonContent.OpenComponent<MudProgressCircular>(48);
               buttonContent.AddAttribute(49, "Color", Color.Primary);
               buttonContent.AddAttribute(50, "Size", Size.Small);
               buttonContent.AddAttribute(51, "Indeterminate", true);
               buttonContent.CloseComponent();
            }));
            actions.CloseComponent();
            actions.CloseElement();
            actions.CloseElement();
         }));
         builder.CloseComponent();
      }

      /// <summary>
      /// Closes the dialog as a successful result whose data is the given flag, which the opener
      /// can read from its result.
      /// </summary>
      private void Submit(bool confirmed)
      {
         MudDialog.Close(DialogResult.Ok(confirmed));
      }

      private async Task HandleSubmit()
      {
         // These values are handed to the confirmation dialog's parameters by name.
         var parameters = new DialogParameters();
         parameters.Add("ContentText", "Are you sure you want add this petty cash?");
         parameters.Add("ButtonText", "Yes");
         parameters.Add("Color", Color.Success);

         var dialog = DialogService.Show<Components.Dialog.ApprovalDialog>("Confirmation", parameters);
         var result = await dialog.Result;

         // Only a boxed true counts as confirmation. Null data or any non-bool value falls through
         // to Cancel.
         if (result.Data is bool confirmed && confirmed)
         {
            // Checked only after confirmation. A zero amount shows the warning and returns,
            // leaving this dialog open for correction. Only exactly zero is rejected here, so a
            // value such as -5 passes on to the service.
            if (pettyCash.Amount == decimal.Zero)
            {
               ModifiedSnackBar.ShowMessage("Amount is required.", MudBlazor.Severity.Warning);
               return;
            }
            // The button shows the spinner and stays disabled while the add is sent.
            isLoading = true;
            // Renders before the service call is awaited, so the spinner and disabled state appear
            // while the request runs.
            StateHasChanged();
            await ClientPettyCashService.AddPettyCash(pettyCash);
            // A new model clears the bound amount, so the field reads 0 on the next render.
            pettyCash = new PelriRa.Shared.Models.PettyCash.PettyCash();
            StateHasChanged();
            // The dialog closes as Ok, so the caller knows the cash was sent.
            Submit(true);
            return;
         }
         // A declined prompt closes the dialog through Cancel, so the caller gets a cancelled
         // result.
         Cancel();
      }

      private void Cancel() => MudDialog.Cancel();
   }
}
