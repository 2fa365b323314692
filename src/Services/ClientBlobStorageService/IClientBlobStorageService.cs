/*
 * Declares image uploads. Single files arrive as IBrowserFile and return one string, while batches
 * return a list of strings.
 */
using Microsoft.AspNetCore.Components.Forms;

namespace PelriRa.Client.Services.ClientBlobStorageService;

public interface IClientBlobStorageService
{
    Task<string> UploadMenuItem(IBrowserFile payload);

    Task<string> UploadExpense(IBrowserFile payload);

    Task<string> UploadAvatar(IBrowserFile payload);

    /// <summary>
    /// Batch uploads take a ready-built MultipartFormDataContent, so callers must assemble the form
    /// parts before calling.
    /// </summary>
    Task<List<string>> UploadRawRFM(MultipartFormDataContent payload);

    Task<List<string>> UploadPeeledRFM(MultipartFormDataContent payload);

    Task<List<string>> UploadRottenRFM(MultipartFormDataContent payload);

    Task<string> UploadDeliveryReceipt(IBrowserFile payload);

    Task<string> UploadDeliveryProof(IBrowserFile payload);

    Task<string> UploadAttendance(IBrowserFile payload);
    Task<List<string>> UploadCarouselImgs(MultipartFormDataContent payload);
}
