/*
 * Renders a dashed upload box where the user picks several JPEG or PNG images, and passes the
 * accepted ones to the parent through OnFilesSelected. BuildRenderTree draws numberOfInputFiles
 * MudFileUpload inputs and shows only the last one. Each file change adds one more input.
 * OnFileChanged checks every picked file with isImageValid and reads it through. It then records
 * the file's name in displayFileNames, which BuildButtonTemplate draws as chips, and collects the
 * file in FileDatas. Invalid files and thrown errors are reported through the injected Snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelriRa.Client.Components.ButtonContainer.Delivery
{
    public class DeliveryListUploadButton : ComponentBase
    {

        [Inject]
        private ISnackbar Snackbar { get; set; }
        [Parameter] public string title { get; set; } = string.Empty;

        [Parameter]
        public EventCallback<IReadOnlyList<IBrowserFile>> OnFilesSelected { get; set; }
        /// <summary>
        /// Holds the files accepted from the latest selection only. It is cleared at the start of
        /// each OnFileChanged, and this same list instance is passed to OnFilesSelected.
        /// </summary>
        private List<IBrowserFile> FileDatas = new();
        /// <summary>
        /// 5 * 1024 * 1024 gives 5,242,880 bytes. This is the largest size isImageValid accepts and
        /// the stream limit in ConvertImgToString.
        /// </summary>
        private long maxFileSize = 1024 * 1024 * 5; // 5MB
        /// <summary>
        /// Names shown as chips. Unlike FileDatas this list is never cleared, so names from earlier
        /// selections stay on screen.
        /// </summary>
        private List<string> displayFileNames = new();
        private string? status;
        /// <summary>
        /// Number of upload inputs to render. It starts at 1, grows by one on every file change and
        /// never shrinks.
        /// </summary>
        private int numberOfInputFiles = 1;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Earlier inputs stay in the tree but GetInputFileStyle hides them, so after two
            // selections three inputs exist and only the third is visible.
            for (var i = 0; i < numberOfInputFiles; i++)
            {
                builder.OpenComponent<MudFileUpload<IReadOnlyList<IBrowserFile>>>(0);
                builder.AddComponentParameter(1, "OnFilesChanged",
                    EventCallback.Factory.Create<InputFileChangeEventArgs>(this, files => OnFileChanged(files, i)));
                builder.AddComponentParameter(2, "Style", GetInputFileStyle(i));
                builder.AddComponentParameter(3, "AppendMultipleFiles", true);
                builder.AddComponentParameter(4, "Hidden", false);
                builder.AddComponentParameter(5, "Class", "flex-1");
                builder.AddComponentParameter(6, "InputClass", "absolute mud-width-full mud-height-full overflow-hidden z-20");
                builder.AddComponentParameter(7, "InputStyle", "opacity:0");
                builder.AddComponentParameter(8, "ActivatorContent",
                    (RenderFragment)BuildButtonTemplate);
                // The input passes on any number of files; OnFileChanged takes at most 10 and
                // tells the user when more were picked.
                builder.AddComponentParameter(9, "MaximumFileCount", int.MaxValue);
                // Keys each upload by its index, so the renderer keeps the existing input
                // components in place when a new one is appended after them.
                builder.SetKey(i);
                builder.CloseComponent();
            }
        }

        private void BuildButtonTemplate(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Outlined", true);
            builder.AddComponentParameter(2, "Class", "pb-8 pt-5 relative rounded-lg border-2 border-dashed pa-4 mud-width-full mud-height-full z-10");
            builder.AddComponentParameter(3, "Style", "text-align: center; background-color: #F2FFF6;");
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudImage>(5);
                content.AddComponentParameter(6, "Src", "images/form_tables_imgs/upload.png");
                content.AddComponentParameter(7, "Width", 70);
                content.AddComponentParameter(8, "Class", "mt-4 mb-2");
                content.CloseComponent();
                content.AddMarkupContent(9, "\n");
                content.OpenComponent<MudText>(10);
                content.AddComponentParameter(11, "Typo", Typo.h6);
                content.AddComponentParameter(12, "Style", "font-family: 'Poppins'; font-size: 16px;");
                content.AddComponentParameter(13, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(14, "Click to upload ");
                    text.AddContent(15, title);
                    text.AddMarkupContent(16, "<br>images here.");
                }));
                content.CloseComponent();
                // One chip for each accepted file name, across every selection made so far.
                foreach (var d in displayFileNames)
                {
                    content.OpenComponent<MudChip<string>>(17);
                    content.AddComponentParameter(18, "Color", Color.Dark);
                    content.AddComponentParameter(19, "Text", d);
                    content.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        private string GetInputFileStyle(int index)
        {
            // With numberOfInputFiles = 3, index 2 gets an empty style and indexes 0 and 1 get
            // display: none.
            return index == (numberOfInputFiles - 1) ? "" : "display: none";
        }

        private async Task<string> ConvertImgToString(IBrowserFile file)
        {
            var imgBytes = new byte[file.Size];
            // One ReadAsync may return fewer bytes than asked, so reading goes on until the buffer
            // is full or the stream ends. OpenReadStream throws if the file is larger than
            // maxFileSize.
            await using var stream = file.OpenReadStream(maxFileSize);
            await stream.ReadAtLeastAsync(imgBytes, imgBytes.Length, throwOnEndOfStream: false);
            return Convert.ToBase64String(imgBytes);
        }


        private bool isImageValid(IBrowserFile file)
        {
            // The type is checked before the size, so a 6 MB PDF is reported only for its type.
            if (file.ContentType != "image/jpeg" && file.ContentType != "image/png" && file.ContentType != "image/jpg")
            {
                Snackbar.Add($"This file is {file.ContentType} ", MudBlazor.Severity.Error, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                });
                return false;
            }
            // The test is strictly greater, so a file of exactly 5,242,880 bytes passes.
            if (file.Size > maxFileSize)
            {
                Snackbar.Add($"Change this file {file.Name} with smaller Image Size", MudBlazor.Severity.Error, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                });
                return false;
            }
            return true;
        }

        private async Task OnFileChanged(InputFileChangeEventArgs e, int index)
        {
            // Incremented before anything else, so a new input appears on the next render even
            // when this selection then fails.
            numberOfInputFiles++;
            status += "\nChanged";
            try
            {
                // GetMultipleFiles throws when more than 10 files are chosen at once. The catch
                // below then tells the user and records the error in status.
                var files = e.GetMultipleFiles(10);
                var buffer = new byte[4096];
                // Clearing here means the parent only ever receives the files from the current
                // selection, not from earlier ones.
                this.FileDatas.Clear();

                foreach (var file in files)
                {
                    // A file that is not an image or is over maxFileSize is told of and left out.
                    if (!isImageValid(file)) continue;
                    status += "\nReading file: " + file.Name;
                    // isImageValid has checked the size; long.MaxValue only lifts the stream's
                    // own limit. Each file is read to the end in 4 KB chunks and the bytes are
                    // discarded.
                    using (var stream = file.OpenReadStream(long.MaxValue))
                    {
                        while (await stream.ReadAsync(buffer) != 0)
                        {
                        }
                    }
                    status += "\nRead file: " + file.Name;
                    displayFileNames.Add(file.Name);
                    FileDatas.Add(file);
                    // Refresh UI to show progress
                    await InvokeAsync(StateHasChanged);
                }
                // Runs after the loop even when every file was rejected, in which case the parent
                // receives an empty list.
                await OnFilesSelected.InvokeAsync(this.FileDatas);
                buffer = null;
            }
            catch (Exception ex)
            {
                // Errors from GetMultipleFiles or from reading a stream land here. Files accepted
                // before the error stay in FileDatas and displayFileNames, but OnFilesSelected is
                // not called.
                status += "\nError: " + ex.Message;
                Snackbar.Add(ex.Message, MudBlazor.Severity.Error, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                });
                await InvokeAsync(StateHasChanged);
            }
        }


    }
}
