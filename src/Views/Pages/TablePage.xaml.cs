using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using DeviceCatalogDesigner.Helpers.DataGrid;
using DeviceCatalogDesigner.ViewModels.NavigateTree;

namespace DeviceCatalogDesigner.Views.Pages;

public partial class TablePage : Page
{
	public TablePage(DeviceTableViewModel deviceTableVm)
	{
		InitializeComponent();
		DataContext = deviceTableVm;
	}

	private void SpecificationTextBox_OnKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return & !((TextBox)sender).AcceptsReturn)
		{
			MoveToNextUiElement(e);
		}
	}

	/// <summary>
	/// Moves focus to the next element from whichever element has keyboard focus. Return is marked
	/// handled only if focus really moved.
	/// </summary>
	private static void MoveToNextUiElement(KeyEventArgs e)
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

	private void DataGrid_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
	{
		// A header of exactly "ID" cancels the column, but the styling loop below still runs for
		// it.
		if (e.Column.Header.ToString() == "ID")
		{
			e.Cancel = true;
		}
		if (sender is DataGrid dataGrid)
		{
			if (dataGrid.ItemsSource is DataView dataView)
			{
				// Generated columns are matched to DataColumns by header text against ColumnName.
				// Each match gets its own new header style and cell style, and only ReadOnly
				// columns get the LightGray background.
				foreach (DataColumn dataColumn in dataView.Table.Columns)
				{
					if (e.Column.Header != null && e.Column.Header.ToString() == dataColumn.ColumnName)
					{
						var newStyle = new Style(typeof(DataGridColumnHeader));
						newStyle.Setters.Add(new Setter(ToolTipService.ToolTipProperty, dataColumn.Caption));
						e.Column.HeaderStyle = newStyle;

						var cellStyle = new Style(typeof(DataGridCell));

						if (dataColumn.ReadOnly)
						{
							cellStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.LightGray)));
						}
						
						e.Column.CellStyle = cellStyle;
					}
				}
			}
		}
	}
	
	private void DataGrid_OnCellEditEnding(object? sender, DataGridCellEditEndingEventArgs e)
	{
		if (e.EditingElement is not TextBox textBox) return;

		// Whitespace-only input becomes null. Other text has every comma replaced by a dot, so
		// "3,5" is committed as "3.5".
		if (string.IsNullOrWhiteSpace(textBox.Text))
		{
			textBox.Text = null;
		}
		else
		{
			textBox.Text = textBox.Text.Replace(",", ".");
		}
	}

	private void DataGrid_OnPreparingCellForEdit(object? sender, DataGridPreparingCellForEditEventArgs e)
	{
		if (e.EditingElement is not ComboBox) return;

		// The selected index is read one item past the column's place in Columns, which dragging
		// a column does not change: the third column reads ItemArray[3], after the hidden ID. If
		// the value is not an int, the selection is left as it is.
		if (!int.TryParse((e.Row.Item as DataRowView)?.Row.ItemArray[((DataGrid)sender).Columns.IndexOf(e.Column) + 1].ToString(), out var index)) return;

		((ComboBox)e.EditingElement).SelectedIndex = index;
	}


	/// <summary>
	/// Only rows with a generated container are updated here, because ContainerFromIndex returns
	/// null for the rest. The scroll and sort handlers repeat the same pass for rows shown later. A
	/// value that is not an int leaves that combo box as it is.
	/// </summary>
	private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
	{
		if (sender is not DataGrid dataGrid || dataGrid.ItemsSource == null) return;

		foreach (var column in dataGrid.Columns)
		{
			if (column is DataGridComboBoxColumn)
			{
				var columnIndex = dataGrid.Columns.IndexOf(column);
				for (int row = 0; row < dataGrid.Items.Count; row++)
				{
					if (dataGrid.ItemContainerGenerator.ContainerFromIndex(row) is DataGridRow gridRow)
					{
						if (!int.TryParse((gridRow.Item as DataRowView)?.Row.ItemArray[columnIndex + 1].ToString(), out var index))
							continue;

						if (dataGrid.GetCell(gridRow, columnIndex) is { } cell) 
							((ComboBox)cell.Content).SelectedIndex = index;
					}
				}
			}
		}
	}

	private void DataGrid_OnInitializingNewItem(object sender, InitializingNewItemEventArgs e)
	{
		if (sender is not DataGrid dataGrid || dataGrid.ItemsSource == null) return;
		
		foreach (var column in dataGrid.Columns)
		{
			if (column is DataGridComboBoxColumn)
			{
				var columnIndex = dataGrid.Columns.IndexOf(column);
				// The layout pass runs first so that the container for the new item exists before
				// ContainerFromItem looks it up. The new row's current values supply the index.
				dataGrid.UpdateLayout();

				if (dataGrid.ItemContainerGenerator.ContainerFromItem((DataRowView)e.NewItem) is DataGridRow gridRow)
				{
					// A non-int value skips only this column; the loop goes on with any other
					// combo box columns.
					if (!int.TryParse((e.NewItem as DataRowView)?.Row.ItemArray[columnIndex + 1].ToString(), out var index))
						continue;

					if (dataGrid.GetCell(gridRow, columnIndex) is {} cell) 
						((ComboBox)cell.Content).SelectedIndex = index;
				}
			}
		}
	}

	/// <summary>
	/// Scrolling brings other rows into view, so every row that now has a container gets its combo
	/// box selection set again.
	/// </summary>
	private void ScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e)
	{
		if (sender is not DataGrid dataGrid || dataGrid.ItemsSource == null) return;
		
		foreach (var column in dataGrid.Columns)
		{
			if (column is DataGridComboBoxColumn)
			{
				var columnIndex = dataGrid.Columns.IndexOf(column);
				for (int row = 0; row < dataGrid.Items.Count; row++)
				{
					if (dataGrid.ItemContainerGenerator.ContainerFromIndex(row) is DataGridRow gridRow)
					{
						if (!int.TryParse((gridRow.Item as DataRowView)?.Row.ItemArray[columnIndex + 1].ToString(), out var index))
							continue;

						if (dataGrid.GetCell(gridRow, columnIndex) is { } cell) 
							((ComboBox)cell.Content).SelectedIndex = index;
					}
				}
			}
		}
	}

	private void CustomDataGrid_OnSorted(object? sender, RoutedEventArgs e)
	{
		if (sender is not DataGrid dataGrid || dataGrid.ItemsSource == null) return;
		
		foreach (var column in dataGrid.Columns)
		{
			if (column is DataGridComboBoxColumn)
			{
				var columnIndex = dataGrid.Columns.IndexOf(column);
				for (int row = 0; row < dataGrid.Items.Count; row++)
				{
					// Layout is updated before each row lookup so that the containers follow the
					// new sort order. Row 0 then means the first row as sorted.
					dataGrid.UpdateLayout();
					
					if (dataGrid.ItemContainerGenerator.ContainerFromIndex(row) is DataGridRow gridRow)
					{
						if (!int.TryParse((gridRow.Item as DataRowView)?.Row.ItemArray[columnIndex + 1].ToString(), out var index))
							continue;

						if (dataGrid.GetCell(gridRow, columnIndex) is { } cell)
							((ComboBox)cell.Content).SelectedIndex = index;
					}
				}
			}
		}
	}
}
