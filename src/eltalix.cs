/*
 * Starts the app on a main page bound to a login view model, and sets up Shell routes for the
 * other screens. The App constructor builds that view model from newly created store, user and
 * permission-group services plus the injected connectivity object. AppShell maps a route name to
 * each view type so Shell navigation can resolve it.
 */
namespace EltaLix;

public partial class App : Application
{
	public App(IConnectivity connectivity)
	{
		InitializeComponent();
		// Only connectivity comes in through the constructor; the three services are created here,
		// so the view model always gets new instances.
		var loginViewModel = new ViewModel.LoginViewModel(new Service.StoreService(), new Service.UserService(), new Service.PermissionGroupService(), connectivity);
		MainPage = new MainPage(loginViewModel);
	}
}
public partial class AppShell : Shell
{
	public AppShell()
	{
		InitializeComponent();

		// nameof makes each route string equal to its class name, so renaming a view also renames
		// its route.
		Routing.RegisterRoute(nameof(View.MainMenuView), typeof(View.MainMenuView));
		Routing.RegisterRoute(nameof(View.ItemListView), typeof(View.ItemListView));
		Routing.RegisterRoute(nameof(View.ItemDetailedView), typeof(View.ItemDetailedView));
		Routing.RegisterRoute(nameof(View.AddItemView), typeof(View.AddItemView));
		Routing.RegisterRoute(nameof(View.DepartmentListView), typeof(View.DepartmentListView));
		Routing.RegisterRoute(nameof(View.DepartmentDetailedView), typeof(View.DepartmentDetailedView));
		Routing.RegisterRoute(nameof(View.AddDepartmentView), typeof(View.AddDepartmentView));
		Routing.RegisterRoute(nameof(View.ScannerView), typeof(View.ScannerView));
		Routing.RegisterRoute(nameof(View.UserListView), typeof(View.UserListView));
		Routing.RegisterRoute(nameof(View.ReportView), typeof(View.ReportView));
		Routing.RegisterRoute(nameof(View.HelpView), typeof(View.HelpView));
		Routing.RegisterRoute(nameof(View.PermissionGroupListView), typeof(View.PermissionGroupListView));
		Routing.RegisterRoute(nameof(View.PermissionGroupDetailedView), typeof(View.PermissionGroupDetailedView));
		Routing.RegisterRoute(nameof(View.UserDetailedView), typeof(View.UserDetailedView));
		Routing.RegisterRoute(nameof(View.AddUserView), typeof(View.AddUserView));
	}
}
