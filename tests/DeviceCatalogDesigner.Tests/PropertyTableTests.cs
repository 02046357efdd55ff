/*
 * Tests the property grids of the type, group and table pages and the way edits there reach the
 * catalog model and the device grid. New property names are kept unique across the whole
 * hierarchy. Inherited rows show up read-only, the options dialog is driven through a messenger
 * request, and predefined values lock a device column and hand their value down to devices when
 * deleted. Each test builds a fresh catalog; the dialog test registers a handler on the shared
 * messenger and removes it in a finally block.
 */
using System.Linq;
using CommunityToolkit.Mvvm.Messaging;
using DeviceCatalogDesigner.Helpers.Messages;
using DeviceCatalogDesigner.ViewModels.DeviceProperty;
using DeviceCatalogDesigner.ViewModels.DeviceProperty.BasePropOptions;
using dravalix.devices;
using Xunit;

namespace DeviceCatalogDesigner.Tests;

/// <summary>The base property and predefined value grids of the type, group and table pages.</summary>
public class PropertyTableTests
{
    [Fact]
    public void AddItemAddsPropertyNamedUniquelyAboveAndBelow()
    {
        var catalog = new Catalog();
        var ballProps = catalog.Ball.BasePropsColl;
        // Adding at the type, then the table, then the group gives "Новое свойство", "(2)" and
        // "(3)", so a name is unique among the levels above and below.
        catalog.Valves.BasePropsColl.AddItem.Execute(null);

        ballProps.AddItem.Execute(null);
        catalog.Shutoff.BasePropsColl.AddItem.Execute(null);
        // This call with true leaves the table with one own property, as the Single check below
        // shows.
        ballProps.AddItem.Execute(true);

        Assert.Equal("Новое свойство", catalog.Valves.DeviceType.BaseProps.Last().Name);
        var own = Assert.Single(catalog.Ball.DeviceTable.BaseProps);
        Assert.Equal("Новое свойство (2)", own.Name);
        Assert.Same(own, ballProps.SelectedItem.DeviceParameter);
        Assert.Equal("Новое свойство (3)", catalog.Shutoff.DeviceGroup.BaseProps.Last().Name);
        // The new property also becomes a column of the table's device grid.
        Assert.Contains("Новое свойство (2)", catalog.Ball.DeviceTableVM.DataTable.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
    }

    [Fact]
    public void InheritedRowsAreReadOnlyAndOnlyOwnRowsAreDeleted()
    {
        var catalog = new Catalog();
        var props = catalog.Ball.BasePropsColl;
        props.AddItem.Execute(null);

        // Showing parent properties also sets the table's flag and lists the inherited rows ahead
        // of the table's own.
        props.ShowParentBaseProps = true;

        Assert.True(catalog.Ball.DeviceTable.ShowBaseProps);
        Assert.Equal(["Ду", "Материал", "Давление", "Новое свойство"], props.BasePropertyVmColl.Select(r => r.Name));
        Assert.Equal([true, true, true, false], props.BasePropertyVmColl.Select(r => r.IsReadOnly));
        props.SelectedItem = props.BasePropertyVmColl[0];
        // Deleting an inherited row is ignored: the list keeps four rows and the type keeps its
        // two properties.
        props.DeleteItem.Execute(null);
        Assert.Equal(4, props.BasePropertyVmColl.Count);
        Assert.Equal(2, catalog.Valves.DeviceType.BaseProps.Count);

        props.SelectedItem = props.BasePropertyVmColl[3];
        props.DeleteItem.Execute(null);
        Assert.Equal(3, props.BasePropertyVmColl.Count);
        Assert.Empty(catalog.Ball.DeviceTable.BaseProps);
    }

    [Fact]
    public void DimensionClearsUnitAndChangesUnitList()
    {
        var catalog = new Catalog();
        var size = catalog.Valves.BasePropsColl.BasePropertyVmColl[0];

        // Changing the dimension clears the chosen unit in the model and swaps the unit list to
        // that dimension's units.
        size.Dimension = ParameterDimension.Mass;

        Assert.Null(catalog.Size.Unit);
        Assert.Equal(ParameterDimension.Mass, catalog.Size.Dimension);
        Assert.Equal(["г", "кг", "т"], size.ParameterUnitTypes);
        size.Dimension = ParameterDimension.None;
        Assert.False(size.IsDimensionSelected);
        // With no dimension there is no unit list at all.
        Assert.Null(size.ParameterUnitTypes);
    }

    [Theory]
    [InlineData(true, "Сталь, Чугун, Бронза")]
    [InlineData(false, "Сталь, Чугун")]
    public void OptionsDialogSetsOptionsOnlyWhenConfirmed(bool confirmed, string expected)
    {
        var catalog = new Catalog();
        var material = catalog.Valves.BasePropsColl.BasePropertyVmColl[1];
        var view = new object();
        // Stands in for the dialog: it adds and names an option, then reports the given answer
        // back through the message's callback.
        WeakReferenceMessenger.Default.Register<ModalDialogMessage<BasePropOptionsDialogViewModel>>(view, (_, msg) =>
        {
            Assert.Same(view, msg.Sender);
            msg.ViewModel.AddItem.Execute(null);
            msg.ViewModel.SelectedItem.Name = "Бронза";
            msg.Callback(confirmed, msg.ViewModel);
        });
        try
        {
            Assert.True(material.IsEnumType);
            // The command parameter is sent as the message's sender, which the handler checks.
            material.OptionsDialogCommand.Execute(view);
        }
        finally
        {
            WeakReferenceMessenger.Default.UnregisterAll(view);
        }

        // Only a confirmed dialog writes the options, so the row and the model both keep two
        // options when it is cancelled.
        Assert.Equal(expected, material.OptionsStr);
        Assert.Equal(expected, string.Join(", ", catalog.Material.Options));
    }

    [Fact]
    public void PredefinedValueLocksTheColumnAndDeletingItGivesItToTheDevices()
    {
        var catalog = new Catalog();
        var ball = catalog.Ball;
        ball.DeviceTableVM.InitDeviceTable();
        var minor = ball.MinorPropsColl;

        minor.AddItem.Execute(null);
        var predefined = Assert.Single(ball.DeviceTable.MinorProps);
        Assert.Same(predefined, minor.SelectedItem.DeviceMinorParameter);
        // The Guid and Value setters name MessageBox, so the test sets the model and raises the change as they do.
        (predefined.Guid, predefined.Value) = (catalog.Pressure.Guid, "2.5");
        // Setting the fields directly skips the change notice, so it is raised by hand to update
        // the grid.
        minor.RaiseTableChanged();

        var column = ball.DeviceTableVM.DataTable.Columns["Давление (МПа)"];
        // A predefined value locks its column and writes itself into every row.
        Assert.True(column.ReadOnly);
        Assert.All(ball.DeviceTableVM.DataTable.Rows.Cast<System.Data.DataRow>(), r => Assert.Equal(2.5, r[column]));

        minor.DeleteItem.Execute(null);

        Assert.Empty(ball.DeviceTable.MinorProps);
        Assert.Empty(minor.MinorPropertyVmColl);
        // Deleting the predefined value copies "2.5" into each device as a saved value and unlocks
        // the column.
        Assert.All(ball.DeviceTable.DevicesList, d => Assert.Equal("2.5", Catalog.ValueOf(d, catalog.Pressure)));
        Assert.False(ball.DeviceTableVM.DataTable.Columns["Давление (МПа)"].ReadOnly);
    }

    [Fact]
    public void DeletingGroupPredefinedValueGivesItToDevicesOfEveryTableBelow()
    {
        var catalog = new Catalog();
        var minor = catalog.Centrifugal.MinorPropsColl;
        minor.AddItem.Execute(null);
        (minor.SelectedItem.DeviceMinorParameter.Guid, minor.SelectedItem.DeviceMinorParameter.Value) = (catalog.Flow.Guid, "20");
        Assert.Same(minor.SelectedItem.DeviceMinorParameter, catalog.Centrifugal.DeviceGroup.MinorProps.Single());

        minor.DeleteItem.Execute(null);

        Assert.Empty(catalog.Centrifugal.DeviceGroup.MinorProps);
        // Deleting at group level reaches the devices of the tables below; the single device of
        // Tables[2] gains the flow value.
        var device = catalog.Tables[2].DevicesList.Single();
        Assert.Contains(device.Props, p => p.Guid == catalog.Flow.Guid && p.Value == "20");
    }

    [Fact]
    public void PredefinedValueFollowsThePropertyType()
    {
        var catalog = new Catalog();
        var minor = catalog.Shutoff.MinorPropsColl;
        minor.AddItem.Execute(null);
        minor.AddItem.Execute(null);
        MinorPropertyTableItemVM material = minor.MinorPropertyVmColl[0], flag = minor.MinorPropertyVmColl[1];
        // The base property is added to the group after the rows exist, and the flag row still
        // resolves its type.
        var coated = catalog.Shutoff.DeviceGroup.AddBaseProp();
        coated.Name = "Покрытие";
        coated.Type = ParameterType._bool;

        material.DeviceMinorParameter.Guid = catalog.Material.Guid;
        flag.DeviceMinorParameter.Guid = coated.Guid;
        // A bool value is stored in the model as the text "True".
        flag.BoolValue = true;

        Assert.True(material.IsEnumType && !material.IsTextType && !material.IsLogicalType);
        // An option-type row offers the options of the property it points to.
        Assert.Equal(["Сталь", "Чугун"], material.EnumTypeOptions);
        Assert.True(flag.IsLogicalType && !flag.IsTextType && !flag.IsEnumType);
        Assert.True(flag.BoolValue);
        Assert.Equal("True", catalog.Shutoff.DeviceGroup.MinorProps[1].Value);
    }
}
