/*
 * Presents a set of device tables for picking a device. The constructor wraps each table with the
 * same filter request and preselects the one whose name matches the target, falling back to the
 * first. Changing SelectedTable initializes that table's data and re-announces whether filtering
 * is available. Changing SelectedRow rebuilds SelectedDeviceProperty as pairs of column display
 * name and cell text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DeviceCatalogDesigner.ViewModels.BaseCode;
using DeviceCatalogDesigner.ViewModels.NavigateTree;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using dravalix.devices;

namespace DeviceCatalogDesigner.ViewModels
{
	internal class DeviceSelectorDesignerVM : ViewModelBase
	{
		#region Свойства

		public List<DeviceTableViewModel> Database { get; }

		/// <summary>
		/// Признак блокировки перемещения по таблицам <c>true</c>
		/// </summary>
		public bool LockTableChanging { get; set; }

		/// <summary>
		/// На активность панели фильтров
		/// </summary>
		public bool IsEnabledFilter
		{
			get
			{
				// True only when a table is selected and it carries no FilterRequest; with no
				// table, or with a table opened with a request, the filter panel stays off.
				if (SelectedTable == null)
				{
					return false;
				}

				if (SelectedTable.FilterRequest == null)
				{
					return true;
				}

				return false;
			}
		}

		DeviceTableViewModel _selectedTable;
		/// <summary>
		/// Выбранный каталог устройств
		/// </summary>
		public DeviceTableViewModel SelectedTable
		{
			get
			{
				return _selectedTable;
			}
			set
			{
				// Reselecting the same table does nothing, so InitDeviceTable runs only on a real
				// change; IsEnabledFilter depends on the table and is re-announced with it.
				if (_selectedTable == value) return;

				_selectedTable = value;
				_selectedTable?.DeviceTableVM?.InitDeviceTable();

				RaisePropertyChanged(() => SelectedTable);
				RaisePropertyChanged(() => IsEnabledFilter);
			}
		}

		DataRowView _selectedRow;
		/// <summary>
		/// Выбранная строка в каталоге устройств
		/// </summary>
		public DataRowView SelectedRow
		{
			get { return _selectedRow; }
			set
			{
				if (object.Equals(_selectedRow, value))
					return;
				_selectedRow = value;

				RaisePropertyChanged(() => SelectedRow);

				// A null row keeps the previous property list. SelectedRow is announced before the
				// list is refilled.
				if (_selectedRow == null)
				{
					return;
				}

				SelectedDeviceProperty.Clear();
				foreach (DataColumn col in _selectedRow.Row.Table.Columns)
				{
					// Every column except "ID" must carry a "Name" extended property, whose text
					// becomes the label paired with the cell's ToString value.
					if (col.ColumnName != "ID")
					{
						string name = col.ExtendedProperties["Name"].ToString();
						string cellValue = _selectedRow.Row[col].ToString();
						SelectedDeviceProperty.Add(new Tuple<string, string>(name, cellValue));
					}
				}
			}
		}

		/// <summary>
		/// Таблица свойств для отображение в MessageBox
		/// </summary>
		public List<Tuple<string, string>> SelectedDeviceProperty { get; set; }

		public string HelpPath { get; set; }

		#endregion

		#region Конструктор

		/// <summary>
		/// Конструктор класса <c>DeviceSelectorDesignerVM</c>
		/// </summary>
		/// <param name="deviceTables">Список каталогов устройств</param>
		/// <param name="targetTable">Текущий каталог устройств</param>
		/// <param name="request">Условие фильтра</param>
		public DeviceSelectorDesignerVM(List<dravalix.devices.DeviceTable> deviceTables, dravalix.devices.DeviceTable targetTable, DeviceInfoRequest request = null)
		{
			Database = new List<DeviceTableViewModel>();

			foreach (dravalix.devices.DeviceTable table in deviceTables)
			{
				// загружаем данные из источника
				DeviceTableViewModel dtvm = new DeviceTableViewModel(table, null, request);

				// список отобранных элементов
				Database.Add(dtvm);

				// Tables match the target by name, so when several share that name, the last one
				// stays selected.
				if (targetTable != null && table.Name == targetTable.Name)
				{
					SelectedTable = dtvm;
				}
			}

			if (SelectedTable == null)
			{
				SelectedTable = Database.FirstOrDefault();
			}

			SelectedTable?.DeviceTableVM?.InitDeviceTable();

			// свойства выбранного устройства
			SelectedDeviceProperty = new List<Tuple<string, string>>();

			// help
			HelpCmd = new RelayCommand(HelpCmd_Execute);
		}

		#endregion

		#region Help

		public RelayCommand HelpCmd { get; private set; }

		private void HelpCmd_Execute()
		{
			// Help display is delegated to the SelectorManager instance.
			SelectorManager.GetInstance.OnShowHelp();
		}

		#endregion
	}
}
