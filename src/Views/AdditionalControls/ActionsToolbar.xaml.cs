using System.Windows.Controls;

namespace DeviceCatalogDesigner.Views.AdditionalControls;

/// <summary>
/// Interaction logic for ActionsToolbar.xaml
/// </summary>
public partial class ActionsToolbar : UserControl
{
    /// <summary>
    /// This toolbar does nothing beyond loading its XAML.
    /// </summary>
    public ActionsToolbar()
    {
        this.InitializeComponent();

    }
}
