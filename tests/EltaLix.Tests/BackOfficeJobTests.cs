/*
 * Drives the back-office screens end to end through a TestApp. Each test logs in, opens a section
 * and waits for the page's view model to settle. It then taps, types or runs commands, and checks
 * both the view model and what the server now holds through app.Get. Open navigates and returns
 * the typed page. Departments and Users read a list page's binding context and wait until it is
 * idle and shows exactly the names given, in that order, and Search types into the SearchBar entry
 * and raises its Completed event. Each test builds its own TestApp in a using, and two tests
 * change the seed through the data callback.
 */
using System.Text.Json.Nodes;
using EltaLix.Common;
using EltaLix.View;
using EltaLix.ViewModel;
using Xunit;

namespace EltaLix.Tests;

/// <summary>Jobs 13 to 20: departments, users and permission groups.</summary>
public class BackOfficeJobTests
{
    /// <summary>
    /// Navigates to the named section and returns the page once it is of type T, so callers can
    /// reach its named controls and its BindingContext.
    /// </summary>
    static T Open<T>(TestApp app, string section) where T : Page
    {
        app.Open(section);
        return app.WaitForPage<T>();
    }

    static DepartmentListViewModel Departments(TestApp app, params string[] shown)
    {
        var viewModel = (DepartmentListViewModel)app.WaitForPage<DepartmentListView>().BindingContext;
        // Waiting for IsBusy to drop as well as for the names ties the match to a finished load.
        // SequenceEqual compares order, so the same names sorted another way do not pass. The
        // joined names are the label passed to WaitFor.
        TestApp.WaitFor(() => !viewModel.IsBusy && viewModel.SearchDepartments.Select(d => d.Desc).SequenceEqual(shown), string.Join(", ", shown));
        return viewModel;
    }

    static UserListViewModel Users(TestApp app, params string[] shown)
    {
        var viewModel = (UserListViewModel)app.WaitForPage<UserListView>().BindingContext;
        // Matches on FirstName, so the arguments are first names rather than login names.
        TestApp.WaitFor(() => !viewModel.IsBusy && viewModel.SearchUsers.Select(u => u.FirstName).SequenceEqual(shown), string.Join(", ", shown));
        return viewModel;
    }

    static void Search(Page page, string text)
    {
        // Setting Text alone does not run a search. SendCompleted raises the entry's Completed
        // event, as pressing return would, and the tests rely on that to start the search.
        var search = page.FindByName<Entry>("SearchBar");
        search.Text = text;
        ((IEntryController)search).SendCompleted();
    }

    [Fact]
    public void ListsFiltersSortsAndSearchesDepartments()
    {
        using var app = new TestApp();
        app.Login();
        var page = Open<DepartmentListView>(app, "Departments");
        Departments(app, "Beverages", "Snacks");
        Assert.True(page.FindByName<ToolbarItem>("AddDepartmentButton").IsEnabled);

        // Active swaps the default pair for the one department that the default view does not
        // show.
        TestApp.Tap(page, "Active");
        Departments(app, "Tobacco");
        // There is no wait after InActive: the next check covers the state after both InActive and
        // A-Z.
        TestApp.Tap(page, "InActive");
        // A-Z reverses the default order, so Beverages, Snacks becomes Snacks, Beverages.
        TestApp.Tap(page, "A-Z");
        Departments(app, "Snacks", "Beverages");
        // The upper-case BEV still matches Beverages, so the search ignores case.
        Search(page, "BEV");
        Departments(app, "Beverages");
        // A refresh clears the search and keeps the order chosen.
        TestApp.Tap(page, "Refresh");
        Departments(app, "Snacks", "Beverages");
    }

