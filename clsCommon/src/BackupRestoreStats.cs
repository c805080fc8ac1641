using System;
using System.IO;
using System.Text;

namespace FIRE
{
    /// <summary>
    /// The counts of one backup or restore. A backup file keeps them at its end, after the data,
    /// followed by an eight-byte offset of where they start, so a restore can read them first.
    /// </summary>
    public class BackupRestoreStats
    {
        private const string Signature = "FIRE backup statistics";

        public int NumberOfFirearms;
        public int NumberOfImages;
        public int NumberOfFederalFirearmLicenses;
        public int NumberOfPermits;
        public int NumberOfOther;
        public bool Compressed;
        public string Message = string.Empty;
        public string StorageData = string.Empty;

        public bool IsEqual(BackupRestoreStats Other)
        {
            return Other != null &&
                   IsEqual(Other.NumberOfFirearms, Other.NumberOfFederalFirearmLicenses, Other.NumberOfPermits, Other.NumberOfImages) &&
                   NumberOfOther == Other.NumberOfOther;
        }

        public bool IsEqual(int Firearms, int FederalFirearmLicenses, int Permits, int Images)
        {
            return NumberOfFirearms == Firearms &&
                   NumberOfFederalFirearmLicenses == FederalFirearmLicenses &&
                   NumberOfPermits == Permits &&
                   NumberOfImages == Images;
        }

        /// <summary>
        /// Writes the statistics where the stream stands, then their start offset.
        /// </summary>
        public void Persist(Stream TheStream)
        {
            long start = TheStream.Position;
            using (BinaryWriter bw = new BinaryWriter(TheStream, Encoding.UTF8, true))
            {
                bw.Write(Signature);
                bw.Write(NumberOfFirearms);
                bw.Write(NumberOfImages);
                bw.Write(NumberOfFederalFirearmLicenses);
                bw.Write(NumberOfPermits);
                bw.Write(NumberOfOther);
                bw.Write(Compressed);
                bw.Write(start);
            }
        }

        /// <summary>
        /// Reads the statistics from the end of the stream and rewinds it to the start. A stream
        /// without them throws.
        /// </summary>
        public void Populate(Stream TheStream)
        {
            using (BinaryReader br = new BinaryReader(TheStream, Encoding.UTF8, true))
            {
                TheStream.Seek(-sizeof(long), SeekOrigin.End);
                TheStream.Seek(br.ReadInt64(), SeekOrigin.Begin);
                if (br.ReadString() != Signature)
                    throw new InvalidDataException("No backup statistics found");
                NumberOfFirearms = br.ReadInt32();
                NumberOfImages = br.ReadInt32();
                NumberOfFederalFirearmLicenses = br.ReadInt32();
                NumberOfPermits = br.ReadInt32();
                NumberOfOther = br.ReadInt32();
                Compressed = br.ReadBoolean();
            }
            TheStream.Seek(0, SeekOrigin.Begin);
        }

        public override string ToString()
        {
            return string.Format("Firearms: {0}, FFLs: {1}, Permits: {2}, Images: {3}, Other rows: {4}{5}",
                NumberOfFirearms, NumberOfFederalFirearmLicenses, NumberOfPermits, NumberOfImages, NumberOfOther,
                Message.Length > 0 ? Environment.NewLine + Message : string.Empty);
        }
    }
}
