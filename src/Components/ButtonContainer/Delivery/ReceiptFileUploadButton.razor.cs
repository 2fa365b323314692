/*
 * Lets the user pick one receipt image, turns it into a base64 data URL and hands it to the
 * parent. On a file change the first picked file goes to the parent through
 * OnFileDataChangedReceipt. Only then is it checked against the 5 MB limit and the JPEG/PNG types.
 * An accepted file is read in full into ImageData and ObjectImg, its name and size in MB are kept,
 * SetImageReceipt gets the data URL, and the component re-renders.
 */
using System;
using System.Threading.Tasks;
using PelriRa.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
namespace PelriRa.Client.Components.ButtonContainer.Delivery
{
    public partial class ReceiptFileUploadButton
    {
        [Inject] ISnackbar Snackbar { get; set; }
        public string ImageData = string.Empty;
        /// <summary>
        /// 1024 * 1024 * 5 = 5,242,880 bytes; the same value is the rejection threshold and the
        /// read cap in ConvertImgToString.
        /// </summary>
        long maxFileSize = 1024 * 1024 * 5;
        [Parameter] public string ObjectImg { get; set; } = string.Empty;
        public string ImgString;
        string imgName = "";
        double imgSize;
        [Parameter] public string Title { get; set; } = string.Empty;
        [Parameter] public int? Id { get; set; }
        [Parameter] public Func<string, Task>? SetImageReceipt { get; set; }
        [Parameter] public IBrowserFile? FileDataReceipt { get; set; }
        [Parameter] public EventCallback<IBrowserFile> OnFileDataChangedReceipt { get; set; }


        private async Task<string> ConvertImgToString(IBrowserFile file)
        {
            // The buffer takes the file's reported length; the caller reaches here only after the
            // size check, so it holds at most 5 MB.
            var buffer = new byte[file.Size];
            // One ReadAsync may return fewer bytes than asked, so reading goes on until the buffer
            // is full or the stream ends.
            await using var stream = file.OpenReadStream(maxFileSize);
            await stream.ReadAtLeastAsync(buffer, buffer.Length, throwOnEndOfStream: false);
            // Base64 grows the data by about 4/3, so a 3 MB image becomes a string of about 4 MB.
            return Convert.ToBase64String(buffer);
        }

        /// <summary>
        /// The parent is notified of the new file before the size and type checks, so it receives
        /// rejected files too. Of several files picked at once, the first is taken.
        /// </summary>
        private async Task OnInputFileChangedReceipt(InputFileChangeEventArgs e)
        {
            if (e != null && e.FileCount > 0)
            {
                // Passing FileCount as the limit keeps GetMultipleFiles from throwing when several
                // files are picked.
                var file = e.GetMultipleFiles(e.FileCount)[0];
                FileDataReceipt = file;
                if (FileDataReceipt != null)
                {
                    await OnFileDataChangedReceipt.InvokeAsync(FileDataReceipt);
                }

                if (file.Size > maxFileSize)
                {
                    Snackbar.Add("The uploaded image is too large.", Severity.Error, config =>
                    {
                        config.ShowTransitionDuration = 200;
                        config.HideTransitionDuration = 400;
                        config.VisibleStateDuration = 2500;
                    }, "");
                }
                else if (file != null)
                {
                    // Only these three exact MIME strings pass; any other type, including an empty
                    // one, gets the error message.
                    if (file.ContentType != "image/jpeg" && file.ContentType != "image/png" && file.ContentType != "image/jpg")
                    {
                        Snackbar.Add("Please upload a valid image.", Severity.Error, config =>
                        {
                            config.ShowTransitionDuration = 200;
                            config.HideTransitionDuration = 400;
                            config.VisibleStateDuration = 2500;
                        }, "");
                    }
                    else
                    {
                        ImgString = await ConvertImgToString(file);
                        if (!string.IsNullOrEmpty(ImgString))
                        {
                            // Gives a string like "data:image/png;base64," followed by ImgString,
                            // which can serve directly as an image source.
                            ImageData = ("data:" + file.ContentType + ";base64," + ImgString);
                            ObjectImg = ImageData;
                            imgName = FileDataReceipt.Name;
                            // 1048576.0 is 1024 * 1024, so 2,621,440 bytes becomes 2.5.
                            imgSize = Math.Round(file.Size / 1048576.0, 2);
                            if (SetImageReceipt != null)
                            {
                                await SetImageReceipt(ImageData);
                            }
                            // Re-renders after the awaited read so the new image, name and size
                            // show.
                            StateHasChanged();
                        }
                    }
                }
            }
        }

    }
}
