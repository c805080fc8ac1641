/*
 * xUnit tests for two helpers: keys from Tools.Key.MakeKey must order bound book entries by
 * receipt date in a SortedList, and a file from TempFileManager.Create must vanish once its owner
 * object is collected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace FIRE.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void BoundBookKeysSortInDateOrder()
        {
            BoundBookEntry march = new BoundBookEntry { Receipt = new bbReceipt { Date = new DateTime(2024, 3, 5) } };
            BoundBookEntry october = new BoundBookEntry { Receipt = new bbReceipt { Date = new DateTime(2024, 10, 1) } };
            SortedList<string, BoundBookEntry> entries = new SortedList<string, BoundBookEntry>();
            // October is added before March, so the ascending order checked below comes from the
            // keys rather than from insertion order.
            entries.Add(Tools.Key.MakeKey(october, entries), october);
            entries.Add(Tools.Key.MakeKey(march, entries), march);
            Assert.Equal(new[] { march.Receipt.Date, october.Receipt.Date }, entries.Values.Select(e => e.Receipt.Date));
        }

        [Fact]
        public void ATempFileIsDeletedOnceItsOwnerIsGone()
        {
            Tools.Pathing._InstallingPath = Helpers.BinDirectory;
            TempFileManager manager = new TempFileManager();
            string first = NewTempFile(manager);
            // Two files from one manager must get distinct paths.
            Assert.NotEqual(first, NewTempFile(manager));
            DateTime end = DateTime.Now.AddSeconds(45);
            // Deletion follows collection rather than happening at once, so this polls with
            // GC.Collect every half second for up to 45 seconds.
            while (File.Exists(first) && DateTime.Now < end)
            {
                GC.Collect();
                Thread.Sleep(500);
            }
            Assert.False(File.Exists(first));
        }

        private static string NewTempFile(TempFileManager manager)
        {
            // Nothing else references this owner object, so it becomes collectable as soon as
            // Create returns.
            string path = manager.Create(new object());
            File.WriteAllText(path, "temp");
            return path;
        }
    }
}
