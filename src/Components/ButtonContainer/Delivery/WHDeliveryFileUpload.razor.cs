/*
 * Shows a dashed upload area with an invisible file input laid over it, and turns a chosen image
 * into a preview and a file handed to the parent. When files are chosen, OnFileChanged checks the
 * type and size of the event's file and reads it into a base64 data URL stored in ObjectImg. It
 * then reads each selected file in turn, recording its name and handle. Rendering reads
 * displayFileName and ObjectImg, so the preview and name chip appear once those are set, and
 * OnFilesSelected receives the last file recorded.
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
    public class WHDeliveryFileUpload : ComponentBase
    {
        [Parameter]
        public EventCallback<IBrowserFile> OnFilesSelected { get; set; }
        /// <summary>
        /// Replaced by each file read in the loop of OnFileChanged, so it ends up holding the last
        /// one.
        /// </summary>
        private IBrowserFile FileData;
        public string ImgString;
        private string displayFileName;
        public string ImageData = string.Empty;

        [Inject]
        private ISnackbar Snackbar { get; set; }
        [Parameter]
        public string title { get; set; } = string.Empty;

        /// <summary>
        /// 5 MiB, that is 5,242,880 bytes; used both as the size check and as the read cap when
        /// converting to base64.
        /// </summary>
        long maxFileSize = 1024 * 1024 * 5;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudFileUpload<IBrowserFile>>(0);
            builder.AddComponentParameter(1, "OnFilesChanged", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnFileChanged));
            builder.AddComponentParameter(2, "AppendMultipleFiles", true);
            builder.AddComponentParameter(3, "Hidden", false);
            builder.AddComponentParameter(4, "Class", "flex-1 position-relative");
            // The input is placed absolutely over the whole paper and stacked above it (z-20 over
            // z-10) while opacity 0 hides it, so a click anywhere on the area opens the file
            // picker.
            builder.AddComponentParameter(5, "InputClass", "absolute mud-width-full mud-height-full overflow-hidden z-20");
            builder.AddComponentParameter(6, "InputStyle", "opacity:0");
            // The paper is passed as ActivatorContent, so the upload component renders it as the
            // visible target.
            builder.AddAttribute(7, "ActivatorContent", (RenderFragment)RenderUploadArea);
            builder.CloseComponent();
        }

        private void RenderUploadArea(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(8);
            builder.AddComponentParameter(9, "Outlined", true);
            builder.AddComponentParameter(10, "Class", "pb-8 pt-5 relative rounded-lg border-2 border-dashed pa-4 mud-width-full mud-height-full z-10");
            builder.AddComponentParameter(11, "Style", "text-align: center; background-color: #F2FFF6;");
            builder.AddAttribute(12, "ChildContent", (RenderFragment)RenderUploadContent);
            builder.CloseComponent();
        }

        private void RenderUploadContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudImage>(13);
            builder.AddComponentParameter(14, "Src", "images/form_tables_imgs/upload.png");
            builder.AddComponentParameter(15, "Width", 70);
            builder.AddComponentParameter(16, "Class", "mt-4 mb-2");
            builder.CloseComponent();
            builder.AddMarkupContent(17, "\n                 ");
            builder.OpenComponent<MudText>(18);
            builder.AddComponentParameter(19, "Typo", Typo.h6);
            builder.AddComponentParameter(20, "Style", "font-family: 'Poppins'; font-size: 16px;");
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(22, "Click to upload ");
                text.AddContent(23, title);
                text.AddMarkupContent(24, "<br>images here.");
            }));
            builder.CloseComponent();
            // The preview and chip show only after a file has been read, since displayFileName is
            // set only in OnFileChanged.
            if (!string.IsNullOrEmpty(displayFileName))
            {
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "d-flex flex-column justify-content-start align-items-center");
                builder.OpenComponent<MudImage>(27);
                builder.AddComponentParameter(28, "Src", ObjectImg);
                builder.AddComponentParameter(29, "ObjectFit", ObjectFit.Cover);
                builder.AddComponentParameter(30, "Fluid", true);
                builder.AddComponentParameter(31, "Alt", "Image preview");
                builder.AddComponentParameter(32, "Width", 150);
                builder.AddComponentParameter(33, "Class", "mt-3 text-center");
                builder.CloseComponent();
                builder.AddMarkupContent(34, "\n                    ");
                builder.OpenComponent<MudChip<string>>(35);
                builder.AddComponentParameter(36, "Color", Color.Dark);
                builder.AddComponentParameter(37, "Text", displayFileName);
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Allocates exactly file.Size bytes and loops because one ReadAsync call can return fewer
        /// bytes than asked. If the stream ends early, the loop stops on a zero read and the unread
        /// tail stays zero. A 3,145,728-byte file gives an array of that size, which encodes to
        /// 4,194,304 base64 characters.
        /// </summary>
        private async Task<string> ConvertImgToString(IBrowserFile file)
        {
            var fileBytes = new byte[file.Size];
            using var stream = file.OpenReadStream(maxFileSize);
            int totalRead = 0;
            while (totalRead < fileBytes.Length)
            {
                int read = await stream.ReadAsync(fileBytes.AsMemory(totalRead));
                if (read == 0)
                    break;
                totalRead += read;
            }
            return Convert.ToBase64String(fileBytes);
        }

        /// <summary>
        /// Reports a problem through the snackbar and returns false; the caller then drops the
        /// file.
        /// </summary>
        private bool isImageValid(IBrowserFile file)
        {
            // Only these three content types pass; any other, including an empty type, is reported
            // with the type in the message.
            if ((file.ContentType != "image/jpeg") && (file.ContentType != "image/png") && (file.ContentType != "image/jpg"))
            {

                Snackbar.Add("This file is " + file.ContentType + " ", Severity.Error, options =>
                {
                    options.ShowTransitionDuration = 200;
                    options.HideTransitionDuration = 400;
                    options.VisibleStateDuration = 2500;
                }, "");
                return false;
            }

            else if (file.Size > maxFileSize )
            {

                // Reached only for an accepted type whose size is over maxFileSize; a file of
                // exactly 5,242,880 bytes passes.
                Snackbar.Add("Change this file " + file.Name + " with smaller Image Size", Severity.Error, options =>
                {
                    options.ShowTransitionDuration = 200;
                    options.HideTransitionDuration = 400;
                    options.VisibleStateDuration = 2500;
                }, "");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Source of the preview image; it stays empty until a non-empty file has been converted.
        /// </summary>
        public string ObjectImg { get; set; } = string.Empty;


        private async Task OnFileChanged(InputFileChangeEventArgs e)
        {
            // A file of another type or over maxFileSize is told of and neither read nor passed on.
            if (!isImageValid(e.File)) return;
            var file = e.File;
            FileData = e.File;

            ImgString = await ConvertImgToString(file);
            // An empty string comes back only for a zero-byte file, which leaves any earlier
            // preview in place.
            if (!string.IsNullOrEmpty(ImgString))
            {
                // For a PNG this yields data:image/png;base64 followed by the encoded bytes, which
                // the image tag can show without another request.
                ImageData = $"data:{file.ContentType};base64,{ImgString}";
                ObjectImg = ImageData;
            }

            // At most ten files are taken; GetMultipleFiles throws when more were selected.
            IEnumerable<IBrowserFile> multipleFiles = e.GetMultipleFiles(10);
            byte[] buffer = new byte[1024 * 4];
            foreach (var selectedFile in multipleFiles)
            {
                using (var stream = selectedFile.OpenReadStream(long.MaxValue))
                {
                    // Each file is read through to the end in 4,096-byte chunks that reuse one
                    // buffer; the bytes are not kept.
                    while (await stream.ReadAsync(buffer, 0, buffer.Length) != 0)
                    {
                    }
                    // Set per file and followed by a re-render, so with three files the chip shows
                    // each name in turn and ends on the third.
                    displayFileName = selectedFile.Name;
                    FileData = selectedFile;
                    // InvokeAsync runs StateHasChanged on the renderer's dispatcher after the
                    // awaits above.
                    await InvokeAsync(StateHasChanged);
                }
            }
            // The parent is notified once, after the loop, with the last recorded file.
            await OnFilesSelected.InvokeAsync(FileData);
        }
    }
}