    [Fact]
    public void SavesADepartmentAndUpdatesItsItems()
    {
        using var app = new TestApp();
        app.Login();
        Open<DepartmentListView>(app, "Departments");
        var list = Departments(app, "Beverages", "Snacks");
        // Opens the first department shown, which the server stores at index 0 of /Departments,
        // where the assertion after the save looks.
        list.GoToDetailsCommand.Execute(list.SearchDepartments[0]);
        var page = app.WaitForPage<DepartmentDetailedView>();
        var viewModel = (DepartmentDetailedViewModel)page.BindingContext;

        viewModel.Department.Desc = "Drinks";
        TestApp.Toolbar(page, "Save");
        Assert.Equal("Updated Department Drinks", app.WaitForDialog("Success").Message);
        Assert.Equal("Drinks", (string?)app.Get("/Departments")[0]!["Desc"]);

        // Clearing the recorded dialogs removes the save's Success dialog before the next one is
        // awaited.
        app.Host.Dialogs.Clear();
        // DefaultTax2 is changed without saving the department. Update All Items carries it to the
        // department's items.
        viewModel.Department.DefaultTax2 = true;
        TestApp.Tap(page, "Update All Items");
        Assert.Equal("Updated Items in Department Drinks", app.WaitForDialog("Success").Message);
        // Keeps only the active items of department 1, the one just edited. The seed holds two of
        // them, and each must now have Tax2 set.
        var items = app.Get("/Items/Active/AZ").AsArray().Where(i => (string?)i!["DepartmentId"] == "1").ToList();
        Assert.Equal(2, items.Count);
        Assert.All(items, i => Assert.True((bool)i!["Tax2"]!));
    }

    [Fact]
    public void AddsADepartment()
    {
        using var app = new TestApp();
        app.Login();
        Open<DepartmentListView>(app, "Departments");
        Departments(app, "Beverages", "Snacks");
        // The toolbar is looked up on app.Page, which at this point is the department list.
        TestApp.Toolbar(app.Page, "Add");
        var page = app.WaitForPage<AddDepartmentView>();
        var viewModel = (AddDepartmentViewModel)page.BindingContext;

        viewModel.NewDepartment.Desc = "Frozen";
        viewModel.NewDepartment.IsActive = true;
        TestApp.Toolbar(page, "Add");

        Assert.Equal("New department Frozen added", app.WaitForDialog("Success").Message);
        // The reloaded list places the new department between the seeded ones in A-Z order.
        Departments(app, "Beverages", "Frozen", "Snacks");
        // The server numbers the new department after the three seeded ones (two shown by default
        // plus one active-only), so it gets id 4 at index 3.
        Assert.Equal("4", (string?)app.Get("/Departments")[3]!["DepartmentId"]);
    }

    [Fact]
    public void ListsFiltersSortsAndSearchesUsers()
    {
        using var app = new TestApp();
        app.Login();
        var page = Open<UserListView>(app, "Users");
        Users(app, "Alice", "Carl");
        Assert.True(page.FindByName<ToolbarItem>("AddUserButton").IsEnabled);

        // Active shows the single user that the default view leaves out.
        TestApp.Tap(page, "Active");
        Users(app, "Oscar");
        TestApp.Tap(page, "InActive");
        // As with departments, A-Z reverses the default order.
        TestApp.Tap(page, "A-Z");
        Users(app, "Carl", "Alice");
        // The lower-case car matches a first name that starts with a capital letter.
        Search(page, "car");
        Users(app, "Carl");
    }

