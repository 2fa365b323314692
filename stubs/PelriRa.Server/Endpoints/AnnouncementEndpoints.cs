// Part of the stand-in for the missing backend: the announcements (api/announcement).
using PelriRa.Shared.DTOs.AnnouncementDTO;

namespace PelriRa.Server.Endpoints;

public static class AnnouncementEndpoints
{
    public static void MapAnnouncementEndpoints(this WebApplication app)
    {
        var announcement = app.MapGroup("api/announcement");

        announcement.MapPost("create-announcement", (CreateAnnouncementDTO payload, Store store) =>
        {
            if (string.IsNullOrWhiteSpace(payload.Title) || string.IsNullOrWhiteSpace(payload.Description)) return Results.Ok(0);
            lock (store.Gate)
            {
                var created = new Announcement
                {
                    Id = Store.NextId(store.Announcements, item => item.Id),
                    Title = payload.Title,
                    Description = payload.Description,
                    Role = payload.Role,
                    Created = DateTime.Now
                };
                store.Announcements.Add(created);
                return Results.Ok(created.Id);
            }
        });

        announcement.MapGet("get-all-announcement", (Store store) => Results.Ok(Newest(store)));

        announcement.MapGet("{id:int}", (int id, Store store) =>
            store.Announcements.FirstOrDefault(item => item.Id == id) is { } found ? Results.Ok(Dto(found)) : Results.NotFound());

        // The answer is the list that remains, also when the id was already gone.
        announcement.MapDelete("{id:int}", (int id, Store store) =>
        {
            lock (store.Gate)
            {
                store.Announcements.RemoveAll(item => item.Id == id);
                return Results.Ok(Newest(store));
            }
        });
    }

    private static List<GetAnnouncementDTO> Newest(Store store) =>
        store.Announcements.OrderByDescending(item => item.Created).ThenByDescending(item => item.Id).Select(Dto).ToList();

    private static GetAnnouncementDTO Dto(Announcement item) => new()
    {
        Id = item.Id,
        Title = item.Title,
        Description = item.Description,
        Created = item.Created
    };
}
