/*
 * Holds the department list fetched from DepartmentService and a second, filtered and sorted
 * collection that the view shows. GetDepartments reloads FullDepartments from the server. The
 * active toggle, sort toggle and search rebuild SearchDepartments locally, ordering on Desc and
 * keeping departments whose IsActive matches the flag and whose Desc contains the search text,
 * ignoring case. IsBusy guards both paths. Items open in the detail page, and new ones are added
 * through Shell navigation.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using EltaLix.Model;
using EltaLix.Service;
using System.Threading.Tasks;

namespace EltaLix.ViewModel;
public partial class DepartmentListViewModel : BaseViewModel
{
    private DepartmentService departmentService;
    private IConnectivity connectivity;

    /// <summary>
    /// Master copy as last fetched; only GetDepartments changes it, and filtering never removes
    /// items from it.
    /// </summary>
    public ObservableCollection<Department> FullDepartments { get; } = new ObservableCollection<Department>();
    public ObservableCollection<Department> SearchDepartments { get; } = new ObservableCollection<Department>();
    [ObservableProperty]
    bool isRefresing;
    [ObservableProperty]
    bool fullRefresh;
    /// <summary>
    /// Filter and sort state: active departments, A to Z, by default; each toggle command flips one
    /// flag and refilters.
    /// </summary>
    bool isActive { get; set; } = true;
    bool isAZ { get; set; } = true;
    [ObservableProperty]
    string searchText = "";

    public RelayCommand ActiveDepartmentsCommand { get; private set; }
    public RelayCommand AZDepartmentsCommand { get; private set; }
    public Command SearchDepartmentsCommand { get; private set; }
    public RelayCommand GetDepartmentsCommand { get; private set; }
    public RelayCommand AddDepartmentCommand { get; private set; }
    public RelayCommand<Department> GoToDetailsCommand { get; private set; }

    public RelayCommand InternalRefresh { get; private set; }
    public DepartmentListViewModel(DepartmentService departmentService, IConnectivity connectivity)
    {
        ActiveDepartmentsCommand = new RelayCommand(() => ActiveDepartments());
        AZDepartmentsCommand = new RelayCommand(() => AZDepartments());
        GetDepartmentsCommand = new RelayCommand(async () => await GetDepartments());
        SearchDepartmentsCommand = new Command<object>(Search);
        AddDepartmentCommand = new RelayCommand(() => AddDepartment());
        GoToDetailsCommand = new RelayCommand<Department>(async (Department) => await GoToDetailsAsync(Department));
        Title = "Department List";
        this.departmentService = departmentService;
        this.connectivity = connectivity;
    }

    async Task GetDepartments()
    {
        // The search text is cleared before the busy check, so it is emptied even when the reload
        // is skipped.
        SearchText = "";
        if (IsBusy)
            return;
        try
        {
            // Check for internet
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("Internet Issue!", $"Check your Internet and try again.", "Ok");
                return;
            }
            IsBusy = true;
            var departments = await departmentService.GetDepartments();

            if (FullDepartments.Count != 0)
                FullDepartments.Clear();

            if (SearchDepartments.Count != 0)
                SearchDepartments.Clear();

            foreach (var item in departments) FullDepartments.Add(item);
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Error!", "Unable to get departments: " + ex.Message, "Ok");
        }
        finally
        {
            // Repopulating in finally runs even after an error or an early return, so the shown
            // list is cleared first. The fill follows isActive and isAZ; the search text was cleared.
            SearchDepartments.Clear();
            foreach (var Department in isAZ ? FullDepartments.OrderBy(x => x.Desc) : FullDepartments.OrderByDescending(x => x.Desc))
            {
                if (Department.IsActive == isActive)
                    SearchDepartments.Add(Department);
            }
            IsBusy = false;
            // Clears both refresh flags after every attempt that passed the busy check, including
            // failed ones.
            IsRefresing = false;
            FullRefresh = false;
        }
    }
    async Task GoToDetailsAsync(Department Department)
    {
        if (Department is null)
            return;

        await Shell.Current.GoToAsync("DepartmentDetailedView", true, new Dictionary<string, object>
        {
            {"Department", Department }
        });
    }

    void Search(object SearchTexted)
    {
        if (SearchTexted != null)
        {
            // The parameter is cast directly, so anything other than a string throws
            // InvalidCastException; null is ignored.
            SearchText = (string)SearchTexted;
            UpdateSearchedDepartments();
        }
    }

    void ActiveDepartments()
    {
        if (IsBusy) return;
        // The toggle is skipped entirely while busy, so the flag never changes without the list
        // being rebuilt.
        isActive = !isActive;
        UpdateSearchedDepartments();
    }

    void AZDepartments()
    {
        if (IsBusy) return;
        isAZ = !isAZ;
        UpdateSearchedDepartments();
    }

    void UpdateSearchedDepartments()
    {
        if (IsBusy) return;
        try
        {
            IsBusy = true;
            SearchDepartments.Clear();
            // With isAZ false the same default string ordering on Desc comes out reversed.
            var queryResult = isAZ ? FullDepartments.OrderBy(x=>x.Desc).ToList() : FullDepartments.OrderByDescending(x=>x.Desc).ToList();
            foreach (var Department in queryResult)
            {
                // Both sides are lowercased, so "sales" matches "Sales Floor"; an empty SearchText
                // matches every department with the chosen activity.
                if (Department.IsActive == isActive && Department.Desc.ToLower().Contains(SearchText.ToLower()))
                    SearchDepartments.Add(Department);
            }
        }
        catch
        {
            // Any exception, such as one from a null Desc, ends the rebuild silently with the list
            // filled only so far; finally still clears IsBusy.
            return;
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Opens the add page; the list is not reloaded here after returning.
    /// </summary>
    async void AddDepartment() => await Shell.Current.GoToAsync("AddDepartmentView", true);
}
