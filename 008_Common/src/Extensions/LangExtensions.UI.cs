using System.Collections.ObjectModel;

namespace Common.Extensions;

/// <summary>
/// Helpers the UI part (005) calls on files, lists and texts.
/// </summary>
public static partial class LangExtensions
{
    public static bool IsImage(this FileInfo file)
    {
        return file.Extension.IsImage();
    }

    public static bool IsSupportVideo(this FileInfo file)
    {
        return file.Extension.IsSupportVideo();
    }

    public static bool IsVideo(this FileInfo file)
    {
        return file.Extension.IsSupportVideo();
    }

    public static bool IsPkgFile(this FileInfo file)
    {
        return string.Equals(file.Extension, ".pkg", StringComparison.OrdinalIgnoreCase);
    }

    public static string GetNameWithoutExtension(this FileInfo file)
    {
        return Path.GetFileNameWithoutExtension(file.Name);
    }

    public static void RemoveLast<T>(this ObservableCollection<T> collection)
    {
        if (collection.Count > 0)
        {
            collection.RemoveAt(collection.Count - 1);
        }
    }

    /// <summary>
    /// Moves the item to the index; an item not in the list is inserted there when addIfMissing.
    /// </summary>
    public static void MoveItem<T>(this ObservableCollection<T> collection, T item, int index, bool addIfMissing)
    {
        var current = collection.IndexOf(item);
        if (current >= 0)
        {
            collection.Move(current, index);
        }
        else if (addIfMissing)
        {
            collection.Insert(index, item);
        }
    }

    public static IEnumerable<(T item, int index)> WithIndex<T>(this IEnumerable<T> source)
    {
        return source.Select((item, index) => (item, index));
    }

    /// <summary>
    /// Hides the middle of a phone number, keeping the first three and last four digits
    /// ("138****5678"); shorter texts are returned unchanged.
    /// </summary>
    public static string ConfusePhoneNumber(this string phone)
    {
        if (phone == null || phone.Length < 8)
        {
            return phone;
        }
        return phone.Substring(0, 3) + new string('*', phone.Length - 7) + phone.Substring(phone.Length - 4);
    }

    public static string NullOrEmptyDefault(this string value, string def)
    {
        return string.IsNullOrEmpty(value) ? def : value;
    }
}
