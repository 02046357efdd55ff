/*
 * xUnit tests that build the Catalog fixture's view model and check its navigation tree and
 * commands against both the view-model tree and the dravalix.devices model underneath. Each test
 * builds a fresh Catalog, selects nodes through SelectedItem and runs commands either on the view
 * model or on a single node. The add commands act on vm.SelectedItem, so the tests set it before
 * each call they make.
 */
using System.Linq;
using DeviceCatalogDesigner.ViewModels;
using DeviceCatalogDesigner.ViewModels.NavigateTree;
using Xunit;

namespace DeviceCatalogDesigner.Tests;

/// <summary>The catalog window's tree and the toolbar's commands.</summary>
public class CatalogTreeTests
{
    [Fact]
    public void TreeShowsTypesInIdOrderWithGroupsAndSortedTables()
    {
        var catalog = new Catalog();

        var root = catalog.Root;
        Assert.Equal("Каталог изделий", root.Name);
        // Types are listed by Id: Насосы (1) comes before Клапаны (2), though the fixture passes
        // them in the other order. Tables are sorted by name, so Задвижки comes before Шаровые,
        // though it was added after it.
        Assert.Equal(["Насосы", "Клапаны"], root.Children.Select(c => c.Name));
        Assert.Equal(["Задвижки", "Шаровые"], catalog.Shutoff.Children.Select(c => c.Name));
        Assert.Equal("К", catalog.Centrifugal.Children.Single().Children.Single().Name);
        // 2 types; 3 groups (Запорные, Центробежные, Консольные); 3 tables (Шаровые, Задвижки, К);
        // 3 devices (two ball valves and one pump).
        Assert.Equal((2, 3, 3, 3), (root.TypeCount, root.GroupCount, root.TableCount, root.DeviceCount));
    }

    [Fact]
    public void AddGroupCmdAddsNewGroupToTypeOrGroupAndSelectsIt()
    {
        var catalog = new Catalog();
        var vm = catalog.Vm;
        var pumps = catalog.Pumps;

        vm.SelectedItem = pumps;
        vm.AddGroupCmd.Execute(null);
        // Selection is set back to the type, because the first add moved it onto the new group.
        vm.SelectedItem = pumps;
        vm.AddGroupCmd.Execute(null);

        // The second default name gets " (2)", and new groups are appended after the existing one
        // in both the model and the tree.
        Assert.Equal(["Центробежные", "Новая группа", "Новая группа (2)"], pumps.DeviceType.GroupsList.Select(g => g.Name));
        Assert.Equal(["Центробежные", "Новая группа", "Новая группа (2)"], pumps.Children.Select(g => g.Name));
        Assert.Same(pumps.Children[2], vm.SelectedItem);
        Assert.True(pumps.Children[2].IsSelected);

        vm.SelectedItem = catalog.Centrifugal;
        vm.AddGroupCmd.Execute(null);
        Assert.Equal(["Консольные", "Новая группа"], catalog.Centrifugal.DeviceGroup.GroupsList.Select(g => g.Name));
        Assert.Same(catalog.Centrifugal.Children[1], vm.SelectedItem);

        // A group that holds tables and a subgroup shows both when the catalog is loaded again.
        vm.SelectedItem = catalog.Shutoff;
        vm.AddGroupCmd.Execute(null);
        // A fresh view model over the same types puts Клапаны at Root.Children[1] by Id. Its group
        // lists its tables first and its new subgroup after them.
        var reloaded = new DeviceCatalogDesignerVM(catalog.Types).Database[0].Children[1].Children[0];
        Assert.Equal(["Задвижки", "Шаровые", "Новая группа"], reloaded.Children.Select(c => c.Name));
    }

    [Fact]
    public void AddGroupIsRefusedFourGroupsDeepAndOnTheRootOrATable()
    {
        var catalog = new Catalog();
        var vm = catalog.Vm;
        // Консольные is two groups deep. The first add makes a third level, which still allows
        // adding; the second add makes a fourth level, which refuses further adds.
        vm.SelectedItem = catalog.Centrifugal.Children[0];
        vm.AddGroupCmd.Execute(null);
        Assert.True(vm.AddGroupCmd.CanExecute(null));

        vm.AddGroupCmd.Execute(null);

        var fourth = (DeviceGroupViewModel)vm.SelectedItem;
        Assert.Equal("Центробежные\\Консольные\\Новая группа\\Новая группа", fourth.ShortPath);
        Assert.False(vm.AddGroupCmd.CanExecute(null));
        // The node's own command refuses as well, not only the toolbar's.
        Assert.False(fourth.AddGroupCmd.CanExecute(null));
        vm.SelectedItem = catalog.Root;
        Assert.False(vm.AddGroupCmd.CanExecute(null));
        vm.SelectedItem = catalog.Ball;
        Assert.False(vm.AddGroupCmd.CanExecute(null));
    }

