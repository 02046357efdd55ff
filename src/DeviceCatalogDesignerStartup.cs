/*
 * Hosts a single catalog designer window for a library caller that supplies device types, a
 * project name and a native owner window handle. A lazily created singleton works on one static
 * window reference. Show builds the window and its view model only when none exists, then sets the
 * native owner and title and opens the window with ShowDialog. The Closed handler clears the
 * reference, so the next Show builds a fresh window from the device types it is given.
 * SetCultureInfo changes resource lookups, so it affects titles built after the call.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using DeviceCatalogDesigner.ViewModels;
using DeviceCatalogDesigner.Views;
using DeviceCatalogDesigner.Helpers.Windows;
using DeviceCatalogDesigner.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using dravalix.devices;

namespace DeviceCatalogDesigner
{
    /// <summary>
    /// Startup Window
    /// </summary>
    public class DeviceCatalogDesignerStartup
    {
        private static DeviceCatalogDesignerStartup _instance;
        /// <summary>
        /// Null means no window exists and the next Show must create one.
        /// </summary>
        private static Window _insWindow;
        private DeviceCatalogDesignerStartup() { }
        public static DeviceCatalogDesignerStartup Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeviceCatalogDesignerStartup();
                }
                return _instance;
            }
        }

        public static string DeviceFolderPath { get; set; }

        /// <summary>
        /// Called from API by the library.
        /// </summary>
        public void Show(List<DeviceType> mngDeviceTypes, String projName, IntPtr ownerHwnd)
        {
            // An existing window is reused with its old view model; new device types take effect
            // only after it has closed.
            if (_insWindow == null)
            {
                try
                {
                    //Create Viewmodel
                    _insWindow = new DeviceCatalogDesignerView(new DeviceCatalogDesignerVM(mngDeviceTypes));
                }
                catch (Exception ex)
                {
                    // If construction fails, the error is shown and _insWindow stays null, so the
                    // check below throws InvalidOperationException.
                    MessageBox.Show(ex.ToString());
                }
            }

            // Setting Owner ties this WPF window to the native caller window passed in as a
            // handle.
            WindowInteropHelper helper = new WindowInteropHelper(_insWindow ?? throw new InvalidOperationException())
            {
                Owner = ownerHwnd
            };

            _insWindow.Title = Resources.DeviceCatalogDesignerTitle + " - " + projName;

            if (!_insWindow.IsActive) _insWindow.Activate();
            // When the window is already visible, Show only updates owner and title and returns
            // without blocking.
            if (!_insWindow.IsVisible)
            {
                _insWindow.Closed += OnClosing;
                _insWindow.ShowDialog();
            }
        }

        public void Close()
        {
            _insWindow?.Close();
        }

        public void SetCultureInfo(string culture)
        {
            // An empty string keeps the current resource culture.
            if (culture!=string.Empty)
                Resources.Culture = new System.Globalization.CultureInfo(culture);
        }

        private void OnClosing(object sender, EventArgs e)
        {
            // Clearing the reference makes the next Show build a new window and view model.
            _insWindow = null;
        }
    }
}
