/*
 * Builds the main MDI window in code: File, Lists and Reports menus, a tool bar mirroring four
 * menu items, and a status bar whose label is handed to Global. Menu clicks open child windows
 * through gFire, or run backup, restore, update and storage-settings tasks against
 * Global.g_CurrentBase's current data storage. UpdateMenus enables items from what the storage
 * holds and rebuilds the Bound Book submenu, and the tool bar buttons then copy their menu items'
 * Enabled state. After a task that changes data, DataChanged reloads settings, tells the open
 * windows and reruns UpdateMenus.
 */
using System;
using System.Windows.Forms;
using FIRE.Interfaces;

namespace FIRE
{
    /// <summary>
    /// The main MDI window: its menus and tool bar reach every list, report and storage task, and
    /// its status label shows the program's messages.
    /// </summary>
    public class Fire : Form
    {
        /// <summary>
        /// How the last restore ended.
        /// </summary>
        public enum RestoreStatus { NotRun, Aborted, Errored, Restored }

        /// <summary>
        /// The restore handler sets this: Restored on success, Aborted on cancel or when the file
        /// still reads as a backup, Errored when it does not. It is internal, so other classes can
        /// read how the last restore went.
        /// </summary>
        internal RestoreStatus restoreStatus = RestoreStatus.NotRun;

        /// <summary>
        /// Kept as fields rather than locals so that UpdateMenus can enable them and the tool bar
        /// buttons can point at them.
        /// </summary>
        internal readonly ToolStripMenuItem backupToolStripMenuItem = new ToolStripMenuItem("&Backup...");
        internal readonly ToolStripMenuItem restoreToolStripMenuItem = new ToolStripMenuItem("&Restore...");
        internal readonly ToolStripMenuItem updateToolStripMenuItem = new ToolStripMenuItem("&Update...");
        internal readonly ToolStripMenuItem storageSettingsToolStripMenuItem = new ToolStripMenuItem("&Storage Settings...");
        internal readonly ToolStripMenuItem fflListToolStripMenuItem = new ToolStripMenuItem("&FFL List");
        internal readonly ToolStripMenuItem permitListToolStripMenuItem = new ToolStripMenuItem("&Permit List");
        internal readonly ToolStripMenuItem firearmListToolStripMenuItem = new ToolStripMenuItem("&Firearm List");
        internal readonly ToolStripMenuItem boundBookToolStripMenuItem = new ToolStripMenuItem("&Bound Book");
        internal readonly ToolStripMenuItem policeToolStripMenuItem = new ToolStripMenuItem("P&olice...");
        internal readonly ToolStripMenuItem permitsToolStripMenuItem = new ToolStripMenuItem("Per&mits");
        internal readonly ToolStripMenuItem masterToolStripMenuItem = new ToolStripMenuItem("&Master");
        internal readonly ToolStripMenuItem billOfSaleToolStripMenuItem = new ToolStripMenuItem("Bill of &Sale...");
        /// <summary>
        /// Both dialogs are shared by the tasks; AskFile sets the title before each showing.
        /// </summary>
        internal readonly OpenFileDialog openFileDialog = new OpenFileDialog();
        internal readonly SaveFileDialog saveFileDialog = new SaveFileDialog();
        /// <summary>
        /// Each button's Tag holds the menu item it mirrors, and UpdateToolBarStati casts it back.
        /// </summary>
        private readonly ToolStrip toolBar = new ToolStrip();
        private readonly ToolStripStatusLabel statusLabel = new ToolStripStatusLabel();

