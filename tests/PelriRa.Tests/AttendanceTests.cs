/*
 * Drives the attendance pages in bUnit against the in-memory Store of AppTestContext, then checks
 * both the rendered markup and the Store. Each test first signs in a role. It then seeds rows with
 * AddRecord and sets up any JS calls. Only after that does it render the page inside MudBlazor's
 * providers through RenderWithProviders. The helpers find buttons, names, pagination and select
 * items by CSS selector and visible text, so the tests depend on the pages' data-title attributes
 * and button captions. The Messages list from the base context is where the tests read the
 * messages the pages show.
 */
using AngleSharp.Dom;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using PelriRa.Client.Components.Sidebar;
using PelriRa.Client.Pages.Attendance;
using PelriRa.Server;

namespace PelriRa.Tests;

public class AttendanceTests : AppTestContext
{
    /// <summary>
    /// User ids that seeded records are filed under. Records under Emil are the ones the employee
    /// sign-in produces, which the first test's final assertions rely on.
    /// </summary>
    private static readonly Guid Emil = Guid.Parse("7d3f1c2a-1111-4a7e-9c55-000000000003");
    private static readonly Guid Ward = Guid.Parse("7d3f1c2a-1111-4a7e-9c55-000000000002");
    /// <summary>
    /// Image bytes uploaded with an image/png content type as each step's photo. The tests check
    /// only that an upload path comes back, never the bytes.
    /// </summary>
    private static readonly byte[] Photo = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

    /// <summary>
    /// The page or menu inside the providers MudBlazor's dialogs and popovers need.
    /// </summary>
    private IRenderedComponent<IComponent> RenderWithProviders(Type page) => Render(builder =>
    {
        // The popover and dialog providers come before the page in the same tree, so the menus,
        // selects and dialogs the page opens have a host. The fixed sequence numbers 0 to 2 keep
        // the builder's diffing stable.
        builder.OpenComponent<MudPopoverProvider>(0);
        builder.CloseComponent();
        builder.OpenComponent<MudDialogProvider>(1);
        builder.CloseComponent();
        builder.OpenComponent(2, page);
        builder.CloseComponent();
    });

    /// <summary>
    /// Seeds one attendance row straight into the Store with the next free Id. Times are "HH:mm"
    /// strings for that day, and a null leaves that slot empty. By default a row runs 08:00 to
    /// 17:00 with no lunch, and time in and time out share one photo path. The returned object is
    /// the one added to the Store, so a test can read later edits from it.
    /// </summary>
    private AttendanceRecord AddRecord(Guid userId, DateTime date, string timeIn = "08:00", string timeOut = "17:00", string lunchIn = null, string lunchOut = null, string photo = "")
    {
        // AttendanceDate is cut to midnight and assigned before the OnDay calls below, which build
        // each time from this record.
        var record = new AttendanceRecord { Id = Store.NextId(Store.Attendances, record => record.Id), UserId = userId, AttendanceDate = date.Date, TimeInImage = photo, TimeOutImage = photo };
        // "09:15" parses to 9 h 15 min. A null string passes a null TimeSpan? instead of calling
        // Parse.
        record.TimeIn = record.OnDay(timeIn == null ? null : TimeSpan.Parse(timeIn));
        record.TimeOut = record.OnDay(timeOut == null ? null : TimeSpan.Parse(timeOut));
        record.LunchIn = record.OnDay(lunchIn == null ? null : TimeSpan.Parse(lunchIn));
        record.LunchOut = record.OnDay(lunchOut == null ? null : TimeSpan.Parse(lunchOut));
        Store.Attendances.Add(record);
        return record;
    }

    /// <summary>
    /// Matches on trimmed text and takes the last match when several buttons share a caption. Last
    /// throws when none match, which fails the test at that step.
    /// </summary>
    private static IElement Button(IRenderedComponent<IComponent> cut, string text) =>
        cut.FindAll("button").Last(button => button.TextContent.Trim() == text);

