/*
 * Implements Microsoft Access storage on top of the OleDB desktop base, keeping the database file
 * in the application data directory. Open opens and verifies an existing file and rebuilds its
 * structure through the base CreateDb when verification fails. When no file exists, CreateStorage
 * creates an empty one with ADOX and then calls Open again. Verification results are cached for
 * thirty seconds, and TypeSpecifier supplies Access column types for the base schema code.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlTypes;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ADOX;
using static FIRE.StorageContainer;
using static FIRE.Tools;

namespace FIRE
{
    sealed class Storage_OleDB_MSAccess : Storage_OleDB_Desktop, IMSAccessContainer
    {
        /// <summary>
        /// Full path of the .accdb file, fixed at construction and used by the connection string,
        /// DatabaseExists and CreateDb.
        /// </summary>
        private readonly string dbLocation;

        public Storage_OleDB_MSAccess() : 
            base()
        {
            dbLocation = Path.Combine(Pathing.AppDataDirectory, DatabaseName);
        }

        protected override string IsNullCriteria(IField Field)
        {
            // Builds the Access SQL form of a null test, so a field whose IName is BB_Id gives
            // IsNull(BB_Id).
            return "IsNull(" + Field.IName + ")";
        }

        public override string Connectstring(Control.ControlCollection theControls)
        {
            // The controls are ignored because the string is always built from the fixed file
            // path.
            return connectionString;
        }

        public override void SetParameters(Control.ControlCollection theControls, string Connectstring)
        {
            // no paramets, nothing set
            return;
        }

        public override List<object> ParameterControls
        {
            get
            {
                return new List<object>();
            }
        }

        /// <summary>
        /// Maps each abstract column type to an Access DDL type name plus a null value of the
        /// matching SQL type; FFLTypes and TimeStamp are both stored as TEXT.
        /// </summary>
        public override DBType TypeSpecifier(DBTypeName theType)
        {
            switch (theType)
            {
                case DBTypeName.Image:
                    return new DBType("LONGBINARY", SqlByte.Null);
                case DBTypeName.Text:
                    return new DBType("TEXT", SqlString.Null);
                case DBTypeName.DateTime:
                    return new DBType("DATETIME", SqlDateTime.Null);
                case DBTypeName.Date:
                    return new DBType("DATE", SqlDateTime.Null);
                case DBTypeName.Currency:
                    return new DBType("CURRENCY", SqlDecimal.Null);
                case DBTypeName.Number:
                    return new DBType("LONG", SqlInt64.Null);
                case DBTypeName.AutoNumber:
                    // COUNTER (1,1) starts at 1 and steps by 1, and this entry passes true in
                    // place of a null value.
                    return new DBType("COUNTER (1,1)", true);
                case DBTypeName.Boolean:
                    return new DBType("YesNo", SqlBoolean.Null);
                case DBTypeName.FFLTypes:
                    return new DBType("TEXT", SqlString.Null);
                case DBTypeName.Char:
                    return new DBType("CHAR", SqlByte.Null);
                case DBTypeName.TimeStamp:
                    return new DBType("TEXT", SqlString.Null);
            }

            throw new NotImplementedException(theType.ToString());
        }

        public override string HumanName { get { return "Microsoft Access"; } }
        public override int SortOrdinal { get { return SortOrdinals.MSAccess; } }
        public override ContainerTypes MyStorageType { get { return ContainerTypes.MSAccess; } }
        public override string DatabaseName { get { return "Fires.accdb"; } }
        protected override bool UseDB() { return true; }
        protected override bool DatabaseExists { get { return File.Exists(dbLocation); } }

        public override bool IsVerified
        {
            // Skips the checks when LastVerified is under 30 seconds old: a database verified 20
            // seconds ago returns true at once, while one verified 45 seconds ago is checked
            // again.
            get
            {
                // hound less :no more than 30 seconds
                if (!(LastVerified < DateTime.Now.Subtract(new TimeSpan(0, 0, 30))))
                    return true;

                bool retValue;
                // The assignments chain the checks so the base verification runs only if the file
                // exists, and LastVerified is refreshed only when both pass, so a failure is
                // rechecked on the next read.
                if (retValue = DatabaseExists)
                    if (retValue = base.IsVerified)
                        LastVerified = DateTime.Now;          

                return retValue; 
            }
        }
        
        public override bool Open()
        {
            // by default we will be successful, this is a fairly easy "success" to create
            // as there are not additional steps needed to open a local database, just the driver is required
            bool retValue = true;

            if (DatabaseExists)
            {
                // in this case we want to open the connection, and make sure the database is verified
                // at this point we are going to overlook some issues where the database job is dead,
                // but the structure is in place and good.
                retValue = base.Open();
                if (retValue)
                {
                    // A connected but unverified database gets its tables from the base CreateDb
                    // rather than this class's CreateDb, which would call Open again.
                    retValue = IsVerified;
                    if (!retValue)
                        retValue = base.CreateDb();
                }
            }
            // otherwise we are going to create the data
            else if (!CreateStorage())
                retValue = false;

            if (retValue)
                sOwnerDataRead();

            return retValue;
        }

        /// <summary>
        /// The {0} placeholder takes a table name, and TOP 1 limits the probe to a single row.
        /// </summary>
        protected override string TableTestQueryString { get { return "SELECT TOP 1 * FROM {0}"; } }
        protected override string connectionString { get { return string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0}", dbLocation); } }

        protected override bool TableExists(Table table)
        {
            bool retValue = true;
            try
            {
                OleDbDataReader mdr;
                // An empty table still reads without error, so only an OleDbException yields
                // false, and any other exception propagates to the caller.
                OleDbCommand mcd = new OleDbCommand(string.Format(TableTestQueryString, table.TableName), myConnection);
                mdr = mcd.ExecuteReader();
                mdr.Read();
                mdr.Close();
            }
            catch (OleDbException)
            {
                return false;
            }

            return retValue;
        }

        public override bool CreateStorage()
        {
            return CreateDb();
        }

        protected override bool CreateDb()
        {
            bool retValue = true;

            // make sure the database doesnt already exist
            if (!DatabaseExists)
            {
                // Creates the ADOX catalog through its COM class id, and Create then writes a new
                // empty .accdb at dbLocation using the same provider string as connectionString.
                Catalog myCatelog = (Catalog)Activator.CreateInstance(
                        Type.GetTypeFromCLSID(new Guid("00000602-0000-0010-8000-00AA006D2EA4")));
                myCatelog.Create(string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0}", dbLocation));

                // release the catalog, and with it its connection to the new file
                Marshal.ReleaseComObject(myCatelog);
                myCatelog = null;
            }

            // make sure whole db is up and running
            retValue = Open();
            if (retValue) retValue = base.CreateDb();

            return retValue;
        }

        public override ulong LastIdentity()
        {
            ulong retVal = 0;

            try
            {
                // @@IDENTITY returns the last autonumber generated on this connection, so it has
                // to run on myConnection after the insert.
                string query = @"SELECT @@IDENTITY";
                OleDbCommand command = null;
                command = new OleDbCommand(query, myConnection);
                ulong.TryParse(command.ExecuteScalar().ToString(), out retVal);
            }
            catch (OleDbException odbe)
            {
                // Errors are shown in a message box rather than thrown, and the caller just
                // receives 0, which is also the result when the value does not parse.
                MessageBox.Show(odbe.Message, MyName + " Database Error");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MyName + " Error");
            }

            return retVal;
        }
    }
}
