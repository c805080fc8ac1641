/*
 * Defines the abstract base for storage back ends. Subclasses supply the reads and writes for
 * bound book entries, audits, permits, FFL records and settings. This class adds overloads that
 * take an object id, turn it into a RowID and pass it to the abstract RowID versions. Backup and
 * restore go through a confirmation dialog that decides whether a log is written, and the work
 * itself goes to a Storage_Backup that must be opened first. Owner data is loaded on first read
 * through sOwnerDataRead, and a change notification is raised whenever the stored reference
 * changes. A fixed-width update file can be read, and each of its "2000" records adds or updates a
 * firearm or licence type description.
 */
using System;
using System.Xml;
using System.Data.SqlTypes;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Data.OleDb;
using System.Linq;
using static FIRE.StorageContainer;
using FIRETypes;
using Int = System.Int64;

namespace FIRE
{
    /// <summary>
    /// Implements IStorageContainer through explicit members that forward to this class's abstract
    /// members. A caller holding the interface therefore gets the same results as one calling
    /// FormatTableName, FormatFieldName, TypeSpecifier or MyStorageType directly.
    /// </summary>
    public abstract class Storage_Data : Storage, IStorageContainer
    {
        /// <summary>
        /// Static, so one value is shared by every instance and every subclass. LastIDStored
        /// exposes it read-only, and nothing in this class assigns it.
        /// </summary>
        public static RowID _LastIDStored;
        public StatusData Status;

        protected string ConnectionData = string.Empty;

        // Internal Use Only
        public OwnerData _OwnersData;

        /// <summary>
        /// Orders the kinds of storage by number: MSAccess 0, MSSqlServer 1. StorageTypeUnavailable
        /// and MySql both hold 999, so comparing ordinals cannot tell those two apart.
        /// </summary>
        public class SortOrdinals
        {
            public const int StorageTypeUnavailable = 999;
            public const int MSAccess = 0;
            public const int MSSqlServer = 1;
            public const int MySql = 999;
        }

        /// <summary>
        /// Protected, so only a subclass can construct an instance.
        /// </summary>
        protected Storage_Data() { }


#region CommonMethodsToAllNative_Storage_Methods

        public abstract FFL fflGetByNumber(string Number);
        public abstract List<object> ParameterControls {get;}
        public abstract string Connectstring(Control.ControlCollection theControls);
        public abstract void SetParameters(
                                           Control.ControlCollection theControls,
                                           string Connectstring
                                          );

        public abstract DBType TypeSpecifier(DBTypeName theType);
        public abstract StorageContainer.ContainerTypes MyStorageType { get; }

        #region StorageContainer.IStorageContainer

        /// <summary>
        /// These explicit implementations are reached only through an IStorageContainer reference,
        /// and each simply returns the public abstract member's result.
        /// </summary>
        StorageContainer.ContainerTypes IStorageContainer.ContainerType { get { return MyStorageType; } }
        string IStorageContainer.FormatTableName(Table theTable) { return FormatTableName(theTable); }
        string IStorageContainer.FormatFieldName(IField theField) { return FormatFieldName(theField); }
        DBType IStorageContainer.TypeSpecifier(DBTypeName theType) { return TypeSpecifier(theType); }

        #endregion


        public bool bbUpdateImage(
                                  object BoundBookEntryId,
                                  object imageId,
                                  Image NewImage
                                 )
        {
            // Every value goes through RowID.Parse here, even one that is already a RowID. This
            // differs from the audit and delete overloads below, which only parse strings.
            var eId = RowID.Parse(BoundBookEntryId);
            return bbUpdateImage(eId, imageId, NewImage);
        }

        public bool bbUpdateReceipt(
                                    object BoundBookEntryId,
                                    object imageId,
                                    Image NewImage
                                   )
        {
            var eId = RowID.Parse(BoundBookEntryId);
            return bbUpdateReceipt(eId, imageId, NewImage);
        }

        public AuditEntry aGetFirst(object Id)
        {
            // A string id is parsed and any other value is cast to RowID, so an object of some
            // other type fails at the cast. The result is typed RowID, so the call binds to the
            // abstract RowID overload and not back to this one.
            var eId = (Id is string ? RowID.Parse(Id) : (RowID) Id);
            return aGetFirst(eId);
        }

