/*
 * Wraps a List<T> behind one ReaderWriterLockSlim so several threads can share it. Count, the
 * indexer and GetRange take the read lock and can run together. Every other member takes the write
 * lock and runs alone, Find included. Each call holds the lock only while it runs, so a Count read
 * and a later indexer call can see different contents if another thread writes in between.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace QuadaLor.Core
{
    public class ConcurrentList<T>
    {
        /// <summary>
        /// The lock is created with the default no-recursion policy, so a predicate passed to Find
        /// or RemoveAll must not call back into this list on the same thread, or the lock throws.
        /// </summary>
        private readonly ReaderWriterLockSlim rwl = new ReaderWriterLockSlim();
        private readonly List<T> innerList = new List<T>();

        public void Add(T item)
        {
            rwl.EnterWriteLock();
            innerList.Add(item);
            rwl.ExitWriteLock();
        }

        public T Find(Func<T, bool> predicate)
        {
            T returningItem = default(T);
            rwl.EnterWriteLock();
            try
            {
                // Returns the first match, or default(T) when nothing matches or the list is
                // empty.
                returningItem = innerList.FirstOrDefault(o => predicate(o));
            }
            finally
            {
                rwl.ExitWriteLock();
            }
            return returningItem;
        }

        public List<T> GetRange(int startIndex, int count)
        {
            rwl.EnterReadLock();
            try
            {
                // List.GetRange returns a new list of the items, so the caller can keep using it
                // after the read lock is released; a bad index or count throws.
                return innerList.GetRange(startIndex, count);
            }
            finally
            {
                rwl.ExitReadLock();
            }
        }

        public void RemoveAt(int index)
        {
            rwl.EnterWriteLock();
            try
            {
                innerList.RemoveAt(index);
            }
            finally
            {
                rwl.ExitWriteLock();
            }
        }

        public void RemoveRange(int index, int count)
        {
            rwl.EnterWriteLock();
            try
            {
                innerList.RemoveRange(index, count);
            }
            finally
            {
                rwl.ExitWriteLock();
            }
        }

        public void RemoveAll(Predicate<T> func)
        {
            rwl.EnterWriteLock();
            try
            {
                innerList.RemoveAll(func);
            }
            finally
            {
                rwl.ExitWriteLock();
            }
        }

        public int Count
        {
            get
            {
                rwl.EnterReadLock();
                int returnValue = innerList.Count;
                rwl.ExitReadLock();
                return returnValue;
            }
        }

        public T this[int index]
        {
            get
            {
                rwl.EnterReadLock();
                try
                {
                    return innerList[index];
                }
                finally
                {
                    rwl.ExitReadLock();
                }
            }
        }

        public void Clear()
        {
            rwl.EnterWriteLock();
            innerList.Clear();
            rwl.ExitWriteLock();
        }

        public void InsertRange(int index, List<T> items)
        {
            rwl.EnterWriteLock();
            try
            {
                innerList.InsertRange(index, items);
            }
            finally
            {
                rwl.ExitWriteLock();
            }
        }

        public void AddRange(List<T> items)
        {
            rwl.EnterWriteLock();
            innerList.AddRange(items);
            rwl.ExitWriteLock();
        }
    }
}
