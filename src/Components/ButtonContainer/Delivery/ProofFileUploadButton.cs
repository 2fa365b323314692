/*
 * Renders a single-image upload box for a proof photo and turns the chosen JPEG or PNG into a
 * base64 data URL. OnInputFileChangedProof takes the first selected file and passes it to
 * OnFileDataChangedProof. It rejects the file through the Snackbar if it is over maxFileSize or is
 * not an image, and otherwise reads it with ConvertImgToString. The resulting data URL is stored
 * in ImageData and ObjectImg and sent to SetImageProof. The name and size set at the same time
 * make BuildButtonTemplate show a chip.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Color = MudBlazor.Color;

namespace PelriRa.Client.Components.ButtonContainer.Delivery
{
    public class ProofFileUploadButton : ComponentBase
    {
        [Parameter]
        public int? Id { get; set; }
        [Parameter] public Func<string, Task>? SetImageProof { get; set; }

        [Inject]
        private ISnackbar Snackbar { get; set; }
        [Parameter] public string ObjectImg { get; set; } = string.Empty;

        [Parameter]
        public IBrowserFile FileDataProof { get; set; }

        [Parameter]
        public EventCallback<IBrowserFile> OnFileDataChangedProof { get; set; }

        public string ImageData = string.Empty;
        /// <summary>
        /// 5 * 1024 * 1024 gives 5,242,880 bytes, used both by the size check and as the
        /// read-stream limit.
        /// </summary>
        private long maxFileSize = 1024 * 1024 * 5; // 5MB

        public string ImgString;
        private string imgName = "";
        private double imgSize;

        [Parameter] public string Title { get; set; } = string.Empty;
        /// <summary>
        /// Allocates a buffer of exactly file.Size bytes and fills it with repeated reads, because
        /// one ReadAsync may return fewer bytes. If the stream ends early, the unfilled tail stays
        /// zero. OpenReadStream throws past maxFileSize, which the caller has already ruled out.
        /// </summary>
        private async Task<string> ConvertImgToString(IBrowserFile file)
        {
            var imgBytes = new byte[file.Size];
            using (var stream = file.OpenReadStream(maxFileSize))
            {
                var totalRead = 0;
                while (totalRead < imgBytes.Length)
                {
                    var read = await stream.ReadAsync(imgBytes.AsMemory(totalRead));
                    if (read == 0)
                    {
                        break;
                    }
                    totalRead += read;
                }
            }
            return Convert.ToBase64String(imgBytes);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudFileUpload<IReadOnlyList<IBrowserFile>>>(0);
            builder.AddComponentParameter(1, "OnFilesChanged",
                EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnInputFileChangedProof));
            builder.AddComponentParameter(2, "AppendMultipleFiles", true);
            builder.AddComponentParameter(3, "Hidden", false);
            builder.AddComponentParameter(4, "Class", "flex-1");
            builder.AddComponentParameter(5, "InputClass", "absolute mud-width-full mud-height-full overflow-hidden z-20");
            builder.AddComponentParameter(6, "InputStyle", "opacity:0");
            builder.AddComponentParameter(7, "ActivatorContent",
                (RenderFragment)BuildButtonTemplate);
            builder.CloseComponent();
        }

        private void BuildButtonTemplate(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Outlined", true);
            builder.AddComponentParameter(2, "Class", "pb-8 pt-5 relative rounded-lg border-2 border-dashed pa-4 mud-width-full mud-height-full z-10");
            builder.AddComponentParameter(3, "Style", " text-align: center; background-color: #F2FFF6;");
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
                    text.AddContent(15, Title);
                    text.AddMarkupContent(16, "<br>image here.");
                }));
                content.CloseComponent();
                // imgName is only set after an image has been loaded, so the chip appears from
                // then on and always shows the latest one.
                if (imgName != "")
                {
                    content.OpenComponent<MudChip<string>>(17);
                    content.AddComponentParameter(18, "Color", Color.Dark);
                    content.AddComponentParameter(19, "Class", "mt-3 py-7");
                    content.AddComponentParameter(20, "ChildContent", (RenderFragment)(chip =>
                    {
                        chip.AddContent(21, imgName);
                        chip.AddMarkupContent(22, " <br> ");
                        // imgSize is already in megabytes rounded to two places, for example 1.5
                        // for a 1,572,864-byte file.
                        chip.AddContent(23, imgSize);
                        chip.AddContent(24, " mb");
                    }));
                    content.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }



        /// <summary>
        /// Only the first selected file is handled, even if several are chosen.
        /// </summary>
        private async Task OnInputFileChangedProof(InputFileChangeEventArgs e)
        {
            if (e != null && e.FileCount > 0)
            {
                // Passing FileCount as the limit keeps GetMultipleFiles from throwing for too many
                // files. Index 0 is then the only file used.
                var file = e.GetMultipleFiles(e.FileCount)[0];
                            
                FileDataProof = file;
                if (FileDataProof != null)
                {
                    // The parent is told of the file before the size and type checks, so it
                    // receives a file even when the checks below then reject it.
                    await OnFileDataChangedProof.InvokeAsync(FileDataProof);
                }

                // Size is checked before type here, the reverse of the order used in
                // DeliveryListUploadButton.isImageValid.
                if (file.Size > maxFileSize)
                {

                Snackbar.Add("The uploaded image is too large.", MudBlazor.Severity.Error, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                });
                    return;
                }
                if (file.ContentType != "image/jpeg" && file.ContentType != "image/png" && file.ContentType != "image/jpg")
                {
                Snackbar.Add("Please upload a valid image.", MudBlazor.Severity.Error, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                });
                    return;
                }
                ImgString = await this.ConvertImgToString(file);
                if (!string.IsNullOrEmpty(ImgString))
                {

                    // For a PNG this gives data:image/png;base64, followed by the encoded bytes, a
                    // string that can be used directly as an image source.
                    ImageData = $"data:{file.ContentType};base64,{ImgString}";
                    ObjectImg = ImageData;
                    imgName = FileDataProof.Name;
                    // Dividing by 1048576, the number of bytes in a megabyte, turns 1,572,864
                    // bytes into 1.5.
                    imgSize = Math.Round(file.Size / 1048576.0, 2);
                    if (SetImageProof is not null)
                    {
                        await SetImageProof.Invoke(ImageData);
                    }
                    // Re-renders so the chip with the new name and size appears.
                    StateHasChanged();
                }
            }
        }
    }
}
