using System.Collections.Generic;
using System.Linq;
using DeviceCatalogDesigner.ViewModels;
using DeviceCatalogDesigner.ViewModels.NavigateTree;
using dravalix.devices;
using Xunit;

// The view models talk through the toolkit's default messengers and the host's singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DeviceCatalogDesigner.Tests;

/// <summary>
/// A small catalog made with the stand-in's own methods, as the host would hand it in, and the
/// catalog window's view model over it.
/// </summary>
internal sealed class Catalog
{
    public readonly List<DeviceType> Types;
    public readonly DeviceCatalogDesignerVM Vm;
    public readonly DeviceParameter Size, Material, Pressure, Flow;

    /// <summary>
    /// "Клапаны" (Id 2): Ду (int, мм, mandatory), Материал (enum Сталь, Чугун); group "Запорные" adds
    /// Давление (float, МПа) and holds the tables "Шаровые" (two devices) and "Задвижки". "Насосы" (Id 1):
    /// Подача (float); "Центробежные" > "Консольные" > table "К" (one device). Given out of Id order.
    /// </summary>
    public Catalog()
    {
        var valves = new DeviceType { Id = 2, Name = "Клапаны" };
        Size = Named(valves.AddBaseProp(), "Ду", ParameterType._int);
        Size.Dimension = ParameterDimension.Length;
        Size.Unit = "мм";
        Size.Obligation = true;
        Material = Named(valves.AddBaseProp(), "Материал", ParameterType._enum);
        Material.Options = ["Сталь", "Чугун"];
        var shutoff = valves.AddGroup("Запорные");
        Pressure = Named(shutoff.AddBaseProp(), "Давление", ParameterType._float);
        Pressure.Unit = "МПа";
        var ball = shutoff.AddTable("Шаровые");
        AddDevice(ball, Size, "15", Material, "0", Pressure, "1.6");
        AddDevice(ball, Size, "25", Material, "1", Pressure, "4");
        shutoff.AddTable("Задвижки");

        var pumps = new DeviceType { Id = 1, Name = "Насосы" };
        Flow = Named(pumps.AddBaseProp(), "Подача", ParameterType._float);
        AddDevice(pumps.AddGroup("Центробежные").AddGroup("Консольные").AddTable("К"), Flow, "12.5");

        Types = [valves, pumps];
        Vm = new DeviceCatalogDesignerVM(Types);
    }

    public DeviceMainViewModel Root => Vm.Database[0];
    public DeviceTypeViewModel Pumps => (DeviceTypeViewModel)Root.Children[0];
    public DeviceTypeViewModel Valves => (DeviceTypeViewModel)Root.Children[1];
    public DeviceGroupViewModel Shutoff => (DeviceGroupViewModel)Valves.Children[0];
    public DeviceGroupViewModel Centrifugal => (DeviceGroupViewModel)Pumps.Children[0];
    public DeviceTableViewModel Ball => (DeviceTableViewModel)Shutoff.Children.Single(c => c.Name == "Шаровые");
    public DeviceTableViewModel Gate => (DeviceTableViewModel)Shutoff.Children.Single(c => c.Name == "Задвижки");

    public List<DeviceTable> Tables => [Ball.DeviceTable, Gate.DeviceTable, Centrifugal.DeviceGroup.GroupsList[0].Tables[0]];

    private static DeviceParameter Named(DeviceParameter prop, string name, ParameterType type)
    {
        prop.Name = name;
        prop.Type = type;
        return prop;
    }

    public static void AddDevice(DeviceTable table, params object[] propValues)
    {
        var device = table.AddDevice();
        for (var i = 0; i < propValues.Length; i += 2)
        {
            var prop = device.AddProp();
            prop.Guid = ((DeviceParameter)propValues[i]).Guid;
            prop.Value = (string)propValues[i + 1];
        }
    }

    public static string ValueOf(Device device, DeviceParameter prop) => device.Props.Single(p => p.Guid == prop.Guid).Value;
}
