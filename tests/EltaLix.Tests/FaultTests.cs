/*
 * Checks exact outcomes on ordinary paths: the report's date ranges, the department list after an
 * offline refresh, a refused permission group save, the support text after a failed login, and
 * removing the only store. The report tests reuse SalesAroundToday, OpenReports and Row from
 * ReportAndHelpJobTests through the static using.
 */
using EltaLix.Configuration;
using EltaLix.View;
using EltaLix.ViewModel;
using Microsoft.Maui.Networking;
using Xunit;
using static EltaLix.Tests.ReportAndHelpJobTests;

namespace EltaLix.Tests;

/// <summary>Slips that gave wrong results on a normal path.</summary>
public class FaultTests
{
    [Fact]
    public void ReportRangesEndOnTheirOwnLastDay()
    {
        using var app = new TestApp(data: SalesAroundToday);
        var viewModel = OpenReports(app);
        // Today's range ends one second before the next midnight, at 23:59:59 today.
        var endOfToday = DateTime.Today.AddDays(1).AddSeconds(-1);
        Assert.Equal(endOfToday, viewModel.EndDate);

        viewModel.BackArrowCommand.Execute(null);
        // BackArrow steps one day back. The wait is for a Debit row, which only yesterday's sale
        // has, and the missing Cash row shows that today's sale is excluded.
        TestApp.WaitFor(() => !viewModel.IsBusy && Row(viewModel, "Debit") != null, "yesterday");
        Assert.Equal(endOfToday.AddDays(-1), viewModel.EndDate);
        Assert.Null(Row(viewModel, "Cash"));

        TestApp.Tap(app.Page, "Weekly");
        // Counts the days to Sunday. DayOfWeek counts Sunday as 0, so on a Wednesday (3) this is
        // (7-3)%7 = 4, and on a Sunday it is 0.
        var sunday = endOfToday.AddDays((7 - (int)DateTime.Today.DayOfWeek) % 7);
        Assert.Equal(sunday, viewModel.EndDate);
        TestApp.WaitFor(() => !viewModel.IsBusy, "week");
        TestApp.Tap(app.Page, "Monthly");
        // A month ends one second before the next month begins.
        Assert.Equal(viewModel.StartDate.AddMonths(1).AddSeconds(-1), viewModel.EndDate);
    }

    [Fact]
    public void AFailedDepartmentRefreshShowsEachDepartmentOnce()
    {
        using var app = new TestApp();
        app.Login();
        app.Open("Departments");
        var viewModel = (DepartmentListViewModel)app.WaitForPage<DepartmentListView>().BindingContext;
        TestApp.WaitFor(() => !viewModel.IsBusy && viewModel.SearchDepartments.Count == 2, "departments");

        // With the network off, the refresh fails. The list must still show each department once,
        // not a repeated set.
        app.Host.Connectivity.NetworkAccess = NetworkAccess.None;
        TestApp.Tap(app.Page, "Refresh");

        app.WaitForDialog("Internet Issue!");
        Assert.Equal(new[] { "Beverages", "Snacks" }, viewModel.SearchDepartments.Select(d => d.Desc));
    }

    [Fact]
    public void ARefusedPermissionGroupSaveFails()
    {
        using var app = new TestApp();
        app.Login();
        app.Open("Permission Groups");
        var list = (PermissionGroupListViewModel)app.WaitForPage<PermissionGroupListView>().BindingContext;
        TestApp.WaitFor(() => list.FullPermissionGroups.Count == 2, "groups");
        list.GoToDetailsCommand.Execute(list.FullPermissionGroups[1]);
        var page = app.WaitForPage<PermissionGroupDetailedView>();

        ((PermissionGroupDetailedViewModel)page.BindingContext).PermissionGroup.PermissionGroupId = 99;
        TestApp.Toolbar(page, "Save");

        Assert.Equal("Unable to save Permission Group Clerk", app.WaitForDialog("Failed").Message);
    }

    [Fact]
    public void TextSupportAfterAFailedLoginAsksForTheBusiness()
    {
        using var app = new TestApp();
        // Config.Store is set even though the login fails.
        app.Login("admin", "wrong");
        Assert.NotNull(Config.Store);
        app.Open("Help");

        TestApp.Tap(app.WaitForPage<HelpView>(), "Text");

        Assert.Equal("Name of business?", app.WaitForDialog("Report Issue").Message);
    }

    [Fact]
    public void ARemovedStoreLeavesNeitherThePickerNorTheSavedSelection()
    {
        using var app = new TestApp();
        app.AddStore();
        var menu = app.WaitForPage<MainMenuView>();
        var picker = menu.FindByName<Picker>("StorePicker");
        picker.SelectedItem = Config.Urls[0];
        // Replies Confirm to the Delete dialog and leaves other dialogs unanswered.
        app.Host.Answer = d => d.Title == "Delete" ? "Confirm" : null;

        TestApp.Tap(menu, "Remove Store");
        TestApp.WaitFor(() => Config.Urls.Count == 0, "removed");

        Assert.Equal(new[] { "Select a Store" }, picker.Items);
        // The saved URLIndex preference is back at 0 after the only store is removed.
        Assert.Equal(0, app.Host.Preferences.Get("URLIndex", 0));
        app.Host.Dialogs.Clear();
        // Adding a store again makes its address the current Config.Url.
        app.AddStore();
        Assert.Equal(app.ServerUrl, Config.Url);
    }
}
