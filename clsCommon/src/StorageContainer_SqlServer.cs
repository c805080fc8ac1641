/*
 * Reaches an OLE DB server database through a shared base class. The base turns fields and tables
 * into bracketed SQL identifiers, checks that the database and schema exist using query templates
 * supplied by the subclass, and creates whatever is missing when opening. The SQL Server subclass
 * fills in those templates against the sys catalog views, maps abstract column types to SQL Server
 * types, and builds the label and text box pairs for editing server, database, login and password.
 * Its connectionString getter pulls the database entry out of the stored parameters into
 * _DatabaseName, so DatabaseName stays empty until that getter has run. The existence checks and
 * CREATE DATABASE all read that name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Data.SqlTypes;

namespace FIRE
{
    internal abstract class Storage_OleDB_Server : Storage_OleDB, StorageContainer.IStorageContainer
    {
        /// <summary>
        /// Written only by the subclass's connectionString getter; a parameter string without a
        /// database entry leaves the previous value in place.
        /// </summary>
        protected string _DatabaseName = string.Empty;
        /// <summary>
        /// Format string whose {0} receives the database name; a read counts as a match only when
        /// the first column of the first row equals that name, ignoring case.
        /// </summary>
        protected abstract string DatabaseTestQueryString { get; }
        /// <summary>
        /// Same contract as the database test, with {0} taking MetaData.Schema.
        /// </summary>
        protected abstract string SchemaTestQueryString { get; }

        /// <summary>
        /// Brackets the unqualified name, so a field Price becomes [Price].
        /// </summary>
        public override string FormatFieldName(IField theField)
        {
            return "[" + theField.IUnqualifiedName + "]";
        }
        /// <summary>
        /// Strips at most one leading [ and one trailing ], each checked on its own: [Price] and
        /// Price] both give Price, and an unbracketed name comes back unchanged.
        /// </summary>
        public override string UnformatFieldName(string FormatedFieldName)
        {
            string rField = FormatedFieldName;
            if (FormatedFieldName.StartsWith("["))
                rField = rField.Substring(1);
            if (FormatedFieldName.EndsWith("]"))
                rField = rField.Substring(0, rField.Length - 1);
            return rField;
        }
        /// <summary>
        /// Prefixes the bracketed database only when one is named: database Sales, schema dbo and
        /// table Items give [Sales].[dbo].[Items], and with no database the result is
        /// [dbo].[Items].
        /// </summary>
        public override string FormatTableName(Table theTable)
        {
            return string.Format("{0}[{1}].[{2}]",
                DatabaseName.Length > 0 ? "[" + DatabaseName + "]." : string.Empty,
                MetaData.Schema,
                theTable.RawName);
        }
        /// <summary>
        /// Takes the third dot-separated part when there are at least three, the second when there
        /// are two, otherwise the whole string, then strips the brackets; both
        /// [Sales].[dbo].[Items] and [dbo].[Items] give Items.
        /// </summary>
        public override string UnformatTableName(string FormatedTableName)
        {
            string rTableName = string.Empty;
            string[] x = FormatedTableName.Split('.');
            if (x.GetLength(0) > 2)
                rTableName = x[2];
            else if (x.GetLength(0) > 1)
                rTableName = x[1];
            else
                rTableName = x[0];

            if (rTableName.StartsWith("[")) rTableName = rTableName.Substring(1);
            if (rTableName.EndsWith("]")) rTableName = rTableName.Substring(0, rTableName.Length - 1);
            return rTableName;
        }
        /// <summary>
        /// The database named in the connection string (taken out of it when the connection is
        /// made); empty when none is named.
        /// </summary>
        public override string DatabaseName { get { return _DatabaseName; } }
        /// <summary>
        /// With no database name it reports true without querying. Otherwise the name goes straight
        /// into the test query, and an OleDbException, an empty result or a different first value
        /// all report false.
        /// </summary>
        protected override bool DatabaseExists
        {
            get
            {
                bool recRetrieved = true;

                if (DatabaseName.Length > 0)
                {
                    try
                    {
                        OleDbCommand TestCommand = new OleDbCommand(string.Format(this.DatabaseTestQueryString, DatabaseName), myConnection);
                        OleDbDataReader TestReader = TestCommand.ExecuteReader();
                        if (TestReader.Read())
                        {
                            if (TestReader.GetString(0).ToLower() != DatabaseName.ToLower())
                            {
                                recRetrieved = false;
                            }
                        }
                        else
                        {
                            recRetrieved = false;
                        }
                        TestReader.Close();
                    }
                    catch (OleDbException)
                    {
                        recRetrieved = false;
                    }
                }
                return recRetrieved;
            }
        }
        /// <summary>
        /// Results are cached: within VerifyWaitInterval of LastVerified it returns true with no
        /// checks. Otherwise it needs an open connection, then the database, then the schema
        /// (created when absent), then the base checks, each step running only if the one before
        /// passed.
        /// </summary>
        public override bool IsVerified
        {
            get
            {
                bool rVerified = false;
                if (LastVerified < System.DateTime.Now.Subtract(VerifyWaitInterval))
                {
                    // A closed connection fails verification at once.
                    rVerified = myConnection.State == System.Data.ConnectionState.Open;
                    if (rVerified) rVerified = this.DatabaseExists;
                    if (rVerified)
                    {
                        rVerified = this.SchemaExists;
                        if (!rVerified)
                        {
                            rVerified = this.CreateSchema();
                        }
                    }
                    if (rVerified) rVerified = base.IsVerified;
                    // LastVerified moves only on success, so a failed verification is repeated on
                    // the next read instead of being cached.
                    if (rVerified) LastVerified = System.DateTime.Now;
                }
                else
                    return true;
                return rVerified;
            }
        }
        /// <summary>
        /// After the base opens, an existing database is selected with UseDB and verified. If
        /// verification fails, base.CreateDb runs rather than this class's CreateDb, since the
        /// database itself is already there. A missing database or a failing UseDB goes to
        /// CreateStorage instead, and a failed base.Open returns false at once.
        /// </summary>
        public override bool Open()
        {
            bool recCreated = false;

            if (base.Open())
            {
                recCreated = DatabaseExists;
                if (recCreated) recCreated = UseDB();
                if (recCreated)
                {
                    recCreated = IsVerified;
                    if (!recCreated)
                    {
                        recCreated = base.CreateDb();
                    }
                }
                else
                    recCreated = CreateStorage();
            }
            return recCreated;
        }
        /// <summary>
        /// Issues CREATE DATABASE with the name bracketed, switches to it and creates the schema.
        /// Only when all of that succeeds does it hand over to base.CreateDb; any exception along
        /// the way yields false.
        /// </summary>
        protected override bool CreateDb()
        {
            bool recCreated = true;
            string strSQL = string.Empty;
            OleDbCommand newCommand = null;

            try
            {
                strSQL = string.Format("CREATE DATABASE [{0}];", DatabaseName);
                newCommand = new OleDbCommand(strSQL, myConnection);
                newCommand.ExecuteNonQuery();
                recCreated = UseDB();
                if (recCreated)
                    recCreated = CreateSchema();
            }
            catch (Exception)
            {
                recCreated = false;
            }
            catch (OleDbException e)
            {
                MessageBox.Show(e.Message, MyName + " database error");
                recCreated = false;
            }

            if (recCreated)
                return base.CreateDb();

            return recCreated;
        }
        /// <summary>
        /// Follows the same pattern as DatabaseExists using MetaData.Schema: an empty schema name
        /// counts as present with no query.
        /// </summary>
        public virtual bool SchemaExists
        {
            get
            {
                bool recRetrieved = true;

                if (MetaData.Schema.Length > 0)
                {
                    try
                    {
                        OleDbCommand TestCommand = new OleDbCommand(string.Format(this.SchemaTestQueryString, MetaData.Schema), myConnection);
                        OleDbDataReader TestReader = TestCommand.ExecuteReader();
                        if (TestReader.Read())
                        {
                            if (TestReader.GetString(0).ToLower() != MetaData.Schema.ToLower())
                            {
                                recRetrieved = false;
                            }
                        }
                        else
                        {
                            recRetrieved = false;
                        }
                        TestReader.Close();
                    }
                    catch (OleDbException)
                    {
                        recRetrieved = false;
                    }
                }
                return recRetrieved;
            }
        }
        /// <summary>
        /// Sends CREATE SCHEMA with the schema name unbracketed; on success the result is whatever
        /// base.CreateDb returns, and an exception yields false.
        /// </summary>
        private bool CreateSchema()
        {
            bool recCreated = true;
            string strSQL = string.Empty;
            OleDbCommand newCommand = null;

            try
            {
                strSQL = string.Format("CREATE SCHEMA {0};", MetaData.Schema);
                newCommand = new OleDbCommand(strSQL, myConnection);
                newCommand.ExecuteNonQuery();
            }
            catch (Exception)
            {
                recCreated = false;
            }
            catch (OleDbException e)
            {
                MessageBox.Show(e.Message, MyName + " database error");
                recCreated = false;
            }

            if (recCreated)
                return base.CreateDb();

            return recCreated;
        }
    }

    /// <summary>
    /// Caption and size for the parameter window; an instance is placed first in ParameterControls,
    /// ahead of the label and text box pairs.
    /// </summary>
    public class ParameterWindowDefinition
    {
        public int Width = -1;
        public int Height = 140;
        public string Text = string.Empty;
    }
    internal sealed class Storage_OleDB_Server_SqlServer : Storage_OleDB_Server, StorageContainer.ISqlServerContainer, StorageContainer.IStorageContainer
    {
        /// <summary>
        /// Holds the window definition followed by four label and text box pairs, in display order.
        /// </summary>
        private readonly System.Collections.Generic.List<object> MyParameterControls;

        /// <summary>
        /// Lays out four rows 25 pixels apart, with tops at 20, 45, 70 and 95. Each text box starts
        /// at the label's right edge plus 5 (10 + 100 + 5 = 115) and is pre-filled from the
        /// connection string under the keys server, database, uid and pwd. The names tbServer,
        /// tbDatabase, tbLogin and tbPassword must match the lookups in Connectstring and
        /// SetParameters.
        /// </summary>
        public Storage_OleDB_Server_SqlServer()
            : base()
        {
            #region Parameters
            MyParameterControls = new System.Collections.Generic.List<object>();

            FIRE.ParameterWindowDefinition pWinDef = new ParameterWindowDefinition();
            pWinDef.Text = MyName + " Configuration";
            MyParameterControls.Add(pWinDef);

            int LabelWidth = 100;
            System.Windows.Forms.Label tmpTextLabel = new System.Windows.Forms.Label();
            tmpTextLabel.Text = "Server Name:";
            tmpTextLabel.Left = 10;
            tmpTextLabel.Top = 20;
            tmpTextLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            tmpTextLabel.Width = LabelWidth;
            tmpTextLabel.Name = "lblServer";
            System.Windows.Forms.TextBox tmpTextBox = new System.Windows.Forms.TextBox();
            tmpTextBox.Name = "tbServer";
            tmpTextBox.Top = tmpTextLabel.Top;
            tmpTextBox.Left = tmpTextLabel.Right + 5;
            tmpTextBox.Text = ConnectstringParm("server");
            tmpTextBox.Width = 300;
            MyParameterControls.Add(tmpTextLabel);
            MyParameterControls.Add(tmpTextBox);

            tmpTextLabel = new System.Windows.Forms.Label();
            tmpTextLabel.Text = "Database:";
            tmpTextLabel.Top = 45;
            tmpTextLabel.Left = 10;
            tmpTextLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            tmpTextLabel.Width = LabelWidth;
            tmpTextLabel.Name = "lblDatabase";
            tmpTextBox = new System.Windows.Forms.TextBox();
            tmpTextBox.Name = "tbDatabase";
            tmpTextBox.Top = tmpTextLabel.Top;
            tmpTextBox.Left = tmpTextLabel.Right + 5;
            tmpTextBox.Text = ConnectstringParm("database");
            tmpTextBox.Width = 300;
            MyParameterControls.Add(tmpTextLabel);
            MyParameterControls.Add(tmpTextBox);

            tmpTextLabel = new System.Windows.Forms.Label();
            tmpTextLabel.Text = "Login:";
            tmpTextLabel.Top = 70;
            tmpTextLabel.Left = 10;
            tmpTextLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            tmpTextLabel.Width = LabelWidth;
            tmpTextLabel.Name = "lblLogin";
            tmpTextBox = new System.Windows.Forms.TextBox();
            tmpTextBox.Name = "tbLogin";
            tmpTextBox.Top = tmpTextLabel.Top;
            tmpTextBox.Left = tmpTextLabel.Right + 5;
            tmpTextBox.Text = ConnectstringParm("uid");
            tmpTextBox.Width = 300;
            MyParameterControls.Add(tmpTextLabel);
            MyParameterControls.Add(tmpTextBox);

            tmpTextLabel = new System.Windows.Forms.Label();
            tmpTextLabel.Text = "Password:";
            tmpTextLabel.Top = 95;
            tmpTextLabel.Left = 10;
            tmpTextLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            tmpTextLabel.Width = LabelWidth;
            tmpTextLabel.Name = "lblPassword";
            tmpTextBox = new System.Windows.Forms.TextBox();
            tmpTextBox.Name = "tbPassword";
            // Shows the password masked while Text still holds the real value that Connectstring
            // reads.
            tmpTextBox.UseSystemPasswordChar = true;
            tmpTextBox.Top = tmpTextLabel.Top;
            tmpTextBox.Left = tmpTextLabel.Right + 5;
            tmpTextBox.Text = ConnectstringParm("pwd");
            tmpTextBox.Width = 300;
            MyParameterControls.Add(tmpTextLabel);
            MyParameterControls.Add(tmpTextBox);
            #endregion
        }
        /// <summary>
        /// Uses the field's IName as given, so a field named Price yields Price IS NULL.
        /// </summary>
        protected override string IsNullCriteria(IField Field)
        {
            return string.Format("{0} IS NULL", Field.IName);
        }
        /// <summary>
        /// Reads the four text boxes by name and joins them as server=S;database=D;uid=U;pwd=P with
        /// no trailing semicolon and no provider entry.
        /// </summary>
        public override string Connectstring(System.Windows.Forms.Control.ControlCollection theControls)
        {
            //	Connect String generator for SQL Server db
            string rstr =
                "server=" + theControls["tbServer"].Text +
                ";database=" + theControls["tbDatabase"].Text +
                ";uid=" + theControls["tbLogin"].Text +
                ";pwd=" + theControls["tbPassword"].Text;

            return rstr;
        }
        /// <summary>
        /// Splits on semicolons, then splits each part on '=', matching keys case-insensitively and
        /// ignoring any other key. The default template server=;database=;uid=;pwd=; clears all
        /// four boxes, and its trailing semicolon leaves an empty part whose key matches no case.
        /// </summary>
        public override void SetParameters(System.Windows.Forms.Control.ControlCollection theControls, string Connectstring)
        {
            string[] Parameters = Connectstring.Split(';');
            foreach (string p in Parameters)
            {
                string[] pa = p.Split('=');
                switch (pa[0].ToLower())
                {
                    case ("server"):
                        theControls["tbServer"].Text = pa[1];
                        break;
                    case ("database"):
                        theControls["tbDatabase"].Text = pa[1];
                        break;
                    case ("uid"):
                        theControls["tbLogin"].Text = pa[1];
                        break;
                    case ("pwd"):
                        theControls["tbPassword"].Text = pa[1];
                        break;
                }
            }
        }
        public override List<object> ParameterControls { get { return this.MyParameterControls; } }
        public override StorageContainer.ContainerTypes MyStorageType { get { return StorageContainer.ContainerTypes.MSSqlServer; } }
        public override int SortOrdinal { get { return SortOrdinals.MSSqlServer; } }
        public override string DefaultConnectStringTemplate { get { return "server=;database=;uid=;pwd=;"; } }
        public override string HumanName { get { return "Microsoft SQL Server"; } }
        /// <summary>
        /// Maps each abstract type to a SQL Server column type. Text, FFLTypes and TimeStamp all
        /// become varchar(255), and Date and DateTime both become datetime. Any type without a case
        /// throws NotImplementedException carrying the type's name.
        /// </summary>
        public override DBType TypeSpecifier(DBTypeName theType)
        {
            switch (theType)
            {
                case (DBTypeName.Image):
                    return new DBType("image", SqlByte.Null);
                case (DBTypeName.Text):
                    return new DBType("varchar", 255, SqlString.Null);
                case (DBTypeName.DateTime):
                    return new DBType("datetime", SqlDateTime.Null);
                case (DBTypeName.Date):
                    return new DBType("datetime", SqlDateTime.Null);
                case (DBTypeName.Currency):
                    return new DBType("money", SqlMoney.Null);
                case (DBTypeName.Number):
                    return new DBType("bigint", SqlInt64.Null);
                case (DBTypeName.AutoNumber):
                    // IDENTITY (1,1) makes the server number rows itself, starting at 1 and
                    // stepping by 1.
                    return new DBType("bigint IDENTITY (1,1)", true);
                case (DBTypeName.Boolean):
                    return new DBType("bit", SqlBoolean.Null);
                case (DBTypeName.FFLTypes):
                    return new DBType("varchar", 255, SqlString.Null);
                case (DBTypeName.Char):
                    return new DBType("nchar", 1, SqlByte.Null);
                case (DBTypeName.TimeStamp):
                    return new DBType("varchar", 255, SqlString.Null);
            }
            throw (new System.NotImplementedException(theType.ToString()));
        }

        #region Queries
        /// <summary>
        /// Each test query reads one catalog view (sys.databases, sys.schemas, sys.tables) and
        /// returns the name only when such an object exists, which the existence checks then
        /// compare.
        /// </summary>
        protected override string DatabaseTestQueryString
        {
            get { return "SELECT name FROM sys.databases WHERE name = '{0}'"; }
        }
        protected override string SchemaTestQueryString
        {
            get { return "SELECT name FROM sys.schemas WHERE name ='{0}'"; }
        }
        protected override string TableTestQueryString
        {
            get
            {
                return "SELECT name FROM sys.tables WHERE name = '{0}'";
            }
        }
        #endregion

        /// <summary>
        /// A database entry, found case-insensitively, is cut out of the parameters into
        /// _DatabaseName, and every other part is re-appended with a semicolon. For example,
        /// server=S;database=D;uid=u;pwd=p sets _DatabaseName to D and keeps server=S;uid=u;pwd=p;.
        /// Without a database entry the parameters pass through whole. Provider=SQLNCLI; is
        /// prepended unless the parameters already name a provider.
        /// </summary>
        protected override string connectionString
        {
            get
            {
                string ConnStr = string.Empty;
                if (this.myDefinition.Parameters.ToLower().Contains("database="))
                {
                    string[] _parms = myDefinition.Parameters.Split(';');
                    foreach (string p in _parms)
                    {
                        string[] Parm = p.Split('=');
                        if (Parm[0].ToLower() == "database")
                            _DatabaseName = Parm[1].Trim();
                        else
                            ConnStr += p + ";";
                    }
                }
                else
                    ConnStr = myDefinition.Parameters;

                if (!myDefinition.Parameters.ToLower().Contains("provider="))
                {
                    return "Provider=SQLNCLI;" + ConnStr;
                }
                else
                    return ConnStr;
            }
        }
    }
}
