// Stand-in for the host program's library dravalix.devices, which can't be had here: the host's
// managers, with which a plug-in registers its observers and through which the host calls them.
using System;
using System.Collections.Generic;

namespace dravalix.devices;

/// <summary>What the host calls on the catalog designer plug-in.</summary>
public abstract class ICatalogManager
{
    public abstract bool OnShowCatalogWindow(List<DeviceType> mngDeviceTypes, string projName, IntPtr parentHwnd);
    public abstract bool OnCloseCatalogWindow();
    public abstract void OnSetCatalogCultureInfo(string cultureInfo);
    public abstract void OnSetDeviceFolderPath(string deviceImagePath);
}

/// <summary>What the host calls on the device selector plug-in.</summary>
public abstract class ISelectorManager
{
    public abstract List<Tuple<string, string>> OnShowSelectorWindow(List<DeviceTable> mngDeviceTables, DeviceTable targetTable,
        string deviceTypeName, bool lockTableChanging, DeviceInfoRequest request, IntPtr parentHwnd);
    public abstract bool OnCloseSelectorWindow();
    public abstract void OnSetSelectorCultureInfo(string cultureInfo);
    public abstract string OnGetSelectedTablePath();
}

/// <summary>A host manager: keeps the registered observer and stands for the host's help.</summary>
public abstract class HostManager<TObserver>
{
    public TObserver Observer { get; protected set; }

    /// <summary>Raised where the host would show its help.</summary>
    public event EventHandler HelpRequested;

    public void OnShowHelp() => HelpRequested?.Invoke(this, EventArgs.Empty);
}

public sealed class CatalogManager : HostManager<ICatalogManager>
{
    private CatalogManager() { }

    public static CatalogManager GetInstance { get; } = new();

    public void SetCatalogObserver(ICatalogManager observer) => Observer = observer;
}

public sealed class SelectorManager : HostManager<ISelectorManager>
{
    private SelectorManager() { }

    public static SelectorManager GetInstance { get; } = new();

    public void SetSelectorObserver(ISelectorManager observer) => Observer = observer;
}
