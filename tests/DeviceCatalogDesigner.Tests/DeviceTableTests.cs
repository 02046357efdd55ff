/*
 * Tests that the table page turns a device table into a DataTable and keeps the two in step.
 * `Grid` loads a page's grid and `Values` flattens its rows so that two grids can be compared. The
 * tests cover column building, default values for missing data, row edits written back to devices,
 * the parameter filter, filtering by a request, and an Excel round trip between two tables. The
 * export test answers the folder dialog through the shared messenger and must unregister
 * afterwards.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.Messaging;
using DeviceCatalogDesigner.Helpers.DataTable;
using DeviceCatalogDesigner.Helpers.Messages;
using DeviceCatalogDesigner.ViewModels.NavigateTree;
using dravalix.devices;
using Xunit;

namespace DeviceCatalogDesigner.Tests;

/// <summary>The table page's device grid: its columns and rows, the filter, copies and Excel.</summary>
public class DeviceTableTests
{
    /// <summary>
    /// Fills the page's grid from its devices before handing it out, so every test reads a loaded
    /// table.
    /// </summary>
    private static DataTable Grid(DeviceTableViewModel table)
    {
        table.DeviceTableVM.InitDeviceTable();
        return table.DeviceTableVM.DataTable;
    }

    /// <summary>
    /// Leaves out column 0 (ID) so grids of different tables compare by data alone, and formats
    /// with the invariant culture so a double reads as "1.6" in any locale; a row of 15, the first
    /// option and 1.6 gives "15|0|1.6".
    /// </summary>
    private static string[] Values(DataTable grid) =>
        grid.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray.Skip(1).Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)))).ToArray();

    [Fact]
    public void GridHasAColumnPerBasePropertyAndARowPerDevice()
    {
        var catalog = new Catalog();
        // The grid is built twice so the assertions below also show that a second load leaves one
        // set of columns and one row per device.
        Grid(catalog.Ball);

        var grid = Grid(catalog.Ball);

        // ID comes first, then one column per base property, named from the property name and the
        // unit in parentheses.
        Assert.Equal(["ID", "Ду (мм) *", "Материал", "Давление (МПа)"], grid.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        Assert.Equal([typeof(int), typeof(int), typeof(double)], new[] { 0, 1, 3 }.Select(i => grid.Columns[i].DataType));
        // The option column's type is an enum generated per property, so option cells hold option
        // indexes (0 and 1 in the rows below).
        Assert.True(grid.Columns[2].DataType.IsEnum);
        Assert.Equal("OptionsМатериал", grid.Columns[2].DataType.Name);
        // The Guid extended property ties a column back to its base property.
        Assert.Equal(catalog.Size.Guid, grid.Columns[1].ExtendedProperties["Guid"]);
        // Only the starred column refuses DBNull.
        Assert.False(grid.Columns[1].AllowDBNull);
        Assert.True(grid.Columns[3].AllowDBNull);
        Assert.Equal(["15|0|1.6", "25|1|4"], Values(grid));
        Assert.Equal(catalog.Ball.DeviceTable.DevicesList.Select(d => d.Id), grid.Rows.Cast<DataRow>().Select(r => (int)r["ID"]));
    }

    [Fact]
    public void MissingValuesGetDefaultsAndCountAsEdits()
    {
        var catalog = new Catalog();
        // One device with no values and one with an empty saved size, which become rows 2 and 3.
        Catalog.AddDevice(catalog.Ball.DeviceTable);
        Catalog.AddDevice(catalog.Ball.DeviceTable, catalog.Size, "");

        var grid = Grid(catalog.Ball);

        var row = grid.Rows[2];
        Assert.Equal(0, row["Ду (мм) *"]);
        Assert.Equal(-1, row["Материал"]);
        Assert.Equal(0.0, row["Давление (МПа)"]);
        // Filling in defaults counts as an edit, so the row is Modified, while an untouched row
        // stays Added.
        Assert.Equal(DataRowState.Modified, row.RowState);
        Assert.Equal(DataRowState.Added, grid.Rows[0].RowState);
        // An empty saved value in an int column reads as 0.
        Assert.Equal(0, grid.Rows[3]["Ду (мм) *"]);
    }

    [Fact]
    public void AddingEditingAndDeletingRowsChangeTheDevices()
    {
        var catalog = new Catalog();
        var devices = catalog.Ball.DeviceTable.DevicesList;
        var grid = Grid(catalog.Ball);

        var row = grid.NewRow();
        row["Ду (мм) *"] = 50;
        row["Материал"] = 1;
        grid.Rows.Add(row);
        grid.Rows[0]["Ду (мм) *"] = 20;
        grid.Rows[1].Delete();

        // The deleted second row takes its device with it, and the added row gets a fresh ID
        // matched by a new device.
        Assert.Equal([(int)grid.Rows[0]["ID"], (int)row["ID"]], devices.Select(d => d.Id));
        Assert.Equal(["20", "50"], devices.Select(d => Catalog.ValueOf(d, catalog.Size)));
        Assert.Equal(["0", "1"], devices.Select(d => Catalog.ValueOf(d, catalog.Material)));
        // A column left unset on the new row is saved as an empty string.
        Assert.Equal("", Catalog.ValueOf(devices[1], catalog.Pressure));
        Assert.True(catalog.Ball.DeviceTableVM.ExportToExcelCmd.CanExecute(null));
    }

    [Fact]
    public void FilterNarrowsRowsByParameterValueAndClears()
    {
        var catalog = new Catalog();
        var ball = catalog.Ball;
        var grid = Grid(ball);

        ball.SelectedDeviceParameter = ball.BasePropsColl.CollectBaseProps.Single(p => p.Name == "Ду");
        // The offered values are the distinct values of the chosen column; they are sorted here
        // because their order is not checked.
        Assert.Equal(["15", "25"], ball.DeviceParameterValues.OrderBy(v => v));
        ball.SelectedDeviceParameterValue = "25";

        Assert.Equal(25, Assert.Single(grid.DefaultView.Cast<DataRowView>())["Ду (мм) *"]);
        ball.SelectedDeviceParameter = ball.BasePropsColl.CollectBaseProps.Single(p => p.Name == "Материал");
        // Picking another parameter resets the chosen value.
        Assert.Null(ball.SelectedDeviceParameterValue);
        ball.ClearFilterCmd.Execute(null);
        Assert.Null(ball.SelectedDeviceParameter);
        Assert.Equal(2, grid.DefaultView.Count);
    }

    [Fact]
    public void TableOpenedWithRequestIsFilteredByIt()
    {
        var catalog = new Catalog();
        var request = new DeviceInfoRequest();
        request.Parameters.Add(Tuple.Create("Материал", "1"));
        request.Parameters.Add(Tuple.Create("Ду", "25"));
        var table = new DeviceTableViewModel(catalog.Ball.DeviceTable, null, request);
        table.DeviceTableVM.InitDeviceTable();

        var view = table.DeviceTableVM.DataTable.DefaultView;

        // Request pairs become one RowFilter in request order, joined with AND, with property
        // names mapped to column names and values quoted.
        Assert.Equal("[Материал] = '1' AND [Ду (мм) *] = '25'", view.RowFilter);
        Assert.Equal(25, Assert.Single(view.Cast<DataRowView>())["Ду (мм) *"]);
    }

    [Fact]
    public void ExportedFileImportsAsTheSameDevicesIntoAnotherTable()
    {
        var catalog = new Catalog();
        var source = Grid(catalog.Ball);
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var view = new object();
        // The folder dialog is answered by a handler that calls back with the temp folder, so
        // export writes there without a window.
        StrongReferenceMessenger.Default.Register<FolderBrowserWndMessage>(view, (_, msg) => msg.Callback(folder));
        try
        {
            catalog.Ball.DeviceTableVM.ExportToExcelCmd.Execute(null);
            // The file takes its name from the table.
            var file = Path.Combine(folder, "Шаровые.xlsx");
            Assert.True(File.Exists(file));

            // The page's export button asks before the page's grid is loaded, and again once it is.
            Assert.False(catalog.Gate.DeviceTableVM.ExportToExcelCmd.CanExecute(null));
            var target = Grid(catalog.Gate);
            Assert.False(catalog.Gate.DeviceTableVM.ExportToExcelCmd.CanExecute(null));
            target.ImportFromExcel(file);

            // The imported Gate rows match the Ball rows except for ID, which `Values` skips.
            Assert.Equal(Values(source), Values(target));
            var imported = catalog.Gate.DeviceTable.DevicesList;
            Assert.Equal(["15", "25"], imported.Select(d => Catalog.ValueOf(d, catalog.Size)));
            Assert.Equal(["0", "1"], imported.Select(d => Catalog.ValueOf(d, catalog.Material)));
        }
        finally
        {
            // Unregistering keeps this handler away from other tests that use the shared
            // messenger, and the folder is then removed with its contents.
            StrongReferenceMessenger.Default.UnregisterAll(view);
            Directory.Delete(folder, true);
        }
    }
}
