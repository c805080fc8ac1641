/*
 * Copies an OleDb database into a line-oriented text file, optionally gzip-compressed, and loads
 * such a file back into another OleDb database. Open must succeed before anything else, because
 * every other member works on the FileStream it opens. A backup truncates the file, writes a
 * header, two timestamps and the originator, then one block per table (name, field names, records,
 * end marker) and a final end-of-data marker, after which EndBackup appends a statistics record
 * outside the compressed part. A restore first reads those statistics to learn whether the body is
 * compressed, checks the header, then replaces each table's rows inside one transaction and
 * compares the restored counts against the stored ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Diagnostics;
using System.Data.OleDb;

namespace FIRE
{
    internal class Storage_Backup : Storage
    {
        internal const String BackupFileLayoutVersion = "2.0";

        #region Constructor

        /// <summary>
        /// Path of the backup file; its folder and base name also decide where the optional log
        /// file goes.
        /// </summary>
        public readonly String FilePath;
        /// <summary>
        /// When true, Open fails on a missing file instead of creating an empty one.
        /// </summary>
        public readonly bool MustExist;
        /// <summary>
        /// Set only by Open; the writer, reader and zipper below all sit on top of this stream.
        /// </summary>
        private FileStream myStream = null;
        /// <summary>
        /// The writer is created by Backup and the reader by BeginRestore; the zipper wraps the
        /// FileStream only when the body is compressed.
        /// </summary>
        protected TextWriter myWriter = null;
        protected TextReader myReader = null;
        protected GZipStream theZipper = null;
        /// <summary>
        /// Stays null unless logging was requested, and WriteToLog checks the flag before touching
        /// it.
        /// </summary>
        private TextWriter LogStream = null;
        private bool _WriteLog = false;

        public bool DoesExist
        {
            // Checked against the disk on every read, not cached.
            get { return File.Exists(FilePath); }
        }

        public Storage_Backup(
            String FilePath,
            bool MustExist,
            bool WriteLog)
        {
            this.FilePath = FilePath;
            this.MustExist = MustExist;

            String Folder = Path.GetDirectoryName(FilePath);
            String Filename = Path.GetFileNameWithoutExtension(FilePath);
            _WriteLog = WriteLog;

            // Picks the first unused log name: for a backup at "C:\b\data.fbk" it tries data.txt,
            // then data1.txt, data2.txt and so on.
            if (_WriteLog)
            {
                int x = 0;
                String testname = Path.Combine(Folder, Filename + ".txt");

                while (File.Exists(testname))
                {
                    x++;
                    testname = Path.Combine(Folder, Filename + x + ".txt");
                }
                LogStream = File.CreateText(testname);
            }
            // Safe to call unconditionally, since WriteToLog does nothing when logging is off.
            WriteToLog("Backup storage initialized for " + FilePath);
        }
        
        private void WriteToLog(String text)
        {
            if (!_WriteLog) return;
            // Frame 1 is the method that called WriteToLog, so each line reads like "10:42 AM
            // (Open): Opening ...".
            StackTrace trace = new StackTrace();
            LogStream.WriteLine(DateTime.Now.ToShortTimeString()
                + " (" + trace.GetFrame(1).GetMethod().Name
                + "): " + text);
        }

        public override String HumanName
        {
            get { return "Backup Storage"; }
        }

        #endregion

        #region Overrides

        public override bool Open()
        {
            WriteToLog("Opening " + FilePath);
            if (MustExist && !DoesExist)
            {
                WriteToLog("The file does not exists.");
                return false;
            }

            try
            {
                String Folder = Path.GetDirectoryName(FilePath);
                String Extension = Path.GetExtension(FilePath);
                String Filename = Path.GetFileNameWithoutExtension(FilePath);

                // OpenOrCreate keeps any existing contents until BeginBackup truncates them, and
                // FileShare.None locks the file against other openers while it is in use.
                myStream = File.Open(
                    FilePath,
                    FileMode.OpenOrCreate,
                    FileAccess.ReadWrite,
                    FileShare.None);
                WriteToLog("File opened successfully");
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only access and I/O errors become a false result; any other exception reaches
                // the caller.
                WriteToLog(ex.Message);
                return false;
            }
            catch (IOException ex)
            {
                WriteToLog(ex.Message);
                return false;
            }
            return true;
        }

        public override bool Close(bool FlushData)
        {
            // A failed flush returns false before the stream is closed.
            if (FlushData && !Flush())
                return false;
            myStream.Close();
            WriteToLog("File closed");
            return true;
        }

        public override bool Flush()
        {
            try
            {
                // Only the writer created by Backup is flushed; any exception, including one from
                // a writer that was never created, is logged and reported as false.
                myWriter.Flush();
                WriteToLog("Flush successful");
            }
            catch (Exception ex)
            {
                WriteToLog(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// BeginBackup writes this exact line first, and BeginRestore rejects any file whose first
        /// line differs.
        /// </summary>
        internal readonly String _FileHeader = "Firearm Information Repository Environment Backup File V2.0 DO NOT MODIFY";
        /// <summary>
        /// Separates fields inside the field-name line and each record line; restore turns it back
        /// into commas.
        /// </summary>
        protected readonly String Delimeter = "<eof>";


        public override bool IsOpen
        {
            // Reports whether the stream can still be written, so it depends on Open having run.
            get { return myStream.CanWrite; }
        }

        #endregion

        #region Restore Actions

        public BackupRestoreStats RestoreTo(Storage_Data TheDestination)
        {
            // BeginRestore yields either false or the stored statistics, so the type check below
            // tells which.
            WriteToLog("Begin of restore to " + TheDestination.HumanName);
            BackupRestoreStats BackupRestorePreviousStats = null;
            BackupRestoreStats BackupRestoreNewStats = null;
            bool Legit = true;

            Object o = BeginRestore();
            if (o is bool) Legit = (bool)o;
            else BackupRestorePreviousStats = (BackupRestoreStats)o;

            if (!Legit)
            {
                MessageBox.Show("Invalid backup file", "Restore Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                WriteToLog("Invalid backup file");
                return null;
            }

            WriteToLog("Destination object type is " + TheDestination.GetType().Name);
            // Only OleDb destinations are handled; any other type throws after the reader has
            // already been built.
            if (TheDestination is Storage_OleDB) BackupRestoreNewStats = RestoreTo((Storage_OleDB)TheDestination);
            else throw new System.Exception("clsCommon.Storage_Backup.RestoreTo does not define " + TheDestination.GetType().Name);
            WriteToLog("Restore completed" + Environment.NewLine + BackupRestoreNewStats.ToString());

            if (BackupRestorePreviousStats.Compressed)
            {
                // Closes the decompressor before EndRestore closes the reader on top of it.
                theZipper.Close();
                WriteToLog("Zipper closed");
            }

            WriteToLog("Restore completed");
            EndRestore(BackupRestorePreviousStats, BackupRestoreNewStats);
            return BackupRestoreNewStats;
        }

        private BackupRestoreStats RestoreTo(Storage_OleDB TheDestination)
        {
            // Reads the second timestamp, the originator and then table blocks until the
            // end-of-data marker, with every delete and insert in one transaction.
            WriteToLog("Restore to " + TheDestination.HumanName + " (" + TheDestination.DatabaseName + ")");
            bool OKToCommit = true;
            BackupRestoreStats YourStats = new BackupRestoreStats();
            YourStats.StorageData = FilePath;

            if (TheDestination.DbConnection.State != System.Data.ConnectionState.Open)
            {
                // An already open connection is reused as is.
                TheDestination.DbConnection.Open();
                WriteToLog("Destination connection opened");
            }
            // A malformed timestamp line throws here, before the transaction begins and outside
            // the try block below.
            DateTime SourceBackupTimestamp = DateTime.Parse(myReader.ReadLine());
            // Begun before the first table so a failure in any table undoes the tables already
            // restored.
            OleDbTransaction myCommitableTransaction = TheDestination.DbConnection.BeginTransaction();

            String Originator = myReader.ReadLine();
            WriteToLog("Backup source: " + Originator);
            String thisTableName = myReader.ReadLine();

            while (thisTableName != "<eod>")
            {
                try
                {
                    WriteToLog("Found table: " + thisTableName);


                    // Resolves the name read from the file against the destination's own table
                    // definitions.
                    Table theCurrentTable = TheDestination.myDefinition.GetTable(thisTableName);
                    // Restore replaces rather than merges, so all existing rows are deleted first.
                    OleDbCommand deleteAll = new OleDbCommand("DELETE FROM " + theCurrentTable.TableName,
                        theCurrentTable.Definition.Database.DbConnection);
                    // OleDb requires every command on a connection with a pending transaction to
                    // carry that transaction.
                    deleteAll.Transaction = myCommitableTransaction;
                    deleteAll.ExecuteNonQuery();

                    YourStats = RestoreTo(theCurrentTable, myCommitableTransaction, YourStats);

                    thisTableName = myReader.ReadLine();
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.Message, TheDestination.MyName + " Restore Error");
                    WriteToLog(ex.Message);
                    // The first failure stops the loop and leads to a rollback of the whole
                    // restore.
                    OKToCommit = false;
                    break;
                }
            }

            if (OKToCommit)
            {
                myCommitableTransaction.Commit();
                WriteToLog("Commited");
            }
            else
            {
                myCommitableTransaction.Rollback();
                WriteToLog("Rollback");
            }

            // Counts are returned even after a rollback, covering the tables processed before the
            // failure.
            return YourStats;
        }

        #endregion

        #region Backup Actions

        /// <summary>
        /// The routine to back up the database into the BackupStream
        /// </summary>
        /// <remarks>
        /// The ordering encoded is optimized so it can be read off sequentially.
        /// The basic ordering is:
        ///    1.  The Signature and Version number
        ///    2.  The time of the backup
        ///    3.  The Database Name
        ///    4.  The Tables
        ///        1.  The number of entries in the table
        ///        2.  The Specifiers
        ///        3.  The Table Itself
        /// In this way, we can restore until 98% of the data is restored
        /// with no buffering.
        /// </remarks>
        public BackupRestoreStats Backup(Storage_Data TheDataSource)
        {
            WriteToLog("Backup started");

            // Whether to compress comes from the current data storage setting, not from a
            // parameter.
            if (Global.g_CurrentBase.CurrentDataStorage.CompressTheBackup)
            {
                WriteToLog("Compression ON");
                // leaveOpen is true so that closing the zipper in EndBackup leaves the FileStream
                // open for the statistics record.
                theZipper = new GZipStream(myStream, CompressionMode.Compress, true);
                myWriter = new StreamWriter(theZipper);
            }
            else
            {
                myWriter = new StreamWriter(myStream);
                WriteToLog("Compression OFF");
            }

            // Only OleDb sources are handled; for any other type the zipper is closed and an
            // exception thrown.
            if (TheDataSource is Storage_OleDB) return Backup((Storage_OleDB)TheDataSource);
            if (Global.g_CurrentBase.CurrentDataStorage.CompressTheBackup) theZipper.Close();
            WriteToLog("clsCommon.Storage_Backup.Backup does not define " + TheDataSource.GetType().Name);
            throw new System.Exception("clsCommon.Storage_Backup.Backup does not define " + TheDataSource.GetType().Name);
        }

        private BackupRestoreStats Backup(Storage_OleDB TheDatasource)
        {
            WriteToLog("Backup started for " + TheDatasource.HumanName + "(" + TheDatasource.DatabaseName + ")");
            BackupRestoreStats BackupStats = new BackupRestoreStats();

            // BeginBackup truncates the file and writes the header; if that fails the file is
            // closed without flushing and null is returned.
            if (BeginBackup())
            {
                // First, mark our data
                BackupStats.StorageData = this.FilePath;

                // Next, backup the tables
                // Connect to the database

                if (TheDatasource.DbConnection.State != System.Data.ConnectionState.Open)
                {
                    TheDatasource.DbConnection.Open();
                    WriteToLog("Source opened");
                }

                // Write the timestamp
                DateTime Now = DateTime.Now;
                // This second timestamp is the one RestoreTo parses first after BeginRestore has
                // consumed the header and first timestamp.
                myWriter.WriteLine(Now.ToLongDateString() + " " + Now.ToShortTimeString());

                // Write the originator
                myWriter.WriteLine(TheDatasource.MyName);

                // List all the tables
                foreach (Table aTable in TheDatasource.myDefinition.TheTables)
                {
                    WriteToLog("Table " + aTable.RawName + " selected");
                    BackupStats = Backup(aTable, BackupStats);
                    if (BackupStats == null) break;
                }

                // Terminates the list of table blocks for the restore loop.
                myWriter.WriteLine("<eod>");
                WriteToLog("<eod> written");
            }
            else
            {
                Close(false);
                return null;
            }

            // Appends the statistics and closes the file.
            EndBackup(BackupStats);
            return BackupStats;
        }

        /// <summary>
        /// This begins reading the backup file.  The stored statistics are read
        /// and the file is opened for reading (or unzipping it, as it were).
        /// </summary>
        private Object BeginRestore()
        {
            WriteToLog("Restore started");
            BackupRestoreStats PreviousBackupStats = new BackupRestoreStats();

            try
            {
                // Populate must run first, because its Compressed flag decides whether the reader
                // is wrapped in a decompressor.
                PreviousBackupStats.Populate(myStream);
                if (PreviousBackupStats.Compressed)
                {
                    // Without leaveOpen, closing this zipper also closes the FileStream beneath
                    // it.
                    theZipper = new GZipStream(
                        myStream,
                        CompressionMode.Decompress);
                    myReader = new StreamReader(theZipper);
                    WriteToLog("Compression ON");
                }
                else
                {
                    myReader = new StreamReader(myStream);
                    WriteToLog("Compression OFF");
                }

                String Header = myReader.ReadLine();
                if (Header != _FileHeader)
                {
                    WriteToLog("Incorrect header found");
                    return false;
                }

                // The timestamp written by BeginBackup, reparsed and stored as text in Message.
                Header = myReader.ReadLine();
                PreviousBackupStats.Message = DateTime.Parse(Header).ToString();
                WriteToLog("Backup was made " + PreviousBackupStats.Message);
            }
            catch (System.Exception ex)
            {
                // Any failure, whether in the statistics, the header or the date, is reported to
                // RestoreTo as an invalid file.
                WriteToLog(ex.Message);
                return false;
            }

            WriteToLog("Previous statistics " + Environment.NewLine + PreviousBackupStats.ToString());
            return PreviousBackupStats;
        }

        /// <summary>
        /// This ends the restore with all the cleanup work
        /// </summary>
        private void EndRestore(BackupRestoreStats statsOld, BackupRestoreStats statsNew)
        {
            WriteToLog("Restore complete");

            // A mismatch between restored counts and the counts stored at backup time only sets a
            // warning Message; the restore stands.
            if (!statsNew.IsEqual(statsOld))
            {
                statsNew.Message = "Warning: Statistics do not match those created when backup was created.";
                WriteToLog("Warning: Statistics do not match those created when backup was created. " +
                    "Previous statistics were: " + Environment.NewLine +
                    statsOld.ToString());
            }

            // Closing the reader also closes the streams beneath it.
            myReader.Close();
            WriteToLog("Backup closed");
            if (LogStream != null) LogStream.Close();
        }

        /// <summary>
        /// This Restores a table
        /// </summary>
        /// <returns>The number of records restored</returns>
        private BackupRestoreStats RestoreTo(Table theTable, OleDbTransaction myTransaction, BackupRestoreStats brs)
        {
            WriteToLog("Begin restore " + theTable.RawName);
            OleDbCommand myCommand;

            // The field-name line becomes the column list; "A<eof>B" turns into "A,B".
            String FieldNames = myReader.ReadLine();
            String recBase = "INSERT INTO " + theTable.TableName + " (" +
                FieldNames.Replace(this.Delimeter, ",") + ") VALUES ({0})";

            String thisRecord = myReader.ReadLine();
            int ProcessedRecords = 0;

            // Each line up to the end-of-table marker is one record: "1<eof>2" for a table T with
            // fields A and B becomes "INSERT INTO T (A,B) VALUES (1,2)", and each line-break
            // marker becomes CR LF.
            while (thisRecord != "<eot>")
            {
                myCommand = new OleDbCommand(
                    String.Format(recBase, thisRecord.Replace("<eof>", ",").Replace("<CRLF>", "\r\n")),
                    theTable.Definition.Database.DbConnection
                    );

                // Logs every full insert statement when logging is on.
                WriteToLog(myCommand.CommandText);
                myCommand.Transaction = myTransaction;
                myCommand.ExecuteNonQuery();
                ProcessedRecords++;
                thisRecord = myReader.ReadLine();
            }
            WriteToLog("Records processed for " + theTable.RawName + ": " + ProcessedRecords);
            // Adds this table's record count to the running statistics.
            return AddCount(theTable, brs, ProcessedRecords);
        }

        /// <summary>
        /// This routine backs up a table into the BackupStream
        /// </summary>
        /// <remarks>
        /// The table name is written first, then the field names,
        /// then one line per record, ended by an end-of-table marker.
        /// </remarks>
        private BackupRestoreStats Backup(Table theTable, BackupRestoreStats brs)
        {
            WriteToLog("Backup started for " + theTable.RawName);
            BackupRestoreStats BackupStats = brs;
            // The same field string is written as the field-name line below, so the restore's
            // column list matches the order of the values.
            String FieldsToGet = theTable.AllFields(false);

            // Yes, this is SQL injection prone, however with it being internal, it just doesn't matter so much
            String strCommand = String.Format("SELECT {0} FROM {1}", FieldsToGet, theTable.TableName);

            OleDbCommand myCommand = new OleDbCommand(strCommand, theTable.Definition.Database.DbConnection);

            // This local data reader shares its name with the class's TextReader and hides it
            // inside this method.
            OleDbDataReader myReader = myCommand.ExecuteReader(System.Data.CommandBehavior.Default);

            // Writes the table block as the name line, then the field-name line, then one line per
            // record.
            myWriter.WriteLine(theTable.RawName);
            myWriter.WriteLine(theTable.AllFields(false));

            int RecordsProcessed = 0;
            while (myReader.Read())
            {
                String valueText = theTable.AllValues(myReader, Delimeter);
                // CR LF is replaced first so it becomes one marker instead of two; restore turns
                // every marker back into CR LF, so a lone CR or LF comes back as CR LF.
                myWriter.WriteLine(valueText.Replace("\r\n", "<CRLF>").Replace("\n\r", "<CRLF>").Replace("\n", "<CRLF>").Replace("\r", "<CRLF>"));
                RecordsProcessed++;
            }
            // Closed before the next table's command runs on the same connection.
            myReader.Close();

            WriteToLog("Records process for " + theTable.RawName + ": " + RecordsProcessed);
            // Ends the block for the restore's record loop.
            myWriter.WriteLine("<eot>");
            return AddCount(theTable, BackupStats, RecordsProcessed);
        }


        private BackupRestoreStats AddCount(Table theTable, BackupRestoreStats brs, int iRecordCount)
        {
            // The raw table name picks the counter: rows of BoundBook_Images add to
            // NumberOfImages, and any name without its own case adds to NumberOfOther; the same
            // statistics object is updated and returned.
            switch ((TableName)Tools.Strings.StringToEnum(typeof(TableName), theTable.RawName))
            {
                case TableName.BoundBook:
                    brs.NumberOfFirearms += iRecordCount;
                    break;
                case TableName.BoundBook_Images:
                    brs.NumberOfImages += iRecordCount;
                    break;
                case TableName.FFL:
                    brs.NumberOfFederalFirearmLicenses += iRecordCount;
                    break;
                case TableName.Permit:
                    brs.NumberOfPermits += iRecordCount;
                    break;
                default:
                    brs.NumberOfOther += iRecordCount;
                    break;
            }
            return brs;
        }
        /// <summary>
        /// This begins the backup file.  At this point, all of the work is complete
        /// and we are ready to start writing to the file (or unzipping it, as it were).
        /// </summary>
        private bool BeginBackup()
        {
            try
            {
                // Rewinding and setting the length to zero discards any older contents before the
                // header is written.
                myStream.Seek(0, SeekOrigin.Begin);
                myStream.SetLength(0);
                myWriter.WriteLine(_FileHeader);
                // Goes through the writer, so when compression is on these lines are compressed as
                // well.
                myWriter.WriteLine(DateTime.Now.ToString());
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This ends the backup file.  At this point, they're ready to store to the backup.
        /// </summary>
        /// <param name="BackupStats">The number of things we're storing</param>
        private void EndBackup(BackupRestoreStats BackupStats)
        {
            // The last-backup time is stored and persisted before the file itself is finished.
            Global.g_Settings.LastBackupTimestamp = DateTime.Now;
            Global.g_Settings.Persist();
            WriteToLog("Settings persisted");

            // First, define the boilerplate statistics; this
            // routine stores our current feature set and 
            // operates on the currently specified database
            BackupStats.Compressed = Global.g_CurrentBase.CurrentDataStorage.CompressTheBackup;

            // Close the backup stream.
            myWriter.Flush();
            // Flushing first pushes buffered text into the zipper; closing the zipper writes the
            // gzip trailer, and a plain writer is then put on the still open FileStream.
            if (BackupStats.Compressed)
            {
                theZipper.Close();
                myWriter = new StreamWriter(myStream);
                WriteToLog("Zipper closed");
            }
            // Next, hack off the existing stats
            long StartOfBackupStats = myStream.Seek(0, SeekOrigin.End);
            BackupStats.Persist(myStream);
            WriteToLog("Statistics stored at " + StartOfBackupStats);

            // Compares the backed-up counts with the current storage's counts; a difference only
            // sets a warning Message.
            if (!BackupStats.IsEqual(
                Global.g_CurrentBase.CurrentDataStorage.bbCount(),
                Global.g_CurrentBase.CurrentDataStorage.fflCount(),
                Global.g_CurrentBase.CurrentDataStorage.pCount(),
                Global.g_CurrentBase.CurrentDataStorage.imgCount()))
            {
                BackupStats.Message = "Warning: Counts do not match currently stored numbers";
                WriteToLog("Warning: Counts do not match currently stored numbers");
            }

            // Close the file
            myWriter.Close();
            WriteToLog("Backup file closed");
            if (LogStream != null) LogStream.Close();
        }

        #endregion
    }
}
