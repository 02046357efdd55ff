/*
 * Table view model for the minor properties of a group or table node, keeping MinorPropertyVmColl
 * in step with the model's minor parameters. The Collect properties expose the base and minor
 * properties the model gathers for the node, and the rows query them to validate Guids and values.
 * Adding creates a model parameter and selects its row. Deleting first copies the parameter's Guid
 * and value onto the affected devices, then removes it.
 */
using DeviceCatalogDesigner.ViewModels.BaseCode;
using DeviceCatalogDesigner.ViewModels.NavigateTree;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using dravalix.devices;
using CommunityToolkit.Mvvm.Input;

namespace DeviceCatalogDesigner.ViewModels.DeviceProperty;

public sealed class MinorPropertyTableVM : ViewModelBase {
  public ObservableCollection<MinorPropertyTableItemVM> MinorPropertyVmColl { get; private set; }
  /// <summary>
  /// Only group and table parents reach the model: for any other type, adding creates nothing and
  /// the Collect properties return null.
  /// </summary>
  TreeViewItemViewModel _parentVm;
  public event EventHandler MinorPropsTableChanged;

  public MinorPropertyTableVM(TreeViewItemViewModel parentVm) {
    _parentVm = parentVm;
    MinorPropertyVmColl = [];
    AddItem = new RelayCommand<object>(AddItemExecute);
    DeleteItem = new RelayCommand<object>(DeleteItemExecute);
  }

  MinorPropertyTableItemVM _selectedItem;
  public MinorPropertyTableItemVM SelectedItem {
    get
    {
      return _selectedItem;
    }
    set
    {
      // There is no equality check, so every assignment raises a notification.
      _selectedItem = value;
      RaisePropertyChanged(() => SelectedItem);
    }
  }

  public void LoadMinorPropertyTableVm(List<DeviceMinorParameter> devPropsList) {
    MinorPropertyVmColl.Clear();
    // A null or empty list leaves the table empty; otherwise each parameter becomes an editable
    // row.
    if (devPropsList == null || !devPropsList.Any()) { return; }
    foreach (var devParam in devPropsList) {
      MinorPropertyVmColl.Add(new MinorPropertyTableItemVM(this, devParam));
    }
  }

  #region Commands
  #region AddItem
  public RelayCommand<object> AddItem { get; set; }

  void AddItemExecute(object invocator) {
    var dgVm = _parentVm as DeviceGroupViewModel;
    var dtVm = _parentVm as DeviceTableViewModel;
    DeviceMinorParameter devParam = null;
    if (dgVm != null) {
      devParam = dgVm.DeviceGroup.AddMinorProp();
    } else if (dtVm != null) {
      devParam = dtVm.DeviceTable.AddMinorProp();
    }
    if (devParam != null) {
      var propVm = new MinorPropertyTableItemVM(this, devParam);
      MinorPropertyVmColl.Add(propVm);
      SelectedItem = propVm;
      RaisePropertyChanged(() => SelectedItem);
      RaiseTableChanged();
    }
  }
  #endregion
  #region DeleteItem
  public RelayCommand<object> DeleteItem { get; set; }

  void DeleteItemExecute(object invocator) {
    if (SelectedItem == null) { return; }
    var dgVm = _parentVm as DeviceGroupViewModel;
    var dtVm = _parentVm as DeviceTableViewModel;
    var deletedItem = SelectedItem.DeviceMinorParameter;
    // For a group, every table below it gets the copies; for a table, only its own devices do.
    // Each device receives a new property from AddProp carrying the deleted parameter's Guid and
    // value. Only after that is the parameter removed from the model by reference.
    if (dgVm != null) {
      FillDevicesAfterDeleteMinorParam(dgVm, deletedItem);
      dgVm.DeviceGroup.RemoveMinorPropByRef(deletedItem);
    } else if (dtVm != null) {
      foreach (Device d in dtVm.DeviceTable.DevicesList) {
        var minorProp = d.AddProp();
        minorProp.Guid = deletedItem.Guid;
        minorProp.Value = deletedItem.Value;
      }
      dtVm.DeviceTable.RemoveMinorPropByRef(deletedItem);
    }
    MinorPropertyVmColl.Remove(SelectedItem);
    RaiseTableChanged();
  }

  /// <summary>
  /// Depth-first walk: a table node adds one property to each of its devices, and every node with
  /// children recurses into them. A group holding a subgroup with a table of three devices
  /// therefore adds three properties, one per device.
  /// </summary>
  void FillDevicesAfterDeleteMinorParam(TreeViewItemViewModel node, DeviceMinorParameter minorParam) {
    if (node is DeviceTableViewModel) {
      DeviceTableViewModel tableNode = node as DeviceTableViewModel;
      foreach (Device d in tableNode.DeviceTable.DevicesList) {
        var minorProp = d.AddProp();
        minorProp.Guid = minorParam.Guid;
        minorProp.Value = minorParam.Value;
      }
    }
    if (node.Children != null) {
      foreach (var child in node.Children) {
        FillDevicesAfterDeleteMinorParam(child, minorParam);
      }
    }
  }
  #endregion
  #endregion

  /// <summary>
  /// These return what the model collects for a group or table node, or null otherwise;
  /// CollectChildMinorProps exists for groups only.
  /// </summary>
  public List<DeviceParameter> CollectBaseProps {
    get
    {
      DeviceGroupViewModel dgVm = _parentVm as DeviceGroupViewModel;
      DeviceTableViewModel dtVm = _parentVm as DeviceTableViewModel;
      if (dgVm != null) { return dgVm.DeviceGroup.CollectBaseDeviceProps(); }
      if (dtVm != null) { return dtVm.DeviceTable.CollectBaseDeviceProps(); }
      return null;
    }
  }

  public List<DeviceMinorParameter> CollectMinorProps {
    get
    {
      DeviceGroupViewModel dgVm = _parentVm as DeviceGroupViewModel;
      DeviceTableViewModel dtVm = _parentVm as DeviceTableViewModel;
      if (dgVm != null) { return dgVm.DeviceGroup.CollectMinorDeviceProps(); }
      if (dtVm != null) { return dtVm.DeviceTable.CollectMinorDeviceProps(); }
      return null;
    }
  }

  public List<DeviceMinorParameter> CollectChildMinorProps {
    get
    {
      DeviceGroupViewModel dgVm = _parentVm as DeviceGroupViewModel;
      if (dgVm != null) { return dgVm.DeviceGroup.CollectChildMinorDeviceProps(); }
      return null;
    }
  }

  /// <summary>
  /// Notifies the collector properties and re-raises Guid on every row, so bound row editors read
  /// their values again.
  /// </summary>
  public void RaisePropsCollector() {
    RaisePropertyChanged(() => CollectBaseProps);
    RaisePropertyChanged(() => CollectMinorProps);
    foreach (var item in MinorPropertyVmColl) {
      item.RaiseGuid();
    }
  }

  public void RaiseTableChanged() {
    if (MinorPropsTableChanged != null) {
      MinorPropsTableChanged(this, null);
    }
  }

  /// <summary>
  /// Re-raises EnumTypeOptions on every row so their option lists are read again.
  /// </summary>
  public void RaiseTableItemOptions() {
    foreach (var item in MinorPropertyVmColl) {
      item.RaiseEnumTypeOptions();
    }
  }
}
