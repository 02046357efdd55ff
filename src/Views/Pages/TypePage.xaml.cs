/*
 * Page for a device type. The constructor builds the XAML content and binds the given
 * DeviceTypeViewModel as its DataContext.
 */
using System.Windows.Controls;
using DeviceCatalogDesigner.ViewModels.NavigateTree;

namespace DeviceCatalogDesigner.Views.Pages;

/// <summary>
/// Interaction logic for TypePage.xaml
/// </summary>
public partial class TypePage : Page
{
	public TypePage(DeviceTypeViewModel deviceTypeVm)
    {
        this.InitializeComponent();
        DataContext = deviceTypeVm;
    }
}
