using CommunityToolkit.Mvvm.Input;
using EltaLix.Configuration;

namespace EltaLix.ViewModel;
public class HelpViewModel : BaseViewModel
{
    public HelpViewModel()
    {
        CallSupportCommand = new RelayCommand(() => CallSupport());
        TextSupportCommand = new RelayCommand(async () => await TextSupport());
        EmailSupportCommand = new RelayCommand(async () => await EmailSupport());
        WebsiteCommand = new RelayCommand(() => Website());
    }

    public RelayCommand CallSupportCommand { get; private set; }
    public RelayCommand TextSupportCommand { get; private set; }
    public RelayCommand EmailSupportCommand { get; private set; }
    public RelayCommand WebsiteCommand { get; private set; }

    static void CallSupport()
    {
#if ANDROID || IOS
        if (PhoneDialer.Default.IsSupported)
            PhoneDialer.Default.Open("555-555-0100");
#endif
    }

    async Task TextSupport()
    {
        if (Sms.Default.IsComposeSupported)
        {
            string[] recipients = new[] { "555-555-0100" };

            var message = await PromptIssue();
            if (message == "") return;
                var smsMessage = new SmsMessage(message, recipients);
            await Sms.Default.ComposeAsync(smsMessage);
        }
    }

    async Task EmailSupport()
    {
        try
        {
            if (Email.Default.IsComposeSupported)
            {
                string subject = $"Need Help!";
                string text = await PromptIssue();
                if (text == "") return;
                string[] recipients = new[] { "support@vendor.example" };

                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = text,
                    BodyFormat = EmailBodyFormat.PlainText,
                    To = new List<string>(recipients)
                };

                await Email.Default.ComposeAsync(message);
            }
        }
        catch
        {
            await Shell.Current.DisplayAlert("Error!", "Requires default mail app to be setup", "Confirm");
        }

    }

    public async Task<string> PromptIssue()
    {
        string message = "";
        if (Config.CurrentUser != null)
        {
            message += "Store Name: " + Config.Store.Name + "\n";
            message += "Store Phone: " + Config.Store.Phone + "\n";
            message += "Current User: " + Config.CurrentUser.FirstName + " " + Config.CurrentUser.LastName + "\n\n";
        }
        else
        {
            var StoreName = await Shell.Current.DisplayPromptAsync("Report Issue", "Name of business?", "Confirm", "Cancel");
            if (StoreName == null) return "";
            message += "Store Name: " + StoreName + "\n";
            var StorePhone = await Shell.Current.DisplayPromptAsync("Report Issue", "Business phone number?", "Confirm", "Cancel");
            if (StorePhone == null) return "";
            message += "Store Phone: " + StorePhone + "\n";
            var CurrentUser = await Shell.Current.DisplayPromptAsync("Report Issue", "Your Name?", "Confirm", "Cancel");
            if (CurrentUser == null) return "";
            message += "Current User: " + CurrentUser + "\n\n";
        }
        var settext = await Shell.Current.DisplayPromptAsync("Report Issue", "What seems to be the issue?", "Confirm", "Cancel");

        if (settext == null) return "";
        message += settext;

        return message;

    }

    public static async void Website()
    {
        try
        {
            await Browser.Default.OpenAsync(new Uri("https://www.vendor.example/privacy-policy/"), BrowserLaunchMode.SystemPreferred);
        }
        catch
        {
            await Shell.Current.DisplayAlert("Error", "Error opening browser", "Confirm");
        }
    }
}
