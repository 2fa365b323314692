// Part of the stand-in for the missing backend: the announcements.
using PelriRa.Shared.Enums;

namespace PelriRa.Server;

public partial class Store
{
    public List<Announcement> Announcements { get; set; } = new();
}

public class Announcement
{
    public int Id { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public AnnouncementRole Role { get; set; }
    public DateTime Created { get; set; }
}
