using System.Collections.Generic;

/// <summary>
/// A seeded random source that picks from lists.
/// </summary>
public class SARandom
{
    private readonly System.Random random;

    public SARandom(int seed)
    {
        random = new System.Random(seed);
    }

    /// <summary>
    /// One item of the list, each as likely as the others; the default value when the list is null or empty.
    /// </summary>
    public T PickOne<T>(IList<T> items)
    {
        if (items == null || items.Count == 0)
        {
            return default(T);
        }
        return items[random.Next(items.Count)];
    }
}
