/*
 * Wraps a List<T> so threads can share it. Add, AddRange, InsertRange and Clear take the write
 * lock for exclusive access. The indexer and GetRange take the read lock, so several readers can
 * run at once.
 */
using System.Collections.Generic;
using System.Threading;

namespace QuadaLor.Core
{
    public class ConcurrentList<T>
    {
        /// <summary>
        /// It is created with the default no-recursion policy, so a thread that already holds this
        /// lock and tries to enter it again gets a LockRecursionException.
        /// </summary>
        private readonly ReaderWriterLockSlim rwl = new ReaderWriterLockSlim();
        private List<T> innerList = new List<T>();

        public void Add(T item)
        {
            rwl.EnterWriteLock();
            this.innerList.Add(item);
            rwl.ExitWriteLock();
        }

        /// <summary>
        /// List&lt;T&gt;.GetRange returns a new shallow-copy list, so the caller can keep using the
        /// result after the read lock is released. Bad arguments throw, and the finally block still
        /// releases the lock.
        /// </summary>
        public List<T> GetRange(int startIndex, int count)
        {
            rwl.EnterReadLock();
            try
            {
                return innerList.GetRange(startIndex, count);
            }
            finally
            {
                rwl.ExitReadLock();
            }
        }

        public void RemoveRange(int index, int count)
        {
        }

        public int Count
        {
            get { return innerList.Count; }
        }

        public T this[int index]
        {
            get
            {
                rwl.EnterReadLock();
                T item;
                try
                {
                    // An out-of-range index throws ArgumentOutOfRangeException here, and the
                    // finally block still releases the read lock.
                    item = this.innerList[index];
                }
                finally
                {
                    rwl.ExitReadLock();
                }

                return item;
            }
        }

        public void Clear()
        {
            rwl.EnterWriteLock();
            this.innerList.Clear();
            rwl.ExitWriteLock();
        }

        public void InsertRange(int index, List<T> items)
        {
            rwl.EnterWriteLock();
            try
            {
                this.innerList.InsertRange(index, items);
            }
            finally
            {
                rwl.ExitWriteLock();
            }
        }

        public void AddRange(List<T> items)
        {
            rwl.EnterWriteLock();
            this.innerList.AddRange(items);
            rwl.ExitWriteLock();
        }
    }
}
