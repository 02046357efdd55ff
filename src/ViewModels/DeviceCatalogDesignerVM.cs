/*
 * Backs the catalog editor's tree. The constructor wraps the device types in a single root node,
 * and each command acts on whatever node SelectedItem holds. Adding a group or table goes through
 * the selected type or group, then marks the new node selected and expanded and re-announces
 * SelectedItem. Deleting asks for a Yes/No answer before the owning parent removes the node.
 * Search walks the tree from the root, and the CanExecute checks decide from the runtime type of
 * SelectedItem which commands are available.
 */
using CommunityToolkit.Mvvm.Input;
using DeviceCatalogDesigner.Helpers.Command;
using DeviceCatalogDesigner.ViewModels.BaseCode;
using DeviceCatalogDesigner.ViewModels.NavigateTree;
using System;
using System.Collections.Generic;
using System.Windows;
using dravalix.devices;
using Q = DeviceCatalogDesigner.Properties.Resources;

namespace DeviceCatalogDesigner.ViewModels
{
    internal class DeviceCatalogDesignerVM : ViewModelBase
    {
		#region Свойства

		public static string DeviceImagePath { get; set; }

		public List<DeviceMainViewModel> Database { get; }

		public object SelectedItem { get; set; }

		#endregion

		#region Конструктор

		public DeviceCatalogDesignerVM(List<DeviceType> database)
        {
            // The list holds exactly one root, which starts expanded and selected; SearchCmd
            // begins its walk at Database[0].
            Database = new List<DeviceMainViewModel> { new DeviceMainViewModel(database) { IsExpanded = true, IsSelected = true } };

            AddGroupCmd = new RelayCmd<object>(AddGroupCmd_Execute, AddGroupCmd_CanExecute);
            AddTableCmd = new RelayCmd<object>(AddTableCmd_Execute, AddTableCmd_CanExecute);
            DeleteCmd = new RelayCmd<object>(DeleteCmd_Execute, DeleteCmd_CanExecute);
            SearchCmd = new RelayCommand<object>(SearchCmd_Execute);
            HelpCmd = new RelayCommand(HelpCmd_Execute);
        }

		#endregion

		#region AddGroupCmd - Создает подгруппу устройств внутри выделенной группы или группу устройств внутри выделенного типа

		public RelayCmd<object> AddGroupCmd { get; private set; }

		/// <summary>
		/// A selected type gets a top-level group and a selected group gets a subgroup; any other
		/// selection adds nothing and leaves SelectedItem unchanged.
		/// </summary>
		private void AddGroupCmd_Execute(object invocator)
		{
			DeviceTypeViewModel vmDeviceType = SelectedItem as DeviceTypeViewModel;
			DeviceGroupViewModel vmDeviceGroup = SelectedItem as DeviceGroupViewModel;
			TreeViewItemViewModel item = null;
			if (vmDeviceType != null)
			{
				item = vmDeviceType.AddGroup();
			}
			else if (vmDeviceGroup != null)
			{
				item = vmDeviceGroup.AddGroup();
			}

			if (item != null)
			{
				// SelectedItem is a plain auto-property, so the change is announced by hand once
				// the new node's flags are set.
				SelectedItem = item;
				item.IsSelected = true;
				item.IsExpanded = true;
				RaisePropertyChanged(() => SelectedItem);
			}
		}

		private bool AddGroupCmd_CanExecute(object invocator)
		{
			// Counts the selected group and each ancestor group, so a group placed directly under
			// a type has level 1. Example: a group two levels below a type's top group gives 3, so
			// one more level may be added; a selected level-4 group disables the command. A
			// selected type is always allowed.
			int subGroupLevel = 0;
			if (SelectedItem is DeviceGroupViewModel group)
			{
				for (var gr = group; gr != null; gr = gr.ParentGroup)
				{
					subGroupLevel++;
				}
			}
			return SelectedItem is DeviceTypeViewModel || SelectedItem is DeviceGroupViewModel && subGroupLevel < 4;
		}

		#endregion

		#region AddTableCmd - Создает таблицу устройств внутри выделенной группы

		public RelayCmd<object> AddTableCmd { get; private set; }

