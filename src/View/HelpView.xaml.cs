/*
 * Shows a help page whose status label reports availability from the local clock each time the
 * page appears, and lets a button flip that status by hand; the label's colour is the only record
 * of which state is shown.
 */
using EltaLix.ViewModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;

namespace EltaLix.View;
public partial class HelpView : ContentPage
{
	public HelpView(HelpViewModel viewModel)
	{
		InitializeComponent();

        // The injected view model becomes the binding source for the page's XAML.
        BindingContext = viewModel;
	}


    protected override void OnAppearing()
    {
        DateTime now = DateTime.Now;
        // The window includes 08:30 but excludes 17:00, so 16:59 counts as available and 17:00
        // does not.
        TimeSpan startTime = new TimeSpan(08, 30, 00);
        TimeSpan endTime = new TimeSpan(17, 00, 00);
        string message = "After Hours Active. \nPlease call and leave a voicemail. \nWe will call back shortly.";

        // Weekends always count as after hours, so the time window is checked only on weekdays.
        if (now.DayOfWeek == DayOfWeek.Saturday || now.DayOfWeek == DayOfWeek.Sunday)
        {
            CurrentStatus.Text= message;
            CurrentStatus.TextColor=Color.FromArgb("FEF200");
        }
        else if (startTime <= now.TimeOfDay && endTime > now.TimeOfDay)
        {
            CurrentStatus.Text = "We are avaliable";
            CurrentStatus.TextColor=Colors.Green;
        }
        else
        {
            CurrentStatus.Text = message;
            CurrentStatus.TextColor = Color.FromArgb("FEF200");
        }

        base.OnAppearing();
    }

    private void Switch_Clicked(object sender, EventArgs e)
    {
        string message = "After Hours Active. \nPlease call and leave voicemail. \nWe will call back shortly.";
        // Green means available, so any other colour, including one never set, switches to
        // available.
        if (CurrentStatus.TextColor == Colors.Green)
        {
            CurrentStatus.Text = message;
            CurrentStatus.TextColor= Color.FromArgb("FEF200");
        }
        else
        {
            CurrentStatus.Text = "We are avaliable";
            CurrentStatus.TextColor = Colors.Green;
        }
    }
}
