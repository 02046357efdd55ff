/*
 * Represents one device type as a tree node under the main view model. The node's name is
 * read-only and its children are the type's groups. Construction mirrors the model: existing
 * groups become child nodes, and then the base properties are loaded into a property table. Adding
 * and removing groups changes the model first and then the child collection, so the two stay in
 * step.
 */
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using DeviceCatalogDesigner.ViewModels.DeviceProperty;
using DeviceCatalogDesigner.ViewModels.BaseCode;
using dravalix.devices;

namespace DeviceCatalogDesigner.ViewModels.NavigateTree
{
    public class DeviceTypeViewModel : TreeViewItemViewModel
    {
        #region Constructor
        public DeviceTypeViewModel(DeviceType deviceType, DeviceMainViewModel deviceMainParent)
            : base(deviceMainParent)
        {
            _deviceMainParent = deviceMainParent;
            DeviceType = deviceType;

            LoadChildren();

            BasePropsColl = new BasePropertyTableVM(this);
            LoadBaseProps();

            AddGroupCmd = new RelayCommand<object>(AddGroupCmd_Execute);
        }
        #endregion

        #region Fields
        public readonly DeviceType DeviceType;
        private readonly DeviceMainViewModel _deviceMainParent;
        #endregion
        #region Properties
        /// <summary>
        /// Built from the type name, so each type needs an .ico resource named exactly after it.
        /// </summary>
        public string Icon => $"/DeviceCatalogDesigner;component/Views/Image/Devices/{Name}.ico";

        public string Path => $"{_deviceMainParent.Name} \\ {Name}";

        public bool NameIsReadOnly => true;

        public override string Name
        {
            get
            {
                return DeviceType.Name;
            }
            // Writes are ignored, which matches NameIsReadOnly returning true.
            set
            {
            }
        }

        public BasePropertyTableVM BasePropsColl { get; }

        private  void LoadBaseProps()
        {
            BasePropsColl.LoadBasePropertyTableVm(BaseProps);
        }

        #region Base Props
        private List<DeviceParameter> BaseProps => DeviceType.BaseProps;
        #endregion
        #endregion
        #region Methods

        public TreeViewItemViewModel AddGroup()
        {
            // Made unique among existing children. If "Новая группа" is taken, the result is
            // "Новая группа (2)".
            var name = GetUniqueName("Новая группа");
            var newGroup = DeviceType.AddGroup(name);
            Children.Add(new DeviceGroupViewModel(newGroup, this, null));
            return Children.Last();
        }
        public void RemoveGroup(DeviceGroupViewModel group)
        {
            // The group is removed from the model by its Id before its node is removed from the
            // tree.
            DeviceType.RemoveGroup(group.DeviceGroup.Id);
            Children.Remove(group);
        }
        #endregion

        #region Commands
        public RelayCommand<object> AddGroupCmd { get; private set; }

        private void AddGroupCmd_Execute(object invocator)
        {
            var newItem = AddGroup();
            // Setting IsExpanded also expands this type node, because expansion propagates to
            // parents.
            newItem.IsSelected = true;
            newItem.IsExpanded = true;
            RaisePropertyChanged(() => Children);
        }
        #endregion

        private void LoadChildren()
        {
            // Clearing first keeps repeated loads from duplicating group nodes.
            Children.Clear();
            foreach (var group in DeviceType.GroupsList)
            {
                Children.Add(new DeviceGroupViewModel(group, this, null));
            }
        }
    }
}
