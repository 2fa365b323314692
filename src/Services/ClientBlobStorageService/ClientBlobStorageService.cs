/*
 * Uploads files for menu items, expenses, delivery receipts and proofs, attendance, avatars,
 * carousel images and three RFM categories by posting multipart form data to endpoints under
 * api/BlobStorage. Methods that take an IBrowserFile wrap it in a one-part form themselves, cap it
 * at 5 MB and return the response body as text. Methods that take a ready MultipartFormDataContent
 * send it unchanged and parse the response as a JSON list of strings. Each method turns a
 * non-success status into an empty result instead of throwing, so callers must test for an empty
 * string or list.
 */
using Microsoft.AspNetCore.Components.Forms;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace PelriRa.Client.Services.ClientBlobStorageService
{
    /// <summary>
    /// Holds no state besides the injected HttpClient, whose base address resolves the relative api
    /// paths below.
    /// </summary>
    public class ClientBlobStorageService : IClientBlobStorageService
    {
        private readonly HttpClient _http;
        public ClientBlobStorageService(HttpClient http) { _http = http; }
        /// <summary>
        /// Each single-file method follows this pattern and differs only in the endpoint: on
        /// success it returns whatever text the server writes, and on failure it returns an empty
        /// string.
        /// </summary>
        public async Task<string> UploadMenuItem(IBrowserFile payload)
        {
            // 5 × 1024 × 1024 = 5,242,880 bytes; a larger file makes OpenReadStream throw, so the
            // exception reaches the caller and no request is sent.
            var maxAllowedFileSize = 1024 * 1024 * 5; // 5 MB
            // Disposed when the method returns, which also disposes the StreamContent and the
            // browser stream it wraps; the single part is named files with the quote marks written
            // into the name, and keeps the file's name and content type.
            using var content = new MultipartFormDataContent
            {
                { new StreamContent(payload.OpenReadStream(maxAllowedFileSize)) { Headers = { ContentType = new MediaTypeHeaderValue(payload.ContentType)}}, "\"files\"", payload.Name }
            };
            // Only the status code decides the outcome; on a failed status the body is never read.
            var response = await _http.PostAsync("api/BlobStorage/upload-menu-item", content);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            // Because empty string is the failure signal, a caller cannot tell a rejected upload
            // from a success whose body was empty.
            return string.Empty;
        }

        public async Task<string> UploadExpense(IBrowserFile payload)
        {
            var maxAllowedFileSize = 1024 * 1024 * 5; // 5 MB
            using var content = new MultipartFormDataContent
            {
                { new StreamContent(payload.OpenReadStream(maxAllowedFileSize)) { Headers = { ContentType = new MediaTypeHeaderValue(payload.ContentType)}}, "\"files\"", payload.Name }
            };
            var response = await _http.PostAsync("api/BlobStorage/upload-expense", content);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            return string.Empty;
        }

        /// <summary>
        /// The caller builds and owns the form content; it is neither inspected nor disposed here,
        /// so part names and size limits are set by the caller.
        /// </summary>
        public async Task<List<string>> UploadRawRFM(MultipartFormDataContent payload)
        {
            var response = await _http.PostAsync("api/BlobStorage/upload-rfm-raw",payload);
            // Starts empty so that a failed status and a JSON null body both yield an empty list
            // rather than null.
            var data = new List<string>();
            if(response.IsSuccessStatusCode)
            {
                // The body must be a JSON array of strings, for example ["a","b"] gives two
                // entries; any other JSON shape makes this call throw.
                var res = await response.Content.ReadFromJsonAsync<List<string>>();
                if(res is not null)
                {
                    data = res;
                }
            }
            return data;
        }
        /// <summary>
        /// Same flow as UploadRawRFM, posted to the peeled endpoint.
        /// </summary>
        public async Task<List<string>> UploadPeeledRFM(MultipartFormDataContent payload)
        {
            var response = await _http.PostAsync("api/BlobStorage/upload-rfm-peeled",payload);
            var data = new List<string>();
            if(response.IsSuccessStatusCode)
            {
                var res = await response.Content.ReadFromJsonAsync<List<string>>();
                if(res is not null)
                {
                    data = res;
                }
            }
            return data;
        }
        /// <summary>
        /// Same flow again, posted to the rotten endpoint.
        /// </summary>
        public async Task<List<string>> UploadRottenRFM(MultipartFormDataContent payload)
        {
            var response = await _http.PostAsync("api/BlobStorage/upload-rfm-rotten",payload);
            var data = new List<string>();
            if(response.IsSuccessStatusCode)
            {
                var res = await response.Content.ReadFromJsonAsync<List<string>>();
                if(res is not null)
                {
                    data = res;
                }
            }
            return data;
        }
        /// <summary>
        /// Same single-file flow as UploadMenuItem, including the 5 MB cap, with its own endpoint.
        /// </summary>
        public async Task<string> UploadDeliveryReceipt(IBrowserFile payload)
        {
            var maxAllowedFileSize = 1024 * 1024 * 5; // 5 MB
            using var content = new MultipartFormDataContent
            {
                { new StreamContent(payload.OpenReadStream(maxAllowedFileSize)) { Headers = { ContentType = new MediaTypeHeaderValue(payload.ContentType)}}, "\"files\"", payload.Name }
            };
            var response = await _http.PostAsync("api/BlobStorage/upload-delivery-receipt", content);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            return string.Empty;
        }

        /// <summary>
        /// Same single-file flow, posted to the delivery-proof endpoint.
        /// </summary>
        public async Task<string> UploadDeliveryProof(IBrowserFile payload)
        {
            var maxAllowedFileSize = 1024 * 1024 * 5; // 5 MB
            using var content = new MultipartFormDataContent
            {
                { new StreamContent(payload.OpenReadStream(maxAllowedFileSize)) { Headers = { ContentType = new MediaTypeHeaderValue(payload.ContentType)}}, "\"files\"", payload.Name }
            };
            var response = await _http.PostAsync("api/BlobStorage/upload-delivery-proof", content);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            return string.Empty;
        }

        /// <summary>
        /// Same single-file flow, posted to the attendance endpoint.
        /// </summary>
        public async Task<string> UploadAttendance(IBrowserFile payload)
        {
            var maxAllowedFileSize = 1024 * 1024 * 5; // 5 MB
            using var content = new MultipartFormDataContent
            {
                { new StreamContent(payload.OpenReadStream(maxAllowedFileSize)) { Headers = { ContentType = new MediaTypeHeaderValue(payload.ContentType)}}, "\"files\"", payload.Name }
            };
            var response = await _http.PostAsync("api/BlobStorage/upload-attendance", content);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            return string.Empty;
        }

        /// <summary>
        /// Same list flow as the RFM uploads, posted to the carousel endpoint.
        /// </summary>
        public async Task<List<string>> UploadCarouselImgs(MultipartFormDataContent payload)
        {
            var response = await _http.PostAsync("api/BlobStorage/upload-carousel", payload);
            var data = new List<string>();
            if (response.IsSuccessStatusCode)
            {
                var res = await response.Content.ReadFromJsonAsync<List<string>>();
                if (res is not null)
                {
                    data = res;
                }
            }
            return data;
        }

        /// <summary>
        /// Same single-file flow; the 5 MB cap applies to avatars too.
        /// </summary>
        public async Task<string> UploadAvatar(IBrowserFile payload)
        {
            var maxAllowedFileSize = 1024 * 1024 * 5; // 5 MB
            using var content = new MultipartFormDataContent
            {
                { new StreamContent(payload.OpenReadStream(maxAllowedFileSize)) { Headers = { ContentType = new MediaTypeHeaderValue(payload.ContentType)}}, "\"files\"", payload.Name }
            };
            var response = await _http.PostAsync("api/BlobStorage/upload-avatar", content);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            return string.Empty;
        }
    }
}
