/*
 * Code-behind for the catalog designer window. It binds the window to the designer view model and
 * answers file and folder picker requests that view models send through the shared
 * strong-reference messenger. It also swaps pages in the content frame as the tree selection
 * changes. Each tree node view model type maps to its own page, and group and table nodes load
 * their base properties before their page is built. Right-clicking a tree item focuses it first.
 * Closing the window unregisters its message handlers, so the messenger stops holding the window
 * and routing requests to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Messaging;
using DeviceCatalogDesigner.Helpers.Messages;
using DeviceCatalogDesigner.Helpers.Windows;
using DeviceCatalogDesigner.ViewModels;
using DeviceCatalogDesigner.ViewModels.NavigateTree;
using DeviceCatalogDesigner.Views.Pages;
using Microsoft.Win32;

namespace DeviceCatalogDesigner.Views
{
    /// <summary>
    /// Interaction logic for DeviceCatalogDesignerView.xaml
    /// </summary>
    internal partial class DeviceCatalogDesignerView
    {
        /// <summary>
        /// Built in the constructor from the first database entry and rebuilt each time the main
        /// node is selected.
        /// </summary>
        private MainPage _mainPage;
        private TypePage _typePage;
        private GroupPage _groupPage;
        private TablePage _tablePage;

        public DeviceCatalogDesignerView(DeviceCatalogDesignerVM mainVm)
        {
            MainVM = mainVm;
            InitializeComponent();
            // Needs Database to have a first entry, or the constructor fails here.
            _mainPage = new MainPage(mainVm.Database[0]);
            DataContext = mainVm;
            // This window is the recipient, and each request is answered synchronously through the
            // callbacks carried in the message.
            CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Register<OpenFileDialogMessage>(StrongReferenceMessenger.Default, this, (r, msg) =>
            {
                var openFileDlg = new OpenFileDialog
                {
                    Title = msg.Title,
                    Filter = msg.Filter,
                    InitialDirectory = msg.InitialDirectory,
                    Multiselect = msg.Multiselect,
                    CheckFileExists = true,
                    CheckPathExists = true,
                };
                // ShowDialog returns a nullable bool, so both null and false count as cancelled.
                var result = openFileDlg.ShowDialog() == true ? true : false;
                // Multiselect replies go to FileNames with every chosen path, single selection
                // goes to Callback with one path, and both receive null on cancel.
                if(msg.Multiselect)
                    msg.FileNames(result == false ? null : openFileDlg.FileNames);
                else
                    msg.Callback(result == false ? null : openFileDlg.FileName);
            });
            CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Register<FolderBrowserWndMessage>(StrongReferenceMessenger.Default, this, (r, msg) =>
            {
                // The folder picker's return value is passed straight back through the message
                // callback.
                msg.Callback(FolderBrowserWnd.Show(msg.SelectedPath, msg.Description, msg.ShowNewFolderButton));
            });
        }

        public DeviceCatalogDesignerVM MainVM { get; }

        /// <summary>
        /// MainVM.SelectedItem is set for every selection, including items that match none of the
        /// four node types, which leave the frame unchanged.
        /// </summary>
        private void NavigateTreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            MainVM.SelectedItem = NavigateTreeView.SelectedItem;
            DeviceMainViewModel deviceMainVm = NavigateTreeView.SelectedItem as DeviceMainViewModel;
            DeviceTypeViewModel deviceTypeVm = NavigateTreeView.SelectedItem as DeviceTypeViewModel;
            DeviceGroupViewModel deviceGroupVm = NavigateTreeView.SelectedItem as DeviceGroupViewModel;
            DeviceTableViewModel deviceTableVm = NavigateTreeView.SelectedItem as DeviceTableViewModel;

            if (deviceMainVm != null)
            {
                _mainPage = new MainPage(deviceMainVm);
                // Raises change notification for the counts before the page is shown.
                deviceMainVm.RaiseCountPropertyChanged();

                ContentFrame.Navigate(_mainPage);
            }
            else if (deviceTypeVm != null)
            {
                _typePage = new TypePage(deviceTypeVm);
                ContentFrame.Navigate(_typePage);
                return;
            }
            else if (deviceGroupVm != null)
            {
                // Base properties are loaded before the page is built, so its bindings see them.
                deviceGroupVm.LoadBaseProps();
                _groupPage = new GroupPage(deviceGroupVm);
                ContentFrame.Navigate(_groupPage);
                return;
            }
            else if (deviceTableVm != null)
            {
                deviceTableVm.LoadBaseProps();
                _tablePage = new TablePage(deviceTableVm);
                ContentFrame.Navigate(_tablePage);
                // The table grid is initialised after navigation to the table page is requested.
                deviceTableVm.DeviceTableVM.InitDeviceTable();
            }
        }

        private void SearchTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return runs the view model's search command with no parameter.
                MainVM.SearchCmd.Execute(null);
            }
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region Private Methods

        private void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click usually lands on text or a border inside an item, so the visual tree is
            // walked up to the enclosing TreeViewItem.
            var treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);
            if (treeViewItem != null)
            {
                treeViewItem.Focus();
                // Focusing the item selects it, so the right-click acts on that item, and Handled
                // stops further routing of this mouse event.
                e.Handled = true;
            }
        }

        private static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            // Stops at the first TreeViewItem ancestor; reaching the top of the tree yields null.
            while (source != null && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }

        #endregion

        private void DeviceCatalogDesignerView_OnClosed(object sender, System.EventArgs e)
        {
            StrongReferenceMessenger.Default.UnregisterAll(this);
        }
    }
}
