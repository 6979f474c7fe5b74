/*
 * Runs the item screens through TestApp: the list's filter, sort, search and scan, the detail
 * page's save, receive-more popup and label printing, and adding an item. Shown reads the list's
 * descriptions, and Loaded waits until the list is idle and shows them in the given order.
 * OpenCola waits for the default list, opens the Cola item's details and waits for three
 * departments before returning the view model. Tests log in as the admin, or as the clerk to check
 * disabled buttons. The printing test starts local LabelPrinter listeners and puts their ports
 * into the seeded store's MobilePrinters.
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using BarcodeScanner.Mobile;
using EltaLix.View;
using EltaLix.View.CustomPopup;
using EltaLix.ViewModel;
using Xunit;

namespace EltaLix.Tests;

/// <summary>Jobs 7 to 12: items.</summary>
public class ItemJobTests
{
    static string[] Shown(ItemListViewModel viewModel) => viewModel.Items.Select(i => i.Desc).ToArray();

    static ItemListViewModel Loaded(ItemListView page, params string[] items)
    {
        var viewModel = (ItemListViewModel)page.BindingContext;
        TestApp.WaitFor(() => !viewModel.IsBusy && Shown(viewModel).SequenceEqual(items), string.Join(", ", items));
        return viewModel;
    }

    [Fact]
    public void ListsFiltersSortsAndSearchesItems()
    {
        using var app = new TestApp();
        app.Login();
        // The item list is the page shown after login, so no section is opened.
        var page = app.WaitForPage<ItemListView>();
        var viewModel = Loaded(page, "Bottled Water", "Candy Bar", "Cola 12oz", "Potato Chips");
        Assert.True(page.FindByName<ToolbarItem>("AddItemButton").IsEnabled);

        // Active switches to the two items that the default view leaves out.
        TestApp.Tap(page, "Active");
        Loaded(page, "Cigarettes", "Discontinued Soda");
        TestApp.Tap(page, "A-Z");
        Loaded(page, "Discontinued Soda", "Cigarettes");
        // InActive brings back the default items, but in reversed order, because the A-Z toggle
        // stays on.
        TestApp.Tap(page, "InActive");
        Loaded(page, "Potato Chips", "Cola 12oz", "Candy Bar", "Bottled Water");
        var search = page.FindByName<Entry>("SearchBar");
        search.Text = "co";
        ((IEntryController)search).SendCompleted();
        Loaded(page, "Cola 12oz");
        // X clears the search, restores the full list and leaves SearchText as an empty string
        // rather than null.
        TestApp.Tap(page, "X");
        Loaded(page, "Potato Chips", "Cola 12oz", "Candy Bar", "Bottled Water");
        Assert.Equal("", viewModel.SearchText);
    }

    [Fact]
    public void AddIsDisabledWithoutAddItems()
    {
        using var app = new TestApp();
        // The clerk's group has no AddItems right.
        app.Login("clerk", "clerk123");

        Assert.False(app.WaitForPage<ItemListView>().FindByName<ToolbarItem>("AddItemButton").IsEnabled);
    }

    [Fact]
    public void ScansAnItemOnTheList()
    {
        using var app = new TestApp();
        app.Login();
        var page = app.WaitForPage<ItemListView>();
        var viewModel = Loaded(page, "Bottled Water", "Candy Bar", "Cola 12oz", "Potato Chips");

        TestApp.Tap(page, "Scan");
        var scanner = app.WaitForPage<ScannerView>();
        // The scan command stays busy until its navigation has finished, and a busy list skips the search.
        TestApp.WaitFor(() => !viewModel.IsBusy, "scanner opened");
        // The UPC-A value 049000123458 reaches the list as 4900012345, with its leading and check
        // digits dropped, and matches the Cola item.
        scanner.FindByName<CameraView>("Camera").Detect(new BarcodeResult { DisplayValue = "049000123458", BarcodeFormat = BarcodeFormats.Upca });

        Assert.Equal("4900012345", Loaded(app.WaitForPage<ItemListView>(), "Cola 12oz").SearchText);
    }

    static ItemDetailedViewModel OpenCola(TestApp app)
    {
        var list = app.WaitForPage<ItemListView>();
        var listModel = Loaded(list, "Bottled Water", "Candy Bar", "Cola 12oz", "Potato Chips");
        listModel.GoToDetailsCommand.Execute(listModel.Items.First(i => i.Desc == "Cola 12oz"));
        var viewModel = (ItemDetailedViewModel)app.WaitForPage<ItemDetailedView>().BindingContext;
        // Callers can pick a department as soon as this returns.
        TestApp.WaitFor(() => viewModel.Deps.Count == 3, "departments");
        return viewModel;
    }

    [Fact]
    public void SavesAnItemsDetails()
    {
        using var app = new TestApp();
        app.Login();
        OpenCola(app);
        // The first visit is closed and the item opened again, so the saves below run on a detail
        // page reached a second time.
        app.Shell.GoToAsync("..").GetAwaiter().GetResult();
        var viewModel = OpenCola(app);

        // A save with no department picked keeps the item's department.
        TestApp.Toolbar(app.Page, "Save");
        app.WaitForDialog("Success");
        Assert.Equal("1", (string?)app.Get("/Items/Active/AZ/SearchItem/4900012345")[0]!["DepartmentId"]);
        app.Host.Dialogs.Clear();
        viewModel.Item!.DefaultPrice = 2.29M;
        viewModel.SelectedDepartment = viewModel.Deps.First(d => d.Desc == "Snacks");
        TestApp.Toolbar(app.Page, "Save");

        Assert.Equal("Updated Item Cola 12oz", app.WaitForDialog("Success").Message);
        var saved = app.Get("/Items/Active/AZ/SearchItem/4900012345")[0]!;
        Assert.Equal(2.29M, (decimal)saved["DefaultPrice"]!);
        // Snacks is stored as DepartmentId 2.
        Assert.Equal("2", (string?)saved["DepartmentId"]);
    }

    [Fact]
    public void SaveIsDisabledWithoutEditItems()
    {
        using var app = new TestApp();
        app.Login("clerk", "clerk123");
        OpenCola(app);

        Assert.False(app.Page.FindByName<ToolbarItem>("SaveItemButton").IsEnabled);
    }

    [Fact]
    public void ReceivesMoreAfterRefusingABadAmount()
    {
        using var app = new TestApp();
        app.Login();
        var viewModel = OpenCola(app);
        // Answers Yes to the "Update Item?" confirmation.
        app.Host.Answer = d => d.Title == "Update Item?" ? "Yes" : null;

        TestApp.Tap(app.Page, "Recieve More");
        TestApp.WaitFor(() => app.Shell.Navigation.ModalStack.Count == 1, "popup");
        // The popup is the content of the single modal page.
        var popup = (DecimalInputPopup)((ContentPage)app.Shell.Navigation.ModalStack[0]).Content;
        var amount = TestApp.Find<Entry>(popup, _ => true);
        amount.Text = "abc";
        // abc is refused inline with "Invalid amount.", and the popup stays open.
        TestApp.Tap(popup, "Confirm");
        Assert.NotNull(TestApp.Find<Label>(popup, l => l.Text == "Invalid amount."));
        Assert.Single(app.Shell.Navigation.ModalStack);
        amount.Text = "2.5";
        TestApp.Tap(popup, "Confirm");

        // The seeded quantity 24 plus 2.5 gives 26.5.
        Assert.Equal("New inventory amount: 26.5", app.WaitForDialog("Success").Message);
        Assert.Empty(app.Shell.Navigation.ModalStack);
        Assert.Equal(26.5M, viewModel.Item!.Quantity);
        Assert.Equal(26.5M, (decimal)app.Get("/Items/Active/AZ/SearchItem/4900012345")[0]!["Quantity"]!);

        // A phone set to German writes 1,5, and the server is sent 1.5.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        TestApp.Tap(app.Page, "Recieve More");
        TestApp.WaitFor(() => app.Shell.Navigation.ModalStack.Count == 1, "popup");
        popup = (DecimalInputPopup)((ContentPage)app.Shell.Navigation.ModalStack[0]).Content;
        TestApp.Find<Entry>(popup, _ => true).Text = "1,5";
        TestApp.Tap(popup, "Confirm");
        // The first Success dialog was not cleared, so the wait counts two of them.
        TestApp.WaitFor(() => app.Host.Dialogs.ToArray().Count(d => d.Title == "Success") == 2, "second receive");
        // 26.5 plus the 1.5 typed as 1,5 gives 28.
        Assert.Equal(28M, (decimal)app.Get("/Items/Active/AZ/SearchItem/4900012345")[0]!["Quantity"]!);
    }

    /// <summary>
    /// Builds a MobilePrinters entry for loopback on the given port, named Printer followed by its
    /// id.
    /// </summary>
    static JsonObject Printer(int id, int port) => new() { ["MobilePrinterId"] = id, ["PrinterName"] = "Printer " + id, ["IPAddress"] = "127.0.0.1", ["PortNumber"] = port.ToString() };

    [Fact]
    public void PrintsALabelOnTheChosenPrinter()
    {
        // Each LabelPrinter is created with port 0 so it gets a free port, and Port reports the
        // one it got.
        var first = new LabelPrinter.LabelPrinter(0);
        var second = new LabelPrinter.LabelPrinter(0);
        // Starting and then stopping a listener yields a loopback port with nothing listening,
        // which is used for printer 3.
        var off = new TcpListener(IPAddress.Loopback, 0);
        off.Start();
        off.Stop();
        using var app = new TestApp(data: d => d["Store"]!["MobilePrinters"] = new JsonArray(Printer(1, first.Port), Printer(2, second.Port), Printer(3, ((IPEndPoint)off.LocalEndpoint).Port)));
        app.Login();
        OpenCola(app);
        // The printer choice is answered by its option text, id then name.
        app.Host.Answer = d => d.Title == "Select Mobile Printer:" ? "2: Printer 2" : null;

        TestApp.Tap(app.Page, "Print Label");

        TestApp.WaitFor(() => second.Received.Count == 1, "label");
        // The label carries the description, the price and the item number in ZPL field data.
        Assert.Contains("^FDCola 12oz^FS", second.Received[0]);
        Assert.Contains("Price: $1.99", second.Received[0]);
        Assert.Contains("^FD4900012345^FS", second.Received[0]);
        // The printer that was not chosen receives nothing.
        Assert.Empty(first.Received);

        // A printer that is switched off says so.
        app.Host.Answer = d => d.Title == "Select Mobile Printer:" ? "3: Printer 3" : null;
        TestApp.Tap(app.Page, "Print Label");
        Assert.Contains("Unable to print label", app.WaitForDialog("Error!").Message);
    }

    [Fact]
    public void PrintingWithoutAPrinterAsksForSetup()
    {
        using var app = new TestApp(data: d => d["Store"]!["MobilePrinters"] = new JsonArray());
        app.Login();
        OpenCola(app);

        TestApp.Tap(app.Page, "Print Label");

        // With an empty MobilePrinters list, Print Label asks for setup instead of offering a
        // choice.
        app.WaitForDialog("Setup Required!");
    }

    [Fact]
    public void AddsAScannedItemAndRefusesDuplicatesAndMissingFields()
    {
        using var app = new TestApp();
        app.Login();
        var list = app.WaitForPage<ItemListView>();
        Loaded(list, "Bottled Water", "Candy Bar", "Cola 12oz", "Potato Chips");
        TestApp.Toolbar(list, "Add");
        var page = app.WaitForPage<AddItemView>();
        var viewModel = (AddItemViewModel)page.BindingContext;
        TestApp.WaitFor(() => viewModel.Deps.Count == 3, "departments");

        app.Host.Dialogs.Clear();
        TestApp.Toolbar(page, "Add");
        // With no department picked, Add shows no dialog at all.
        Assert.Empty(app.Host.Dialogs);
        viewModel.SelectedDepartment = viewModel.Deps.First(d => d.Desc == "Snacks");
        TestApp.Toolbar(page, "Add");
        // With a department picked but no item number, the add is refused.
        Assert.Contains("missing Department and ItemNum", app.WaitForDialog("Failed").Message);
        app.Host.Dialogs.Clear();
        // An empty ItemNum is refused in the same way as an unset one.
        viewModel.NewItem!.ItemNum = "";
        TestApp.Toolbar(page, "Add");
        Assert.Contains("missing Department and ItemNum", app.WaitForDialog("Failed").Message);
        app.Host.Dialogs.Clear();
        viewModel.NewItem.ItemNum = "1234567";
        TestApp.Toolbar(page, "Add");
        // 1234567 is already a seeded item number.
        Assert.Contains("Item already exists", app.WaitForDialog("Failed").Message);

        TestApp.Tap(page, "Scan Barcode");
        // The camera may see the code twice before the scanner has closed.
        var camera = app.WaitForPage<ScannerView>().FindByName<CameraView>("Camera");
        camera.Detect(new BarcodeResult { DisplayValue = "071234567895", BarcodeFormat = BarcodeFormats.Upca });
        camera.Detect(new BarcodeResult { DisplayValue = "071234567895", BarcodeFormat = BarcodeFormats.Upca });
        // The second detection must not push another page, so AddItemView is again on top.
        Assert.IsType<AddItemView>(app.Shell.Navigation.NavigationStack.Last());
        // The scanned 071234567895 fills the entry as 7123456789, without its leading and check
        // digits.
        Assert.Equal("7123456789", app.WaitForPage<AddItemView>().FindByName<Entry>("ItemEntry").Text);
        viewModel.NewItem.Desc = "Pretzels";
        TestApp.Toolbar(page, "Add");

        Assert.Equal("New item Pretzels added", app.WaitForDialog("Success").Message);
        // A successful add clears the form, which leaves ItemNum null.
        TestApp.WaitFor(() => viewModel.NewItem.ItemNum == null, "cleared form");
        // The department picked before the scan is kept and saved.
        Assert.Equal("Snacks", (string?)app.Get("/Items/Active/AZ/SearchItem/7123456789")[0]!["Department"]);
    }
}
