/*
 * Fixed-size circular buffer guarded by a lock, where head is the newest slot and tail the oldest.
 * Add overwrites the oldest item once the buffer is full, GetTail takes from the old end, and
 * GetAllItems drains everything in oldest-to-newest order.
 */
using System;

namespace QuadaLor.Core
{
    public class RingBuffer<T>
    {
        private readonly T[] buffer;
        private readonly int bufferLength;
        public int Count;
        private int head;
        private int tail;

        private int lengthOutOfOrder;
        private int lastHandledPacket = -1;

        readonly object lockObject = new object();
        public RingBuffer(int length)
        {
            buffer = new T[length];
            bufferLength = length;
            // To make the index of the BufferAdd happen at 0 first
            head = length - 1;
        }
        public bool IsEmpty => Count == 0;
        public bool IsFull => Count == bufferLength;
        public int BufferLength => bufferLength;
        /// <summary>
        /// Advances head before writing. When the buffer is already full, the oldest item is
        /// overwritten and tail moves on, so Count stays at capacity. Example with length 4 and
        /// items a to e: after d, head is 3 and tail is 0; e goes into slot 0 and tail moves to 1,
        /// leaving b, c, d, e.
        /// </summary>
        public void Add(T o)
        {
            lock (lockObject)
            {
                head = NextPosition(head);
                buffer[head] = o;
                if (IsFull)
                {
                    tail = NextPosition(tail);
                }
                else
                {
                    Count++;
                }
            }
        }
        public void Clear()
        {
            lock (lockObject)
            {
                head = bufferLength - 1;
                tail = 0;
                Count = 0;
                lastHandledPacket = -1;
            }
        }
        /// <summary>
        /// Throws when the buffer is empty. It copies in one block when the items do not wrap,
        /// otherwise in two blocks (tail to the array end, then from slot 0). It then empties the
        /// buffer by setting tail just past head, where the next Add will write.
        /// </summary>
        public T[] GetAllItems()
        {
            T[] items;
            lock (lockObject)
            {
                if (IsEmpty)
                {
                    throw new InvalidOperationException("Buffer empty");
                }

                items = new T[Count];
                if (head >= tail)
                {
                    Array.Copy(buffer, tail, items, 0, Count);
                }
                else
                {
                    Array.Copy(buffer, tail, items, 0, bufferLength - tail);
                    Array.Copy(buffer, 0, items, bufferLength - tail, Count - (bufferLength - tail));
                }

                Count = 0;
                tail = NextPosition(head);
            }
            return items;
        }
        public T GetLatest()
        {
            lock (lockObject)
            {
                if (IsEmpty)
                {
                    return default;
                }

                return buffer[head];
            }
        }

        /// <summary>
        /// Index 0 is the newest item, 1 the one before it, and so on; Mod wraps negative
        /// positions, so with length 4, head 0 and index 1 the result is slot 3.
        /// </summary>
        public T GetHeadItemAt(int relativeIndex)
        {
            return buffer[Mod(head - relativeIndex, bufferLength)];
        }
        /// <summary>
        /// With removeItem false this only peeks; an empty buffer returns default(T) either way.
        /// </summary>
        public T GetTail(bool removeItem = true)
        {
            T item;
            lock (lockObject)
            {
                if (IsEmpty)
                {
                    return default;
                }

                item = buffer[tail];
                if (removeItem)
                {
                    tail = NextPosition(tail);
                    Count--;
                }
            }
            return item;
        }

        /// <summary>
        /// Always non-negative for a positive m: Mod(-1, 4) is (-1 + 4) % 4 = 3.
        /// </summary>
        private int Mod(int x, int m)
        {
            return (x % m + m) % m;
        }
        private int NextPosition(int pos)
        {
            return Mod(pos + 1, bufferLength);
        }
    }
}
