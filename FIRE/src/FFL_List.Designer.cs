namespace FIRE
{
    partial class FFL_List
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.emailCertificateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hideCertificateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fflColumn1 = new MyDataGridViewCustomColumns.FFLColumn();
            this.calendarColumn1 = new MyDataGridViewCustomColumns.CalendarColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colStatus = new System.Windows.Forms.DataGridViewImageColumn();
            this.colFFLType = new MyDataGridViewCustomColumns.FFLColumn();
            this.colExpirationDate = new MyDataGridViewCustomColumns.CalendarColumn();
            this.colNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPremisesAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colMailingAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colImage = new System.Windows.Forms.DataGridViewImageColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colStatus,
            this.colFFLType,
            this.colExpirationDate,
            this.colNumber,
            this.colName,
            this.colPremisesAddress,
            this.colMailingAddress,
            this.colImage});
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(0, 0);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView.Size = new System.Drawing.Size(572, 269);
            this.dataGridView.TabIndex = 1;
            this.dataGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView_CellBeginEdit);
            this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEndEdit);
            this.dataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseClick);
            this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView_CellPainting);
            this.dataGridView.DoubleClick += new System.EventHandler(this.dataGridView_DoubleClick);
            this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyDown);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteToolStripMenuItem,
            this.updateImageToolStripMenuItem,
            this.deleteImageToolStripMenuItem,
            this.zoomImageToolStripMenuItem,
            this.emailCertificateToolStripMenuItem,
            this.hideCertificateToolStripMenuItem});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(171, 158);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.deleteToolStripMenuItem.Text = "Delete Entry";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // updateImageToolStripMenuItem
            // 
            this.updateImageToolStripMenuItem.Name = "updateImageToolStripMenuItem";
            this.updateImageToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.updateImageToolStripMenuItem.Text = "Update Image";
            this.updateImageToolStripMenuItem.Click += new System.EventHandler(this.updateImageToolStripMenuItem_Click);
            // 
            // deleteImageToolStripMenuItem
            // 
            this.deleteImageToolStripMenuItem.Name = "deleteImageToolStripMenuItem";
            this.deleteImageToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.deleteImageToolStripMenuItem.Text = "Delete Image";
            this.deleteImageToolStripMenuItem.Click += new System.EventHandler(this.deleteImageToolStripMenuItem_Click);
            // 
            // zoomImageToolStripMenuItem
            // 
            this.zoomImageToolStripMenuItem.Name = "zoomImageToolStripMenuItem";
            this.zoomImageToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.zoomImageToolStripMenuItem.Text = "Zoom Image";
            this.zoomImageToolStripMenuItem.Click += new System.EventHandler(this.zoomImageToolStripMenuItem_Click);
            // 
            // emailCertificateToolStripMenuItem
            // 
            this.emailCertificateToolStripMenuItem.Name = "emailCertificateToolStripMenuItem";
            this.emailCertificateToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.emailCertificateToolStripMenuItem.Text = "Email Certificate";
            this.emailCertificateToolStripMenuItem.Click += new System.EventHandler(this.emailCertificateToolStripMenuItem_Click);
            // 
            // hideCertificateToolStripMenuItem
            // 
            this.hideCertificateToolStripMenuItem.Name = "hideCertificateToolStripMenuItem";
            this.hideCertificateToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
            this.hideCertificateToolStripMenuItem.Text = "Certificate Hidden";
            this.hideCertificateToolStripMenuItem.Click += new System.EventHandler(this.hideCertificateToolStripMenuItem_Click);
            // 
            // fflColumn1
            // 
            this.fflColumn1.HeaderText = "FFL Type";
            this.fflColumn1.Name = "fflColumn1";
            this.fflColumn1.Width = 250;
            // 
            // calendarColumn1
            // 
            this.calendarColumn1.HeaderText = "Expiration Date";
            this.calendarColumn1.Name = "calendarColumn1";
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.HeaderText = "Number";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.HeaderText = "Name";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.Width = 150;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.HeaderText = "Premises Address";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.Width = 200;
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.HeaderText = "Mailing Address";
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.Width = 200;
            // 
            // colStatus
            // 
            this.colStatus.Frozen = true;
            this.colStatus.HeaderText = "colStatus";
            this.colStatus.MinimumWidth = 12;
            this.colStatus.Name = "colStatus";
            this.colStatus.ReadOnly = true;
            this.colStatus.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colStatus.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.colStatus.Width = 12;
            // 
            // colFFLType
            // 
            this.colFFLType.Frozen = true;
            this.colFFLType.HeaderText = "FFL Type";
            this.colFFLType.Name = "colFFLType";
            this.colFFLType.Width = 250;
            // 
            // colExpirationDate
            // 
            this.colExpirationDate.HeaderText = "Expiration Date";
            this.colExpirationDate.Name = "colExpirationDate";
            // 
            // colNumber
            // 
            this.colNumber.HeaderText = "Number";
            this.colNumber.Name = "colNumber";
            // 
            // colName
            // 
            this.colName.HeaderText = "Name";
            this.colName.Name = "colName";
            this.colName.Width = 150;
            // 
            // colPremisesAddress
            // 
            this.colPremisesAddress.HeaderText = "Premises Address";
            this.colPremisesAddress.Name = "colPremisesAddress";
            this.colPremisesAddress.Width = 200;
            // 
            // colMailingAddress
            // 
            this.colMailingAddress.HeaderText = "Mailing Address";
            this.colMailingAddress.Name = "colMailingAddress";
            this.colMailingAddress.Width = 200;
            // 
            // colImage
            // 
            this.colImage.HeaderText = "Image";
            this.colImage.MinimumWidth = 500;
            this.colImage.Name = "colImage";
            this.colImage.Width = 500;
            // 
            // FFL_List
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(572, 269);
            this.Controls.Add(this.dataGridView);
            this.Name = "FFL_List";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "FFL List";
            this.Load += new System.EventHandler(this.FFL_List_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem updateImageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteImageToolStripMenuItem;
        private MyDataGridViewCustomColumns.FFLColumn fflColumn1;
        private MyDataGridViewCustomColumns.CalendarColumn calendarColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewImageColumn colStatus;
        private MyDataGridViewCustomColumns.FFLColumn colFFLType;
        private MyDataGridViewCustomColumns.CalendarColumn colExpirationDate;
        private System.Windows.Forms.DataGridViewTextBoxColumn colNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn colName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPremisesAddress;
        private System.Windows.Forms.DataGridViewTextBoxColumn colMailingAddress;
        private System.Windows.Forms.DataGridViewImageColumn colImage;
        private System.Windows.Forms.ToolStripMenuItem zoomImageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem emailCertificateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem hideCertificateToolStripMenuItem;
    }
}
