/*
 * Keeps licences, permits, bound book entries with their parts and pictures, the audit trail, the
 * settings, the owner data and the type values in an OLE DB database whose table and column names
 * come from myDefinition. Each operation builds SQL text from those names and puts a "?"
 * placeholder where each value goes. P supplies the matching OleDbParameter, and Command binds the
 * parameters in the same order as the placeholders. Writes that touch several tables run through
 * InTransaction, so they commit together or not at all. A first/next walk reads its whole ordered
 * id list into sequences at the start and then steps through that list by position. Open must have
 * succeeded before any read or write; Close drops the walks and closes the connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using FIRETypes;

namespace FIRE
{
    /// <summary>
    /// Storage in an OLE DB database laid out by DatabaseDefinition. Derived types give the
    /// connection, the naming and the type mapping of their engine; the data itself is read and
    /// written here with "?" parameters built by the tables' fields.
    /// </summary>
    public abstract class Storage_OleDB : Storage_Data
    {
        /// <summary>
        /// A column name and the text that stands for its value in SQL.
        /// </summary>
        public struct NameValuePair
        {
            /// <summary>
            /// Where and Update put the column name (a parameter's SourceColumn) here and "?" as
            /// the Value, so ToString gives SQL such as "Number = ?".
            /// </summary>
            public readonly string Name;
            public readonly string Value;

            public NameValuePair(string Name, string Value)
            {
                this.Name = Name;
                this.Value = Value;
            }

            /// <summary>
            /// The " = " form serves both a WHERE test and a SET assignment, which is why Where and
            /// Update can share it.
            /// </summary>
            public override string ToString()
            {
                return Name + " = " + Value;
            }
        }

        /// <summary>
        /// This text and FirearmTypeValue go in the Type column of the Values table, so that the
        /// licence types and the firearm types can share one table and be told apart.
        /// </summary>
        private const string FFLTypeValue = "FFLType";
        private const string FirearmTypeValue = "FirearmType";
        /// <summary>
        /// Before and After are written to the BeforeOrAfter column of an audit row. Sorting that
        /// column DESC puts 'B' (66) ahead of 'A' (65), so the row from before a change is read
        /// first.
        /// </summary>
        private const char Before = 'B';
        private const char After = 'A';

        /// <summary>
        /// All table and column names are taken from here. Its Parameters string holds the saved
        /// connection settings, which ConnectstringParm parses.
        /// </summary>
        internal DatabaseDefinition myDefinition;
        protected OleDbConnection myConnection;
        /// <summary>
        /// CreateDb sets this back to MinValue after it builds the storage.
        /// </summary>
        protected DateTime LastVerified = DateTime.MinValue;
        protected TimeSpan VerifyWaitInterval = new TimeSpan(0, 0, 30);
        /// <summary>
        /// This is non-null only while InTransaction's work runs. Command attaches it to every
        /// command, so nested helpers such as AddAudit, Insert and bbGetById take part in the same
        /// transaction. ADO.NET requires commands on a connection with a pending transaction to
        /// carry that transaction.
        /// </summary>
        private OleDbTransaction myTransaction;
        /// <summary>
        /// NewAuditId keeps this so that ids stay increasing within this instance even when the
        /// clock does not move.
        /// </summary>
        private long lastAuditId;
        // The ids of each open first/next walk, by the kind of walk; EndSequence closes them all.
        private readonly Dictionary<string, List<string>> sequences = new Dictionary<string, List<string>>();

        /// <summary>
        /// When no settings are loaded yet, the definition gets the schema "FIRE" and empty
        /// connection parameters.
        /// </summary>
        protected Storage_OleDB()
        {
            // The definition registers itself as myDefinition.
            new DatabaseDefinition(this,
                                   Global.g_Settings == null ? "FIRE" : Global.g_Settings.Schema,
                                   Global.g_Settings == null ? string.Empty : Global.g_Settings.Parameters);
        }

        #region engine

        public abstract string DatabaseName { get; }
        protected abstract bool DatabaseExists { get; }
        /// <summary>
        /// Open reads this only when it creates the connection, which happens on its first call.
        /// </summary>
        protected abstract string connectionString { get; }
        /// <summary>
        /// This is a format string whose {0} takes a table's raw name. TableExists treats any
        /// returned row as proof that the table exists.
        /// </summary>
        protected abstract string TableTestQueryString { get; }
        protected abstract string IsNullCriteria(IField Field);

        protected DatabaseDefinition MetaData { get { return myDefinition; } }
        public override DatabaseDefinition DbDefintion { get { return myDefinition; } }
        public override OleDbConnection DbConnection { get { return myConnection; } }

        /// <summary>
        /// One value of the saved connection parameters, e.g. "server" of "server=a;uid=b"; empty
        /// when it is not there.
        /// </summary>
        protected string ConnectstringParm(string Name)
        {
            // The parameters are split on ';' and then on '='. The name is matched without regard
            // to case, and the first match wins. For "Server = a ; uid=b" and Name "SERVER", the
            // result is "a". Only the text between the first and second '=' is returned, so for
            // "pwd=x=y" the result is "x".
            foreach (string p in myDefinition.Parameters.Split(';'))
            {
                string[] pa = p.Split('=');
                if (pa.Length > 1 && pa[0].Trim().ToLower() == Name.ToLower())
                    return pa[1].Trim();
            }
            return string.Empty;
        }

        public override bool Open()
        {
            // Only an OleDbException is caught. That case shows a message box and returns false,
            // and a later call may retry Open on the same connection object.
            try
            {
                // The connection is built once and then reused, so a change to connectionString
                // after the first Open is not picked up.
                if (myConnection == null)
                    myConnection = new OleDbConnection(connectionString);
                if (myConnection.State != ConnectionState.Open)
                    myConnection.Open();
                return true;
            }
            catch (OleDbException e)
            {
                MessageBox.Show(e.Message, MyName + " Database Error");
                return false;
            }
        }

        public override bool Close(bool FlushData)
        {
            // When the flush fails, the method returns at once: the walks are kept and the
            // connection stays open.
            if (FlushData && !Flush())
                return false;
            // Clearing the walks here means a NextOf call after Close returns null until a new
            // FirstOf starts a walk.
            EndSequence();
            if (myConnection != null)
                myConnection.Close();
            return true;
        }

        /// <summary>
        /// Every statement is stored as it runs, so there is nothing held back: this only tells
        /// whether the connection still stands.
        /// </summary>
        public override bool Flush()
        {
            // The result is false when Open was never called or when the connection has dropped.
            return IsOpen;
        }

        public override bool IsOpen
        {
            get { return myConnection != null && myConnection.State == ConnectionState.Open; }
        }

        /// <summary>
        /// Selects the database on a server that holds several; with none named, the server's
        /// default one stays in use.
        /// </summary>
        protected virtual bool UseDB()
        {
            // With an empty name no USE statement is sent. Otherwise the name is wrapped in square
            // brackets, e.g. USE [Firearms].
            if (DatabaseName.Length == 0)
                return true;
            try
            {
                Exec(string.Format("USE [{0}]", DatabaseName));
                return true;
            }
            catch (OleDbException e)
            {
                MessageBox.Show(e.Message, MyName + " Database Error");
                return false;
            }
        }

        protected virtual bool TableExists(Table table)
        {
            try
            {
                // An engine that raises an error for a missing table still lands in the catch,
                // where that counts as the table being absent. The reader is disposed before the
                // method returns.
                using (OleDbDataReader r = Query(string.Format(TableTestQueryString, table.RawName)))
                    return r.Read();
            }
            catch (OleDbException)
            {
                return false;
            }
        }

        public override bool IsVerified
        {
            // All stops at the first missing table, so at most one failed test query runs after
            // the last table found.
            get { return myDefinition.TheTables.All(TableExists); }
        }

        public override bool CreateStorage()
        {
            return CreateDb();
        }

        /// <summary>
        /// Creates the missing tables, then the settings row and the licence and firearm types a
        /// new database needs.
        /// </summary>
        protected virtual bool CreateDb()
        {
            try
            {
                // Only missing tables are created, so CreateDb can run again on a database that is
                // partly built. The steps run one by one outside any transaction, so the ones done
                // before an error stay in place.
                foreach (Table t in myDefinition.TheTables)
                {
                    if (!TableExists(t))
                        Exec(string.Format("CREATE TABLE {0} ({1})", t.TableName, t.FieldDefinitions));
                }

                // The settings row is added only to an empty table. Its flags take the defaults of
                // their field definitions, and its version is the program's raw version.
                if (Count(TableName.Settings, null) == 0)
                {
                    Table s = T(TableName.Settings);
                    Insert(TableName.Settings,
                           P(TableName.Settings, FieldName.Settings.Version, Global.g_VersionRaw),
                           P(TableName.Settings, FieldName.Settings.ShowFfl, s.GetField<bool>(FieldName.Settings.ShowFfl).Default),
                           P(TableName.Settings, FieldName.Settings.SoundOn, s.GetField<bool>(FieldName.Settings.SoundOn).Default),
                           P(TableName.Settings, FieldName.Settings.CompressBackup, s.GetField<bool>(FieldName.Settings.CompressBackup).Default),
                           P(TableName.Settings, FieldName.Settings.AutoBackup, s.GetField<bool>(FieldName.Settings.AutoBackup).Default));
                }

                // The nine licence types are seeded only when the Values table holds no licence
                // type at all. Each one goes through sFFLTypeAddUpdate with ToCode(type) as its
                // id.
                if (sFFLTypesCount() == 0)
                {
                    foreach (FFLTypes type in new[] { FFLTypes.FFL01, FFLTypes.FFL02, FFLTypes.FFL03, FFLTypes.FFL06, FFLTypes.FFL07,
                                                      FFLTypes.FFL08, FFLTypes.FFL09, FFLTypes.FFL10, FFLTypes.FFL11 })
                        sFFLTypeAddUpdate(FFLType.ToCode(type), FFLType.ToLongName(type));
                }

                // The five firearm types get ids "1" to "5". "1" and "2" are Type1; "3", "4" and
                // "5" are Type2.
                if (sFATypesRead().Count == 0)
                {
                    sFATypeAddUpdate("1", "Rifle", FATypes.Types.Type1);
                    sFATypeAddUpdate("2", "Shotgun", FATypes.Types.Type1);
                    sFATypeAddUpdate("3", "Pistol", FATypes.Types.Type2);
                    sFATypeAddUpdate("4", "Revolver", FATypes.Types.Type2);
                    sFATypeAddUpdate("5", "Receiver/Frame", FATypes.Types.Type2);
                }

                // Resetting this after building the tables means the next check of verification
                // starts over.
                LastVerified = DateTime.MinValue;
                return true;
            }
            catch (OleDbException e)
            {
                MessageBox.Show(e.Message, MyName + " Database Error");
                return false;
            }
        }

        /// <summary>
        /// The key the engine gave the last row inserted on this connection.
        /// </summary>
        public virtual ulong LastIdentity()
        {
            ulong retVal;
            // Any text that does not parse as an unsigned number leaves retVal at 0. A DBNull
            // result, for example, gives "" and so returns 0.
            ulong.TryParse(Command("SELECT @@IDENTITY").ExecuteScalar().ToString(), out retVal);
            return retVal;
        }

        /// <summary>
        /// Copies every table into the destination in one transaction on the destination.
        /// </summary>
        public override bool Clone(Storage_Data DestinationStorage)
        {
            // The destination must also be an OLE DB storage, and it must be open. Otherwise
            // nothing is copied and the result is false.
            Storage_OleDB destination = DestinationStorage as Storage_OleDB;
            if (destination == null || !destination.IsOpen)
                return false;

            // The transaction belongs to the destination's connection; this storage is only read
            // and runs outside it.
            OleDbTransaction transaction = destination.DbConnection.BeginTransaction();
            // All stops at the first table whose Propagate fails. The rollback below then undoes
            // the tables already copied.
            bool result = myDefinition.TheTables.All(t => t.Propagate(destination, transaction));
            if (result)
                transaction.Commit();
            else
                transaction.Rollback();
            return result;
        }

        public override void EndSequence()
        {
            // This drops every walk kind at once. After it, every NextOf call returns null until
            // its FirstOf runs again.
            sequences.Clear();
        }

        #endregion

        #region SQL helpers

        private Table T(TableName Name)
        {
            return myDefinition.GetTable(Name);
        }

        /// <summary>
        /// The parameter for one field; its SourceColumn is the formatted column name.
        /// </summary>
        private OleDbParameter P<V>(TableName Table, string Field, V Value)
        {
            // The field is looked up as type V, so V must match the type the definition gives that
            // column. The parameter's SourceColumn is what Insert, Update and Where write into the
            // SQL.
            return T(Table).GetField<V>(Field).ToDbParameter(Value);
        }

        private OleDbCommand Command(string Sql, params OleDbParameter[] Parameters)
        {
            OleDbCommand command = new OleDbCommand(Sql, myConnection);
            // While no transaction is open, this is null and the command runs on its own.
            command.Transaction = myTransaction;
            command.Parameters.AddRange(Parameters);
            return command;
        }

        private int Exec(string Sql, params OleDbParameter[] Parameters)
        {
            return Command(Sql, Parameters).ExecuteNonQuery();
        }

        private OleDbDataReader Query(string Sql, params OleDbParameter[] Parameters)
        {
            return Command(Sql, Parameters).ExecuteReader();
        }

        /// <summary>
        /// OLE DB binds "?" by position, so the parameters must be passed in the same order as
        /// their placeholders appear. Keys Id and BeforeOrAfter give " WHERE Id = ? AND
        /// BeforeOrAfter = ?". With no keys the result is empty, and the statement applies to every
        /// row.
        /// </summary>
        private static string Where(OleDbParameter[] Keys)
        {
            if (Keys.Length == 0)
                return string.Empty;
            return " WHERE " + string.Join(" AND ", Keys.Select(k => new NameValuePair(k.SourceColumn, "?").ToString()));
        }

        private bool Insert(TableName Table, params OleDbParameter[] Values)
        {
            // The column list, the "?" list and the parameters all come from Values in one order.
            // The method counts as success only when exactly one row was added.
            return Exec(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", T(Table).TableName,
                                      string.Join(",", Values.Select(v => v.SourceColumn)),
                                      string.Join(",", Values.Select(v => "?"))), Values) == 1;
        }

        private bool Update(TableName Table, OleDbParameter Key, params OleDbParameter[] Values)
        {
            // The parameters are passed as the SET values first and the key last, which matches
            // the order of the placeholders. The result is false when the key matches no row, so
            // an edit of a missing entry reports failure.
            return Exec(string.Format("UPDATE {0} SET {1}{2}", T(Table).TableName,
                                      string.Join(",", Values.Select(v => new NameValuePair(v.SourceColumn, "?").ToString())),
                                      Where(new[] { Key })), Values.Concat(new[] { Key }).ToArray()) > 0;
        }

        private bool Delete(TableName Table, params OleDbParameter[] Keys)
        {
            // With no keys every row of the table is deleted, which is what sOwnerDataSave relies
            // on. The result is true when at least one row went.
            return Exec("DELETE FROM " + T(Table).TableName + Where(Keys), Keys) > 0;
        }

        private OleDbDataReader Select(TableName Table, string OrderBy, params OleDbParameter[] Keys)
        {
            // OrderBy is raw SQL text placed after ORDER BY; with null the rows come in whatever
            // order the engine picks.
            return Query(string.Format("SELECT {0} FROM {1}{2}{3}", T(Table).AllFields(true), T(Table).TableName, Where(Keys),
                                       OrderBy == null ? string.Empty : " ORDER BY " + OrderBy), Keys);
        }

        private int Count(TableName Table, OleDbParameter Key)
        {
            // A null key counts every row of the table.
            OleDbParameter[] keys = Key == null ? new OleDbParameter[0] : new[] { Key };
            return Convert.ToInt32(Command("SELECT COUNT(*) FROM " + T(Table).TableName + Where(keys), keys).ExecuteScalar());
        }

        /// <summary>
        /// The ids of a table's rows, in OrderField order.
        /// </summary>
        private OleDbDataReader Ids<O>(TableName Table, string IdField, string OrderField, params OleDbParameter[] Keys)
        {
            Table t = T(Table);
            // Rows that tie on the order field are ordered by id as well, so a walk always comes
            // out in the same order. For two licences with the same number, the smaller id comes
            // first.
            return Query(string.Format("SELECT {0} FROM {1}{2} ORDER BY {3}, {0}", t.GetField<string>(IdField).Name, t.TableName,
                                       Where(Keys), t.GetField<O>(OrderField).Name), Keys);
        }

        /// <summary>
        /// Reads the first row of a query through Read, or gives null when there is none.
        /// </summary>
        private R ReadOne<R>(OleDbDataReader Reader, Func<OleDbDataReader, R> Read) where R : class
        {
            // Only the first row is read. The reader is disposed even when Read throws, and an
            // empty result gives null.
            using (Reader)
                return Reader.Read() ? Read(Reader) : null;
        }

        private List<R> ReadAll<R>(OleDbDataReader Reader, Func<OleDbDataReader, R> Read)
        {
            List<R> result = new List<R>();
            using (Reader)
            {
                // Every row is read before the reader closes. That lets callers run further
                // queries on the same connection for each item afterwards, as
                // bbFindBoundBookEntries does.
                while (Reader.Read())
                    result.Add(Read(Reader));
            }
            return result;
        }

        private V Get<V>(TableName Table, string Field, OleDbDataReader Reader)
        {
            // The field definition converts the column's database value into V.
            return T(Table).GetField<V>(Field).GetDBData(Reader);
        }

        /// <summary>
        /// Starts a walk over the ids the query gives and returns the first, or null.
        /// </summary>
        private string FirstOf(string Kind, OleDbDataReader Ids)
        {
            // All ids are read at the start, and any earlier walk of the same kind is replaced.
            // Rows added after this call are not seen by NextOf; an empty result returns null.
            sequences[Kind] = ReadAll(Ids, r => r.GetValue(0).ToString());
            return sequences[Kind].FirstOrDefault();
        }

        /// <summary>
        /// The id after Current in the walk Kind, or null at its end or when no walk is open.
        /// </summary>
        private string NextOf(string Kind, string Current)
        {
            List<string> ids;
            if (!sequences.TryGetValue(Kind, out ids))
                return null;
            // The lookup is linear. A Current that is not in the list (from another walk, say)
            // gives -1 and so null. For ids ["a","b","c"], "b" gives "c" and "c" gives null.
            int i = ids.IndexOf(Current);
            return i >= 0 && i + 1 < ids.Count ? ids[i + 1] : null;
        }

        /// <summary>
        /// Runs Work in a transaction, unless one is open already, and commits it only on success.
        /// </summary>
        private bool InTransaction(Func<bool> Work)
        {
            // A call made inside an open transaction just joins it. Its work is committed or
            // rolled back only when the outer transaction is.
            if (myTransaction != null)
                return Work();

            myTransaction = myConnection.BeginTransaction();
            bool result = false;
            try
            {
                // If Work throws, result stays false, so the finally block rolls back and the
                // exception then carries on to the caller.
                result = Work();
            }
            finally
            {
                if (result)
                    myTransaction.Commit();
                else
                    myTransaction.Rollback();
                // Clearing the field makes later commands run on their own again, and it lets the
                // next InTransaction open a new transaction.
                myTransaction = null;
            }
            return result;
        }

        private static string NewId()
        {
            // The "N" format gives 32 hexadecimal digits with no hyphens; this is the text stored
            // as a new row's id.
            return Guid.NewGuid().ToString("N");
        }

        private static bool HasImage(OleDbDataReader Reader, string Column)
        {
            // DBNull and any other value that is not a byte array count as no image. So does an
            // array of only one byte.
            byte[] bytes = Reader[Column] as byte[];
            return bytes != null && bytes.Length > 1;
        }

        private Image ReadImage(TableName Table, string ImageField, string KeyField, object Key)
        {
            // The result is also null when no row has that key, because ReadOne finds nothing.
            if (Key == null)
                return null;
            return ReadOne(Select(Table, null, P(Table, KeyField, RowID.Parse(Key).Id)),
                           r => Get<Image>(Table, ImageField, r));
        }

        private bool WriteImage(TableName Table, string ImageField, string KeyField, object Key, Image TheImage)
        {
            // The Delete*Image methods pass a null Image here to clear the column. The result is
            // false when the key matches no row.
            return Update(Table, P(Table, KeyField, RowID.Parse(Key).Id), P(Table, ImageField, TheImage));
        }

        #endregion

        #region FFL

        private FFL ReadFFL(OleDbDataReader r)
        {
            const TableName t = TableName.FFL;
            // The licence's own id also serves as its image id, because the picture is a column of
            // the licence row.
            string id = Get<string>(t, FieldName.FFL.Id, r);
            return new FFL
            {
                Id = new RowID(id),
                Hidden = Get<bool>(t, FieldName.FFL.IsHidden, r),
                Type = Get<FFLTypes>(t, FieldName.FFL.Type, r),
                Expiration = Get<DateTime>(t, FieldName.FFL.ExpirationDate, r),
                Number = Get<string>(t, FieldName.FFL.Number, r),
                Name = Get<string>(t, FieldName.FFL.Name, r),
                PremisesAddress = Get<string>(t, FieldName.FFL.PremisesAddress, r),
                MailingAddress = Get<string>(t, FieldName.FFL.MailingAddress, r),
                ImageId = HasImage(r, FieldName.FFL.Image) ? id : string.Empty
            };
        }

        /// <summary>
        /// The id goes through RowID.Parse, so callers can pass a RowID or a grid row's Tag.
        /// </summary>
        private OleDbParameter FFLKey(object Id)
        {
            return P(TableName.FFL, FieldName.FFL.Id, RowID.Parse(Id).Id);
        }

        public override bool fflNew(string Id, string Type, DateTime ExpirationDate, string Number, string Name,
                                    string PremisesAddress, string MailingAddress, Image theImage)
        {
            const TableName t = TableName.FFL;
            // A new licence always starts visible, and null texts are stored as empty strings.
            // Type is the text FFLType.Parse reads.
            bool result = Insert(t,
                                 P(t, FieldName.FFL.Id, Id),
                                 P(t, FieldName.FFL.IsHidden, false),
                                 P(t, FieldName.FFL.Image, theImage),
                                 P(t, FieldName.FFL.Type, FFLType.Parse(Type)),
                                 P(t, FieldName.FFL.ExpirationDate, ExpirationDate),
                                 P(t, FieldName.FFL.Number, Number ?? string.Empty),
                                 P(t, FieldName.FFL.Name, Name ?? string.Empty),
                                 P(t, FieldName.FFL.PremisesAddress, PremisesAddress ?? string.Empty),
                                 P(t, FieldName.FFL.MailingAddress, MailingAddress ?? string.Empty));
            // _LastIDStored changes only after a successful insert, so a failed one leaves the
            // previous id in place.
            if (result)
                _LastIDStored = new RowID(Id);
            return result;
        }

        public override bool fflNew(FFL newFFL)
        {
            // The licence's id is kept when it has one, and a new one is made when it does not.
            // Its picture is not carried over.
            return fflNew(newFFL.Id == null ? NewId() : newFFL.Id.Id, newFFL.Type.ToString(), newFFL.Expiration, newFFL.Number,
                          newFFL.Name, newFFL.PremisesAddress, newFFL.MailingAddress, null);
        }

        public override bool fflNew(string Type, DateTime ExpirationDate, string Number, string Name,
                                    string PremisesAddress, string MailingAddress, Image theImage)
        {
            return fflNew(NewId(), Type, ExpirationDate, Number, Name, PremisesAddress, MailingAddress, theImage);
        }

        /// <summary>
        /// Stores the edited cell of an FFL list row; the row's Tag is the licence id and the
        /// column name tells the field.
        /// </summary>
        public override bool fflUpdate(DataGridView TheDataGrid, int RowIndex, int ColumnIndex)
        {
            const TableName t = TableName.FFL;
            // The value is read from the grid cell, which already holds the edit. A null cell
            // makes value.ToString() throw.
            object value = TheDataGrid[ColumnIndex, RowIndex].Value;
            OleDbParameter field;
            switch (TheDataGrid.Columns[ColumnIndex].Name)
            {
                case "colFFLType":
                    field = P(t, FieldName.FFL.Type, FFLType.Parse(value.ToString()));
                    break;
                case "colExpirationDate":
                    field = P(t, FieldName.FFL.ExpirationDate, Convert.ToDateTime(value));
                    break;
                case "colNumber":
                    field = P(t, FieldName.FFL.Number, value.ToString());
                    break;
                case "colName":
                    field = P(t, FieldName.FFL.Name, value.ToString());
                    break;
                case "colPremisesAddress":
                    field = P(t, FieldName.FFL.PremisesAddress, value.ToString());
                    break;
                case "colMailingAddress":
                    field = P(t, FieldName.FFL.MailingAddress, value.ToString());
                    break;
                // A column with no storage field changes nothing and returns false.
                default:
                    return false;
            }
            // The row's Tag holds the licence id that serves as the key.
            return Update(t, FFLKey(TheDataGrid.Rows[RowIndex].Tag), field);
        }

        public override bool fflDelete(RowID Id)
        {
            return Delete(TableName.FFL, FFLKey(Id));
        }

        public override FFL fflGetFirst()
        {
            // This walk runs in licence number order, with ties broken by id.
            return fflGetById(RowID.Parse(FirstOf("ffl", Ids<string>(TableName.FFL, FieldName.FFL.Id, FieldName.FFL.Number))));
        }

        public override FFL fflGetNext(FFL ffl)
        {
            // The step follows the list made by fflGetFirst, not the table as it stands now.
            return fflGetById(RowID.Parse(NextOf("ffl", ffl.Id.Id)));
        }

        public override int fflCount()
        {
            return Count(TableName.FFL, null);
        }

        public override FFL fflGetById(RowID Id)
        {
            if (Id == null)
                return null;
            return ReadOne(Select(TableName.FFL, null, FFLKey(Id)), ReadFFL);
        }

        public override FFL fflGetByNumber(string Number)
        {
            // No order is given, so when several licences share the number, the engine picks which
            // one comes back.
            return ReadOne(Select(TableName.FFL, null, P(TableName.FFL, FieldName.FFL.Number, Number)), ReadFFL);
        }

        public override bool fflHidden(RowID Id)
        {
            // A licence that is not found counts as not hidden.
            FFL ffl = fflGetById(Id);
            return ffl != null && ffl.Hidden;
        }

        public override void fflHideId(RowID Id, bool Hidden)
        {
            // The update result is not returned; a missing id simply changes nothing.
            Update(TableName.FFL, FFLKey(Id), P(TableName.FFL, FieldName.FFL.IsHidden, Hidden));
        }

        /// <summary>
        /// The licences in MakeKey order: type, expiry, number.
        /// </summary>
        public override IList<FFL> fflSortedList()
        {
            SortedList<string, FFL> sorted = new SortedList<string, FFL>();
            foreach (FFL ffl in ReadAll(Select(TableName.FFL, null), ReadFFL))
                sorted[MakeKey(ffl) + ffl.Id.Id] = ffl;
            return sorted.Values;
        }

        public override Image fflGetImage(string Id)
        {
            return ReadImage(TableName.FFL, FieldName.FFL.Image, FieldName.FFL.Id, Id);
        }

        public override bool fflDeleteImage(object FFLId)
        {
            return WriteImage(TableName.FFL, FieldName.FFL.Image, FieldName.FFL.Id, FFLId, null);
        }

        public override bool fflDeleteImage(DataGridView TheDataGrid)
        {
            // The picture removed belongs to the row of the first selected cell.
            return fflDeleteImage(TheDataGrid.Rows[TheDataGrid.SelectedCells[0].RowIndex].Tag);
        }

        /// <summary>
        /// Returns the image id (the licence's id), or null when nothing was stored.
        /// </summary>
        public override object fflUpdateImage(object FFLId, Image TheImage)
        {
            // A licence's image id is its own id, so on success the key itself is returned.
            return WriteImage(TableName.FFL, FieldName.FFL.Image, FieldName.FFL.Id, FFLId, TheImage) ? RowID.Parse(FFLId).Id : null;
        }

        #endregion

        #region Permit

        private OleDbParameter PermitKey(object Id)
        {
            return P(TableName.Permit, FieldName.Permit.Id, RowID.Parse(Id).Id);
        }

        public override bool pNew(Permit newPermit)
        {
            // A new id is always made here. The permit's own id, and any picture, are not carried
            // over.
            return pNew(null, newPermit.StateCode, newPermit.Number, newPermit.IssueDate, newPermit.ExpireDate, null);
        }

        /// <summary>
        /// ImageFile is an image or the path of an image file. A permit has no owner column, so
        /// OwnerId is not kept.
        /// </summary>
        public override bool pNew(string OwnerId, string StateCode, string Number, DateTime IssuedDate,
                                  DateTime ExpireDate, object ImageFile)
        {
            const TableName t = TableName.Permit;
            string id = NewId();
            Image image = ImageFile as Image;
            // A string is read as a file path, and an empty string means no picture. An Image
            // passed in is used as it is.
            if (image == null && ImageFile is string && ((string)ImageFile).Length > 0)
                image = Image.FromFile((string)ImageFile);
            bool result = Insert(t,
                                 P(t, FieldName.Permit.Id, id),
                                 P(t, FieldName.Permit.Image, image),
                                 P(t, FieldName.Permit.IssuedDate, IssuedDate),
                                 P(t, FieldName.Permit.ExpiredDate, ExpireDate),
                                 P(t, FieldName.Permit.State, StateCode ?? string.Empty),
                                 P(t, FieldName.Permit.Number, Number ?? string.Empty));
            if (result)
                _LastIDStored = new RowID(id);
            return result;
        }

        /// <summary>
        /// Stores the edited cell of a permit list row; the row's Tag is the permit id.
        /// </summary>
        public override bool pUpdate(DataGridView TheDataGrid, int RowIndex, int ColumnIndex)
        {
            const TableName t = TableName.Permit;
            object value = TheDataGrid[ColumnIndex, RowIndex].Value;
            OleDbParameter field;
            switch (TheDataGrid.Columns[ColumnIndex].Name)
            {
                case "colIssuedDate":
                    field = P(t, FieldName.Permit.IssuedDate, Convert.ToDateTime(value));
                    break;
                case "colExpireDate":
                    field = P(t, FieldName.Permit.ExpiredDate, Convert.ToDateTime(value));
                    break;
                case "colState":
                    // The grid shows states by name, and StateCode turns that name into the code
                    // that is stored.
                    field = P(t, FieldName.Permit.State, StateCode(value.ToString()));
                    break;
                case "colNumber":
                    field = P(t, FieldName.Permit.Number, value.ToString());
                    break;
                default:
                    return false;
            }
            // The row's Tag holds the permit id that serves as the key.
            return Update(t, PermitKey(TheDataGrid.Rows[RowIndex].Tag), field);
        }

        /// <summary>
        /// The code of a state the permit list shows by name; a code stays as it is.
        /// </summary>
        private static string StateCode(string State)
        {
            string[,] states = MyDataGridViewCustomColumns.Data.States;
            // The loop starts at 1, so row 0 of the table is never matched. Column 0 holds the
            // name and column 1 the code. A State that matches no name, such as a code already, is
            // returned unchanged.
            for (int s = 1; s < states.GetLength(0); s++)
            {
                if (states[s, 0] == State)
                    return states[s, 1];
            }
            return State;
        }

        public override bool pDelete(object Id)
        {
            return Delete(TableName.Permit, PermitKey(Id));
        }

        public override int pCount()
        {
            return Count(TableName.Permit, null);
        }

        public override int imgCount()
        {
            // This counts the pictures attached to bound book entries; receipt pictures live in
            // the receipt table and are not counted.
            return Count(TableName.BoundBook_Images, null);
        }

        public override int vCount()
        {
            return Count(TableName.Values, null);
        }

        public override Permit pGetFirst()
        {
            // This walk runs in issue date order, with ties broken by id.
            return pGetById(FirstOf("permit", Ids<DateTime>(TableName.Permit, FieldName.Permit.Id, FieldName.Permit.IssuedDate)));
        }

        public override Permit pGetNext(Permit permit)
        {
            // The permit's Id, as text, is the value searched for in the walk list.
            return pGetById(NextOf("permit", permit.Id.ToString()));
        }

        public override Permit pGetById(object Id)
        {
            if (Id == null)
                return null;
            // The Permit constructor reads its own columns from the row, using the definition to
            // find them.
            return ReadOne(Select(TableName.Permit, null, PermitKey(Id)), r => new Permit(r, myDefinition));
        }

        /// <summary>
        /// The permit's picture, or null when it has none.
        /// </summary>
        public override Image pGetImage(string Id)
        {
            return ReadImage(TableName.Permit, FieldName.Permit.Image, FieldName.Permit.Id, Id);
        }

        public override bool pDeleteImage(object PermitId)
        {
            return WriteImage(TableName.Permit, FieldName.Permit.Image, FieldName.Permit.Id, PermitId, null);
        }

        public override bool pDeleteImage(DataGridView TheDataGrid)
        {
            // The permit cleared is the one in the row of the first selected cell.
            return pDeleteImage(TheDataGrid.Rows[TheDataGrid.SelectedCells[0].RowIndex].Tag);
        }

        public override object pUpdateImage(object Id, Image TheImage)
        {
            // On success the permit's own id is returned, since a permit's picture is one of its
            // columns.
            return WriteImage(TableName.Permit, FieldName.Permit.Image, FieldName.Permit.Id, Id, TheImage) ? RowID.Parse(Id).Id : null;
        }

        #endregion

        #region Bound book

        private OleDbParameter BBKey(TableName Table, object Id)
        {
            // Every bound book table names its key with FieldName.BoundBook.Id, and the field is
            // looked up in the table given.
            return P(Table, FieldName.BoundBook.Id, RowID.Parse(Id).Id);
        }

        /// <summary>
        /// The key is left out of this array so that Update can use it as it is, while bbNew
        /// appends the key for its insert.
        /// </summary>
        private OleDbParameter[] DescriptionValues(bbDescription d)
        {
            const TableName t = TableName.BoundBook_Description;
            return new[]
            {
                P(t, FieldName.BoundBook_Description.ManufactureImportor, d.ManufacturerImporter ?? string.Empty),
                P(t, FieldName.BoundBook_Description.Model, d.Model ?? string.Empty),
                P(t, FieldName.BoundBook_Description.Serial, d.Serial ?? string.Empty),
                P(t, FieldName.BoundBook_Description.Caliber, d.Caliber ?? string.Empty),
                P(t, FieldName.BoundBook_Description.Type, d.Type ?? string.Empty)
            };
        }

        private OleDbParameter[] ReceiptValues(bbReceipt r)
        {
            const TableName t = TableName.BoundBook_Receipt;
            return new[]
            {
                P(t, FieldName.BoundBook_Receipt.Date, r.Date),
                P(t, FieldName.BoundBook_Receipt.FflId, r.FFLId == null ? "FFL00" : r.FFLId.Id),
                P(t, FieldName.BoundBook_Receipt.NameAddressLicenseNumber, r.NameAddrLicNo ?? string.Empty),
                P(t, FieldName.BoundBook_Receipt.PurchasePrice, r.PurchasePrice)
            };
        }

        private OleDbParameter[] DispositionValues(bbDisposition d)
        {
            const TableName t = TableName.BoundBook_Disposition;
            // The recipient type is stored as its text, which bbGetById reads back through
            // RecipientType.Parse.
            return new[]
            {
                P(t, FieldName.BoundBook_Disposition.Type, d.Type.ToString()),
                P(t, FieldName.BoundBook_Disposition.Price, d.SalePrice),
                P(t, FieldName.BoundBook_Disposition.AlienId, d.AlienId ?? string.Empty),
                P(t, FieldName.BoundBook_Disposition.DateOfBirth, d.DOB),
                P(t, FieldName.BoundBook_Disposition.Date, d.Date),
                P(t, FieldName.BoundBook_Disposition.NameAddressLicenseNumber, d.NameAddrLicNo ?? string.Empty),
                P(t, FieldName.BoundBook_Disposition.OtherId, d.OtherId ?? string.Empty)
            };
        }

        public override bool bbNew(RowID id, bbDescription Description, bbReceipt Receipt, bbDisposition Disposition)
        {
            // A caller's id is kept, and a new one is made when none is given. Description and
            // Receipt must not be null, as their values are read here.
            string bbId = id == null ? NewId() : id.Id;
            // A missing disposition becomes an empty one, so every entry gets a disposition row
            // that later updates can find.
            if (Disposition == null)
                Disposition = new bbDisposition();
            // The four inserts run in one transaction. && stops at the first failed insert, and
            // the rollback then removes the rows already added. A new receipt starts with no
            // picture.
            bool result = InTransaction(() =>
                Insert(TableName.BoundBook, BBKey(TableName.BoundBook, bbId), P(TableName.BoundBook, FieldName.BoundBook.DateAquired, Receipt.Date)) &&
                Insert(TableName.BoundBook_Description, DescriptionValues(Description).Concat(new[] { BBKey(TableName.BoundBook_Description, bbId) }).ToArray()) &&
                Insert(TableName.BoundBook_Receipt, ReceiptValues(Receipt).Concat(new[]
                {
                    BBKey(TableName.BoundBook_Receipt, bbId),
                    P(TableName.BoundBook_Receipt, FieldName.BoundBook_Receipt.ReceiptImage, (Image)null)
                }).ToArray()) &&
                Insert(TableName.BoundBook_Disposition, DispositionValues(Disposition).Concat(new[] { BBKey(TableName.BoundBook_Disposition, bbId) }).ToArray()));
            // _LastIDStored changes only after the whole transaction has committed.
            if (result)
                _LastIDStored = new RowID(bbId);
            return result;
        }

        /// <summary>
        /// Stores the new parts, with the entry as it was and as it is now in the audit trail.
        /// </summary>
        public override bool bbUpdate(RowID CurrentId, bbDescription Description, bbReceipt Receipt,
                                      bbDisposition Disposition, string Reason)
        {
            // A missing disposition is stored as an empty one, so the existing disposition row is
            // cleared.
            if (Disposition == null)
                Disposition = new bbDisposition();
            return InTransaction(() =>
            {
                // One audit id is shared by the before row and the after row, which aGetByid uses
                // to pair them.
                long auditId = NewAuditId();
                // The before row is written first and reads the entry as stored before any update.
                // The after row reads it again inside the same transaction, so it sees the new
                // values. An entry that does not exist makes the first AddAudit fail, and nothing
                // changes.
                return AddAudit(auditId, CurrentId, AuditType.AuditTypes.Edit, Before, Reason) &&
                       Update(TableName.BoundBook, BBKey(TableName.BoundBook, CurrentId), P(TableName.BoundBook, FieldName.BoundBook.DateAquired, Receipt.Date)) &&
                       Update(TableName.BoundBook_Description, BBKey(TableName.BoundBook_Description, CurrentId), DescriptionValues(Description)) &&
                       Update(TableName.BoundBook_Receipt, BBKey(TableName.BoundBook_Receipt, CurrentId), ReceiptValues(Receipt)) &&
                       Update(TableName.BoundBook_Disposition, BBKey(TableName.BoundBook_Disposition, CurrentId), DispositionValues(Disposition)) &&
                       AddAudit(auditId, CurrentId, AuditType.AuditTypes.Edit, After, Reason);
            });
        }

        /// <summary>
        /// Removes the entry and its pictures, keeping the entry as it was in the audit trail.
        /// </summary>
        public override bool bbDelete(RowID Id, string Reason)
        {
            return InTransaction(() =>
            {
                // The entry must be read into the audit trail before any part is removed, since
                // AddAudit reads it from the tables.
                if (!AddAudit(NewAuditId(), Id, AuditType.AuditTypes.Delete, Before, Reason))
                    return false;
                // The results of these deletes are ignored, because an entry may have no pictures.
                // Only the removal of the main row decides success, and if it fails the audit row
                // and the removed parts are rolled back.
                Delete(TableName.BoundBook_Images, P(TableName.BoundBook_Images, FieldName.BoundBook_Images.BBId, Id.Id));
                Delete(TableName.BoundBook_Description, BBKey(TableName.BoundBook_Description, Id));
                Delete(TableName.BoundBook_Receipt, BBKey(TableName.BoundBook_Receipt, Id));
                Delete(TableName.BoundBook_Disposition, BBKey(TableName.BoundBook_Disposition, Id));
                return Delete(TableName.BoundBook, BBKey(TableName.BoundBook, Id));
            });
        }

        public override BoundBookEntry bbGetById(RowID Id)
        {
            // Existence is checked in the main table. A part row that is missing simply leaves
            // that part of the entry at its defaults.
            if (Id == null || Count(TableName.BoundBook, BBKey(TableName.BoundBook, Id)) == 0)
                return null;

            BoundBookEntry entry = new BoundBookEntry();
            entry.Id = new RowID(Id.Id);
            // ReadOne needs a class result, so the reader returns the entry it fills. The value
            // returned is not needed, because entry is filled directly.
            ReadOne(Select(TableName.BoundBook_Description, null, BBKey(TableName.BoundBook_Description, Id)), r =>
            {
                const TableName t = TableName.BoundBook_Description;
                entry.Description.ManufacturerImporter = Get<string>(t, FieldName.BoundBook_Description.ManufactureImportor, r);
                entry.Description.Model = Get<string>(t, FieldName.BoundBook_Description.Model, r);
                entry.Description.Serial = Get<string>(t, FieldName.BoundBook_Description.Serial, r);
                entry.Description.Caliber = Get<string>(t, FieldName.BoundBook_Description.Caliber, r);
                entry.Description.Type = Get<string>(t, FieldName.BoundBook_Description.Type, r);
                return entry;
            });
            ReadOne(Select(TableName.BoundBook_Receipt, null, BBKey(TableName.BoundBook_Receipt, Id)), r =>
            {
                const TableName t = TableName.BoundBook_Receipt;
                entry.Receipt.Date = Get<DateTime>(t, FieldName.BoundBook_Receipt.Date, r);
                entry.Receipt.FFLId = new RowID(Get<string>(t, FieldName.BoundBook_Receipt.FflId, r));
                entry.Receipt.NameAddrLicNo = Get<string>(t, FieldName.BoundBook_Receipt.NameAddressLicenseNumber, r);
                entry.Receipt.PurchasePrice = Get<decimal>(t, FieldName.BoundBook_Receipt.PurchasePrice, r);
                // A receipt picture is keyed by the entry id, so that id serves as the receipt's
                // image id when a picture is stored.
                entry.Receipt.ImageId = HasImage(r, FieldName.BoundBook_Receipt.ReceiptImage) ? Id.Id : null;
                return entry;
            });
            ReadOne(Select(TableName.BoundBook_Disposition, null, BBKey(TableName.BoundBook_Disposition, Id)), r =>
            {
                const TableName t = TableName.BoundBook_Disposition;
                entry.Disposition.Type = RecipientType.Parse(Get<string>(t, FieldName.BoundBook_Disposition.Type, r));
                entry.Disposition.SalePrice = Get<decimal>(t, FieldName.BoundBook_Disposition.Price, r);
                entry.Disposition.AlienId = Get<string>(t, FieldName.BoundBook_Disposition.AlienId, r);
                entry.Disposition.DOB = Get<DateTime>(t, FieldName.BoundBook_Disposition.DateOfBirth, r);
                entry.Disposition.Date = Get<DateTime>(t, FieldName.BoundBook_Disposition.Date, r);
                entry.Disposition.NameAddrLicNo = Get<string>(t, FieldName.BoundBook_Disposition.NameAddressLicenseNumber, r);
                entry.Disposition.OtherId = Get<string>(t, FieldName.BoundBook_Disposition.OtherId, r);
                return entry;
            });
            entry.HasAudits = Count(TableName.BoundBook_Audit, P(TableName.BoundBook_Audit, FieldName.BoundBook_Audit.BBId, Id.Id)) > 0;
            return entry;
        }

        public override BoundBookEntry bbGetFirst()
        {
            // This walk runs in acquisition date order, with ties broken by id.
            return bbGetById(RowID.Parse(FirstOf("bb", Ids<DateTime>(TableName.BoundBook, FieldName.BoundBook.Id, FieldName.BoundBook.DateAquired))));
        }

        public override BoundBookEntry bbGetNext(BoundBookEntry firearm)
        {
            return bbGetById(RowID.Parse(NextOf("bb", firearm.Id.Id)));
        }

        /// <summary>
        /// Walks the entries received under one licence.
        /// </summary>
        public override BoundBookEntry bbGetFirst(RowID FFLId)
        {
            // The receipt table's Id column holds the entry id. The walk therefore lists, in
            // receipt date order, the entries received under FFLId.
            return bbGetById(RowID.Parse(FirstOf("bbffl", Ids<DateTime>(TableName.BoundBook_Receipt, FieldName.BoundBook_Receipt.Id, FieldName.BoundBook_Receipt.Date,
                                                                        P(TableName.BoundBook_Receipt, FieldName.BoundBook_Receipt.FflId, FFLId.Id)))));
        }

        public override BoundBookEntry bbGetNext(BoundBookEntry firearm, RowID FFLId)
        {
            // The walk list already holds only that licence's entries, so FFLId is not needed
            // again.
            return bbGetById(RowID.Parse(NextOf("bbffl", firearm.Id.Id)));
        }

        /// <summary>
        /// The entry as XML: one element for each part, with an element for each value.
        /// </summary>
        public override XmlElement bbGet(RowID Id)
        {
            BoundBookEntry entry = bbGetById(Id);
            if (entry == null)
                return null;
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("BoundBookEntry");
            root.SetAttribute("Id", entry.Id.Id);
            doc.AppendChild(root);
            // Each part becomes one element named after its type. Each public field becomes a
            // child element named after the field, except a field that points back to a
            // BoundBookEntry.
            foreach (object part in new object[] { entry.Description, entry.Receipt, entry.Disposition })
            {
                XmlElement element = doc.CreateElement(part.GetType().Name);
                foreach (System.Reflection.FieldInfo f in part.GetType().GetFields())
                {
                    if (f.FieldType == typeof(BoundBookEntry))
                        continue;
                    XmlElement value = doc.CreateElement(f.Name);
                    // Every value ends with a space: a Model of "X" becomes "X ", and a null value
                    // becomes " ".
                    value.InnerText = Convert.ToString(f.GetValue(part)) + " ";
                    element.AppendChild(value);
                }
                root.AppendChild(element);
            }
            return root;
        }

        public override BoundBookEntry[] bbFindBoundBookEntries(SearchCriteria Criteria)
        {
            List<BoundBookEntry> found = new List<BoundBookEntry>();
            // All ids are read, and their reader closed, before the first entry is loaded. Each
            // entry then costs several queries of its own. The entries found keep acquisition date
            // order.
            foreach (string id in ReadAll(Ids<DateTime>(TableName.BoundBook, FieldName.BoundBook.Id, FieldName.BoundBook.DateAquired), r => r.GetString(0)))
            {
                BoundBookEntry entry = bbGetById(new RowID(id));
                if (entry.Matches(Criteria))
                    found.Add(entry);
            }
            return found.ToArray();
        }

        public override int bbCount()
        {
            return Count(TableName.BoundBook, null);
        }

        public override int bbCountByFFLReceipt(RowID FFLId)
        {
            // Each entry has one receipt row, so this counts the entries received under that
            // licence.
            return Count(TableName.BoundBook_Receipt, P(TableName.BoundBook_Receipt, FieldName.BoundBook_Receipt.FflId, FFLId.Id));
        }

        public override bool bbDeleteImage(string Id)
        {
            return Delete(TableName.BoundBook_Images, P(TableName.BoundBook_Images, FieldName.BoundBook_Images.Id, Id));
        }

        public override bool bbDeleteImages(RowID FirearmId)
        {
            return Delete(TableName.BoundBook_Images, P(TableName.BoundBook_Images, FieldName.BoundBook_Images.BBId, FirearmId.Id));
        }

        /// <summary>
        /// Stores the descriptions of the listed pictures.
        /// </summary>
        public override bool bbUpdateImage(bbImageEntry[] imgList)
        {
            // All descriptions are saved or none are. An unknown picture id makes All stop, and
            // the rollback undoes the ones already saved.
            return InTransaction(() => imgList.All(i => bbUpdatePictureDescription(i.Id.ToString(), i.Description)));
        }

        public override bool bbUpdateImage(RowID BoundBookEntryId, object imageId, Image NewImage)
        {
            const TableName t = TableName.BoundBook_Images;
            // The picture is found by its own id; the entry id is not part of the key.
            return Update(t, P(t, FieldName.BoundBook_Images.Id, imageId.ToString()), P(t, FieldName.BoundBook_Images.Image, NewImage));
        }

        public override bool bbUpdateReceipt(RowID BoundBookEntryId, object imageId, Image NewImage)
        {
            // The receipt picture is keyed by the entry id, and imageId is not used.
            return WriteImage(TableName.BoundBook_Receipt, FieldName.BoundBook_Receipt.ReceiptImage, FieldName.BoundBook_Receipt.Id, BoundBookEntryId, NewImage);
        }

        /// <summary>
        /// Stores the receipt picture and returns its id; with no picture it removes the stored
        /// one and hands back the id it was given.
        /// </summary>
        public override object bbAddDeleteReceipt(RowID BoundBookEntryId, object imageId, Image NewImage)
        {
            if (!bbUpdateReceipt(BoundBookEntryId, imageId, NewImage))
                return null;
            // With a picture the entry id is returned, because that is the receipt image id; with
            // none, imageId is returned as given.
            return NewImage == null ? imageId : BoundBookEntryId.Id;
        }

        /// <summary>
        /// Adds a picture to the entry; returns the new picture's id and the entry's id.
        /// </summary>
        public override object[] bbAddPicture(RowID BoundBookEntryId, Image NewImage)
        {
            const TableName t = TableName.BoundBook_Images;
            string id = NewId();
            // A new picture starts with an empty description. On failure the result is null, not
            // an id pair.
            if (!Insert(t, P(t, FieldName.BoundBook_Images.Id, id), P(t, FieldName.BoundBook_Images.BBId, BoundBookEntryId.Id),
                        P(t, FieldName.BoundBook_Images.Image, NewImage), P(t, FieldName.BoundBook_Images.Description, string.Empty)))
                return null;
            return new object[] { id, BoundBookEntryId.Id };
        }

        public override bool bbUpdatePictureDescription(string PictureId, string Description)
        {
            const TableName t = TableName.BoundBook_Images;
            return Update(t, P(t, FieldName.BoundBook_Images.Id, PictureId), P(t, FieldName.BoundBook_Images.Description, Description ?? string.Empty));
        }

        public override bbImageEntry[] bbGetImageList(RowID BoundBookEntryId)
        {
            const TableName t = TableName.BoundBook_Images;
            // The pictures come in whatever order the engine returns them, since no order is
            // given.
            return ReadAll(Select(t, null, P(t, FieldName.BoundBook_Images.BBId, BoundBookEntryId.Id)), r => new bbImageEntry
            {
                FirearmId = new RowID(BoundBookEntryId.Id),
                Id = Get<string>(t, FieldName.BoundBook_Images.Id, r),
                Description = Get<string>(t, FieldName.BoundBook_Images.Description, r)
            }).ToArray();
        }

        public override Image bbGetImageFile(object ImageId)
        {
            return ReadImage(TableName.BoundBook_Images, FieldName.BoundBook_Images.Image, FieldName.BoundBook_Images.Id, ImageId);
        }

        public override Image bbGetReceiptImage(object ImageId)
        {
            // ImageId here is the entry id, the same id that bbGetById puts in Receipt.ImageId.
            return ReadImage(TableName.BoundBook_Receipt, FieldName.BoundBook_Receipt.ReceiptImage, FieldName.BoundBook_Receipt.Id, ImageId);
        }

        #endregion

        #region Audit

        /// <summary>
        /// Ids of changes: increasing, and shared by the before and after rows of one change.
        /// </summary>
        private long NewAuditId()
        {
            // The current clock ticks are used, unless they are not past the last id. Two calls
            // within the same tick T give T and then T+1, so ids from this instance never repeat
            // or go down.
            lastAuditId = Math.Max(DateTime.Now.Ticks, lastAuditId + 1);
            return lastAuditId;
        }

        /// <summary>
        /// Writes the entry as it is stored now as one audit row.
        /// </summary>
        private bool AddAudit(long AuditId, RowID BBId, AuditType.AuditTypes Transaction, char BeforeOrAfter, string Reason)
        {
            const TableName t = TableName.BoundBook_Audit;
            // The entry is read as it stands inside the caller's transaction. A missing entry
            // makes this fail, which rolls back the change it belongs to.
            BoundBookEntry e = bbGetById(BBId);
            if (e == null)
                return false;
            // The audit row keeps the licence number, not its id, so it stays readable after the
            // licence changes. A licence that is not found is stored as an empty number.
            FFL ffl = fflGetById(e.Receipt.FFLId);
            return Insert(t,
                          P(t, FieldName.BoundBook_Audit.Id, AuditId.ToString()),
                          P(t, FieldName.BoundBook_Audit.BBId, BBId.Id),
                          P(t, FieldName.BoundBook_Audit.TransactionType, (char)Transaction),
                          P(t, FieldName.BoundBook_Audit.BeforeOrAfter, BeforeOrAfter),
                          P(t, FieldName.BoundBook_Audit.CreateTimestamp, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fffffff")),
                          P(t, FieldName.BoundBook_Audit.BBDManufactureImportor, e.Description.ManufacturerImporter),
                          P(t, FieldName.BoundBook_Audit.BBDModel, e.Description.Model),
                          P(t, FieldName.BoundBook_Audit.BBDSerial, e.Description.Serial),
                          P(t, FieldName.BoundBook_Audit.BBDCaliber, e.Description.Caliber),
                          P(t, FieldName.BoundBook_Audit.BBDType, e.Description.Type),
                          P(t, FieldName.BoundBook_Audit.BBDIType, e.Disposition.Type.ToString()),
                          P(t, FieldName.BoundBook_Audit.BBDIPrice, e.Disposition.SalePrice.ToString()),
                          P(t, FieldName.BoundBook_Audit.BBDIAlienId, e.Disposition.AlienId),
                          P(t, FieldName.BoundBook_Audit.BBDIDate, e.Disposition.Date),
                          P(t, FieldName.BoundBook_Audit.BBDIDateOfBirth, e.Disposition.DOB),
                          P(t, FieldName.BoundBook_Audit.BBDINameAddressLicenseNumber, e.Disposition.NameAddrLicNo),
                          P(t, FieldName.BoundBook_Audit.BBDIOtherId, e.Disposition.OtherId),
                          P(t, FieldName.BoundBook_Audit.BBRDate, e.Receipt.Date),
                          P(t, FieldName.BoundBook_Audit.BBRFflNumber, ffl == null ? string.Empty : ffl.Number),
                          P(t, FieldName.BoundBook_Audit.BBRNameAddressLicenseNumber, e.Receipt.NameAddrLicNo),
                          P(t, FieldName.BoundBook_Audit.BBRPurchasePrice, e.Receipt.PurchasePrice.ToString()),
                          P(t, FieldName.BoundBook_Audit.Reason, Reason ?? string.Empty));
        }

        private AuditEntry ReadAudit(OleDbDataReader r)
        {
            const TableName t = TableName.BoundBook_Audit;
            AuditEntry a = new AuditEntry();
            // The audit id is stored as the text of the number, so it is parsed back into a long
            // here.
            a.Id = long.Parse(Get<string>(t, FieldName.BoundBook_Audit.Id, r));
            a.TransactionType = AuditType.Parse(Get<char>(t, FieldName.BoundBook_Audit.TransactionType, r));
            a.BeforeOrAfter = Get<char>(t, FieldName.BoundBook_Audit.BeforeOrAfter, r);
            a.Timestamp = DateTime.Parse(Get<string>(t, FieldName.BoundBook_Audit.CreateTimestamp, r));
            a.Reason = Get<string>(t, FieldName.BoundBook_Audit.Reason, r);
            a.BoundBook.Id = Get<string>(t, FieldName.BoundBook_Audit.BBId, r);
            a.BoundBook.Description.ManufacturerImporter = Get<string>(t, FieldName.BoundBook_Audit.BBDManufactureImportor, r);
            a.BoundBook.Description.Model = Get<string>(t, FieldName.BoundBook_Audit.BBDModel, r);
            a.BoundBook.Description.Serial = Get<string>(t, FieldName.BoundBook_Audit.BBDSerial, r);
            a.BoundBook.Description.Caliber = Get<string>(t, FieldName.BoundBook_Audit.BBDCaliber, r);
            a.BoundBook.Description.Type = Get<string>(t, FieldName.BoundBook_Audit.BBDType, r);
            a.BoundBook.Receipt.Date = Get<DateTime>(t, FieldName.BoundBook_Audit.BBRDate, r);
            a.BoundBook.Receipt.FFLNumber = Get<string>(t, FieldName.BoundBook_Audit.BBRFflNumber, r);
            a.BoundBook.Receipt.NameAddressLicenseNumber = Get<string>(t, FieldName.BoundBook_Audit.BBRNameAddressLicenseNumber, r);
            a.BoundBook.Receipt.Price = Get<string>(t, FieldName.BoundBook_Audit.BBRPurchasePrice, r);
            a.BoundBook.Disposition.Type = Get<string>(t, FieldName.BoundBook_Audit.BBDIType, r);
            a.BoundBook.Disposition.Price = Get<string>(t, FieldName.BoundBook_Audit.BBDIPrice, r);
            a.BoundBook.Disposition.AlienId = Get<string>(t, FieldName.BoundBook_Audit.BBDIAlienId, r);
            a.BoundBook.Disposition.Date = Get<DateTime>(t, FieldName.BoundBook_Audit.BBDIDate, r);
            a.BoundBook.Disposition.DateOfBirth = Get<DateTime>(t, FieldName.BoundBook_Audit.BBDIDateOfBirth, r);
            a.BoundBook.Disposition.NameAddressLicenseNumber = Get<string>(t, FieldName.BoundBook_Audit.BBDINameAddressLicenseNumber, r);
            a.BoundBook.Disposition.OtherId = Get<string>(t, FieldName.BoundBook_Audit.BBDIOtherId, r);
            return a;
        }

        private static string AuditKey(AuditEntry a)
        {
            // Both rows of one change share an id, so the B/A marker is needed to tell them apart,
            // e.g. "12345|B".
            return a.Id + "|" + a.BeforeOrAfter;
        }

        /// <summary>
        /// The audit row of a walk key ("id|B" or "id|A").
        /// </summary>
        private AuditEntry AuditByKey(string Key)
        {
            if (Key == null)
                return null;
            const TableName t = TableName.BoundBook_Audit;
            // The part before '|' is the id, and the first character after it is the B/A marker.
            string[] k = Key.Split('|');
            return ReadOne(Select(t, null, P(t, FieldName.BoundBook_Audit.Id, k[0]), P(t, FieldName.BoundBook_Audit.BeforeOrAfter, k[1][0])), ReadAudit);
        }

        public override AuditEntry aGetFirst(RowID BBId)
        {
            const TableName t = TableName.BoundBook_Audit;
            // The walk lists all of the entry's audit rows, ordered by id and then with the before
            // row ahead of the after row. Each row is read in full only to build its key;
            // AuditByKey reads it again.
            sequences["audit"] = ReadAll(Select(t, T(t).GetField<string>(FieldName.BoundBook_Audit.Id).Name + ", " +
                                                   T(t).GetField<char>(FieldName.BoundBook_Audit.BeforeOrAfter).Name + " DESC",
                                                P(t, FieldName.BoundBook_Audit.BBId, BBId.Id)), r => AuditKey(ReadAudit(r)));
            return AuditByKey(sequences["audit"].FirstOrDefault());
        }

        public override AuditEntry aGetNext(AuditEntry currentEntry, RowID BBId)
        {
            // The key of the current entry is rebuilt the same way, so it matches its place in the
            // list.
            return AuditByKey(NextOf("audit", AuditKey(currentEntry)));
        }

        /// <summary>
        /// Both rows of one change, before first.
        /// </summary>
        public override AuditEntry[] aGetByid(long Id)
        {
            const TableName t = TableName.BoundBook_Audit;
            // The before row ('B') sorts ahead of the after row ('A'). A deletion writes only a
            // before row, so it gives one row.
            return ReadAll(Select(t, T(t).GetField<char>(FieldName.BoundBook_Audit.BeforeOrAfter).Name + " DESC",
                                  P(t, FieldName.BoundBook_Audit.Id, Id.ToString())), ReadAudit).ToArray();
        }

        /// <summary>
        /// One change told in short: the row after it (before it, for a deletion), with flags for
        /// the parts that changed.
        /// </summary>
        private AuditSummary Summary(string Id)
        {
            if (Id == null)
                return null;
            // The id is the text taken from a summary walk. It must parse as a long and match at
            // least one row, otherwise First throws.
            AuditEntry[] rows = aGetByid(long.Parse(Id));
            AuditEntry b = rows.First();
            AuditEntry a = rows.Last();
            // Two parts differ when any of their public fields fails Equals. Parts of a deletion
            // come from the same row, so none of its flags is set.
            Func<object, object, bool> differ = (x, y) => x.GetType().GetFields().Any(f => !Equals(f.GetValue(x), f.GetValue(y)));
            return new AuditSummary
            {
                Id = a.Id,
                TransactionType = a.TransactionType,
                BeforeOrAfter = a.BeforeOrAfter,
                Timestamp = a.Timestamp,
                Reason = a.Reason,
                DescriptionChanged = differ(b.BoundBook.Description, a.BoundBook.Description),
                ReceiptChanged = differ(b.BoundBook.Receipt, a.BoundBook.Receipt),
                DispositionChanged = differ(b.BoundBook.Disposition, a.BoundBook.Disposition),
                descLongForm = string.Join(" ", a.BoundBook.Description.ManufacturerImporter, a.BoundBook.Description.Model,
                                           Global.FADescription(a.BoundBook.Description.Type), a.BoundBook.Description.Caliber,
                                           a.BoundBook.Description.Serial)
            };
        }

        private OleDbDataReader AuditIds(params OleDbParameter[] Keys)
        {
            Table t = T(TableName.BoundBook_Audit);
            string id = t.GetField<string>(FieldName.BoundBook_Audit.Id).Name;
            // Each change's id appears once, because its before and after rows share it.
            return Query(string.Format("SELECT DISTINCT {0} FROM {1}{2} ORDER BY {0}", id, t.TableName, Where(Keys)), Keys);
        }

        public override AuditSummary aGetFirstUniqueSummary(RowID bbId)
        {
            // This walk lists each change to the entry once, in id order.
            return Summary(FirstOf("summary", AuditIds(P(TableName.BoundBook_Audit, FieldName.BoundBook_Audit.BBId, bbId.Id))));
        }

        public override AuditSummary aGetNextUniqueSummary(AuditSummary currentTimestamp, RowID bbId)
        {
            // The id of the current summary, as text, is the key searched for in the walk list.
            return Summary(NextOf("summary", currentTimestamp.Id.ToString()));
        }

        public override AuditSummary aGetFirstDeleted()
        {
            // This walk lists the deletions of all entries, in id order.
            return Summary(FirstOf("deleted", AuditIds(P(TableName.BoundBook_Audit, FieldName.BoundBook_Audit.TransactionType, (char)AuditType.AuditTypes.Delete))));
        }

        public override AuditSummary aGetNextDeleted(AuditSummary currentEntry)
        {
            return Summary(NextOf("deleted", currentEntry.Id.ToString()));
        }

        public override bool HasDeletedAudits
        {
            get { return Count(TableName.BoundBook_Audit, P(TableName.BoundBook_Audit, FieldName.BoundBook_Audit.TransactionType, (char)AuditType.AuditTypes.Delete)) > 0; }
        }

        #endregion

        #region Settings, owner data and type values

        private V Setting<V>(string Field)
        {
            // Only the first settings row is read. With no row, the field's default from the
            // definition is returned.
            OleDbDataReader r = Select(TableName.Settings, null);
            using (r)
                return r.Read() ? Get<V>(TableName.Settings, Field, r) : T(TableName.Settings).GetField<V>(Field).Default;
        }

        private void SetSetting<V>(string Field, V Value)
        {
            // There is no WHERE clause, so every settings row gets the value. With no row at all,
            // nothing is stored.
            Exec(string.Format("UPDATE {0} SET {1} = ?", T(TableName.Settings).TableName, T(TableName.Settings).GetField<V>(Field).Name),
                 P(TableName.Settings, Field, Value));
        }

        /// <summary>
        /// Each setter and getter here works on one column of the single settings row, through
        /// SetSetting and Setting.
        /// </summary>
        public override void sSetShowFFL(bool ShowFFL) { SetSetting(FieldName.Settings.ShowFfl, ShowFFL); }
        public override void sSetSound(bool SoundOn) { SetSetting(FieldName.Settings.SoundOn, SoundOn); }
        public override void sSetVersion(string Version) { SetSetting(FieldName.Settings.Version, Version); }
        public override void sSetCompressBackup(bool CompressBackup) { SetSetting(FieldName.Settings.CompressBackup, CompressBackup); }
        public override void sSetAutoBackup(bool AutoBackup) { SetSetting(FieldName.Settings.AutoBackup, AutoBackup); }
        public override bool sShowFFL() { return Setting<bool>(FieldName.Settings.ShowFfl); }
        public override string sVersion() { return Setting<string>(FieldName.Settings.Version); }
        public override bool sCompressBackup() { return Setting<bool>(FieldName.Settings.CompressBackup); }
        public override bool sSoundOn() { return Setting<bool>(FieldName.Settings.SoundOn); }
        public override bool sAutoBackup() { return Setting<bool>(FieldName.Settings.AutoBackup); }

        /// <summary>
        /// Loads the stored owner data; with none stored it stays unset.
        /// </summary>
        public override void sOwnerDataRead()
        {
            const TableName t = TableName.OwnerData;
            // Only the first row is read; with none, data is null and TheOwnersData keeps its
            // previous value.
            OwnerData data = ReadOne(Select(t, null), r => new OwnerData
            {
                _Name = Get<string>(t, FieldName.OwnerData.Name, r),
                _Address = new Address(Get<string>(t, FieldName.OwnerData.AddressLine1, r), Get<string>(t, FieldName.OwnerData.AddressLine2, r),
                                       Get<string>(t, FieldName.OwnerData.City, r), Get<string>(t, FieldName.OwnerData.State, r),
                                       Get<string>(t, FieldName.OwnerData.Zipcode, r)),
                _PhoneNumber = Get<string>(t, FieldName.OwnerData.PhoneNumber, r),
                _StateLincenseInfo = Get<string>(t, FieldName.OwnerData.StateLicenseInfo, r),
                _InsuranceCoInfo = Get<string>(t, FieldName.OwnerData.InsuranceCo, r)
            });
            if (data != null)
                TheOwnersData = data;
        }

        /// <summary>
        /// Replaces the one owner data row.
        /// </summary>
        public override void sOwnerDataSave(string name, Address address, string phone, string stateLicInfo, string insuranceCoInfo)
        {
            const TableName t = TableName.OwnerData;
            // The old row is removed and the new one inserted in one transaction, so a failed
            // insert leaves the old row in place. address must not be null.
            InTransaction(() =>
            {
                Delete(t);
                return Insert(t,
                              P(t, FieldName.OwnerData.Name, name ?? string.Empty),
                              P(t, FieldName.OwnerData.AddressLine1, address.StreetAddress ?? string.Empty),
                              P(t, FieldName.OwnerData.AddressLine2, address.AddressLine2 ?? string.Empty),
                              P(t, FieldName.OwnerData.City, address.City ?? string.Empty),
                              P(t, FieldName.OwnerData.State, address.State ?? string.Empty),
                              P(t, FieldName.OwnerData.Zipcode, address.Zipcode ?? string.Empty),
                              P(t, FieldName.OwnerData.PhoneNumber, phone ?? string.Empty),
                              P(t, FieldName.OwnerData.StateLicenseInfo, stateLicInfo ?? string.Empty),
                              P(t, FieldName.OwnerData.InsuranceCo, insuranceCoInfo ?? string.Empty));
            });
            // The owner data is read back, so TheOwnersData holds what was actually stored.
            sOwnerDataRead();
        }

        private OleDbParameter ValueType(string Type)
        {
            return P(TableName.Values, FieldName.Values.Type, Type);
        }

        /// <summary>
        /// Stores a type value, replacing the one of the same type and id.
        /// </summary>
        private bool AddUpdateValue(string Type, string Id, string Description, string Code)
        {
            const TableName t = TableName.Values;
            // The delete and insert together replace any value of the same type and id. Calling
            // sFATypeAddUpdate("1", "Rifle", …) twice leaves one row.
            return InTransaction(() =>
            {
                Delete(t, ValueType(Type), P(t, FieldName.Values.Id, Id));
                return Insert(t, ValueType(Type), P(t, FieldName.Values.Id, Id),
                              P(t, FieldName.Values.Description, Description ?? string.Empty), P(t, FieldName.Values.Code, Code));
            });
        }

        public override int sFFLTypesCount()
        {
            return Count(TableName.Values, ValueType(FFLTypeValue));
        }

        /// <summary>
        /// One row for each licence type: id, code, description.
        /// </summary>
        public override string[,] sFFLTypesRead()
        {
            const TableName t = TableName.Values;
            // The rows are sorted by code. Column 0 of the result holds the id, column 1 the code
            // and column 2 the description. With no licence types the result is a 0 by 3 array.
            List<string[]> rows = ReadAll(Select(t, T(t).GetField<string>(FieldName.Values.Code).Name, ValueType(FFLTypeValue)), r => new[]
            {
                Get<string>(t, FieldName.Values.Id, r), Get<string>(t, FieldName.Values.Code, r), Get<string>(t, FieldName.Values.Description, r)
            });
            string[,] result = new string[rows.Count, 3];
            for (int i = 0; i < rows.Count; i++)
                for (int j = 0; j < 3; j++)
                    result[i, j] = rows[i][j];
            return result;
        }

        /// <summary>
        /// The firearm types by id.
        /// </summary>
        public override Hashtable sFATypesRead()
        {
            const TableName t = TableName.Values;
            Hashtable result = new Hashtable();
            // FAType receives the id, the description and the code in that order. A later row with
            // the same id replaces an earlier one in the table.
            foreach (FAType type in ReadAll(Select(t, null, ValueType(FirearmTypeValue)), r => new FAType(
                Get<string>(t, FieldName.Values.Id, r), Get<string>(t, FieldName.Values.Description, r), Get<string>(t, FieldName.Values.Code, r))))
                result[type.m_Id] = type;
            return result;
        }

        public override bool sFFLTypeAddUpdate(string id, string description)
        {
            // The code is worked out from the id by FFLType.ToCode, not given by the caller.
            return AddUpdateValue(FFLTypeValue, id, description, FFLType.ToCode(id));
        }

        public override bool sFATypeAddUpdate(object id, string description, FATypes.Types type)
        {
            // The code stored is the enum name of type, so Types.Type1 is stored as "Type1".
            return AddUpdateValue(FirearmTypeValue, id.ToString(), description, type.ToString());
        }

        #endregion
    }
}
