/*
 * Tests the most-recent project list and its entries. The list, created with a size, keeps the
 * newest item first and drops the oldest beyond that size. An entry written with SerializeToString
 * reads back through the string constructor, and a string holding only a directory still yields a
 * name and a use date.
 */
using System;
using Xunit;

namespace Talon.Tests.App
{
    /// <summary>
    /// Open / continue a project: the most-recent list and its entries as the settings keep them.
    /// </summary>
    public class ProjectListTests
    {
        [Fact]
        public void RecentList_PutsTheNewestFirstAndDropsTheOldestBeyondItsSize()
        {
            // With size 2, the three adds give A, then B A, then C B, so A is pushed out.
            var list = new MostRecentUsed<MostRecentProject>(2);
            var first = new MostRecentProject("A", "/p/A");
            var second = new MostRecentProject("B", "/p/B");
            var third = new MostRecentProject("C", "/p/C");

            list.AddItem(first, true);
            list.AddItem(second, true);
            list.AddItem(third, true);

            Assert.Equal(2, list.Count);
            Assert.Same(third, list[0]);
            Assert.Same(second, list[1]);
            Assert.False(list.Contains(first));
        }

        [Fact]
        public void RecentEntry_IsReadBackFromItsText_AndAnOldDirectoryOnlyEntryGetsItsName()
        {
            // A fixed time rather than now, so equality after the round trip checks the stored
            // value itself.
            var entry = new MostRecentProject("Bridge", "/data/Bridge") { UsedWhen = new DateTime(2024, 5, 6, 7, 8, 9) };

            var read = new MostRecentProject(entry.SerializeToString());

            Assert.Equal("Bridge", read.ProjectName);
            Assert.Equal("/data/Bridge", read.ProjectDirectory);
            Assert.Equal(entry.UsedWhen, read.UsedWhen);

            // The old form carries only a directory: the name comes from ProjectInfo's directory
            // rule, and the date falls back to today.
            var old = new MostRecentProject("/data/Road");
            Assert.Equal("/data/Road", old.ProjectDirectory);
            Assert.Equal(global::RaptorData.ProjectInfo.GetProjectNameFromDirectoryName("/data/Road"), old.ProjectName);
            Assert.Equal(DateTime.Today, old.UsedWhen);
        }
    }
}
