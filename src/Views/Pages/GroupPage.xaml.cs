/*
 * Page for one group node that uses the given group view model directly as its binding context.
 */
using System.Windows.Controls;
using DeviceCatalogDesigner.ViewModels.NavigateTree;

namespace DeviceCatalogDesigner.Views.Pages
{
    public partial class GroupPage : Page
    {
        public GroupPage(DeviceGroupViewModel deviceGroupVm)
        {
            InitializeComponent();
            DataContext = deviceGroupVm;
        }
    }
}
