/*
 * DataGrid helpers. GetCell finds a row's cells presenter by a depth-first walk of the visual tree
 * and returns the cell container at a column index. CustomDataGrid raises a bubbling Sorted routed
 * event from OnSorting.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DeviceCatalogDesigner.Helpers.DataGrid;

public static class DataGridExtension
{
    /// <summary>
    /// Ячейка строки в колонке с данным индексом, or null when it has no container.
    /// </summary>
    public static DataGridCell GetCell(this System.Windows.Controls.DataGrid grid, DataGridRow row, int column)
    {
        var presenter = FindVisualChild<DataGridCellsPresenter>(row);
        // When the row has no presenter yet, its item is scrolled into view and the search is
        // repeated once. If there is still no presenter, the result is null.
        if (presenter == null)
        {
            grid.ScrollIntoView(row.Item);
            presenter = FindVisualChild<DataGridCellsPresenter>(row);
        }
        return presenter?.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
    }

    /// <summary>
    /// Pre-order search: each child is tested before its own descendants, and the first match in
    /// child order wins.
    /// </summary>
    private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
    {
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T found)
                return found;
            if (FindVisualChild<T>(child) is { } descendant)
                return descendant;
        }
        return null;
    }
}

/// <summary>
/// DataGrid, который после каждой сортировки поднимает маршрутизируемое событие Sorted.
/// </summary>
public class CustomDataGrid : System.Windows.Controls.DataGrid
{
    public static readonly RoutedEvent SortedEvent = EventManager.RegisterRoutedEvent(
        nameof(Sorted), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomDataGrid));

    public event RoutedEventHandler Sorted
    {
        add => AddHandler(SortedEvent, value);
        remove => RemoveHandler(SortedEvent, value);
    }

    protected override void OnSorting(DataGridSortingEventArgs eventArgs)
    {
        base.OnSorting(eventArgs);
        // Raised after base.OnSorting, so the grid's default sort has already run. It is raised
        // even when a Sorting handler marked the event handled.
        RaiseEvent(new RoutedEventArgs(SortedEvent, this));
    }
}
