/*
 * Backs a numeric entry popup: the view edits AmountStr, and reading ErrorString parses it, checks
 * the optional rules and stores the parsed value in Amount. OkCommand forces that validation and
 * closes through CloseAction only when no error remains. CancelCommand closes without setting
 * Result. Change events are raised by hand, only for AmountStr and ErrorString, because the other
 * auto-properties do not notify.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EltaLix.Common;
using EltaLix.Service;

namespace EltaLix.ViewModel;

public class DecimalInputViewModel : BaseViewModel, IAmountInputViewModel, INotifyPropertyChanged
{
    private string _errorString { get; set; } = "";

    public readonly PopupSizeConstant popupSizeConstant;

    public event PropertyChangedEventHandler PropertyChanged;
    public bool CanCancel { get; set; }
    public bool Result { get; set; }
    public string AmountStr { get; set; }
    public decimal Amount { get; set; }
    public bool HideOverlay { get; set; }
    public bool RequireWholeNumber { get; set; }
    public decimal? MaxAmount { get; set; }
    public decimal? MinAmount { get; set; }
    public decimal? ExactAmount { get; set; }
    public bool IsValidationWarning { get; set; }
    /// <summary>
    /// The getter validates AmountStr and, when valid, writes Amount as a side effect. Limits are
    /// checked only for text that parses, so unparsable text reports "Invalid amount."
    /// </summary>
    public string ErrorString
    {
        get
        {
            // Limits come first, so with MaxAmount 100 the text "150.5" reports the maximum even
            // when RequireWholeNumber is set; a null limit is skipped.
            var isDecimal = decimal.TryParse(AmountStr, out var parsedAmt);
            if (isDecimal && MaxAmount is not null && parsedAmt > MaxAmount)
            {
                return "Amount exceeds maximum of " + MaxAmount.Value.ToString("0.00");
            }
            if (isDecimal && MinAmount is not null && parsedAmt < MinAmount)
            {
                return "Amount is less than minimum of " + MinAmount.Value.ToString("0.00");
            }
            if (isDecimal && ExactAmount is not null && parsedAmt != ExactAmount)
            {
                return "Expected amount is " + ExactAmount.Value.ToString("0.00");
            }
            if (isDecimal)
            {
                if (RequireWholeNumber)
                {
                    // The range check stops the int cast from throwing OverflowException; "12.00"
                    // equals 12 and is accepted, while "12.50" differs from 12 and is rejected.
                    if (parsedAmt <= int.MaxValue && parsedAmt >= int.MinValue && parsedAmt == (int)parsedAmt)
                    {
                        Amount = parsedAmt;
                    }
                    else
                    {
                        return "Amount must be a whole number.";
                    }
                }
                else
                {
                    Amount = parsedAmt;
                }
            }
            else
            {
                return "Invalid amount.";
            }

            return "";
        }
        set
        {
            value = _errorString;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AmountStr)));
        }
    }
    public bool Captcha { get; set; }
    public string CaptchaStr { get; set; }
    public bool AlwaysNegative { get; set; }

    public Action CloseAction { get; set; }

    public RelayCommand ConvertNegPosCommand { get; private set; }
    public RelayCommand OkCommand { get; set; }
    public RelayCommand CancelCommand { get; set; }
    public DecimalInputViewModel(PopupSizeConstant popupSizeConstant, decimal? DefaultAmount = null)
    {
        // A null DefaultAmount starts at zero, so AmountStr shows "0.00"; 1.5M would show "1.50".
        Amount = DefaultAmount ?? 0.00M;
        AmountStr = Amount.ToString("0.00");
        this.popupSizeConstant = popupSizeConstant;

        ConvertNegPosCommand = new RelayCommand(ConvertNegPos);
        OkCommand = new RelayCommand(()=> Ok(), ()=> true);
        // CloseAction is not set here and must be assigned before Cancel or a successful Ok runs;
        // Cancel is enabled by CanCancel.
        CancelCommand = new RelayCommand(()=> CloseAction(), ()=> CanCancel);
    }

    public void Ok()
    {
        // Raising the change first makes the view re-read ErrorString and show any message; the
        // read on the next line repeats the validation and, when valid, refreshes Amount.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ErrorString)));
        if(ErrorString != "") return;
        Result = true;
        CloseAction();
    }

    public void ConvertNegPos()
    {
        // Only parsable text is flipped, e.g. "12.50" becomes "-12.50"; Amount itself changes only
        // on the next ErrorString read.
        var isDecimal = decimal.TryParse(AmountStr, out var parsedAmt);
        if(isDecimal)
        {
            parsedAmt *= -1;
            AmountStr = parsedAmt.ToString("0.00");
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AmountStr)));
        }
    }
}
