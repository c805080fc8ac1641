// Stand-in for a Microsoft SQL Server reached through OLE DB (provider SQLNCLI), a server that
// cannot be had here. Each server name is one SQLite file in the folder named by the
// FIRE_SQLSERVER_DIR environment setting (else "SQL Server" in the local application data
// folder). Its databases, schemas and tables are kept in catalog tables of that file, a
// [database].[schema].[table] name becomes one table name (a [schema].[table] name is in the
// database in use; before any USE, the login's default one, here nameless), and the T-SQL that
// F.I.R.E. sends is translated. Logins are not checked.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal class SqlServerStandIn
    {
        private const RegexOptions Ignore = RegexOptions.IgnoreCase;
        private static readonly Regex ThreePartName = new Regex(@"\[([^\]]+)\]\.\[([^\]]+)\]\.\[([^\]]+)\]");
        private static readonly Regex TwoPartName = new Regex(@"\[([^\]]+)\]\.\[([^\]]+)\]");
        private readonly SqliteConnection connection;
        private string database = string.Empty;

        internal SqlServerStandIn(SqliteConnection connection)
        {
            this.connection = connection;
        }

        internal static bool IsServer(string connectionString)
        {
            return Regex.IsMatch(connectionString, @"Provider\s*=\s*SQLNCLI", Ignore);
        }

        /// <summary>
        /// The file that stands for the server the connection string names.
        /// </summary>
        internal static string DataSource(string connectionString)
        {
            string server = Regex.Match(connectionString, @"(?:^|;)\s*server\s*=\s*([^;]*)", Ignore).Groups[1].Value.Trim();
            string folder = Environment.GetEnvironmentVariable("FIRE_SQLSERVER_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SQL Server");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, server + ".sqlite");
        }

        /// <summary>
        /// Makes the catalog tables of a new server file.
        /// </summary>
        internal void Opened()
        {
            Run("CREATE TABLE IF NOT EXISTS sys_databases (name TEXT PRIMARY KEY);" +
                "CREATE TABLE IF NOT EXISTS sys_schemas (db TEXT, name TEXT, PRIMARY KEY (db, name));" +
                "CREATE TABLE IF NOT EXISTS sys_tables (db TEXT, name TEXT)");
        }

        private void Run(string sql)
        {
            using (SqliteCommand c = connection.CreateCommand())
            {
                c.CommandText = sql;
                c.ExecuteNonQuery();
            }
        }

        private static string Quote(string text)
        {
            return "'" + text.Replace("'", "''") + "'";
        }

        /// <summary>
        /// The SQLite form of one T-SQL statement.
        /// </summary>
        internal string Translate(string sql)
        {
            Match m = Regex.Match(sql, @"^\s*CREATE\s+DATABASE\s+\[([^\]]+)\]\s*;?\s*$", Ignore);
            if (m.Success)
                return "INSERT INTO sys_databases (name) VALUES (" + Quote(m.Groups[1].Value) + ")";

            m = Regex.Match(sql, @"^\s*USE\s+\[([^\]]+)\]\s*;?\s*$", Ignore);
            if (m.Success)
            {
                using (SqliteCommand c = connection.CreateCommand())
                {
                    c.CommandText = "SELECT COUNT(*) FROM sys_databases WHERE name = " + Quote(m.Groups[1].Value);
                    if (Convert.ToInt32(c.ExecuteScalar()) == 0)
                        throw new OleDbException("Database '" + m.Groups[1].Value + "' does not exist.", null);
                }
                database = m.Groups[1].Value;
                return "SELECT 1";
            }

            m = Regex.Match(sql, @"^\s*CREATE\s+SCHEMA\s+\[?(\w+)\]?\s*;?\s*$", Ignore);
            if (m.Success)
                return "INSERT INTO sys_schemas (db, name) VALUES (" + Quote(database) + ", " + Quote(m.Groups[1].Value) + ")";

            string result = TwoPartName.Replace(ThreePartName.Replace(sql, "[$1.$2.$3]"), n => "[" + database + "." + n.Groups[1].Value + "." + n.Groups[2].Value + "]");
            m = Regex.Match(result, @"^\s*CREATE\s+TABLE\s+\[([^\]]*)\.(\w+)\.([^\].]+)\]", Ignore);
            if (m.Success)
                result += "; INSERT INTO sys_tables (db, name) VALUES (" + Quote(m.Groups[1].Value) + ", " + Quote(m.Groups[3].Value) + ")";
            result = Regex.Replace(result, @"\bbigint\s+IDENTITY\s*\(1,1\)", "INTEGER PRIMARY KEY AUTOINCREMENT", Ignore);
            result = result.Replace("sys.databases", "sys_databases")
                           .Replace("sys.schemas", "(SELECT name FROM sys_schemas WHERE db = " + Quote(database) + ")")
                           .Replace("sys.tables", "(SELECT name FROM sys_tables WHERE db = " + Quote(database) + ")");
            return Dates(result);
        }

        /// <summary>
        /// In an INSERT of literal values, turns the 'yyyyMMdd' dates of date columns into
        /// 'yyyy-MM-dd', the form the engine keeps dates in.
        /// </summary>
        private string Dates(string sql)
        {
            Match insert = Regex.Match(sql, @"^\s*INSERT\s+INTO\s+\[([^\]]+)\]\s*\(([^)]*)\)\s*VALUES\s*\((.*)\)\s*$", Ignore | RegexOptions.Singleline);
            if (!insert.Success)
                return sql;

            HashSet<string> dateColumns = new HashSet<string>();
            using (SqliteCommand c = connection.CreateCommand())
            {
                c.CommandText = "PRAGMA table_info(" + Quote(insert.Groups[1].Value) + ")";
                using (SqliteDataReader r = c.ExecuteReader())
                {
                    while (r.Read())
                    {
                        if (r.GetString(2).ToLower().Contains("date"))
                            dateColumns.Add(r.GetString(1));
                    }
                }
            }

            string[] columns = insert.Groups[2].Value.Split(',').Select(n => n.Trim().Trim('[', ']')).ToArray();
            List<string> values = SplitValues(insert.Groups[3].Value);
            if (values.Count != columns.Length)
                return sql;
            for (int i = 0; i < columns.Length; i++)
            {
                if (dateColumns.Contains(columns[i]) && Regex.IsMatch(values[i], @"^'\d{8}'$"))
                    values[i] = "'" + values[i].Substring(1, 4) + "-" + values[i].Substring(5, 2) + "-" + values[i].Substring(7, 2) + "'";
            }
            return string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", insert.Groups[1].Value, insert.Groups[2].Value, string.Join(",", values));
        }

        /// <summary>
        /// The values of a VALUES list; commas inside quoted text do not part them.
        /// </summary>
        private static List<string> SplitValues(string text)
        {
            List<string> values = new List<string>();
            bool quoted = false;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\'')
                    quoted = !quoted;
                else if (text[i] == ',' && !quoted)
                {
                    values.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            values.Add(text.Substring(start).Trim());
            return values;
        }
    }
}
