/*
 * Lists every bound book entry and permit of the current storage as checkable items that carry
 * their row ids. Closing with OK copies the checked ids into the two ArrayLists in list order, so
 * callers should read them only after ShowDialog returns.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace FIRE
{
    /// <summary>
    /// Chooses the bound book entries and permits a report shows. On OK, alBBEntriesSel holds the
    /// chosen entries' ids and alPermitsSel the chosen permits' ids.
    /// </summary>
    internal class PrintSelection : Form
    {
        internal readonly CheckedListBox lbEntries = new CheckedListBox();
        internal readonly CheckedListBox lbPermits = new CheckedListBox();
        /// <summary>
        /// Both lists start empty and are filled only when the dialog closes with OK.
        /// </summary>
        internal ArrayList alBBEntriesSel = new ArrayList();
        internal ArrayList alPermitsSel = new ArrayList();

        public PrintSelection()
        {
            Text = "Print Selection";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(620, 420);
            Storage_Data storage = Global.g_CurrentBase.CurrentDataStorage;

            lbEntries.DisplayMember = lbPermits.DisplayMember = "Display";
            lbEntries.CheckOnClick = lbPermits.CheckOnClick = true;
            // Each walk starts at the first row and follows the storage's next links until null.
            for (BoundBookEntry e = storage.bbGetFirst(); e != null; e = storage.bbGetNext(e))
                lbEntries.Items.Add(new AddValue(e.descLongForm, e.Id));
            for (Permit p = storage.pGetFirst(); p != null; p = storage.pGetNext(p))
                lbPermits.Items.Add(new AddValue(p.State + " " + p.Number, p.Id));
            // EndSequence is called once, after both walks have finished.
            storage.EndSequence();

            Label entries = new Label { Text = "Bound book entries", AutoSize = true, Location = new Point(10, 10) };
            lbEntries.SetBounds(10, 30, 600, 200);
            Label permits = new Label { Text = "Permits", AutoSize = true, Location = new Point(10, 240) };
            lbPermits.SetBounds(10, 260, 600, 110);
            Controls.AddRange(new Control[] { entries, lbEntries, permits, lbPermits });
            StorageTypeSelection.AddButtons(this, "OK", 385);

            FormClosing += (s, e) =>
            {
                // Any other result leaves both lists empty.
                if (DialogResult != DialogResult.OK)
                    return;
                // CheckedItems yields the items in list order, so the ids keep the order in which
                // they are shown.
                foreach (AddValue v in lbEntries.CheckedItems)
                    alBBEntriesSel.Add(v.Value);
                foreach (AddValue v in lbPermits.CheckedItems)
                    alPermitsSel.Add(v.Value);
            };
        }
    }
}
