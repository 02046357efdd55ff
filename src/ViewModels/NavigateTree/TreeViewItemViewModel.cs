/*
 * Provides the shared base for tree nodes: a parent link, a sortable collection of child nodes,
 * and the expand and select state that the tree view binds to. Expanding a node also expands its
 * whole chain of ancestors, and child name uniqueness is resolved by appending a counter.
 */
using DeviceCatalogDesigner.Helpers.Collection;
using DeviceCatalogDesigner.ViewModels.BaseCode;

namespace DeviceCatalogDesigner.ViewModels.NavigateTree
{
    public class TreeViewItemViewModel : ViewModelBase
    {
        #region Constructor
        protected TreeViewItemViewModel(TreeViewItemViewModel parent)
        {
            Parent = parent;
            Children = new SortableObservableCollection<TreeViewItemViewModel>();
        }
        #endregion
        #region Fields

        private bool _isExpanded;
        private bool _isSelected;

        #endregion

        #region Methods
        /// <summary>
        /// With children "X" and "X (2)", the first pass matches "X" and tries "X (2)", the second
        /// pass matches that and tries "X (3)", and the third pass finds no match and returns "X
        /// (3)". Numbering starts at 2.
        /// </summary>
        public string GetUniqueName(string newItemName)
        {
            var name = newItemName;
            var count = 1;

            // The early return is required: with no children, the foreach never sets next to true
            // and the loop would never end.
            if (Children.Count == 0)
                return name;

            var next = false;

            while (next == false)
            {
                foreach (var item in Children)
                {
                    if (item.Name == name)
                    {
                        name = newItemName + string.Format(" ({0})", ++count);
                        next = false;
                        break;
                    }
                    next = true;
                }
            }

            return name;
        }
        #endregion
        #region Properties
        public virtual string Name { get; set; }

        public SortableObservableCollection<TreeViewItemViewModel> Children { get; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    RaisePropertyChanged(() => IsExpanded);
                }

                // This runs even when the value is unchanged, and each parent repeats the step, so
                // every ancestor up to the root ends up expanded.
                if (_isExpanded && Parent != null)
                    Parent.IsExpanded = true;
            }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }
        public TreeViewItemViewModel Parent { get; set; }
        #endregion
    }
}
