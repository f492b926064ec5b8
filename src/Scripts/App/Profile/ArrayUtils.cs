/*
 * The read methods treat a null array as empty. The ref methods replace the caller's array with a
 * resized or rebuilt one, and removal by item goes through IndexOf.
 */
using System;

/// <summary>
/// Searches and edits plain arrays, as the config and profile data keep their lists.
/// A null array counts as an empty one.
/// </summary>
public static class ArrayUtils
{
    public static T Find<T>(this T[] array, Predicate<T> match)
    {
        return array == null ? default(T) : Array.Find(array, match);
    }

    public static T[] FindAll<T>(T[] array, Predicate<T> match)
    {
        return array == null ? new T[0] : Array.FindAll(array, match);
    }

    public static bool Exists<T>(T[] array, Predicate<T> match)
    {
        return array != null && Array.Exists(array, match);
    }

    public static bool Contains<T>(T[] array, T item)
    {
        return IndexOf(array, item) >= 0;
    }

    public static int IndexOf<T>(T[] array, T item)
    {
        return array == null ? -1 : Array.IndexOf(array, item);
    }

    public static void ForEach<T>(T[] array, Action<T> action)
    {
        if (array != null)
        {
            Array.ForEach(array, action);
        }
    }

    public static void AddToArray<T>(ref T[] array, T item)
    {
        int length = array == null ? 0 : array.Length;
        // Array.Resize creates the array when it is null, so adding to null gives a one-element
        // array.
        Array.Resize(ref array, length + 1);
        array[length] = item;
    }

    public static void RemoveFromArray<T>(ref T[] array, T item)
    {
        // Only the first equal item is removed, and an item that is not there leaves the array
        // unchanged.
        int index = IndexOf(array, item);
        if (index >= 0)
        {
            RemoveIndexFromArray(ref array, index);
        }
    }

    public static void RemoveIndexFromArray<T>(ref T[] array, int index)
    {
        // The index must lie inside the array, and the items after it shift down by one. For
        // example, removing index 1 from [a,b,c] copies a and then c, giving [a,c].
        T[] result = new T[array.Length - 1];
        Array.Copy(array, 0, result, 0, index);
        Array.Copy(array, index + 1, result, index, array.Length - index - 1);
        array = result;
    }
}
