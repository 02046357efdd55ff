using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace DeviceCatalogDesigner.Helpers.Collection;

/// <summary>
/// ObservableCollection, сортируемая на месте: элементы переставляются через Move.
/// </summary>
public class SortableObservableCollection<T> : ObservableCollection<T>
{
    public void Sort<TKey>(Func<T, TKey> keySelector)
    {
        var sorted = this.OrderBy(keySelector).ToList();
        for (var i = 0; i < sorted.Count; i++)
        {
            Move(IndexOf(sorted[i]), i);
        }
    }
}
