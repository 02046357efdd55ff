/*
 * Builds a two-type device catalog in memory and registers the plug-in's catalog and selector
 * observers with the host's singleton managers. It then drives both windows through those
 * managers, as the host would. Observer is read from each manager only after the two SetObserver
 * calls, so the registration has to come first. The catalog window gets the whole type list. The
 * selector then gets every table found at any depth under those types, with the first one as its
 * target, and the property pairs it returns and the table path it reports are printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DeviceCatalogDesigner;
using dravalix.devices;

namespace Example;

/// <summary>
/// The host's part: registers the plug-in's managers, then opens the catalog designer and the
/// device selector through the host's managers. The windows open on Windows only.
/// </summary>
internal static class Program
{
    /// <summary>
    /// WPF windows must be created on a single-threaded apartment thread, which this attribute
    /// gives the main thread.
    /// </summary>
    [STAThread]
    private static void Main(string[] args)
    {
        var types = BuildCatalog();

        new DeviceCatalogManager().SetObserver();
        new DeviceSelectorManager().SetObserver();
        CatalogManager.GetInstance.HelpRequested += (_, _) => Console.WriteLine("Help was asked for in the catalog designer.");
        SelectorManager.GetInstance.HelpRequested += (_, _) => Console.WriteLine("Help was asked for in the device selector.");

        var catalog = CatalogManager.GetInstance.Observer;
        var selector = SelectorManager.GetInstance.Observer;
        // The first command-line argument, if given, is passed to both windows as their culture;
        // with no argument both get an empty string.
        var culture = args.Length > 0 ? args[0] : string.Empty;
        catalog.OnSetCatalogCultureInfo(culture);
        selector.OnSetSelectorCultureInfo(culture);
        // Device images are looked for in a "Devices" folder next to the executable.
        catalog.OnSetDeviceFolderPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices"));
        catalog.OnShowCatalogWindow(types, "Example project", IntPtr.Zero);

        // Flattens every table of every type, at every depth. For the catalog below this gives
        // Задвижки, Краны шаровые, Насосы консольные, in that order, because a group's own tables
        // come before its subgroups' tables.
        var tables = types.SelectMany(t => t.GroupsList).SelectMany(TablesOf).ToList();
        // The target is tables[0] (Задвижки) under types[0].Name ("Клапаны"), and false leaves
        // table changing unlocked. A null result is treated as the user cancelling.
        var properties = selector.OnShowSelectorWindow(tables, tables[0], types[0].Name, false, null, IntPtr.Zero);
        if (properties == null)
            Console.WriteLine("The selection was cancelled.");
        else
            properties.ForEach(p => Console.WriteLine($"{p.Item1}: {p.Item2}"));
        Console.WriteLine($"Selected table: {selector.OnGetSelectedTablePath()}");
    }

    /// <summary>
    /// Depth-first: the group's own tables, then each subgroup's tables in list order.
    /// </summary>
    private static IEnumerable<DeviceTable> TablesOf(DeviceGroup group) =>
        group.Tables.Concat(group.GroupsList.SelectMany(TablesOf));

    /// <summary>Two device types, built with the host library's own methods.</summary>
    private static List<DeviceType> BuildCatalog()
    {
        // Enum values are written as option indices in text form, so "0" stands for Сталь and "1"
        // for Чугун in Options.
        var valves = new DeviceType { Id = 1, Name = "Клапаны" };
        var size = AddProp(valves, "Ду", ParameterType._int);
        size.Dimension = ParameterDimension.Length;
        size.Unit = "мм";
        var material = AddProp(valves, "Материал", ParameterType._enum);
        material.Options = ["Сталь", "Чугун"];

        var shutoff = valves.AddGroup("Запорные");
        var ball = shutoff.AddGroup("Шаровые").AddTable("Краны шаровые");
        // The ball-valve table predefines Материал as "0", so its two devices set only Ду.
        var predefined = ball.AddMinorProp();
        predefined.Guid = material.Guid;
        predefined.Value = "0";
        AddDevice(ball, (size, "15"));
        AddDevice(ball, (size, "25"));
        // Задвижки is added to the Запорные group itself, beside the Шаровые subgroup, not under
        // it.
        AddDevice(shutoff.AddTable("Задвижки"), (size, "50"), (material, "1"));

        var pumps = new DeviceType { Id = 2, Name = "Насосы" };
        var flow = AddProp(pumps, "Подача", ParameterType._float);
        // The unit text goes into Description here, and Unit is left unset.
        flow.Description = "м³/ч";
        var centrifugal = pumps.AddGroup("Центробежные").AddGroup("Консольные").AddTable("Насосы консольные");
        AddDevice(centrifugal, (flow, "12.5"));

        return [valves, pumps];
    }

    /// <summary>
    /// AddBaseProp gives the property its Guid. Devices and predefined values refer to the property
    /// only through that Guid.
    /// </summary>
    private static DeviceParameter AddProp(DeviceType type, string name, ParameterType parameterType)
    {
        var prop = type.AddBaseProp();
        prop.Name = name;
        prop.Type = parameterType;
        return prop;
    }

    /// <summary>
    /// Each (property, value) pair becomes a device value linked by the property's Guid. Device ids
    /// come from AddDevice, so the two ball valves get 1 and 2.
    /// </summary>
    private static void AddDevice(DeviceTable table, params (DeviceParameter Prop, string Value)[] values)
    {
        var device = table.AddDevice();
        foreach (var (prop, value) in values)
        {
            var deviceValue = device.AddProp();
            deviceValue.Guid = prop.Guid;
            deviceValue.Value = value;
        }
    }
}
