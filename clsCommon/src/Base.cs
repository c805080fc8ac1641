/*
 * Owns the current data storage and the hooks other code uses to hear about owner-data and status
 * changes. The storage is created lazily: the first read of CurrentDataStorage runs
 * InitializeMyStorage, which builds a container of the configured type through CreateStorage and
 * opens it. When migrating, InitializeMyStorage clones the previous OLE DB storage into the new
 * one, or reopens the previous one if the new one fails to open.
 */
using System;
using System.Windows.Forms;

namespace FIRE
{    
    public class Base
    {
        public TempFileManager TempFileCache = new TempFileManager();
        public delegate void deleOwnerDataStatusChanged(object Sender, OwnerData NewOwnersData);
        /// <summary>
        /// Both delegates start out bound to static no-op handlers, so they can be invoked without
        /// a null check before anyone subscribes.
        /// </summary>
        public deleOwnerDataStatusChanged OnOwnerDataChanged = new deleOwnerDataStatusChanged(OnOwnerDataChangedDummy);
        public delegate void deleStatusUpdate(object sender, StatusData sd);
        public deleStatusUpdate OnDBStatusChanged = new deleStatusUpdate(OnDBStatusUpdateDummy);
        private Storage_Data DataStorage;
        public ToolStripStatusLabel StatusLabel;
        private short _MaxEntries;
        public Reports TheReport;

        /// <summary>
        /// Checks the storage of Global.g_CurrentBase rather than this instance. Reading
        /// CurrentDataStorage there may itself create and open the storage, and a storage whose
        /// open failed is non-null but reports false here.
        /// </summary>
        public bool ValidStorage
        {
            get
            {
                bool bResult = true;
                if (Global.g_CurrentBase.CurrentDataStorage == null)
                    bResult = false;
                else if (!Global.g_CurrentBase.CurrentDataStorage.IsOpen)
                    bResult = false;
                return bResult;
            }
        }

        public string FirearmIdToDescription(string Id)
        {
            return Global.FADescription(Id);
        }

        private static void OnDBStatusUpdateDummy(object o, StatusData s) { }
        private static void OnOwnerDataChangedDummy(object o, OwnerData s) { }
        public Int16 MaxEntries
        {
            get 
            {
                // When no value was set this returns -1: 128 shifts to 256 and back to 128, OR 240
                // gives 240, 240 - 242 gives -2, and -2 OR 255 sets the low byte, giving -1.
                long l;
                l = 128;
                l = l << 1;
                l = l >> 1;
                l = l | 240;
                l = l  - (l + 2);
                l = l | 255;

                if (_MaxEntries != 0)
                    return _MaxEntries;
                else
                    return (Int16.Parse(l.ToString()));
            }
            set { _MaxEntries = value; }
        }

        public Storage_Data CreateStorage(StorageContainer.ContainerTypes type)
        {

            Storage_Data result = null;

            // Any existing storage is closed before the new one is built, even if building it then
            // fails.
            if (DataStorage != null)
                DataStorage.Close(true);

            try
            {
                result = StorageContainer.CreateTheStorage(type);
            }
            catch (Exception)
            {
                // No storage class for this type (none was chosen yet): the result stays null.
            }

            return result;
        }
        /// <summary>
        /// Replaces the held storage without closing the old one or opening the new one.
        /// </summary>
        internal void SetCurrentDataStorage(Storage_Data value)
        {
            DataStorage = value;
        }
        public Storage_Data CurrentDataStorage
        {
            get
            {
                if (DataStorage == null)
                    InitializeMyStorage();

                return DataStorage;
            }
        }
        private void InitializeMyStorage()
        {
            InitializeMyStorage(false);
        }
        internal bool InitializeMyStorage(bool MigrateData)
        {
            bool result = false;
            // The previous storage is kept so it can be cloned into the new one or restored;
            // CreateStorage closes it in the next step.
            Storage_Data Backup = DataStorage;

            DataStorage = CreateStorage(Global.g_Settings.TheStorageType);

            if (DataStorage == null)
            {
                MessageBox.Show("Failed to initialize the storage container.", "Initialize Storage");
                result = false;
            }
            else
            {
                result = DataStorage.Open();

                if (result)
                {
                    // Data is copied only when migrating and both the old and new storage are OLE
                    // DB containers; the result then reflects the clone, not just the open.
                    if ((DataStorage is Storage_OleDB) &&
                        (Backup is Storage_OleDB))
                    {
                        if (MigrateData)
                            result = Backup.Clone(DataStorage);
                    }
                }
                else
                {
                    // On a failed open during migration, the previous (already closed) storage
                    // becomes current again and is opened again.
                    if (MigrateData)
                    {
                        MessageBox.Show("Failed to open " + DataStorage.MyName + " storage.  Reverting back to " +
                              Backup.MyName + " storage.", "Initialize Storage");
                        DataStorage = Backup;
                        DataStorage.Open();
                    }
                    else
                    {
                        MessageBox.Show("Failed to open " + DataStorage.MyName + " storage.",
                                        "Initialize Storage");
                    }
                }
            }
            return result;
        }
    }
}
