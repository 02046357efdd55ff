/*
 * Page for the main catalog node; the parameterless constructor leaves DataContext unset, while
 * the other binds the given main view model.
 */
using System.Windows.Controls;
using DeviceCatalogDesigner.ViewModels.NavigateTree;

namespace DeviceCatalogDesigner.Views.Pages
{
    public partial class MainPage : Page
    {
        public MainPage()
        {
            InitializeComponent();
        }

        public MainPage(DeviceMainViewModel deviceMainVm)
        {
            InitializeComponent();
            DataContext = deviceMainVm;
        }
    }
}
