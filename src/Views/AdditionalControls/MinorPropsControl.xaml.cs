/*
 * Minor properties grid control. When Delete is pressed in the grid, the window's focused element
 * is set to the grid. A grid outside any window throws InvalidOperationException.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DeviceCatalogDesigner.Views.AdditionalControls;

/// <summary>
/// Interaction logic for MinorPropsControl.xaml
/// </summary>
public partial class MinorPropsControl : UserControl
{
	public MinorPropsControl()
	{
		InitializeComponent();
	}


	private void TheDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key != Key.Delete) return;

		DataGrid grid = (DataGrid)sender;
		FocusManager.SetFocusedElement(Window.GetWindow(grid) ?? throw new InvalidOperationException(), grid);
	}
}