        public Fire()
        {
            Text = "F.I.R.E. " + Global.g_Version;
            IsMdiContainer = true;
            Size = new System.Drawing.Size(1200, 760);
            // The 1200 by 760 size is the size the window takes when it is restored from
            // maximized.
            WindowState = FormWindowState.Maximized;

            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            ToolStripMenuItem exit = new ToolStripMenuItem("E&xit");
            file.DropDownItems.AddRange(new ToolStripItem[] { backupToolStripMenuItem, restoreToolStripMenuItem, updateToolStripMenuItem,
                                                              new ToolStripSeparator(), storageSettingsToolStripMenuItem, new ToolStripSeparator(), exit });
            ToolStripMenuItem lists = new ToolStripMenuItem("&Lists");
            lists.DropDownItems.AddRange(new ToolStripItem[] { fflListToolStripMenuItem, permitListToolStripMenuItem });
            ToolStripMenuItem reports = new ToolStripMenuItem("&Reports");
            reports.DropDownItems.AddRange(new ToolStripItem[] { firearmListToolStripMenuItem, boundBookToolStripMenuItem, policeToolStripMenuItem,
                                                                 permitsToolStripMenuItem, masterToolStripMenuItem, billOfSaleToolStripMenuItem });
            MenuStrip menu = new MenuStrip();
            menu.Items.AddRange(new ToolStripItem[] { file, lists, reports });
            // Setting MainMenuStrip makes this the form's main menu, which an MDI parent uses to
            // merge its children's menus.
            MainMenuStrip = menu;

            backupToolStripMenuItem.Click += backupToolStripMenuItem_Click;
            restoreToolStripMenuItem.Click += restoreToolStripMenuItem_Click;
            updateToolStripMenuItem.Click += updateToolStripMenuItem_Click;
            storageSettingsToolStripMenuItem.Click += storageSettingsToolStripMenuItem_Click;
            exit.Click += (s, e) => Close();
            // Each click creates a new form instance and passes it to gFire.
            fflListToolStripMenuItem.Click += (s, e) => gFire.newMdi(new FFL_List());
            permitListToolStripMenuItem.Click += (s, e) => gFire.newMdi(new Permit_List());
            firearmListToolStripMenuItem.Click += (s, e) => gFire.newMdiFirearmListReport();
            policeToolStripMenuItem.Click += (s, e) => gFire.newMdiPoliceReport();
            permitsToolStripMenuItem.Click += (s, e) => gFire.newMdi(new Report_Permits());
            masterToolStripMenuItem.Click += (s, e) => gFire.newMdi(new Report_Master());
            billOfSaleToolStripMenuItem.Click += billOfSaleToolStripMenuItem_Click;

            // The tool bar repeats the most used menu items.
            foreach (ToolStripMenuItem item in new[] { fflListToolStripMenuItem, permitListToolStripMenuItem, firearmListToolStripMenuItem, backupToolStripMenuItem })
            {
                // The copy gives each button's lambda its own menu item to click.
                ToolStripMenuItem menuItem = item;
                // Ampersands are removed and trailing dots trimmed, so "&Backup..." becomes
                // "Backup" and "&FFL List" becomes "FFL List".
                myToolStripButton button = new myToolStripButton { Text = menuItem.Text.Replace("&", string.Empty).TrimEnd('.'), Tag = menuItem };
                // The button clicks its menu item, so both run the same handler.
                button.Click += (s, e) => menuItem.PerformClick();
                toolBar.Items.Add(button);
            }

            StatusStrip status = new StatusStrip();
            // Spring lets the label take all the width the status strip has left.
            statusLabel.Spring = true;
            statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            status.Items.Add(statusLabel);
            // Docking works from the last control to the first, so in this order the status bar
            // docks at the bottom and the menu strip sits above the tool bar.
            Controls.AddRange(new Control[] { toolBar, menu, status });

            // Backup, restore and update all use the same .fbk filter.
            openFileDialog.Filter = saveFileDialog.Filter = "F.I.R.E. backup (*.fbk)|*.fbk|All files|*.*";
            // gFire gets this form as _MdiParent before any menu can open a child window.
            gFire._MdiParent = this;
            Global.g_SetStatusMessage(statusLabel);
            // Storage opens on Load, after construction; the storage settings handler checks
            // Visible to catch calls made before that.
            Load += (s, e) => OpenStorage();
        }

