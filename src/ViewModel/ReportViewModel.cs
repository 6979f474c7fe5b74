/*
 * Loads a sales-by-date report for the configured store over a start-to-end range and turns it
 * into display rows. The today, this-week and this-month commands set the range and record the
 * period kind in DateSelectionOption. The back and next arrows read that kind to step the range by
 * a day, a week or a month. Each path sets StartDate and EndDate first, then Run fetches into
 * Report, then getResult rebuilds ReportResult from Report. Every fetch path shares IsBusy, so a
 * new request is ignored while one is running.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using EltaLix.Model;
using EltaLix.Service;

namespace EltaLix.ViewModel;

public partial class ReportViewModel : BaseViewModel
{
    private SalesByDateService reportService;
    private IConnectivity connectivity;

    [ObservableProperty]
    SalesByDateReport report;

    [ObservableProperty]
    DateTime startDate = DateTime.ParseExact(DateTime.Now.ToString("MM/dd/yyyy 00:00:00"), "MM/dd/yyyy HH:mm:ss", null);

    [ObservableProperty]
    DateTime endDate = DateTime.ParseExact(DateTime.Now.ToString("MM/dd/yyyy 23:59:59"), "MM/dd/yyyy HH:mm:ss", null);

    [ObservableProperty]
    DateSelection dateSelectionOption;

    /// <summary>
    /// The end date picker keeps whole days and hands back midnight, so the range runs to the end
    /// of the day it shows.
    /// </summary>
    partial void OnEndDateChanged(DateTime value)
    {
        // The reassignment fires this hook again, but at 23:59:59 the check fails, so it stops
        // after one pass. A picked midnight on day 14 becomes 23:59:59 on day 14, and ends set by
        // the range methods already carry 23:59:59 and pass through unchanged.
        if (value.TimeOfDay == TimeSpan.Zero)
            EndDate = value.AddDays(1).AddSeconds(-1);
    }

    /// <summary>
    /// getResult clears and refills this same instance rather than replacing it, so the property
    /// needs no setter.
    /// </summary>
    public ObservableCollection<SalesByDateReportResult> ReportResult { get; } = new();

    public ReportViewModel(SalesByDateService reportService, IConnectivity connectivity)
    {
       // Each command wraps an async method in a lambda; the period commands pass Current so the
       // range is reset to the present period before fetching.
       GetTodaysSalesCommand = new RelayCommand(async () => await GetDailySales(DateArrow.Current));
       GetThisWeekSalesCommand = new RelayCommand(async () => await GetWeeklySales(DateArrow.Current));
       GetThisMonthSalesCommand = new RelayCommand(async () => await GetMonthlySales(DateArrow.Current));
        // Fetches for whatever StartDate and EndDate already hold, taking the manual path that
        // builds rows and handles errors itself.
        RunCommand = new RelayCommand(async () => await Run(1));
        BackArrowCommand = new RelayCommand(async () => await BackArrow());
        NextArrowCommand = new RelayCommand(async () => await NextArrow());       
        this.reportService = reportService;
        this.connectivity = connectivity;
        // Sets the same whole-day range the field initializers already give.
        SetToday();
    }

    public RelayCommand GetTodaysSalesCommand { get; private set; }
    public RelayCommand GetThisWeekSalesCommand { get; private set; }
    public RelayCommand GetThisMonthSalesCommand { get; private set; }
    public RelayCommand BackArrowCommand { get; private set; }
    public RelayCommand NextArrowCommand { get; private set; }
    public RelayCommand RunCommand { get; private set; }


    /// <summary>
    /// With manual set to 1 this fetches and rebuilds the rows itself, and any exception shows an
    /// alert. With the default 0 it only fetches and lets exceptions reach the
    /// caller, whose catch shows the alert and whose code builds the rows.
    /// </summary>
    private async Task Run(int manual = 0)
    {
        if (manual == 1)
        {
            try
            {
                IsBusy = true;
                // Report is emptied before the await so it does not keep the previous range's
                // figures while the request is pending.
                Report = new SalesByDateReport();
                Report = await reportService.GetSalesByDateReport(Configuration.Config.Store.StoreNum, StartDate, EndDate);
                // Rows are built inside the try, so a failure while building them also reaches the
                // alert.
                getResult();
                return;
            }
            catch (Exception ex)
            {
                await Shell.Current.DisplayAlert("Error!", "Unable to get sales by date report: " + ex.Message, "Ok");
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }
        // No try here and IsBusy is left alone, because the calling period method has already set
        // IsBusy and owns the catch.
        Report = new SalesByDateReport();
        Report = await reportService.GetSalesByDateReport(Configuration.Config.Store.StoreNum, StartDate, EndDate);
    }

    private async Task GetDailySales(DateArrow arrow)
    {
        // Returns at once while any fetch is running, so repeated taps or arrow presses neither
        // start overlapping requests nor shift the range mid-fetch.
        if (IsBusy) { return; }
        try
        {
            // Checked before IsBusy is set and before the range moves, so with no connection the
            // dates stay as they were.
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("Internet Issue!", "Check your connection and try again", "Ok");
                return;
            }
            IsBusy = true;
            // Only one of these checks matches. Current also records Daily so later arrows step by
            // one day, while Back and Next shift the existing range without touching the option.
            if (arrow == DateArrow.Current) { SetToday(); DateSelectionOption = DateSelection.Daily; }
            if (arrow == DateArrow.Back) { Go1DayBack(); }
            if (arrow == DateArrow.Next) { Go1DayNext(); }
            await Run();
            // Reached only when Run returned normally, so Report holds the new data.
            getResult();
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error!", "Unable to get sales by date report: " + ex.Message, "Ok");
        }
        finally
        {
            // Also runs on the early connectivity return, where IsBusy was still false.
            IsBusy = false;
        }
    }
    private async Task GetWeeklySales(DateArrow arrow)
    {
        if (IsBusy) { return; }
        try
        {
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("Internet Issue!", "Check your connection and try again", "Ok");
                return;
            }
            IsBusy = true;
            // Current resets to the Monday-to-Sunday week holding today and records Weekly; Back
            // and Next shift both ends by seven days.
            if (arrow == DateArrow.Current) { SetThisWeek(); DateSelectionOption = DateSelection.Weekly; }
            if (arrow == DateArrow.Back) { Go1WeekBack(); }
            if (arrow == DateArrow.Next) { Go1WeekNext(); }
            await Run();
            getResult();
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error!", "Unable to get sales by date report: " + ex.Message, "Ok");
        }
        finally
        {
            IsBusy = false;
        }
    }
    private async Task GetMonthlySales(DateArrow arrow)
    {
        if (IsBusy) { return; }
        try
        {
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("Internet Issue!", "Check your connection and try again", "Ok");
                return;
            }
            IsBusy = true;

            // Current resets to the calendar month holding today and records Monthly; Back and
            // Next move the start by a month and recompute the end.
            if (arrow == DateArrow.Current) { SetThisMonth(); DateSelectionOption = DateSelection.Monthly; }
            if (arrow == DateArrow.Back) { Go1MonthBack(); }
            if (arrow == DateArrow.Next) { Go1MonthNext(); }
            await Run();
            getResult();
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error!", "Unable to get sales by date report: " + ex.Message, "Ok");
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Each branch runs at most once because only one option value matches.
    /// </summary>
    private async Task BackArrow()
    {
        if (DateSelectionOption == DateSelection.Daily)
        {
            await GetDailySales(DateArrow.Back);
        }
        if (DateSelectionOption == DateSelection.Weekly)
        {
            await GetWeeklySales(DateArrow.Back);
        }
        if (DateSelectionOption == DateSelection.Monthly)
        {
            await GetMonthlySales(DateArrow.Back);
        }
    }

    /// <summary>
    /// Mirrors BackArrow, stepping forward instead.
    /// </summary>
    private async Task NextArrow()
    {
        if (DateSelectionOption == DateSelection.Daily)
        {
            await GetDailySales(DateArrow.Next);
        }
        if (DateSelectionOption == DateSelection.Weekly)
        {
            await GetWeeklySales(DateArrow.Next);
        }
        if (DateSelectionOption == DateSelection.Monthly)
        {
            await GetMonthlySales(DateArrow.Next);
        }
    }

    /// <summary>
    /// Rebuilds the display rows from Report. ColumnMid rows act as section headings, and the
    /// first, empty one acts as a spacer; ColumnLeft and ColumnRight hold a label and an amount.
    /// Amounts use the custom format "$0.00", a literal dollar sign with two decimals, so 12.5
    /// shows as $12.50.
    /// </summary>
    private void getResult()
    {
        ReportResult.Clear();
        ReportResult.Add(new SalesByDateReportResult() { ColumnMid = "" });
        ReportResult.Add(new SalesByDateReportResult() { ColumnMid = "Reconciliation" });
        // Optional lines are skipped when their amount is zero, but the subtotal lines Net Sales,
        // Taxes, Total Sales and Total Tenders always appear.
        if (Report.DepartmentSales != 0)
            ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "Department Sales", ColumnRight = Report.DepartmentSales.ToString("$0.00") });
        if (Report.TransactionFeeTotal != 0)
            ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "+ Transaction Fees", ColumnRight = Report.TransactionFeeTotal.ToString("$0.00") });
        if (Report.TransactionDiscountTotal != 0)
            ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "+ Transaction Discounts", ColumnRight = Report.TransactionDiscountTotal.ToString("$0.00") });
        ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "= Net Sales", ColumnRight = Report.NetSales.ToString("$0.00") });
        ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "+ Taxes", ColumnRight = Report.Taxes.ToString("$0.00") });
        ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "= Total Sales", ColumnRight = Report.TotalSales.ToString("$0.00") });
        if (Report.GiftPurchases != 0)
            ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "+ Gift Card Purchases", ColumnRight = Report.GiftPurchases.ToString("$0.00") });
        if (Report.LotteryTotal != 0)
            ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "- Lottery Payouts", ColumnRight = Report.LotteryTotal.ToString("$0.00") });
        if (Report.LottoTotal != 0)
            ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "- Lotto Payouts", ColumnRight = Report.LottoTotal.ToString("$0.00") });
        if (Report.EmployeeLoanTotal != 0)
            ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "- Employee Loan Payout", ColumnRight = Report.EmployeeLoanTotal.ToString("$0.00") });
        if (Report.OwnerLoanTotal != 0)
            ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "- Owner Loan Payout", ColumnRight = Report.OwnerLoanTotal.ToString("$0.00") });
        ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "= Total Tenders", ColumnRight = Report.TotalTender.ToString("$0.00") });

        ReportResult.Add(new SalesByDateReportResult() { ColumnMid = "Sales Breakdown" });
        ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "Taxable", ColumnRight = Report.Taxable.ToString("$0.00") });
        ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "Nontaxable", ColumnRight = Report.NonTaxable.ToString("$0.00") });
        ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "Tax Exempt", ColumnRight = Report.TaxExempt.ToString("$0.00") });
        // A tax pair appears when either its tax or its taxable total is nonzero, and both rows
        // are then shown together.
        if (Report.Tax1 != 0 || Report.Tax1Taxable != 0)
        {
            ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "Tax 1 Taxable Total", ColumnRight = Report.Tax1Taxable.ToString("$0.00") });
            ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "Tax 1", ColumnRight = Report.Tax1.ToString("$0.00") });
        }
        if (Report.Tax2 != 0 || Report.Tax2Taxable != 0)
        {
            ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "Tax 2 Taxable Total", ColumnRight = Report.Tax2Taxable.ToString("$0.00") });
            ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "Tax 2", ColumnRight = Report.Tax2.ToString("$0.00") });
        }
        if (Report.Tax3 != 0 || Report.Tax3Taxable != 0)
        {
            ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "Tax 3 Taxable Total", ColumnRight = Report.Tax3Taxable.ToString("$0.00") });
            ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "Tax 3", ColumnRight = Report.Tax3.ToString("$0.00") });
        }

        ReportResult.Add(new SalesByDateReportResult() { ColumnMid = "Tender Breakdown" });
        decimal paid = 0;
        // Lists every tender in the order TenderTotals yields it while summing only the electronic
        // ones, matched by exact, case-sensitive name. With Credit 100, Cash 50 and Debit 20, the
        // total below is 120.
        foreach (var (tender, value) in Report.TenderTotals)
        {
            ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = tender, ColumnRight = value.ToString("$0.00") });
            if (tender == "Credit" || tender == "Debit" || tender == "FoodStamp" || tender == "EBTCash" || tender == "Wic")
            {
                paid += value;
            }
        }
        ReportResult.Add(new SalesByDateReportResult() { ColumnLeft = "Total Electronic PMTS", ColumnRight = paid.ToString("$0.00") });
    }

    public void SetToday()
    {
        // Resets to the whole current day, midnight to 23:59:59.
        StartDate = DateTime.ParseExact(DateTime.Now.ToString("MM/dd/yyyy 00:00:00"), "MM/dd/yyyy HH:mm:ss", null);
        EndDate = DateTime.ParseExact(DateTime.Now.ToString("MM/dd/yyyy 23:59:59"), "MM/dd/yyyy HH:mm:ss", null);
    }

    public void Go1DayNext()
    {
        // The date is advanced first, and the time is then pinned to 00:00:00.
        StartDate = DateTime.ParseExact(StartDate.AddDays(+1).ToString("MM/dd/yyyy 00:00:00"), "MM/dd/yyyy HH:mm:ss", null);
        // The end is shifted from its own value rather than from the new start.
        EndDate = DateTime.ParseExact(EndDate.AddDays(+1).ToString("MM/dd/yyyy 23:59:59"), "MM/dd/yyyy HH:mm:ss", null);
    }
    public void Go1DayBack()
    {
        StartDate = DateTime.ParseExact(StartDate.AddDays(-1).ToString("MM/dd/yyyy 00:00:00"), "MM/dd/yyyy HH:mm:ss", null);
        EndDate = DateTime.ParseExact(EndDate.AddDays(-1).ToString("MM/dd/yyyy 23:59:59"), "MM/dd/yyyy HH:mm:ss", null);
    }

    public void SetThisWeek()
    {
        StartDate = DateTime.Now;
        // Steps back one day at a time until Monday, at most six steps: from a Sunday it moves
        // back six days, from a Monday not at all.
        while (StartDate.DayOfWeek != DayOfWeek.Monday)
        {
            StartDate = StartDate.AddDays(-1);
        }
        StartDate = DateTime.ParseExact(StartDate.ToString("MM/dd/yyyy 00:00:00"), "MM/dd/yyyy HH:mm:ss", null);
        // The end is based on the start, so the Monday-to-Sunday span is rebuilt each time.
        EndDate = DateTime.ParseExact(StartDate.AddDays(6).ToString("MM/dd/yyyy 23:59:59"), "MM/dd/yyyy HH:mm:ss", null);
    }
    public void Go1WeekNext()
    {
        // Both ends move seven days from their own values, so a Monday-to-Sunday range stays
        // Monday to Sunday.
        StartDate = DateTime.ParseExact(StartDate.AddDays(+7).ToString("MM/dd/yyyy 00:00:00"), "MM/dd/yyyy HH:mm:ss", null);
        EndDate = DateTime.ParseExact(EndDate.AddDays(+7).ToString("MM/dd/yyyy 23:59:59"), "MM/dd/yyyy HH:mm:ss", null);
    }
    public void Go1WeekBack()
    {
        StartDate = DateTime.ParseExact(StartDate.AddDays(-7).ToString("MM/dd/yyyy 00:00:00"), "MM/dd/yyyy HH:mm:ss", null);
        EndDate = DateTime.ParseExact(EndDate.AddDays(-7).ToString("MM/dd/yyyy 23:59:59"), "MM/dd/yyyy HH:mm:ss", null);
    }

    public void SetThisMonth()
    {
        var today = DateTime.Now;
        // Subtracting Day minus one reaches the first of the month: on day 14 it subtracts 13.
        StartDate = DateTime.ParseExact(today.AddDays(-(today.Date.Day - 1)).ToString("MM/dd/yyyy 00:00:00"), "MM/dd/yyyy HH:mm:ss", null);
        // One month after the first, less a day, is the month's last day, for example day 30 in a
        // 30-day month.
        EndDate = DateTime.ParseExact(StartDate.AddMonths(+1).AddDays(-1).ToString("MM/dd/yyyy 23:59:59"), "MM/dd/yyyy HH:mm:ss", null);
    }
    public void Go1MonthNext()
    {

        StartDate = DateTime.ParseExact(StartDate.AddMonths(+1).ToString("MM/dd/yyyy 00:00:00"), "MM/dd/yyyy HH:mm:ss", null);
        // The end is recomputed from the new start, so month lengths are handled. For example, a
        // start of 02/01 gives an end of 02/28 or 02/29.
        EndDate = DateTime.ParseExact(StartDate.AddMonths(+1).AddDays(-1).ToString("MM/dd/yyyy 23:59:59"), "MM/dd/yyyy HH:mm:ss", null);
    }
    public void Go1MonthBack()
    {
        // When the start is the first of a month, stepping back a month lands on the previous
        // month's first, and the end is recomputed from it.
        StartDate = DateTime.ParseExact(StartDate.AddMonths(-1).ToString("MM/dd/yyyy 00:00:00"), "MM/dd/yyyy HH:mm:ss", null);
        EndDate = DateTime.ParseExact(StartDate.AddMonths(+1).AddDays(-1).ToString("MM/dd/yyyy 23:59:59"), "MM/dd/yyyy HH:mm:ss", null);
    }
}
