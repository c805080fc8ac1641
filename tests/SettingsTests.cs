/*
 * Checks how Global.Initialize handles the FIRE.bin settings file: first creation, reading it
 * back, upgrading an older file, resetting a damaged one, and a file it cannot open. Start points
 * the install path at the test binaries and disposes the settings from any earlier start. It then
 * runs Initialize, answering its dialogs in order, and returns the list Helpers.Answer gives back
 * for them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FIRE.Tests
{
    public class SettingsTests
    {
        private static string SettingsFile
        {
            get { return Path.Combine(Tools.Pathing.AppDataDirectory, "FIRE.bin"); }
        }

        private static System.Collections.Generic.List<string> Start(params object[] answers)
        {
            Tools.Pathing._InstallingPath = Helpers.BinDirectory;
            if (Global.g_Settings != null)
                Global.g_Settings.Dispose();
            return Helpers.Answer(Global.Initialize, answers);
        }

        [Fact]
        public void FirstRunAsksForTheStorageTypeAndALaterRunReadsItBack()
        {
            File.Delete(SettingsFile);
            // With no file, Initialize asks for the storage type. Answering OK keeps the first
            // type, Access, and writes the file.
            Assert.Equal(new[] { "Storage Selection" }, Start(DialogResult.OK));
            Assert.True(File.Exists(SettingsFile));
            Assert.Equal(StorageContainer.ContainerTypes.MSAccess, Global.g_Settings.TheStorageType);
            Assert.Equal(new[] { "Microsoft Access", "Microsoft SQL Server" }, StorageContainer.AvailableStorageTypes.Select(o => o.Name));

            // A second start finds the file and shows no dialog, with the same type and the schema
            // "FIRE".
            Assert.Empty(Start());
            Assert.Equal(StorageContainer.ContainerTypes.MSAccess, Global.g_Settings.TheStorageType);
            Assert.Equal("FIRE", Global.g_Settings.Schema);
            Assert.True(Global.g_Settings.IsValid);
        }

        [Fact]
        public void AnOlderSettingsFileIsUpgradedAndADamagedOneIsReset()
        {
            File.Delete(SettingsFile);
            using (BinaryWriter w = new BinaryWriter(File.Create(SettingsFile)))
            {
                // BinaryWriter writes each string with a length prefix. These six values make a
                // settings file in an older layout.
                foreach (string value in new[] { "1.3", DateTime.MinValue.ToString(), "note", "2.1.0001", "MSAccess", "" })
                    w.Write(value);
            }
            Assert.Equal(new[] { "Upgrade Successfull" }, Start(DialogResult.OK));
            Assert.Equal(StorageContainer.ContainerTypes.MSAccess, Global.g_Settings.TheStorageType);
            Assert.Equal("FIRE", Global.g_Settings.Schema);
            Global.g_Settings.Dispose();
            using (BinaryReader r = new BinaryReader(File.OpenRead(SettingsFile)))
                Assert.Equal(PersistentStorage.FileVersion, r.ReadString());

            // A few bytes that cannot be read as a whole settings file. Initialize reports an
            // error, asks for the storage type again, and ends with valid settings.
            File.WriteAllBytes(SettingsFile, new byte[] { 3, (byte)'1', (byte)'.', (byte)'4' });
            Assert.Equal(new[] { "Settings File Error", "Storage Selection" }, Start(DialogResult.OK, DialogResult.OK));
            Assert.True(Global.g_Settings.IsValid);
            Assert.Equal(StorageContainer.ContainerTypes.MSAccess, Global.g_Settings.TheStorageType);
        }

        [Fact]
        public void ASettingsFileThatCannotBeOpenedIsReportedAndNeverWritten()
        {
            Start(DialogResult.OK);
            Global.g_Settings.Dispose();
            byte[] before = File.ReadAllBytes(SettingsFile);
            // FileShare.None keeps the file locked while Initialize runs. Each of the two failures
            // is reported, and the settings end up not valid.
            using (File.Open(SettingsFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.Equal(new[] { "Settings File", "Settings File" }, Start(DialogResult.OK, DialogResult.OK));
                Assert.False(Global.g_Settings.IsValid);
            }
            // One that never opened the file is let go, as at a program's end: its finalizer
            // writes nothing.
            new Action(() => new PersistentStorage())();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // Unchanged bytes show that neither the start on the locked file nor the finalizer
            // wrote to it.
            Assert.Equal(before, File.ReadAllBytes(SettingsFile));
        }
    }
}
