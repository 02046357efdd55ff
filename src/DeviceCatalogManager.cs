/*
 * Adapts the library's catalog callbacks to the catalog designer singleton. It forwards show,
 * close, culture and folder-path requests to DeviceCatalogDesignerStartup. SetObserver registers a
 * new instance of this class with the library's CatalogManager so that those callbacks reach it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using DeviceCatalogDesigner.ViewModels;
using DeviceCatalogDesigner.Views;
using DeviceCatalogDesigner.Helpers.Windows;
using DeviceCatalogDesigner.Properties;
using dravalix.devices;

namespace DeviceCatalogDesigner
{
    /// <summary>
    ///Device Catalog Manager
    /// </summary>
    public class DeviceCatalogManager : ICatalogManager
    {
        public override bool OnShowCatalogWindow(List<DeviceType> mngDeviceTypes, string projName, IntPtr parentHwnd)
        {
            DeviceCatalogDesignerStartup.Instance.Show(mngDeviceTypes, projName, parentHwnd);
            // True is reported whenever Show returns without throwing, whether or not a dialog was
            // opened.
            return true;
        }

        public override bool OnCloseCatalogWindow()
        {
            DeviceCatalogDesignerStartup.Instance.Close();
            return true;
        }

        public override void OnSetCatalogCultureInfo(string cultureInfo)
        {
            DeviceCatalogDesignerStartup.Instance.SetCultureInfo(cultureInfo);
        }

        public void SetObserver()
        {
            CatalogManager.GetInstance.SetCatalogObserver(new DeviceCatalogManager());
        }

        public override void OnSetDeviceFolderPath(string deviceImagePath)
        {
            // Stored in a static property, so the path applies to windows created after this call.
            DeviceCatalogDesignerStartup.DeviceFolderPath = deviceImagePath;
        }
    }
}