    [Fact]
    public void AddTableCmdAddsNewTableOnTheProperties()
    {
        var catalog = new Catalog();
        var vm = catalog.Vm;
        vm.SelectedItem = catalog.Valves;
        // A type cannot take a table directly; only a group can.
        Assert.False(vm.AddTableCmd.CanExecute(null));

        vm.SelectedItem = catalog.Shutoff;
        vm.AddTableCmd.Execute(null);

        var table = Assert.IsType<DeviceTableViewModel>(vm.SelectedItem);
        Assert.Equal("Новая таблица", table.Name);
        Assert.Same(table.DeviceTable, catalog.Shutoff.DeviceGroup.Tables.Last());
        Assert.True(table.IsSelected);
        // The new table is selected and opens with TabSelectedIndex 1.
        Assert.Equal(1, table.TabSelectedIndex);
    }

    [Fact]
    public void CopyTableCmdAddsCopyWithUniqueNameAndOwnDevices()
    {
        var catalog = new Catalog();
        var ball = catalog.Ball;

        ball.CopyTableCmd.Execute(null);
        ball.CopyTableCmd.Execute(null);

        var tables = catalog.Shutoff.DeviceGroup.Tables;
        // Copies are appended to the model after the existing tables and numbered (2), (3). The
        // name-sorted tree puts Шаровые (2) at index 2 as well.
        Assert.Equal(["Шаровые", "Задвижки", "Шаровые (2)", "Шаровые (3)"], tables.Select(t => t.Name));
        Assert.Same(tables[2], ((DeviceTableViewModel)catalog.Shutoff.Children[2]).DeviceTable);
        Assert.Equal(4, tables.Select(t => t.Id).Distinct().Count());
        var copy = tables[2];
        Assert.Equal(["15", "25"], copy.DevicesList.Select(d => Catalog.ValueOf(d, catalog.Size)));
        // Device and DeviceMinorParameter do not override equality, so Intersect compares
        // references here. The empty results mean the copy holds new objects, not shared ones.
        Assert.Empty(copy.DevicesList.Intersect(ball.DeviceTable.DevicesList));
        Assert.Empty(copy.DevicesList.SelectMany(d => d.Props).Intersect(ball.DeviceTable.DevicesList.SelectMany(d => d.Props)));
    }

    [Fact]
    public void RemoveGroupAndTableTakeThemOutOfModelAndTree()
    {
        var catalog = new Catalog();
        var shutoff = catalog.Shutoff;
        var centrifugal = catalog.Centrifugal;

        // Order matters: the table and the subgroup are removed before Запорные itself leaves
        // Клапаны. The detached shutoff view model is still checked afterwards.
        shutoff.RemoveTable(catalog.Ball);
        centrifugal.RemoveGroup((DeviceGroupViewModel)centrifugal.Children[0]);
        catalog.Valves.RemoveGroup(shutoff);

        Assert.Equal(["Задвижки"], shutoff.DeviceGroup.Tables.Select(t => t.Name));
        Assert.Equal(["Задвижки"], shutoff.Children.Select(t => t.Name));
        Assert.Empty(centrifugal.DeviceGroup.GroupsList);
        Assert.Empty(centrifugal.Children);
        Assert.Empty(catalog.Valves.DeviceType.GroupsList);
        Assert.Empty(catalog.Valves.Children);
        // Only Центробежные is left as a group, since Консольные and Запорные were removed;
        // Задвижки went out with Запорные, leaving no tables or devices.
        Assert.Equal((1, 0, 0), (catalog.Root.GroupCount, catalog.Root.TableCount, catalog.Root.DeviceCount));
    }

    [Fact]
    public void SearchSelectsFirstMatchAndExpandsItsAncestors()
    {
        var catalog = new Catalog();
        var vm = catalog.Vm;

        vm.SearchText = " ";
        vm.SearchCmd.Execute(null);
        // Blank search text selects and expands nothing.
        Assert.DoesNotContain(catalog.Root.Children, c => c.IsSelected || c.IsExpanded);

        vm.SearchText = "ые";
        // "ые" matches both Центробежные and Запорные. The first in tree order wins, and Насосы
        // comes before Клапаны in that order.
        vm.SearchCmd.Execute(null);
        Assert.True(catalog.Centrifugal.IsSelected);
        Assert.False(catalog.Shutoff.IsSelected);

        vm.SearchText = "Консол";
        vm.SearchCmd.Execute(null);
        var found = catalog.Centrifugal.Children[0];
        Assert.True(found.IsSelected && found.IsExpanded);
        Assert.True(catalog.Centrifugal.IsExpanded && catalog.Pumps.IsExpanded);
        // Only the found node's ancestors are expanded; the other type's branch stays collapsed.
        Assert.False(catalog.Valves.IsExpanded);
    }
}
