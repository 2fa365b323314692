// Stand-in for the missing backend: the api/... endpoints the client calls, the SignalR hub and the
// uploads, on an in-memory store loaded from seed.json; it also hosts the client.
using System.Text.Json.Serialization;
using PelriRa.Server;
using PelriRa.Server.Endpoints;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddSingleton(sp => Store.Load(Path.Combine(builder.Environment.ContentRootPath, "seed.json")));
builder.Services.AddSingleton<Tokens>();
builder.Services.AddSignalR();
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles);

var app = builder.Build();

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();

app.MapAuthEndpoints();
app.MapAccountEndpoints();
app.MapBlobStorageEndpoints();
app.MapProductEndpoints();
app.MapMenuItemEndpoints();
app.MapDashboardEndpoints();
app.MapUserEndpoints();
app.MapBranchEndpoints();
app.MapMasterLocationEndpoints();
app.MapOrderEndpoints();
app.MapExpenseEndpoints();
app.MapPosDiscountEndpoints();
app.MapAnnouncementEndpoints();
app.MapAttendanceEndpoints();
app.MapWarehouseEndpoints();

app.MapHub<ServiceHub>("/serviceHub");
app.Map("api/{**path}", () => Results.NotFound());
app.MapFallbackToFile("index.html");

app.Run();

