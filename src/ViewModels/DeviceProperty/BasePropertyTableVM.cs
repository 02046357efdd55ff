/*
 * Table view model for the base properties defined on a navigation tree node. Edits go to the
 * model through the parent node view model: depending on whether it is a device type, group or
 * table view model, rows are added with that object's AddBaseProp and removed with
 * RemoveBasePropByGuid. The rows are mirrored in BasePropertyVmColl. BasePropsTableChanged reports
 * edits, and BasePropsReload is raised when ShowParentBaseProps changes.
 */
using DeviceCatalogDesigner.ViewModels.NavigateTree;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using dravalix.devices;
using DeviceCatalogDesigner.ViewModels.BaseCode;
using CommunityToolkit.Mvvm.Input;


namespace DeviceCatalogDesigner.ViewModels.DeviceProperty;

public sealed class BasePropertyTableVM : ViewModelBase {
  public ObservableCollection<BasePropertyTableItemVM> BasePropertyVmColl { get; private set; }
  /// <summary>
  /// The runtime type of this node picks every model call below.
  /// </summary>
  public TreeViewItemViewModel ParentVm;


  public event EventHandler BasePropsTableChanged;
  public event EventHandler BasePropsReload;

  public BasePropertyTableVM(TreeViewItemViewModel parentVm) {
    ParentVm = parentVm;
    BasePropertyVmColl = [];
    AddItem = new RelayCommand<object>(AddItemExecute);
    DeleteItem = new RelayCommand<object>(DeleteItemExecute);

    RaiseBasePropsReload();
  }

