using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using DeviceCatalogDesigner.Helpers.DataGrid;
using DeviceCatalogDesigner.Helpers.Messages;
using DeviceCatalogDesigner.ViewModels;
using DataView = System.Data.DataView;

namespace DeviceCatalogDesigner.Views
{
    /// <summary>
    /// Interaction logic for DeviceSelectorDesignerView.xaml
    /// </summary>
    internal partial class DeviceSelectorDesignerView
    {
        public DeviceSelectorDesignerView(DeviceSelectorDesignerVM mainVm)
        {
            MainVM = mainVm;
            InitializeComponent();
            //Mapping DataContext : This Window to MainViewModel
            DataContext = mainVm;
        }

        public DeviceSelectorDesignerVM MainVM { get; }

        private void DataGrid_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.Column.Header.ToString() == "ID")
            {
                e.Cancel = true;
            }

            e.Column.IsReadOnly = true;

            // Only columns whose property type is DataGridComboBoxColumn are rebuilt; every other
            // column keeps its generated form.
            if (e.PropertyType == typeof(DataGridComboBoxColumn))
            {
                var dataGrid = sender as System.Windows.Controls.DataGrid;
                if (dataGrid != null)
                {
                    var dataView = dataGrid.ItemsSource as DataView;
                    if (dataView != null)
                        foreach (DataColumn col in dataView.Table.Columns)
                        {
                            // Matches the header text against DataTable column names; the options
                            // list is null when "Options" is absent or is not a list of strings.
                            if (e.Column.Header != null && e.Column.Header.ToString() == col.ColumnName)
                            {
                                var tmpColumn = new DataGridComboBoxColumn();
                                tmpColumn.Header = e.Column.Header;

                                var list = col.ExtendedProperties["Options"] as List<string>;
                                tmpColumn.ItemsSource = list;

                                var selectedColumn = e.Column as DataGridComboBoxColumn;
                                // Keeps the generated column's SelectedValuePath when that column
                                // is itself a combo column.
                                if (selectedColumn != null) 
                                    tmpColumn.SelectedValuePath = selectedColumn.SelectedValuePath;

                                // The replacement is a new column, so the read-only flag set above
                                // applies to the generated column, not to this one.
                                e.Column = tmpColumn;
                            }
                        }
                }

            }
        }

        private void DeviceRow_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click accepts only when at least one property is selected; otherwise a
            // message is shown and the window stays open.
            if (MainVM.SelectedDeviceProperty.Count == 0)
            {
                MessageBox.Show(Properties.Resources.SelectedDeviceEmpty_msg);
            }
            else
            {
                DialogResult = true;
                this.Close();
            }
        }
        private void Ok_Button_Click(object sender, RoutedEventArgs e)
        {
            // OK accepts without checking how many properties are selected.
            DialogResult = true;
            this.Close();
        }
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            // A false result makes the selector Show return null.
            DialogResult = false;
            this.Close();
        }
        private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
        {
            var dataGrid = (DataGrid)sender;
            if (dataGrid == null) return;
            if (dataGrid.ItemsSource == null) return;
            foreach (var column in dataGrid.Columns)
            {
                if (column is DataGridComboBoxColumn)
                {
                    // Only rows whose containers are already generated get a value, because
                    // ContainerFromIndex returns null for the rest.
                    for (int i = 0; i < dataGrid.Items.Count; i++)
                    {
                        var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                        if (row != null)
                        {
                            var itemArray = (row.Item as DataRowView)?.Row.ItemArray;
                            // Reads the value one past the display index: a combo column at
                            // display index 2 reads ItemArray[3], and text that is not an integer
                            // leaves the cell unchanged.
                            if (int.TryParse(itemArray?[column.DisplayIndex + 1].ToString(), out int selectedIndex))
                            {
                                var dataGridCell = DataGridExtension.GetCell(dataGrid, row, column.DisplayIndex);
                                if (dataGridCell != null)
                                {
                                    var combobox = dataGridCell.Content as ComboBox;
                                    // The parsed number is used as a position in the combo box's
                                    // items.
                                    combobox.SelectedIndex = selectedIndex;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
