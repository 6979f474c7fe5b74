using BarcodeScanner.Mobile;
using EltaLix.Configuration;

namespace EltaLix.Service
{
    /// <summary>
    /// Holds no state and reads the barcode settings from Config.Store on every call.
    /// </summary>
    public class ScannerService
    {
        public ScannerService()
        {

        }

        /// <summary>
        /// BarcodeDecoder()
        /// This functions job is to decode any barcode that is scanned in, so that it will always return in the same format for any barcode scanned in
        /// This will turn UPC-E into UPC-A if the store settings allow for that, it will also turn any EAN-8 into EAN-13 with the same criteria
        /// Needed a way to make sure every barcode is sent back in the same format
        /// </summary>
        /// <param name="ScannedItem"></param>
        /// <returns></returns>
        public string BarcodeDecoder(BarcodeResult ScannedItem)
        {
            // String value is always returned with the value on the barcode
            String BarCode = ScannedItem.DisplayValue;

            // Makes sure current store variable isnt null
            if (Config.Store != null)
            {
                // Checks to see if scanned barcode is an UPC-A
                if (ScannedItem.BarcodeFormat == BarcodeScanner.Mobile.BarcodeFormats.Upca)
                {
                    // Checks Store Settings to see if a leading number needs to be removed
                    if (!Config.Store.UPCALead)
                    {
                        // The leading digit is removed first and the check digit second, e.g.
                        // UPC-A 012345678905 becomes 12345678905 and then 1234567890.
                        BarCode = BarCode.Substring(1);
                    }

                    // Checks Store Settings to see if a check needs to be removed
                    if (!Config.Store.UPCACheck)
                    {
                        BarCode = BarCode.Substring(0, BarCode.Length - 1);
                    }
                }

                // EAN-13 is trimmed the same way, so 13 digits drop to 12 for each flag that is
                // off.
                if (ScannedItem.BarcodeFormat == BarcodeScanner.Mobile.BarcodeFormats.Ean13)
                {
                    if (!Config.Store.EAN13Lead)
                    {
                        BarCode = BarCode.Substring(1);
                    }

                    if (!Config.Store.EAN13Check)
                    {
                        BarCode = BarCode.Substring(0, BarCode.Length - 1);
                    }
                }

                // Checks to see if barcode is a UPC-E
                if (ScannedItem.BarcodeFormat == BarcodeScanner.Mobile.BarcodeFormats.Upce)
                {
                    // Checks to see if store wants UPC-E to be turned into UPC-A barcodes in lane library
                    if (Config.Store.UPCEExpand)
                    {
                        // Expects the 8-character form of number system, six data digits and check
                        // digit. The last data digit, at index 6, picks the expansion rule, and
                        // every branch yields 12 digits.
                        string value = "";

                        // Turns UPC-E barcode into UPC-A barcode to be worked with by lane library
                        if (BarCode.Substring(6, 1) == "0" || BarCode.Substring(6, 1) == "1" || BarCode.Substring(6, 1) == "2")
                        {
                            // For example, 04252614 has rule digit 1 and becomes 042100005264.
                            value += BarCode.Substring(0, 3) + BarCode.Substring(6, 1) + "0000" + BarCode.Substring(3, 3) + BarCode.Substring(7, 1);
                        }
                        else if (BarCode.Substring(6, 1) == "3")
                        {
                            value += BarCode.Substring(0, 4) + "00000" + BarCode.Substring(4, 2) + BarCode.Substring(7, 1);
                        }
                        else if (BarCode.Substring(6, 1) == "4")
                        {
                            value += BarCode.Substring(0, 5) + "00000" + BarCode.Substring(5, 1) + BarCode.Substring(7, 1);
                        }
                        else if (BarCode.Substring(6, 1) == "5" || BarCode.Substring(6, 1) == "6" || BarCode.Substring(6, 1) == "7"
                          || BarCode.Substring(6, 1) == "8" || BarCode.Substring(6, 1) == "9")
                        {
                            // Rule digits 5-9 keep the first five data digits and insert four
                            // zeros before the rule digit and the check digit.
                            value += BarCode.Substring(0, 6) + "0000" + BarCode.Substring(6, 2);
                        }

                        // Checks Store settings to see if leading number needs to be removed
                        if (!Config.Store.UPCALead)
                        {
                            // The UPC-A flags apply here because the value is now in UPC-A form.
                            value = value.Substring(1);
                        }

                        // Checks Store settings to see if check number needs to be removed
                        if (!Config.Store.UPCACheck)
                        {
                            value = value.Substring(0, value.Length - 1);
                        }

                        BarCode = value;
                    }
                    else
                    {
                        // Checks Store settings to see if leading number needs to be removed
                        if (!Config.Store.UPCELead)
                        {
                            // Without expansion, the UPC-E flags trim the 8-digit code as scanned.
                            BarCode = BarCode.Substring(1);
                        }

                        // Checks Store settings to see if check number needs to be removed
                        if (!Config.Store.UPCECheck)
                        {
                            BarCode = BarCode.Substring(0, BarCode.Length - 1);
                        }
                    }
                }

                // Checks to see if barcode is a EAN-8
                if (ScannedItem.BarcodeFormat == BarcodeScanner.Mobile.BarcodeFormats.Ean8)
                {
                    // Checks to see if store wants EAN-8 to be turned into EAN-13 barcodes in lane liberary
                    if (Config.Store.EAN8Expand)
                    {
                        string value = "";

                        // Turns EAN-8 barcode into the EAN-13 standard by adding 5 leading zeros
                        value += "00000" + BarCode;

                        // Checks Store settings to see if leading number needs to be removed
                        if (!Config.Store.EAN13Lead)
                        {
                            // The EAN-13 flags apply because value now has 13 digits, e.g.
                            // 96385074 becomes 0000096385074, then 000096385074 without the lead
                            // digit and 00009638507 without the check digit.
                            value = value.Substring(1);
                        }

                        // Checks Store settings to see if check number needs to be removed
                        if (!Config.Store.EAN13Check)
                        {
                            value = value.Substring(0, value.Length - 1);
                        }

                        BarCode = value;
                    }
                    else
                    {
                        // Checks Store settings to see if leading number needs to be removed
                        if (!Config.Store.EAN8Lead)
                        {
                            BarCode = BarCode.Substring(1);
                        }

                        // Checks Store settings to see if check number needs to be removed
                        if (!Config.Store.EAN8Check)
                        {
                            BarCode = BarCode.Substring(0, BarCode.Length - 1);
                        }
                    }
                }

            }

            // Formats other than these four, and any scan made while Config.Store is null, return
            // DisplayValue unchanged.
            return BarCode;
        }
    }
}
