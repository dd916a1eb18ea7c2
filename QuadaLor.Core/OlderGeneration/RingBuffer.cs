/*
 * A fixed-capacity ring of T that hands out items oldest first, guarded by one lock. Once the ring
 * is full, each new item overwrites the oldest one and logs a warning. With out-of-order handling
 * on, items carry consecutive order indexes starting at 0. Early items wait in a dictionary, and
 * SkipItem marks indexes that may be passed over. When the expected index arrives or is skipped,
 * MoveOutOfOrderItemsToBuffer drains every waiting entry that has become consecutive. Consumers
 * take items one at a time with GetHeadAndAdvanceToNext or all at once with GetAllItems.
 */
using System;
using System.Collections.Generic;

namespace QuadaLor.Core
{
    public class RingBuffer<T>
    {
        /// <summary>
        /// head is the slot of the newest item, tail is the slot of the oldest, and CurrentLength
        /// is the count between them. Each method that changes them does so under lockObject.
        /// </summary>
        private readonly T[] buffer;

        private readonly int bufferLength;

        /// <summary>
        /// This is null unless useOutOfOrderHandling is set; it maps an early order index to its
        /// item.
        /// </summary>
        private readonly Dictionary<int, T> outOfOrderBuffer;

        private int head;

        public int tail;

        private int CurrentLength;

        /// <summary>
        /// Counts waiting items plus pending skips; the drain runs only while this is above zero.
        /// </summary>
        private int lengthOutOfOrder;

        private readonly object lockObject = new object();

        public int lastSkippedOrderIndex = -1;

        /// <summary>
        /// The highest order index placed in the ring or passed over; -1 means index 0 is expected
        /// next.
        /// </summary>
        private int lastHandledPacket = -1;

        private readonly HashSet<int> skippedItemOrderIndexes = new HashSet<int>();

        /// <summary>
        /// length must be at least 1, because NextPosition takes positions modulo it. head starts
        /// one before slot 0, so the first write lands on slot 0.
        /// </summary>
        public RingBuffer(int length, bool useOutOfOrderHandling)
        {
            this.buffer = new T[length];
            this.bufferLength = length;

            if (useOutOfOrderHandling)
            {
                this.outOfOrderBuffer = new Dictionary<int, T>();
            }

            this.head = length - 1;
        }

        public bool IsEmpty
        {
            get { return this.CurrentLength == 0; }
        }

        public bool IsFull
        {
            get { return this.CurrentLength == this.bufferLength; }
        }

        public int BufferLength
        {
            get { return this.bufferLength; }
        }

        /// <summary>
        ///     The add method adds items in same order it receives them.
        /// </summary>
        public void Add(T o)
        {
            lock (this.lockObject)
            {
                this.head = this.NextPosition(this.head);
                this.buffer[this.head] = o;

                // The count is checked before it is incremented. At capacity, the new item has
                // just overwritten the oldest slot, so tail moves on. For example, with length 3
                // holding a, b, c, adding d overwrites a and leaves b, c, d.
                if (this.IsFull)
                {
                    this.tail = this.NextPosition(this.tail);
                    Logger.WriteLog(LogLevelEnum.Warning,
                        $"Buffer entry not processed for buffer type {o.GetType().ToString()}");
                }
                else
                {
                    this.CurrentLength++;
                }
            }
        }

        /// <summary>
        ///     The add method that supports out-of-order items.
        /// </summary>
        public bool Add(T o, int orderIndex)
        {
            // Needs an instance built with useOutOfOrderHandling, because this method uses
            // outOfOrderBuffer. It returns true only when the item goes straight into the ring.
            lock (this.lockObject)
            {
                // An item already handled or already waiting is not stored again.
                if (orderIndex <= this.lastHandledPacket || this.outOfOrderBuffer.ContainsKey(orderIndex))
                {
                    return false;
                }

                // If received item is out of order.
                if (orderIndex != this.lastHandledPacket + 1)
                {
                    // The item is parked, not lost. For example, with lastHandledPacket at 2,
                    // index 5 waits here and false is returned.
                    this.outOfOrderBuffer.Add(orderIndex, o);
                    this.lengthOutOfOrder++;

                    return false;
                }

                // else if received item is in order.
                this.head = this.NextPosition(this.head);
                this.buffer[this.head] = o;

                if (this.IsFull)
                {
                    this.tail = this.NextPosition(this.tail);
                    Logger.WriteLog(LogLevelEnum.Warning,
                        $"Buffer entry not processed for buffer type {o.GetType().ToString()}");
                }
                else
                {
                    this.CurrentLength++;
                }

                this.lastHandledPacket = orderIndex;

                if (this.lengthOutOfOrder > 0)
                {
                    this.MoveOutOfOrderItemsToBuffer();
                }

                return true;
            }
        }

