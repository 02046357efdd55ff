using System.Windows.Forms;

namespace DeviceCatalogDesigner.Helpers.Windows;

public static class FolderBrowserWnd
{
    /// <summary>
    /// Диалог выбора папки. Returns the chosen folder, or null when cancelled.
    /// </summary>
    public static string Show(string selectedPath, string description, bool showNewFolderButton)
    {
        using var dialog = new FolderBrowserDialog
        {
            SelectedPath = selectedPath ?? "",
            Description = description ?? "",
            ShowNewFolderButton = showNewFolderButton
        };
        return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : null;
    }
}
