/*
 * Wraps one device table as an editable node in the navigation tree. Name, image, specification
 * and the base-props flag are read from and written straight to the table model, and each write is
 * checked first. The constructor builds the base-property, minor-property and data-table view
 * models around this node and subscribes to their change events. A base-property edit refreshes
 * the minor-property collector and then rebuilds the data table, while a minor-property edit only
 * rebuilds the data table. Filtering works by replacing the row filter on the data table's default
 * view, either from a stored filter request or from a chosen parameter and value.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DeviceCatalogDesigner.Helpers.Command;
using DeviceCatalogDesigner.Helpers.DataTable;
using DeviceCatalogDesigner.Helpers.Messages;
using DeviceCatalogDesigner.ViewModels.DeviceProperty;
using DeviceCatalogDesigner.ViewModels.DeviceTable;
using DeviceCatalogDesigner.ViewModels.BaseCode;
using Microsoft.Win32;
using dravalix.devices;

namespace DeviceCatalogDesigner.ViewModels.NavigateTree
{
    public class DeviceTableViewModel : TreeViewItemViewModel
    {
        #region Constructor

        /// <summary>
        /// The three child view models are created before LoadBaseProps and LoadMinorProps run,
        /// because those methods fill the children and subscribe to their events.
        /// </summary>
        public DeviceTableViewModel(dravalix.devices.DeviceTable table, DeviceGroupViewModel parentGroup = null,
            DeviceInfoRequest request = null)
            : base(parentGroup)
        {
            ParentGroup = parentGroup;
            DeviceTable = table;
            FilterRequest = request;

            BasePropsColl = new BasePropertyTableVM(this);
            MinorPropsColl = new MinorPropertyTableVM(this);
            _deviceTableVm = new DeviceTableVM(this);

            ClearFilterCmd = new RelayCommand(ClearFilterCmd_Execute);
            DeleteTableCmd = new RelayCommand(DeleteTableCmd_Execute);
            LoadImageCmd = new RelayCommand(LoadImageCmdExecute);
            DeleteImageCmd = new RelayCmd(DeleteImageCmdExecute);
            CopyTableCmd = new RelayCommand(CopyTableCmd_Execute);

            LoadBaseProps();
            LoadMinorProps();
        }

        #endregion

        #region Fields

        /// <summary>
        /// The model object behind this node; the name, image, specification and property lists all
        /// read and write through it.
        /// </summary>
        public readonly dravalix.devices.DeviceTable DeviceTable;
        private DeviceTableVM _deviceTableVm;
        private DeviceParameter _selectedDeviceParameter;
        private string _selectedDeviceParameterValue;

        #endregion

        #region Properties

        public DeviceGroupViewModel ParentGroup { get; }

        public DeviceInfoRequest FilterRequest { get; set; }

        public int TabSelectedIndex { get; set; }

        public string ShortPath
        {
            get { return DeviceTable.ShortPath; }
        }

        /// <summary>
        /// Includes the parent's path, so it is raised again when Name changes. For example, parent
        /// path "Pumps \ Main" and name "T1" give "Pumps \ Main \ T1".
        /// </summary>
        public string Path
        {
            get { return $"{ParentGroup.Path} \\ {Name}"; }
        }

        public bool NameIsReadOnly
        {
            get { return false; }
        }

        public override string Name
        {
            get { return DeviceTable.Name; }
            // The checks run in order: an unchanged value does nothing, then blank, duplicate and
            // invalid-file-name values (e.g. containing '?' or '*') each show an error and leave
            // the model untouched.
            set
            {
                if (DeviceTable.Name == value)
                    return;

                if (string.IsNullOrWhiteSpace(value))
                {
                    MessageBox.Show(Properties.Resources.NameCannotBeEmpty_msg, "", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (!IsUniqueName(value))
                {
                    MessageBox.Show(Properties.Resources.TableNameExists_msg, "", MessageBoxButton.OK,  MessageBoxImage.Error);
                    return;
                }
                if (System.IO.Path.GetInvalidFileNameChars().Count(c => value.Contains(c)) > 0)
                {
                    MessageBox.Show(Properties.Resources.NameContainsForbiddenSymbol_msg, "", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                DeviceTable.Name = value;
                RaisePropertyChanged(() => Name);
                RaisePropertyChanged(() => Path);
            }
        }

        /// <summary>
        /// Checks every child of the parent group, skipping this node by reference. The comparison
        /// is ordinal and case-sensitive, so "T1" and "t1" can coexist. Without a parent, every
        /// name counts as unique.
        /// </summary>
        private bool IsUniqueName(string name)
        {
            if (ParentGroup != null)
                foreach (var item in ParentGroup.Children)
                {
                    if (item.Name == name && item != this)
                        return false;
                }
            return true;
        }

        public string ImageUrl
        {
            // With no stored file name, it walks up every ancestor group and takes "<type
            // name>.png" from each group that has a ParentType. The loop does not stop at the
            // first match, so the outermost such group wins. The result is always prefixed with
            // the image directory.
            get
            {
                var imgUrl = DeviceTable.ImageUrl;

                if (string.IsNullOrEmpty(imgUrl))
                {
                    #region Find parent type

                    var parentGroup = ParentGroup;
                    while (parentGroup != null)
                    {
                        if (parentGroup.ParentType != null)
                        {
                            imgUrl = $"{parentGroup.ParentType.Name}.png";
                        }
                        parentGroup = parentGroup.ParentGroup;
                    }
                    #endregion
                }

                return $"{DeviceImageDirectory}{imgUrl}";
            }
            // Only the file name part is stored, so the full path passed in by LoadImageCmdExecute
            // becomes just the copied file's name. Null passes through and clears the stored
            // image.
            set
            {
                if (DeviceTable.ImageUrl == value)
                    return;
                DeviceTable.ImageUrl = System.IO.Path.GetFileName(value);
                RaisePropertyChanged(() => ImageUrl);
            }
        }

        public string Specification
        {
            get { return DeviceTable.Specification; }
            set
            {
                if (DeviceTable.Specification == value)
                    return;

                DeviceTable.Specification = value;
                RaisePropertyChanged(() => Specification);
            }
        }

        public bool ShowParentBaseProps
        {
            get { return DeviceTable.ShowBaseProps; }
            set
            {
                if (DeviceTable.ShowBaseProps == value)
                    return;

                DeviceTable.ShowBaseProps = value;
                RaisePropertyChanged(() => ShowParentBaseProps);
            }
        }

        #region Base Props

        private List<DeviceParameter> BaseProps => DeviceTable.BaseProps;

        public BasePropertyTableVM BasePropsColl { get; }

        /// <summary>
        /// The constructor calls this once. Each further call would add both handlers again, which
        /// is why reloads go through OnBasePropsReload, which only refills the table.
        /// </summary>
        public void LoadBaseProps()
        {
            BasePropsColl.LoadBasePropertyTableVm(BaseProps);
            BasePropsColl.BasePropsTableChanged += OnBasePropsTableChanged;
            BasePropsColl.BasePropsReload += OnBasePropsReload;
        }

        #endregion

        #region Minor Props

        private List<DeviceMinorParameter> MinorProps => DeviceTable.MinorProps;

        public MinorPropertyTableVM MinorPropsColl { get; }

        private void LoadMinorProps()
        {
            MinorPropsColl.LoadMinorPropertyTableVm(MinorProps);
            MinorPropsColl.MinorPropsTableChanged += OnMinorPropsTableChanged;
        }

        #endregion
        /// <summary>
        /// Reading this property has a side effect: whenever a filter request and a data table
        /// exist, every read recomputes and overwrites the row filter. A filter set by
        /// SelectedDeviceParameterValue is replaced on the next read.
        /// </summary>
        public DeviceTableVM DeviceTableVM
        {
            get
            {
                if (_deviceTableVm != null && _deviceTableVm.DataTable != null && FilterRequest != null)
                {
                    var request = _deviceTableVm.DataTable.GetRequestString(FilterRequest);
                    _deviceTableVm.DataTable.DefaultView.RowFilter = request;
                }

                return _deviceTableVm;
            }
        }

        public DeviceParameter SelectedDeviceParameter
        {
            get { return _selectedDeviceParameter; }
            // Resetting the value to null clears the row filter through the value setter, but only
            // if a value was selected. If the value is already null, that setter returns early and
            // leaves the filter alone.
            set
            {
                if (_selectedDeviceParameter == value)
                    return;

                _selectedDeviceParameter = value;
                SelectedDeviceParameterValue = null;
                RaisePropertyChanged(() => SelectedDeviceParameterValue);
                RaisePropertyChanged(() => SelectedDeviceParameter);
                RaisePropertyChanged(() => DeviceParameterValues);
            }
        }
        
        /// <summary>
        /// Finds the first non-ID column whose "Name" extended property matches the selected
        /// parameter, then collects the distinct text of that column. It scans Rows rather than the
        /// filtered view, so rows hidden by the current filter still contribute values. Returns
        /// null when no parameter is selected and an empty set when no column matches.
        /// </summary>
        public HashSet<string> DeviceParameterValues
        {
            get
            {
                if (SelectedDeviceParameter == null)
                    return null;

                var result = new HashSet<string>();

                int? paramColumnIndex = null;
                foreach (DataColumn column in DeviceTableVM.DataTable.Columns)
                {
                    if (column.ColumnName == "ID")
                        continue;

                    if (column.ExtendedProperties["Name"].ToString() == SelectedDeviceParameter.Name)
                    {
                        paramColumnIndex = column.Ordinal;
                        break;
                    }
                }

                if (paramColumnIndex != null)
                {
                    foreach (DataRow row in DeviceTableVM.DataTable.Rows)
                    {
                        result.Add(row[(int) paramColumnIndex].ToString());
                    }
                }

                return result;
            }
        }

        public string SelectedDeviceParameterValue
        {
            get { return _selectedDeviceParameterValue; }
            set
            {
                if (_selectedDeviceParameterValue == value)
                   return;

                _selectedDeviceParameterValue = value;
                RaisePropertyChanged(() => SelectedDeviceParameterValue);

                // A null value or no selected parameter clears the filter. If no column matches
                // the parameter, the existing filter stays as it is.
                if (SelectedDeviceParameter != null && value != null)
                {
                    #region Apply filter parameters and values

                    string param = null;

                    foreach (DataColumn column in DeviceTableVM.DataTable.Columns)
                    {
                        if (column.ColumnName == "ID")
                            continue;

                        if (column.ExtendedProperties["Name"].ToString() == SelectedDeviceParameter.Name)
                        {
                            param = column.ColumnName;
                            break;
                        }
                    }

                    if (param != null)
                    {
                        // Square brackets allow column names with spaces, and single quotes are
                        // doubled for the filter syntax. For example, value O'Ring on column C3
                        // gives [C3] = 'O''Ring'.
                        _deviceTableVm.DataTable.DefaultView.RowFilter =
                            $"[{param}] = '{_selectedDeviceParameterValue.Replace("'", "''")}'";
                    }
                    #endregion
                }
                else
                {
                    _deviceTableVm.DataTable.DefaultView.RowFilter = null;
                }
            }
        }

        #endregion

        #region Commands

        public RelayCommand DeleteTableCmd { get; private set; }

        /// <summary>
        /// Removal is handed to the parent group only after the user confirms with Yes.
        /// </summary>
        private void DeleteTableCmd_Execute()
        {
            var result = MessageBox.Show($"{Properties.Resources.YouSureYouWantDeleteTable_msg} \"{Name}\"", "", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                ParentGroup.RemoveTable(this);
            }
        }
        #region Image

        /// <summary>
        /// Ends with a backslash so that file names can be appended directly.
        /// </summary>
        private string DeviceImageDirectory => $"{DeviceCatalogDesignerStartup.DeviceFolderPath}\\deviceimages\\";

        public RelayCommand LoadImageCmd { get; set; }

        private void LoadImageCmdExecute()
        {
            string filePath = null;
            // The callback must run synchronously inside Send, because filePath is read
            // immediately after Send returns. If no path has been set by then, the method does
            // nothing.
            OpenFileDialogMessage fileDialogMessenger = new OpenFileDialogMessage
            {
                Title = "Загрузить схему изделий",
                Filter = "*.png|*.png|*.jpg|*.jpg",
                Callback = result => { filePath = result; }
            };
            
            StrongReferenceMessenger.Default.Send(fileDialogMessenger);

            if (filePath == null)
                return;

            var file = new FileInfo(filePath);

            if (!Directory.Exists(DeviceImageDirectory))
                Directory.CreateDirectory(DeviceImageDirectory);

            // The copy gets a fresh random name and keeps the original extension. The source file
            // is left as it is, and existing images in the folder keep their names.
            var newImage = file.CopyTo($"{DeviceImageDirectory}{GenerateUniqueImageName()}{file.Extension}");

            ImageUrl = newImage.FullName;
            RaisePropertyChanged(() => ImageUrl);
        }

        public RelayCmd DeleteImageCmd { get; set; }

        /// <summary>
        /// Only the stored file name is cleared, so ImageUrl falls back to the type image; the
        /// copied file stays in the image folder.
        /// </summary>
        private void DeleteImageCmdExecute()
        {
            if (MessageBox.Show(Properties.Resources.YouWantDeleteSchema_msg, "", MessageBoxButton.YesNo, MessageBoxImage.Question) !=
                MessageBoxResult.Yes)
                return;

            ImageUrl = null;
            RaisePropertyChanged(() => ImageUrl);
        }

        public RelayCommand CopyTableCmd { get; private set; }

        private void CopyTableCmd_Execute()
        {
            ParentGroup.CreateTableCopy(DeviceTable.Id);
        }
        #endregion

        public RelayCommand ClearFilterCmd { get; private set; }

        /// <summary>
        /// Setting the parameter to null already nulls the value, and the row filter is cleared
        /// only if a value had been selected.
        /// </summary>
        private void ClearFilterCmd_Execute()
        {
            SelectedDeviceParameter = null;
            SelectedDeviceParameterValue = null;
            RaisePropertyChanged(() => SelectedDeviceParameter);
            RaisePropertyChanged(() => SelectedDeviceParameterValue);
            RaisePropertyChanged(() => DeviceParameterValues);
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// The minor-property collector is refreshed before the data table is rebuilt, so the
        /// rebuild sees the updated minor properties.
        /// </summary>
        private void OnBasePropsTableChanged(object sender, EventArgs eventArgs)
        {
            MinorPropsColl.RaisePropsCollector();
            DeviceTableVM.InitDeviceTable();
        }

        private void OnMinorPropsTableChanged(object sender, EventArgs eventArgs)
        {
            DeviceTableVM.InitDeviceTable();
        }

        private void OnBasePropsReload(object sender, EventArgs eventArgs)
        {
            BasePropsColl.LoadBasePropertyTableVm(BaseProps);
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Base64 text of a 16-byte GUID is 24 characters and can contain '/', which is an invalid
        /// file-name character and is removed by the split. '+' and '=' are kept.
        /// </summary>
        private string GenerateUniqueImageName()
        {
            return string.Concat(Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Split(System.IO.Path.GetInvalidFileNameChars()));
        }
        #endregion
    }
}