        private void MoveOutOfOrderItemsToBuffer()
        {
            // Callers hold lockObject. Example: lastHandledPacket is 2 with 4 and 5 waiting.
            // Adding 3 puts 3 in the ring, then this moves 4 and 5 in and stops at 6, leaving
            // lastHandledPacket at 5.
            int indexThatShallComeNext = this.lastHandledPacket + 1;
            while (true)
            {
                // A skipped index writes nothing but still counts as passed; its set entry stays
                // until Clear.
                if (this.skippedItemOrderIndexes.Contains(indexThatShallComeNext))
                {
                    this.lengthOutOfOrder--;
                }
                else
                {
                    if (!this.outOfOrderBuffer.ContainsKey(indexThatShallComeNext))
                    {
                        break;
                    }

                    if (this.IsFull)
                    {
                        this.tail = this.NextPosition(this.tail);
                        Logger.WriteLog(LogLevelEnum.Warning,
                            $"Buffer entry not processed when moving out of order items for buffer type {this.outOfOrderBuffer[indexThatShallComeNext].GetType().ToString()}");
                    }
                    else
                    {
                        this.CurrentLength++;
                    }

                    this.head = this.NextPosition(this.head);
                    this.buffer[this.head] = this.outOfOrderBuffer[indexThatShallComeNext];
                    this.outOfOrderBuffer.Remove(indexThatShallComeNext);
                    this.lengthOutOfOrder--;
                }

                this.lastHandledPacket = indexThatShallComeNext;
                indexThatShallComeNext++;
            }
        }

        public bool SkipItem(int orderIndex)
        {
            lock (this.lockObject)
            {
                this.lastSkippedOrderIndex = orderIndex;

                // If received item is out of order.
                if (orderIndex != this.lastHandledPacket + 1)
                {
                    // The skip is recorded so a later drain passes over it. For example, with
                    // lastHandledPacket at 3, SkipItem(5) is stored, and a later Add of 4 drains
                    // past 5.
                    this.skippedItemOrderIndexes.Add(orderIndex);
                    this.lengthOutOfOrder++;

                    return false;
                }

                // else if received item is in order.
                this.lastHandledPacket = orderIndex;

                // Returns true only when this in-order skip releases waiting entries. Otherwise
                // the method returns false, even though the index was consumed.
                if (this.lengthOutOfOrder > 0)
                {
                    this.MoveOutOfOrderItemsToBuffer();

                    return true;
                }
            }

            return false;
        }

        public void Clear()
        {
            lock (this.lockObject)
            {
                // Restores the constructor state, but lastSkippedOrderIndex keeps its value.
                this.skippedItemOrderIndexes.Clear();
                this.lengthOutOfOrder = 0;
                this.head = this.bufferLength - 1;
                this.tail = 0;
                this.CurrentLength = 0;
                this.lastHandledPacket = -1;

                if (this.outOfOrderBuffer != null)
                {
                    this.outOfOrderBuffer.Clear();
                }
            }
        }

        /// <summary>
        ///     The get all method gets all buffer entries and returns them in order they where added. The oldest entry is at 0
        ///     index.
        /// </summary>
        public T[] GetAllItems()
        {
            lock (this.lockObject)
            {
                if (this.IsEmpty)
                {
                    throw new InvalidOperationException("Buffer empty");
                }

                var returnValue = new T[this.CurrentLength];

                // Example of the wrapped case: with length 5, tail 3, head 1 and 4 items, slots
                // 3–4 are copied first, then slots 0–1.
                if (this.head >= this.tail)
                {
                    Array.Copy(this.buffer, this.tail, returnValue, 0, this.CurrentLength);
                }
                else
                {
                    Array.Copy(this.buffer, this.tail, returnValue, 0, this.bufferLength - this.tail);
                    Array.Copy(this.buffer, 0, returnValue, this.bufferLength - this.tail,
                        this.CurrentLength - (this.bufferLength - this.tail));
                }

                // Empties the ring without clearing the slots. tail goes one past head, so the
                // next Add writes at tail.
                this.CurrentLength = 0;
                this.tail = this.NextPosition(this.head);

                return returnValue;
            }
        }

        /// <summary>
        ///     Gets the next item in ring buffer chronogical order.
        /// </summary>
        public T GetHeadAndAdvanceToNext()
        {
            lock (this.lockObject)
            {
                if (this.IsEmpty)
                {
                    throw new InvalidOperationException("Buffer empty");
                }

                // Returns the oldest item, which sits at tail; the slot keeps its reference until
                // it is overwritten.
                T returnValue = this.buffer[this.tail];
                this.tail = this.NextPosition(this.tail);

                this.CurrentLength--;

                return returnValue;
            }
        }

        private int Mod(int x, int m)
        {
            // Keeps the result non-negative even though C# % can return a negative value; for
            // example, Mod(-1, 5) is 4.
            return ((x % m) + m) % m;
        }

        private int NextPosition(int pos)
        {
            return this.Mod(pos + 1, this.bufferLength);
        }
    }
}