        public AuditEntry aGetNext(
                                   AuditEntry currentEntry,
                                   object Id
                                  )
        {
            // Converts the id the same way as aGetFirst, then continues the audit walk from
            // currentEntry for that entry.
            var eId = (Id is string ? RowID.Parse(Id) : (RowID) Id);
            return aGetNext(currentEntry, eId);
        }

        public BoundBookEntry bbUpdate(
                                       object Id,
                                       bbDescription Description,
                                       bbReceipt Receipt,
                                       bbDisposition Disposition,
                                       string Reason
                                      )
        {
            // A string id is parsed and any other value must be a RowID. The entry as stored after
            // the update comes back, or null when it was not stored.
            RowID eId;
            switch (Id) {
                case string _:
                    eId = RowID.Parse(Id);
                    break;
                default:
                    eId = (RowID) Id;
                    break;
            }

            // The stored entry is read back only when the abstract bbUpdate reports true. Because
            // eId is a RowID, bbGetById resolves to the abstract RowID overload.
            return bbUpdate(
                            eId,
                            Description,
                            Receipt,
                            Disposition,
                            Reason
                           ) ? bbGetById(eId) : null;
        }

        public bool bbDelete(
                             object Id,
                             string Reason
                            )
        {
            // A string id is parsed and any other value is cast to RowID before the abstract
            // delete runs with the reason.
            var eId = (Id is string ? RowID.Parse(Id) : (RowID) Id);
            return bbDelete(eId, Reason);
        }

        public BoundBookEntry bbGetById(object Id)
        {
            var eId = (Id is string ? RowID.Parse(Id) : (RowID) Id);
            // eId is a RowID, so this calls the abstract overload and does not recurse into this
            // object overload.
            return bbGetById(eId);
        }

        public abstract string FormatTableName(Table theTable);
        public abstract string FormatFieldName(IField theField);
        public virtual bool IsVerified => false;

        public abstract string UnformatTableName(string FormatedTableName);
        public abstract string UnformatFieldName(string FormatedFieldName);
        public abstract int SortOrdinal { get; }
        public abstract bool CreateStorage();
        public abstract bool Clone(Storage_Data DestinationStorage);
        public abstract bool HasDeletedAudits { get; }

        /// <summary>
        /// Always the interactive form: Auto is false, so the confirmation dialog is shown first.
        /// </summary>
        public BackupRestoreStats Backup(string targetFile) { return Backup(false, targetFile); }

        /// <summary>
        /// With Auto true no dialog is shown and log stays false. Otherwise the dialog's answer
        /// picks the path: 0 backs up without a log, 1 backs up with a log, and 2 returns null
        /// before any Storage_Backup is created.
        /// </summary>
        public virtual BackupRestoreStats Backup(bool Auto, string targetFile)
        {
            var log = false;

            if (!Auto) {
                var answer = WriteLogFile(true, targetFile);

                switch (answer) {
                    case 0:
                        log = false;

                        break;

                    case 1:
                        log = true;

                        break;

                    case 2:
                        return null;
                }
            }

            // The second argument is false for a backup and true in Restore. Open is called before
            // Backup on the same object.
            Storage_Backup aStorage = new Storage_Backup(targetFile, false, log);

            aStorage.Open();

            var results = aStorage.Backup(this);

            return results;
        }

        /// <summary>
        /// Restore always asks for confirmation, with no automatic form. A cancelled dialog returns
        /// null and leaves the storage untouched.
        /// </summary>
        public virtual BackupRestoreStats Restore(string targetFile)
        {
            var answer = WriteLogFile(false, targetFile);
            var log = false;

            switch (answer) {
                case 0:
                    log = false;

                    break;

                case 1:
                    log = true;

                    break;

                case 2:
                    return null;
            }

            // Built with true as its second argument, the reverse of Backup. RestoreTo then writes
            // into this storage after Open.
            Storage_Backup aStorage = new Storage_Backup(targetFile, true, log);

            aStorage.Open();

            var results = aStorage.RestoreTo(this);

            return results;
        }

