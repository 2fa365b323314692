// Part of the stand-in for the missing backend: uploads are saved under uploads/ and served back
// at /uploads/<name>.
namespace PelriRa.Server.Endpoints;

public static class BlobStorageEndpoints
{
    /// <summary>
    /// The routes that take several files at once answer a list of URLs, in the order sent.
    /// </summary>
    private static readonly string[] ManyFileRoutes = { "upload-rfm-raw", "upload-rfm-peeled", "upload-rfm-rotten", "upload-carousel" };

    public static void MapBlobStorageEndpoints(this WebApplication app)
    {
        var folder = Path.Combine(app.Environment.ContentRootPath, "uploads");
        Directory.CreateDirectory(folder);

        app.MapPost("api/BlobStorage/{route}", async (string route, HttpRequest request) =>
        {
            IFormFileCollection files;
            // An empty multipart body has a section without a Content-Disposition: it carries no file.
            try { files = (await request.ReadFormAsync()).Files; }
            catch (InvalidDataException) { files = new FormFileCollection(); }
            var urls = new List<string>();
            foreach (var file in files)
            {
                var name = $"{Guid.NewGuid():N}{Path.GetExtension(file.FileName)}";
                await using var stream = File.Create(Path.Combine(folder, name));
                await file.CopyToAsync(stream);
                urls.Add($"/uploads/{name}");
            }
            if (ManyFileRoutes.Contains(route)) return Results.Ok(urls);
            return urls.Count == 0 ? Results.BadRequest("No file") : Results.Text(urls[0]);
        }).DisableAntiforgery();

        app.MapGet("uploads/{name}", (string name) =>
        {
            var path = Path.Combine(folder, Path.GetFileName(name));
            return File.Exists(path) ? Results.File(path, ContentType(path)) : Results.NotFound();
        });
    }

    private static string ContentType(string path) => Path.GetExtension(path).ToLowerInvariant() switch
    {
        ".png" => "image/png",
        ".gif" => "image/gif",
        ".webp" => "image/webp",
        _ => "image/jpeg"
    };
}
