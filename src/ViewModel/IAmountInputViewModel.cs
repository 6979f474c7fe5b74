/*
 * Contract exposing an entered decimal amount and a boolean result flag.
 */
namespace EltaLix.ViewModel
{
    public interface IAmountInputViewModel
    {
        bool Result { get; set; }
        public decimal Amount { get; set; }
    }
}
