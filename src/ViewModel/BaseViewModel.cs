/*
 * Shared busy flag and title; IsNotBusy raises its own change notice whenever IsBusy changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace EltaLix.ViewModel;
public partial class BaseViewModel : ObservableObject
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsNotBusy))]
    bool isBusy;

    public bool IsNotBusy => !IsBusy;

    [ObservableProperty]
    string title;
}