    [Fact]
    public void SavesAUsersNewPasswordAndGroup()
    {
        using var app = new TestApp();
        app.Login();
        Open<UserListView>(app, "Users");
        var list = Users(app, "Alice", "Carl");
        // The first visit only waits for the two permission groups to load. It then goes back with
        // ".." so that the details are opened a second time from the reloaded list.
        list.GoToDetailsCommand.Execute(list.SearchUsers[0]);
        var viewModel = (UserDetailedViewModel)app.WaitForPage<UserDetailedView>().BindingContext;
        TestApp.WaitFor(() => viewModel.Perms.Count == 2, "groups");
        app.Shell.GoToAsync("..").GetAwaiter().GetResult();
        list = Users(app, "Alice", "Carl");
        list.GoToDetailsCommand.Execute(list.SearchUsers[1]);
        var page = app.WaitForPage<UserDetailedView>();

        // A save with no group picked keeps the user's group.
        viewModel.User.LastName = "Clark";
        TestApp.Toolbar(page, "Save");
        app.WaitForDialog("Success");
        Assert.Equal("Clerk", (string?)app.Get("/Users")[1]!["PermissionGroup"]);
        app.Host.Dialogs.Clear();
        // A new password and a group change are saved together.
        viewModel.NewPass = "secret1";
        viewModel.SelectedPermissionGroup = viewModel.Perms.First(g => g.Desc == "Manager");
        TestApp.Toolbar(page, "Save");

        Assert.Equal("Updated User Carl", app.WaitForDialog("Success").Message);
        var carl = app.Get("/Users")[1]!;
        // The stored Password is a hash, so it is checked with Hashing.ValidatePassword rather
        // than compared to the typed text.
        Assert.True(Hashing.ValidatePassword("secret1", (string)carl["Password"]!));
        // Picking the Manager group stores its PermissionGroupId, 1.
        Assert.Equal(1, (int)carl["PermissionGroupId"]!);
    }

    [Fact]
    public void AddsAUserAndRefusesTakenNamesAndMissingFields()
    {
        using var app = new TestApp();
        app.Login();
        Open<UserListView>(app, "Users");
        Users(app, "Alice", "Carl");
        TestApp.Toolbar(app.Page, "Add");
        var page = app.WaitForPage<AddUserView>();
        var viewModel = (AddUserViewModel)page.BindingContext;
        // Waits for both groups before picking PermissionGroups[1], the second group loaded.
        TestApp.WaitFor(() => viewModel.PermissionGroups.Count == 2, "groups");
        viewModel.SelectedPermission = viewModel.PermissionGroups[1];

        // This first attempt leaves FirstName unset and is refused under the title Failed.
        viewModel.NewUser.UserName = "dana";
        viewModel.NewUser.Password = "dana123";
        TestApp.Toolbar(page, "Add");
        Assert.Contains("missing Username", app.WaitForDialog("Failed").Message);
        viewModel.NewUser.FirstName = "Dana";
        // clerk is a seeded login name. This refusal comes under the title "Failed!", with the
        // exclamation mark, unlike the missing-field case.
        viewModel.NewUser.UserName = "clerk";
        TestApp.Toolbar(page, "Add");
        Assert.Contains("Username already exists", app.WaitForDialog("Failed!").Message);
        viewModel.NewUser.UserName = "dana";
        TestApp.Toolbar(page, "Add");

        Assert.Equal("New user dana added", app.WaitForDialog("Success").Message);
        // Three seeded users come before the new one, so it is stored at index 3 and gets UserId
        // 4.
        var dana = app.Get("/Users")[3]!;
        Assert.Equal(4, (int)dana["UserId"]!);
        Assert.True(Hashing.ValidatePassword("dana123", (string)dana["Password"]!));
        // A successful add clears the form, which leaves UserName null.
        TestApp.WaitFor(() => viewModel.NewUser.UserName == null, "cleared form");
    }

    [Fact]
    public void ARefusedAddKeepsTheTypedPassword()
    {
        // A user the server holds with no id makes it refuse every add.
        using var app = new TestApp(data: d => d["Users"]!.AsArray().Add(new JsonObject { ["UserName"] = "noid" }));
        app.Login();
        Open<UserListView>(app, "Users");
        Users(app, "Alice", "Carl");
        TestApp.Toolbar(app.Page, "Add");
        var page = app.WaitForPage<AddUserView>();
        var viewModel = (AddUserViewModel)page.BindingContext;
        TestApp.WaitFor(() => viewModel.PermissionGroups.Count == 2, "groups");
        viewModel.SelectedPermission = viewModel.PermissionGroups[1];
        viewModel.NewUser.FirstName = "Dana";
        viewModel.NewUser.UserName = "dana";
        viewModel.NewUser.Password = "dana123";

        TestApp.Toolbar(page, "Add");
        // The test waits for the add to finish rather than for a dialog, since what matters here
        // is the form afterwards.
        TestApp.WaitFor(() => !viewModel.IsBusy, "refused add");

        // The typed password has to survive the refusal, whereas a successful add clears the form.
        Assert.Equal("dana123", viewModel.NewUser.Password);
    }

