/*
 * Builds the app's dependency-injection container and returns the finished MauiApp, with App as
 * the application type. Device services are registered as the instances the platform already
 * holds, then the store services, then one shared instance of each view model, then the pages.
 * Each page is constructed when it is resolved, so its constructor receives the shared view model;
 * DepartmentDetailedView, for example, is handed DepartmentDetailedViewModel.
 */
using EltaLix.Common;
using EltaLix.Service;
using EltaLix.View;
using EltaLix.ViewModel;

namespace EltaLix;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder.UseMauiApp<App>();

		// Connectivity.Current and DeviceDisplay.Current are read once, when this line runs, so
		// the platform must set its current instances before CreateMauiApp is called; every
		// consumer then receives those same objects.
		builder.Services.AddSingleton<IConnectivity>(Connectivity.Current);
		builder.Services.AddSingleton<IDeviceDisplay>(DeviceDisplay.Current);
		builder.Services.AddSingleton<PopupSizeConstant>();

		// Each service is a singleton, so every view model that takes the same service shares one
		// instance of it.
		builder.Services.AddSingleton<StoreService>();
		builder.Services.AddSingleton<ItemService>();
		builder.Services.AddSingleton<DepartmentService>();
		builder.Services.AddSingleton<UserService>();
		builder.Services.AddSingleton<PermissionGroupService>();
		builder.Services.AddSingleton<SalesByDateService>();

		// View models keep their state for the app's life; pages are built anew for each visit.
		builder.Services.AddSingleton<MainMenuViewModel>();
		builder.Services.AddSingleton<ItemListViewModel>();
		builder.Services.AddSingleton<ItemDetailedViewModel>();
		builder.Services.AddSingleton<AddItemViewModel>();
		builder.Services.AddSingleton<DepartmentListViewModel>();
		builder.Services.AddSingleton<DepartmentDetailedViewModel>();
		builder.Services.AddSingleton<AddDepartmentViewModel>();
		builder.Services.AddSingleton<ScannerViewModel>();
		builder.Services.AddSingleton<UserListViewModel>();
		builder.Services.AddSingleton<UserDetailedViewModel>();
		builder.Services.AddSingleton<AddUserViewModel>();
		builder.Services.AddSingleton<PermissionGroupListViewModel>();
		builder.Services.AddSingleton<PermissionGroupDetailedViewModel>();
		builder.Services.AddSingleton<ReportViewModel>();
		builder.Services.AddSingleton<HelpViewModel>();

		// Pages are transient, so each resolution builds a new page bound to the same singleton
		// view model.
		builder.Services.AddTransient<MainMenuView>();
		builder.Services.AddTransient<ItemListView>();
		builder.Services.AddTransient<ItemDetailedView>();
		builder.Services.AddTransient<AddItemView>();
		builder.Services.AddTransient<DepartmentListView>();
		builder.Services.AddTransient<DepartmentDetailedView>();
		builder.Services.AddTransient<AddDepartmentView>();
		builder.Services.AddTransient<ScannerView>();
		builder.Services.AddTransient<UserListView>();
		builder.Services.AddTransient<UserDetailedView>();
		builder.Services.AddTransient<AddUserView>();
		builder.Services.AddTransient<PermissionGroupListView>();
		builder.Services.AddTransient<PermissionGroupDetailedView>();
		builder.Services.AddTransient<ReportView>();
		builder.Services.AddTransient<HelpView>();

		return builder.Build();
	}
}
