/*
 * Wraps one device group as a tree node whose parent is either a device type or another group; the
 * type wins if both are passed. Construction recursively builds the node's subtree, then its base
 * and minor property tables, then its commands. Every add and remove changes the DeviceGroup model
 * first and then the node's Children, keeping the two in step. Renaming is checked against empty
 * text, sibling names and file-name characters, and Path joins ancestor names up to the owning
 * type.
 */
using CommunityToolkit.Mvvm.Input;
using DeviceCatalogDesigner.Helpers.Collection;
using DeviceCatalogDesigner.Helpers.Command;
using DeviceCatalogDesigner.ViewModels.DeviceProperty;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using dravalix.devices;

namespace DeviceCatalogDesigner.ViewModels.NavigateTree
{
	public class DeviceGroupViewModel : TreeViewItemViewModel
	{
		/// <summary>
		/// The constructor sets at most one of ParentType and ParentGroup; code throughout checks
		/// ParentGroup first and falls back to ParentType.
		/// </summary>
		public DeviceTypeViewModel ParentType;
		public DeviceGroupViewModel ParentGroup;
		public readonly DeviceGroup DeviceGroup;

		#region Конструктор

		public DeviceGroupViewModel(DeviceGroup group, DeviceTypeViewModel parentType, DeviceGroupViewModel parentGroup) : base(null)
		{
			if (parentType != null)
			{
				Parent = parentType;
				ParentType = parentType;
			}
			else if (parentGroup != null)
			{
				Parent = parentGroup;
				ParentGroup = parentGroup;
			}
			DeviceGroup = group;

			// Children are built before the property tables, and each child group created here
			// loads its own subtree in turn.
			LoadChildren();

			#region Группы основных параметров

			BasePropsColl = new BasePropertyTableVM(this);
			MinorPropsColl = new MinorPropertyTableVM(this);

			LoadBaseProps();
			LoadMinorProps();

			#endregion Группы основных параметров

			AddGroupCmd = new RelayCmd<object>(AddGroupCmd_Execute, AddGroupCmd_CanExecute);
			AddTableCmd = new RelayCommand<object>(AddTableCmd_Execute);
			DeleteGroupCmd = new RelayCommand<object>(DeleteGroupCmd_Execute);

			RaiseGroupProperty();
		}

		#endregion

		/// <summary>
		/// Путь к группе относительно ParentType в виде иерархии под деревьев
		/// </summary>
		public string ShortPath
		{
			get
			{
				return DeviceGroup.ShortPath;
			}
		}

		public string Path
		{
			get
			{
				// Names are collected from this node upward, separated by " \ ", then reversed.
				// Example: group B inside group A inside a type whose Path is T collects [B, \, A,
				// \, T], which reverses and joins to "T \ A \ B". With no parents the result is
				// just Name.
				List<string> result = new List<string>();
				result.Add(Name);
				DeviceGroupViewModel parentGroup = this.ParentGroup;
				if (parentGroup == null && ParentType != null)
				{
					result.Add(" \\ ");
					result.Add(ParentType.Path);
				}
				else
				{
					while (parentGroup != null)
					{
						result.Add(" \\ ");
						result.Add(parentGroup.Name);

						if (parentGroup.ParentType != null)
						{
							result.Add(" \\ ");
							result.Add(parentGroup.ParentType.Path);
							break;
						}
						else
						{
							parentGroup = parentGroup.ParentGroup;
						}
					}
				}
				result.Reverse();
				return result.Aggregate((a, b) => a + b);
			}
		}

		#region Name

		public bool NameIsReadOnly
		{
			get
			{
				return false;
			}
		}

