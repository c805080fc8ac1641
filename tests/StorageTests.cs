/*
 * Exercises Storage_Data directly on a new Access storage. It covers licences, permits, entries
 * and searches, the audit rows written by updates and deletes, pictures, settings kept across a
 * reopen, and applying an update file. NewEntry stores an entry with fixed description and receipt
 * values and reads it back through Storage_Data.LastIDStored, which holds the id of the latest
 * store. Reads begun with a GetFirst call are closed with EndSequence.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using FIRETypes;
using Xunit;

namespace FIRE.Tests
{
    public class StorageTests
    {
        private static BoundBookEntry NewEntry(Storage_Data s, string serial, RowID ffl)
        {
            bbDescription d = new bbDescription { ManufacturerImporter = "Colt", Model = "1911", Serial = serial, Caliber = ".45 ACP", Type = "3" };
            bbReceipt r = new bbReceipt { Date = new DateTime(2020, 5, 1), FFLId = ffl, NameAddrLicNo = "J. Smith, 1 Main St", PurchasePrice = 650m };
            Assert.True(s.bbNew(d, r));
            // LastIDStored is static and reflects the latest store, so it is read straight after
            // bbNew.
            return s.bbGetById(Storage_Data.LastIDStored);
        }

        [Fact]
        public void AccessStorageCreatesItsFileAndKeepsLicencesPermitsAndEntries()
        {
            Storage_Data s = Helpers.NewAccessStorage();
            Assert.True(File.Exists(Path.Combine(Tools.Pathing.AppDataDirectory, "Fires.accdb")));
            Assert.True(s.IsOpen && s.IsVerified);
            // A new file is created and verified with nine licence types. Firearm type code "3" is
            // described as "Pistol".
            Assert.Equal(9, s.sFFLTypesCount());
            Assert.Equal("Pistol", Global.FADescription("3"));

            Assert.True(s.fflNew("03", new DateTime(2030, 1, 1), "1-23-456", "Dealer", "1 Main St", "PO Box 1", Helpers.Picture(Color.Red)));
            RowID fflId = Storage_Data.LastIDStored;
            FFL ffl = s.fflGetById(fflId);
            Assert.Equal(FFLTypes.FFL03, ffl.Type);
            Assert.Equal("1-23-456", s.fflGetByNumber("1-23-456").Name == "Dealer" ? ffl.Number : null);
            // The licence's picture is stored separately and read back by ImageId.
            Assert.Equal(Color.Red.ToArgb(), Helpers.Pixel(s.fflGetImage(ffl.ImageId)).ToArgb());

            Assert.True(s.pNew(new Permit(new DateTime(2021, 2, 3), new DateTime(2026, 2, 3), "TX", "P-1", null)));
            Permit p = s.pGetFirst();
            // The state code is returned as the full name. With a single permit, pGetNext gives
            // null.
            Assert.Equal("Texas", p.State);
            Assert.Null(s.pGetNext(p));
            // A permit stored without a picture has no image until pUpdateImage adds one.
            Assert.Null(s.pGetImage(p.ImageId));
            Assert.NotNull(s.pUpdateImage(p.Id, Helpers.Picture(Color.Blue)));
            Assert.Equal(Color.Blue.ToArgb(), Helpers.Pixel(s.pGetImage(p.ImageId)).ToArgb());

            BoundBookEntry e = NewEntry(s, "S-1", fflId);
            NewEntry(s, "S-2", RowID.Parse("FFL00"));
            Assert.Equal("S-1", e.Description.Serial);
            Assert.Equal(650m, e.Receipt.PurchasePrice);
            Assert.Equal("1-23-456", e.recFFLNumber);
            Assert.False(e.disDisposed);
            Assert.Equal(2, s.bbCount());
            // Only S-1 was received under the stored licence, so counting and walking by that
            // licence each find one entry. bbGetNext returns null after it.
            Assert.Equal(1, s.bbCountByFFLReceipt(fflId));
            Assert.Equal("S-1", s.bbGetFirst(fflId).descSerial);
            Assert.Null(s.bbGetNext(s.bbGetFirst(fflId), fflId));
            s.EndSequence();

            // Serial matching ignores case: "s-2" finds S-2. The Any field with Contains finds the
            // lower-cased maker name in both entries.
            Assert.Single(s.bbFindBoundBookEntries(new SearchCriteria(SearchCriteria.BBField.descriptionSerialNum, SearchCriteria.Operator.EqualTo, "s-2")));
            Assert.Equal(2, s.bbFindBoundBookEntries(new SearchCriteria(SearchCriteria.BBField.Any, SearchCriteria.Operator.Contains, "colt")).Length);
        }

        [Fact]
        public void UpdateAndDeleteOfAnEntryLeaveBeforeAndAfterAuditRowsWithTheReason()
        {
            Storage_Data s = Helpers.NewAccessStorage();
            BoundBookEntry e = NewEntry(s, "S-9", RowID.Parse("FFL00"));
            bbDisposition sold = new bbDisposition { Type = RecipientType.Types.NonLicensed, Date = new DateTime(2021, 1, 2), NameAddrLicNo = "Buyer", SalePrice = 700m, DOB = new DateTime(1980, 3, 4) };
            e.Description.Model = "1911A1";
            // An update with a reason stores the disposition and the changed description, and
            // marks the entry as audited.
            BoundBookEntry stored = s.bbUpdate((object)e.Id.Id, e.Description, e.Receipt, sold, "sold");
            Assert.True(stored.disDisposed && stored.HasAudits);
            Assert.Equal("1911A1", stored.descModel);
            Assert.Equal(700m, stored.disPrice);

            AuditEntry before = s.aGetFirst(e.Id);
            AuditEntry after = s.aGetNext(before, e.Id);
            // The update leaves exactly two audit rows, 'B' with the old model and 'A' with the
            // new, and the reason is kept on the 'A' row.
            Assert.Equal(new[] { 'B', 'A' }, new[] { before.BeforeOrAfter, after.BeforeOrAfter });
            Assert.Equal(new[] { "1911", "1911A1" }, new[] { before.BoundBook.Description.Model, after.BoundBook.Description.Model });
            Assert.Equal("sold", after.Reason);
            Assert.Null(s.aGetNext(after, e.Id));
            AuditSummary change = s.aGetFirstUniqueSummary(e.Id);
            // The summary flags the parts that changed. The receipt was untouched, so it is not
            // flagged, and aGetByid returns both rows of the change.
            Assert.True(change.DescriptionChanged && change.DispositionChanged && !change.ReceiptChanged);
            Assert.Equal(2, s.aGetByid(change.Id).Length);
            Assert.False(s.HasDeletedAudits);

            // A delete with a reason removes the entry and leaves a deleted summary of type Delete
            // carrying that reason.
            Assert.True(s.bbDelete(e.Id, "stolen"));
            Assert.Null(s.bbGetById(e.Id));
            Assert.Equal(0, s.bbCount());
            AuditSummary deleted = s.aGetFirstDeleted();
            Assert.Equal(AuditType.AuditTypes.Delete, deleted.TransactionType);
            Assert.Equal("stolen", deleted.Reason);
            Assert.Null(s.aGetNextDeleted(deleted));
            s.EndSequence();
        }
    
        [Fact]
        public void PicturesRoundTripAndHidingSettingsAndOwnerDataSurviveReopening()
        {
            Storage_Data s = Helpers.NewAccessStorage();
            BoundBookEntry e = NewEntry(s, "S-3", RowID.Parse("FFL00"));
            // bbAddPicture returns ids, the first of which is the stored picture's id in the
            // entry's image list.
            object[] added = s.bbAddPicture(e.Id, Helpers.Picture(Color.Green));
            Assert.Equal(1, s.imgCount());
            Assert.Equal(added[0], s.bbGetImageList(e.Id).Single().Id);
            Assert.Equal(Color.Green.ToArgb(), Helpers.Pixel(s.bbGetImageFile(added[0])).ToArgb());
            // With a null receipt id, bbAddDeleteReceipt adds a receipt image and records its id
            // on the entry. bbDeleteReceipt clears it again.
            object receiptId = s.bbAddDeleteReceipt(e.Id, null, Helpers.Picture(Color.Yellow));
            Assert.Equal(receiptId, s.bbGetById(e.Id).ReceiptImageId);
            Assert.Equal(Color.Yellow.ToArgb(), Helpers.Pixel(s.bbGetReceiptImage(receiptId)).ToArgb());
            Assert.True(s.bbDeleteReceipt(e.Id, receiptId));
            Assert.Null(s.bbGetById(e.Id).ReceiptImageId);

            Assert.True(s.fflNew("01", new DateTime(2031, 1, 1), "9-99", "Shop", "2 Main St", "", null));
            RowID ffl = Storage_Data.LastIDStored;
            s.fflHideId(ffl, true);
            s.sSetShowFFL(false);
            s.sOwnerDataSave("Owner", new Address("1 Main St", "", "Austin", "TX", "78701"), "555-1234", "TX-1", "Acme");
            // Close(true) and a reopen prove that the hidden licence, the ShowFFL setting and the
            // owner data are kept.
            Assert.True(s.Close(true));

            Global.g_CurrentBase.InitializeMyStorage(false);
            s = Global.g_CurrentBase.CurrentDataStorage;
            Assert.True(s.fflHidden(ffl));
            Assert.False(s.ShowFFL);
            Assert.True(s.OwnerDataExists);
            // NameAddr joins the name, the street and "city, state zip" with new lines. The empty
            // second address line leaves no line of its own.
            Assert.Equal("Owner" + Environment.NewLine + "1 Main St" + Environment.NewLine + "Austin, TX 78701", s.OwnersData.NameAddr);
        }

        [Fact]
        public void UpdateFileStoresItsTypeValuesAfterTheBackupQuestion()
        {
            Storage_Data s = Helpers.NewAccessStorage();
            string file = Path.Combine(Helpers.BinDirectory, "..", "tests", "data", "update.dat");
            bool stopped = true;
            // Answering Yes to the backup question stops the update: Update returns false and type
            // "6" is not added.
            Helpers.Answer(() => stopped = s.Update(file), System.Windows.Forms.DialogResult.Yes);
            Assert.False(stopped);
            Assert.False(s.sFATypesRead().ContainsKey("6"));

            bool applied = false;
            // Answering No applies the file. Type "6" is added as a Type1 firearm, and the licence
            // types keep their count of nine.
            Helpers.Answer(() => applied = s.Update(file), System.Windows.Forms.DialogResult.No);
            Assert.True(applied);
            FAType muzzleloader = (FAType)s.sFATypesRead()["6"];
            Assert.Equal("Muzzleloader", muzzleloader.m_Description);
            Assert.Equal(FATypes.Types.Type1, muzzleloader.m_Type);
            Assert.Equal(9, s.sFFLTypesCount());
            Assert.Contains("Collector of Curios and Relics", Enumerable.Range(0, 9).Select(i => s.sFFLTypesRead()[i, 2]));
        }
    }
}
