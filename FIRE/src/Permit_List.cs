/*
 * Shows the permits of the current data storage in a grid, one row per permit with its dates,
 * state, number and a scaled image, and lets the user edit cells, delete permits and change
 * images. LoadDataList rebuilds every row by walking pGetFirst/pGetNext and then calling
 * EndSequence; each row's Tag holds the permit Id, and the image cell's Tag holds the image id or
 * null, which the context menu reads to enable the image items. Editing starts only on
 * double-click. CellBeginEdit saves the old value in the cell's Tag and in the shared dgvc field,
 * and CellEndEdit either restores that value or writes the change through pUpdate, reloads the
 * grid and notifies other forms through Helpers.IPermitListUpdate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static FIRE.Tools;
using FIRE.Interfaces;

namespace FIRE
{
    public partial class Permit_List : Form, IFirePermit
    {
        /// <summary>
        /// Cell being edited, set in CellBeginEdit and read by CellEndEdit and the Escape handler;
        /// it is never reset to null, so it keeps the last edited cell.
        /// </summary>
        private DataGridViewCell dgvc;

        /// <summary>
        /// Notifications this form sent itself are ignored, because CellEndEdit already queues its
        /// own reload; BeginInvoke runs the reload on the form's UI thread.
        /// </summary>
        public void IPermitListUpdated(object sender)
        {
            if (sender == this)
                return;
            this.BeginInvoke(new MethodInvoker(LoadDataList));
        }

        public Permit_List()
        {
            this.InitializeComponent();
            this.dataGridView.AllowDrop = false;
            this.dataGridView.AllowUserToAddRows = false;
            this.WindowState = FormWindowState.Maximized;
        }

        /// <summary>
        /// Clearing the Tag makes SetContextMenu disable Remove and Zoom for this row; the height
        /// falls back to the 40 set as MinimumHeight in LoadDataList, and the grey background marks
        /// the missing image.
        /// </summary>
        private void SetNoImage(int iRowIndex)
        {
            dataGridView.Rows[iRowIndex].Cells["colImage"].Tag = null;
            dataGridView.Rows[iRowIndex].Cells["colImage"].Value = NoImage;
            dataGridView.Rows[iRowIndex].Height = dataGridView.Rows[iRowIndex].MinimumHeight;
            dataGridView.Rows[iRowIndex].Cells["colImage"].Style.BackColor = Color.LightGray;
        }


        /// <summary>
        /// Builds a new 8x8 blank image on every read.
        /// </summary>
        System.Drawing.Image NoImage
        {
            get
            {
                return Tools.Image.BlankImage(8, 8);
            }
        }

        private void Permit_List_Load(object sender, EventArgs e)
        {
            LoadDataList();
        }

        internal void LoadDataList()
        {
            // Rows are cleared first, so repeated reloads do not duplicate permits.
            dataGridView.Rows.Clear();
            for (Permit row = Global.g_CurrentBase.CurrentDataStorage.pGetFirst(); row != null; row = Global.g_CurrentBase.CurrentDataStorage.pGetNext(row))
            {
                int iRowIndex = dataGridView.Rows.Add();
                using (DataGridViewRow ThisRow = dataGridView.Rows[iRowIndex])
                {
                    ThisRow.Height = 40;
                    // Set before the image check so that SetNoImage can shrink an image-less row
                    // back to 40.
                    ThisRow.MinimumHeight = ThisRow.Height;
                    ThisRow.Cells["colIssuedDate"].Value = row.IssueDate.ToShortDateString();
                    ThisRow.Cells["colExpireDate"].Value = row.ExpireDate.ToShortDateString();
                    ThisRow.Cells["colState"].Value = row.State;
                    ThisRow.Cells["colNumber"].Value = row.Number;
                    System.Drawing.Image Image = Global.g_CurrentBase.CurrentDataStorage.pGetImage(row.ImageId);
                    if (Image == null)
                    {
                        ThisRow.Cells["colImage"].Tag = null;
                        SetNoImage(ThisRow.Index);
                    }
                    else
                    {
                        // A row with an image grows to 255 and the image is scaled to fit the
                        // image column's width (500) by 255.
                        ThisRow.Height = 255;
                        ThisRow.Cells["colImage"].Tag = row.ImageId;
                        ThisRow.Cells["colImage"].Value = SizedImage(Image, dataGridView.Columns["colImage"].Width, ThisRow.Height);
                        // The scaled copy is a new Bitmap, so the source from pGetImage can be
                        // released here.
                        Image.Dispose();
                    }
                    ThisRow.Tag = row.Id;
                }
            }
            // Ends the pGetFirst/pGetNext walk once every permit has been read.
            Global.g_CurrentBase.CurrentDataStorage.EndSequence();
            // An empty store shows a message and closes the form instead of showing an empty grid.
            if (dataGridView.Rows.Count == 0)
            {
                MessageBox.Show("No data available to display.", "No Data");
                this.Close();
            }
        }

        private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (dgvc == null)
                return;
            // A null value is treated as no change, so the saved starting value is put back and
            // nothing is written to storage.
            if (dgvc.Value == null) //means the cell was not updated by the user
            {
                dgvc.Value = dgvc.Tag; //this sets the cell value to what it was.
                return;
            }
            dgvc.Tag = null;
            // pUpdate gets the grid and the cell's position and reads the new value from the grid
            // itself.
            Global.g_CurrentBase.CurrentDataStorage.pUpdate(dataGridView, e.RowIndex, e.ColumnIndex);
            // The reload is queued with BeginInvoke so that the rows are not cleared while the
            // grid is still inside this edit event.
            this.BeginInvoke(new MethodInvoker(LoadDataList));
            Helpers.IPermitListUpdate(this);
        }

        private void dataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            dgvc = dataGridView[e.ColumnIndex, e.RowIndex];
            dataGridView[e.ColumnIndex, e.RowIndex].Tag = dataGridView[e.ColumnIndex, e.RowIndex].Value; //stores the starting value of the cell for this edit.
        }

        private void dataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape puts back the value saved at edit start before cancelling, so the cell shows
            // its old value.
            if (e.KeyCode == Keys.Escape)
            {
                if (dgvc != null)
                    dgvc.Value = dgvc.Tag;
                dataGridView.CancelEdit();
            }
        }

        private void SetContextMenu(int RowSelected)
        {
            object ImageId = dataGridView.Rows[RowSelected].Cells["colImage"].Tag;
            // The image items are enabled only when the row's image cell holds an image id.
            if (ImageId == null)
                removeImageToolStripMenuItem.Enabled = zoomImageToolStripMenuItem.Enabled = false;
            else
                removeImageToolStripMenuItem.Enabled = zoomImageToolStripMenuItem.Enabled = true;

        }

        private void dataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Negative indices mean a header was clicked, so only right-clicks on real cells open
            // the menu.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && e.Button == MouseButtons.Right)
            {
                // Only the clicked cell stays selected, because every menu handler finds its row
                // through SelectedCells[0].
                foreach (DataGridViewCell c in dataGridView.SelectedCells)
                {
                    c.Selected = false;
                }
                dataGridView[e.ColumnIndex, e.RowIndex].Selected = true;

                Rectangle mouseArea = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                SetContextMenu(e.RowIndex);
                // e.X and e.Y are relative to the cell, so the cell's display rectangle offset is
                // added to place the menu at the pointer.
                contextMenu.Show((Control)sender, mouseArea.Left + e.X, mouseArea.Top + e.Y);
            }

        }

        private void removeImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // pDeleteImage finds its target in the grid itself; the row is reset only when it
            // reports success.
            if (Global.g_CurrentBase.CurrentDataStorage.pDeleteImage(dataGridView))
            {
                SetNoImage(dataGridView.SelectedCells[0].RowIndex);
            }
        }

        private void uploadImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ImageUpload imageUpload = new ImageUpload();
            int RowIndex = this.dataGridView.SelectedCells[0].RowIndex;
            DataGridViewRow Row = dataGridView.Rows[RowIndex];
            // The dialog gets the displayed image only when the row has a stored image, so the
            // blank placeholder is never passed in.
            imageUpload.TheImage = Row.Cells["colImage"].Tag == null
                        ? null
                        : (System.Drawing.Image)Row.Cells["colImage"].Value;
            if (imageUpload.ShowDialog() == DialogResult.OK)
            {
                object strId = null;
                // pUpdateImage returns the new image id, or null when the update failed.
                if ((strId = Global.g_CurrentBase.CurrentDataStorage.pUpdateImage(Row.Tag, imageUpload.TheImage)) != null)
                {
                    Row.Height = 255;
                    Row.Cells["colImage"].Tag = strId;
                    Row.Cells["colImage"].Value = SizedImage(imageUpload.TheImage, dataGridView.Columns["colImage"].Width, Row.Height);
                }
                else
                    MessageBox.Show("Error updating permit picture.", "Error");
            }
            imageUpload.Dispose();
        }

        /// <summary>
        /// Returns a new Bitmap drawn at the size that getScaledImageDimensions computes from the
        /// source size and the target box; the caller owns it.
        /// </summary>
        private System.Drawing.Image SizedImage(System.Drawing.Image bigImage, int width, int height)
        {
            System.Drawing.Size NewSize =
                        Tools.Image.getScaledImageDimensions(bigImage.Width, bigImage.Height, width, height); 
            return new System.Drawing.Bitmap(bigImage, NewSize.Width, NewSize.Height);
        }

        /// <summary>
        /// Image cells keep default painting; other cells paint all parts but the content, then
        /// draw the raw value text at the cell's top-left corner, without padding or alignment.
        /// </summary>
        private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            //Just skip over the cell if it does not need to be painted
            if (e.FormattedValue is System.Drawing.Image)
                return;
            //First let the DataGridViewCell do all the painting it can
            e.Paint(e.CellBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.ContentForeground);

            //Next try to convert the cell value to a string and draw it.
            if (e.Value != null)
            {
                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(e.CellStyle.ForeColor))
                    e.Graphics.DrawString(e.Value.ToString(), e.CellStyle.Font, brush,
                                     e.CellBounds.X, e.CellBounds.Y);
            }
            //Indicate that the cell has been painted and does not need further processing
            e.Handled = true;

        }

        private void dataGridView_DoubleClick(object sender, EventArgs e)
        {
            // The grid only enters edit mode when code asks, so a double-click starts editing the
            // current cell; false leaves its content unselected.
            dataGridView.BeginEdit(false);
        }

        private void zoomImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataGridViewRow Row = dataGridView.Rows[dataGridView.SelectedCells[0].RowIndex];
            FIRE.Permit Item = Global.g_CurrentBase.CurrentDataStorage.pGetById(Row.Tag);

            // The display form is given the whole permit, and after it closes, its ImageId tells
            // which image the permit now has, or null if none.
            ImageDisplay Form = new ImageDisplay(Item);
            Form.ShowDialog();
            string ImageId = (string)Form.ImageId;
            Form.Dispose();
            if (ImageId == null)
            {
                Row.Cells["colImage"].Tag = null;
                SetNoImage(Row.Index);
                return;
            }

            Row.Height = 255;
            Row.Cells["colImage"].Value = SizedImage(Global.g_CurrentBase.CurrentDataStorage.pGetImage(ImageId), dataGridView.Columns["colImage"].Width, Row.Height);

        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int RowIndex = dataGridView.SelectedCells[0].RowIndex;

            // The permit is deleted from storage by the Id in the row's Tag, then only that row is
            // removed instead of reloading the list, and other forms are told to reload.
            Global.g_CurrentBase.CurrentDataStorage.pDelete(dataGridView.Rows[RowIndex].Tag);
            dataGridView.Rows.Remove(dataGridView.Rows[RowIndex]);
            Helpers.IPermitListUpdate(this);

        }
    }
}
