/*
 * Keeps the program's settings in a binary file named FIRE.bin and loads them into an in-memory
 * _TheData record. The file lives in the application data directory or in a given folder.
 * Initialize registers the instance in Global.g_Settings and opens the file. An existing file is
 * read back by Populate; a missing one is filled with defaults, including a storage-selection
 * dialog, and written by Persist. Persist and Populate share one FileStream that each closes when
 * done, so both reopen it through CreateStream first, and ValidateData then sets the flag behind
 * IsValid. Property setters change only memory until Persist runs again.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;

using static FIRE.Tools;

using FIRE;

namespace FIRE
{
    public class PersistentStorage : IDisposable
    {
        #region internal data
        private _TheData TheData = new _TheData();
        /// <summary>
        /// Shared by Persist and Populate. It is null when the file could not be opened, is closed
        /// after each read or write, and is reopened on demand.
        /// </summary>
        private FileStream stMyStream;
        private string strMySettingsPath;
        private bool _Valid;
        #endregion internal data

        #region control

        #region local data
        /// <summary>
        /// Set only by the copy constructor, so the finalizer does not write from a copy.
        /// </summary>
        private bool Cloned;
        #endregion local data

        #region ctor
        public PersistentStorage()
        {
            this.strMySettingsPath  = System.IO.Path.Combine(Tools.Pathing.AppDataDirectory,"FIRE.bin");
        }


        public PersistentStorage(string path)
        {
            this.strMySettingsPath = Path.Combine(path,"FIRE.bin");
        }

        /// <summary>
        /// Writes the settings when the object is collected, unless it is a copy. Dispose
        /// suppresses finalization, so after Dispose this write does not happen and Persist must be
        /// called explicitly.
        /// </summary>
        ~PersistentStorage()
        {
            if (!Cloned)
            {
                this.Persist();
            }
        }

        public void Initialize()
        {
            // The global is assigned before the file is opened, so it refers to this instance even
            // when opening or reading fails.
            Global.g_Settings = this;
            this.OpenCreateFile();
        }

        /// <summary>
        /// Copies the seven data fields but not the path, stream or validity flag. The copy
        /// therefore starts with IsValid false, and its Persist returns without writing because the
        /// stream is null.
        /// </summary>
        public PersistentStorage(PersistentStorage CopyFrom)
        {
            Cloned = true;
            TheData.FileVersionRelease = CopyFrom.TheData.FileVersionRelease;
            TheData.LastBackupDateTime = CopyFrom.TheData.LastBackupDateTime;
            TheData.Note = CopyFrom.TheData.Note;
            TheData.Schema = CopyFrom.TheData.Schema;
            TheData.StorageParameters = CopyFrom.TheData.StorageParameters;
            TheData.StoreType = CopyFrom.TheData.StoreType;
            TheData.Version = CopyFrom.TheData.Version;
        }

      

        #endregion ctor


        #region dispose

        private bool disposed;

        public void Dispose() 
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only records that disposal happened; no stream is closed here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.disposed = true;
                
            }
        }

        #endregion
    
        #endregion

        #region IO functions

        private void OpenCreateFile()
        {
            // Existence is checked before CreateStream because CreateStream creates a missing
            // file, after which the check would always succeed.
            bool bExists = false;

            if ( File.Exists(this.strMySettingsPath) )
            {
                bExists = true;
            }

            try
            {
                this.stMyStream = CreateStream();
            }
            catch (IOException e)
            {
                // After a failure the stream stays null, so Persist skips writing and Populate
                // tries to open the file again.
                MessageBox.Show($"Error occured while opening settings file.{Environment.NewLine}{Environment.NewLine}{this.strMySettingsPath}{Environment.NewLine}{Environment.NewLine}{e.Message}", "Settings File");
            }
    
            if ( bExists )
            {
                // Populate runs ValidateData itself, hence the early return.
                Populate();
                return;
            }
            
            // A new file gets default values and the user's storage choice, and is written before
            // validation.
            SetDefaults();
            
            Persist();

            ValidateData();
        }

        private FileStream CreateStream()
        {
            FileStream stResult = null;

            if ( File.Exists(this.strMySettingsPath) )
            {
                // FileShare.Read lets other processes read the file while this stream is open, but
                // not write to it.
                stResult = new FileStream(this.strMySettingsPath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
            }
            else
            {
                stResult = new FileStream(this.strMySettingsPath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read);
            }


            return stResult;
        }

        /// <summary>
        /// Reset deletes the settings file, and re-initializes this instance to defaults
        /// </summary>
        public void Reset()
        {
            if (this.stMyStream != null)
                this.stMyStream.Close();

            // Once the file is deleted, OpenCreateFile finds nothing and takes the defaults path,
            // which shows the storage dialog again.
            File.Delete(this.strMySettingsPath);

            this.OpenCreateFile();
        }

        public void Persist()
        {
            // A settings file that could not be opened is not written.
            if (this.stMyStream == null)
                return;
            // A stream closed by an earlier Persist or Populate reports CanWrite as false, so it
            // is reopened here.
            if (this.stMyStream != null && !this.stMyStream.CanWrite)
                this.stMyStream = this.CreateStream();

            try
            {
                // Disposing the BinaryWriter also closes stMyStream.
                using (BinaryWriter bw = new BinaryWriter(this.stMyStream))
                {
                    bw.Seek(0,SeekOrigin.Begin);
                    // Each value is written as a length-prefixed string, starting at offset 0 over
                    // the old content. Populate reads the fields in this exact order, so the two
                    // methods must change together.
                    bw.Write(this.TheData.FileVersionRelease);
                    bw.Write(TheData.LastBackupDateTime.ToString());
                    bw.Write(TheData.Note);
                    bw.Write(TheData.Version);
                    bw.Write(this.TheData.StoreType.ToString());
                    bw.Write(this.TheData.StorageParameters);
                    bw.Write(this.TheData.Schema);

                    bw.Flush();
                }
            }
            catch (IOException e)
            {
                MessageBox.Show(e.Message, "Settings File");  
            }
        }

        bool TestVersion()
        {
            // This is an exact string comparison: "1.4" matches, but "1.40" does not, even though
            // it parses to the same number.
            if (this.TheData.FileVersionRelease == PersistentStorage.FileVersion)
                return true;

            return false;
        }

        public void Populate()
        {
            try
            {
                // The stream is closed after every Persist or earlier Populate, or was never
                // opened, so it is reopened before reading.
                if (stMyStream == null || !stMyStream.CanRead)
                    stMyStream = this.CreateStream();

                this.stMyStream.Seek(0, SeekOrigin.Begin);
                using (BinaryReader br = new BinaryReader(this.stMyStream))
                {
                    this.TheData.FileVersionRelease = br.ReadString().Trim();
                    // The version is parsed before it is tested, so a non-numeric version reaches
                    // the FormatException handler and is treated as a corrupt file.
                    float fFileVersion = float.Parse(this.TheData.FileVersionRelease);
                    if (TestVersion())
                    {
                        this.TheData.LastBackupDateTime = DateTime.Parse(br.ReadString().Trim());
                        this.TheData.Note = br.ReadString().Trim();
                        this.TheData.Version = br.ReadString().Trim(); 
                        this.TheData.StoreType = StorageContainer.ParseStorageType(br.ReadString().Trim()).Type;
                        this.TheData.StorageParameters = br.ReadString().Trim();
                        this.TheData.Schema = br.ReadString().Trim();

                    }
                    else
                    {
                        // Only older files are upgraded; for example, "1.3" gives 1.3 < 1.4. A
                        // newer version such as "1.5", or "1.40", matches neither branch, so only
                        // FileVersionRelease changes and the other fields keep their current
                        // values.
                        if (fFileVersion < float.Parse(PersistentStorage.FileVersion) )
                        {
                            UpgradeFunctions uf = new UpgradeFunctions();
                            // DoUpgrade receives the same reader, positioned after the version
                            // string, and fills TheData by reference. On success the upgraded data
                            // is written back in the current format.
                            if (uf.DoUpgrade(fFileVersion,br, ref this.TheData))
                            {
                                MessageBox.Show($"Settings and data have been successfully upgrade from version {fFileVersion} to {PersistentStorage.FileVersion}","Upgrade Successfull");
                                this.Persist();
                            }
                            else 
                            {
                                MessageBox.Show($"An incompatible settings file (version {fFileVersion}) has been found.  F.I.R.E. is unable to continue.","Incompatible Settings File");
                                throw FIRE.Exception.CreateException("StorageSettings.cs","Populate()",SeverityLevel.Critical,LogLevel.Event,"incompatible settings file");
                            }
                        }
                    }
                }

            }
            catch (System.Exception e) when (e is EndOfStreamException || e is FormatException)
            {
                // EndOfStreamException derives from IOException, so this handler must come before
                // the IOException one. A version or date that is no number or date is corrupt too.
                MessageBox.Show($"The settings file has become corrupted; the error below was generated.  The file will be reset to  default values.{Environment.NewLine}{Environment.NewLine}{e.Message}", "Settings File Error");
                // Replacing corrupt content with defaults also shows the storage dialog before the
                // file is rewritten.
                this.SetDefaults();
                this.Persist();
            }
            catch (IOException e)
            {
                MessageBox.Show($"Error occured while reading settings file.{Environment.NewLine}{Environment.NewLine}{this.strMySettingsPath}{Environment.NewLine}{Environment.NewLine}{e.Message}", "Settings File");
            }

            // Runs after every outcome above, including a read error, so IsValid reflects whatever
            // TheData now holds.
            this.ValidateData();
        }

        private void ValidateData()
        {
            try
            {
                // Indices of invalid fields fill the array from the front, and -1 marks unused
                // slots where the list below stops. With an empty Note and a non-empty Version the
                // list is "1"; with both empty it is "1,2".
                int[] iBadProperty = new int[10];
                Int16 i = -1;
                for (int j = 0; j < 10;j++)
                    iBadProperty[j] = -1;

                if (this.TheData.Note.Length == 0)
                    iBadProperty[++i] = 1;
                if (this.TheData.Version.Length == 0)
                    iBadProperty[++i] = 2;

                string strBadProps = string.Empty;
                foreach (int b in iBadProperty)
                {
                    if (b < 0)
                        break;

                    if (strBadProps.Length > 0)
                        strBadProps += ",";
                    strBadProps += b.ToString();

                }

                if (strBadProps.Length > 0)
                {
                    // This exception is caught just below and never leaves the method; it only
                    // routes to the invalid branch. Any other exception here, such as a null Note,
                    // also ends as invalid.
                    throw FIRE.Exception.CreateException("StorageSettings.cs", "ValidateData()", SeverityLevel.Critical, LogLevel.Event, $"Invalid settings file: {strBadProps}");
                }
            }
            catch (System.Exception)
            {
                this._Valid = false;
                return; 
            }

            this._Valid = true;
        }

        private void SetDefaults()
        {
            this.TheData.FileVersionRelease = PersistentStorage.FileVersion;
            this.TheData.LastBackupDateTime = DateTime.MinValue;
            this.TheData.Note = "DO NOT MODIFY THIS FILE OUTSIDE OF F.I.R.E.";
            this.TheData.Version = FIRE.Global.g_Version;
            this.TheData.StoreType = StorageContainer.ContainerTypes.Unknown;
            this.TheData.StorageParameters = String.Empty;
            this.TheData.Schema = "FIRE";
            
            // SetDefaults is the only caller, so a first run, a Reset and a corrupt file all ask
            // the user for the storage type.
            ShowStorageSelection();
        }

        private bool ShowStorageSelection()
        {
            bool bResult = true; 
            StorageTypeSelection sts = new StorageTypeSelection();
            sts.SelectedType = this.TheData.StoreType;
            sts.Parameters = this.TheData.StorageParameters;
            // A cancelled dialog keeps the preloaded type and parameters. The method returns true
            // in every case.
            if (sts.ShowDialog() == DialogResult.OK)
            {
                this.TheData.StoreType = sts.SelectedType;
                this.TheData.StorageParameters = sts.Parameters;
            }
            sts.Dispose();

            return bResult;
        }
        #endregion IO functions

        #region Properties

        /// <summary>
        /// The current file format. TestVersion compares it as a string, while Populate compares it
        /// as a number to decide whether to upgrade.
        /// </summary>
        public static readonly string FileVersion = "1.4";

        public DateTime LastBackupTimestamp
        {
            get { return this.TheData.LastBackupDateTime; }
            set { this.TheData.LastBackupDateTime = value; }
        }

        // flag for correctly read only, if any property was corrupted, return false
        public bool IsValid
        {
            get { return this._Valid; }
        }

        public string Parameters
        {
            // The getter passes the stored text through Tools.Strings.RemoveCrLf, while the setter
            // only trims it. A null value throws on Trim.
            get { return Tools.Strings.RemoveCrLf(this.TheData.StorageParameters); }
            set { this.TheData.StorageParameters = value.Trim(); }
        }

        public StorageContainer.ContainerTypes TheStorageType
        {
            get { return this.TheData.StoreType; }
            set { this.TheData.StoreType = value; }
        }

        public string SettingsPath { get { return this.strMySettingsPath; } }

        public string Schema
        {
            get { return this.TheData.Schema;}
            // Trimmed like Parameters; a null value throws here too.
            set { this.TheData.Schema = value.Trim(); }
        }

        #endregion
    }
}
