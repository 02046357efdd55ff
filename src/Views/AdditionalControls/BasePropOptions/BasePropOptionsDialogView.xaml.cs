/*
 * Modal dialog for base property options. The view model is stored before InitializeComponent and
 * then set as DataContext. OK sets DialogResult to true and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DeviceCatalogDesigner.ViewModels.DeviceProperty.BasePropOptions;

namespace DeviceCatalogDesigner.Views.AdditionalControls.BasePropOptions;

/// <summary>
/// Interaction logic for BasePropOptionsDialogView.xaml
/// </summary>
public sealed partial class BasePropOptionsDialogView : Window
{
	public BasePropOptionsDialogView(BasePropOptionsDialogViewModel viewModel)
	{
		ViewModel = viewModel;
		InitializeComponent();
		DataContext = ViewModel;
	}

	public BasePropOptionsDialogViewModel ViewModel { get; private set; }

	private void OnOkClick(object sender, RoutedEventArgs e)
	{
		DialogResult = true;
		Close();
	}

	private void TheDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key != Key.Delete) return;

		DataGrid grid = (DataGrid)sender;
		// The key is not marked handled, so the grid still gets Delete after the window's focused
		// element is set to the grid. A grid not hosted in any window throws
		// InvalidOperationException.
		FocusManager.SetFocusedElement(Window.GetWindow(grid) ?? throw new InvalidOperationException(), grid);
	}
}
