/*
 * Collects the receipt details for a firearm: purchase price, date, the FFL (license) it was
 * received under, a free-text name/address/license-number box, and a receipt image. LoadLicenses
 * fills the license combo from the current data storage, and SetFFL shows or hides the license
 * fields according to the storage's ShowFFL flag. The MassUpdate flag blocks dirty tracking while
 * code sets values, so only changes made with MassUpdate and NoNotify both false reach IsDirty.
 * The Paint handler moves the image panel under whichever fields are visible and resizes the
 * control to fit.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ctrlFrmFirearm_Receipt
{
	public class ctrlFrmFiream_Receipt : System.Windows.Forms.UserControl, FIRE.Interfaces.IFireFFL
	{
        // A reference to the current FFL
        private Object CurrentLicense;

		private bool _IsDirty = false;
		/// <summary>
		/// When true, ValueChanged leaves IsDirty alone even outside a MassUpdate.
		/// </summary>
		public bool NoNotify = false;

		private System.Drawing.Image _TheImage	= null;
		/// <summary>
		/// Null means the image button opens an upload dialog and holds the Image object itself.
		/// Otherwise it is passed to the image display dialog and the image is tracked by ImageId.
		/// </summary>
		public Object ContainerType = null;
		private System.Windows.Forms.Label lblRLic;
		private System.Windows.Forms.Label lblRDate;
		private System.Windows.Forms.Label lblRName2;
		private System.Windows.Forms.Label lblRName3;
		private System.Windows.Forms.ComboBox receiptUnderLicense;
		private System.Windows.Forms.Label lblRName1;
		private System.Windows.Forms.TextBox receiptNameLic;
		private System.Windows.Forms.DateTimePicker dateTimePicker;
		private System.Windows.Forms.Panel panelImage;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox receiptReceiptImage;
		private System.Windows.Forms.Button btnReceiptImage;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox purchasePrice;
	
		// Required designer variable.
		private System.ComponentModel.IContainer components = null;
		private Object _ImageId = null;

        /// <summary>
        /// Rebuilds the license list, restores the selection and resets field visibility.
        /// </summary>
        public void IFFLShowChanged(object sender)
        {
            SetFFL();
        }
        /// <summary>
        /// Runs when the FFL list changes, but only rebuilds while FFLs are shown.
        /// </summary>
        public void IFFLListUpdated(object sender)
        {
            if (FIRE.Global.g_CurrentBase.CurrentDataStorage.ShowFFL)
            {
                // LoadLicenses resets the selection to 0, so the old index is put back afterwards.
                // It is restored by position, not by value, and stays within a shorter list.
                int hld = this.receiptUnderLicense.SelectedIndex;
                LoadLicenses();
                receiptUnderLicense.SelectedIndex = Math.Min(hld, receiptUnderLicense.Items.Count - 1);
            }
        }

        /// <summary>
        /// Rebuilds the list, then selects CurrentLicense or entry 0, the "no license" entry.
        /// Visibility of the license fields follows ShowFFL.
        /// </summary>
        private void SetFFL()
        {
            if(FIRE.Global.g_CurrentBase.CurrentDataStorage.ShowFFL)
            {
                LoadLicenses();
                if (CurrentLicense == null)
                    receiptUnderLicense.SelectedIndex = 0;
                else
                    receiptUnderLicense.SelectedValue = CurrentLicense;

                lblRName1.Visible = lblRName2.Visible = lblRName3.Visible =
                lblRLic.Visible = receiptUnderLicense.Visible =
                receiptNameLic.Visible = true;
            }
            else
            {
                lblRName1.Visible = lblRName2.Visible = lblRName3.Visible =
                lblRLic.Visible = receiptUnderLicense.Visible =
                receiptNameLic.Visible = false;
            }
            // Called directly so the name box matches the selection even if setting the index
            // raised no event. When ShowFFL is false the handler returns at once.
            receiptUnderLicense_SelectedIndexChanged(null, null);
        }
        

		public ctrlFrmFiream_Receipt()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		internal Image TheImage
		{
			get { return _TheImage; }
		}
		/// <summary>
		/// Starts true, so nothing is marked dirty until Load or ClearFields sets it false.
		/// </summary>
		public bool MassUpdate = true;
		/// <summary>
		/// The setter also loads and shows the image for the id, except while the control sits in a
		/// designer.
		/// </summary>
		public Object ImageId
		{
			get { return _ImageId; }
			set 
			{ 
				_ImageId = value; 
				if(this.Site == null || ! this.Site.DesignMode)
					ShowImage(value);
			}
		}
		/// <summary>
		/// Upload path: on OK the returned Image is shown directly and ImageId is left unchanged.
		/// Display path: the dialog may replace the id, and the image is shown again from the final
		/// id.
		/// </summary>
		private void btnReceiptImage_Click(object sender, System.EventArgs e)
		{
			if(ContainerType == null)
			{
				using (FIRE.ImageUpload imageUpload = new FIRE.ImageUpload())
				{
					imageUpload.TheImage	= null;
					if(imageUpload.ShowDialog() == DialogResult.OK)
					{
						ShowImage(imageUpload.TheImage);
						return;
					}
				}
			}
			else
			{
				using (FIRE.ImageDisplay imageDisplay = new FIRE.ImageDisplay(ContainerType))
				{
					imageDisplay.ImageId			= ImageId;
					imageDisplay.ShowDialog();
					// Get the new image id ... could have been updated
					ImageId							= imageDisplay.ImageId;
				}
				ShowImage(ImageId);
			}
		}

        /// <summary>
        /// Fired when we change the underlicense combo box.
        /// Enable the licencse name if they want it; otherwise, don't
        /// allow editing.
        /// </summary>
		public void receiptUnderLicense_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            if (!FIRE.Global.g_CurrentBase.CurrentDataStorage.ShowFFL)
                return;  // don't worry about anything

			// Index 0 is the "no license" entry added first by LoadLicenses, so the name box and
			// its labels are hidden for it.
			if(receiptUnderLicense.SelectedIndex == 0)
			{
				receiptNameLic.Visible	=	false;
                lblRName1.Visible = lblRName2.Visible = lblRName3.Visible = false;
			}
			else
			{
				receiptNameLic.Visible	= 
					lblRName1.Visible = lblRName2.Visible = lblRName3.Visible 
					= true;
			}
		}

		/// <summary>
		/// While MassUpdate is true the setter does nothing at all. Otherwise it stores the flag
		/// and passes it to the shared IIsDirty helper.
		/// </summary>
		internal bool IsDirty
		{
			get { return _IsDirty; }
			set 
			{
				if(MassUpdate) return;
				_IsDirty = value;
				FIRE.Interfaces.Helpers.IIsDirty(this, value);
			}
		}
		#region LoadLicenses
        private FIRE.AddValue CreateAddValue(FIRE.FFL ffl)
        {
            return new FIRE.AddValue(CreateDisplay(ffl), CreateValue(ffl));
        }
        /// <summary>
        /// Builds the combo text as the type's formal name followed by the number and short
        /// expiration date in parentheses.
        /// </summary>
        private String CreateDisplay(FIRE.FFL ffl)
        {
            return FIRE.FFLType.ToFormalName(ffl.Type) +
                " (" + ffl.Number + ", " +
                ffl.Expiration.ToShortDateString() + ")";
        }
        private String CreateValue(FIRE.FFL ffl)
        {
            return ffl.Id.ToString();
        }

        /// <summary>
        /// DataSource is cleared before Items.Clear because a bound combo box does not allow its
        /// Items to be changed.
        /// </summary>
        private void LoadLicenses()
        {
            // Reset the combo box.
            this.receiptUnderLicense.DataSource = null;
            this.receiptUnderLicense.Items.Clear();

            // Put together an ArrayList.
            ArrayList a = new ArrayList();

            // Add the "no license" entry.
            a.Add(new FIRE.AddValue(FIRE.FFLType.ToLongName(FIRE.FFLTypes.Any), "00"));
             
            // Add each FFL in the ddb.
            for (FIRE.FFL ffl = FIRE.Global.g_CurrentBase.CurrentDataStorage.fflGetFirst(); ffl != null;
                ffl = FIRE.Global.g_CurrentBase.CurrentDataStorage.fflGetNext(ffl))
            {
                // Hidden licenses are only listed when no license is set or when they are the current one.
                if (!ffl.Hidden || CurrentLicense == null || ffl.Id.Id == (String)CurrentLicense)
                {
                    // Only add to the form if we're pushing to the right forms.
                    if (this.ParentForm.Name == "BoundBook" ||
                        ( this.ParentForm.Name == "BoundBook_New" && ! ffl.Hidden ) )
                    {
                        a.Add(CreateAddValue(ffl));
                    }
                }
            }
            // Free the memory for rts.
            FIRE.Global.g_CurrentBase.CurrentDataStorage.EndSequence();

            this.receiptUnderLicense.DataSource     = a;
            this.receiptUnderLicense.DisplayMember  = "Display";
            this.receiptUnderLicense.ValueMember    = "Value";
            // Always starts at entry 0; callers that want another selection set it afterwards.
            this.receiptUnderLicense.SelectedIndex = 0;
            // Has no effect while MassUpdate is true, which holds during Load and UnderLicense.
            IsDirty = false;
        }

		#endregion
		#region fflID - stored within the control

		/// <summary>
		/// Parses the selected value, which is the id string from CreateValue or "00" for entry 0.
		/// When nothing is selected, "FFL00" is parsed instead.
		/// </summary>
		internal FIRETypes.RowID fflID
		{ 
			get	
			{
                if (this.receiptUnderLicense.SelectedIndex >= 0)
                    return FIRETypes.RowID.Parse(this.receiptUnderLicense.SelectedValue);
                else
                    return FIRETypes.RowID.Parse("FFL00");
			} 
		}
		#endregion fflID - stored within the control

		#region ShowImage(theImageId)
        /// <summary>
        /// Takes either an Image, which is stored and shown scaled, or an id, which is looked up
        /// through bbGetReceiptImage. A null id clears the picture box.
        /// </summary>
        private void ShowImage(Object theImageId)
		{
			if(theImageId is Image)
			{
				_TheImage							= (Image)theImageId;
				receiptReceiptImage.Image	= FIRE.Tools.Image.scaleImage(TheImage, receiptReceiptImage.Width, receiptReceiptImage.Height);
                theImageId = null;
			}
			else
			{
				_TheImage	= FIRE.Global.g_CurrentBase.CurrentDataStorage.bbGetReceiptImage(theImageId);
				receiptReceiptImage.Image = (theImageId == null) ? null :
					FIRE.Tools.Image.scaleImage(TheImage, receiptReceiptImage.Width, receiptReceiptImage.Height);
			}
		}
		#endregion ShowImage(theImageId)

		/// <summary>
		/// With the designer layout and the name box visible, its bottom is 110+83=193. That puts
		/// the panel Top at 199 and the control height at 199+67+21=287.
		/// </summary>
		private void ctrlFrmFiream_Receipt_Paint(object sender, PaintEventArgs e)
		{
			if(receiptUnderLicense.Visible)
			{
				if(receiptNameLic.Visible)
				{
					panelImage.Top	= receiptNameLic.Bottom + 6;
				}
				else
				{
					panelImage.Top	= receiptUnderLicense.Bottom + 6;
				}
			}
			else
			{
				panelImage.Top		= dateTimePicker.Bottom + 6;
			}
			// Set the height of the control
			this.Height	= panelImage.Top + panelImage.Height + 21;


		}

		#region ValueChanged
		/// <summary>
		/// Shared by the price, date and name boxes and by the license combo's value changes.
		/// </summary>
		private void ValueChanged(object sender, System.EventArgs e)
		{
			if(!MassUpdate && !NoNotify)
				IsDirty = true;
		}
		#endregion ValueChanged

		/// <summary>
		/// Resets date and name under MassUpdate so the reset is not marked dirty. It always leaves
		/// MassUpdate false, whatever it was before. Price and license are not changed.
		/// </summary>
		public void ClearFields()
		{			
			MassUpdate	= true;
			Date			= System.DateTime.Today;
			NameLic		= string.Empty;
			MassUpdate	= false;
		}

		#region Date
		internal DateTime Date
		{
			get	{ return dateTimePicker.Value;}
			set	{ dateTimePicker.Value	= value;}
		}
		#endregion Date

		#region NameLic
		internal string NameLic
		{
			// Both get and set trim, so leading and trailing blanks are never stored.
			get	{ return receiptNameLic.Text.Trim(); }
			set
			{	
				receiptNameLic.Text	= value.Trim();
			}
		}
		#endregion NameLic

        private DateTime MyValue = DateTime.MinValue;

        /// <summary>
        /// Set underlicense. We should be able to do a RowID, string, or FFL;
        /// FFL is preferred as we'll be using the type property shortly.
        /// </summary>
        internal Object UnderLicense
        {
            get { return this.receiptUnderLicense.SelectedValue; }
            // Accepts a RowID, a String or an FFL and throws for any other type. A hidden license
            // disables the combo so the choice stays fixed. SetFFL then rebuilds the list and
            // selects the license, with MassUpdate true so the control is not marked dirty.
            set
            {
                MassUpdate = true;
                receiptUnderLicense.Enabled = true;
                if (value is FIRETypes.RowID)
                {
                    if (FIRE.Global.g_CurrentBase.CurrentDataStorage.fflGetById((FIRETypes.RowID)value).Hidden)
                        receiptUnderLicense.Enabled = false;
                    CurrentLicense = value.ToString();
                    receiptUnderLicense_SelectedIndexChanged(null, null);
                }
                else if (value is String)  // our case
                {
                    if (FIRE.Global.g_CurrentBase.CurrentDataStorage.fflGetById(FIRETypes.RowID.Parse((String)value)).Hidden)
                        receiptUnderLicense.Enabled = false;
                    CurrentLicense = ((String)value).Trim();
                    receiptUnderLicense_SelectedIndexChanged(null, null);
                }
                else if (value is FIRE.FFL)
                {
                    if (((FIRE.FFL)value).Hidden)
                        receiptUnderLicense.Enabled = false;
                    CurrentLicense = ((FIRE.FFL)value).Id.ToString();
                }
                else
                {
                    throw new FIRE.Exception(FIRE.SeverityLevel.Major, FIRE.LogLevel.Error,
                        null, "UnderLicense must be of type RowID or String");
                }
                SetFFL();
                MassUpdate = false;
            }
        }

		/// <summary>
		/// 0 means the "no license" entry is selected, and -1 means nothing is selected.
		/// </summary>
		internal int UnderLicenseIndex
		{
            get { return this.receiptUnderLicense.SelectedIndex; }
		}

		internal string PurchasePrice
		{
			get	{ return purchasePrice.Text.Trim(); }
			set
			{	
				purchasePrice.Text	= value;
			}
		}

		/// <summary>
		/// Builds the license list without marking the control dirty. Afterwards MassUpdate is
		/// false, so later edits mark the control dirty.
		/// </summary>
		internal void ctrlFrmFiream_Receipt_Load(object sender, System.EventArgs e)
		{
			MassUpdate = true;
            SetFFL();
			MassUpdate = false;
		}

		#region Dispose
		/// <summary>
		/// Disposes the designer container when disposing is true, then calls the base.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion Dispose

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblRLic = new System.Windows.Forms.Label();
			this.lblRDate = new System.Windows.Forms.Label();
			this.lblRName2 = new System.Windows.Forms.Label();
			this.lblRName3 = new System.Windows.Forms.Label();
			this.receiptUnderLicense = new System.Windows.Forms.ComboBox();
			this.lblRName1 = new System.Windows.Forms.Label();
			this.receiptNameLic = new System.Windows.Forms.TextBox();
			this.dateTimePicker = new System.Windows.Forms.DateTimePicker();
			this.panelImage = new System.Windows.Forms.Panel();
			this.receiptReceiptImage = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnReceiptImage = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.purchasePrice = new System.Windows.Forms.TextBox();
			this.panelImage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.receiptReceiptImage)).BeginInit();
			this.SuspendLayout();
			// 
			// lblRLic
			// 
			this.lblRLic.AutoSize = true;
			this.lblRLic.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblRLic.Location = new System.Drawing.Point(8, 74);
			this.lblRLic.Name = "lblRLic";
			this.lblRLic.Size = new System.Drawing.Size(66, 13);
			this.lblRLic.TabIndex = 64;
			this.lblRLic.Text = "Under Lic:";
			this.lblRLic.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblRDate
			// 
			this.lblRDate.AutoSize = true;
			this.lblRDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblRDate.Location = new System.Drawing.Point(34, 47);
			this.lblRDate.Name = "lblRDate";
			this.lblRDate.Size = new System.Drawing.Size(38, 13);
			this.lblRDate.TabIndex = 60;
			this.lblRDate.Text = "Date:";
			this.lblRDate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblRName2
			// 
			this.lblRName2.AutoSize = true;
			this.lblRName2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblRName2.Location = new System.Drawing.Point(4, 128);
			this.lblRName2.Name = "lblRName2";
			this.lblRName2.Size = new System.Drawing.Size(67, 13);
			this.lblRName2.TabIndex = 62;
			this.lblRName2.Text = "Address or";
			this.lblRName2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblRName3
			// 
			this.lblRName3.AutoSize = true;
			this.lblRName3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblRName3.Location = new System.Drawing.Point(-1, 144);
			this.lblRName3.Name = "lblRName3";
			this.lblRName3.Size = new System.Drawing.Size(79, 13);
			this.lblRName3.TabIndex = 63;
			this.lblRName3.Text = "License No.:";
			this.lblRName3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// receiptUnderLicense
			// 
			this.receiptUnderLicense.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.receiptUnderLicense.FormattingEnabled = true;
			this.receiptUnderLicense.Location = new System.Drawing.Point(81, 71);
			this.receiptUnderLicense.Name = "receiptUnderLicense";
			this.receiptUnderLicense.Size = new System.Drawing.Size(527, 21);
			this.receiptUnderLicense.TabIndex = 2;
			this.receiptUnderLicense.SelectedIndexChanged += new System.EventHandler(this.receiptUnderLicense_SelectedIndexChanged);
			this.receiptUnderLicense.SelectedValueChanged += new System.EventHandler(this.ValueChanged);
			// 
			// lblRName1
			// 
			this.lblRName1.AutoSize = true;
			this.lblRName1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblRName1.Location = new System.Drawing.Point(8, 110);
			this.lblRName1.Name = "lblRName1";
			this.lblRName1.Size = new System.Drawing.Size(64, 13);
			this.lblRName1.TabIndex = 61;
			this.lblRName1.Text = "Name and";
			this.lblRName1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// receiptNameLic
			// 
			this.receiptNameLic.AcceptsReturn = true;
			this.receiptNameLic.Location = new System.Drawing.Point(81, 110);
			this.receiptNameLic.Multiline = true;
			this.receiptNameLic.Name = "receiptNameLic";
			this.receiptNameLic.Size = new System.Drawing.Size(527, 83);
			this.receiptNameLic.TabIndex = 3;
			this.receiptNameLic.TextChanged += new System.EventHandler(this.ValueChanged);
			// 
			// dateTimePicker
			// 
			this.dateTimePicker.Location = new System.Drawing.Point(81, 45);
			this.dateTimePicker.Name = "dateTimePicker";
			this.dateTimePicker.Size = new System.Drawing.Size(527, 20);
			this.dateTimePicker.TabIndex = 1;
			this.dateTimePicker.ValueChanged += new System.EventHandler(this.ValueChanged);
			// 
			// panelImage
			// 
			this.panelImage.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.panelImage.Controls.Add(this.receiptReceiptImage);
			this.panelImage.Controls.Add(this.label1);
			this.panelImage.Controls.Add(this.btnReceiptImage);
			this.panelImage.Location = new System.Drawing.Point(11, 199);
			this.panelImage.Name = "panelImage";
			this.panelImage.Size = new System.Drawing.Size(597, 67);
			this.panelImage.TabIndex = 68;
			// 
			// receiptReceiptImage
			// 
			this.receiptReceiptImage.ErrorImage = null;
			this.receiptReceiptImage.Location = new System.Drawing.Point(11, 8);
			this.receiptReceiptImage.Name = "receiptReceiptImage";
			this.receiptReceiptImage.Size = new System.Drawing.Size(50, 50);
			this.receiptReceiptImage.TabIndex = 69;
			this.receiptReceiptImage.TabStop = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(121, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(376, 13);
			this.label1.TabIndex = 68;
			this.label1.Text = "Click the image button if you would like to view/update an image of the receipt";
			// 
			// btnReceiptImage
			// 
			this.btnReceiptImage.Location = new System.Drawing.Point(259, 35);
			this.btnReceiptImage.Name = "btnReceiptImage";
			this.btnReceiptImage.Size = new System.Drawing.Size(75, 23);
			this.btnReceiptImage.TabIndex = 0;
			this.btnReceiptImage.Text = "Image";
			this.btnReceiptImage.UseVisualStyleBackColor = true;
			this.btnReceiptImage.Click += new System.EventHandler(this.btnReceiptImage_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(12, 7);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(60, 13);
			this.label2.TabIndex = 69;
			this.label2.Text = "Purchase";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(32, 20);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(51, 13);
			this.label3.TabIndex = 70;
			this.label3.Text = "Price: $";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// purchasePrice
			// 
			this.purchasePrice.Location = new System.Drawing.Point(81, 17);
			this.purchasePrice.Name = "purchasePrice";
			this.purchasePrice.Size = new System.Drawing.Size(203, 20);
			this.purchasePrice.TabIndex = 0;
			this.purchasePrice.TextChanged += new System.EventHandler(this.ValueChanged);
			// 
			// ctrlFrmFiream_Receipt
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.purchasePrice);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.panelImage);
			this.Controls.Add(this.dateTimePicker);
			this.Controls.Add(this.lblRLic);
			this.Controls.Add(this.lblRDate);
			this.Controls.Add(this.lblRName2);
			this.Controls.Add(this.lblRName3);
			this.Controls.Add(this.receiptUnderLicense);
			this.Controls.Add(this.lblRName1);
			this.Controls.Add(this.receiptNameLic);
			this.Name = "ctrlFrmFiream_Receipt";
			this.Size = new System.Drawing.Size(619, 283);
			this.Load += new System.EventHandler(this.ctrlFrmFiream_Receipt_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ctrlFrmFiream_Receipt_Paint);
			this.panelImage.ResumeLayout(false);
			this.panelImage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.receiptReceiptImage)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		
		#endregion Component Designer generated code
	}
}