        /// <summary>
        /// Opens the chosen storage and loads the type values the lists and reports look up.
        /// </summary>
        private void OpenStorage()
        {
            // Settings are initialised only when UpdateMenus reports valid storage, so missing
            // storage leaves them unloaded.
            if (UpdateMenus())
                Global.g_InitializeSettings();
        }

        /// <summary>
        /// Enables what the stored data allows, and lists a Bound Book report for each licence.
        /// The storage is asked for once (a missing one says so each time it is asked for); the
        /// result tells whether it is open.
        /// </summary>
        internal bool UpdateMenus()
        {
            bool valid = Global.g_CurrentBase.ValidStorage;
            // storage stays null when the storage is invalid, and every use below is guarded by
            // valid.
            Storage_Data storage = valid ? Global.g_CurrentBase.CurrentDataStorage : null;
            // Example: 3 bound book entries and no permits enable Firearm List and Bill of Sale,
            // leave Permit List and Permits off, and enable Police and Master through the entries.
            bool entries = valid && storage.bbCount() > 0;
            bool permits = valid && storage.pCount() > 0;
            backupToolStripMenuItem.Enabled = restoreToolStripMenuItem.Enabled = updateToolStripMenuItem.Enabled = valid;
            fflListToolStripMenuItem.Enabled = valid && storage.fflCount() > 0;
            permitListToolStripMenuItem.Enabled = permitsToolStripMenuItem.Enabled = permits;
            firearmListToolStripMenuItem.Enabled = billOfSaleToolStripMenuItem.Enabled = entries;
            policeToolStripMenuItem.Enabled = masterToolStripMenuItem.Enabled = entries || permits;

            // The submenu is rebuilt on every call, so repeated calls do not duplicate licences;
            // with invalid storage it stays empty.
            boundBookToolStripMenuItem.DropDownItems.Clear();
            if (valid)
            {
                foreach (FFL ffl in storage.fflSortedList())
                {
                    // The id is copied to a local so that each click lambda opens the Bound Book
                    // for its own licence.
                    FIRETypes.RowID id = ffl.Id;
                    ToolStripMenuItem item = new ToolStripMenuItem(FFLType.ToFormalName(ffl.Type) + " " + ffl.Number);
                    item.ShortcutKeys = FFLType.Shortcut(ffl.Type);
                    item.Click += (s, e) => gFire.newMdiBoundBookReport(id);
                    boundBookToolStripMenuItem.DropDownItems.Add(item);
                }
            }
            // The Bound Book menu is disabled when no licence is listed.
            boundBookToolStripMenuItem.Enabled = boundBookToolStripMenuItem.DropDownItems.Count > 0;
            // The tool bar is refreshed only after every menu state above is final.
            UpdateToolBarStati();
            return valid;
        }

        internal void UpdateToolBarStati()
        {
            // Every tool bar item is expected to carry a ToolStripMenuItem in its Tag; the four
            // buttons the constructor adds do.
            foreach (ToolStripItem button in toolBar.Items)
                button.Enabled = ((ToolStripMenuItem)button.Tag).Enabled;
        }

        /// <summary>
        /// Asks for a file through the dialog; null when cancelled.
        /// </summary>
        private string AskFile(FileDialog Dialog, string Title)
        {
            Dialog.Title = Title;
            return Dialog.ShowDialog(this) == DialogResult.OK ? Dialog.FileName : null;
        }

        /// <summary>
        /// Tells every open window that the stored data changed.
        /// </summary>
        private void DataChanged()
        {
            // Settings reload first, then the open lists are told, then the menus follow the new
            // counts.
            Global.g_InitializeSettings();
            Helpers.IFFLListUpdated(this);
            Helpers.IPermitListUpdate(this);
            Helpers.IBBListUpdated(this);
            UpdateMenus();
        }

        private void backupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string file = AskFile(saveFileDialog, "Backup");
            // A cancelled dialog skips the backup, and a null result writes no status message.
            BackupRestoreStats stats = file == null ? null : Global.g_CurrentBase.CurrentDataStorage.Backup(file);
            if (stats != null)
                Global.g_SetStatusMessage(SeverityLevel.Information, "Backup written to " + file + ": " + stats);
        }

