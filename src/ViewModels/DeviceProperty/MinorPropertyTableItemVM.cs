/*
 * Row view model for one minor property, which pairs the Guid of a base property with a value for
 * it. The setters write into the wrapped DeviceMinorParameter and validate against the base
 * properties reachable through the parent table. On failure they show a message box and keep the
 * old value. Each lookup finds the matching base property by Guid, and its type decides how the
 * value is parsed and which type flag is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using dravalix.devices;
using System.Windows.Markup;
using System.Globalization;
using DeviceCatalogDesigner.ViewModels.BaseCode;

namespace DeviceCatalogDesigner.ViewModels.DeviceProperty;

public sealed class MinorPropertyTableItemVM : ViewModelBase {
  public MinorPropertyTableVM ParentVm { get; }
  public DeviceMinorParameter DeviceMinorParameter { get; }

  public MinorPropertyTableItemVM(MinorPropertyTableVM parentVm, DeviceMinorParameter item) {
    ParentVm = parentVm;
    DeviceMinorParameter = item;
  }

  public string Guid {
    get
    {
      return DeviceMinorParameter.Guid;
    }
    set
    {
      // A Guid found in CollectMinorProps or in the child minor properties is refused. Raising
      // Guid unchanged makes bound controls read the old value back.
      if (DeviceMinorParameter.Guid == value || value == null) return;
      foreach (var item in ParentVm.CollectMinorProps) {
        if (item.Guid == value) {
          MessageBox.Show(Properties.Resources.PropPredifinedAbove_msg, "", MessageBoxButton.OK, MessageBoxImage.Hand);
          RaisePropertyChanged(() => Guid);
          return;
        }
      }
      List<DeviceMinorParameter> childMinorProps = ParentVm.CollectChildMinorProps;
      if (childMinorProps != null) {
        foreach (var item in childMinorProps) {
          if (item.Guid == value) {
            MessageBox.Show(Properties.Resources.PropPredifinedBelow_msg, "", MessageBoxButton.OK, MessageBoxImage.Hand);
            RaisePropertyChanged(() => Guid);
            return;
          }
        }
      }
      DeviceMinorParameter.Guid = value;
      // SingleOrDefault throws if more than one base property shares the Guid. Numeric types get
      // their value reset to 0 through Value, so it passes the same check.
      DeviceParameter parentBaseProp = ParentVm.CollectBaseProps.SingleOrDefault(i => i.Guid == Guid);
      if (parentBaseProp == null) { return; }
      switch (parentBaseProp.Type) {
        case ParameterType._int:
        case ParameterType._float:
          Value = "0"; RaisePropertyChanged(() => Value);
          break;
      }
      RaisePropertyChanged(() => Guid);
      RaisePropertyChanged(() => IsLogicalType);
      RaisePropertyChanged(() => IsTextType);
      RaisePropertyChanged(() => IsEnumType);
      RaisePropertyChanged(() => EnumTypeOptions);
      ParentVm.RaiseTableChanged();
    }
  }

  public string Value {
    get
    {
      return DeviceMinorParameter.Value;
    }
    set
    {
      if (DeviceMinorParameter.Value == value) { return; }
      if (value == null) {
        DeviceMinorParameter.Value = value;
        return;
      }
      // A value can only be set once the row's Guid matches a base property, whose type picks the
      // check below.
      DeviceParameter parentBaseProp = ParentVm.CollectBaseProps.SingleOrDefault(i => i.Guid == Guid);
      if (parentBaseProp == null) {
        MessageBox.Show(Properties.Resources.SelectPropToPredefine_msg, "", MessageBoxButton.OK, MessageBoxImage.Hand); return;
      }
      switch (parentBaseProp.Type) {
        case ParameterType._float:
          // Commas become dots and the parse uses the invariant culture, so the input 3,5 is
          // stored as 3.5.
          string formattingValue = value.Replace(",", ".");
          if (!double.TryParse(formattingValue, NumberStyles.Number, CultureInfo.InvariantCulture, out _)) {
            MessageBox.Show(Properties.Resources.PropValueMustBeRealType_msg, "", MessageBoxButton.OK, MessageBoxImage.Hand); return;
          }
          DeviceMinorParameter.Value = formattingValue;
          break;
        case ParameterType._int:
          // Integers parse with the current culture and are stored as typed.
          if (!int.TryParse(value, out _)) {
            MessageBox.Show(Properties.Resources.PropValueMustBeIntType_msg, "", MessageBoxButton.OK, MessageBoxImage.Hand); return;
          }
          DeviceMinorParameter.Value = value;
          break;
        case ParameterType._string:
        case ParameterType._enum:
          // Strings and enum choices are stored without checks. A boolean type matches no case and
          // stores nothing here; BoolValue writes those values.
          DeviceMinorParameter.Value = value;
          break;
      }
      RaisePropertyChanged(() => Value);
      ParentVm.RaiseTableChanged();
    }
  }

  public bool BoolValue {
    get
    {
      // Anything that doesn't parse as a boolean, including null, reads as false.
      if (!bool.TryParse(DeviceMinorParameter.Value, out bool val)) { return false; }
      return val;
    }
    set
    {
      if (DeviceMinorParameter.Value == value.ToString()) { return; }
      // Stored as the text True or False, which the getter parses back.
      DeviceMinorParameter.Value = value.ToString();
      RaisePropertyChanged(() => BoolValue);
      ParentVm.RaiseTableChanged();
    }
  }

  /// <summary>
  /// These three flags sort the matched base property's type into boolean, text-like (string, int
  /// or float) or enum. A null or unmatched Guid makes all three false.
  /// </summary>
  public bool IsLogicalType {
    get
    {
      if (Guid == null) { return false; }
      var bp = ParentVm.CollectBaseProps.SingleOrDefault(i => i.Guid == Guid);
      return bp != null && bp.Type == ParameterType._bool;
    }
  }
  public bool IsTextType {
    get
    {
      if (Guid == null) { return false; }
      var bp = ParentVm.CollectBaseProps.SingleOrDefault(i => i.Guid == Guid);
      return bp != null &&
        (bp.Type == ParameterType._string || bp.Type == ParameterType._int || bp.Type == ParameterType._float);
    }
  }
  public bool IsEnumType {
    get
    {
      if (Guid == null) { return false; }
      var bp = ParentVm.CollectBaseProps.SingleOrDefault(i => i.Guid == Guid);
      return bp != null && bp.Type == ParameterType._enum;
    }
  }
  public List<string> EnumTypeOptions {
    get
    {
      var bp = ParentVm.CollectBaseProps.SingleOrDefault(i => i.Guid == Guid);
      if (bp == null) { return null; }
      return bp.Options;
    }
  }

  /// <summary>
  /// These methods re-notify bindings without changing state; the parent table calls them for every
  /// row.
  /// </summary>
  public void RaiseEnumTypeOptions() {
    RaisePropertyChanged(() => EnumTypeOptions);
  }

  public void RaiseGuid() {
    RaisePropertyChanged(() => Guid);
  }
}