        /// <summary>
        /// Shows the confirmation and encodes the answer as 1 for OK with WriteLog checked and 0
        /// for OK without it. Any other dialog result, such as Cancel or closing the window, gives
        /// 2, which both callers treat as abandoning the operation.
        /// </summary>
        private short WriteLogFile(
                                   bool Backup,
                                   string FilePath
                                  )
        {
            ConfirmBackupRestore confirm = new ConfirmBackupRestore(Backup, FilePath);

            if (confirm.ShowDialog() == DialogResult.OK) {
                if (confirm.WriteLog) {
                    return 1;
                }
                else {
                    return 0;
                }
            }

            return 2;
        }

        /// <summary>
        /// The default is null here, and the two members below default to null and an empty string.
        /// They have values only in a subclass that overrides them.
        /// </summary>
        public virtual DatabaseDefinition DbDefintion { get { return null; } }
        public virtual OleDbConnection DbConnection { get { return null; } }

        public virtual string DefaultConnectStringTemplate
        {
            get { return string.Empty; }
        }

        public static RowID LastIDStored => _LastIDStored;

        /// <summary>
        /// Returns HumanName from the Storage base under another name.
        /// </summary>
        public string MyName => HumanName;

#endregion

#region BoundBookEntry Methods


        public abstract bool bbDeleteImage(string Id);
        public abstract bool bbDeleteImages(RowID FirearmId);
        public abstract bool bbNew(
                                   RowID id,
                                   bbDescription Description,
                                   bbReceipt Receipt,
                                   bbDisposition Disposition
                                  );


        /// <summary>
        /// Passes the entry's own Id, Description, Receipt and Disposition to the abstract bbNew. A
        /// null entry fails on the first member access.
        /// </summary>
        public bool bbNew(BoundBookEntry newBoundBookEntry)
        {
            return bbNew(newBoundBookEntry.Id,
                         newBoundBookEntry.Description,
                         newBoundBookEntry.Receipt,
                         newBoundBookEntry.Disposition
                        );
        }

        public bool bbNew(
                          bbDescription Description,
                          bbReceipt Receipt
                         )
        {
            // Passes a null id and a null disposition with the given description and receipt. The
            // cast picks the RowID overload over the BoundBookEntry one.
            return bbNew((RowID) null, Description, Receipt, null);
        }


        public abstract bool bbUpdateImage(bbImageEntry[] imgList);

        public abstract bool bbUpdateImage(
                                           RowID BoundBookEntryId,
                                           object imageId,
                                           Image NewImage
                                          );

        public abstract bool bbUpdateReceipt(
                                             RowID BoundBookEntryId,
                                             object imageId,
                                             Image NewImage
                                            );

        public abstract object bbAddDeleteReceipt(
                                                  RowID BoundBookEntryId,
                                                  object imageId,
                                                  Image NewImage
                                                 );

        public abstract object[] bbAddPicture(
                                              RowID BoundBookEntryId,
                                              Image NewImage
                                             );
        public abstract bool bbUpdatePictureDescription(
                                                        string PictureId,
                                                        string Description
                                                       );

        public abstract bbImageEntry[] bbGetImageList(RowID BoundBookEntryId);
        public abstract Image bbGetImageFile(object ImageId);
        public abstract Image bbGetReceiptImage(object ImageId);

        /// <summary>
        /// Passing a null image to bbAddDeleteReceipt is what asks for a delete. The == on two
        /// object values compares references, so the result is true only when the returned object
        /// is the same instance as ImageId.
        /// </summary>
        public bool bbDeleteReceipt(
                                    RowID BoundBookEntryId,
                                    object ImageId
                                   )
        {
            // For example, if the returned id is a new boxed or string object equal in value but
            // not the same instance, this returns false.
            if (ImageId == bbAddDeleteReceipt(BoundBookEntryId, ImageId, null)) {
                return true;
            }
            else {
                return false;
            }
        }

        public abstract void EndSequence();

#endregion

#region Audit Methods

