using System.Linq;
using DeviceCatalogDesigner.ViewModels;
using DeviceCatalogDesigner.ViewModels.NavigateTree;
using Xunit;

namespace DeviceCatalogDesigner.Tests;

public class CatalogTreeTests
{
    [Fact]
    public void TreeShowsTypesInIdOrderWithGroupsAndSortedTables()
    {
        var vm = new DeviceCatalogDesignerVM(Catalog.Make());

        var root = vm.Database.Single();
        Assert.Equal("Каталог изделий", root.Name);
        Assert.Equal(["Насосы", "Клапаны"], root.Children.Select(c => c.Name));
        var shutoff = root.Children[1].Children.Single();
        Assert.Equal(["Задвижки", "Шаровые"], shutoff.Children.Select(c => c.Name));
        Assert.Equal("Консольные", root.Children[0].Children.Single().Children.Single().Name);
        Assert.Equal((2, 3, 2, 2), (root.TypeCount, root.GroupCount, root.TableCount, root.DeviceCount));
    }

    [Fact]
    public void AddGroupCmdAddsNewGroupToModelAndTree()
    {
        var types = Catalog.Make();
        var vm = new DeviceCatalogDesignerVM(types);
        var pumps = (DeviceTypeViewModel)vm.Database[0].Children[0];

        vm.SelectedItem = pumps;
        vm.AddGroupCmd.Execute(null);
        vm.SelectedItem = pumps;
        vm.AddGroupCmd.Execute(null);

        Assert.Equal(["Центробежные", "Новая группа", "Новая группа (2)"], pumps.DeviceType.GroupsList.Select(g => g.Name));
        Assert.Equal(["Центробежные", "Новая группа", "Новая группа (2)"], pumps.Children.Select(g => g.Name));
        var added = (DeviceGroupViewModel)vm.SelectedItem;
        Assert.Same(pumps.Children[2], added);
        Assert.True(added.IsSelected);
    }
}
