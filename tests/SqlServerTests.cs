/*
 * Checks the SQL Server storage option. This covers how the selection dialog reads and builds its
 * connection string, how opening creates or reuses a database, and how switching storage from the
 * menu copies the data or leaves it behind. NewServerFolder points FIRE_SQLSERVER_DIR at a new
 * temporary folder for each test. Opening a server named office leaves office.sqlite in that
 * folder. ChooseServer answers the Storage Selection dialog by picking the second storage type and
 * filling the four fields of its single group box. Switching is driven through
 * storageSettingsToolStripMenuItem_Click, with its dialogs answered in order.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FIRETypes;
using Xunit;

namespace FIRE.Tests
{
    public class SqlServerTests
    {
        private static Control.ControlCollection Fields(Form selection)
        {
            // Single throws unless the dialog has exactly one GroupBox.
            return selection.Controls.OfType<GroupBox>().Single().Controls;
        }

        /// <summary>
        /// Chooses SQL Server in the storage selection and fills its fields.
        /// </summary>
        internal static Func<Form, DialogResult> ChooseServer(string server)
        {
            return f =>
            {
                ((ComboBox)f.Controls["cbType"]).SelectedIndex = 1;
                Fields(f)["tbServer"].Text = server;
                Fields(f)["tbDatabase"].Text = "Fire";
                Fields(f)["tbLogin"].Text = "sa";
                Fields(f)["tbPassword"].Text = "secret";
                return DialogResult.OK;
            };
        }

        private static string NewServerFolder()
        {
            // Ticks make each folder name new, so tests never share a database file.
            string folder = Path.Combine(Path.GetTempPath(), "fire-sqlserver-" + DateTime.Now.Ticks);
            Environment.SetEnvironmentVariable("FIRE_SQLSERVER_DIR", folder);
            return folder;
        }

        [Fact]
        public void TheSelectionShowsTheServerFieldsFromTheSavedStringAndBuildsTheStringToSave()
        {
            // A first run that picks SQL Server, then the selection shown again, as Storage Settings shows it.
            Tools.Pathing._InstallingPath = Helpers.BinDirectory;
            if (Global.g_Settings != null)
                Global.g_Settings.Dispose();
            File.Delete(Path.Combine(Tools.Pathing.AppDataDirectory, "FIRE.bin"));
            // A first run with no settings file picks the server "alpha" and saves its string.
            Helpers.Answer(Global.Initialize, ChooseServer("alpha"));
            StorageTypeSelection selection = new StorageTypeSelection();
            selection.SelectedType = Global.g_Settings.TheStorageType;
            selection.Parameters = Global.g_Settings.Parameters;
            string[] shown = null;
            Helpers.Answer(() => selection.ShowDialog(), (Func<Form, DialogResult>)(f =>
            {
                // The fields are read before anything is changed, which proves they were parsed
                // from the saved string.
                shown = new[] { "tbServer", "tbDatabase", "tbLogin", "tbPassword" }.Select(n => Fields(f)[n].Text).ToArray();
                Fields(f)["tbServer"].Text = "beta";
                return DialogResult.OK;
            }));
            Assert.Equal(new[] { "alpha", "Fire", "sa", "secret" }, shown);
            Assert.Equal(StorageContainer.ContainerTypes.MSSqlServer, selection.SelectedType);
            // The saved string puts server, database, login and password under the keys server,
            // database, uid and pwd, separated by ";". Here it carries the edited server name.
            Assert.Equal("server=beta;database=Fire;uid=sa;pwd=secret", selection.Parameters);
        }

        [Fact]
        public void OpeningCreatesTheDatabaseOnFirstUseVerifiesItNextTimeAndKeepsTheData()
        {
            string folder = NewServerFolder();
            Helpers.NewAccessStorage();
            Global.g_Settings.TheStorageType = StorageContainer.ContainerTypes.MSSqlServer;
            Global.g_Settings.Parameters = "server=office;database=Fire;uid=sa;pwd=secret";
            // The settings are changed directly and the storage is reopened. The first open
            // creates the database file, verifies it and fills in the nine licence types.
            Assert.True(Global.g_CurrentBase.InitializeMyStorage(false));
            Storage_Data s = Global.g_CurrentBase.CurrentDataStorage;
            Assert.Equal(StorageContainer.ContainerTypes.MSSqlServer, s.MyStorageType);
            Assert.True(File.Exists(Path.Combine(folder, "office.sqlite")));
            Assert.True(s.IsVerified);
            Assert.Equal(9, s.sFFLTypesCount());

            Assert.True(s.fflNew("03", new DateTime(2030, 1, 1), "1-23-456", "Dealer", "1 Main St", "", Helpers.Picture(System.Drawing.Color.Red)));
            RowID ffl = Storage_Data.LastIDStored;
            Assert.True(s.pNew(new Permit(new DateTime(2021, 2, 3), new DateTime(2026, 2, 3), "TX", "P-1", null)));
            Assert.True(s.bbNew(new bbDescription { Model = "1911", Serial = "S-1", Type = "3" }, new bbReceipt { Date = new DateTime(2020, 5, 1), FFLId = ffl, PurchasePrice = 650m }));
            // The storage is closed and opened again. The licence, the permit and the entry come
            // back, and the licence types are not added a second time.
            s.Close(true);

            Assert.True(Global.g_CurrentBase.InitializeMyStorage(false));
            s = Global.g_CurrentBase.CurrentDataStorage;
            Assert.Equal("1-23-456", s.fflGetById(ffl).Number);
            // The permit was stored with the code "TX" and is read back as the full state name.
            Assert.Equal("Texas", s.pGetFirst().State);
            BoundBookEntry e = s.bbGetFirst();
            s.EndSequence();
            Assert.Equal(new DateTime(2020, 5, 1), e.Receipt.Date);
            Assert.Equal("1-23-456", e.recFFLNumber);
            Assert.Equal(9, s.sFFLTypesCount());
        }

        [Fact]
        public void EachDatabaseNamedKeepsItsOwnDataAndAnEmptyNameUsesTheServersDefault()
        {
            NewServerFolder();
            Helpers.NewAccessStorage();
            Global.g_Settings.TheStorageType = StorageContainer.ContainerTypes.MSSqlServer;
            string[] databases = { "FireDB", "OtherDB", "" };
            // The empty name is also used: each of the three opens a separate store.
            foreach (string database in databases)
            {
                Global.g_Settings.Parameters = "server=dbhost;database=" + database + ";uid=sa;pwd=secret";
                Assert.True(Global.g_CurrentBase.InitializeMyStorage(false));
                Assert.True(Global.g_CurrentBase.CurrentDataStorage.fflNew("03", new DateTime(2030, 1, 1), "N-" + database, database, "", "", null));
            }
            foreach (string database in databases)
            {
                Global.g_Settings.Parameters = "server=dbhost;database=" + database + ";uid=sa;pwd=secret";
                Assert.True(Global.g_CurrentBase.InitializeMyStorage(false));
                // Single proves that each database holds only its own licence.
                Assert.Equal("N-" + database, Global.g_CurrentBase.CurrentDataStorage.fflSortedList().Single().Number);
            }
        }

        [Fact]
        public void SwitchingFromAccessToSqlServerWithMigrationCopiesTheDataAcross()
        {
            NewServerFolder();
            Fire fire = FireTests.RestoredSample();
            // ChooseServer("branch") answers the selection, and Yes answers the copy question. The
            // new store then has the sample's four entries, two licences, two permits and its
            // owner data.
            Helpers.Answer(() => fire.storageSettingsToolStripMenuItem_Click(fire, null), ChooseServer("branch"), DialogResult.Yes);
            Storage_Data s = Global.g_CurrentBase.CurrentDataStorage;
            Assert.Equal(StorageContainer.ContainerTypes.MSSqlServer, s.MyStorageType);
            Assert.Equal(4, s.bbCount());
            Assert.Equal(2, s.fflCount());
            Assert.Equal(2, s.pCount());
            Assert.Equal("Lone Star Arms", s.OwnersData.Name);
            Assert.Equal(new DateTime(2022, 11, 11), s.bbGetFirst().Receipt.Date);
            s.EndSequence();
            // The menus stay enabled after the switch.
            Assert.True(fire.fflListToolStripMenuItem.Enabled);
            fire.Close();
        }

        [Fact]
        public void MovingToAnotherDatabaseOrServerAsksToCopyTheDataAndNoOpensItAsItIs()
        {
            NewServerFolder();
            Fire fire = FireTests.RestoredSample();
            Helpers.Answer(() => fire.storageSettingsToolStripMenuItem_Click(fire, null), ChooseServer("branch"), DialogResult.Yes);
            Func<Form, DialogResult> copy2 = f =>
            {
                ChooseServer("branch")(f);
                Fields(f)["tbDatabase"].Text = "Copy2";
                return DialogResult.OK;
            };
            // Moving to a second database on the same server asks the copy question again under
            // the "Storage Settings" caption. Yes copies the four entries.
            Assert.Equal(new[] { "Storage Selection", "Storage Settings" },
                         Helpers.Answer(() => fire.storageSettingsToolStripMenuItem_Click(fire, null), copy2, DialogResult.Yes));
            Assert.Equal(4, Global.g_CurrentBase.CurrentDataStorage.bbCount());
            // Answering No opens the new server's store as it is, which is empty.
            Helpers.Answer(() => fire.storageSettingsToolStripMenuItem_Click(fire, null), ChooseServer("spare"), DialogResult.No);
            Assert.Equal(0, Global.g_CurrentBase.CurrentDataStorage.bbCount());
            fire.Close();
        }

        [Fact]
        public void AServerThatCannotBeOpenedLeavesTheStorageInUseOpenWithItsData()
        {
            NewServerFolder();
            Fire fire = FireTests.RestoredSample();
            // The server's folder does not exist, so the new store cannot be created. The three OK
            // answers close the messages that follow, and the Access storage with its data stays
            // in use.
            Helpers.Answer(() => fire.storageSettingsToolStripMenuItem_Click(fire, null), ChooseServer("no-such-folder/branch"), DialogResult.Yes,
                           DialogResult.OK, DialogResult.OK, DialogResult.OK);
            Storage_Data s = Global.g_CurrentBase.CurrentDataStorage;
            Assert.Equal(StorageContainer.ContainerTypes.MSAccess, s.MyStorageType);
            Assert.Equal(4, s.bbCount());
            fire.Close();
        }

        [Fact]
        public void TheResetStorageSettingsSwitchCopiesTheDataAsTheMenuDoes()
        {
            NewServerFolder();
            FireTests.RestoredSample().Close();
            // A new start: the settings are read again and no storage is open yet.
            Global.g_CurrentBase.CurrentDataStorage.Close(true);
            Global.g_CurrentBase.SetCurrentDataStorage(null);
            Global.g_Settings.Dispose();
            Fire fire = new Fire();
            Global.Initialize();

            // The same switch from a fresh start still copies all four entries.
            Helpers.Answer(() => fire.storageSettingsToolStripMenuItem_Click(fire, null), ChooseServer("annex"), DialogResult.Yes);
            Assert.Equal(StorageContainer.ContainerTypes.MSSqlServer, Global.g_CurrentBase.CurrentDataStorage.MyStorageType);
            Assert.Equal(4, Global.g_CurrentBase.CurrentDataStorage.bbCount());
            fire.Close();
        }
    }
}
