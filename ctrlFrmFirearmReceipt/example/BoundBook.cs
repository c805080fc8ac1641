using System;
using System.Windows.Forms;
using FIRE;
using FIRETypes;

namespace ctrlFrmFirearm_Receipt
{
    /// <summary>
    /// Example: the receipt part of a bound book entry form, on the storage F.I.R.E. keeps. With a
    /// bound book entry id as its argument it shows that entry's receipt; without, a new one.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Global.Initialize();
            if (!Global.g_CurrentBase.ValidStorage)
                return;
            Global.g_InitializeSettings();
            Application.Run(new BoundBook(args.Length > 0 ? Global.g_CurrentBase.CurrentDataStorage.bbGetById(RowID.Parse(args[0])) : null));
        }
    }

    /// <summary>
    /// The host the control expects: a form named BoundBook that is told when the receipt is
    /// edited, and hands the licence list changes (told to open forms) on to the control.
    /// </summary>
    internal class BoundBook : Form, FIRE.Interfaces.IDirty, FIRE.Interfaces.IFireFFL
    {
        internal readonly ctrlFrmFiream_Receipt Receipt = new ctrlFrmFiream_Receipt();
        internal bool Dirty;

        public BoundBook(BoundBookEntry Entry)
        {
            Name = "BoundBook";
            Text = "Receipt";
            ClientSize = new System.Drawing.Size(Receipt.Width + 20, 480);
            Receipt.Location = new System.Drawing.Point(10, 10);
            Controls.Add(Receipt);
            if (Entry == null)
                return;

            // The stored values go in before the control loads, so they do not count as edits.
            Receipt.ContainerType = Entry;
            Receipt.Date = Entry.Receipt.Date;
            Receipt.NameLic = Entry.Receipt.NameAddrLicNo;
            Receipt.PurchasePrice = Entry.Receipt.PurchasePrice.ToString("0.00");
            Receipt.ImageId = Entry.ReceiptImageId;
            if (Global.g_CurrentBase.CurrentDataStorage.fflGetById(Entry.Receipt.FFLId) != null)
                Receipt.UnderLicense = Entry.Receipt.FFLId;
        }

        public void IFFLListUpdated(object sender)
        {
            Receipt.IFFLListUpdated(sender);
        }

        public void IFFLShowChanged(object sender)
        {
            Receipt.IFFLShowChanged(sender);
        }

        public void IIsDirty(object sender, bool IsDirty)
        {
            Dirty = IsDirty;
            Text = IsDirty ? "Receipt *" : "Receipt";
        }
    }
}