        //
        //get the first unique summary for each active boundbookentry
        //
        public abstract AuditSummary aGetFirstUniqueSummary(RowID bbId);
        //
        //get the next unique summary for each active boundbookentry
        //
        public abstract AuditSummary aGetNextUniqueSummary(
                                                           AuditSummary currentTimestamp,
                                                           RowID bbId
                                                          );
        //
        // Slow way to return the full audit detail so don't call this a lot...
        // this is not suited for list access, use byId to get the details.
        //
        public abstract AuditEntry[] aGetByid(long Id);

        //
        // Slow way to returnthe list of the deleted items
        //
        public abstract AuditSummary aGetFirstDeleted();
        //
        // Slooooow way to return the nexteleted items
        //
        public abstract AuditSummary aGetNextDeleted(AuditSummary currentEntry);

        /// <summary>
        /// The object overloads near the top convert their ids and land here. Walking the audit
        /// trail means calling aGetFirst once, then aGetNext with the previous entry.
        /// </summary>
        public abstract AuditEntry aGetFirst(RowID BBId);
        public abstract AuditEntry aGetNext(
                                            AuditEntry currentEntry,
                                            RowID BBId
                                           );

        /// <summary>
        /// Joins the type text, the expiration's tick count as decimal digits and the number with
        /// no separator. For example, type text "A", 0 ticks and number "X" give "A0X".
        /// </summary>
        public string MakeKey(FFL Entry)
        {
            var key = string.Concat(Entry.Type.ToString(), Entry.Expiration.Ticks, Entry.Number);

            return key;
        }

#endregion

#region BoundBookEntry Methods

        /// <summary>
        /// Entries are walked by calling bbGetFirst, then bbGetNext with the last entry returned.
        /// The FFLId overloads limit the walk to one licence.
        /// </summary>
        public abstract BoundBookEntry bbGetFirst();
        public abstract BoundBookEntry bbGetFirst(RowID FFLId);
        public abstract BoundBookEntry bbGetNext(BoundBookEntry firearm);

        public abstract BoundBookEntry bbGetNext(
                                                 BoundBookEntry firearm,
                                                 RowID FFLId
                                                );

        public abstract XmlElement bbGet(RowID Id);
        public abstract BoundBookEntry[] bbFindBoundBookEntries(SearchCriteria Criteria);
        public abstract bool bbUpdate(
                                      RowID CurrentId,
                                      bbDescription Description,
                                      bbReceipt Receipt,
                                      bbDisposition Disposition,
                                      string Reason
                                     );
        public abstract bool bbDelete(RowID Id, string Reason);

        public abstract int bbCount();
        public abstract int bbCountByFFLReceipt(RowID FFLId);
        public abstract BoundBookEntry bbGetById(RowID Id);

#endregion

#region Permit Methods

        /// <summary>
        /// The grid, row and column say which cell changed, so the implementation reads the new
        /// value from the grid itself.
        /// </summary>
        public abstract bool pUpdate(
                                     DataGridView TheDataGrid,
                                     int RowIndex,
                                     int ColumnIndex
                                    );
        public abstract bool pDelete(object Id);
        public abstract int pCount();
        public abstract int imgCount();
        public abstract int vCount();
        /// <summary>
        /// Permits are walked the same way as entries: pGetFirst, then pGetNext with the previous
        /// permit.
        /// </summary>
        public abstract Permit pGetFirst();
        public abstract Permit pGetNext(Permit permit);
        public abstract Permit pGetById(object Id);
        public abstract Image pGetImage(string Id);
        public abstract bool pDeleteImage(object PermitId);
        public abstract bool pDeleteImage(DataGridView TheDataGrid);
        public abstract object pUpdateImage(
                                            object Id,
                                            Image TheImage
                                           );
        public abstract bool pNew(Permit newPermit);

        public abstract bool pNew(
                                  string OwnerId,
                                  string StateCode,
                                  string Number,
                                  DateTime IssuedDate,
                                  DateTime ExpireDate,
                                  object ImageFile
                                 );
#endregion

#region FFL (Federal Firearms License) Methods

        public abstract Image fflGetImage(string Id);
        public abstract bool fflDeleteImage(object FFLId);
        public abstract bool fflDeleteImage(DataGridView TheDataGrid);
        public abstract object fflUpdateImage(
                                              object FFLId,
                                              Image TheImage
                                             );