		private void AddTableCmd_Execute(object invocator)
		{
			DeviceGroupViewModel group = SelectedItem as DeviceGroupViewModel;
			if (group == null)
			{
				return;
			}

			TreeViewItemViewModel item = group.AddTable();

			// The cast three lines below holds because group.AddTable returns the
			// DeviceTableViewModel it has just appended.
			SelectedItem = item;
			item.IsSelected = true;
			item.IsExpanded = true;
			((DeviceTableViewModel)item).TabSelectedIndex = 1;
			RaisePropertyChanged(() => SelectedItem);
		}

		private bool AddTableCmd_CanExecute(object invocator)
		{
			return SelectedItem is DeviceGroupViewModel;
		}

		#endregion

		#region DeleteCmd - Удаляет выделенную группу или таблицу

		public RelayCmd<object> DeleteCmd { get; private set; }

		private void DeleteCmd_Execute(object invocator)
		{
			// DeleteCmd_CanExecute ensures one of these two casts succeeds; the resource word and
			// the node's name feed the confirmation prompt.
			DeviceGroupViewModel deviceGroup = SelectedItem as DeviceGroupViewModel;
			DeviceTableViewModel deviceTable = SelectedItem as DeviceTableViewModel;

			string msg = null;
			string name = null;

			if (deviceGroup != null)
			{
				msg = Q.Groupp_msg; 
				name = deviceGroup.Name;
			}
			else if (deviceTable != null)
			{
				msg = Q.TheTable_msg; 
				name = deviceTable.Name;
			}

			if (MessageBox.Show($"{Q.AreYouSureYouWant_msg} {msg} \"{name}\"", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				if (deviceGroup != null)
				{
					// A group is removed through its parent group when it has one, otherwise
					// through its device type; a table always goes through its ParentGroup.
					if (deviceGroup.ParentGroup != null)
					{
						deviceGroup.ParentGroup.RemoveGroup(deviceGroup);
					}
					else if (deviceGroup.ParentType != null)
					{
						deviceGroup.ParentType.RemoveGroup(deviceGroup);
					}
				}

				if (deviceTable != null)
				{
					deviceTable.ParentGroup.RemoveTable(deviceTable);
				}
			}
		}

		private bool DeleteCmd_CanExecute(object invocator)
		{
			return (SelectedItem is DeviceGroupViewModel || SelectedItem is DeviceTableViewModel);
		}

		#endregion

		#region Help

		public RelayCommand HelpCmd { get; private set; }

		private void HelpCmd_Execute()
		{
			// Help display is delegated to the CatalogManager instance.
			CatalogManager.GetInstance.OnShowHelp();
		}

		#endregion

		#region SearchTestCmd - Поиск узла дерева по имени

		/// <summary>
		/// Поиск узла дерева по имени
		/// </summary>
		/// <param name="item">Текущий узел</param>
		/// <param name="name">Имя узла</param>
		/// <returns>Найденный объект или null</returns>
		public TreeViewItemViewModel Search(TreeViewItemViewModel item, string name)
        {
            // The walk is depth-first and pre-order: a node is tested before its children, and the
            // first match ends the walk, so a match nearer the top wins. string.Contains is
            // ordinal and case-sensitive, so "Relay" does not find "relay unit".
            TreeViewItemViewModel resultItem = null;
            if (item.Name.Contains(name))
            {
                return item;
            }
            else if (item.Children.Count > 0)
            {
                foreach (var child in item.Children)
                {
                    resultItem = Search(child, name);
                    if (resultItem != null)
                        break;
                }
            }
            return resultItem;
        }

        #region Свойства

        /// <summary>
        /// Последовательность для поиска устройства
        /// </summary>
        public string SearchText { get; set; }

        #endregion Свойства

        public RelayCommand<object> SearchCmd { get; private set; }

        private void SearchCmd_Execute(object invocator)
        {
            // Blank or whitespace-only search text is ignored.
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                return;
            }

            TreeViewItemViewModel item = Search(Database[0], SearchText);
            if (item != null)
            {
                // Only the found node's own flags change; SelectedItem is not assigned here.
                item.IsExpanded = true;
                item.IsSelected = true;
            }
        }
        #endregion Поиск узла дерева по имени
    }
}
