/*
 * Lets the user add JPEG or PNG files through a growing row of file inputs and passes the accepted
 * files to the parent. Only the newest input is visible, and every change event adds one more, so
 * each pick gets a fresh input. On a change, up to 10 files are taken and each is checked by
 * isImageValid. Each accepted file is read through and its name is recorded. OnFilesSelected then
 * gets this change's accepted files. Errors are shown in a snackbar and appended to status.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelriRa.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;

namespace PelriRa.Client.Components.ButtonContainer.Delivery
{
    public partial class RottenListUploadButton
    {

        [Inject] ISnackbar Snackbar { get; set; }
        [Parameter] public EventCallback<IReadOnlyList<IBrowserFile>> OnFilesSelected { get; set; }
        [Parameter] public string  title { get; set; } = string.Empty;
        private List<IBrowserFile> FileDatas = new List<IBrowserFile>();
        long maxFileSize = 1024 * 1024 * 5;
        private List<string> displayFileNames = new List<string>();
        /// <summary>
        /// Starts at 1 and is raised by one in the finally block of each change event.
        /// </summary>
        private int numberOfInputFiles = 1;
        string status;
         
        private string GetInputFileStyle(int index)
        {
            // With numberOfInputFiles at 3, index 2 is shown and indexes 0 and 1 get "display:
            // none".
            if (index == (numberOfInputFiles - 1))
            {
                return "";
            }
            else
            {
                return "display: none";
            }
        }
      

        private async Task<string> ConvertImgToString(IBrowserFile file)
        {
            var buffer = new byte[file.Size];
            await using var stream = file.OpenReadStream(maxFileSize);
            await stream.ReadAtLeastAsync(buffer, buffer.Length, throwOnEndOfStream: false);
            return Convert.ToBase64String(buffer);
        }

        private bool isImageValid(IBrowserFile file)
        {
            // The type is checked before the size, so a large non-image file is reported only for
            // its type.
            if (file.ContentType != "image/jpeg" && file.ContentType != "image/png" && file.ContentType != "image/jpg")
            {
                Snackbar.Add("This file is " + file.ContentType + " ", Severity.Error, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                }, "");
                return false;
            }
            else if (file.Size > maxFileSize)
            {
                Snackbar.Add("Change this file " + file.Name + " with smaller Image Size", Severity.Error, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                }, "");
                return false;

            }
            return true;
        }

        private async Task OnFileChanged(InputFileChangeEventArgs e, int index)
        {
            // A 4 KB scratch buffer, reused for every file; what it reads is discarded.
            var buffer = new byte[1024 * 4]; 
            try
            {
                // Takes at most 10 files; GetMultipleFiles throws when more are selected, and the
                // catch block tells the user.
                var loadingUploadImages = e.GetMultipleFiles(10);
            		// FileDatas holds only this change's files, while displayFileNames keeps the
            		// names from every earlier change.
            		FileDatas.Clear();
                    foreach (var file in loadingUploadImages)
                    {
                        // A file that is not an image or is over maxFileSize is told of and left
                        // out.
                        if (!isImageValid(file)) continue;
                        status += $"\nReading file: {file.Name}";
                        // isImageValid has checked the size; long.MaxValue only lifts the
                        // stream's own limit.
                        using var stream = file.OpenReadStream(long.MaxValue);
                        while (await stream.ReadAsync(buffer) != 0)// To avoid loading the whole file into memory.
                        {
                        }
                        status += $"\nRead file: {file.Name}";

                        displayFileNames.Add(file.Name);
                        FileDatas.Add(file);
                        // Re-renders after each file so names appear one by one while the rest are
                        // read.
                        await InvokeAsync(StateHasChanged);
                    }
                
                // This call is made even when every file was rejected, and then the list is empty.
                await OnFilesSelected.InvokeAsync(FileDatas);
            }
            catch (Exception ex)
            {
                // On an exception OnFilesSelected is not called, and FileDatas keeps any files
                // added before it.
                status += $"\nError: {ex.Message}";
                Snackbar.Add(ex.Message, Severity.Error, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                }, "");
                await InvokeAsync(StateHasChanged);
            }
            finally
            {
                // Runs on success and failure alike, so a new visible input appears after every
                // change.
                numberOfInputFiles++;
                status += "\nChanged";
            }
        }

    }
}
