using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;


namespace FIRE
{
    /// <summary>
    /// This class contains the properties of a field. It's main purpose is creation 
    /// of SQL strings and OleDbparameterCollection.   
    /// </summary>
    public class Field<CSharpType> : IField, IDisposable
    {
        /// <summary>
        /// Because we want to inherit a strongly typed FieldType, but not have 
        /// <CSharpType> on that inherited type, we define an interface to 
        /// pass instances of  typeinstances of Field<type> to methods that know nothing about the 
        /// particular field <type>
        /// </summary>
        string IField.IName { get { return Name; } }

        /// <summary>
        /// _name is the raw column name; IName and Name return it formatted by the database.
        /// </summary>
        string IField.IUnqualifiedName { get { return _name; } }

        FieldType IField.IType { get { return Type; } }

        string IField.IDBNullValue { get { return NullValue; } }


        public FieldType Type; 


        private string _name;  // name of the field

        private CSharpType _default;

        private bool IsDefaultSet;

        private OleDbType OleType; // ADO.NET OleDbType, basically a wrapper for ADO OLE DB Data types,  
        // see http://www.csharp-examples.net/oledbtype/, we must make sure that these can convert 
        // correctly from OleDbType-> ExcelDataType-> XMLDataType

        private Table OwnerTable;  // table that owns this field

        /// <summary>
        /// Constructor, don't use directly, call Table.AddField
        /// </summary>
        /// <param name="OwnerTable"></param>
        /// <param name="Name"></param>
        /// <param name="Type"></param>
        /// <param name="OleType"></param>
        public Field(Table OwnerTable, string Name, FieldType Type, OleDbType OleType) 
        {
            this.Type = Type;
            _name = Name;
            this.OwnerTable = OwnerTable;
            this.OleType = OleType;
        }

        /// <summary>
        /// Returns the field name by calling the Database.FormatFieldName(this) and using 
        /// the returned value
        /// </summary>
        public string Name
        {
            // Formatted on every read, so OwnerTable and its definition's Database must already be
            // set.
            get { return OwnerTable.Definition.Database.FormatFieldName(this); }

        }

        /// <summary>
        /// Returns the NullValue from the Type object
        /// </summary>
        public string NullValue
        {
            get { return Type.NullValue; } 
        }

        /// <summary>
        /// The name of the table holding this field
        /// </summary>
        public string TableName
        {
            get { return this.OwnerTable.TableName; } 
        }

        // Default value, assigning null unsets it and the type's default is returned
        public CSharpType Default 
        {
            get
            {
                if (IsDefaultSet)
                    return this._default;
                return default(CSharpType);
            }
            set
            {
                // The cast to object lets null be tested for any CSharpType. For value types the
                // test is never true, so Default cannot be unset for them.
                if ((object)value == null)
                {
                    IsDefaultSet = false;
                    return;
                }
                IsDefaultSet = true;
                _default = value;
            } 
        }


        /// <summary>
        /// A name/nameValue pair, used for constructing SQL strings 
        /// </summary>
        public Storage_OleDB.NameValuePair NameValue
        {
            get { return new Storage_OleDB.NameValuePair(Name, ParameterName); }
        }

        /// <summary>
        /// The formatted name of the parameter, uses a question mark since the parameters are not named
        /// we just match them up by order in the constructed query
        /// </summary>
        public string ParameterName
        {
            // Every parameter is "?", so parameters must be added in the same order in which their
            // names appear in the SQL text.
            get { return "?"; }
        }

        public OleDbParameter ToDbParameter(FIRETypes.RowID TheValue)
        {
            // A row id field takes the RowID itself; any other field only its Id, through the
            // object overload.
            return ToDbParameter(typeof(CSharpType) == typeof(FIRETypes.RowID) ? (object)TheValue : TheValue.Id); 
        }

