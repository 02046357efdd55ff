/*
 * Tests the device selector's view model: which table it opens, what a chosen row yields and how a
 * request limits the view. It also tests how the catalog and selector managers reach their host
 * singletons, both for registering an observer and for raising help. The help test attaches one
 * counter to both singletons and removes it afterwards, because the singletons outlive each test.
 */
using System;
using System.Data;
using System.Linq;
using DeviceCatalogDesigner.ViewModels;
using dravalix.devices;
using Xunit;

namespace DeviceCatalogDesigner.Tests;

/// <summary>The device selector window's view model, and the help that both windows ask the host for.</summary>
public class SelectorTests
{
    [Fact]
    public void SelectorSelectsTheTargetByNameElseTheFirstAndLoadsIt()
    {
        var tables = new Catalog().Tables;
        var stranger = new DeviceGroup().AddTable("Нет такой");

        // The target belongs to another group and is matched only by its name, so "Задвижки"
        // selects the catalog's second table.
        var vm = new DeviceSelectorDesignerVM(tables, new DeviceGroup().AddTable("Задвижки"));

        Assert.Equal(["Шаровые", "Задвижки", "К"], vm.Database.Select(t => t.Name));
        Assert.Same(tables[1], vm.SelectedTable.DeviceTable);
        Assert.NotNull(vm.SelectedTable.DeviceTableVM.DataTable);
        Assert.True(vm.IsEnabledFilter);
        // A name not in the list, or no target at all, falls back to the first table.
        Assert.Same(tables[0], new DeviceSelectorDesignerVM(tables, stranger).SelectedTable.DeviceTable);
        Assert.Same(tables[0], new DeviceSelectorDesignerVM(tables, null).SelectedTable.DeviceTable);
        // ShortPath joins the group and table names with a backslash.
        Assert.Equal("Запорные\\Задвижки", vm.SelectedTable.ShortPath);
    }

    [Fact]
    public void ChoosingARowGivesEachColumnsNameAndValue()
    {
        var tables = new Catalog().Tables;
        var vm = new DeviceSelectorDesignerVM(tables, tables[0]);

        vm.SelectedRow = vm.SelectedTable.DeviceTableVM.DataTable.DefaultView[1];

        // Each pair is the base property name without its unit and the cell as text, with an
        // option given as its index.
        Assert.Equal([Tuple.Create("Ду", "25"), Tuple.Create("Материал", "1"), Tuple.Create("Давление", "4")], vm.SelectedDeviceProperty);
        vm.SelectedRow = null;
        // Clearing the row keeps the last list.
        Assert.Equal(3, vm.SelectedDeviceProperty.Count);
    }

    [Fact]
    public void RequestFiltersTheTableAndDisablesTheFilterPanel()
    {
        var tables = new Catalog().Tables;
        var request = new DeviceInfoRequest();
        request.Parameters.Add(Tuple.Create("Ду", "15"));

        var vm = new DeviceSelectorDesignerVM(tables, tables[0], request);

        // With a request the filter panel is turned off and the grid shows only matching rows.
        Assert.False(vm.IsEnabledFilter);
        Assert.Equal(15, Assert.Single(vm.SelectedTable.DeviceTableVM.DataTable.DefaultView.Cast<DataRowView>())["Ду (мм) *"]);
    }

    [Fact]
    public void SetObserverRegistersEachManagerWithTheHost()
    {
        new DeviceCatalogManager().SetObserver();
        new DeviceSelectorManager().SetObserver();

        Assert.IsType<DeviceCatalogManager>(CatalogManager.GetInstance.Observer);
        Assert.IsType<DeviceSelectorManager>(SelectorManager.GetInstance.Observer);
    }

    [Fact]
    public void HelpOfBothWindowsReachesTheHostsHelp()
    {
        var asked = 0;
        EventHandler count = (_, _) => asked++;
        CatalogManager.GetInstance.HelpRequested += count;
        SelectorManager.GetInstance.HelpRequested += count;
        try
        {
            new Catalog().Vm.HelpCmd.Execute(null);
            // Each window raises help on its own host, so the count grows by one per call.
            Assert.Equal(1, asked);
            new DeviceSelectorDesignerVM([], null).HelpCmd.Execute(null);
            Assert.Equal(2, asked);
        }
        finally
        {
            CatalogManager.GetInstance.HelpRequested -= count;
            SelectorManager.GetInstance.HelpRequested -= count;
        }
    }
}
