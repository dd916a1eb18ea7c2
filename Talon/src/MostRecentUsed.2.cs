using System.Collections.Generic;
using System.Linq;

namespace Talon;

/// <summary>
/// List kept in most-recent-first order when items are added with first set; it is capped at the
/// size given to the constructor.
/// </summary>
public class MostRecentUsed<T>
{
    private readonly List<T> InnerList = [];
    private readonly int MaximumSize = 4;

    // Must create with a maximum size.
    public MostRecentUsed(int size) =>
        MaximumSize = size;

    // Gets the total count.
    public int Count =>
        InnerList.Count;

    // Gets an element at a specified index.
    public T this[int index] =>
        InnerList[index];

    // Adds an item to the MRU list and ensures that no more than
    // the maximum is kept.
    public void AddItem(T item, bool first)
    {
        // Inserting at the front makes the new item the most recent; appending at the end is meant
        // for loading items that are already ordered.
        if (first)
        {
            InnerList.Insert(0, item);
        }
        else
        {
            InnerList.Add(item);
        }

        // Delete the item if too many are in the list.
        if (Count > MaximumSize)
        {
            // Only one item is added per call, so dropping the last one brings the count back to
            // the maximum.
            InnerList.RemoveAt(Count - 1);
        }
    }

    // Checks whether an item is in the MRU list.
    public bool Contains(T item) =>
        InnerList.Any(o => o.Equals(item));

    // Returns a generic list of all items
    public List<T> GetAll() =>
        new(InnerList);

    // Removes an item from the list.
    public void Remove(T item) =>
        InnerList.Remove(item);
}
