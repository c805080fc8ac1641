using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FIRE.Tests
{
    public class FireTests
    {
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
            Helpers.NewAccessStorage();
            Fire fire = new Fire();
            fire.Show();
            fire.openFileDialog.FileName = Sample;
            Helpers.Answer(() => fire.restoreToolStripMenuItem.PerformClick(), DialogResult.OK, DialogResult.OK);
            Assert.Equal(Fire.RestoreStatus.Restored, fire.restoreStatus);
            return fire;
        }

        [Fact]
        public void FirstRunCreatesTheDatabaseAndOpensTheMainWindowAndASecondStartOpensStraightIntoIt()
        {
            Tools.Pathing._InstallingPath = Helpers.BinDirectory;
            if (Global.g_Settings != null)
                Global.g_Settings.Dispose();
            File.Delete(Path.Combine(Tools.Pathing.AppDataDirectory, "FIRE.bin"));
            File.Delete(Path.Combine(Tools.Pathing.AppDataDirectory, "Fires.accdb"));
            // A new process has no storage yet.
            Global.g_CurrentBase.SetCurrentDataStorage(null);

            Fire fire = new Fire();
            Assert.Equal(new[] { "Storage Selection" }, Helpers.Answer(Global.Initialize, DialogResult.OK));
            fire.Show();
            Assert.Same(fire, gFire._MdiParent);
            Assert.True(File.Exists(Path.Combine(Tools.Pathing.AppDataDirectory, "Fires.accdb")));
            Assert.Equal(9, Global.FFLTypes.GetLength(0));
            Assert.False(fire.fflListToolStripMenuItem.Enabled);
            fire.Close();

            Global.g_Settings.Dispose();
            fire = new Fire();
            Assert.Empty(Helpers.Answer(Global.Initialize));
            fire.Show();
            Assert.True(Global.g_CurrentBase.ValidStorage);
            fire.Close();
        }

        [Fact]
        public void RestoreTellsRestoredAbortedOrErroredAsTheRestoreSwitchReadsIt()
        {
            Fire fire = RestoredSample();
            Assert.Equal(4, Global.g_CurrentBase.CurrentDataStorage.bbCount());
            Assert.True(fire.fflListToolStripMenuItem.Enabled && fire.boundBookToolStripMenuItem.Enabled);
            MethodInfo doRestore = typeof(Program).GetMethod("DoRestore", BindingFlags.NonPublic | BindingFlags.Static);

            bool result = true;
            Helpers.Answer(() => result = (bool)doRestore.Invoke(null, new object[] { fire }), DialogResult.Cancel);
            Assert.Equal(Fire.RestoreStatus.Aborted, fire.restoreStatus);
            Assert.False(result);

            fire.openFileDialog.FileName = Path.Combine(Helpers.BinDirectory, "clsCommon.pdb");
            Helpers.Answer(() => result = (bool)doRestore.Invoke(null, new object[] { fire }), DialogResult.OK, DialogResult.OK, DialogResult.OK);
            Assert.Equal(Fire.RestoreStatus.Errored, fire.restoreStatus);
            Assert.False(result);
            Assert.Equal(4, Global.g_CurrentBase.CurrentDataStorage.bbCount());
            fire.Close();
        }
    }
}
