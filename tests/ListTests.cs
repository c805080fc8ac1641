/*
 * Tests the licence and permit list windows that open inside the main window, mostly on the
 * restored sample. The tests cover row order and stored cell edits, hiding or deleting licences,
 * and uploading, zooming, removing and emailing images. They also cover an upload with no picture,
 * a list that closes when it is left empty, and permit edits reaching a second permit list.
 * Private grids and menu items are reached through Helpers.Field, and menu clicks go through
 * Click, which answers the dialogs they open.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FIRETypes;
using Xunit;

namespace FIRE.Tests
{
    public class ListTests
    {
        /// <summary>
        /// Reads the current storage each time, because RestoredSample and NewAccessStorage replace
        /// it.
        /// </summary>
        private static Storage_Data Storage
        {
            get { return Global.g_CurrentBase.CurrentDataStorage; }
        }

        /// <summary>
        /// Single fails if the click opened a second copy of the window. The test that asks for an
        /// open list again relies on this.
        /// </summary>
        private static T Open<T>(Fire fire, ToolStripMenuItem item) where T : Form
        {
            item.PerformClick();
            return fire.MdiChildren.OfType<T>().Single();
        }

        /// <summary>
        /// Edits one cell as a user does: begin, type, end.
        /// </summary>
        private static void Edit(DataGridView grid, string column, int row, string text)
        {
            // Setting the current cell first makes BeginEdit open that cell. EndEdit then commits
            // the typed text, which is the value the list stores.
            grid.CurrentCell = grid[column, row];
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            grid.EndEdit();
        }

        private static void Select(DataGridView grid, int row)
        {
            // Clears the selection first so that the given row is the only one selected.
            grid.ClearSelection();
            grid[0, row].Selected = true;
        }

        /// <summary>
        /// Looks up the menu item by its field name and clicks it, passing the answers on to
        /// Helpers.Answer.
        /// </summary>
        private static void Click(object form, string menuItem, params object[] answers)
        {
            Helpers.Answer(() => Helpers.Field<ToolStripMenuItem>(form, menuItem).PerformClick(), answers);
        }

        [Fact]
        public void FFLListShowsEachLicenceInKeyOrderAndStoresACellEdit()
        {
            Fire fire = FireTests.RestoredSample();
            FFL_List list = Open<FFL_List>(fire, fire.fflListToolStripMenuItem);
            DataGridView grid = Helpers.Field<DataGridView>(list, "dataGridView");
            // The first cell's Tag on each row gives the licence key, and the keys must appear in
            // this order.
            Assert.Equal(new[] { "FFL01", "FFL03" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Tag));
            Assert.Equal("Lone Star Arms", grid["colName", 0].Value);
            Assert.Equal("PO Box 9, Austin TX", grid["colMailingAddress", 0].Value);
            // Row 0 has a licence image and row 1 has none, as shown by the image cell's Tag.
            Assert.NotNull(grid["colImage", 0].Tag);
            Assert.Null(grid["colImage", 1].Tag);

            Edit(grid, "colName", 1, "J. Q. Collector");
            // Escape after the edit has ended leaves the stored value shown.
            typeof(FFL_List).GetMethod("dataGridView_KeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(list, new object[] { grid, new KeyEventArgs(Keys.Escape) });
            Assert.Equal("J. Q. Collector", grid["colName", 1].Value);
            // Closing and reopening the list makes the second check read the name back from
            // storage, not from the old grid.
            list.Close();
            list = Open<FFL_List>(fire, fire.fflListToolStripMenuItem);
            grid = Helpers.Field<DataGridView>(list, "dataGridView");
            Assert.Equal("J. Q. Collector", grid["colName", 1].Value);
            fire.Close();
        }

        [Fact]
        public void AnOpenListAskedForAgainBecomesTheActiveWindow()
        {
            Fire fire = FireTests.RestoredSample();
            FFL_List list = Open<FFL_List>(fire, fire.fflListToolStripMenuItem);
            Open<Permit_List>(fire, fire.permitListToolStripMenuItem);
            // Asking for the licence list again must return the same window and make it the active
            // child.
            Assert.Same(list, Open<FFL_List>(fire, fire.fflListToolStripMenuItem));
            Assert.Same(list, fire.ActiveMdiChild);
            fire.Close();
        }

        [Fact]
        public void DeletingALicenceInUseHidesItAndAnUnusedOneIsDeleted()
        {
            Fire fire = FireTests.RestoredSample();
            // Adds a third licence that no entry uses. The test expects it in row 2 and expects
            // row 0 to be in use.
            Storage.fflNew("06", new DateTime(2030, 1, 1), "5-74-000-06-0A-00000", "Reloads", "", "", null);
            FFL_List list = Open<FFL_List>(fire, fire.fflListToolStripMenuItem);
            DataGridView grid = Helpers.Field<DataGridView>(list, "dataGridView");
            RowID inUse = (RowID)grid.Rows[0].Tag;
            RowID unused = (RowID)grid.Rows[2].Tag;

            Select(grid, 0);
            // Deleting a licence that is in use shows one window with this title and hides the
            // licence instead of deleting it.
            Assert.Equal(new[] { "ATF Ruling 2008-2" }, Helpers.Answer(() => Helpers.Field<ToolStripMenuItem>(list, "deleteToolStripMenuItem").PerformClick(), DialogResult.OK));
            Assert.True(Storage.fflHidden(inUse));

            Select(grid, 2);
            // Cancel must keep the unused licence, and OK must delete it.
            Click(list, "deleteToolStripMenuItem", DialogResult.Cancel);
            Assert.NotNull(Storage.fflGetById(unused));
            Click(list, "deleteToolStripMenuItem", DialogResult.OK);
            Assert.Null(Storage.fflGetById(unused));

            Select(grid, 1);
            // Shows the context menu on the grid before its hide item is clicked.
            Helpers.Field<ContextMenuStrip>(list, "contextMenu").Show(grid, 0, 0);
            Click(list, "hideCertificateToolStripMenuItem");
            // Reads row 1's Tag again, because the grid changed after the deletion.
            Assert.True(Storage.fflHidden((RowID)grid.Rows[1].Tag));
            fire.Close();
        }

        [Fact]
        public void CertificateImagesAreUploadedZoomedRemovedAndEmailed()
        {
            Fire fire = FireTests.RestoredSample();
            FFL_List list = Open<FFL_List>(fire, fire.fflListToolStripMenuItem);
            DataGridView grid = Helpers.Field<DataGridView>(list, "dataGridView");
            RowID collector = (RowID)grid.Rows[1].Tag;

            Select(grid, 1);
            // The answer function puts an orange picture into the upload window and then returns
            // OK.
            Click(list, "updateImageToolStripMenuItem", (Func<Form, DialogResult>)(f => { ((ImageUpload)f).TheImage = Helpers.Picture(Color.Orange); return DialogResult.OK; }));
            Assert.Equal(Color.Orange.ToArgb(), Helpers.Pixel(Storage.fflGetImage(collector.Id)).ToArgb());
            Assert.NotNull(grid["colImage", 1].Tag);
            // A wide picture is fitted into the cell's width too.
            Click(list, "updateImageToolStripMenuItem", (Func<Form, DialogResult>)(f => { ((ImageUpload)f).TheImage = new Bitmap(1000, 50); return DialogResult.OK; }));
            // Checks only that the shown image is no wider than the image column.
            Assert.True(((Image)grid["colImage", 1].Value).Width <= grid.Columns["colImage"].Width);

            string outbox = Path.Combine(Path.GetTempPath(), "fire-outbox");
            // The mail goes into the FIRE_OUTBOX folder as an .eml file. The folder is deleted
            // first so that Single finds only this message.
            Environment.SetEnvironmentVariable("FIRE_OUTBOX", outbox);
            if (Directory.Exists(outbox))
                Directory.Delete(outbox, true);
            Click(list, "emailCertificateToolStripMenuItem");
            string mail = File.ReadAllText(Directory.GetFiles(outbox, "*.eml").Single());
            // The subject and the attachment name must come from row 1's licence.
            Assert.Contains("Subject: FFL03 Certificate for Lone Star Arms", mail);
            Assert.Contains("Content-Type: image/jpeg; name=\"5-74-453-03-7C-54321.jpg\"", mail);

            // RemoveImage is called in the display window before Cancel, and the removal must
            // stand anyway.
            Click(list, "zoomImageToolStripMenuItem", (Func<Form, DialogResult>)(f => { ((ImageDisplay)f).RemoveImage(); return DialogResult.Cancel; }));
            Assert.Null(Storage.fflGetImage(collector.Id));
            Assert.Null(grid["colImage", 1].Tag);

            Select(grid, 0);
            // Deletes the image of row 0, the licence that had a picture in the sample.
            Click(list, "deleteImageToolStripMenuItem");
            Assert.Null(Storage.fflGetImage(((RowID)grid.Rows[0].Tag).Id));
            fire.Close();
        }

        [Fact]
        public void OkInUploadImageWithNoPictureChosenStoresNothingInEitherList()
        {
            Fire fire = FireTests.RestoredSample();
            FFL_List ffls = Open<FFL_List>(fire, fire.fflListToolStripMenuItem);
            DataGridView grid = Helpers.Field<DataGridView>(ffls, "dataGridView");
            Select(grid, 1);
            // OK is given with no picture chosen, so nothing must be stored and the cell must stay
            // empty.
            Click(ffls, "updateImageToolStripMenuItem", DialogResult.OK);
            Assert.Null(Storage.fflGetImage(((RowID)grid.Rows[1].Tag).Id));
            Assert.Null(grid["colImage", 1].Tag);

            Permit_List permits = Open<Permit_List>(fire, fire.permitListToolStripMenuItem);
            grid = Helpers.Field<DataGridView>(permits, "dataGridView");
            // Picks the first permit row with no image, so that the null checks below are about
            // this upload.
            int row = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells["colImage"].Tag == null).Index;
            Select(grid, row);
            Click(permits, "uploadImageToolStripMenuItem", DialogResult.OK);
            // Permit images are looked up by the row's Tag as a string.
            Assert.Null(Storage.pGetImage(grid.Rows[row].Tag.ToString()));
            Assert.Null(grid["colImage", row].Tag);
            fire.Close();
        }

        [Fact]
        public void AListLeftWithNothingToShowSaysSoAndCloses()
        {
            // Starts from a new storage holding one unused licence, so deleting it leaves the list
            // empty.
            Helpers.NewAccessStorage();
            Storage.fflNew("06", new DateTime(2030, 1, 1), "5-74-000-06-0A-00000", "Reloads", "", "", null);
            Fire fire = new Fire();
            fire.Show();
            FFL_List list = Open<FFL_List>(fire, fire.fflListToolStripMenuItem);
            Select(Helpers.Field<DataGridView>(list, "dataGridView"), 0);
            // The answers must go to "Verify" and then "No Data". DoEvents runs inside the action
            // so that the list closes while answers are still being given.
            Assert.Equal(new[] { "Verify", "No Data" }, Helpers.Answer(() =>
            {
                Helpers.Field<ToolStripMenuItem>(list, "deleteToolStripMenuItem").PerformClick();
                Application.DoEvents();
            }, DialogResult.OK, DialogResult.OK));
            Assert.True(list.IsDisposed);
            fire.Close();
        }

        [Fact]
        public void PermitListStoresEditsAndPicturesDeletesAndTellsTheOtherPermitLists()
        {
            Fire fire = FireTests.RestoredSample();
            Permit_List list = Open<Permit_List>(fire, fire.permitListToolStripMenuItem);
            // A second permit list outside the main window, shown so that its grid receives the
            // changes made in the first list.
            Permit_List other = new Permit_List();
            other.Show();
            DataGridView grid = Helpers.Field<DataGridView>(list, "dataGridView");
            DataGridView otherGrid = Helpers.Field<DataGridView>(other, "dataGridView");
            // Single requires exactly one Texas row. Its Tag is the key passed to pGetById and
            // pGetImage.
            object texas = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["colState"].Value == "Texas").Tag;

            Edit(grid, "colNumber", grid.Rows.Cast<DataGridViewRow>().First(r => r.Tag.Equals(texas)).Index, "LTC-000001");
            // DoEvents lets the change reach the other list before its grid is checked.
            Application.DoEvents();
            Assert.Equal("LTC-000001", Storage.pGetById(texas).Number);
            Assert.Contains("LTC-000001", otherGrid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["colNumber"].Value));

            // Looks up the row index again after the edit instead of reusing the earlier one.
            int row = grid.Rows.Cast<DataGridViewRow>().First(r => r.Tag.Equals(texas)).Index;
            Select(grid, row);
            Click(list, "uploadImageToolStripMenuItem", (Func<Form, DialogResult>)(f => { ((ImageUpload)f).TheImage = Helpers.Picture(Color.Purple); return DialogResult.OK; }));
            Assert.Equal(Color.Purple.ToArgb(), Helpers.Pixel(Storage.pGetImage(texas.ToString())).ToArgb());
            // Cancelling the zoom window must leave the image in place.
            Click(list, "zoomImageToolStripMenuItem", (Func<Form, DialogResult>)(f => DialogResult.Cancel));
            Assert.NotNull(grid["colImage", row].Tag);
            Click(list, "removeImageToolStripMenuItem");
            Assert.Null(Storage.pGetImage(texas.ToString()));

            // After the Texas permit is deleted, both lists must be down to the one remaining row.
            Click(list, "deleteToolStripMenuItem");
            Application.DoEvents();
            Assert.Null(Storage.pGetById(texas));
            Assert.Equal(1, grid.Rows.Count);
            Assert.Equal(1, otherGrid.Rows.Count);
            other.Close();
            fire.Close();
        }
    }
}
