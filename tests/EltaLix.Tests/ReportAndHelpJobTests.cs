/*
 * Checks the sales report and the help page. SalesAroundToday moves the first three seeded sales
 * to 09:00 today, yesterday and 40 days ago, so the totals do not depend on when the tests run.
 * OpenReports logs in, opens Reports and waits for a Net Sales row, and Row reads one report line
 * by its left column. Run performs an action and waits until the fetched report's StartDate
 * matches the chosen one. FaultTests reuses SalesAroundToday, OpenReports and Row.
 */
using System.Text.Json.Nodes;
using EltaLix.Configuration;
using EltaLix.View;
using EltaLix.ViewModel;
using Microsoft.Maui.Controls.Maps;
using Xunit;

namespace EltaLix.Tests;

/// <summary>Jobs 21 and 22: the sales report and help.</summary>
public class ReportAndHelpJobTests
{
    /// <summary>The seeded sales moved to today, yesterday and 40 days ago.</summary>
    internal static void SalesAroundToday(JsonObject data)
    {
        // Day offsets for the first three sales, in seed order.
        var days = new[] { 0, -1, -40 };
        var sales = data["Sales"]!.AsArray();
        for (var i = 0; i < 3; i++)
            sales[i]!["Time"] = DateTime.Today.AddDays(days[i]).AddHours(9).ToString("s");
    }

    internal static string? Row(ReportViewModel viewModel, string name) => viewModel.ReportResult.FirstOrDefault(r => r.ColumnLeft == name)?.ColumnRight;

    internal static ReportViewModel OpenReports(TestApp app)
    {
        app.Login();
        app.Open("Reports");
        var viewModel = (ReportViewModel)app.WaitForPage<ReportView>().BindingContext;
        TestApp.WaitFor(() => !viewModel.IsBusy && Row(viewModel, "= Net Sales") != null, "report");
        return viewModel;
    }

    static void Run(ReportViewModel viewModel, Action action)
    {
        action();
        // Comparing Report.StartDate with StartDate ties the wait to the report for the new range,
        // not the one shown before it.
        TestApp.WaitFor(() => !viewModel.IsBusy && viewModel.Report.StartDate == viewModel.StartDate, "report");
    }

    [Fact]
    public void ReportsTodayThenEachRangeAndChosenDates()
    {
        using var app = new TestApp(data: SalesAroundToday);
        var viewModel = OpenReports(app);
        var page = app.Page;

        // Only today's sale counts: 19.00 net plus 1.60 tax gives 20.60, paid as 10.60 cash and
        // 10.00 credit.
        Assert.Equal("$19.00", Row(viewModel, "= Net Sales"));
        Assert.Equal("$1.60", Row(viewModel, "+ Taxes"));
        Assert.Equal("$20.60", Row(viewModel, "= Total Sales"));
        Assert.Equal("$10.60", Row(viewModel, "Cash"));
        Assert.Equal("$10.00", Row(viewModel, "Credit"));
        Assert.Equal("$10.00", Row(viewModel, "Total Electronic PMTS"));
        // Rows with nothing to show are left out, so Row returns null for them.
        Assert.Null(Row(viewModel, "- Lottery Payouts"));
        Assert.Null(Row(viewModel, "Tax 2"));

        // Finds this week's Monday. (day+6)%7 is the number of days since Monday, so on a Sunday
        // (0) this is 6 and on a Monday (1) it is 0.
        var monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
        Run(viewModel, () => TestApp.Tap(page, "Weekly"));
        Assert.Equal(monday, viewModel.StartDate);
        Run(viewModel, () => viewModel.BackArrowCommand.Execute(null));
        Assert.Equal(monday.AddDays(-7), viewModel.StartDate);
        // Finds the first of the month: on the 15th this is AddDays(-14).
        var first = DateTime.Today.AddDays(1 - DateTime.Today.Day);
        Run(viewModel, () => TestApp.Tap(page, "Monthly"));
        Assert.Equal(first, viewModel.StartDate);
        Run(viewModel, () => viewModel.NextArrowCommand.Execute(null));
        Assert.Equal(first.AddMonths(1), viewModel.StartDate);

        // A custom range that covers only the day of the sale 40 days back.
        viewModel.StartDate = DateTime.Today.AddDays(-40);
        viewModel.EndDate = DateTime.Today.AddDays(-40);
        Run(viewModel, () => TestApp.Toolbar(page, "Run"));
        // That sale was 7.00 in cash, all tax-exempt, with no electronic payment.
        Assert.Equal("$7.00", Row(viewModel, "Cash"));
        Assert.Equal("$7.00", Row(viewModel, "Tax Exempt"));
        Assert.Equal("$0.00", Row(viewModel, "Total Electronic PMTS"));

        // With the store's server gone, Run says so.
        Config.Url = "http://127.0.0.1:9";
        TestApp.Toolbar(page, "Run");
        Assert.Contains("Unable to get sales by date report", app.WaitForDialog("Error!").Message);
    }

