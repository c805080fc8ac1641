/*
 * Shows the FFL records from the current data storage in a grid, one row each, with a
 * hidden-status marker, type, expiration, number, name, addresses and a scaled certificate image.
 * Loading walks the storage with fflGetFirst and fflGetNext, closes the walk with EndSequence and
 * sorts the rows, and storage notifications queue the same reload onto the UI thread. Editing
 * depends on the dgvc field shared by CellBeginEdit, CellEndEdit and KeyDown: the old value is
 * parked in the cell's Tag so that Escape or a failed fflUpdate can put it back. Context menu
 * handlers act on the row of SelectedCells[0], reading the row Tag as the record id and the image
 * cell's Tag as the sign that an image exists.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FIRE
{
    public partial class FFL_List : Form, Interfaces.IFireFFL
    {
        /// <summary>
        /// Cell being edited, set in CellBeginEdit and cleared by a committed CellEndEdit; while it
        /// is set, its Tag holds the value the cell had before editing.
        /// </summary>
        private DataGridViewCell dgvc = null;

        /// <summary>
        /// BeginInvoke queues the reload on the thread that owns the form and returns without
        /// waiting, so the caller does not have to be on the UI thread.
        /// </summary>
        public void IFFLListUpdated(object sender)
        {
            this.BeginInvoke(new MethodInvoker(RefreshDisplay));
        }

        /// <summary>
        /// A change to whether FFLs are shown closes this window instead of reloading it.
        /// </summary>
        public void IFFLShowChanged(object sender)
        {
            Close();
        }

        /// <summary>
        /// The designer gives colStatus the header text "colStatus", so it is blanked here to leave
        /// the 12-pixel marker column without a caption.
        /// </summary>
        public FFL_List()
        {
            InitializeComponent();
            dataGridView.AllowDrop = false;
            dataGridView.AllowUserToAddRows = false;
            this.WindowState = FormWindowState.Maximized;
            dataGridView.Columns["colStatus"].HeaderText = string.Empty;
            dataGridView.Columns["colStatus"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;
        }

        /// <summary>
        /// Builds a new 8x8 blank image on every read; SetNoImage uses it as the placeholder for
        /// rows without a certificate.
        /// </summary>
        private Image NoImage {
            get {
                return Tools.Image.BlankImage(8, 8);
            }
        }



        private void RefreshDisplay() {
            LoadDataList();
        }

        /// <summary>
        /// LoadDataList can close the form on an empty list, so the window may close during its own
        /// Load.
        /// </summary>
        private void FFL_List_Load(object sender, EventArgs e)
        {
            RefreshDisplay();
        }

        /// <summary>
        /// Rebuilds the grid from scratch, so any row state not stored in the data storage, such as
        /// a cell style, is lost on every refresh.
        /// </summary>
        private void LoadDataList()
        {
            dataGridView.Rows.Clear();
            FFL item = Global.g_CurrentBase.CurrentDataStorage.fflGetFirst();
            int n;
            while (item != null)
            {
                // Rows.Add with no arguments appends an empty row and returns its index, which is
                // then used to fill the cells.
                n = dataGridView.Rows.Add();
                using (DataGridViewRow gvRow = dataGridView.Rows[n]) 
                { 
                    // Every row starts 40 pixels tall, and that height becomes the minimum that
                    // SetNoImage falls back to; rows with an image grow to 255.
                    gvRow.Height = 40;
                    gvRow.MinimumHeight = gvRow.Height;
                    // Cells[0] is colStatus, the first column in designer order; its Tag carries
                    // the type name as a string.
                    gvRow.Cells[0].Tag = item.Type.ToString();
                    gvRow.Cells["colFFLType"].Value = FFLType.ToFormalName(item.Type);
                    // The date is stored as a short date string rather than a DateTime;
                    // CellPainting draws either form as text.
                    gvRow.Cells["colExpirationDate"].Value = item.Expiration.ToShortDateString();
                    gvRow.Cells["colNumber"].Value = item.Number;
                    gvRow.Cells["colName"].Value = item.Name;
                    gvRow.Cells["colPremisesAddress"].Value = item.PremisesAddress;
                    gvRow.Cells["colMailingAddress"].Value = item.MailingAddress;
                    if (item.ImageId.Length > 0)
                    {
                        // The height is raised before the image is sized below, so a stored
                        // picture is fitted into a 500 by 255 box taken from the column width and
                        // this row height.
                        gvRow.Height = 255;
                        gvRow.Cells["colImage"].Tag = item.ImageId;
                    }
                    else
                    {
                        gvRow.Cells["colImage"].Tag = null;
                    }

                    if (item.Hidden)
                    {
                        // Hidden records get the embedded indicator image; visible ones get a
                        // blank 8x8 image, so the cell always holds an Image.
                        gvRow.Cells["colStatus"].Value = Tools.Resource.GetEmbeddedResourceImage("hiddenIndicator.png");
                    }
                    else
                    {
                        gvRow.Cells["colStatus"].Value = Tools.Image.BlankImage(8, 8);
                    }

                    // Associate Image
                    if (item.ImageId == string.Empty)
                    { 
                        // For a row with no image, SetNoImage sets the gray placeholder, clears
                        // the Tag and returns the height to the 40-pixel minimum.
                        SetNoImage(gvRow.Index);
                    }
                    else
                    {
                        gvRow.Cells["colImage"].Value = SizedImage(Global.g_CurrentBase.CurrentDataStorage.fflGetImage(item.ImageId),
                            dataGridView.Columns["colImage"].Width, gvRow.Height);
                        gvRow.Cells["colImage"].Tag = item.ImageId;
                    }
                    // The record id kept in the row Tag is cast to FIRETypes.RowID by the delete,
                    // zoom, email and hide handlers.
                    gvRow.Tag = item.Id;
                    item = Global.g_CurrentBase.CurrentDataStorage.fflGetNext(item);
                }
            }
            // Runs after the loop and before the empty check, so the sequence started by
            // fflGetFirst is ended even when the window then closes.
            Global.g_CurrentBase.CurrentDataStorage.EndSequence();

            // With no rows the user is told and the form closes; the return skips sorting a grid
            // that is being closed.
            if (dataGridView.Rows.Count == 0)
            {
                MessageBox.Show("No data available to display.", "No Data");
                this.Close();
                return;
            }

            dataGridView.Sort(new Comparers.RowKeyComparer(SortOrder.Ascending));

        }

        /// <summary>
        /// A null Tag on the image cell is the no-image marker read by SetContextMenu and
        /// updateImageToolStripMenuItem_Click.
        /// </summary>
        private void SetNoImage(int iRowIndex)
        {
            dataGridView.Rows[iRowIndex].Cells["colImage"].Value = NoImage;
            dataGridView.Rows[iRowIndex].Cells["colImage"].Style.BackColor = System.Drawing.Color.LightGray;
            dataGridView.Rows[iRowIndex].Cells["colImage"].Tag = null;
            dataGridView.Rows[iRowIndex].Height = dataGridView.Rows[iRowIndex].MinimumHeight;
        }

        /// <summary>
        /// Commits an edit of the cell saved in dgvc; without a tracked cell nothing happens, and
        /// an empty result puts the saved old value back without calling storage.
        /// </summary>
        private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (dgvc == null)
            {
                return ;
            }

            if (dgvc.Value == null)
            {
                dgvc.Value = dgvc.Tag;
                return ;
            }

            // fflUpdate is given the grid and the cell coordinates and reads the new value itself;
            // when it returns false the saved old value goes back into the cell.
            if (!Global.g_CurrentBase.CurrentDataStorage.fflUpdate(dataGridView, e.RowIndex, e.ColumnIndex))
            {
                dgvc.Value = dgvc.Tag;
            }
            // Cleared so a later Escape outside an edit cannot restore an old value or blank the
            // cell.
            dgvc.Tag = null;
            dgvc = null;
            gFire.UpdateMenus();
        }

        /// <summary>
        /// Returns true only when the record is actually deleted. When FFLs are shown and Bound
        /// Book entries reference this FFL, the record is hidden rather than deleted after an OK,
        /// and the result is false.
        /// </summary>
        private bool Delete(int RowIndex)
        {
            FIRETypes.RowID id = (FIRETypes.RowID)dataGridView.Rows[RowIndex].Tag;
            if (Global.g_CurrentBase.CurrentDataStorage.ShowFFL && 
                Global.g_CurrentBase.CurrentDataStorage.bbCountByFFLReceipt(id) > 0)
            {
                if (System.Windows.Forms.MessageBox.Show(
                    "There are Bound Book entries associated with this FFL.  Because of the audit trail required by ATF Ruling 2008-2 for electronic Bound Books, this FFL Certificate will not be deleted but marked as hidden instead.  You can find he Bound Book entries using this FFL running a Bound Book report.",
                     "ATF Ruling 2008-2",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                {
                    return false;
                }
                else
                {
                    Global.g_CurrentBase.CurrentDataStorage.fflHideId(id, true);
                    // The reload is queued by BeginInvoke, so it runs after the current handler
                    // has finished.
                    IFFLListUpdated(this);
                }
            }
            else if (MessageBox.Show("Are you sure you want to delete the selected Federal Firearm License (FFL)?",
                "Verify", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.OK)
            {
                Global.g_CurrentBase.CurrentDataStorage.fflDelete(id);
                gFire.UpdateMenus();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the value before editing in the cell's own Tag, which CellEndEdit and the Escape
        /// key restore from.
        /// </summary>
        private void dataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            dgvc = dataGridView[e.ColumnIndex, e.RowIndex];
            dataGridView[e.ColumnIndex, e.RowIndex].Tag = dataGridView[e.ColumnIndex, e.RowIndex].Value;
        }
        
        private void dataGridView_KeyDown(object sender, KeyEventArgs e)
        {

            // Escape writes the saved old value back and then cancels the grid's edit.
            if (e.KeyCode == Keys.Escape)
            {
                if (dgvc != null)
                {
                    dgvc.Value = dgvc.Tag;
                }
                dataGridView.CancelEdit();
                return;
            }

            // Delete works on the row of the first selected cell; when nothing is deleted, Handled
            // is set so the grid does no further processing of the key.
            if (e.KeyCode == Keys.Delete)
            {
                if (!Delete(dataGridView.SelectedCells[0].RowIndex))
                {
                    e.Handled = true;
                }
            }

        }

        private void dataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Negative indexes mean a header cell, so only right-clicks on data cells open the
            // menu.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && e.Button == MouseButtons.Right)
            {
                foreach (DataGridViewCell c in dataGridView.SelectedCells)
                {
                    c.Selected = false;
                }
                // Leaving only the clicked cell selected makes SelectedCells[0] in every menu
                // handler point at this row.
                dataGridView[e.ColumnIndex, e.RowIndex].Selected = true;
                Rectangle r = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                // Set Image Context Menu status
                SetContextMenu(e.RowIndex);
                
                // e.X and e.Y are relative to the cell, so adding the cell rectangle's corner
                // gives the point in grid coordinates.
                contextMenu.Show((Control)sender, r.Left + e.X, r.Top + e.Y);
            }
        
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The grid is reloaded whatever Delete returns, so hidden and deleted rows both
            // reflect storage afterwards.
            Delete(dataGridView.SelectedCells[0].RowIndex);
            RefreshDisplay();
        }

        private void updateImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ImageUpload dlg = new ImageUpload();
            DataGridViewRow dr = dataGridView.Rows[dataGridView.SelectedCells[0].RowIndex];
            // The dialog gets the scaled copy held in the grid, and gets null when the row only
            // shows the placeholder.
            dlg.TheImage = (dr.Cells["ColImage"].Tag == null )? null : (System.Drawing.Image)dr.Cells["colImage"].Value;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Storage returns the new image id to store in the Tag, or null when the update
                // fails.
                object o = Global.g_CurrentBase.CurrentDataStorage.fflUpdateImage(dr.Tag, dlg.TheImage);
                if (o != null)
                {
                    dr.Height = 255;
                    dr.Cells["colImage"].Tag = o;
                    dr.Cells["colImage"].Value = SizedImage(dlg.TheImage, dataGridView.Columns["colImage"].Width, dr.Height);
                }
                else
                {
                    MessageBox.Show("Error updating permit picture.", "Error");
                }
            }
            dlg.Dispose();
        }

        private void deleteImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataGridViewRow dgr = dataGridView.Rows[dataGridView.SelectedCells[0].RowIndex];

            // fflDeleteImage is given the whole grid and finds the selected row itself; the row is
            // reset only on success.
            if (Global.g_CurrentBase.CurrentDataStorage.fflDeleteImage(dataGridView))
            {
                SetNoImage(dgr.Index);
            }

        }

        /// <summary>
        /// Zoom, email and image delete need an image, so they follow the image Tag; Delete Entry
        /// and Certificate Hidden stay enabled.
        /// </summary>
        private void SetContextMenu(int RowSelected)
        {
            object o = dataGridView.Rows[RowSelected].Cells["colImage"].Tag;
            if (o == null)
            {
                zoomImageToolStripMenuItem.Enabled = emailCertificateToolStripMenuItem.Enabled = deleteImageToolStripMenuItem.Enabled = false;
            }
            else
            {
                zoomImageToolStripMenuItem.Enabled = emailCertificateToolStripMenuItem.Enabled = deleteImageToolStripMenuItem.Enabled = true;
            }
        }

        private Image SizedImage(Image bigImage, int width, int height)
        {
            // getScaledImageDimensions picks the target size and the Bitmap constructor resamples
            // into a new image, leaving bigImage untouched.
            System.Drawing.Size d = Tools.Image.getScaledImageDimensions(bigImage.Width, bigImage.Height, width, height);
            return new Bitmap(bigImage, d.Width, d.Height);
        } 

        /// <summary>
        /// Draws DateTime and string values as plain text at the cell's top-left corner; images,
        /// nulls and other types keep default painting.
        /// </summary>
        private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            string s = String.Empty;
            if (e.Value is Image) return;

            if (e.Value is DateTime)
            {
                s = ((DateTime)e.Value).ToShortDateString();
            }
            else if (e.Value is string)
            {
                s = (string)e.Value;
            }
            else
            {
                return;
            }
            // ContentForeground is left out so the grid's own text is not drawn under the text
            // drawn below.
            e.Paint(e.CellBounds, DataGridViewPaintParts.ContentBackground |
                DataGridViewPaintParts.Background |
                DataGridViewPaintParts.SelectionBackground |
                DataGridViewPaintParts.ErrorIcon |
                DataGridViewPaintParts.Focus |
                DataGridViewPaintParts.Border);

            if (e.Value != null)
            {
                using (SolidBrush brush = new SolidBrush(e.CellStyle.ForeColor))
                    e.Graphics.DrawString(s, e.CellStyle.Font, brush,
                        e.CellBounds.X, e.CellBounds.Y);
            }

            e.Handled = true;
        }

        private void dataGridView_DoubleClick(object sender, EventArgs e)
        {
            if (dataGridView.SelectedCells.Count > 0)
            {
                // false starts the editor without selecting the cell's existing text.
                dataGridView.BeginEdit(false);
            }
        }

        private void zoomImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataGridViewRow dgr = dataGridView.Rows[dataGridView.SelectedCells[0].RowIndex];
            FFL ffl = Global.g_CurrentBase.CurrentDataStorage.fflGetById((FIRETypes.RowID)dgr.Tag);
            ImageDisplay i = new ImageDisplay(ffl);
            i.ShowDialog();
            // ImageDisplay reports the image id after closing; null means the record no longer has
            // an image.
            string s = (string)i.ImageId;
            i.Dispose();
            if (s == null)
            {
                dgr.Height = dgr.MinimumHeight;
                SetNoImage(dgr.Index);
            }
            else
            {
                dgr.Height = 255;
                dgr.Cells["colImage"].Value = SizedImage(Global.g_CurrentBase.CurrentDataStorage.fflGetImage(s), dataGridView.Columns["colImage"].Width, dgr.Height);
            }            
        }

        private void emailCertificateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataGridViewRow dgr = dataGridView.Rows[dataGridView.SelectedCells[0].RowIndex];
            FFL ffl = Global.g_CurrentBase.CurrentDataStorage.fflGetById((FIRETypes.RowID)dgr.Tag);
            string s = Global.g_CurrentBase.CurrentDataStorage.OwnersData.Name;
            // The subject joins the FFL type name and the owner's name; the body puts two line
            // breaks after the first sentence and signs with the owner's name.
            Tools.Network.Email.SendImage(string.Format("{0} Certificate for {1}", ffl.Type.ToString(), s),
                string.Format("Please find the attached FFL certificate for your files to make future purchases.{0}{0}Thank You,{0}{1}", System.Environment.NewLine, s), ffl);
        }

        private void hideCertificateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataGridViewRow dgr = dataGridView.Rows[dataGridView.SelectedCells[0].RowIndex];
            // The check mark, set from storage in contextMenu_Opening, gives the current state; it
            // is flipped and the marker image swapped before the new state is saved.
            if (hideCertificateToolStripMenuItem.Checked)
            {
                hideCertificateToolStripMenuItem.Checked = false;
                dgr.Cells["colStatus"].Value = null;
                dgr.Cells["colStatus"].Value = Tools.Image.BlankImage(8, 8);
            }
            else
            {
                hideCertificateToolStripMenuItem.Checked = true;
                dgr.Cells["colStatus"].Value = Tools.Resource.GetEmbeddedResourceImage("hiddenIndicator.png");
            }
            Global.g_CurrentBase.CurrentDataStorage.fflHideId((FIRETypes.RowID)dgr.Tag, hideCertificateToolStripMenuItem.Checked);
        }

        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            DataGridViewRow dgr = dataGridView.Rows[dataGridView.SelectedCells[0].RowIndex];
            // Reads the stored hidden flag just before the menu appears, so the check mark matches
            // the selected row.
            hideCertificateToolStripMenuItem.Checked = Global.g_CurrentBase.CurrentDataStorage.fflHidden((FIRETypes.RowID)dgr.Tag);
        }







    
    }

}
