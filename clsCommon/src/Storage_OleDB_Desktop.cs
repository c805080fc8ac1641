/*
 * Wraps table and field names in square brackets for desktop OLE DB storage and strips those
 * brackets back off. DBType holds a database type's spelling, length, null literal and identity
 * flag. FieldType pairs a DBTypeName with one DBType and passes its values through. FieldTypes
 * fills one static table by asking a Storage_OleDB for the specifier of eleven DBTypeName values,
 * and GetType reads that table. A FieldTypes must be constructed before GetType is called, and
 * each construction replaces the table's contents.
 */
using System;
using System.Collections;
using System.Drawing;
using FIRE;

namespace FIRE
{
    internal abstract class Storage_OleDB_Desktop : Storage_OleDB,StorageContainer.IStorageContainer
    {
        public override string FormatTableName(Table theTable)
        {
            return "[" + theTable.RawName + "]";
        }

        public override string FormatFieldName(IField theField)
        {
            return "[" + theField.IUnqualifiedName + "]";
        }

        /// <summary>
        /// Tests the brackets on the input but trims the working copy, so "[Qty]" gives "Qty",
        /// "Qty]" gives "Qty", and "[]" gives "" after both trims.
        /// </summary>
        public override string UnformatFieldName(string FormatedFieldName)
        {
            string Name = FormatedFieldName;
            if (FormatedFieldName.StartsWith("["))
            {
                Name = Name.Substring(1);
            }
            if (FormatedFieldName.EndsWith("]"))
            {
                Name = Name.Substring(0, Name.Length - 1);
            }
            return Name;
        }

        /// <summary>
        /// Unlike the field version, the closing test runs on the already trimmed name; "[Orders]"
        /// becomes "Orders]" and then "Orders".
        /// </summary>
        public override string UnformatTableName(string FormatedTableName)
        {
            string Name = FormatedTableName;
            if (Name.StartsWith("["))
            {
                Name = Name.Substring(1);
            }
            if (Name.EndsWith("]"))
            {
                Name = Name.Substring(0, Name.Length - 1);
            }
            return Name;

        }
    }

    public sealed class DBType
    {
        public string Type;
        public string NullValue;
        public bool IsIdentity;
        public int Length;

        /// <summary>
        /// Length -1 marks a type written without a size; the other constructors follow the same
        /// rule.
        /// </summary>
        public DBType(string Type, int Length, bool IsIdentity)
        {
            this.Type = Type;
            this.Length = Length;
            this.NullValue = null;
            this.IsIdentity = IsIdentity;
        }

        public DBType(string Type, int Length, object NullValue)
        {
            this.Type = Type;
            this.Length = Length;
            // A null argument is stored as the literal text "Null", so NullValue is never null
            // here; IsIdentity stays false.
            this.NullValue = NullValue == null ? "Null" : NullValue.ToString();
        }

        public DBType(string Type, bool IsIdentity)
        {
            this.Type = Type;
            this.Length = -1;
            this.NullValue = null;
            this.IsIdentity = IsIdentity;
        }

        public DBType(string Type, object NullValue)
        {
            this.Type = Type;
            this.Length = -1;
            this.NullValue = NullValue == null ? "Null" : NullValue.ToString();
        }
    }

    public sealed class FieldType
    {
        public readonly DBTypeName Name;
        /// <summary>
        /// Not readonly, but only the constructor assigns it, so the properties below always read
        /// the DBType passed in.
        /// </summary>
        private DBType dbType;
        public FieldType(DBTypeName nameType, DBType theType)
        {
            this.Name = nameType;
            this.dbType = theType;
        }

        public bool IsIdentity { get { return dbType.IsIdentity; } }
        public int Length { get { return dbType.Length; } }
        public string NullValue { get { return dbType.NullValue; } }
        public string Type { get { return dbType.Type; } }

    }

    public sealed class FieldTypes
    {
        /// <summary>
        /// Static, so every FieldTypes instance and the static GetType share one table keyed by
        /// DBTypeName.
        /// </summary>
        static private readonly System.Collections.Hashtable Types = new System.Collections.Hashtable();

        public FieldTypes(Storage_OleDB Database)
        {
            // Hashtable.Add throws on a duplicate key, so a second construction would fail without
            // this clear; the last database passed in decides every type.
            Types.Clear();
            AddType(new FieldType(DBTypeName.Image, Database.TypeSpecifier(DBTypeName.Image)));
            AddType(new FieldType(DBTypeName.Text, Database.TypeSpecifier(DBTypeName.Text)));
            AddType(new FieldType(DBTypeName.DateTime, Database.TypeSpecifier(DBTypeName.DateTime)));
            AddType(new FieldType(DBTypeName.Date, Database.TypeSpecifier(DBTypeName.Date)));
            AddType(new FieldType(DBTypeName.Currency, Database.TypeSpecifier(DBTypeName.Currency)));
            AddType(new FieldType(DBTypeName.Number, Database.TypeSpecifier(DBTypeName.Number)));
            AddType(new FieldType(DBTypeName.AutoNumber, Database.TypeSpecifier(DBTypeName.AutoNumber)));
            AddType(new FieldType(DBTypeName.Boolean, Database.TypeSpecifier(DBTypeName.Boolean)));
            AddType(new FieldType(DBTypeName.FFLTypes, Database.TypeSpecifier(DBTypeName.FFLTypes)));
            AddType(new FieldType(DBTypeName.Char, Database.TypeSpecifier(DBTypeName.Char)));
            AddType(new FieldType(DBTypeName.TimeStamp, Database.TypeSpecifier(DBTypeName.TimeStamp)));
        }

        private void AddType(FieldType type)
        {
            Types.Add(type.Name, type);
        }

        static public FieldType GetType(DBTypeName type)
        {
            if (!Types.ContainsKey(type))
            {
                // Reached when no FieldTypes has been built yet, or when the name is not one of
                // the eleven added above.
                throw new FIRE.Exception(SeverityLevel.Critical, LogLevel.Event, null, "Unknown DBTypeName: " + type.ToString());
            }
            return (FieldType)Types[type];
        }
    }
}