    static HelpView OpenHelp(TestApp app)
    {
        app.Open("Help");
        return app.WaitForPage<HelpView>();
    }

    [Fact]
    public void HelpShowsStatusAndMapAndTextsSupport()
    {
        using var app = new TestApp();
        var page = OpenHelp(app);
        var now = DateTime.Now;
        // Support counts as open on weekdays from 08:30 to before 17:00 local time, and the
        // expected label follows the same rule.
        var open = now.DayOfWeek is not (DayOfWeek.Saturday or DayOfWeek.Sunday) && now.TimeOfDay >= new TimeSpan(8, 30, 0) && now.TimeOfDay < new TimeSpan(17, 0, 0);
        Assert.Equal(open ? "We are avaliable" : "After Hours Active. \nPlease call and leave a voicemail. \nWe will call back shortly.", page.FindByName<Label>("CurrentStatus").Text);
        Assert.Equal("Contoso Support Office", page.FindByName<Microsoft.Maui.Controls.Maps.Map>("map").Pins[0].Label);

        var answers = new Dictionary<string, string> { ["Name of business?"] = "Corner Market", ["Business phone number?"] = "555-0100", ["Your Name?"] = "Pat", ["What seems to be the issue?"] = "Printer jammed" };
        // On the first pass, "Your Name?" goes unanswered, so no SMS is sent.
        app.Host.Answer = d => d.Message == "Your Name?" ? null : answers.GetValueOrDefault(d.Message!);
        TestApp.Tap(page, "Text");
        app.WaitForDialog("Report Issue");
        TestApp.WaitFor(() => app.Host.Dialogs.Any(d => d.Message == "Your Name?"), "prompt");
        Assert.Null(app.Host.Sms.Last);

        app.Host.Answer = d => answers.GetValueOrDefault(d.Message!);
        TestApp.Tap(page, "Text");
        TestApp.WaitFor(() => app.Host.Sms.Last != null, "sms");
        // The body lists the business, phone and name, then a blank line and the issue.
        Assert.Equal("Store Name: Corner Market\nStore Phone: 555-0100\nCurrent User: Pat\n\nPrinter jammed", app.Host.Sms.Last!.Body);
        Assert.Equal(new[] { "555-555-0100" }, app.Host.Sms.Last.Recipients);
    }

    [Fact]
    public void LoggedInHelpEmailsSupportAndOpensThePrivacyPage()
    {
        using var app = new TestApp();
        app.Login();
        var page = OpenHelp(app);
        // Answers every prompt with the issue and nothing else.
        app.Host.Answer = d => d.Kind == "prompt" ? "Scanner broken" : null;

        TestApp.Tap(page, "Email");
        TestApp.WaitFor(() => app.Host.Email.Last != null, "email");
        Assert.Equal("Need Help!", app.Host.Email.Last!.Subject);
        Assert.Equal("Store Name: Corner Market\nStore Phone: 555-0100\nCurrent User: Alice Admin\n\nScanner broken", app.Host.Email.Last.Body);
        // Logged in, only one prompt is asked, because the store and user details come from the
        // session.
        Assert.Single(app.Host.Dialogs, d => d.Kind == "prompt");

        TestApp.Tap(page, "Visit");
        TestApp.WaitFor(() => app.Host.Browser.Last != null, "browser");
        Assert.Equal("https://www.vendor.example/privacy-policy/", app.Host.Browser.Last!.ToString());
    }
}
