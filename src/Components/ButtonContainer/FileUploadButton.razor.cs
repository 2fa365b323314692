/*
 * Shows a dashed drop-zone that opens the file picker and turns the picked image into a base64
 * data URL. OnInputFileChanged rejects files over 5 MB or not JPEG/PNG with a snackbar, notifies
 * the parent through OnFileDataChanged, then reads the bytes via ConvertImgToString. The data URL
 * goes into ImageData and ObjectImg and to whichever of SetImageUrl, SetImageRaw and
 * SetImagePeeled are set, and imgName and imgSize make the next render show a chip with the file's
 * name and size.
 */
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Components.ButtonContainer;

public class FileUploadButton : ComponentBase
{
    [Inject] private ISnackbar Snackbar { get; set; } = default!;

    [Parameter] public int? Id { get; set; }
    [Parameter] public Func<string, Task>? SetImageUrl { get; set; }
    [Parameter] public Func<string, Task>? SetImageRaw { get; set; }
    [Parameter] public Func<string, Task>? SetImagePeeled { get; set; }
    [Parameter] public IBrowserFile FileData { get; set; }
    [Parameter] public string ObjectImg { get; set; } = string.Empty;
    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public EventCallback<IBrowserFile> OnFileDataChanged { get; set; }

    public string ImgString;
    public string ImageData = string.Empty;
    /// <summary>
    /// 5 × 1024 × 1024 = 5,242,880 bytes; used both for the size check and as the read limit passed
    /// to OpenReadStream.
    /// </summary>
    private long maxFileSize = 1024 * 1024 * 5; // 5MB
    private double imgSize;
    /// <summary>
    /// Stays empty until a file is read successfully; the chip is rendered only once it is
    /// non-empty.
    /// </summary>
    private string imgName = "";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudFileUpload<IReadOnlyList<IBrowserFile>>>(0);
        builder.AddComponentParameter(1, "OnFilesChanged", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnInputFileChanged));
        builder.AddComponentParameter(2, "AppendMultipleFiles", true);
        builder.AddComponentParameter(3, "Hidden", false);
        builder.AddComponentParameter(4, "Class", "flex-1");
        // The real input is stretched over the whole area, made invisible by InputStyle and
        // stacked above the paper (z-20 over z-10), so a click anywhere on the drop-zone lands on
        // the input and opens the picker.
        builder.AddComponentParameter(5, "InputClass", "absolute mud-width-full mud-height-full overflow-hidden z-20");
        builder.AddComponentParameter(6, "InputStyle", "opacity:0");
        builder.AddAttribute(7, "ActivatorContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudPaper>(8);
            paper.AddComponentParameter(9, "Outlined", true);
            paper.AddComponentParameter(10, "Class", "pb-8 pt-5 relative rounded-lg border-2 border-dashed pa-4 mud-width-full mud-height-full z-10");
            paper.AddComponentParameter(11, "Style", " text-align: center; background-color: #F2FFF6;");
            paper.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudImage>(13);
                content.AddComponentParameter(14, "Src", "images/form_tables_imgs/upload.png");
                content.AddComponentParameter(15, "Width", 70);
                content.AddComponentParameter(16, "Class", "mt-4 mb-2");
                content.CloseComponent();
                content.AddMarkupContent(17, "\n            ");
                content.OpenComponent<MudText>(18);
                content.AddComponentParameter(19, "Typo", Typo.h6);
                content.AddComponentParameter(20, "Style", "font-family: 'Poppins'; font-size: 16px;");
                content.AddAttribute(21, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(22, "Click to upload ");
                    text.AddContent(23, Title);
                    text.AddMarkupContent(24, "<br>image here.");
                }));
                content.CloseComponent();

                if (imgName != "")
                {
                    content.OpenComponent<MudChip<string>>(25);
                    content.AddComponentParameter(26, "Color", Color.Dark);
                    content.AddComponentParameter(27, "Class", "mt-3 py-7");
                    content.AddAttribute(28, "ChildContent", (RenderFragment)(chip =>
                    {
                        chip.AddContent(29, imgName);
                        chip.AddMarkupContent(30, " <br> ");
                        chip.AddContent(31, imgSize);
                        chip.AddContent(32, " mb");
                    }));
                    content.CloseComponent();
                }
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private async Task<string> ConvertImgToString(IBrowserFile file)
    {
        // The buffer is sized from the reported file size; the file has already passed the 5 MB
        // check, so this stays within maxFileSize.
        var buffer = new byte[file.Size];
        await using var stream = file.OpenReadStream(maxFileSize);
        int read = 0;
        // ReadAsync may return fewer bytes than asked, so reading loops until the buffer is full;
        // a zero count means the stream ended early and stops the loop, leaving any unread tail as
        // zero bytes.
        while (read < buffer.Length)
        {
            int count = await stream.ReadAsync(buffer.AsMemory(read));
            if (count == 0) break;
            read += count;
        }
        return Convert.ToBase64String(buffer);
    }

    /// <summary>
    /// Handles a newly picked file: validates size and type, notifies the parent, then builds the
    /// data URL and pushes it out. The input lets several files be picked at once; the first is
    /// taken.
    /// </summary>
    private async Task OnInputFileChanged(InputFileChangeEventArgs e)
    {
        if (e is not null && e.FileCount > 0)
        {
            // FileCount is passed as the limit so GetMultipleFiles does not throw when more files
            // are picked than its default maximum.
            var file = e.GetMultipleFiles(e.FileCount)[0];
            // FileData is set before the checks, so a rejected file is still held here even though
            // the parent is not told about it.
            FileData = file;

            if (file.Size > maxFileSize)
            {
                // The snackbar fades in over 200 ms, stays 2.5 s and fades out over 400 ms.
                Snackbar.Add("The uploaded image is too large.", Severity.Error, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                });
                return;
            }

            // Only these three reported content types pass; anything else, such as image/gif, is
            // rejected.
            if (file.ContentType != "image/jpeg" && file.ContentType != "image/png" && file.ContentType != "image/jpg")
            {
                Snackbar.Add("Please upload a valid image.", Severity.Error, config =>
                {
                    config.ShowTransitionDuration = 200;
                    config.HideTransitionDuration = 400;
                    config.VisibleStateDuration = 2500;
                });
                return;
            }

            if (FileData is not null)
            {
                // The parent is told about the file only once it has passed the checks above, so
                // a rejected file is never handed on for upload.
                await OnFileDataChanged.InvokeAsync(FileData);
            }

            ImgString = await ConvertImgToString(file);

            // An empty file gives an empty base64 string, so no name, size or callbacks are set
            // and the chip does not appear.
            if (!string.IsNullOrEmpty(ImgString))
            {
                imgName = FileData.Name!;
                // Bytes to megabytes, e.g. 1,500,000 / 1024 / 1024 ≈ 1.4305, rounded to 1.43 and
                // shown in the chip as "1.43 mb".
                double rawImageSize = file.Size / 1024.0 / 1024.0;
                imgSize = Math.Round(rawImageSize, 2);
                // Builds a data URL such as data:image/png;base64,... that can serve directly as
                // an image source.
                ImageData = "data:" + file.ContentType + ";base64," + ImgString;
                ObjectImg = this.ImageData;

                // Each setter present receives the same data URL, awaited one after another in
                // this order.
                if (SetImageUrl is not null)
                {
                    await SetImageUrl(ImageData);
                }

                if (SetImageRaw is not null)
                {
                    await SetImageRaw(ImageData);
                }

                if (SetImagePeeled is not null)
                {
                    await SetImagePeeled(ImageData);
                }

                // Re-renders so the chip shows the new name and size.
                StateHasChanged();
            }

        }
    }

}
