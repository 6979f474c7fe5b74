/*
 * Code-behind for a sales report page, with a ReportViewModel as its binding context. Navigating
 * to the page loads today's sales only while ReportResult is empty. Appearing passes BottomText to
 * StatusBar. DateRangeEvent restyles the three period buttons from the view model's
 * DateSelectionOption.
 */
using EltaLix.Common;
using EltaLix.ViewModel;
using System;

namespace EltaLix.View;

public partial class ReportView : ContentPage
{
    public ReportView(ReportViewModel viewModel)
	{
		InitializeComponent();
		// The other methods cast BindingContext back to ReportViewModel, so any other object here
		// would throw InvalidCastException on navigation or a button event.
		BindingContext = viewModel;
    }
    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
		ReportViewModel _reportVM = (ReportViewModel)BindingContext;
        // Results already loaded are kept when the page is revisited; ReportResult must be
        // non-null.
        if (_reportVM.ReportResult.Count == 0)
        {
            _reportVM.GetTodaysSalesCommand.Execute(null);
        }

        base.OnNavigatedTo(args);
    }

    protected override void OnAppearing()
    {
        // This runs on every appearance, not only the first.
        StatusBar.SetStatusBar(BottomText);
        base.OnAppearing();
    }

    private void DateRangeEvent(object sender, EventArgs e)
    {
        ReportViewModel _reportVM = (ReportViewModel)BindingContext;
        // The selected period's button gets white text on the blue background and the other two
        // get black on white; a value matching none of the three leaves all colours unchanged.
        if (_reportVM.DateSelectionOption == DateSelection.Daily)
        {
            // This blue is meant to match the XAML's highlighted Daily button.
            DailySalesButton.BackgroundColor = new Color(0, 122, 204);
            DailySalesButton.TextColor = Colors.White;

            WeeklySalesButton.BackgroundColor = Colors.White;
            WeeklySalesButton.TextColor = Colors.Black;

            MonthlySalesButton.BackgroundColor = Colors.White;
            MonthlySalesButton.TextColor = Colors.Black;
        }
        else if (_reportVM.DateSelectionOption == DateSelection.Weekly)
        {
            DailySalesButton.BackgroundColor = Colors.White;
            DailySalesButton.TextColor = Colors.Black;

            WeeklySalesButton.BackgroundColor = new Color(0, 122, 204);
            WeeklySalesButton.TextColor = Colors.White;

            MonthlySalesButton.BackgroundColor = Colors.White;
            MonthlySalesButton.TextColor = Colors.Black;
        }
        else if (_reportVM.DateSelectionOption == DateSelection.Monthly)
        {
            DailySalesButton.BackgroundColor = Colors.White;
            DailySalesButton.TextColor = Colors.Black;

            WeeklySalesButton.BackgroundColor = Colors.White;
            WeeklySalesButton.TextColor = Colors.Black;

            MonthlySalesButton.BackgroundColor = new Color(0, 122, 204);
            MonthlySalesButton.TextColor = Colors.White;
        }
    }
}
