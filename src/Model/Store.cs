/*
 * Holds the selected store's details and settings as read by StoreService. ScannerService reshapes
 * scanned barcodes using its flags.
 */
using System.Collections.Generic;

namespace EltaLix.Model
{
    public class Store
    {
        public short StoreNum { get; set; }
        public string Name { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Phone { get; set; }
        public string LastPLU { get; set; }
        public List<MobilePrinter> MobilePrinters { get; set; } = new List<MobilePrinter>();
        /// <summary>
        /// A false Check flag drops the last digit and a false Lead flag drops the first. With
        /// UPCEExpand or EAN8Expand set, the expanded code obeys the UPC-A or EAN-13 flags instead.
        /// </summary>
        public bool UPCECheck { get; set; }
        public bool UPCELead { get; set; }
        public bool UPCEExpand { get; set; }
        public bool UPCACheck { get; set; }
        public bool UPCALead { get; set; }
        public bool EAN8Check { get; set; }
        public bool EAN8Lead { get; set; }
        public bool EAN8Expand { get; set; }
        public bool EAN13Check { get; set; }
        public bool EAN13Lead { get; set; }
        public int SessionTime { get; set; }
        /// <summary>
        /// Defaults to 1, the value for which UserService.Validate checks a password.
        /// </summary>
        public int LogInCredentialsType { get; set; } = 1;
        public bool FirstTimeSetup {  get; set; }
    }
}
