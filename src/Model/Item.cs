/*
 * Describes one item as exchanged with the server by ItemService as JSON. Only Quantity notifies
 * listeners when it changes, so bound views refresh for quantity edits but not for other fields.
 */
using EltaLix.Configuration;

namespace EltaLix.Model
{
    public class Item: System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private decimal _quantity;

        public string ItemNum { get; set; }
        public string Desc { get; set; }
        public string DepartmentId { get; set; }
        public string Department { get; set; }
        public decimal DefaultPrice { get; set; }
        public decimal Cost { get; set; }
        public decimal Quantity
        {
            get => _quantity;
            set {
                // Stores the value before raising the event, so handlers that read Quantity see
                // the new value.
                _quantity = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Quantity)));
            }
        }

        public bool Tax1 { get; set; }
        public bool Tax2 { get; set; }
        public bool Tax3 { get; set; }
        public bool IsFoodStamp { get; set; }
        public bool AllowNegativeQuantity { get; set; }
        public bool AllowFractionalQuantity { get; set; }
        public bool PromptDesc { get; set; }
        public bool PromptPrice { get; set; }
        public bool PromptQty { get; set; }
        public bool IsOpenItem { get; set; }
        public bool IsActive { get; set; } = true;
        public int? RequiredAge { get; set; }
        public bool IsWeighed { get; set; }
        /// <summary>
        /// Read from Config.Store each time an Item is constructed, including during JSON
        /// deserialization, so the store must be loaded first.
        /// </summary>
        public short StoreNum { get; set; } = Config.Store.StoreNum;
    }
}