        #region ToDatabaseTypeAbstraction
        /// <summary>
        /// A string is parsed only for FFLTypes fields; any other string is cast directly. A cast
        /// needs the exact boxed type: an int passed to an Int64 field throws InvalidCastException.
        /// </summary>
        public OleDbParameter ToDbParameter(object TheValue)
        {
            CSharpType temp;
            if (TheValue is string)
            {
                if (typeof(CSharpType) == typeof(FFLTypes))
                {
                    temp = (CSharpType)(object)FFLType.Parse((string)TheValue);
                }
                else
                {
                    // well you came this far, so let's try this
                    temp = (CSharpType)TheValue;
                }
            }
            else
            {
                temp = (CSharpType)TheValue;
            }

            return ToDbParameter(temp); 
        }
       
        /// <summary>
        /// Converts the passed value into a parameter for database Stored Procedures 
        /// used for updates, inserts, and deletes
        /// </summary>
        /// <param name="TheValue"></param>
        /// <returns></returns>
        public OleDbParameter ToDbParameter(CSharpType TheValue)
        {
            OleDbParameter theParam = new OleDbParameter(this.Name, this.OleType);
            // The name is "@" plus the raw name, so BB_Id gives "@BB_Id"; with "?" placeholders
            // OleDb still binds by position.
            theParam.ParameterName = "@" + _name; 
            theParam.SourceColumn = this.Name;

            // special handling for returning a string when we say object, or our custom types
            if (OleType == OleDbType.BSTR && typeof(CSharpType) != typeof(string))
            {
                // Non-string values for BSTR columns are sent as their ToString() text, and null
                // sends the type's NullValue.
                theParam.Value = TheValue == null ? NullValue : TheValue.ToString();
            }
            else if (this.OleType == System.Data.OleDb.OleDbType.LongVarBinary &&
                     typeof(CSharpType) == typeof(System.Drawing.Image))
            {
                // Images are written as BinaryFormatter output, the form GetDBData reads back
                // through ImageSerializationBinder.
                if (TheValue != null)
                {
                    byte[] bytesblob = null;

                    MemoryStream outStream = new MemoryStream();
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(outStream, TheValue);
                    bytesblob = outStream.GetBuffer();
                    outStream.Close();

                    theParam.Value = bytesblob;
                }
                else if (Default == null)
                {                    
                    // a single zero byte signals an empty column
                    theParam.Value = new byte[1];
                }
                else
                {
                    theParam.Value = ToDbParameter(Default).Value; 
                } 

            }
            else
            {
                // Types.image, 
                // Types.DBNull, 
                // Types.Bit, 
                // Types.DateTime, 
                // Types.Decimal, 
                // Types.Int, 
                // Types.Real, 
                // Types.Text, 
                // Types.Currency, 
                // Types.SmallDateTime, 
                // Types.SmallInt, 
                // Types.Timestamp, 
                // Types.TinyInt, 
                // Types.UniqueIdentifier, 
                // Types.VarChar, 
                // Types.NVarChar, 
                theParam.Value = TheValue == null ? (object)NullValue : TheValue;
            }

            return theParam;

        }