  BasePropertyTableItemVM _selectedItem;
  public BasePropertyTableItemVM SelectedItem {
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

  /// <summary>
  /// The value is stored on the parent group or table view model. Any other parent reads false and
  /// ignores writes, although the setter still raises both notifications.
  /// </summary>
  public bool ShowParentBaseProps {
    get
    {
      DeviceGroupViewModel dgVm = ParentVm as DeviceGroupViewModel;
      DeviceTableViewModel dtVm = ParentVm as DeviceTableViewModel;
      if (dgVm != null) { return dgVm.ShowParentBaseProps; }
      if (dtVm != null) { return dtVm.ShowParentBaseProps; }
      return false;
    }
    set
    {
      DeviceGroupViewModel dgVm = ParentVm as DeviceGroupViewModel;
      DeviceTableViewModel dtVm = ParentVm as DeviceTableViewModel;
      if (dgVm != null) { dgVm.ShowParentBaseProps = value; }
      if (dtVm != null) { dtVm.ShowParentBaseProps = value; }
      RaisePropertyChanged(() => ShowParentBaseProps);
      RaiseBasePropsReload();
    }
  }

  /// <summary>
  /// Rebuilds the rows. When inherited properties are shown, each inherited property whose name
  /// matches none in devPropsList is added first as a read-only row, so a local property of the
  /// same name hides it. The list's own parameters follow as editable rows, and a null or empty
  /// list leaves only inherited rows.
  /// </summary>
  public void LoadBasePropertyTableVm(List<DeviceParameter> devPropsList) {
    BasePropertyVmColl.Clear();
    if (ShowParentBaseProps) {
      foreach (var item in CollectBaseProps) {
        bool itemWasFound = false;
        foreach (var paramItem in devPropsList ?? new List<DeviceParameter>()) {
          if (item.Name == paramItem.Name) {
            itemWasFound = true;
            break;
          }
        }
        if (!itemWasFound) {
          BasePropertyVmColl.Add(new(this, item) { IsReadOnly = true });
        }
      }
    }
    if (devPropsList == null || !devPropsList.Any()) { return; }
    foreach (var devParam in devPropsList) {
      BasePropertyVmColl.Add(new BasePropertyTableItemVM(this, devParam));
    }
  }

  #region Commands
  #region AddItem
  public RelayCommand<object> AddItem { get; set; }

  void AddItemExecute(object invocator) {
    // A true argument makes the command do nothing; a false or non-bool argument adds a row.
    if (invocator is bool && (bool)invocator) { return; }
    var dtVm = ParentVm as DeviceTypeViewModel;
    var dgVm = ParentVm as DeviceGroupViewModel;
    var dtVmNew = ParentVm as DeviceTableViewModel;
    DeviceParameter devParam = null;
    if (dtVm != null) {
      devParam = dtVm.DeviceType.AddBaseProp();
    } else if (dgVm != null) {
      devParam = dgVm.DeviceGroup.AddBaseProp();
    } else if (dtVmNew != null) {
      devParam = dtVmNew.DeviceTable.AddBaseProp();
    }
    if (devParam != null) {
      // The new property gets a name not used by any inherited or child base property before its
      // row is built.
      devParam.Name = GetUniquePropName("Новое свойство");
      var propVm = new BasePropertyTableItemVM(this, devParam);
      BasePropertyVmColl.Add(propVm);
      SelectedItem = propVm;
      RaisePropertyChanged(() => SelectedItem);
    }
    RaiseTableChanged();
  }
  #endregion
  #region DeleteItem
  public RelayCommand<object> DeleteItem { get; set; }

  void DeleteItemExecute(object invocator) {
    // Inherited rows are read-only and can't be deleted. The model removal goes by the row's Guid,
    // and then the row itself is dropped.
    if (SelectedItem == null || SelectedItem.IsReadOnly) { return; }
    if (invocator is bool && (bool)invocator) { return; }

    var dtVm = ParentVm as DeviceTypeViewModel;
    var dgVm = ParentVm as DeviceGroupViewModel;
    var dtVmNew = ParentVm as DeviceTableViewModel;
    if (dtVm != null) {
      dtVm.DeviceType.RemoveBasePropByGuid(SelectedItem.Guid);
    } else if (dgVm != null) {
      dgVm.DeviceGroup.RemoveBasePropByGuid(SelectedItem.Guid);
    } else if (dtVmNew != null) {
      dtVmNew.DeviceTable.RemoveBasePropByGuid(SelectedItem.Guid);
    }
    BasePropertyVmColl.Remove(SelectedItem);
    RaiseTableChanged();
  }
  #endregion

  #endregion

  public void RaiseTableChanged() {
    if (BasePropsTableChanged != null) {
      BasePropsTableChanged(this, null);
    }
  }

  public void RaiseBasePropsReload() {
    if (BasePropsReload != null) {
      BasePropsReload(this, null);
    }
  }

  /// <summary>
  /// Returns the base properties the model collects for a group or table, and null for any other
  /// parent.
  /// </summary>
  public List<DeviceParameter> CollectBaseProps {
    get
    {
      DeviceGroupViewModel dgVm = ParentVm as DeviceGroupViewModel;
      DeviceTableViewModel dtVm = ParentVm as DeviceTableViewModel;
      if (dgVm != null) {return dgVm.DeviceGroup.CollectBaseDeviceProps();}
      if (dtVm != null) {return dtVm.DeviceTable.CollectBaseDeviceProps();}
      return null;
    }
  }

  /// <summary>
  /// Returns the base properties of descendants, for group parents only; otherwise null.
  /// </summary>
  public List<DeviceParameter> CollectChildBaseProps {
    get
    {
      DeviceGroupViewModel dgVm = ParentVm as DeviceGroupViewModel;
      if (dgVm != null) {return dgVm.DeviceGroup.CollectChildBaseDeviceProps();}
      return null;
    }
  }

  /// <summary>
  /// Returns propName if no inherited or child property uses it. Otherwise it appends a counter
  /// starting at 2 and rescans the whole list after every rename. For example, with existing names
  /// X and X (2), X becomes X (2), then X (3), which is free.
  /// </summary>
  string GetUniquePropName(string propName) {
    string itemName = propName;
    int n = 1;
    bool freeName = false;
    List<DeviceParameter> allProps = [];
    if (CollectBaseProps != null) { allProps.AddRange(CollectBaseProps); }
    if (CollectChildBaseProps != null) { allProps.AddRange(CollectChildBaseProps); }
    if (!allProps.Any()) { return itemName; }

    while (true) {
      foreach (var item in allProps) {
        if (item.Name == itemName) {
          itemName = propName + string.Format(" ({0})", ++n);
          freeName = false;
          break;
        } else {
          freeName = true;
        }
      }
      if (freeName) { break; }
    }
    return itemName;
  }
}
