/*
 * Mirrors the parent's device catalogue in a DataTable for grid editing. InitDeviceTable turns
 * each base device property into a typed column, then InitRowDeviceTable turns each device into a
 * row. DataTable events carry edits back to the model: an added row creates a device, a changed
 * row rebuilds its device's props from all cells, a deleted row removes its device, and a new row
 * is pre-filled from the minor device props. Columns are linked to properties by a Guid kept in
 * each column's ExtendedProperties, and enum columns use runtime-generated types held in
 * EnumTypes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DeviceCatalogDesigner.Helpers.Command;
using DeviceCatalogDesigner.Helpers.Convert;
using DeviceCatalogDesigner.Helpers.DataTable;
using DeviceCatalogDesigner.Helpers.Enum;
using DeviceCatalogDesigner.Helpers.Messages;
using DeviceCatalogDesigner.Properties;
using DeviceCatalogDesigner.ViewModels.BaseCode;
using DeviceCatalogDesigner.ViewModels.NavigateTree;
using Microsoft.Win32;
using dravalix.devices;

namespace DeviceCatalogDesigner.ViewModels.DeviceTable
{
    public class DeviceTableVM : ViewModelBase
    {
        /// <summary>
        /// Enum types generated for _enum columns; cleared and refilled on each rebuild, and
        /// searched by name when cells are filled.
        /// </summary>
        private List<Type> EnumTypes { get; set; }

        private readonly DeviceTableViewModel _parentVm;
        /// <summary>
        /// InitDeviceTable replaces this field directly, so the notice for a new table comes from
        /// the RaisePropertyChanged call at the end of that method.
        /// </summary>
        private DataTable _dataTable;

        public DeviceTableVM(DeviceTableViewModel parentVm)
        {
            EnumTypes = new List<Type>();

            // Родитель
            _parentVm = parentVm;

            ExportToExcelCmd = new RelayCmd(ExportToExcelCmd_Execute, ExportToExcelCmd_CanExecute);
            ImportFromExcelCmd = new RelayCommand(ImportFromExcelCmd_Execute);
            CopyDeviceCmd = new RelayCommand<object>(CopyDeviceCmd_Execute);
        }

        public DataTable DataTable
        {
            get => _dataTable;
            set
            {
                _dataTable = value;
                RaisePropertyChanged(() => DataTable);
            }
        }

        /// <summary>
        /// Rebuilds the table from scratch. Handlers are attached before any row exists, so rows
        /// added by InitRowDeviceTable also pass through DataTableOnRowChanged, which returns early
        /// for them because their IDs already belong to devices in DevicesList.
        /// </summary>
        public void InitDeviceTable()
        {
            EnumTypes.Clear();
            _dataTable = new DataTable(_parentVm.Name);
            _dataTable.RowChanged += DataTableOnRowChanged;
            _dataTable.RowDeleting += DataTableOnRowDeleting;
            _dataTable.RowDeleted += DataTableOnRowDeleted;
            _dataTable.TableNewRow += DataTableOnTableNewRow;

            // Hidden auto-increment key holding the device Id. It is added first, so it is column
            // 0, which CopyDeviceCmd_Execute relies on.
            var column = _dataTable.Columns.Add("ID", typeof(int));
            column.Unique = true;
            column.AutoIncrement = true;
            column.ColumnMapping = MappingType.Hidden;
            _dataTable.PrimaryKey = new[] { column };

            foreach (var minorDeviceParamProp in _parentVm.DeviceTable.CollectBaseDeviceProps())
            {
                // Header text is the name, then the unit in parentheses, then a star for an
                // obligatory property: Name "Length", Unit "mm", obligatory gives "Length (mm) *".
                var sb = new StringBuilder(minorDeviceParamProp.Name);

                if (!string.IsNullOrWhiteSpace(minorDeviceParamProp.Unit))
                    sb.Append(string.Format(" ({0})", minorDeviceParamProp.Unit));

                if (minorDeviceParamProp.Obligation)
                    sb.Append(" *");


                // Added without a name, so the table assigns a default one; a blank header keeps
                // that default, otherwise the header is made unique against the existing columns.
                var dataColumn = _dataTable.Columns.Add();

                if (!string.IsNullOrWhiteSpace(sb.ToString()))
                    dataColumn.ColumnName = GetUniqueColumnName(sb.ToString());

                // Guid links the column to its property for reading and writing cell values; Name
                // is used to find the column's generated enum type again.
                dataColumn.ExtendedProperties.Add("Guid", minorDeviceParamProp.Guid);
                dataColumn.ExtendedProperties.Add("Name", minorDeviceParamProp.Name);
                dataColumn.Caption = minorDeviceParamProp.Description;

                if (minorDeviceParamProp.Type == ParameterType._string)
                {
                    dataColumn.DataType = typeof(string);
                }
                else if (minorDeviceParamProp.Type == ParameterType._float)
                {
                    dataColumn.DataType = typeof(double);
                }
                else if (minorDeviceParamProp.Type == ParameterType._int)
                {
                    dataColumn.DataType = typeof(int);
                }
                else if (minorDeviceParamProp.Type == ParameterType._bool)
                {
                    dataColumn.DataType = typeof(bool);
                }
                else if (minorDeviceParamProp.Type == ParameterType._enum)
                {
                    // Builds an enum type from the option strings at run time; the lookups in
                    // InitRowDeviceTable and DataTableOnTableNewRow expect its Name to be
                    // "Options" followed by the property name.
                    var enumType = EnumUtils.CreateEnum(minorDeviceParamProp.Options.ToArray(), minorDeviceParamProp.Name);
                    dataColumn.DataType = enumType;
                    EnumTypes.Add(enumType);
                }

                // Obligatory columns reject DBNull; this flag also decides below whether a missing
                // string or double becomes "" or 0.00.
                dataColumn.AllowDBNull = !minorDeviceParamProp.Obligation;

                // A column is read-only when its Guid also appears among CollectMinorDeviceProps,
                // whose values are applied to every row.
                foreach (var baseDeviceParamProp in _parentVm.DeviceTable.CollectMinorDeviceProps())
                {
                    if (baseDeviceParamProp.Guid == minorDeviceParamProp.Guid)
                        dataColumn.ReadOnly = true;
                }
            }

            InitRowDeviceTable();

            RaisePropertyChanged(() => DataTable);
        }

        public void InitRowDeviceTable()
        {
            // NewRow fires DataTableOnTableNewRow, which pre-fills defaults; the loop below then
            // sets every cell of the row.
            foreach (var device in _parentVm.DeviceTable.DevicesList)
            {
                var isChanged = false;
                var row = _dataTable.NewRow();
                foreach (DataColumn column in _dataTable.Columns)
                {
                    string value = null;
                    if (column.ColumnName == "ID")
                    {
                        row["ID"] = device.Id;
                    }
                    else
                    {
                        var guidPropToDelete = column.ExtendedProperties["Guid"].ToString();
                        DeviceMinorParameter propToDelete = null;

                        // Takes the device's own stored value for this column's Guid, if it has
                        // one.
                        foreach (var deviceMinorParameter in device.Props)
                        {
                            if (deviceMinorParameter.Guid == guidPropToDelete)
                            {
                                value = deviceMinorParameter.Value;
                                propToDelete = deviceMinorParameter;
                                break;
                            }
                        }

                        // A matching entry in CollectMinorDeviceProps overrides the device's
                        // value. A non-null value wins and the device's own copy of that prop is
                        // removed; a null value makes the cell empty text.
                        foreach (var basePropItem in _parentVm.DeviceTable.CollectMinorDeviceProps())
                        {
                            if (basePropItem.Guid == guidPropToDelete)
                            {
                                if (basePropItem.Value == null)
                                {
                                    value = "";
                                }
                                else
                                {
                                    value = basePropItem.Value;

                                    if (propToDelete != null)
                                        device.RemovePropByGuid(propToDelete.Guid);
                                }
                            }
                        }

                        // Converts the text to the column type. A missing value becomes "" or 0.00
                        // only in columns that disallow DBNull; int and bool cells treat blank as
                        // 0 and false; an empty enum value becomes -1. For example, "3" in an int
                        // column stores 3.
                        if (column.DataType == typeof(string))
                        {
                            row[column] = value == null && !column.AllowDBNull ? "" : value;
                        }
                        else if (column.DataType == typeof(double))
                        {
                            row[column] = value == null && !column.AllowDBNull ? 0.00 : DecimalConvertation.ToDouble(value);
                        }
                        else if (column.DataType == typeof(int))
                        {
                            row[column] = string.IsNullOrWhiteSpace(value) ? 0 : Convert.ToInt32(value);
                        }
                        else if (column.DataType == typeof(bool))
                        {
                            row[column] = !string.IsNullOrWhiteSpace(value) && Convert.ToBoolean(value);
                        }
                        else if (column.DataType == EnumTypes.Find(x => x.Name == string.Format("Options{0}", column.ExtendedProperties["Name"])))
                        {
                            row[column] = string.IsNullOrEmpty(value) ? -1 : Convert.ToInt32(value);
                        }

                        // Null here means neither the device nor CollectMinorDeviceProps supplied
                        // a value, so the cell holds a default that the device does not store yet.
                        if (value == null)
                            isChanged = true;
                    }
                }
                _dataTable.Rows.Add(row);

                // AcceptChanges first turns the Added row into Unchanged, because SetModified only
                // applies to Unchanged rows; the row then reports Modified, marking the filled-in
                // defaults as pending edits.
                if (isChanged)
                {
                    row.AcceptChanges();
                    row.SetModified();
                }
            }
        }

        /// <summary>
        /// Appends " (n)" until no column has the name, starting at 2: if "Length" is taken it
        /// tries "Length (2)", then "Length (3)". Each match restarts the scan over all columns,
        /// and the loop ends only after a full scan finds no match.
        /// </summary>
        private string GetUniqueColumnName(string columnName)
        {
            var tempColumnName = columnName;

            var nextIndex = 1;

            var noChecked = false;

            if (_dataTable.Columns.Count == 0)
                return tempColumnName;

            while (!noChecked)
            {
                foreach (var column in _dataTable.Columns)
                {
                    if (((DataColumn)column).ColumnName == tempColumnName)
                    {
                        tempColumnName = columnName + string.Format(" ({0})", (nextIndex += 1));
                        noChecked = false;
                        break;
                    }
                    noChecked = true;
                }
            }
            return tempColumnName;
        }

        /// <summary>
        /// Only appends: each non-ID column adds a prop with the column Guid and the cell text, and
        /// a DBNull cell yields "" because DBNull.ToString() returns an empty string. The ID cell
        /// sets the device Id, so the device and its row share one ID.
        /// </summary>
        private void GenerateProps(DataRow row, ref Device newDevice)
        {
            var currentId = (int)row["ID"];
            foreach (DataColumn dataColumn in _dataTable.Columns)
            {
                if (row[dataColumn] != null)
                {
                    if (dataColumn.ColumnName == "ID")
                    {
                        newDevice.Id = currentId;
                    }
                    else
                    {
                        var prop = newDevice.AddProp();
                        prop.Guid = dataColumn.ExtendedProperties["Guid"].ToString();
                        prop.Value = row[dataColumn].ToString();
                    }
                }
            }
        }

        private void DataTableOnRowChanged(object sender, DataRowChangeEventArgs e)
        {
            // The ID links the row to its device in both branches below.
            var currentId = (int)e.Row["ID"];

            // если была добавлена запись
            if (e.Action == DataRowAction.Add)
            {
                // An ID already in DevicesList means the row came from an existing device, so no
                // device is created; this return also skips the export command refresh.
                foreach (var item in _parentVm.DeviceTable.DevicesList)
                {
                    // если запись вставлена путём дублирования
                    if (item.Id == currentId)
                        return;
                }

                // A new row gets a new device, whose Id and props are copied from the row.
                var newDevice = _parentVm.DeviceTable.AddDevice();

                GenerateProps(e.Row, ref newDevice);
            }
            // если была изменена запись
            else if (e.Action == DataRowAction.Change)
            {
                var device = _parentVm.DeviceTable.FindDevice(currentId);

                // GenerateProps only appends, so the props are cleared first and rebuilt from
                // every cell, not just the edited one.
                device.RemoveAllProps();
                GenerateProps(e.Row, ref device);
            }

            // The row count may have changed, so the export command re-checks whether the table
            // has rows.
            ExportToExcelCmd?.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Handled before deletion completes, because a row in the Deleted state no longer gives
        /// its current values and its ID could not be read afterwards.
        /// </summary>
        private void DataTableOnRowDeleting(object sender, DataRowChangeEventArgs e)
        {
            if (e.Action == DataRowAction.Delete)
            {
                var currentId = (int)e.Row["ID"];
                _parentVm.DeviceTable.RemoveDevice(currentId);
            }
        }

        private void DataTableOnRowDeleted(object sender, DataRowChangeEventArgs e)
        {
            ExportToExcelCmd.NotifyCanExecuteChanged();
        }

        private void DataTableOnTableNewRow(object sender, DataTableNewRowEventArgs e)
        {
            // Pre-fills a new row from CollectMinorDeviceProps, converting each value as
            // InitRowDeviceTable does; blank gives "", 0.00, 0, false or -1 by column type.
            // Columns without a matching entry keep their default.
            foreach (DataColumn column in _dataTable.Columns)
            {
                if (column.ColumnName != "ID")
                {
                    var guidPropToDelete = column.ExtendedProperties["Guid"].ToString();
                    foreach (var basePropItem in _parentVm.DeviceTable.CollectMinorDeviceProps())
                    {
                        if (basePropItem.Guid == guidPropToDelete)
                        {
                            if (column.DataType == typeof(string))
                            {
                                e.Row[column] = basePropItem.Value ?? "";
                            }
                            else if (column.DataType == typeof(double))
                            {
                                e.Row[column] = String.IsNullOrWhiteSpace(basePropItem.Value) ? 0.00 : DecimalConvertation.ToDouble(basePropItem.Value);
                            }
                            else if (column.DataType == typeof(int))
                            {
                                e.Row[column] = String.IsNullOrWhiteSpace(basePropItem.Value) ? 0 : Convert.ToInt32(basePropItem.Value);
                            }
                            else if (column.DataType == typeof(bool))
                            {
                                e.Row[column] = !String.IsNullOrWhiteSpace(basePropItem.Value) && Convert.ToBoolean(basePropItem.Value);
                            }
                            else if (column.DataType == EnumTypes.Find(x => x.Name == string.Format("Options{0}", column.ExtendedProperties["Name"])))
                            {
                                e.Row[column] = String.IsNullOrWhiteSpace(basePropItem.Value) ? -1 : Convert.ToInt32(basePropItem.Value);
                            }
                        }
                    }
                }
            }
        }

        //команда экспорта
        public RelayCmd ExportToExcelCmd { get; set; }

        private void ExportToExcelCmd_Execute()
        {
            string selectFolder = null;
            var folderWndMsg = new FolderBrowserWndMessage()
            {
                Description = "Выбор папки для экспорта таблицы",
                ShowNewFolderButton = true,
                Callback = result =>
                {
                    selectFolder = result;
                }
            };
            // selectFolder is read right after Send, so a path is used only if the recipient calls
            // Callback before Send returns; null means no folder was chosen.
            StrongReferenceMessenger.Default.Send(folderWndMsg);
            if (selectFolder == null)
                return;

            DataTable.ExportToExcel(selectFolder);
        }

        private bool ExportToExcelCmd_CanExecute()
        {
            // False while there is no table or it has no rows; a null count compared with 0 yields
            // false.
            return DataTable?.Rows.Count > 0;
        }

        //команда импорта
        public RelayCommand ImportFromExcelCmd { get; set; }
        private void ImportFromExcelCmd_Execute()
        {
            string filePath = null;
            var uploadClassMsg = new OpenFileDialogMessage
            {
                Title = "Импортировать таблицу изделий из Excel",
                Filter = "*.xlsx|*.xlsx",
                Callback = result =>
                {
                    filePath = result;
                }
            };
            StrongReferenceMessenger.Default.Send(uploadClassMsg);
            // Same pattern as the export: a null path after Send means no file was chosen, and
            // nothing is imported.
            if (filePath == null)
                return;

            // Yes removes every existing device and row before the import; No keeps them.
            if (MessageBox.Show(Resources.DeleteRecords_msg, Resources.ImportFromExcel_msg, MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                foreach (DataRow item in DataTable.Rows)
                {
                    // A row deleted in the grid stays in Rows, and its device is already removed.
                    if (item.RowState == DataRowState.Deleted)
                        continue;
                    var currentId = (int)item["ID"];
                    _parentVm.DeviceTable.RemoveDevice(currentId);
                }
                // Runs after the loop, which has already removed the devices behind the rows
                // cleared here.
                DataTable.Rows.Clear();
            }

            // The import goes into the same DataTable whichever answer was given.
            DataTable.ImportFromExcel(filePath);
        }

        //команда копирования устройства
        public RelayCommand<object> CopyDeviceCmd { get; set; }
        private void CopyDeviceCmd_Execute(object invocator)
        {
            // Only a DataRowView argument is handled; anything else does nothing.
            var selectedRow = (invocator as DataRowView)?.Row;

            if (selectedRow != null)
            {
                // A Detached row is not in the table and has no device, so it is not copied.
                if (selectedRow.RowState == DataRowState.Detached)
                {
                    MessageBox.Show(Resources.CreateCopyDeviceWithError_msg, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // NewRow fires the pre-fill handler, but ItemArray then overwrites every cell.
                // Index 0 is the ID column, and null there lets auto-increment assign a fresh ID.
                // Rows.Add then goes through DataTableOnRowChanged, which finds no device with
                // that ID and creates one from the copied values.
                var newRow = DataTable.NewRow();
                var itemArray = selectedRow.ItemArray;
                itemArray[0] = null;
                newRow.ItemArray = itemArray;

                DataTable.Rows.Add(newRow);
            }
        }
    }
}