    [Fact]
    public void ListsPermissionGroupsWithTheirUsers()
    {
        using var app = new TestApp();
        app.Login();
        var viewModel = (PermissionGroupListViewModel)Open<PermissionGroupListView>(app, "Permission Groups").BindingContext;

        TestApp.WaitFor(() => viewModel.FullPermissionGroups.Count == 2, "groups");
        // Joins each group's Desc with its NumOfUsers. The seed therefore holds one user in
        // Manager and two in Clerk.
        Assert.Equal(new[] { "Manager 1", "Clerk 2" }, viewModel.FullPermissionGroups.Select(g => g.Desc + " " + g.NumOfUsers));
    }

    [Fact]
    public void SavesAPermissionGroupsSwitchedRight()
    {
        using var app = new TestApp();
        app.Login();
        var list = (PermissionGroupListViewModel)Open<PermissionGroupListView>(app, "Permission Groups").BindingContext;
        TestApp.WaitFor(() => list.FullPermissionGroups.Count == 2, "groups");
        // Opens the second group, Clerk.
        list.GoToDetailsCommand.Execute(list.FullPermissionGroups[1]);
        var page = app.WaitForPage<PermissionGroupDetailedView>();

        // Turns on the first switch that is off. The assertion expects that switch to be AddItems,
        // so the test depends on the page's switch order.
        TestApp.Find<Switch>(page, s => s.IsToggled == false).IsToggled = true;
        TestApp.Toolbar(page, "Save");

        Assert.Equal("Updated Permission Group Clerk", app.WaitForDialog("Success").Message);
        Assert.True((bool)app.Get("/PermissionGroups")[1]!["AddItems"]!);
    }

    [Fact]
    public void ViewOnlyRightsDisableEveryAddAndSave()
    {
        // Gives the second permission group three view rights and nothing else, and the test then
        // logs in as a member of that group.
        using var app = new TestApp(data: d =>
        {
            foreach (var right in new[] { "ViewDepartments", "ViewUsers", "ViewPermissionGroups" })
                d["PermissionGroups"]![1]![right] = true;
        });
        app.Login("clerk", "clerk123");

        var departments = Open<DepartmentListView>(app, "Departments");
        // Add is checked as soon as the page opens, before the list has finished loading.
        Assert.False(departments.FindByName<ToolbarItem>("AddDepartmentButton").IsEnabled);
        var departmentList = Departments(app, "Beverages", "Snacks");
        departmentList.GoToDetailsCommand.Execute(departmentList.SearchDepartments[0]);
        Assert.False(app.WaitForPage<DepartmentDetailedView>().FindByName<ToolbarItem>("SaveDepartmentButton").IsEnabled);

        var users = Open<UserListView>(app, "Users");
        Assert.False(users.FindByName<ToolbarItem>("AddUserButton").IsEnabled);
        var userList = Users(app, "Alice", "Carl");
        userList.GoToDetailsCommand.Execute(userList.SearchUsers[0]);
        Assert.False(app.WaitForPage<UserDetailedView>().FindByName<ToolbarItem>("SaveUserButton").IsEnabled);

        var groups = (PermissionGroupListViewModel)Open<PermissionGroupListView>(app, "Permission Groups").BindingContext;
        TestApp.WaitFor(() => groups.FullPermissionGroups.Count == 2, "groups");
        // Opens the first group, not the user's own, and Save is still expected to be disabled.
        groups.GoToDetailsCommand.Execute(groups.FullPermissionGroups[0]);
        Assert.False(app.WaitForPage<PermissionGroupDetailedView>().FindByName<ToolbarItem>("SavePermissionGroupButton").IsEnabled);
    }
}
