/*
 * Wraps one DeviceParameter as an editable table row. Each property reads from and writes to the
 * wrapped parameter. A setter that changes a value raises its own change notification and then
 * calls the parent's RaiseTableChanged. Setters return early when the value is unchanged, so no-op
 * edits notify nothing. Name is checked against the parent's collections before it is stored,
 * Dimension decides which units are offered, and the options of an enum-typed parameter are edited
 * in a modal dialog requested through the messenger.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DeviceCatalogDesigner.Properties;
using dravalix.devices;
using DevicePropDialog =
    DeviceCatalogDesigner.ViewModels.DeviceProperty.BasePropOptions.BasePropOptionsDialogViewModel;
using DevicePropOptionsItemDialog =
    DeviceCatalogDesigner.ViewModels.DeviceProperty.BasePropOptions.BasePropOptionsItemDialogViewModel;
using Enum = System.Enum;
using DeviceCatalogDesigner.Helpers.Enum;
using DeviceCatalogDesigner.Helpers.Messages;
using DeviceCatalogDesigner.ViewModels.BaseCode;

namespace DeviceCatalogDesigner.ViewModels.DeviceProperty
{
    public sealed class BasePropertyTableItemVM : ViewModelBase
    {
        /// <summary>
        /// Owning table view model; supplies the name collections used for duplicate checks and
        /// receives RaiseTableChanged after each edit.
        /// </summary>
        private readonly BasePropertyTableVM _parentVm;

        /// <summary>
        /// Model object that every property below reads and writes directly; the view model keeps
        /// no copies of its values.
        /// </summary>
        public DeviceParameter DeviceParameter { get; }
        public BasePropertyTableItemVM(BasePropertyTableVM parentVm, DeviceParameter item)
        {
            DeviceParameter = item;
            _parentVm = parentVm;
            // The command argument is forwarded untouched into the dialog message as its
            // invocator.
            OptionsDialogCommand = new RelayCommand<object>(ShowOptionsDialog);
        }

        public bool IsReadOnly { get; set; }
        #region Свойство Guid

        /// <summary>
        /// Свойство Guid. Получение и выставление Guid свойства
        /// </summary>
        public string Guid
        {
            get => DeviceParameter.Guid;
            set
            {
                if (DeviceParameter.Guid == value)
                    return;

                DeviceParameter.Guid = value;
                RaisePropertyChanged(() => Guid);
                _parentVm.RaiseTableChanged();
            }
        }
        #endregion

        #region Свойство Name

        /// <summary>
        /// Свойство Name. Получение и выставление наименования свойства
        /// </summary>
        public string Name
        {
            get => DeviceParameter.Name;
            set
            {
                if (DeviceParameter.Name == value)
                    return;

                // Reached only when the value differs from the current name; a blank name is
                // rejected with a message box and the model keeps the old name.
                if (string.IsNullOrWhiteSpace(value))
                {
                    MessageBox.Show(Resources.EmptyPropName_msg, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // A null CollectBaseProps counts as empty. The comparison is case-sensitive, so
                // renaming to "length" passes while another property is named "Length", but
                // "Length" is refused. The case of an unchanged name has already returned above,
                // so the item's own current name is never reported as a clash.
                foreach (var minorDeviceParamProp in _parentVm.CollectBaseProps ?? [])
                {
                    if (minorDeviceParamProp.Name == value)
                    {
                        MessageBox.Show(Resources.PropNameExists_msg, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                // The child collection is checked the same way; the new name reaches the model
                // only after both scans pass.
                var childBaseProps = _parentVm.CollectChildBaseProps;
                if (childBaseProps != null)
                {
                    foreach (var baseDeviceParameter in childBaseProps)
                    {
                        if (baseDeviceParameter.Name == value)
                        {
                            MessageBox.Show(Resources.PropNameExists_msg, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                    }
                }


                DeviceParameter.Name = value;
                RaisePropertyChanged(() => Name);
                _parentVm.RaiseTableChanged();
            }
        }
        #endregion

        #region Свойство Description

        /// <summary>
        /// Свойство Description. Получение и выставление описания свойства
        /// </summary>
        public string Description
        {
            get => DeviceParameter.Description;
            set
            {
                if (DeviceParameter.Description == value)
                    return;

                DeviceParameter.Description = value;
                RaisePropertyChanged(() => Description);
                _parentVm.RaiseTableChanged();
            }
        }
        #endregion

        #region Свойство Type

        /// <summary>
        /// Свойство Type. Получение и выставление типа свойства
        /// </summary>
        public ParameterType Type
        {
            get => DeviceParameter.Type;
            set
            {
                if (DeviceParameter.Type == value)
                    return;

                DeviceParameter.Type = value;
                RaisePropertyChanged(() => Type);
                // IsEnumType is derived from Type, so its bindings must also be told to refresh
                // when the type switches to or from _enum.
                RaisePropertyChanged(() => IsEnumType);
                _parentVm.RaiseTableChanged();
            }
        }

        public List<string> Options
        {
            get => DeviceParameter.Options;
            set
            {
                // Compares references, not contents: a different list with the same items still
                // replaces the model's list and notifies.
                if (DeviceParameter.Options == value)
                    return;

                DeviceParameter.Options = value;
                RaisePropertyChanged(() => Options);
                _parentVm.RaiseTableChanged();
            }
        }

        /// <summary>
        /// Pairs every ParameterType value with its description text so types can be offered by a
        /// readable label; the sequence is rebuilt on each read.
        /// </summary>
        public IEnumerable<Tuple<ParameterType, string>> ParameterTypeTypes =>
            from ParameterType state in Enum.GetValues(typeof(ParameterType)) select new Tuple<ParameterType, string>(state, state.GetEnumDescription());
        #endregion

        #region Свойство Obligation

        /// <summary>
        /// Свойство Obligation. Получение и выставление обязательности свойства
        /// </summary>
        public bool Obligation
        {
            get => DeviceParameter.Obligation;
            set
            {
                if (DeviceParameter.Obligation == value)
                    return;

                DeviceParameter.Obligation = value;
                RaisePropertyChanged(() => Obligation);
                _parentVm.RaiseTableChanged();
            }
        }
        #endregion

        #region Свойство Dimension

        /// <summary>
        /// Свойство Dimension. Получение и установка размерности
        /// </summary>
        public ParameterDimension Dimension
        {
            get => DeviceParameter.Dimension;
            set
            {
                if (DeviceParameter.Dimension == value)
                    return;

                DeviceParameter.Dimension = value;

                RaisePropertyChanged(() => Dimension);

                // Clears the unit through the Unit setter, because a unit picked for the old
                // dimension is not in the new dimension's list. ParameterUnitTypes and
                // IsDimensionSelected are then re-announced so the choices are read again.
                Unit = null;
                RaisePropertyChanged(() => ParameterUnitTypes);
                RaisePropertyChanged(() => Unit);
                RaisePropertyChanged(() => IsDimensionSelected);
                _parentVm.RaiseTableChanged();
            }
        }

        /// <summary>
        /// ParameterUnitTypes has no case for None, so None is the state with no unit list.
        /// </summary>
        public bool IsDimensionSelected => Dimension != ParameterDimension.None;

        public IEnumerable<Tuple<ParameterDimension, string>> ParameterDimensionTypes =>
            from ParameterDimension state in Enum.GetValues(typeof(ParameterDimension)) select
                new Tuple<ParameterDimension, string>(state, state.GetEnumDescription());
        #endregion

        #region Свойство Unit

        /// <summary>
        /// Свойство Unit. Получение и установка единицы измерения
        /// </summary>
        public string Unit
        {
            get => DeviceParameter.Unit;
            set
            {
                if (DeviceParameter.Unit == value)
                    return;

                DeviceParameter.Unit = value;
                RaisePropertyChanged(() => Unit);
                _parentVm.RaiseTableChanged();
            }
        }

        public IEnumerable<string> ParameterUnitTypes
        {
            get
            {
                // Picks the unit enum that matches the dimension and returns the description of
                // each of its values; for example, Length yields one string per LengthUnits value.
                // The choices are strings, matching Unit's type.
                switch (DeviceParameter.Dimension)
                {
                    case ParameterDimension.Length:
                        return from LengthUnits state in Enum.GetValues(typeof(LengthUnits))
                            select state.GetEnumDescription();
                    case ParameterDimension.Mass:
                        return from MassUnits state in Enum.GetValues(typeof(MassUnits))
                            select state.GetEnumDescription();
                    case ParameterDimension.Pressure:
                        return from PressureUnits state in Enum.GetValues(typeof(PressureUnits))
                            select state.GetEnumDescription();
                    case ParameterDimension.Surface:
                        return from SqureUnits state in Enum.GetValues(typeof(SqureUnits))
                            select state.GetEnumDescription();
                    case ParameterDimension.Volume:
                        return from VolumeUnits state in Enum.GetValues(typeof(VolumeUnits))
                            select state.GetEnumDescription();
                    case ParameterDimension.Angle:
                        return from PlaneAngleUnits state in Enum.GetValues(typeof(PlaneAngleUnits))
                            select state.GetEnumDescription();
                    case ParameterDimension.Force:
                        return from ForceUnits state in Enum.GetValues(typeof(ForceUnits))
                            select state.GetEnumDescription();
                    case ParameterDimension.Density:
                        return from DensityUnits state in Enum.GetValues(typeof(DensityUnits))
                            select state.GetEnumDescription();
                }

                // A dimension without a case here, None included, gets null rather than an empty
                // sequence.
                return null;
            }
        }
        #endregion

        #region Свойство Opprions

        /// <summary>
        /// Joins the options with a comma and a space: ["Red", "Green"] gives "Red, Green", and an
        /// empty list gives "".
        /// </summary>
        public string OptionsStr => string.Join(", ", Options.ToArray());

        /// <summary>
        /// True only for _enum, the type whose column is built from Options in the device table.
        /// </summary>
        public bool IsEnumType => Type == ParameterType._enum;

        public RelayCommand<object> OptionsDialogCommand { get; private set; }
        #endregion

        /// <summary>
        /// Copies each option name into a fresh item view model, so the dialog edits copies and the
        /// parameter's list stays as it was unless the callback accepts the result.
        /// </summary>
        private void ShowOptionsDialog(object invocator)
        {
            var options = new ObservableCollection<DevicePropOptionsItemDialog>();
            foreach (var option in Options)
            {
                options.Add(new DevicePropOptionsItemDialog()
                {
                    Name = option
                });
            }

            // The dialog view model, the callback and the invocator travel in one message through
            // WeakReferenceMessenger; the recipient that shows the dialog reports the outcome
            // through ShowOptionsDialogCallback.
            var deviceOptions = new ModalDialogMessage<DevicePropDialog>(new DevicePropDialog(options), ShowOptionsDialogCallback, invocator);
            WeakReferenceMessenger.Default.Send(deviceOptions);
        }

        private void ShowOptionsDialogCallback(bool confirmed, DevicePropDialog dialogVm)
        {
            // On cancel nothing is written. On confirm, the dialog's item names, in their current
            // order, replace the parameter's list as a new list. The model is written directly
            // rather than through the Options setter, so Options, OptionsStr and the parent's
            // change notice are raised here.
            if (confirmed)
            {
                var opt = new List<string>();
                foreach (var option in dialogVm.Options)
                {
                    opt.Add(option.Name);
                }

                DeviceParameter.Options = opt;
                RaisePropertyChanged(() => Options);
                RaisePropertyChanged(() => OptionsStr);
                _parentVm.RaiseTableChanged();
            }
        }
    }
}
