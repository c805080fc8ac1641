// Stand-in for the Access database engine behind System.Data.OleDb (Mono's OleDb classes throw
// "not implemented"). Every statement is handed to SQLite through Mono.Data.Sqlite; the Data
// Source of the connection string is the SQLite file. Only the Access SQL forms that F.I.R.E.
// sends are translated (see AccessSql below). A connection to the SQLNCLI provider goes to the
// SQL Server stand-in of SqlServer.cs.
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// Unlike the real OleDbException, which is sealed, has no public constructor and carries an
    /// Errors collection and error codes, this one holds only a message and the SQLite exception.
    /// </summary>
    public class OleDbException : DbException
    {
        public OleDbException(string message, System.Exception inner) : base(message, inner) { }
    }

    public class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection Sqlite;
        internal readonly SqlServerStandIn Server;

        public OleDbConnection(string connectionString)
        {
            bool server = SqlServerStandIn.IsServer(connectionString);
            Sqlite = new SqliteConnection("Version=3;Data Source=" +
                                          (server ? SqlServerStandIn.DataSource(connectionString) : DataSource(connectionString)));
            if (server)
                Server = new SqlServerStandIn(Sqlite);
        }

        /// <summary>
        /// The file named by "Data Source=", with Windows separators turned into this system's.
        /// </summary>
        internal static string DataSource(string connectionString)
        {
            Match m = Regex.Match(connectionString, @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase);
            return m.Groups[1].Value.Trim().Replace('\\', IO.Path.DirectorySeparatorChar);
        }

        public ConnectionState State { get { return Sqlite.State; } }

        public void Open()
        {
            OleDbCommand.Run(() =>
            {
                Sqlite.Open();
                if (Server != null)
                    Server.Opened();
            });
        }

        public void Close() { Sqlite.Close(); }

        public void Dispose() { Sqlite.Dispose(); }

        public OleDbTransaction BeginTransaction()
        {
            return new OleDbTransaction(Sqlite.BeginTransaction());
        }
    }

    public class OleDbTransaction : IDisposable
    {
        internal readonly SqliteTransaction Sqlite;

        internal OleDbTransaction(SqliteTransaction transaction) { Sqlite = transaction; }

        public void Commit() { Sqlite.Commit(); }
        public void Rollback() { Sqlite.Rollback(); }
        public void Dispose() { Sqlite.Dispose(); }
    }

    public class OleDbParameter
    {
        public string ParameterName;
        public string SourceColumn;
        public OleDbType OleDbType;
        public object Value;

        public OleDbParameter() { }

        public OleDbParameter(string name, OleDbType dataType)
        {
            ParameterName = name;
            OleDbType = dataType;
        }
    }

    public class OleDbParameterCollection : List<OleDbParameter> { }

    public class OleDbCommand : IDisposable
    {
        public string CommandText;
        public OleDbConnection Connection;
        public OleDbTransaction Transaction;
        public readonly OleDbParameterCollection Parameters = new OleDbParameterCollection();

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        /// <summary>
        /// SQLite errors reach the caller as OleDbException, as the engine's errors would.
        /// </summary>
        internal static T Run<T>(Func<T> work)
        {
            try
            {
                return work();
            }
            catch (SqliteException e)
            {
                throw new OleDbException(e.Message, e);
            }
        }

        internal static void Run(Action work)
        {
            Run<object>(() => { work(); return null; });
        }

        private SqliteCommand Prepare()
        {
            SqliteCommand cmd = Connection.Sqlite.CreateCommand();
            cmd.CommandText = AccessSql.Translate(Connection.Server == null ? CommandText : Connection.Server.Translate(CommandText));
            if (Transaction != null)
                cmd.Transaction = Transaction.Sqlite;
            // Parameters are positional ("?"), so they go in unnamed and in order.
            foreach (OleDbParameter p in Parameters)
            {
                object value = p.Value ?? DBNull.Value;
                if (value is Enum || value is char)
                    value = value.ToString();
                cmd.Parameters.Add(new SqliteParameter { Value = value });
            }
            return cmd;
        }

        public int ExecuteNonQuery() { return Run(() => Prepare().ExecuteNonQuery()); }

        public object ExecuteScalar() { return Run(() => Prepare().ExecuteScalar()); }

        public OleDbDataReader ExecuteReader() { return ExecuteReader(CommandBehavior.Default); }

        public OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            return new OleDbDataReader(Run(() => Prepare().ExecuteReader(behavior)));
        }

        /// <summary>
        /// Disposing does nothing here, whereas the real OleDbCommand frees what it holds; each
        /// execution builds a new SQLite command in Prepare.
        /// </summary>
        public void Dispose() { }
    }

    public class OleDbDataReader : IDisposable
    {
        private readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader) { this.reader = reader; }

        public bool Read() { return OleDbCommand.Run(() => reader.Read()); }
        public void Close() { reader.Close(); }
        public void Dispose() { reader.Dispose(); }
        public bool HasRows { get { return reader.HasRows; } }
        public int VisibleFieldCount { get { return reader.VisibleFieldCount; } }
        public int GetOrdinal(string name) { return reader.GetOrdinal(name); }
        public string GetName(int i) { return reader.GetName(i); }
        public Type GetFieldType(int i) { return reader.GetFieldType(i); }
        public bool IsDBNull(int i) { return reader.IsDBNull(i); }
        public object GetValue(int i) { return reader.GetValue(i); }
        public string GetString(int i) { return reader.GetString(i); }
        public DateTime GetDateTime(int i) { return reader.GetDateTime(i); }
        public bool GetBoolean(int i) { return reader.GetBoolean(i); }
        public decimal GetDecimal(int i) { return reader.GetDecimal(i); }
        public long GetInt64(int i) { return reader.GetInt64(i); }
        public object this[int i] { get { return reader[i]; } }
        public object this[string name] { get { return reader[name]; } }
    }

    /// <summary>
    /// Turns the Access SQL forms used by F.I.R.E. into SQLite: TOP n, IsNull(x), SELECT
    /// @@IDENTITY, #yyyy-MM-dd# dates, 0x binary literals and COUNTER (1,1). Quoted text is left
    /// as it is.
    /// </summary>
    internal static class AccessSql
    {
        private static readonly Regex Top = new Regex(@"^\s*SELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);

        /// <summary>
        /// Only the forms listed above are rewritten, and any other Access SQL, which the Access
        /// engine would take, reaches SQLite as it stands.
        /// </summary>
        internal static string Translate(string sql)
        {
            string limit = null;
            Match top = Top.Match(sql);
            if (top.Success)
            {
                // TOP is moved to the end as LIMIT, so "SELECT TOP 5 Name FROM FFL" becomes
                // "SELECT Name FROM FFL LIMIT 5".
                limit = top.Groups[1].Value;
                sql = "SELECT " + sql.Substring(top.Length);
            }

            StringBuilder result = new StringBuilder();
            // Even pieces lie outside quotes, odd pieces are quoted text.
            string[] pieces = sql.Split('\'');
            for (int i = 0; i < pieces.Length; i++)
            {
                if (i > 0)
                    result.Append('\'');
                result.Append(i % 2 == 1 ? pieces[i] : TranslateUnquoted(pieces[i]));
            }

            if (limit != null)
                result.Append(" LIMIT " + limit);
            return result.ToString();
        }

        private static string TranslateUnquoted(string sql)
        {
            sql = Regex.Replace(sql, @"@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bIsNull\s*\(([^)]*)\)", "($1 IS NULL)", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"#(\d{4}-\d{2}-\d{2}( \d{2}:\d{2}:\d{2})?)#", "'$1'");
            sql = Regex.Replace(sql, @"\b0x([0-9a-fA-F]*)", "X'$1'");
            sql = Regex.Replace(sql, @"\bCOUNTER\s*\(1,1\)", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            return sql;
        }
    }
}
