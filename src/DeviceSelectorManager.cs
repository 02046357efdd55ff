/*
 * Forwards the library's selector callbacks to the DeviceSelectorDesignerStartup singleton. These
 * cover showing the selector and passing back its selected properties, closing it, setting the
 * resource culture and reporting the selected table path. SetObserver registers a new instance
 * with the library's SelectorManager so these overrides receive the calls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using DeviceCatalogDesigner.Helpers.DataGrid;
using DeviceCatalogDesigner.ViewModels;
using DeviceCatalogDesigner.Views;
using dravalix.devices;

namespace DeviceCatalogDesigner
{
    /// <summary>
    ///Device Selector Manager
    /// </summary>
    public class DeviceSelectorManager : ISelectorManager
    {
        public override List<Tuple<string, string>> OnShowSelectorWindow(List<DeviceTable> mngDeviceTables, DeviceTable targetTable, string deviceTypeName, bool lockTableChanging, DeviceInfoRequest request, IntPtr parentHwnd)
        {
            // Null comes back when the user cancels or when the window was already visible.
            return DeviceSelectorDesignerStartup.Instance.Show(mngDeviceTables, targetTable, deviceTypeName, lockTableChanging, request, parentHwnd);
        }

        public override bool OnCloseSelectorWindow()
        {
            DeviceSelectorDesignerStartup.Instance.Close();
            // Reports true even when no window is open, because Close then does nothing.
            return true;
        }

        public override void OnSetSelectorCultureInfo(string cultureInfo)
        {
            DeviceSelectorDesignerStartup.Instance.SetCultureInfo(cultureInfo);
        }

        public override string OnGetSelectedTablePath()
        {
            return DeviceSelectorDesignerStartup.Instance.SelectedTablePath();
        }

        public void SetObserver()
        {
            SelectorManager.GetInstance.SetSelectorObserver(new DeviceSelectorManager());
        }
    }
}
