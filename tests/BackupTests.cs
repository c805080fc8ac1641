/*
 * Tests the storage's backup, restore and clone on one small data set. The backup test writes a
 * file, restores it into a new empty storage and checks that the rows, audits, picture, owner data
 * and permit all come back. The refusal test feeds Restore a plain text file and then a backup
 * with one damaged line, and checks that neither changes the storage. The clone test puts NULLs
 * into some columns and copies every table into a second Access file. StorageWithData depends on
 * Helpers.NewAccessStorage resetting the global storage, and Helpers.Answer answers each dialog
 * and returns its title.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FIRETypes;
using Xunit;

namespace FIRE.Tests
{
    public class BackupTests
    {
        /// <summary>
        /// Stores one licence, one permit and one bound book entry with a picture, a changed
        /// description and a disposition, plus owner data, in a new empty storage.
        /// </summary>
        private static Storage_Data StorageWithData()
        {
            Storage_Data s = Helpers.NewAccessStorage();
            s.fflNew("03", new DateTime(2030, 1, 1), "1-23-456", "Dealer", "1 Main St", "PO Box 1", Helpers.Picture(System.Drawing.Color.Red));
            // LastIDStored is static, so the licence's ID has to be read before the next store
            // call replaces it.
            RowID ffl = Storage_Data.LastIDStored;
            s.pNew(new Permit(new DateTime(2021, 2, 3), new DateTime(2026, 2, 3), "TX", "P-1", null));
            // The seller text holds a quote and a newline, which the backup file must carry
            // through the round trip.
            s.bbNew(new bbDescription { Model = "M1", Serial = "A1", Type = "1" }, new bbReceipt { Date = new DateTime(2020, 1, 2), FFLId = ffl, NameAddrLicNo = "Seller 'Bob'\nAustin TX" });
            RowID entry = Storage_Data.LastIDStored;
            s.bbAddPicture(entry, Helpers.Picture(System.Drawing.Color.Green));
            // This update, with the reason "fix", is what later gives the entry two audit rows and
            // the model "M1 Carbine".
            s.bbUpdate(entry, new bbDescription { Model = "M1 Carbine", Serial = "A1", Type = "1" }, new bbReceipt { Date = new DateTime(2020, 1, 2), FFLId = ffl },
                       new bbDisposition { Type = RecipientType.Types.Licensed, Date = new DateTime(2022, 3, 4), NameAddrLicNo = "Shop" }, "fix");
            s.sOwnerDataSave("Owner", new Address("1 Main St", "", "Austin", "TX", "78701"), "555", "", "");
            return s;
        }

        [Fact]
        public void RestoreOfABackupBringsTheSameRowsBackWithMatchingStatistics()
        {
            Storage_Data s = StorageWithData();
            string file = Path.Combine(Path.GetTempPath(), "fire-backup-test.fbk");
            // Fills the target with longer text first, so that the check below shows Backup
            // replaces the whole file instead of writing over only its start.
            File.WriteAllText(file, string.Concat(Enumerable.Repeat("an older, larger backup\n", 5000)));
            BackupRestoreStats written = null;
            Helpers.Answer(() => written = s.Backup(file), DialogResult.OK);
            Assert.True(written.IsEqual(1, 1, 1, 1));
            Assert.DoesNotContain("an older, larger backup", File.ReadAllText(file));
            Assert.True(Global.BackupDone);

            // Restores into a new empty storage, so every row found afterwards must have come from
            // the file.
            s = Helpers.NewAccessStorage();
            Assert.Equal(0, s.bbCount());
            BackupRestoreStats restored = null;
            Helpers.Answer(() => restored = s.Restore(file), DialogResult.OK);
            Assert.True(restored.IsEqual(written));
            Assert.Equal(string.Empty, restored.Message);

            // The read from bbGetFirst is closed with EndSequence before the other reads are made.
            BoundBookEntry e = s.bbGetFirst();
            s.EndSequence();
            Assert.Equal("M1 Carbine", e.descModel);
            Assert.Equal("1-23-456", e.recFFLNumber);
            Assert.Equal(new DateTime(2022, 3, 4), e.Disposition.Date);
            Assert.Equal(2, s.aGetByid(s.aGetFirstUniqueSummary(e.Id).Id).Length);
            Assert.Equal(System.Drawing.Color.Green.ToArgb(), Helpers.Pixel(s.bbGetImageFile(s.bbGetImageList(e.Id)[0].Id)).ToArgb());
            Assert.Equal("Austin", s.OwnersData.City);
            Assert.Equal(1, s.pCount());
        }

        [Fact]
        public void AFileThatIsNotABackupIsRefusedAndChangesNothing()
        {
            Storage_Data s = StorageWithData();
            string file = Path.Combine(Path.GetTempPath(), "fire-not-a-backup.txt");
            File.WriteAllText(file, "just some text that is long enough to hold a trailer");
            // Starts non-null, so that the Null check proves Restore returned null and did not
            // just leave the variable as it was.
            BackupRestoreStats result = new BackupRestoreStats();
            // Two dialogs are answered, and the second one must be titled "Restore Error".
            var titles = Helpers.Answer(() => result = s.Restore(file), DialogResult.OK, DialogResult.OK);
            Assert.Null(result);
            Assert.Equal("Restore Error", titles[1]);
            Assert.Equal(1, s.bbCount());
            Assert.Equal(1, s.fflCount());

            // A backup with a damaged record is refused and rolled back, and leaves no transaction
            // open to swallow what the next restore stores.
            file = Path.Combine(Path.GetTempPath(), "fire-damaged-backup.fbk");
            File.Delete(file);
            Helpers.Answer(() => s.Backup(file), DialogResult.OK);
            byte[] bytes = File.ReadAllBytes(file);
            int start = 0;
            // Steps past six newlines to reach the seventh line. For example, if the sixth newline
            // is at byte 120, start becomes 121, and every byte up to the next newline becomes
            // '?'. The file keeps its length and its line breaks.
            for (int line = 0; line < 6; line++)
                start = Array.IndexOf(bytes, (byte)'\n', start) + 1;
            for (int i = start; bytes[i] != '\n'; i++)
                bytes[i] = (byte)'?';
            File.WriteAllBytes(file, bytes);
            Assert.Contains("Microsoft Access Restore Error", Helpers.Answer(() => s.Restore(file), DialogResult.OK, DialogResult.OK));
            // The sample restore afterwards must store its four entries, which shows that the
            // failed restore left nothing open.
            Helpers.Answer(() => s.Restore(FireTests.Sample), DialogResult.OK);
            Global.g_CurrentBase.InitializeMyStorage(false);
            Assert.Equal(4, Global.g_CurrentBase.CurrentDataStorage.bbCount());
        }

        [Fact]
        public void CloneCopiesEveryTableIntoAnotherOleDbStorage()
        {
            Storage_Data s = StorageWithData();
            // Columns left empty by other programs: a date, a price and a flag.
            using (Mono.Data.Sqlite.SqliteCommand nulls = s.DbConnection.Sqlite.CreateCommand())
            {
                nulls.CommandText = "UPDATE BoundBook_Disposition SET BBDI_Date = NULL, BBDI_Price = NULL; UPDATE FFL SET FFL_IsHidden = NULL";
                nulls.ExecuteNonQuery();
            }
            // The second Access storage is pointed at a temp file through its private dbLocation
            // field. The file is deleted first, so Open starts with no file.
            Storage_Data copy = StorageContainer.CreateTheStorage(StorageContainer.ContainerTypes.MSAccess);
            string other = Path.Combine(Path.GetTempPath(), "fire-clone-test.accdb");
            File.Delete(other);
            typeof(Storage_OleDB_MSAccess).GetField("dbLocation", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, other);
            Assert.True(copy.Open());

            // Clone must succeed even with the NULL date, price and flag set above.
            Assert.True(s.Clone(copy));
            Assert.Equal(1, copy.bbCount());
            Assert.Equal(1, copy.fflCount());
            Assert.Equal(1, copy.imgCount());
            Assert.Equal("M1 Carbine", copy.bbGetFirst().descModel);
            Assert.True(copy.bbGetFirst().HasAudits);
            copy.sOwnerDataRead();
            Assert.Equal("Owner", copy.OwnersData.Name);
            // Compares the two vCount results directly instead of checking a fixed number.
            Assert.Equal(s.vCount(), copy.vCount());
            copy.Close(false);
        }
    }
}