        private void restoreToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string file = AskFile(openFileDialog, "Restore");
            BackupRestoreStats stats = file == null ? null : Global.g_CurrentBase.CurrentDataStorage.Restore(file);
            if (stats != null)
            {
                // The status is set to Restored before DataChanged refreshes the windows and menus
                // from the restored data.
                restoreStatus = RestoreStatus.Restored;
                DataChanged();
                Global.g_SetStatusMessage(SeverityLevel.Information, "Restored from " + file + ": " + stats);
            }
            else
            {
                // With no statistics the restore was cancelled, or the file was refused as no
                // backup; a file whose statistics can be read is a backup.
                restoreStatus = file == null || IsBackupFile(file) ? RestoreStatus.Aborted : RestoreStatus.Errored;
            }
        }

        /// <summary>
        /// True when Populate can read the statistics footer. Any exception gives false: an
        /// unreadable file, a file shorter than the eight-byte offset, or a wrong signature.
        /// </summary>
        private static bool IsBackupFile(string file)
        {
            try
            {
                using (System.IO.FileStream stream = System.IO.File.OpenRead(file))
                    new BackupRestoreStats().Populate(stream);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        private void updateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string file = AskFile(openFileDialog, "Update");
            // DataChanged and the message follow only when Update returns true.
            if (file != null && Global.g_CurrentBase.CurrentDataStorage.Update(file))
            {
                DataChanged();
                Global.g_SetStatusMessage(SeverityLevel.Information, "Update applied from " + file);
            }
        }

        /// <summary>
        /// Shows the storage selection again; a changed choice is saved and opened, the data
        /// copied across when the user wants it.
        /// </summary>
        internal void storageSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The /resetstoragesettings switch comes here before Load has opened the storage: open
            // it first, so that its data can be copied.
            if (!Visible)
                OpenStorage();
            // The dialog opens preset to the current type and parameters.
            StorageTypeSelection sts = new StorageTypeSelection();
            sts.SelectedType = Global.g_Settings.TheStorageType;
            sts.Parameters = Global.g_Settings.Parameters;
            if (sts.ShowDialog(this) != DialogResult.OK)
                return;

            // The copy question is asked only when the type or parameters differ; an unchanged
            // choice never migrates.
            bool migrate = (sts.SelectedType != Global.g_Settings.TheStorageType || sts.Parameters != Global.g_Settings.Parameters) &&
                           MessageBox.Show("Copy the data stored now into the new storage?", "Storage Settings",
                                           MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            // The new choice is stored in the settings before ReloadStorage runs.
            Global.g_Settings.TheStorageType = sts.SelectedType;
            Global.g_Settings.Parameters = sts.Parameters;
            // All child windows close before the storage is switched, so none keeps showing the
            // old data.
            foreach (Form child in MdiChildren)
                child.Close();
            // DataChanged runs only when ReloadStorage reports success.
            if (Global.ReloadStorage(true, migrate))
                DataChanged();
        }

        /// <summary>
        /// A bill of sale for the first entry chosen in the print selection. As with the police
        /// report, an open bill is brought to the front before any selection is asked for.
        /// </summary>
        private void billOfSaleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only one bill of sale window exists at a time; an open one is activated instead.
            Form open = Array.Find(MdiChildren, f => f is Report_BOS);
            if (open != null)
            {
                open.Activate();
                return;
            }
            PrintSelection selection = new PrintSelection();
            // Only the first chosen entry is used; pressing OK with no entry chosen opens nothing.
            if (selection.ShowDialog(this) == DialogResult.OK && selection.alBBEntriesSel.Count > 0)
                gFire.newMdi(new Report_BOS(new BoundBookEntry { Id = (FIRETypes.RowID)selection.alBBEntriesSel[0] }));
        }
    }
}
