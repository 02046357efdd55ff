/*
 * Shows a modal device selector window for a library caller and returns the device properties the
 * user chose. A lazily created singleton keeps one static window and the view model behind it.
 * Show builds both only when no window exists, sets the native owner and a title naming the device
 * type, then blocks in ShowDialog. A true dialog result returns the view model's selected
 * properties, and anything else returns null. SelectedTablePath reads the same view model
 * afterwards, which is possible because the view model is kept after the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using DeviceCatalogDesigner.ViewModels;
using DeviceCatalogDesigner.Views;
using dravalix.devices;

namespace DeviceCatalogDesigner
{
    /// <summary>
    /// Startup Window
    /// </summary>
    public class DeviceSelectorDesignerStartup
    {
        private static DeviceSelectorDesignerStartup _instance;
        private static Window _selWindow;

        /// <summary>
        /// Kept after the window closes so SelectedTablePath can still read the last selection; it
        /// is replaced only when Show builds a new window.
        /// </summary>
        private DeviceSelectorDesignerVM vm { get; set; }

        private DeviceSelectorDesignerStartup() { }
        public static DeviceSelectorDesignerStartup Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeviceSelectorDesignerStartup();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Called from API by the library.
        /// </summary>
        public List<Tuple<string, string>> Show(List<DeviceTable> mngDeviceTables, DeviceTable targetTable, string deviceTypeName, bool lockTableChanging, DeviceInfoRequest request, IntPtr ownerHwnd)
        {
            if (_selWindow == null)
            {
                try
                {
                    //Create Viewmodel
                    vm = new DeviceSelectorDesignerVM(mngDeviceTables, targetTable, request);
                    vm.LockTableChanging = lockTableChanging;
                    _selWindow = new DeviceSelectorDesignerView(vm);
                }
                catch (Exception ex)
                {
                    // On failure the window stays null and the check below throws
                    // InvalidOperationException, even if the view model was already assigned.
                    MessageBox.Show(ex.ToString());
                }
            }

            WindowInteropHelper helper = new WindowInteropHelper(_selWindow ?? throw new InvalidOperationException())
            {
                Owner = ownerHwnd
            };

            _selWindow.Title = Properties.Resources.DeviceSelectorDesignerTitle + " - " + deviceTypeName;

            if (!_selWindow.IsActive) _selWindow.Activate();
            // If the window is already visible, null is returned at once instead of waiting for a
            // selection.
            if (!(_selWindow.IsVisible) && vm != null)
            {
                _selWindow.Closed += OnClosing;
                var result = _selWindow.ShowDialog();
                // A null result, meaning the window closed without DialogResult being set, is
                // treated the same as cancel.
                if (result == null || !(bool)result) return null;//cancel button clicked.
                else return vm.SelectedDeviceProperty;
            }

            return null;
        }

        public string SelectedTablePath()
        {
            // Returns an empty string rather than null when no selector has been built yet or no
            // table is selected.
            if (vm == null)
                return "";
            if (vm.SelectedTable == null)
                return "";
            return vm.SelectedTable.ShortPath;
        }

        public void Close()
        {
            _selWindow?.Close();
        }
        public void SetCultureInfo(string culture)
        {
            if (culture!=string.Empty)
                Properties.Resources.Culture = new System.Globalization.CultureInfo(culture);
        }
        private void OnClosing(object sender, EventArgs e)
        {
            // Only the window reference is cleared; vm keeps the finished selection.
            _selWindow = null;
        }
    }
}
