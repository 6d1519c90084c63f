using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Common.Extensions;

/// <summary>
/// Extension methods the view models call (in the namespace their files import). The file
/// tests go through the suffix rules of LangExtensions.
/// </summary>
internal static class ViewModelExtensions
{
    public static bool IsImage(this FileInfo file) => file.Extension.IsImage();

    public static bool IsSupportVideo(this FileInfo file) => file.Extension.IsSupportVideo();

    /// <summary>Each item with its position: <c>foreach (var (item, index) in list.WithIndex())</c>.</summary>
    public static IEnumerable<(T item, int index)> WithIndex<T>(this IEnumerable<T> source)
        => source.Select((item, index) => (item, index));

    public static void RemoveLast<T>(this IList<T> list)
    {
        if (list.Count > 0) list.RemoveAt(list.Count - 1);
    }

    /// <summary>
    /// Moves the item to <paramref name="index"/>; an item not in the list is inserted there when
    /// <paramref name="addIfMissing"/> is set.
    /// </summary>
    public static void MoveItem<T>(this ObservableCollection<T> collection, T item, int index, bool addIfMissing)
    {
        var current = collection.IndexOf(item);
        if (current >= 0)
        {
            if (current != index) collection.Move(current, index);
        }
        else if (addIfMissing)
        {
            collection.Insert(index, item);
        }
    }
}
