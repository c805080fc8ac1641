/*
 * Models one database table as an ordered list of typed field objects, and uses that list to build
 * SQL text and to copy rows between storages. AddField stores each field in an ArrayList and
 * records its index under its name in NameMap, and GetField reads back through that map.
 * AllFields, AllFieldsUnqualified and FieldDefinitions walk the list in registration order to emit
 * column lists or a column-definition clause, leaving out helper fields whose names carry the
 * "FieldName.Generic" prefix. Propagate selects this table's rows, turns each row into literal
 * values with AllValues, and inserts them into the same-named table of an OleDB destination after
 * emptying it. Dispose releases a component and closes an OS handle.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;

namespace FIRE
{
    public class Table : IDisposable
    {
        /// <summary>
        /// Raw table name; RawName and UnqualifiedName both return its ToString, while TableName
        /// asks the database to format it.
        /// </summary>
        public readonly TableName TNName;
        /// <summary>
        /// Filled only by the four-argument constructor, as formatted table name, image field name
        /// and image id field name; ImageField and ImageIdField read slots 1 and 2.
        /// </summary>
        private List<string> imageFields;
        public readonly DatabaseDefinition Definition;
        /// <summary>
        /// Set only by the Table(IntPtr) constructor and closed in Dispose; other constructors
        /// leave it at IntPtr.Zero.
        /// </summary>
        private IntPtr handle;

        [System.Runtime.InteropServices.DllImport("Kernel32")]
        private extern static bool CloseHandle(IntPtr handle);

        private bool disposed;

        #region Common Fields
        /// <summary>
        /// Registration order here is the column order used by AllFields, AllFieldsUnqualified and
        /// FieldDefinitions.
        /// </summary>
        private readonly ArrayList Fields = new ArrayList();
        /// <summary>
        /// Maps the exact name given to AddField to that field's index in Fields; the default
        /// comparer makes lookups case-sensitive.
        /// </summary>
        private readonly Dictionary<string, int> NameMap = new Dictionary<string, int>();
        /// <summary>
        /// Disposed only on the Dispose(true) path.
        /// </summary>
        System.ComponentModel.Component component = new System.ComponentModel.Component();

        #endregion

        #region Constructors
        public Table(DatabaseDefinition definition, TableName Name)
        {
            Definition = definition;
            TNName = Name;
        }

        public Table(DatabaseDefinition definition, TableName Name, string ImageFieldName, string ImageIdField)
        {
            Definition = definition;
            TNName = Name;
            // TableName is evaluated here through Definition.Database.FormatTableName, so
            // Definition has to be assigned first, as the line above does.
            imageFields = new List<string>();
            imageFields.Add(TableName);
            imageFields.Add(ImageFieldName);
            imageFields.Add(ImageIdField);
            // This helper column is skipped by AllFields and FieldDefinitions because of its
            // prefix, but NumberOfFields still counts it.
            AddField("FieldName.Generic.String", DBTypeName.Text);
        }

        #endregion
        #region Generic Field Properties
        public string RawName
        {
            get
            {
                return TNName.ToString();
            }
        }

        public Field<Image> ImageField
        {
            get
            {
                return GetField<Image>(imageFields[1]);
            }
        }

        public Field<string> ImageIdField
        {
            get
            {
                return GetField<string>(imageFields[2]);
            }
        }
        #endregion
        #region Standard Field Properties
        /// <summary>
        /// Declared without override, so it hides object.ToString; only calls made through a
        /// Table-typed reference reach this version.
        /// </summary>
        public string ToString()
        {
            return TableName;
        }

        public string TableName
        {
            get
            {
                // Formatting is delegated to the database on every read; nothing is cached.
                return Definition.Database.FormatTableName(this);
            }
        }

        public string UnqualifiedName
        {
            get
            {
                return this.RawName;
            }
        }

        /// <summary>
        /// Joins qualified names (IName) with commas and no spaces. With fields Id (identity), Name
        /// and FieldName.Generic.String, AllFields(false) gives "Name" and AllFields(true) gives
        /// "Id,Name" in qualified form.
        /// </summary>
        public string AllFields(bool IncludeIdentity)
        {
            string result = string.Empty;
            foreach (IField q in Fields)
            {
                if (!q.IType.IsIdentity || IncludeIdentity)
                {
                    if (!q.IUnqualifiedName.StartsWith("FieldName.Generic"))
                    {
                        FieldType ntype = q.IType;
                        if (result.Length > 0)
                        {
                            result += ",";
                        }
                        result += q.IName;
                    }
                }
            }
            return result.Trim();
        }

        /// <summary>
        /// Unlike AllFields(bool), this keeps identity fields and uses each field's unqualified
        /// name.
        /// </summary>
        public string AllFieldsUnqualified
        {
            get
            {
                string result = string.Empty;
                foreach (IField q in Fields)
                {
                    if (!q.IUnqualifiedName.StartsWith("FieldName.Generic"))
                    {
                        FieldType ntype = q.IType;
                        if (result.Length > 0)
                        {
                            result += ",";
                        }
                        result += q.IUnqualifiedName;
                    }
                }
                return result.Trim();
            }
        }

        public string FieldDefinitions
        {
            get
            {
                string result = string.Empty;
                foreach (IField q in Fields)
                {
                    // Here the prefix is tested with Contains on the qualified name, not
                    // StartsWith on the unqualified one.
                    if (!q.IName.Contains("FieldName.Generic"))
                    {
                        FieldType ntype = q.IType;
                        if (result.Length > 0)
                        {
                            result += ", ";
                        }
                        // For a field Name whose type text is T with length 50, this appends "Name
                        // T (50) "; a length of 0 drops the parenthesised part.
                        result += q.IName + " " + ntype.Type + (ntype.Length > 0 ? " (" + ntype.Length + ") " : " ");
                        // Identity fields get no DEFAULT clause; others take the text of
                        // IDBNullValue verbatim. The final Trim removes the trailing space.
                        if (!ntype.IsIdentity)
                        {
                            result += "DEFAULT " + q.IDBNullValue + " ";
                        }
                    }
                }
                return result.Trim();
            }
        }

        public int NumberOfFields
        {
            get
            {
                return Fields.Count;
            }
        }

        /// <summary>
        /// Only meaningful for tables built with the four-argument constructor, since imageFields
        /// is created nowhere else.
        /// </summary>
        public string[] ImageFields
        {
            get
            {
                return imageFields.ToArray();
            }
        }

        #endregion
        /// <summary>
        /// Creates a typed Field&lt;T&gt; for the DB type, sets its default, appends it to Fields
        /// and maps the name to the index returned by ArrayList.Add. A repeated name makes
        /// Dictionary.Add throw ArgumentException. Default is dynamic, so a value of the wrong type
        /// fails only at run time with a RuntimeBinderException when assigned.
        /// </summary>
        public void AddField(string fieldName, DBTypeName type, dynamic Default)
        {
            switch (type)
            {
                // AutoNumber and Number both become Field<long> over OleDbType.BigInt and differ
                // only in the FieldType looked up.
                case DBTypeName.AutoNumber:
                    {
                        Field<long> temp = new Field<long>(this, fieldName, FieldTypes.GetType(type), OleDbType.BigInt);
                        // A null Default falls back to the type's zero value; Image and string
                        // fields keep null instead.
                        if (Default == null)
                        {
                            temp.Default = 0;
                        }
                        else
                        {
                            temp.Default = Default;
                        }
                        NameMap.Add(fieldName, Fields.Add(temp));
                        break;
                    }
                case DBTypeName.Boolean:
                    {
                        Field<bool> temp = new Field<bool>(this, fieldName, FieldTypes.GetType(type), OleDbType.Boolean);
                        if (Default == null)
                        {
                            temp.Default = default(bool);
                        }
                        else
                        {
                            temp.Default = Default;
                        }
                        NameMap.Add(fieldName, Fields.Add(temp));
                        break;
                    }
                case DBTypeName.Currency:
                    {
                        Field<decimal> temp = new Field<decimal>(this, fieldName, FieldTypes.GetType(type), OleDbType.Currency);
                        if (Default == null)
                        {
                            temp.Default = 0m;
                        }
                        else
                        {
                            temp.Default = Default;
                        }
                        NameMap.Add(fieldName, Fields.Add(temp));
                        break;
                    }
                case DBTypeName.Date:
                    {
                        Field<DateTime> temp = new Field<DateTime>(this, fieldName, FieldTypes.GetType(type), OleDbType.Date);
                        if (Default == null)
                        {
                            temp.Default = default(DateTime);
                        }
                        else
                        {
                            temp.Default = Default;
                        }
                        NameMap.Add(fieldName, Fields.Add(temp));
                        break;
                    }
                case DBTypeName.Image:
                    {
                        Field<Image> temp = new Field<Image>(this, fieldName, FieldTypes.GetType(type), OleDbType.LongVarBinary);
                        if (Default == null)
                        {
                            temp.Default = null;
                        }
                        else
                        {
                            temp.Default = Default;
                        }
                        NameMap.Add(fieldName, Fields.Add(temp));
                        break;
                    }
                case DBTypeName.Number:
                    {
                        Field<long> temp = new Field<long>(this, fieldName, FieldTypes.GetType(type), OleDbType.BigInt);
                        if (Default == null)
                        {
                            temp.Default = 0;
                        }
                        else
                        {
                            temp.Default = Default;
                        }
                        NameMap.Add(fieldName, Fields.Add(temp));
                        break;
                    }
                // Text and TimeStamp share one string field over OleDbType.VarChar.
                case DBTypeName.Text:
                case DBTypeName.TimeStamp:
                    {
                        Field<string> temp = new Field<string>(this, fieldName, FieldTypes.GetType(type), OleDbType.VarChar);
                        if (Default == null)
                        {
                            temp.Default = null;
                        }
                        else
                        {
                            temp.Default = Default;
                        }
                        NameMap.Add(fieldName, Fields.Add(temp));
                        break;
                    }
                // FFLTypes values are also stored as VarChar, with FFLTypes.FFL00 as the fallback
                // default.
                case DBTypeName.FFLTypes:
                    {
                        Field<FFLTypes> temp = new Field<FFLTypes>(this, fieldName, FieldTypes.GetType(type), OleDbType.VarChar);
                        if (Default == null)
                        {
                            temp.Default = FFLTypes.FFL00;
                        }
                        else
                        {
                            temp.Default = Default;
                        }
                        NameMap.Add(fieldName, Fields.Add(temp));
                        break;
                    }
                case DBTypeName.Char:
                    {
                        Field<char> temp = new Field<char>(this, fieldName, FieldTypes.GetType(type), OleDbType.Char);
                        if (Default == null)
                        {
                            temp.Default = '\0';
                        }
                        else
                        {
                            temp.Default = Default;
                        }
                        NameMap.Add(fieldName, Fields.Add(temp));
                        break;
                    }
                // Any DBTypeName without a case above, DateTime included, ends here.
                default:
                    {
                        throw new Exception(SeverityLevel.Critical, LogLevel.Event, null, "Unknown field type: " + type.ToString());
                    }
            }
        }

        public void AddField(string fieldName, DBTypeName type)
        {
            AddField(fieldName, type, null);
        }

        /// <summary>
        ///  Gets a Field from the query
        /// </summary>
        /// <param name="FieldName">The Optional[qualified] name of the field to retrieve</param>
        /// <returns>A Field object matching the field name. throws an exception if the field was not found</returns>        
        public Field<t> GetField<t>(string FieldName)
        {
            // A missing name raises KeyNotFoundException from NameMap, and asking for the wrong t
            // raises InvalidCastException from the cast.
            return (Field<t>)Fields[NameMap[FieldName]];
        }

        public string AllValues(OleDbDataReader myReader, Storage_Data dstStorage)
        {
            return AllValues(myReader, dstStorage, ",");
        }

        public string AllValues(OleDbDataReader myReader, string Delimeter)
        {
            return AllValues(myReader, null, Delimeter);
        }

        /// <summary>
        /// Builds one row as SQL literals, in the reader's column order, joined by Delimeter. With
        /// no dstStorage, the current global storage decides the dialect. Bools become 1 or 0;
        /// strings are quoted with quotes doubled, so it's becomes 'it''s'. A null string column
        /// gives '' because DBNull prints as empty text; a null date, bool or number gives NULL.
        /// </summary>
        public string AllValues(OleDbDataReader myReader, Storage_Data dstStorage, string Delimeter)
        {
            string result = string.Empty;
            // The dialect follows the destination storage when one is given, otherwise the storage
            // currently in use globally.
            StorageContainer.ContainerTypes storageType = (dstStorage == null ? Global.g_CurrentBase.CurrentDataStorage.MyStorageType : dstStorage.MyStorageType);
            for (int i = 0; i < myReader.VisibleFieldCount; i++)
            {
                Type type = myReader.GetFieldType(i);
                if (result.Length > 0)
                {
                    result += Delimeter;
                }
                if (type.IsValueType)
                {
                    if (type == typeof(DateTime))
                    {
                        // The reader column name is turned back into the registered field name, so
                        // the column has to have been added through AddField with a DateTime
                        // field.
                        Field<DateTime> locField = GetField<DateTime>(Definition.Database.UnformatFieldName(myReader.GetName(i)));
                        // Only Date and DateTime are handled; any other DBTypeName appends nothing
                        // after the delimiter.
                        switch (locField.Type.Name)
                        {
                            case DBTypeName.Date:
                                if (myReader.IsDBNull(i))
                                {
                                    // A null Date is written as NULL.
                                    result += "NULL";
                                }
                                else
                                {
                                    DateTime val = myReader.GetDateTime(i);
                                    string quote = string.Empty;
                                    // Access gets #yyyy-MM-dd# and SQL Server gets 'yyyyMMdd'; for
                                    // any other storage type quote stays empty, so nothing is
                                    // appended. Example: 5 March 2021 gives #2021-03-05# or
                                    // '20210305'.
                                    switch (storageType)
                                    {
                                        case StorageContainer.ContainerTypes.MSAccess:
                                            {
                                                quote = "#" + val.Date.ToString("yyyy-MM-dd") + "#";
                                                break;
                                            }
                                        case StorageContainer.ContainerTypes.MSSqlServer:
                                            {
                                                quote = "'" + val.Date.ToString("yyyyMMdd") + "'";
                                                break;
                                            }
                                    }
                                    result += quote;
                                }
                                break;
                            // Keeps the time part, as #yyyy-MM-dd HH:mm:ss# or 'yyyyMMdd HH:mm:ss'
                            // with a 24-hour clock.
                            case DBTypeName.DateTime:
                                {
                                    DateTime val = myReader.GetDateTime(i);
                                    string quote = string.Empty;
                                    switch (storageType)
                                    {
                                        case StorageContainer.ContainerTypes.MSAccess:
                                            {
                                                quote = "#" + val.ToString("yyyy-MM-dd HH:mm:ss") + "#";
                                                break;
                                            }
                                        case StorageContainer.ContainerTypes.MSSqlServer:
                                            {
                                                quote = "'" + val.ToString("yyyyMMdd HH:mm:ss") + "'";
                                                break;
                                            }
                                    }
                                    result += quote;
                                    break;
                                }
                        }
                    }
                    else
                    {
                        if (type == typeof(bool))
                        {
                            result += myReader.IsDBNull(i) ? "NULL" : myReader.GetBoolean(i) ? "1" : "0";
                        }
                        else
                        {
                            // Other value types use their plain ToString with no quoting.
                            result += myReader.IsDBNull(i) ? "NULL" : myReader.GetValue(i).ToString();
                        }
                    }
                }
                else
                {
                    // Binary columns become a hex literal such as 0x0aff; a null one becomes an
                    // empty quoted string.
                    if (type == typeof(byte[]))
                    {
                        Object o = myReader.GetValue(i);
                        if (myReader.IsDBNull(i))
                        {
                            result += "''";
                        }
                        else
                        {
                            result += "0x" + ByteArrayToString((byte[])myReader.GetValue(i));
                        }
                    }
                    else
                    {
                        // Every remaining reference type goes through ToString and is
                        // single-quoted with embedded quotes doubled.
                        result += "'" + myReader[i].ToString().Replace("'", "''") + "'";
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes two lowercase hex digits per byte with no separator, so {0x0A, 0xFF} gives "0aff"
        /// and an empty array gives "".
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            System.Text.StringBuilder hex = new System.Text.StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        public bool Propagate(Storage_Data TheDestination)
        {
            return Propagate(TheDestination, null);
        }

        /// <summary>
        /// Replaces every row of the same-named destination table with this table's rows. It
        /// returns false when Definition.Database is null, when the destination is not
        /// Storage_OleDB, when an insert affects other than one row (copying stops there), or when
        /// an OleDbException occurs.
        /// </summary>
        public bool Propagate(Storage_Data TheDestination, OleDbTransaction dstTransaction)
        {
            bool rst = true;
            try
            {
                if (Definition.Database != null)
                {
                    if (TheDestination is Storage_OleDB)
                    {
                        Storage_OleDB ms = (Storage_OleDB)TheDestination;
                        // The SELECT uses this table's non-identity fields while the INSERT uses
                        // the destination's, and values are written in reader order, so both lists
                        // have to match in order and count.
                        string source_fields = AllFields(false);
                        string source_select = string.Format("SELECT {0} FROM {1}", source_fields, TableName);
                        Table destination = ms.DbDefintion.GetTable(this.UnqualifiedName);
                        string fields = destination.AllFields(false);
                        // "{0}" is passed as an argument so insertBase keeps a literal {0} slot,
                        // filled per row by the later string.Format.
                        string insertBase = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", destination.TableName, fields, "{0}");
                        // Only the source connection is opened here; the destination connection is
                        // used as it stands.
                        if (Definition.Database.DbConnection.State != ConnectionState.Open)
                        {
                            Definition.Database.DbConnection.Open();
                        }
                        // The delete and every insert join dstTransaction, so the caller can roll
                        // back the whole copy; the source read runs outside it.
                        OleDbCommand delCommand = new OleDbCommand("DELETE FROM " + destination.TableName, ms.DbConnection);
                        delCommand.Transaction = dstTransaction;
                        delCommand.ExecuteNonQuery();
                        OleDbCommand srcCommand = new OleDbCommand(source_select, Definition.Database.DbConnection);
                        OleDbDataReader srcReader = srcCommand.ExecuteReader(CommandBehavior.Default);
                        OleDbCommand dstCommand;
                        while (srcReader.Read())
                        {
                            // Values are rendered in the destination's dialect because
                            // TheDestination is passed as dstStorage.
                            dstCommand = new OleDbCommand(string.Format(insertBase, AllValues(srcReader, TheDestination)), ms.DbConnection);
                            dstCommand.Transaction = dstTransaction;
                            if (dstCommand.ExecuteNonQuery() != 1)
                            {
                                rst = false;
                                break;
                            }
                        }
                        srcReader.Close();
                    }
                    else
                    {
                        rst = false;
                    }
                }
                else
                {
                    rst = false;
                }
            }
            catch (OleDbException exMyOleDb)
            {
                MessageBox.Show(exMyOleDb.Message, Definition.Database.MyName + " Database Error");
                rst = false;
            }
            return rst;
        }

        #region Dispose Methods
        /// <summary> 
        /// Implementation of dispose pattern 
        /// </summary> 
        public void Dispose()
        {
            // Suppressing finalization stops the finalizer from running Dispose(false) again after
            // an explicit dispose.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only this constructor sets handle; Definition and TNName stay null.
        /// </summary>
        public Table(IntPtr handle)
        {
            this.handle = handle;
        }

        /// <summary>
        /// Passes false so the finalizer leaves the managed component alone.
        /// </summary>
        ~Table()
        {
            Dispose(false);
        }

        /// <summary>
        /// The disposed flag makes every call after the first a no-op. CloseHandle runs on both
        /// paths, but the component is disposed only when called from Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    component.Dispose();
                }
                // handle is zeroed afterwards so the stored value no longer refers to the closed
                // handle.
                CloseHandle(handle);
                handle = IntPtr.Zero;
                disposed = true;
            }
        }
        #endregion
    }
}
