/*
 * Shows the base property grid with a bindable read-only flag and opens the options dialog when
 * asked. Each instance registers on the default weak-reference messenger for
 * ModalDialogMessage<BasePropOptionsDialogViewModel>. It answers only messages whose Sender is
 * that same instance, showing the dialog modally and handing the result and view model back
 * through the message callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using DeviceCatalogDesigner.Helpers.Messages;
using DeviceCatalogDesigner.ViewModels.DeviceProperty.BasePropOptions;
using DeviceCatalogDesigner.Views.AdditionalControls.BasePropOptions;

namespace DeviceCatalogDesigner.Views.AdditionalControls;

/// <summary>
/// Interaction logic for BasePropsControl.xaml
/// </summary>
public partial class BasePropsControl : UserControl
{
	public static readonly DependencyProperty PropsIsReadOnlyProperty =
		DependencyProperty.Register(
			nameof(PropsIsReadOnly),
			typeof(bool),
			typeof(BasePropsControl),
			new PropertyMetadata(defaultValue: false));


	public bool PropsIsReadOnly
	{
		get => (bool)GetValue(PropsIsReadOnlyProperty);
		set => SetValue(PropsIsReadOnlyProperty, value);
	}


	public BasePropsControl()
	{
		this.InitializeComponent();

		WeakReferenceMessenger.Default.Register<ModalDialogMessage<BasePropOptionsDialogViewModel>>(this, (r, msg) =>
		{
			// Every live instance receives every such message, so this check stops several
			// controls from each opening a dialog for one request.
			if (msg.Sender is not BasePropsControl control || control != this) return;

			BasePropOptionsDialogView win = new(msg.ViewModel);
			// ShowDialog returns a nullable bool; GetValueOrDefault turns null into false, so the
			// callback gets true only when OK set DialogResult.
			msg.Callback(win.ShowDialog().GetValueOrDefault(), msg.ViewModel);
		});
	}
	
	private void TheDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key != Key.Delete) return;

		DataGrid grid = (DataGrid)sender;
		// Delete is left unhandled, so the grid still processes it after logical focus is set to
		// the grid itself.
		FocusManager.SetFocusedElement(Window.GetWindow(grid) ?? throw new InvalidOperationException(), grid);
	}
}