		public override string Name
		{
			get
			{
				return DeviceGroup.Name;
			}
			set
			{
				// The checks run in order: unchanged, empty or whitespace, duplicate among
				// siblings, then any character from Path.GetInvalidFileNameChars such as '/'. A
				// rejected value shows an error and leaves the model unchanged. Path is
				// re-announced because it contains Name.
				if (DeviceGroup.Name == value) return;

				if (string.IsNullOrWhiteSpace(value))
				{
					MessageBox.Show(Properties.Resources.NameCannotBeEmpty_msg, "", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}
				else if (!IsUniqueName(value))
				{
					MessageBox.Show(Properties.Resources.GroupNameExists_msg, "", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}
				else if (System.IO.Path.GetInvalidFileNameChars().Count(c => value.Contains(c)) > 0)
				{
					MessageBox.Show(Properties.Resources.NameContainsForbiddenSymbol_msg, "", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				DeviceGroup.Name = value;

				RaisePropertyChanged(() => Name);
				RaisePropertyChanged(() => Path);
			}
		}

		private bool IsUniqueName(string name)
		{
			// Siblings include tables as well as groups, so a group may not share a table's name.
			// The comparison is exact and case-sensitive, and the node itself is skipped, so
			// keeping its own name passes.
			if (this.ParentGroup != null)
			{
				foreach (TreeViewItemViewModel vm in ParentGroup.Children)
				{
					if (vm.Name == name && vm != this)
					{
						return false;
					}
				}
			}
			else if (this.ParentType != null)
			{
				foreach (TreeViewItemViewModel vm in ParentType.Children)
				{
					if (vm.Name == name && vm != this)
					{
						return false;
					}
				}
			}

			return true;
		}

		#endregion

		#region Показывать базовые параметры родителя

		public bool ShowParentBaseProps
		{
			get { return DeviceGroup.ShowBaseProps; }
			set
			{
				if (DeviceGroup.ShowBaseProps == value)
					return;
				DeviceGroup.ShowBaseProps = value;
				RaisePropertyChanged(() => ShowParentBaseProps);
			}
		}

		#endregion


		#region Базовые параметры и параметры исполнения

		private List<DeviceParameter> BaseProps
		{
			get
			{
				return DeviceGroup.BaseProps;
			}
		}
		public BasePropertyTableVM BasePropsColl { get; }

		public void LoadBaseProps()
		{
			BasePropsColl.LoadBasePropertyTableVm(BaseProps);
			// Edits to the base table refresh the minor table's collector, and a reset reloads the
			// base table from the model's BaseProps list.
			BasePropsColl.BasePropsTableChanged += OnBasePropsTableChanged;
			BasePropsColl.BasePropsReload += OnBasePropsReload;
		}

		private List<DeviceMinorParameter> MinorProps
		{
			get
			{
				return this.DeviceGroup.MinorProps;
			}
		}
		public MinorPropertyTableVM MinorPropsColl { get; }

		void LoadMinorProps()
		{
			MinorPropsColl.LoadMinorPropertyTableVm(MinorProps);
		}

		#endregion

		#region AddGroup - Создает группу устройств внутри текущей группы

		/// <summary>
		/// Создает группу устройств внутри текущей группы
		/// </summary>
		public TreeViewItemViewModel AddGroup()
		{
			// The model gets the group first, then a node wrapped around it is added; returning
			// Children.Last() relies on Add placing the new node last.
			string uniqueName = GetUniqueName("Новая группа");

			DeviceGroup group = this.DeviceGroup.AddGroup(uniqueName);
			Children.Add(new DeviceGroupViewModel(group, null, this));

			return Children.Last();
		}

		/// <summary>
		/// Удаляет группу устройств из текущей группы
		/// </summary>
		public void RemoveGroup(DeviceGroupViewModel group)
		{
			// Removal uses the model's Id, then the node is dropped from Children.
			this.DeviceGroup.RemoveGroup(group.DeviceGroup.Id);
			Children.Remove(group);
		}

		#endregion

		#region AddTable - Создает таблицу устройств внутри текущей группы

		/// <summary>
		/// Создает копию таблицы устройств внутри текущей группы
		/// </summary>
		public TreeViewItemViewModel CreateTableCopy(int id)
		{
			// The model copies the table with the given Id; the copy is renamed through
			// GetUniqueName, starting from its current name, before it is wrapped and appended.
			dravalix.devices.DeviceTable dt = this.DeviceGroup.CreateTableCopy(id);
			string uniqueName = GetUniqueName(dt.Name);
			dt.Name = uniqueName;

			Children.Add(new DeviceTableViewModel(dt, this, null));

			return Children.Last();
		}

		/// <summary>
		/// Создает таблицу устройств внутри текущей группы
		/// </summary>
		public TreeViewItemViewModel AddTable()
		{
			// The new table is appended after any existing subgroups, not sorted among the tables
			// as LoadChildren orders them.
			string uniqueName = GetUniqueName("Новая таблица");

			dravalix.devices.DeviceTable table = DeviceGroup.AddTable(uniqueName);
			Children.Add(new DeviceTableViewModel(table, this, null));

			return Children.Last();
		}

		/// <summary>
		/// Удаляет таблицу устройств из текущей группы
		/// </summary>
		public void RemoveTable(DeviceTableViewModel tableItem)
		{
			this.DeviceGroup.RemoveTable(tableItem.DeviceTable.Id);
			Children.Remove(tableItem);
		}

		#endregion

		#region AddGroupCmd - Создает группу устройств внутри текущей группы

		public RelayCmd<object> AddGroupCmd { get; private set; }

		private void AddGroupCmd_Execute(object invocator)
		{
			TreeViewItemViewModel item = AddGroup();
			item.IsSelected = true;
			item.IsExpanded = true;
			// Children is re-announced after a subgroup is added; AddTableCmd_Execute does not do
			// this.
			RaisePropertyChanged(() => Children);
		}

		private bool AddGroupCmd_CanExecute(object invocator)
		{
			int subGroupLevel = 0;
			// Counts this group and each ancestor group. A group directly under a type is level 1,
			// so groups nest at most four deep, and the command is disabled at level 4. This
			// matches the catalog window's AddGroupCmd rule.
			for (var gr = this; gr != null; gr = gr.ParentGroup)
			{
				subGroupLevel++;
			}

			return subGroupLevel < 4;
		}

		#endregion

		#region AddTableCmd - Создает таблицу устройств внутри текущей группы

		public RelayCommand<object> AddTableCmd { get; private set; }

		private void AddTableCmd_Execute(object invocator)
		{
			TreeViewItemViewModel item = AddTable();
			item.IsSelected = true;
			item.IsExpanded = true;
		}

		#endregion

		#region DeleteGroupCmd - Удаляет выделенную группу

		public RelayCommand<object> DeleteGroupCmd { get; private set; }

		private void DeleteGroupCmd_Execute(object invocator)
		{
			if (MessageBox.Show($"{Properties.Resources.YouSureYouWantDeleteGroup_msg} \"{Name}\"", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				// After a Yes, the parent group removes this node if there is one, otherwise the
				// device type does; a group with neither parent is left in place.
				if (ParentGroup != null)
				{
					ParentGroup.RemoveGroup(this);
				}
				else if (ParentType != null)
				{
					ParentType.RemoveGroup(this);
				}
			}
		}

		#endregion

		#region Вызываемые методы

		/// <summary>
		/// Вызывает при изменениии Базового набора
		/// </summary>
		private void OnBasePropsTableChanged(object sender, EventArgs eventArgs)
		{
			// A change to the base set affects the minor parameters, so the minor table's
			// collector is refreshed.
			MinorPropsColl.RaisePropsCollector();
		}

		/// <summary>
		/// Вызывает при сбросе базового набора
		/// </summary>
		private void OnBasePropsReload(object sender, EventArgs eventArgs)
		{
			BasePropsColl.LoadBasePropertyTableVm(BaseProps);
		}

		#endregion

		#region LoadChildren - Загрузка ветви объектов

		/// <summary>
		/// Загрузка ветви объектов
		/// </summary>
		private void LoadChildren()
		{
			// A group shows its tables, sorted by name, and then GroupsList in its stored order.
			if (this.DeviceGroup.Tables != null && this.DeviceGroup.Tables.Count > 0)
			{
				// Sorting happens while Children holds only tables. Each subgroup node constructed
				// below builds its own subtree recursively.
				foreach (var t in this.DeviceGroup.Tables)
				{
					Children.Add(new DeviceTableViewModel(t, this, null));
				}

				Children.Sort(s => s.Name);
			}

			foreach (var g in this.DeviceGroup.GroupsList)
			{
				Children.Add(new DeviceGroupViewModel(g, null, this));
			}
		}

		#endregion

		public void RaiseGroupProperty()
		{
			// Path contains Name, so both are announced together.
			RaisePropertyChanged(() => Name);
			RaisePropertyChanged(() => Path);
		}
	}
}