        /// <summary>
        /// This overload takes an explicit Id. The one that follows takes none, and the third takes
        /// a whole FFL.
        /// </summary>
        public abstract bool fflNew(
                                    string Id,
                                    string Type,
                                    DateTime ExpirationDate,
                                    string Number,
                                    string Name,
                                    string PremisesAddress,
                                    string MailingAddress,
                                    Image theImage
                                   );

        public abstract bool fflNew(FFL newFFL);

        public abstract bool fflNew(
                                    string Type,
                                    DateTime ExpirationDate,
                                    string Number,
                                    string Name,
                                    string PremisesAddress,
                                    string MailingAddress,
                                    Image theImage
                                   );

        public abstract bool fflUpdate(
                                       DataGridView TheDataGrid,
                                       int RowIndex,
                                       int ColumnIndex
                                      );
        public abstract bool fflDelete(RowID Id);
        /// <summary>
        /// Licences are walked with fflGetFirst, then fflGetNext with the previous licence.
        /// fflSortedList returns them as one list.
        /// </summary>
        public abstract FFL fflGetFirst();
        public abstract FFL fflGetNext(FFL ffl);
        public abstract int fflCount();
        public abstract FFL fflGetById(RowID Id);

        /// <summary>
        /// fflHidden reads the flag that fflHideId sets for the same Id.
        /// </summary>
        public abstract bool fflHidden(RowID Id);

        public abstract void fflHideId(
                                       RowID Id,
                                       bool Hidden
                                      );

        public abstract IList<FFL> fflSortedList();

#endregion



#region FFL (Federal Firearms License) Parameter methods

        public abstract int sFFLTypesCount();
        public abstract Hashtable sFATypesRead();
        public abstract string[,] sFFLTypesRead();

        public abstract bool sFFLTypeAddUpdate(
                                               string id,
                                               string description
                                              );

        public abstract bool sFATypeAddUpdate(
                                              object id,
                                              string description,
                                              FATypes.Types type
                                             );
        public abstract void sOwnerDataRead();

        public abstract void sOwnerDataSave(
                                            string name,
                                            Address address,
                                            string phone,
                                            string stateLicInfo,
                                            string insuranceCoInfo
                                           );

        public abstract void sSetShowFFL(bool ShowFFL);
        public abstract void sSetSound(bool SoundOn);
        public abstract void sSetVersion(string Version);
        public abstract void sSetCompressBackup(bool CompressBackup);
        public abstract void sSetAutoBackup(bool AutoBackup);
        public abstract bool sShowFFL();
        public abstract string sVersion();
        public abstract bool sCompressBackup();
        public abstract bool sSoundOn();
        public abstract bool sAutoBackup();

        /// <summary>
        /// This property and the two after it call the store on every read. Nothing is cached, so
        /// each read reflects the current setting.
        /// </summary>
        public bool DoAutoBackup => sAutoBackup();

        public bool IsSoundOn => sSoundOn();

        public bool ShowFFL => sShowFFL();

        /// <summary>
        /// Always false. It does not consult sCompressBackup or the value set by
        /// sSetCompressBackup.
        /// </summary>
        public bool CompressTheBackup => false;

        /// <summary>
        /// Loads owner data only when none is held, then checks the property again. The answer is
        /// false only when the read left it null.
        /// </summary>
        public bool OwnerDataExists
        {
            get
            {
                if (TheOwnersData == null) {
                    sOwnerDataRead();
                }

                return !(TheOwnersData == null);
            }
        }

        /// <summary>
        /// Same lazy load as OwnerDataExists, so the first read may hit the store and later reads
        /// return the held object.
        /// </summary>
        public OwnerData OwnersData
        {
            get
            {
                if (TheOwnersData == null) {
                    sOwnerDataRead();
                }

                return TheOwnersData;
            }
        }

