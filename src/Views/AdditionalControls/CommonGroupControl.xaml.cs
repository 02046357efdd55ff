/*
 * Group editor control with a bindable NameIsReadOnly flag, false by default. Pressing Return in a
 * name text box that does not accept returns moves keyboard focus on to the next element, as Tab
 * would.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DeviceCatalogDesigner.Views.AdditionalControls;

/// <summary>
/// Interaction logic for CommonGroupControl.xaml
/// </summary>
public partial class CommonGroupControl : UserControl
{
	public static readonly DependencyProperty NameIsReadOnlyProperty =
		DependencyProperty.Register(
			nameof(NameIsReadOnly),
			typeof(bool),
			typeof(CommonGroupControl),
			new PropertyMetadata(defaultValue: false));


	public bool NameIsReadOnly
	{
		get => (bool)GetValue(NameIsReadOnlyProperty);
		set => SetValue(NameIsReadOnlyProperty, value);
	}


	public CommonGroupControl()
	{
		InitializeComponent();
	}
	
	private void NameTextBox_OnKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return & !(sender as TextBox).AcceptsReturn)
		{
			MoveToNextUiElement(e);
		}
	}

	/// <summary>
	/// Focus moves from whatever element holds keyboard focus. Return is marked handled only when
	/// another element actually took focus. Otherwise it passes on as usual.
	/// </summary>
	private void MoveToNextUiElement(KeyEventArgs e)
	{
		var request = new TraversalRequest(FocusNavigationDirection.Next);
		if (Keyboard.FocusedElement is UIElement element)
		{
			if (element.MoveFocus(request))
			{
				e.Handled = true;
			}
		}
	}
}
