using System.Collections.Generic;
using dravalix.devices;

namespace DeviceCatalogDesigner.Tests;

/// <summary>A small catalog made with the stand-in's own methods, as the host would hand it in.</summary>
internal static class Catalog
{
    /// <summary>
    /// "Клапаны" (Id 2): base "Ду" (int, mm, mandatory) and "Материал" (enum Сталь, Чугун);
    /// group "Запорные" with table "Шаровые" (two devices) and "Задвижки". "Насосы" (Id 1): group "Центробежные"
    /// with subgroup "Консольные". Given out of Id order.
    /// </summary>
    public static List<DeviceType> Make()
    {
        var valves = new DeviceType { Id = 2, Name = "Клапаны" };
        var size = valves.AddBaseProp();
        size.Name = "Ду";
        size.Type = ParameterType._int;
        size.Dimension = ParameterDimension.Length;
        size.Unit = "мм";
        size.Obligation = true;
        var material = valves.AddBaseProp();
        material.Name = "Материал";
        material.Type = ParameterType._enum;
        material.Options = ["Сталь", "Чугун"];

        var shutoff = valves.AddGroup("Запорные");
        var ball = shutoff.AddTable("Шаровые");
        AddDevice(ball, size, "15", material, "0");
        AddDevice(ball, size, "25", material, "1");
        shutoff.AddTable("Задвижки");

        var pumps = new DeviceType { Id = 1, Name = "Насосы" };
        pumps.AddGroup("Центробежные").AddGroup("Консольные");
        return [valves, pumps];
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
}
