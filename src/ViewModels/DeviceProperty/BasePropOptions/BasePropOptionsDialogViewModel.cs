/*
 * Dialog view model for editing a list of option items. It keeps the caller's collection itself,
 * so additions and removals land directly in it. One command adds a blank item and selects it; the
 * other deletes the selected item and moves the selection to the item before it.
 */
using CommunityToolkit.Mvvm.Input;
using DeviceCatalogDesigner.ViewModels.BaseCode;
using System.Collections.ObjectModel;

namespace DeviceCatalogDesigner.ViewModels.DeviceProperty.BasePropOptions;

public sealed class BasePropOptionsDialogViewModel : ViewModelBase {
  public BasePropOptionsDialogViewModel(ObservableCollection<BasePropOptionsItemDialogViewModel> options) {
    Options = options;

    AddItem = new RelayCommand<object>(AddItemExecute);
    DeleteItem = new RelayCommand<object>(DeleteItemExecute);
  }

  public ObservableCollection<BasePropOptionsItemDialogViewModel> Options { get; set; }

  BasePropOptionsItemDialogViewModel _selectedItem;
  public BasePropOptionsItemDialogViewModel SelectedItem {
    get
    {
      return _selectedItem;
    }
    set
    {
      if (_selectedItem == value) { return; }
      _selectedItem = value;
      RaisePropertyChanged(() => SelectedItem);
    }
  }

  #region Commands
  #region AddItem
  public RelayCommand<object> AddItem { get; set; }

  void AddItemExecute(object invocator) {
    var opt = new BasePropOptionsItemDialogViewModel();
    Options.Add(opt);
    SelectedItem = opt;
    RaisePropertyChanged(() => SelectedItem);
  }
  #endregion
  #region DeleteItem
  public RelayCommand<object> DeleteItem { get; set; }

  void DeleteItemExecute(object invocator) {
    int index = Options.IndexOf(SelectedItem);
    Options.Remove(SelectedItem);
    // Removing the item at index 2 selects the item now at index 1, while removing the first item
    // clears the selection.
    SelectedItem = index - 1 >= 0 ? Options[index - 1] : null;
  }
  #endregion
  #endregion
}
