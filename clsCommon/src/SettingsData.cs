using System;
using System.IO;

namespace FIRE
{
    /// <summary>
    /// The values kept in the settings file FIRE.bin, in the order they are written.
    /// </summary>
    public class _TheData
    {
        public string FileVersionRelease = PersistentStorage.FileVersion;
        public DateTime LastBackupDateTime = DateTime.MinValue;
        public string Note = string.Empty;
        public string Version = string.Empty;
        public StorageContainer.ContainerTypes StoreType = StorageContainer.ContainerTypes.Unknown;
        public string StorageParameters = string.Empty;
        public string Schema = string.Empty;
    }

    /// <summary>
    /// Reads settings files of older layouts. Version 1.3 held the 1.4 values without the schema,
    /// which then takes the default "FIRE"; anything older cannot be read.
    /// </summary>
    public class UpgradeFunctions
    {
        public bool DoUpgrade(float FromVersion, BinaryReader Reader, ref _TheData TheData)
        {
            if (FromVersion != 1.3f)
                return false;

            TheData.LastBackupDateTime = DateTime.Parse(Reader.ReadString().Trim());
            TheData.Note = Reader.ReadString().Trim();
            TheData.Version = Reader.ReadString().Trim();
            TheData.StoreType = StorageContainer.ParseStorageType(Reader.ReadString().Trim()).Type;
            TheData.StorageParameters = Reader.ReadString().Trim();
            TheData.Schema = "FIRE";
            TheData.FileVersionRelease = PersistentStorage.FileVersion;
            return true;
        }
    }
}
