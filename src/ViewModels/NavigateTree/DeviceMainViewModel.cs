/*
 * Root node of the catalog tree. It sorts the given device types by Id in place, adds one child
 * per type, and reports summary counts. The group, table and device counts are recomputed on every
 * read by walking the whole subtree, so they reflect the current Children rather than stored
 * totals.
 */
using System;
using System.Collections.Generic;
using dravalix.devices;

namespace DeviceCatalogDesigner.ViewModels.NavigateTree
{
	public class DeviceMainViewModel : TreeViewItemViewModel
	{
		private readonly List<DeviceType> _deviceTypes;

		#region Конструктор

		public DeviceMainViewModel(List<DeviceType> deviceTypes) : base(null)
		{
			this._deviceTypes = deviceTypes;
			// This sorts the caller's own list, so the caller sees the new order too; TypeCount
			// reads this same list.
			_deviceTypes.Sort((p1, p2) => p1.Id.CompareTo(p2.Id));
			LoadChildren();
		}

		#endregion

		private void LoadChildren()
		{
			foreach (var t in _deviceTypes)
			{
				Children.Add(new DeviceTypeViewModel(t, this));
			}
		}

		#region Свойства и поля

		// Название для основного узла ветки Каталога устройств

		public override string Name
		{
			get
			{
				return "Каталог изделий";
			}
		}

		/// <summary>
		/// Необезательное свойтво - Количество модификаций
		/// </summary>
		public int TypeCount
		{
			get
			{
				return this._deviceTypes.Count;
			}
		}
		/// <summary>
		/// Необезательное свойство - Количество групп
		/// </summary>
		public int GroupCount
		{
			get
			{
				int c = 0;
				// A running count is passed through a pre-order walk of every node. Example: one
				// type holding group A with table T1 of 3 devices and subgroup B with table T2 of
				// 2 devices gives GroupCount 2, TableCount 2 and DeviceCount 5.
				return c = CountGroups(this, c);
			}
		}
		private int CountGroups(TreeViewItemViewModel node, int count)
		{
			if (node is DeviceGroupViewModel)
			{
				count++;
			}

			if (node.Children == null)
				return count;

			foreach (TreeViewItemViewModel child in node.Children)
			{
				count = CountGroups(child, count);
			}
			return count;
		}
		/// <summary>
		///  Необезательное свойство - Количество таблиц 
		/// </summary>
		public int TableCount
		{
			get
			{
				int c = 0;
				return c = CountTables(this, c);
			}
		}
		private int CountTables(TreeViewItemViewModel node, int count)
		{
			if (node is DeviceTableViewModel)
			{
				count++;
			}

			if (node.Children == null)
				return count;

			foreach (TreeViewItemViewModel child in node.Children)
			{
				count = CountTables(child, count);
			}
			return count;
		}
		public int DeviceCount
		{
			get
			{
				int c = 0;
				return c = CountDevices(this, c);
			}
		}
		private int CountDevices(TreeViewItemViewModel node, int count)
		{
			if (node is DeviceTableViewModel deviceTableViewModel)
			{
				// Devices are counted only through table nodes, adding each table's DevicesList
				// size.
				count += deviceTableViewModel.DeviceTable.DevicesList.Count;
			}

			if (node.Children == null)
				return count;

			foreach (TreeViewItemViewModel child in node.Children)
			{
				count = CountDevices(child, count);
			}

			return count;
		}

		/// <summary>
		/// TypeCount is not raised here. The three counts have no change notification of their own,
		/// so a bound view sees new values only after this is called.
		/// </summary>
		public void RaiseCountPropertyChanged()
		{
			// The group, table and device counts are announced here.
			RaisePropertyChanged(() => GroupCount);
			RaisePropertyChanged(() => TableCount);
			RaisePropertyChanged(() => DeviceCount);
		}

		#endregion
	}
}
