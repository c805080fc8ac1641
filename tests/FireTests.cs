/*
 * Drives the main window, Fire, through the global storage and settings: a first start on a new
 * installation, a cancelled first start, restore and backup from the menu, the private DoRestore
 * and DoDataUpdate of Program, and the storage settings menu. RestoredSample gives other test
 * classes a window whose storage holds the sample backup. NewInstallation deletes the settings
 * file and the database, so Global.Initialize behaves as it does on a first run. The titles that
 * Helpers.Answer returns show which dialogs appeared and in what order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FIRE.Tests
{
    public class FireTests
    {
        /// <summary>
        /// Goes up from the build folder to the tests/data folder next to it.
        /// </summary>
        internal static string Sample
        {
            get { return Path.GetFullPath(Path.Combine(Helpers.BinDirectory, "..", "tests", "data", "sample.fbk")); }
        }

        /// <summary>
        /// The main window on a storage restored from the sample backup, as the /restore switch
        /// gives it.
        /// </summary>
        internal static Fire RestoredSample()
        {
            // The returned storage is not kept here, because the window and the checks reach it
            // through Global.g_CurrentBase.
            Helpers.NewAccessStorage();
            Fire fire = new Fire();
            fire.Show();
            fire.openFileDialog.FileName = Sample;
            // Two dialogs are answered OK, and the window's restoreStatus must end as Restored.
            Helpers.Answer(() => fire.restoreToolStripMenuItem.PerformClick(), DialogResult.OK, DialogResult.OK);
            Assert.Equal(Fire.RestoreStatus.Restored, fire.restoreStatus);
            return fire;
        }

        /// <summary>
        /// The first start of a new process on a new installation: no settings file, no database
        /// and no storage yet.
        /// </summary>
        private static void NewInstallation()
        {
            // Uses the same install path and settings disposal as Helpers.NewAccessStorage, but
            // stops before any storage is created.
            Tools.Pathing._InstallingPath = Helpers.BinDirectory;
            if (Global.g_Settings != null)
                Global.g_Settings.Dispose();
            File.Delete(Path.Combine(Tools.Pathing.AppDataDirectory, "FIRE.bin"));
            File.Delete(Path.Combine(Tools.Pathing.AppDataDirectory, "Fires.accdb"));
            // Clears the current storage so that nothing from an earlier test stays open.
            Global.g_CurrentBase.SetCurrentDataStorage(null);
        }

        [Fact]
        public void FirstRunCreatesTheDatabaseAndOpensTheMainWindowAndASecondStartOpensStraightIntoIt()
        {
            NewInstallation();

            Fire fire = new Fire();
            // The first run must show exactly one window, "Storage Selection", and OK accepts the
            // choice it offers.
            Assert.Equal(new[] { "Storage Selection" }, Helpers.Answer(Global.Initialize, DialogResult.OK));
            fire.Show();
            Assert.Same(fire, gFire._MdiParent);
            Assert.True(File.Exists(Path.Combine(Tools.Pathing.AppDataDirectory, "Fires.accdb")));
            // Expects nine FFL types to be loaded on the new database.
            Assert.Equal(9, Global.FFLTypes.GetLength(0));
            Assert.False(fire.fflListToolStripMenuItem.Enabled);
            fire.Close();

            // Disposes the settings so that the second Initialize reads the file written by the
            // first run. The Empty check then requires that no dialog appears.
            Global.g_Settings.Dispose();
            fire = new Fire();
            Assert.Empty(Helpers.Answer(Global.Initialize));
            fire.Show();
            Assert.True(Global.g_CurrentBase.ValidStorage);
            fire.Close();
        }

        [Fact]
        public void ACancelledFirstStartSaysSoOnceOpensWithoutDataMenusAndStorageSettingsThenSetUpAWorkingStorage()
        {
            NewInstallation();

            Fire fire = new Fire();
            // After the storage selection is cancelled, Show gets three OK answers but must show
            // only one "Initialize Storage" window. The unused answers show that the message comes
            // just once.
            Helpers.Answer(Global.Initialize, DialogResult.Cancel);
            Assert.Equal(new[] { "Initialize Storage" }, Helpers.Answer(fire.Show, DialogResult.OK, DialogResult.OK, DialogResult.OK));
            Assert.False(fire.restoreToolStripMenuItem.Enabled);

            Assert.Equal(new[] { "Storage Selection", "Storage Settings" },
                         Helpers.Answer(() => fire.storageSettingsToolStripMenuItem_Click(fire, null), DialogResult.OK, DialogResult.Yes, DialogResult.OK));
            fire.openFileDialog.FileName = Sample;
            Helpers.Answer(() => fire.restoreToolStripMenuItem.PerformClick(), DialogResult.OK, DialogResult.OK);
            Assert.Equal(4, Global.g_CurrentBase.CurrentDataStorage.bbCount());
            fire.Close();
        }

        [Fact]
        public void RestoreTellsRestoredAbortedOrErroredAsTheRestoreSwitchReadsIt()
        {
            Fire fire = RestoredSample();
            Assert.Equal(4, Global.g_CurrentBase.CurrentDataStorage.bbCount());
            Assert.True(fire.fflListToolStripMenuItem.Enabled && fire.boundBookToolStripMenuItem.Enabled);
            // DoRestore is private and static, so it is reached through reflection, and Invoke
            // returns its result as a boxed bool.
            MethodInfo doRestore = typeof(Program).GetMethod("DoRestore", BindingFlags.NonPublic | BindingFlags.Static);

            bool result = true;
            // Cancelling the first dialog must set Aborted and return false.
            Helpers.Answer(() => result = (bool)doRestore.Invoke(null, new object[] { fire }), DialogResult.Cancel);
            Assert.Equal(Fire.RestoreStatus.Aborted, fire.restoreStatus);
            Assert.False(result);

            // A .pdb file from the build folder stands for a file that is not a backup. It must
            // set Errored and leave the four entries in place.
            fire.openFileDialog.FileName = Path.Combine(Helpers.BinDirectory, "clsCommon.pdb");
            Helpers.Answer(() => result = (bool)doRestore.Invoke(null, new object[] { fire }), DialogResult.OK, DialogResult.OK, DialogResult.OK);
            Assert.Equal(Fire.RestoreStatus.Errored, fire.restoreStatus);
            Assert.False(result);
            Assert.Equal(4, Global.g_CurrentBase.CurrentDataStorage.bbCount());
            fire.Close();
        }

        [Fact]
        public void BackupFromTheMenuIsReadBackByRestoreAndTheUpdateSwitchAppliesAnUpdateFile()
        {
            Fire fire = RestoredSample();
            // The tick count makes the file name different on each run.
            string file = Path.Combine(Path.GetTempPath(), "fire-menu-backup-" + DateTime.Now.Ticks + ".fbk");
            fire.saveFileDialog.FileName = file;
            Helpers.Answer(() => fire.backupToolStripMenuItem.PerformClick(), DialogResult.OK, DialogResult.OK);
            fire.Close();

            // Restores the menu backup into a new empty storage. The four entries and two permits
            // must match the sample.
            Helpers.NewAccessStorage();
            fire = new Fire();
            fire.Show();
            fire.openFileDialog.FileName = file;
            Helpers.Answer(() => fire.restoreToolStripMenuItem.PerformClick(), DialogResult.OK, DialogResult.OK);
            Assert.Equal(4, Global.g_CurrentBase.CurrentDataStorage.bbCount());
            Assert.Equal(2, Global.g_CurrentBase.CurrentDataStorage.pCount());

            fire.openFileDialog.FileName = Path.GetFullPath(Path.Combine(Helpers.BinDirectory, "..", "tests", "data", "update.dat"));
            MethodInfo doDataUpdate = typeof(Program).GetMethod("DoDataUpdate", BindingFlags.NonPublic | BindingFlags.Static);
            // The data update asks twice, answered OK and then No, and the second window must be
            // titled "Confirm". Afterwards FADescription for key "6" must return "Muzzleloader".
            List<string> asked = Helpers.Answer(() => doDataUpdate.Invoke(null, new object[] { fire }), DialogResult.OK, DialogResult.No);
            Assert.Equal("Confirm", asked[1]);
            Assert.Equal("Muzzleloader", Global.FADescription("6"));
            fire.Close();
        }

        [Fact]
        public void StorageSettingsShowTheSelectionAgainAndReopenTheChosenStorage()
        {
            Fire fire = RestoredSample();
            Storage_Data before = Global.g_CurrentBase.CurrentDataStorage;
            // One OK selects the storage again. This must give a new storage object that still
            // holds the same four entries.
            Assert.Equal(new[] { "Storage Selection" }, Helpers.Answer(() => fire.storageSettingsToolStripMenuItem_Click(fire, null), DialogResult.OK));
            Assert.NotSame(before, Global.g_CurrentBase.CurrentDataStorage);
            Assert.True(Global.g_CurrentBase.ValidStorage);
            Assert.Equal(4, Global.g_CurrentBase.CurrentDataStorage.bbCount());

            // Cancelling the selection must leave the storage type as MSAccess.
            Helpers.Answer(() => fire.storageSettingsToolStripMenuItem_Click(fire, null), DialogResult.Cancel);
            Assert.Equal(StorageContainer.ContainerTypes.MSAccess, Global.g_Settings.TheStorageType);
            fire.Close();
        }
    }
}