    /// <summary>
    /// Text of each Name cell in table order. The tests compare its count and order to tell which
    /// rows and which page are shown.
    /// </summary>
    private static List<string> Names(IRenderedComponent<IComponent> cut) =>
        cut.FindAll("td[data-title=Name]").Select(cell => cell.TextContent).ToList();

    /// <summary>
    /// Clicks the pagination button whose text is exactly the page number. Single throws if that
    /// button is missing or repeated.
    /// </summary>
    private static void GoToPage(IRenderedComponent<IComponent> cut, string number) =>
        cut.FindAll(".mud-pagination-item button").Single(button => button.TextContent == number).Click();

    private static void PickEmployee(IRenderedComponent<IComponent> cut, string name)
    {
        cut.Find(".mud-select .mud-input-control").Click();
        // The list items exist only once the popover has opened, so they are looked up after this
        // wait.
        cut.WaitForElement(".mud-popover-open .mud-list-item");
        cut.FindAll(".mud-popover-open .mud-list-item").Single(item => item.TextContent == name).Click();
    }

    /// <summary>
    /// Opens Set Attendance from the employee's menu and signs the step with the email and PIN.
    /// </summary>
    private static void OpenSetAttendance(IRenderedComponent<IComponent> cut, string pin)
    {
        cut.FindAll(".mud-nav-link").Single(link => link.TextContent.Contains("Set Attendance")).Click();
        cut.WaitForElement(".mud-dialog input");
        // The first dialog input takes the email and the second the PIN. On a wrong PIN the dialog
        // keeps both inputs, which the second test reuses to retry with only the PIN changed.
        cut.FindAll(".mud-dialog input")[0].Change("employee@pelrira.test");
        cut.FindAll(".mud-dialog input")[1].Change(pin);
        Button(cut, "NEXT").Click();
    }

    [Fact]
    public async Task An_employee_times_in_with_a_photo_and_goes_through_the_day_to_time_out()
    {
        await SignInAsEmployee();
        var cut = RenderWithProviders(typeof(WHEmployeeAuthorize));

        // The dialog must offer these steps in this order, one per opening. The check below reads
        // the step it preselects each round.
        foreach (var step in new[] { "Time In", "Lunch In", "Lunch Out", "Time Out" })
        {
            OpenSetAttendance(cut, "1357");
            cut.WaitForAssertion(() => Assert.Equal(step, cut.Find(".mud-dialog .mud-select input").GetAttribute("value")));
            // Each step uploads under its own file name, which is what lets the time-in and
            // time-out image paths differ at the end.
            cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(Photo, step + ".png", null, "image/png"));
            // The preview under /uploads/ shows the upload is stored. Submitting before it appears
            // would be refused as a step without a photo.
            cut.WaitForElement(".mud-dialog img[src^='/uploads/']");
            Button(cut, "SUBMIT").Click();
            // Waiting for the dialog to close makes the next OpenSetAttendance find a fresh
            // dialog.
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")));
        }

        var record = Assert.Single(Store.Attendances, record => record.UserId == Emil && record.AttendanceDate == DateTime.Today);
        Assert.All(new[] { record.TimeIn, record.LunchIn, record.LunchOut, record.TimeOut }, time => Assert.NotNull(time));
        Assert.StartsWith("/uploads/", record.TimeInImage);
        Assert.StartsWith("/uploads/", record.TimeOutImage);
        Assert.NotEqual(record.TimeInImage, record.TimeOutImage);
        Assert.Contains("Time In Successful", Messages);
        Assert.Contains("Attendance Submitted", Messages);