        /// <summary>
        /// Everything reads through this property, and assigning it is what raises the
        /// owner-data-changed event.
        /// </summary>
        protected OwnerData TheOwnersData
        {
            get { return _OwnersData; }

            set
            {
                var changed = false;

                // Uses OwnerData's != operator. Assigning the same object again raises no
                // notification, while assigning null to a set value does.
                if (_OwnersData != value) {
                    changed = true;
                }

                _OwnersData = value;

                if (changed) {
                    // Runs after the field is stored, so a handler that reads OwnersData already
                    // sees the new value.
                    Global.g_CurrentBase.OnOwnerDataChanged(this, _OwnersData);
                }
            }
        }

#endregion

#region Parameters Methods


        /// <summary>
        /// A public delegate field whose default throws a critical exception when invoked. Code
        /// that calls it must first assign a different delegate.
        /// </summary>
        public System.Func<bool> _sShowFFL = () =>
                                                 throw new Exception(SeverityLevel.Critical,
                                                                     LogLevel.Event,
                                                                     null,
                                                                     "Ahhh Snap! Forgot to setup FFL visability");
#endregion



#region Database Update methods

        /// <summary>
        /// Answering Yes to the prompt means "stop and back up" and returns false before the file
        /// is opened. Only No goes on to read the update.
        /// </summary>
        public bool Update(string updateFile)
        {
            if (MessageBox.Show("It is recommended that a backup be completed prior to applying any updates." +
                                 "Would you like to stop and do a backup now?", "Confirm", MessageBoxButtons.YesNo,
                                   MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                return false;

            bool Success = true;
            // 10 Number of Rows
            using (BinaryReader theFile = new BinaryReader(new StreamReader(updateFile).BaseStream))
            {
                var recordType = new string(theFile.ReadChars(4));
                // The first four characters must be "1000". Any other start, including an empty
                // file, returns false without reading further.
                if (recordType != "1000")
                    return false;

                // Consumes the 10-character row count so that the next read lands on the first
                // record type.
                ProcessHeader(theFile);

                recordType = new string(theFile.ReadChars(4));

                // ReadChars returns fewer characters at the end of the file, and an empty string
                // ends the loop. A partial type such as "20" matches no case and leads to one more
                // read, which comes back empty.
                while (recordType.Length > 0)
                {
                    switch (recordType)
                    {
                        case "2000":
                            // ProcessDataSection is evaluated before the &&, so every record is
                            // applied even after a failure. For example, results true, false, true
                            // leave Success false.
                            Success = ProcessDataSection(theFile) && Success;

                            break;
                    }

                    recordType = new string(theFile.ReadChars(4));
                }

                return Success;
            }

        }

        private void ProcessHeader(BinaryReader theFile)
        {
            // int.Parse accepts the blank padding around the digits, so "        12" gives 12. A
            // field that is all blanks or holds non-digits throws FormatException and stops the
            // update.
            var Rows = int.Parse(new string(theFile.ReadChars(10)));
        }

        /// <summary>
        /// A "2000" record stores one type value. Its fixed-width fields follow the record type:
        /// kind (1: F firearm type, L licence type), id (10), firearm class (10: Type1, Type2 or
        /// blank) and description (60), each padded with blanks. An unknown kind is not stored.
        /// </summary>
        private bool ProcessDataSection(BinaryReader theFile)
        {
            // All 81 characters are read before the kind is checked. A record of unknown kind is
            // still fully consumed, and the next read starts at the next record.
            var kind = new string(theFile.ReadChars(1));
            // Trim removes the padding, so an id field of "42" followed by eight blanks becomes
            // "42". A blank field becomes an empty string.
            var id = new string(theFile.ReadChars(10)).Trim();
            var faClass = new string(theFile.ReadChars(10)).Trim();
            var description = new string(theFile.ReadChars(60)).Trim();

            // The comparison is exact and case-sensitive, so a lowercase "f" or "l" goes to the
            // default case and counts as a failed record.
            switch (kind)
            {
                case "F":
                    // For a firearm type, the trimmed class text is turned into an FATypes value
                    // and stored with the id and description.
                    return sFATypeAddUpdate(id, description, FATypes.Parse(faClass));
                case "L":
                    // A licence type uses only the id and description. The class field was still
                    // read, which keeps the stream aligned.
                    return sFFLTypeAddUpdate(id, description);
                default:
                    return false;
            }
        }

#endregion
    }
}
