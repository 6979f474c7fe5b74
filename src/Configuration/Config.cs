/*
 * Holds application-wide mutable state as static properties: the current user and permissions,
 * lane, loaded users, departments and groups, store, last scanned barcode results and server URLs.
 * Most start null or empty, so readers must check before use, as the status bar does.
 */
using BarcodeScanner.Mobile;
using EltaLix.Model;

namespace EltaLix.Configuration;

public static class Config
{
    public static User CurrentUser { get; set; } = null;
    public static PermissionGroup CurrentPermissions { get; set; } = null;
    public static int CurrentLane { get; set; } = 1;

    public static List<User> Users { get; set; } = null;
    public static List<Department> Departments { get; set; } = null;
    public static List<PermissionGroup> PermissionGroups { get; set; } = null;
    public static Store Store { get; set; } = null;
    public static BarcodeResult ItemBarcodeScanned { get; set; } = null;
    public static BarcodeResult AddItemBarcodeScanned { get; set; } = null;
    public static bool RecentlySearched { get; set; } = false;

    public static BarcodeResult QRCodeScanned { get; set; } = null;

    public static string Url { get; set; } = "";
    public static List<StoreUrl> Urls { get; set; } = new();
    /// <summary>
    /// This is an index into Urls, and it starts at 0 even while the list is empty.
    /// </summary>
    public static int SelectedUrlIndex { get; set; } = 0;

    public static FlyoutItem LogInOutFlyOutPageItem { get; set; }
    public static bool IsLoggedIn { get; set; } = false;
    public static string PercentMobileVersion { get; set; } = "v2024.1.30";
}
