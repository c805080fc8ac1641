/*
 * Checks the receipt part of the bound-book entry form, as a user would see it. Each test restores
 * the sample backup into a new Access storage with Sample. It then opens a BoundBook form, either
 * for a new entry (null) or for one read back from storage. Private controls of form.Receipt are
 * reached by name through Helpers.Field. Licences are looked up by number, and entries by the
 * licence they were received under. Every test changes the shared storage and its settings, so
 * each one starts by calling Sample.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ctrlFrmFirearm_Receipt;
using FIRETypes;
using Xunit;

namespace FIRE.Tests
{
    public class ReceiptTests
    {
        /// <summary>
        /// Read from Global.g_CurrentBase on every use, so after Sample replaces the storage the
        /// helpers reach the new one.
        /// </summary>
        private static Storage_Data Storage
        {
            get { return Global.g_CurrentBase.CurrentDataStorage; }
        }

        /// <summary>
        /// A storage holding the sample backup: two licences, the dealer's and the collector's.
        /// </summary>
        private static void Sample()
        {
            // Starts from a new storage. The restore's confirmation dialog is answered OK, and
            // settings are initialized only once the restored data is in place.
            Helpers.NewAccessStorage();
            Helpers.Answer(() => Storage.Restore(FireTests.Sample), DialogResult.OK);
            Global.g_InitializeSettings();
        }

        private static RowID Licence(string number)
        {
            return Storage.fflGetByNumber(number).Id;
        }

        private static BoundBookEntry EntryUnder(RowID licence)
        {
            // bbGetFirst opens a read sequence. It is ended here, before the entry is handed to a
            // form, so no sequence is left open while the form loads.
            BoundBookEntry e = Storage.bbGetFirst(licence);
            Storage.EndSequence();
            return e;
        }

        private static BoundBook Host(BoundBookEntry entry)
        {
            BoundBook form = new BoundBook(entry);
            // The form must be shown: a WinForms control reports Visible as false while its parent
            // form is not displayed, so LicenceFieldsShown would always be false.
            form.Show();
            return form;
        }

        private static ComboBox Licences(BoundBook form)
        {
            return Helpers.Field<ComboBox>(form.Receipt, "receiptUnderLicense");
        }

        private static string[] Shown(BoundBook form)
        {
            // Each item in the combo is an AddValue, and Display is the text the user sees for it.
            return Licences(form).Items.Cast<AddValue>().Select(v => v.Display).ToArray();
        }

        private static bool LicenceFieldsShown(BoundBook form)
        {
            // The seller name box stands for the whole group of licence fields, which appear and
            // disappear together.
            return Helpers.Field<TextBox>(form.Receipt, "receiptNameLic").Visible;
        }

        [Fact]
        public void TheLicenceListStartsWithNotApplicableAndShowsTheLicenceFieldsOnlyForALicence()
        {
            Sample();
            // With the collector's licence hidden, a new entry offers three items. Not Applicable
            // comes first and the dealer licence second.
            Storage.fflHideId(Licence("5-74-453-03-7C-54321"), true);
            BoundBook form = Host(null);
            Assert.Equal(3, Shown(form).Length);
            Assert.Equal("Not Applicable", Shown(form)[0]);
            Assert.StartsWith("FFL01: Title 1 Non-Destructive Dealer or Gunsmith (5-74-453-01-9F-12345, ", Shown(form)[1]);
            Assert.False(LicenceFieldsShown(form));
            // Choosing a licence shows the fields, and choosing Not Applicable again hides them,
            // so the switch works both ways.
            Licences(form).SelectedIndex = 1;
            Assert.True(LicenceFieldsShown(form));
            Licences(form).SelectedIndex = 0;
            Assert.False(LicenceFieldsShown(form));
            form.Close();

            // With ShowFFL off, a form opened afterwards hides both the licence list and the
            // licence fields.
            Storage.sSetShowFFL(false);
            form = Host(null);
            Assert.False(Licences(form).Visible);
            Assert.False(LicenceFieldsShown(form));
            form.Close();
        }

        [Fact]
        public void AHiddenLicenceUnderWhichTheEntryWasReceivedIsSelectedAndLocked()
        {
            Sample();
            RowID collector = Licence("5-74-453-03-7C-54321");
            Storage.fflHideId(collector, true);
            // A second hidden licence that no entry uses. It must stay out of the list, while the
            // hidden licence the entry was received under is still shown.
            Storage.fflNew("06", new DateTime(2030, 1, 1), "9-99-999-06-9A-99999", "Hidden Reloads", "", "", null);
            Storage.fflHideId(Storage_Data.LastIDStored, true);
            BoundBookEntry entry = EntryUnder(collector);

            BoundBook form = Host(entry);
            // SelectedValue holds the RowID's Id, not the RowID itself. The combo is disabled so
            // the receiving licence of a stored entry cannot be changed.
            Assert.Equal(collector.Id, Licences(form).SelectedValue);
            Assert.False(Licences(form).Enabled);
            Assert.DoesNotContain(Shown(form), s => s.Contains("9-99-999-06-9A-99999"));
            Assert.Equal(entry.Receipt.Date, form.Receipt.Date);
            Assert.Equal("Estate of R. Smith, Waco TX", form.Receipt.NameLic);
            Assert.Equal("900.00", form.Receipt.PurchasePrice);

            // Setting UnderLicense through the property to the same licence leaves the selection
            // as it was.
            form.Receipt.UnderLicense = Storage.fflGetById(collector);
            Assert.Equal(collector.Id, Licences(form).SelectedValue);
            form.Close();
        }

        [Fact]
        public void TheImageButtonUploadsANewPictureOrChangesTheStoredReceiptAndKeepsItsId()
        {
            Sample();
            BoundBook form = Host(null);
            Button image = Helpers.Field<Button>(form.Receipt, "btnReceiptImage");
            Bitmap picture = Helpers.Picture(Color.Teal);
            // For a new entry the button opens ImageUpload directly. The answer puts a picture in
            // it and returns OK, and the control keeps that same Bitmap instance.
            Helpers.Answer(image.PerformClick, (Func<Form, DialogResult>)(f => { ((ImageUpload)f).TheImage = picture; return DialogResult.OK; }));
            Assert.Same(picture, form.Receipt.TheImage);
            form.Close();

            BoundBookEntry entry = EntryUnder(Licence("5-74-453-01-9F-12345"));
            form = Host(entry);
            image = Helpers.Field<Button>(form.Receipt, "btnReceiptImage");
            // For an entry with a receipt image, the button first opens ImageDisplay. The first
            // answer queues ChangeImage with BeginInvoke, so it runs once the dialog is up, and
            // returns None, which does not close a modal form. ChangeImage then opens ImageUpload,
            // which is answered with a navy picture. Cancel finally closes the display.
            Helpers.Answer(image.PerformClick,
                           (Func<Form, DialogResult>)(f => { f.BeginInvoke(new Action(((ImageDisplay)f).ChangeImage)); return DialogResult.None; }),
                           (Func<Form, DialogResult>)(f => { ((ImageUpload)f).TheImage = Helpers.Picture(Color.Navy); return DialogResult.OK; }),
                           DialogResult.Cancel);
            // The image id stays the entry's own id, so the stored receipt picture is replaced
            // rather than a new one added. Both the storage and the control then hold the navy
            // picture.
            Assert.Equal(entry.Id.Id, form.Receipt.ImageId);
            Assert.Equal(Color.Navy.ToArgb(), Helpers.Pixel(Storage.bbGetReceiptImage(entry.Id.Id)).ToArgb());
            Assert.Equal(Color.Navy.ToArgb(), Helpers.Pixel(form.Receipt.TheImage).ToArgb());
            form.Close();
        }

        [Fact]
        public void EditsAfterLoadMarkTheFormDirtyAndTheLoadedValuesDoNot()
        {
            Sample();
            BoundBook form = Host(EntryUnder(Licence("5-74-453-01-9F-12345")));
            // Loading a stored entry fills the fields without setting Dirty. A later edit sets it
            // and adds " *" to the caption.
            Assert.False(form.Dirty);
            form.Receipt.NameLic = "Another seller";
            Assert.True(form.Dirty);
            Assert.Equal("Receipt *", form.Text);
            form.Close();
        }

        [Fact]
        public void LicenceListChangesReloadTheListAndKeepTheSelection()
        {
            Sample();
            BoundBook form = Host(null);
            // Index 2 is the second licence after Not Applicable.
            Licences(form).SelectedIndex = 2;
            object chosen = Licences(form).SelectedValue;
            Storage.fflNew("07", new DateTime(2030, 1, 1), "9-99-999-07-9A-99999", "Maker", "", "", null);
            // IFFLListUpdated tells the open forms to reload. The list grows to four items, and
            // the selection follows the value, not the index.
            Interfaces.Helpers.IFFLListUpdated(null);
            Assert.Equal(4, Shown(form).Length);
            Assert.Equal(chosen, Licences(form).SelectedValue);

            // With the last licence chosen, a list that gets shorter keeps a selection within it.
            Licences(form).SelectedIndex = 3;
            // Three items remain, so the selection that was at index 3 ends at index 2, the new
            // last item.
            Storage.fflDelete(Licence("9-99-999-07-9A-99999"));
            Interfaces.Helpers.IFFLListUpdated(null);
            Assert.Equal(2, Licences(form).SelectedIndex);

            Storage.sSetShowFFL(false);
            // IFFLShowChanged hides the list on a form that is already open, not only on forms
            // opened later.
            Interfaces.Helpers.IFFLShowChanged(null);
            Assert.False(Licences(form).Visible);
            form.Close();
        }
    }
}
