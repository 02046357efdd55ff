/*
 * Holds one editable option name for the options dialog list, without change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DeviceCatalogDesigner.ViewModels.BaseCode;
using dravalix.devices;

namespace DeviceCatalogDesigner.ViewModels.DeviceProperty.BasePropOptions;

public sealed class BasePropOptionsItemDialogViewModel : ViewModelBase {
  public string Name { get; set; }

  public BasePropOptionsItemDialogViewModel() { }
}
