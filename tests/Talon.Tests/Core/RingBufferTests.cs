/*
 * Checks RingBuffer<T>: a fixed capacity that drops the oldest item when full, GetTail reading
 * from the oldest end with optional removal, GetHeadItemAt counting back from the newest, and
 * GetAllItems draining the buffer.
 */
using QuadaLor.Core;
using Xunit;

namespace Talon.Tests.Core
{
    public class RingBufferTests
    {
        [Fact]
        public void Add_WhenFull_DropsTheOldestItem()
        {
            var buffer = new RingBuffer<int>(3);
            for (int i = 1; i <= 5; i++)
                buffer.Add(i);

            // With capacity 3, adding 1 to 5 drops 1 and 2, leaving 3, 4 and 5 oldest first.
            Assert.Equal(3, buffer.Count);
            Assert.Equal(new[] { 3, 4, 5 }, buffer.GetAllItems());
        }

        [Fact]
        public void GetTail_TakesOldestFirst_AndLeavesTheItemWhenAskedTo()
        {
            var buffer = new RingBuffer<int>(4);
            buffer.Add(7);
            buffer.Add(8);

            Assert.Equal(7, buffer.GetTail(removeItem: false));
            Assert.Equal(7, buffer.GetTail());
            Assert.Equal(8, buffer.GetTail());
            // An empty buffer gives default(T) from GetTail (0 for int) rather than throwing.
            Assert.Equal(0, buffer.GetTail());
            Assert.True(buffer.IsEmpty);
        }

        [Fact]
        public void GetHeadItemAt_CountsBackFromTheNewest()
        {
            var buffer = new RingBuffer<int>(3);
            for (int i = 1; i <= 4; i++)
                buffer.Add(i);

            // After 1 to 4 go into capacity 3, index 0 is the newest (4) and index 2 is the oldest
            // kept (2).
            Assert.Equal(new[] { 4, 3, 2 }, new[] { buffer.GetHeadItemAt(0), buffer.GetHeadItemAt(1), buffer.GetHeadItemAt(2) });
        }

        [Fact]
        public void GetAllItems_DrainsTheBuffer_AndThrowsWhenEmpty()
        {
            var buffer = new RingBuffer<string>(2);
            buffer.Add("a");
            buffer.GetAllItems();

            Assert.True(buffer.IsEmpty);
            // A second GetAllItems on the drained buffer throws InvalidOperationException instead
            // of returning an empty result.
            Assert.Throws<System.InvalidOperationException>(() => buffer.GetAllItems());
        }
    }
}
