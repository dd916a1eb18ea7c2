using System;
using System.Collections.Generic;
using System.Linq;

namespace Talon
{
    /// <summary>
    /// Bounded list of items. Inserting with first set keeps the most recent item at index 0.
    /// </summary>
    public class MostRecentUsed<T>
    {
        private readonly List<T> InnerList = new List<T>();

        /// <summary>
        /// The constructor always overwrites this.
        /// </summary>
        private readonly int MaximumSize = 4;

        /// <summary>
        /// Constructor, also specifies the maximum size
        /// </summary>
        /// <param name="size"></param>
        public MostRecentUsed(int size)
        {
            MaximumSize = size;
        }

        /// <summary>
        /// The number of items
        /// </summary>
        public int Count
        {
            get { return InnerList.Count; }
        }

        /// <summary>
        /// Fetch a single item
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public T this[int index]
        {
            get { return InnerList[index]; }
        }

        /// <summary>
        /// Adds an item to the end of the list or at the beginning
        /// </summary>
        /// <param name="item"></param>
        /// <param name="first">Determines if the item is added first or last in the list</param>
        public void AddItem(T item, bool first)
        {
            if (first)
            {
                // Any position the caller picks is allowed; duplicates are not checked here.
                InnerList.Insert(0, item);
            }
            else
            {

                InnerList.Add(item);
            }

            // remove too old entries
            if (Count > MaximumSize)
            {
                InnerList.RemoveAt(Count - 1);
            }
        }

        /// <summary>
        /// Checks if a certain item is in the list
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(T item)
        {
            // Compares with T.Equals, so types that override it match by value.
            return InnerList.Any(o => o.Equals(item));
        }

        /// <summary>
        /// Returns all items
        /// </summary>
        /// <returns>A list with all items</returns>
        /// <remarks>This returns copies of the items in order of most recent used first</remarks>
        public List<T> GetAll()
        {
            // A new list, so callers can change it without touching this one. Reference-type items
            // are shared, not cloned.
            return new List<T>(InnerList);
        }

        /// <summary>
        /// Removes an item from the list
        /// </summary>
        /// <param name="item"></param>
        public void Remove(T item)
        {
            // Removes only the first match; does nothing when the item is absent.
            InnerList.Remove(item);
        }
    }
}