        /// <summary>
        /// Converts the plain data returned from the reader into our CSharp type 
        /// object   
        /// </summary>
        /// <param name="theReader"></param>
        /// <returns></returns>
        public CSharpType GetDBData(OleDbDataReader theReader)
        {
            Object theData = null;

            // we catch this here so we can have the name 
            try
            {
                // GetOrdinal uses the raw name. An unknown column raises IndexOutOfRangeException,
                // which is caught below and reported with the table and field.
                int i = theReader.GetOrdinal(_name);
                // A DBNull value leaves theData null, so Default is returned.
                if (!theReader.IsDBNull(i) && theReader.HasRows)
                {
                    // we need to process different types

                    // Object type, return the best approximation
                    if (typeof(CSharpType) == typeof(string))
                        theData = theReader.GetString(i);
                    else if (typeof(CSharpType) == typeof(DateTime))
                        theData = theReader.GetDateTime(i);
                    else if (typeof(CSharpType) == typeof(bool))
                        theData = theReader.GetBoolean(i);
                    else if (typeof(CSharpType) == typeof(Decimal))
                        theData = theReader.GetDecimal(i);
                    else if (typeof(CSharpType) == typeof(FIRETypes.RowID))
                    {
                        string theString = theReader.GetString(i);
                        theData = new FIRETypes.RowID(theString);
                    }
                    else if (typeof(CSharpType) == typeof(FFLTypes))
                    {
                        string fflTypeString = theReader.GetString(i);
                        theData = FFLType.Parse(fflTypeString);
                    }
                    else if (typeof(CSharpType) == typeof(System.Drawing.Image))
                    {
                        try
                        {
                            // get the bytes
                            byte[] bytes = (byte[])theReader.GetValue(i);

                            // A single zero byte is the empty-column marker written by
                            // ToDbParameter, and it maps back to Default.
                            if (bytes.Length == 1 && bytes[0] == 0)
                                return Default;  // signal for empty column 

                            if (bytes != null && bytes.Length > 0)
                            {
                                // and convert to an image
                                MemoryStream memo = new MemoryStream(bytes);
                                BinaryFormatter observer = new BinaryFormatter();
                                // The binder accepts only System.Drawing types; any other type in
                                // the blob raises SerializationException.
                                observer.Binder = new ImageSerializationBinder();
                                theData = observer.Deserialize(memo);
                                memo.Close();
                            }
                            else
                            {
                                // no data in that blob
                                theData = Default; 
                            }
                        }
                        catch (System.Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Database Error");
                            // The outer catch below takes this rethrow, shows a second message and
                            // falls through to return Default.
                            throw; 
                        }
                    }
                    else if (typeof(CSharpType) == typeof(Int64))
                    {
                        theData = theReader.GetInt64(i);
                    }
                    else if (typeof(CSharpType) == typeof(char))
                    {
                        // Only the first character of the stored string is kept. An empty string
                        // throws here and is reported by the outer catch.
                        theData = theReader.GetString(i)[0];
                    }

                    else
                        throw new FIRE.Exception(SeverityLevel.Critical, LogLevel.Event, null, "Unhandled return type for database field");
                }
            }
            catch (IndexOutOfRangeException)
            {
                MessageBox.Show(string.Format("Invalid field specified {0}.{1}",TableName, this.Name), "Internal Error");
            }

            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, "Parsing field data ");
            }

            // Every failure above also ends here, so callers receive Default instead of an
            // exception.
            if (theData == null)
            {
                return Default;
            } else 
                return (CSharpType)theData;
        }
#endregion


        private System.ComponentModel.Component component = new System.ComponentModel.Component();

        #region IDisposable implementation


        private IntPtr handle;

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stores only the handle. OwnerTable, Type and the name stay unset, so reading Name on
        /// such an instance throws NullReferenceException.
        /// </summary>
        public Field(IntPtr handle)
        {
            this.handle = handle;
        }

        ~Field()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposing true also releases the component; the handle is closed on both paths, and the
        /// disposed flag makes repeated calls no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    component.Dispose();
                }

                External.Kernel32.CloseHandle(handle);
                handle = IntPtr.Zero;

                disposed = true;
            }
        }

        #endregion
    }

    /// <summary>
    /// Restricts deserialization of stored images to drawing types
    /// </summary>
    internal sealed class ImageSerializationBinder : SerializationBinder
    {
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            // Binds only when the assembly name starts with "System.Drawing," and the type name
            // starts with "System.Drawing.". A null name on either side falls through to the
            // exception.
            if (assemblyName != null && typeName != null &&
                assemblyName.StartsWith("System.Drawing,", StringComparison.Ordinal) &&
                typeName.StartsWith("System.Drawing.", StringComparison.Ordinal))
            {
                // The true argument makes an unloadable type throw instead of returning null.
                return System.Type.GetType(typeName + ", " + assemblyName, true);
            }
            throw new SerializationException("Unexpected type in stored image data");
        }
    }

}