        // A fifth opening, after all four steps, shows the completion text instead of a step.
        OpenSetAttendance(cut, "1357");
        cut.WaitForAssertion(() => Assert.Contains("Emil Cruz, your attendance for today is complete.", cut.Find(".mud-dialog").TextContent));
    }

    [Fact]
    public async Task A_wrong_pin_is_refused_with_a_message_and_a_step_without_a_photo_is_not_sent()
    {
        await SignInAsEmployee();
        var cut = RenderWithProviders(typeof(WHEmployeeAuthorize));

        OpenSetAttendance(cut, "0000");
        cut.WaitForAssertion(() => Assert.Contains("Wrong email or PIN", Messages));
        // Two inputs still present means the dialog stayed on the email and PIN step.
        Assert.Equal(2, cut.FindAll(".mud-dialog input").Count);

        cut.FindAll(".mud-dialog input")[1].Change("1357");
        Button(cut, "NEXT").Click();
        cut.WaitForElement(".mud-dialog .mud-select");
        // Submitted with no upload, so nothing may reach the Store for today.
        Button(cut, "SUBMIT").Click();
        cut.WaitForAssertion(() => Assert.Contains("Take a photo first", Messages));
        Assert.DoesNotContain(Store.Attendances, record => record.AttendanceDate == DateTime.Today);
    }

    [Fact]
    public async Task The_power_user_pages_through_every_record_views_its_photo_and_edits_its_times()
    {
        await SignInAsPowerUser();
        // Eight older Ward rows plus today's row below add nine rows. The page reports 13 entries,
        // so four were already in the Store. Today's row is expected first, newest on top.
        for (var day = 2; day < 10; day++) AddRecord(Ward, DateTime.Today.AddDays(-day));
        var today = AddRecord(Emil, DateTime.Today, "09:15", "18:00", photo: "/uploads/emil.png");
        // The paging script is left without an answer: the rows must not wait for it.
        JSInterop.SetupVoid("TablePaginate");
        var cut = RenderWithProviders(typeof(AllAttendance));

        // Ten rows is the first page at the starting size. Page 2 then holds the remaining 13 − 10
        // = 3.
        cut.WaitForAssertion(() => Assert.Equal(10, Names(cut).Count));
        Assert.Equal("Emil Cruz", Names(cut)[0]);
        Assert.Contains("Showing 1 to 10 of 13 entries", cut.Markup);
        GoToPage(cut, "2");
        cut.WaitForAssertion(() => Assert.Equal(3, Names(cut).Count));
        // 20 rows a page from page 2 leaves one page, which shows every record and never none.
        var emptied = false;
        // The flag latches true if any render along the way shows the empty text, even if a later
        // render fills the table again.
        cut.OnMarkupUpdated += (_, _) => emptied |= cut.Markup.Contains("No results found");
        // The last MudSelect<int> on the page is taken as the page-size selector.
        var size = cut.FindComponents<MudSelect<int>>().Last();
        // Calls ValueChanged on the renderer's dispatcher, as a pick from the menu would, asking
        // for 20 rows a page.
        await cut.InvokeAsync(() => size.Instance.ValueChanged.InvokeAsync(20));
        cut.WaitForAssertion(() => Assert.Equal(13, Names(cut).Count));
        Assert.False(emptied);

        var row = cut.FindAll("tbody tr")[0];
        // The seeded row uses one path for both images, so the Time Out button must show that same
        // photo.
        row.QuerySelector("td[data-title='Time Out'] button").Click();
        cut.WaitForAssertion(() => Assert.Contains("ATTENDANCE IMAGE", cut.Find(".mud-dialog").TextContent));
        cut.WaitForElement(".mud-dialog img[src='/uploads/emil.png']");
        cut.Find(".mud-dialog .mud-button-close").Click();

        // The last cell holds the edit button. Its dialog has four time pickers, and the first
        // input, changed below, is time in.
        cut.FindAll("tbody tr")[0].QuerySelectorAll("td").Last().QuerySelector("button").Click();
        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindComponents<MudTimePicker>().Count));
        cut.FindAll(".mud-dialog input")[0].Change("07:30 AM");
        Button(cut, "EDIT").Click();

        // The edit must write to the object the Store holds. TimeIn becomes 7.5 h after midnight,
        // while TimeOut keeps 18:00.
        cut.WaitForAssertion(() => Assert.Equal(DateTime.Today.AddHours(7.5), today.TimeIn));
        Assert.Equal(DateTime.Today.AddHours(18), today.TimeOut);
        cut.WaitForAssertion(() => Assert.Contains("07:30 AM", cut.FindAll("tbody tr")[0].QuerySelector("td[data-title='Time In']").TextContent));
        Assert.Contains("Attendance Submitted", Messages);
    }

    [Theory]
    [InlineData(typeof(DailyAttendance))]
    [InlineData(typeof(WeeklyAttendance))]
    [InlineData(typeof(MonthlyAttendance))]
    [InlineData(typeof(YearlyAttendance))]
    public async Task Each_period_list_shows_its_own_records_searches_them_and_shows_the_photo(Type page)
    {
        await SignInAsWarehouseAdmin();
        var today = DateTime.Today;
        // Start of each list's period: the day itself, Monday of this week, the 1st of the month,
        // or 1 January. ((int)DayOfWeek + 6) % 7 counts days since Monday: Sunday 0 gives 6,
        // Monday 1 gives 0, Thursday 4 gives 3.
        var periodStart = page == typeof(DailyAttendance) ? today
            : page == typeof(WeeklyAttendance) ? today.AddDays(-(((int)today.DayOfWeek + 6) % 7))
            : page == typeof(MonthlyAttendance) ? new DateTime(today.Year, today.Month, 1)
            : new DateTime(today.Year, 1, 1);
        // Cleared so only the two rows below exist. Today's row must show in every list, and the
        // row one day before the period starts must be left out.
        Store.Attendances.Clear();
        AddRecord(Emil, today, photo: "/uploads/today.png");
        AddRecord(Ward, periodStart.AddDays(-1));
        JSInterop.SetupVoid("TablePaginate");
        var cut = RenderWithProviders(page);

        cut.WaitForAssertion(() => Assert.Equal(new[] { "Emil Cruz" }, Names(cut)));
        // Ward's row lies outside the period, so searching for it finds nothing.
        cut.Find(".search-input input").Change("ward");
        cut.WaitForAssertion(() => Assert.Contains("No results found", cut.Markup));
        // A new page size keeps the search.
        var rows = cut.FindComponent<MudSelect<int>>();
        await cut.InvokeAsync(() => rows.Instance.ValueChanged.InvokeAsync(20));
        cut.WaitForAssertion(() => Assert.Contains("No results found", cut.Markup));
        cut.Find(".search-input input").Change("emil");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Emil Cruz" }, Names(cut)));

        cut.Find("td[data-title='Time In'] button").Click();
        cut.WaitForElement(".mud-dialog img[src='/uploads/today.png']");
    }

    [Theory]
    [InlineData(typeof(DailyAttendance))]
    [InlineData(typeof(MonthlyAttendance))]
    [InlineData(typeof(YearlyAttendance))]
    [InlineData(typeof(AllAttendance))]
    public async Task A_search_typed_on_the_second_page_shows_just_its_matches(Type page)
    {
        await SignInAsPowerUser();
        Store.Attendances.Clear();
        // Twelve rows today: ten on page 1 and two on page 2, with the single Emil row among them.
        for (var i = 0; i < 11; i++) AddRecord(Ward, DateTime.Today);
        AddRecord(Emil, DateTime.Today);
        var cut = RenderWithProviders(page);
        cut.WaitForAssertion(() => Assert.Equal(10, Names(cut).Count));
        GoToPage(cut, "2");
        cut.WaitForAssertion(() => Assert.Equal(2, Names(cut).Count));

        // Typed while on page 2. The one match appears only if the list returns to its first page
        // of results.
        cut.Find(".search-input input").Change("emil");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Emil Cruz" }, Names(cut)));
    }

    [Fact]
    public async Task The_hours_column_takes_lunch_off_and_shows_NA_without_a_lunch()
    {
        await SignInAsPowerUser();
        Store.Attendances.Clear();
        // 08:00 to 16:45 is 8.75 h. Taking off the 30 min lunch from 12:00 to 12:30 gives
        // "8.25hrs". The row without lunch times shows N/A rather than 9 h.
        AddRecord(Emil, DateTime.Today, "08:00", "16:45", "12:00", "12:30");
        AddRecord(Ward, DateTime.Today, "08:00", "17:00");
        var cut = RenderWithProviders(typeof(AllAttendance));

        cut.WaitForAssertion(() => Assert.Equal(2, Names(cut).Count));
        var hours = cut.FindAll("td[data-title=Duration]").Select(cell => cell.TextContent.Trim()).ToList();
        Assert.Equal(new[] { "8.25hrs", "N/A" }, hours);
    }

    [Fact]
    public async Task The_employee_and_date_range_filter_keeps_the_chosen_name_and_whole_days()
    {
        await SignInAsPowerUser();
        Store.Attendances.Clear();
        var start = DateTime.Today.AddDays(-10);
        var end = DateTime.Today.AddDays(-5);
        // Ward has rows one day before the range, on each bound, and one day after. Emil's row on
        // the start day is excluded by name. The filter must therefore keep exactly the two bound
        // days, both inclusive.
        foreach (var date in new[] { start.AddDays(-1), start, end, end.AddDays(1) }) AddRecord(Ward, date);
        AddRecord(Emil, start);
        var cut = RenderWithProviders(typeof(AllAttendance));
        cut.WaitForAssertion(() => Assert.Equal(5, Names(cut).Count));

        PickEmployee(cut, "Ward Santos");
        var range = cut.FindComponent<MudDateRangePicker>();
        // Sets the range through its callback on the dispatcher. The filter applies only when
        // FILTER is clicked below.
        await cut.InvokeAsync(() => range.Instance.DateRangeChanged.InvokeAsync(new DateRange(start, end)));
        Button(cut, "FILTER").Click();

        cut.WaitForAssertion(() => Assert.Equal(new[] { "Ward Santos", "Ward Santos" }, Names(cut)));
        var dates = cut.FindAll("td[data-title=Date]").Select(cell => cell.TextContent).ToList();
        // Newest first: the end day, then the start day, each formatted yyyy-MM-dd.
        Assert.Equal(new[] { end.ToString("yyyy-MM-dd"), start.ToString("yyyy-MM-dd") }, dates);
        Assert.Contains("Ward Santos has been selected.", Messages);
    }

    [Fact]
    public async Task A_filter_chosen_on_the_second_page_starts_at_its_first_match()
    {
        await SignInAsPowerUser();
        Store.Attendances.Clear();
        // Twelve Ward rows going back from yesterday, plus Emil's row today, make 13, so page 2
        // shows three.
        for (var day = 1; day <= 12; day++) AddRecord(Ward, DateTime.Today.AddDays(-day));
        AddRecord(Emil, DateTime.Today);
        var cut = RenderWithProviders(typeof(AllAttendance));
        cut.WaitForAssertion(() => Assert.Equal(10, Names(cut).Count));
        GoToPage(cut, "2");
        cut.WaitForAssertion(() => Assert.Equal(3, Names(cut).Count));

        PickEmployee(cut, "Ward Santos");
        Button(cut, "FILTER").Click();

        // All twelve Ward rows match. The first page of results starts at yesterday, whereas
        // staying on page 2 would show two older rows.
        cut.WaitForAssertion(() => Assert.Equal(10, Names(cut).Count));
        Assert.Equal(DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), cut.Find("td[data-title=Date]").TextContent);
    }
}
