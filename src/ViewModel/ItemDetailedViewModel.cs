/*
 * Shows and edits one item passed in through Shell navigation under the "Item" key, with commands
 * to save it, load departments, receive more stock and print a label. SaveItem applies a chosen
 * department and sends the whole item to ItemService.UpdateItem. ReceiveMore collects an amount
 * through a decimal input popup and asks for confirmation. It then records the amount with
 * ItemService, using store, lane and user values from Config, and adds it to the local quantity
 * only after the service accepts it. PrintLabel builds a label command string from the item and
 * writes it over TCP to a printer from the store configuration, asking the user to choose when
 * several exist.
 */
using BarcodeScanner.Mobile;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Networking;
using EltaLix.Common;
using EltaLix.Configuration;
using EltaLix.Model;
using EltaLix.Service;
using EltaLix.View;
using EltaLix.View.CustomPopup;
using System.Net.Sockets;
using System.IO;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace EltaLix.ViewModel
{
    [QueryProperty(nameof(Item), "Item")]
    public partial class ItemDetailedViewModel : BaseViewModel
    {
        private readonly ItemService itemService;
        private readonly IConnectivity connectivity;
        private readonly PopupSizeConstant popupSizeConstant;

        /// <summary>
        /// Set by Shell from the "Item" navigation parameter through the class's QueryProperty
        /// attribute; the list view passes the tapped item under that key.
        /// </summary>
        [ObservableProperty]
        Item? item;

        [ObservableProperty]
        List<Department> deps = new List<Department>();

        [ObservableProperty]
        Department? selectedDepartment = new Department();

        public ItemDetailedViewModel (ItemService itemService, IConnectivity connectivity, PopupSizeConstant popupSizeConstant) {
            SaveCommand = new RelayCommand(async () => await SaveItem());
            GetDepartmentsCommand = new RelayCommand(async () => await GetDepartments());
            ReceiveMoreCommand = new RelayCommand(ReceiveMore);
            PrintLabelCommand = new RelayCommand(() => PrintLabel());
            this.itemService = itemService;
            this.connectivity = connectivity;
            this.popupSizeConstant = popupSizeConstant;
        }

        public RelayCommand SaveCommand { get; private set; }
        public RelayCommand GetDepartmentsCommand { get; private set; }
        public RelayCommand ReceiveMoreCommand { get; private set; }
        public RelayCommand ReceiveLessCommand { get; private set; }
        public RelayCommand PrintLabelCommand { get; private set; }

        async Task SaveItem()
        {
            if (IsBusy)
                return;

            // With no department picked, or the empty one, the item keeps its current department.
            if (SelectedDepartment != null && !string.IsNullOrEmpty(SelectedDepartment.DepartmentId))
            {
                this.Item.Department = SelectedDepartment.Desc;
                this.Item.DepartmentId = SelectedDepartment.DepartmentId;
            }

            bool result = false;

            try
            {
                if (connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await Shell.Current.DisplayAlert("Internet Issue!", $"Check your Internet Connection and Try again.", "Ok");
                    return;
                }

                this.IsBusy = true;
                result = await itemService.UpdateItem(Item);
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error!", $"Unable to update Item: {ex.Message}", "Ok");
            }
            finally
            {
                this.IsBusy = false;

                // Any path that leaves result false, including the no-internet return and a caught
                // exception, also ends here with the Failed alert, after the earlier one.
                if (result == true)
                {
                    await Shell.Current.DisplayAlert("Success", $"Updated Item {Item.Desc}", "Ok");
                }
                else
                {
                    await Shell.Current.DisplayAlert("Failed", $"Unable to save Item {Item.Desc}", "Ok");
                }
            }
        }
        private async void ReceiveMore()
        {
            if (IsBusy)
                return;

            DecimalInputViewModel viewModel = new DecimalInputViewModel(popupSizeConstant)
            {
                Title = "Receive More",
                CanCancel = true
            };

            // Awaiting the popup holds the method until the popup closes; a false Result ends the
            // command without recording anything.
            await Shell.Current.ShowPopupAsync(new DecimalInputPopup(viewModel));

            if (!viewModel.Result)
                return;

            // The amount is turned into text and parsed back with the same current culture, so
            // TryParse gates the conversion and Convert.ToDecimal gets text it can read.
            string result = viewModel.Amount.ToString();

            if (!string.IsNullOrWhiteSpace(result))
            {
                try
                {
                    bool parsed = decimal.TryParse(result, out var test);

                    if (parsed)
                    {
                        decimal Amount = Convert.ToDecimal(result);

                        bool Confirmed = await Shell.Current.DisplayAlert("Update Item?", $"Do you want to add {Amount} into {Item.Desc}?", "Yes", "Cancel");

                        if (Confirmed)
                        {
                            // IsBusy is set only after confirmation; declining leaves it unset,
                            // and the finally block clears it on every path through the try,
                            // returns included.
                            IsBusy = true;

                            // The service receives the quantity from before the change;
                            // Item.Quantity is raised locally only when the service reports
                            // success, e.g. receiving 2.5 onto 10 shows 12.5.
                            bool UpdatedInventory = await itemService.ReceiveMore(Item.ItemNum, Config.Store.StoreNum, Config.CurrentLane, Config.CurrentUser.UserId, Amount, Item.Quantity);

                            if (UpdatedInventory)
                            {
                                Item.Quantity += Amount;
                                await Shell.Current.DisplayAlert("Success", $"New inventory amount: {Item.Quantity}", "Ok");
                                return;
                            }
                            else
                            {
                                await Shell.Current.DisplayAlert("Failed", "Unable to receive more inventory for Item: " + Item.Desc, "Ok");
                                return;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    await Shell.Current.DisplayAlert("Error!", "Unable to receive more inventory for item : " + ex.Message, "Ok");
                    return;
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        private async Task<bool> DoesItemExist()
        {
            return await itemService.DoesItemExist(Item.ItemNum);
        }

        /// <summary>
        /// Only an empty ItemNum fails here; a null one passes, whereas the add form tests with
        /// IsNullOrEmpty.
        /// </summary>
        public bool RequiredFields()
        {
            if (Item.ItemNum != "" && Item.DepartmentId != null)
                return true;
            else
                return false;
        }

        async Task GetDepartments()
        {
            Deps = await new DepartmentService().GetDepartments();
        }

        public async void PrintLabel()
        {
            // The label holds the description, the price formatted with "0.00" (3.5 prints as
            // 3.50) and a barcode built from ItemNum; the $ before the price brace is a literal
            // character in the interpolated string.
            string ZPLString =
                $"^XA\n" +
                $"                ^CF0, 45, 45\n" +
                $"                ^FO60, 25^FB380,3,-6,\n" +
                $"                ^FD{Item.Desc}^FS\n" +
                $"                ^FO60,140^FDPrice: ${Item.DefaultPrice.ToString("0.00")}^FS\n" +
                $"                ^FO60,175^BY3\n" +
                $"                ^BCN,50,Y,N,N,A\n" +
                $"                ^FD{Item.ItemNum}^FS\n" +
                $"                ^XZ";
            try
            {
                if (Config.Store.MobilePrinters.Count > 0)
                {
                    // One connection per label; it is closed after the single write, or on a cancel
                    // or an error.
                    using TcpClient sender = new();

                    if (Config.Store.MobilePrinters.Count == 1)
                    {
                        MobilePrinter mobilePrinter = Config.Store.MobilePrinters.First();
                        // Connect blocks until the printer answers or fails; a failure or a
                        // non-numeric PortNumber throws into the catch block.
                        sender.Connect(mobilePrinter.IPAddress, Convert.ToInt32(mobilePrinter.PortNumber));
                    } else
                    {
                        // Each option reads "<MobilePrinterId>: <PrinterName>", so the ID can be
                        // recovered from the chosen text.
                        string[] mobilePrinterOptions = Config.Store.MobilePrinters.Select(p => p.MobilePrinterId.ToString() + ": " + p.PrinterName).ToArray();
                        string response = await Shell.Current.DisplayActionSheet("Select Mobile Printer:", "Cancel", null, mobilePrinterOptions);
                        if (response == null || response == "Cancel")
                            return;

                        // The text before the first colon is converted back to the printer ID; a
                        // choice of "7: Back Office" matches ID 7. A bad conversion or no match
                        // throws and reaches the catch alert.
                        MobilePrinter selectedMobilePrinter = Config.Store.MobilePrinters.Where(p => p.MobilePrinterId == Convert.ToInt32(response.Split(':')[0])).First();
                        sender.Connect(selectedMobilePrinter.IPAddress, Convert.ToInt32(selectedMobilePrinter.PortNumber));
                    }
                    StreamWriter writer = new(sender.GetStream());

                    writer.Write(ZPLString);
                    // Flush pushes the buffered label text onto the network stream before the
                    // writer and the connection are closed.
                    writer.Flush();
                    writer.Close();
                    sender.Close();
                } else
                {
                    await Shell.Current.DisplayAlert("Setup Required!", $"No mobile printer have been setup on MelraLix, please setup first before trying to print labels.", "Ok");
                }

            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error!", "Unable to print label: " + ex.Message, "Ok");
            }
        }
    }
}
