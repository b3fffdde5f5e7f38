// Stands in for the SQL Server database engine: runs a command of Microsoft.Data.SqlClient on an
// instance of the store. Server-level statements (CREATE / DROP / ALTER DATABASE, CREATE LOGIN,
// sp_addlinkedserver, sp_addlinkedsrvlogin, xp_fixeddrives, xp_subdirs, leading USE, a leading IF NOT EXISTS on
// sys.server_principals or sys.servers answered from the logins and linked servers) are done here; every other batch
// runs in the current database's SQLite file, with [db].[dbo]. and [dbo]. qualifiers dropped (a
// database other than the current one is attached under its name).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.SqlClient;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal static class Engine
    {
        private const RegexOptions Opts = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private const string Name = @"(?<n>\[(?:[^\]]|\]\])+\]|""[^""]+""|[^\s;,()]+)";
        private static readonly Regex Use = new Regex(@"^\s*USE\s+" + Name + @"\s*;?", Opts);
        private static readonly Regex CreateDb = new Regex(@"^\s*CREATE\s+DATABASE\s+" + Name, Opts);
        private static readonly Regex DropDb = new Regex(@"^\s*DROP\s+DATABASE\s+" + Name, Opts);
        private static readonly Regex AlterDb = new Regex(@"^\s*ALTER\s+DATABASE\s+" + Name + @"\s+(?<o>.*?)[\s;]*$", Opts);
        private static readonly Regex CreateLogin = new Regex(@"^\s*CREATE\s+LOGIN\s+" + Name + @"\s+(?:WITH\s+PASSWORD\s*=\s*N?'(?<p>(?:[^']|'')*)'|FROM\s+WINDOWS)", Opts);
        private static readonly Regex Exec = new Regex(@"^\s*(?:EXEC(?:UTE)?\s+)?(?:(?:\[?master\]?\.)?\[?dbo\]?\.)?(?<p>xp_fixeddrives|xp_subdirs|sp_addlinkedserver|sp_addlinkedsrvlogin)\b(?<a>.*)$", Opts);
        private static readonly Regex Arg = new Regex(@"\G\s*(?:@(?<k>\w+)\s*=\s*)?(?:N?'(?<s>(?:[^']|'')*)'|(?<v>@\w+)|(?<w>[^,\s;]+))\s*[,;]?", Opts);
        private static readonly Regex IfNotExists = new Regex(@"^\s*IF\s+NOT\s+EXISTS\s*\(\s*SELECT\s+\*\s+FROM\s+sys\.(?<v>server_principals|servers)\s+WHERE\s+name\s*=\s*N?'(?<n>(?:[^']|'')*)'\s*\)", Opts);
        private static readonly Regex FileName = new Regex(@"FILENAME\s*=\s*N?'(?<f>(?:[^']|'')*)'", Opts);
        // A string literal (kept), db.dbo. / db.. / dbo. before a name (dropped or made "db".).
        private static readonly Regex Qualifier = new Regex(@"'(?:[^']|'')*'|(?<![\w\]\.])(?:(?<db>\[(?:[^\]]|\]\])+\]|[A-Za-z_]\w*)\s*\.\s*(?:\[dbo\]|dbo)?|\[dbo\]|dbo)\s*\.(?=\s*[\[\w""])", Opts);

        internal static SqlException Error(int number, string format, params object[] args)
        {
            return new SqlException(number, string.Format(format, args));
        }

        internal static List<DataTable> Execute(SqlConnection connection, string text, CommandType type, SqlParameterCollection parameters, out int affected)
        {
            affected = -1;
            InstanceSettings instance = connection.Instance;
            if (type == CommandType.StoredProcedure)
            {
                var args = parameters.Select(p => new KeyValuePair<string, object>(p.ParameterName.TrimStart('@'), p.Value)).ToList();
                return Procedure(instance, text.Trim(), args);
            }
            Match m;
            while ((m = Use.Match(text)).Success)
            {
                connection.Database = FindDatabase(instance, Unquote(m.Groups["n"].Value), 911, "Database '{0}' does not exist. Make sure that the name is entered correctly.")[0];
                text = text.Substring(m.Length);
            }
            // Only this one IF NOT EXISTS form is understood. When the name is already there, the
            // whole rest of the batch is skipped, whereas in SQL Server an IF without BEGIN...END
            // governs just the next statement.
            if ((m = IfNotExists.Match(text)).Success)
            {
                InstanceSettings settings = InstanceSettings.Load(instance.Folder);
                IEnumerable<string> names = string.Equals(m.Groups["v"].Value, "servers", StringComparison.OrdinalIgnoreCase)
                    ? settings.LinkedServers.Select(l => l.Name) : settings.Logins.Select(l => l.Name);
                text = names.Contains(m.Groups["n"].Value.Replace("''", "'"), StringComparer.OrdinalIgnoreCase) ? "" : text.Substring(m.Length);
            }
            var tables = new List<DataTable>();
            if (text.Trim().Length == 0)
                return tables;
            // Each server-level branch below acts on the first statement only and ignores whatever
            // follows it in the batch, while SQL Server runs every statement of a batch.
            if ((m = CreateDb.Match(text)).Success)
                CreateDatabase(instance, Unquote(m.Groups["n"].Value), FileName.Matches(text).Cast<Match>().Select(f => f.Groups["f"].Value.Replace("''", "'")).ToList());
            else if ((m = DropDb.Match(text)).Success)
            {
                string[] db = FindDatabase(instance, Unquote(m.Groups["n"].Value), 3701, "Cannot drop the database '{0}', because it does not exist or you do not have permission.");
                foreach (string file in new[] { db[1], db[2] }.Where(f => !string.IsNullOrEmpty(f)).Select(instance.MapPath))
                    if (file != null && File.Exists(file))
                        File.Delete(file);
                RunSqlite(instance.MasterFile, "DELETE FROM sysdatabases WHERE name = @n", new Dictionary<string, object> { { "@n", db[0] } });
            }
            else if ((m = AlterDb.Match(text)).Success)
            {
                string[] db = FindDatabase(instance, Unquote(m.Groups["n"].Value), 5011, "User does not have permission to alter database '{0}', the database does not exist, or the database is not in a state that allows access checks.");
                // ALTER DATABASE only appends its option text, one per line, to the catalog's
                // options column; nothing is checked or applied, unlike SQL Server.
                RunSqlite(instance.MasterFile, "UPDATE sysdatabases SET options = ltrim(ifnull(options, '') || char(10) || @o, char(10)) WHERE name = @n",
                    new Dictionary<string, object> { { "@n", db[0] }, { "@o", m.Groups["o"].Value } });
            }
            else if ((m = CreateLogin.Match(text)).Success)
            {
                string login = Unquote(m.Groups["n"].Value);
                InstanceSettings current = InstanceSettings.Load(instance.Folder);
                if (current.Logins.Any(l => string.Equals(l.Name, login, StringComparison.OrdinalIgnoreCase)))
                    throw Error(15025, "The server principal '{0}' already exists.", login);
                // Any options after the password clause are ignored, and the password is kept as
                // given in instance.xml rather than hashed as SQL Server does.
                current.Logins.Add(new InstanceSettings.Login { Name = login, Password = m.Groups["p"].Success ? m.Groups["p"].Value.Replace("''", "'") : null });
                current.Save();
            }
            else if ((m = Exec.Match(text)).Success)
            {
                var args = new List<KeyValuePair<string, object>>();
                for (Match a = Arg.Match(m.Groups["a"].Value); a.Success && a.Length > 0; a = a.NextMatch())
                {
                    object value = a.Groups["s"].Success ? a.Groups["s"].Value.Replace("''", "'")
                        : a.Groups["v"].Success ? parameters[a.Groups["v"].Value].Value
                        : string.Equals(a.Groups["w"].Value, "NULL", StringComparison.OrdinalIgnoreCase) ? null : a.Groups["w"].Value;
                    args.Add(new KeyValuePair<string, object>(a.Groups["k"].Success ? a.Groups["k"].Value : null, value));
                }
                return Procedure(instance, m.Groups["p"].Value, args);
            }
            else
            {
                string current = connection.Database;
                var attach = new Dictionary<string, object>();
                string sql = Qualifier.Replace(text, q =>
                {
                    if (q.Value.StartsWith("'"))
                        return q.Value;
                    string db = q.Groups["db"].Success ? Unquote(q.Groups["db"].Value) : current;
                    if (string.Equals(db, current, StringComparison.OrdinalIgnoreCase))
                        return "";
                    attach[db.ToLowerInvariant()] = DatabaseFile(instance, db);
                    return "\"" + db.ToLowerInvariant() + "\".";
                });
                // Any other batch runs as SQLite SQL, so T-SQL syntax that SQLite lacks fails
                // here, unlike on SQL Server.
                tables = RunSqlite(DatabaseFile(instance, current), sql, parameters.ToDictionary(p => p.ParameterName, p => p.Value), attach, out affected);
            }
            return tables;
        }

        private static List<DataTable> Procedure(InstanceSettings instance, string name, List<KeyValuePair<string, object>> args)
        {
            Func<int, string, string> arg = (i, key) =>
            {
                int k = args.FindIndex(a => string.Equals(a.Key, key, StringComparison.OrdinalIgnoreCase));
                object v = k >= 0 ? args[k].Value : i < args.Count && args[i].Key == null ? args[i].Value : null;
                return v == null || v is DBNull ? null : v.ToString();
            };
            var table = new DataTable();
            switch (name.ToLowerInvariant())
            {
                case "xp_fixeddrives":
                    table.Columns.Add("drive", typeof(string));
                    table.Columns.Add("MB free", typeof(int));
                    foreach (var drive in instance.Drives.OrderBy(d => d.Letter, StringComparer.OrdinalIgnoreCase))
                        table.Rows.Add(drive.Letter.ToUpperInvariant(), FreeMegabytes(drive.Path));
                    break;
                case "xp_subdirs":
                    string path = arg(0, "path") ?? "";
                    string folder = instance.MapPath(path);
                    if (folder == null || !Directory.Exists(folder))
                        throw Error(0, "xp_subdirs could not access '{0}\\*.*': FindFirstFile() returned error 3, 'The system cannot find the path specified.'", path.TrimEnd('\\'));
                    table.Columns.Add("subdirectory", typeof(string));
                    foreach (string sub in Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(s => s, StringComparer.OrdinalIgnoreCase))
                        table.Rows.Add(sub);
                    break;
                case "sp_addlinkedserver":
                    string server = arg(0, "server");
                    InstanceSettings current = InstanceSettings.Load(instance.Folder);
                    if (current.LinkedServers.Any(l => string.Equals(l.Name, server, StringComparison.OrdinalIgnoreCase)))
                        throw Error(15028, "The server '{0}' already exists.", server);
                    // The @location (4) and @provstr (5) arguments are accepted by position or
                    // name but not kept.
                    current.LinkedServers.Add(new InstanceSettings.LinkedServer { Name = server, Product = arg(1, "srvproduct"), Provider = arg(2, "provider"), DataSource = arg(3, "datasrc"), Catalog = arg(6, "catalog") });
                    current.Save();
                    return new List<DataTable>();
                case "sp_addlinkedsrvlogin":
                    string remote = arg(0, "rmtsrvname");
                    InstanceSettings owner = InstanceSettings.Load(instance.Folder);
                    InstanceSettings.LinkedServer linked = owner.LinkedServers.FirstOrDefault(l => string.Equals(l.Name, remote, StringComparison.OrdinalIgnoreCase));
                    if (linked == null)
                        throw Error(15015, "The server '{0}' does not exist. Use sp_helpserver to show available servers.", remote);
                    // @locallogin is ignored: the stub keeps one remote login per linked server,
                    // while SQL Server keeps a mapping per local login. A missing @useself counts
                    // as TRUE, as in SQL Server.
                    bool useSelf = !string.Equals(arg(1, "useself"), "false", StringComparison.OrdinalIgnoreCase);
                    linked.RemoteUser = useSelf ? null : arg(3, "rmtuser");
                    linked.RemotePassword = useSelf ? null : arg(4, "rmtpassword");
                    owner.Save();
                    return new List<DataTable>();
                default:
                    throw Error(2812, "Could not find stored procedure '{0}'.", name);
            }
            return new List<DataTable> { table };
        }

        private static void CreateDatabase(InstanceSettings instance, string name, List<string> files)
        {
            if (DatabaseNames(instance).Contains(name, StringComparer.OrdinalIgnoreCase))
                throw Error(1801, "Database '{0}' already exists. Choose a different database name.", name);
            // With a single FILENAME given, the stub drops it and puts both files in the default
            // folder, whereas SQL Server uses the given primary file and adds only a default log;
            // files past the first two are ignored.
            if (files.Count < 2)
            {
                string folder = string.IsNullOrEmpty(instance.DefaultFile) ? Path.GetDirectoryName(instance.MasterFile) : instance.DefaultFile;
                files = new List<string> { Path.Combine(folder, name + ".mdf"), Path.Combine(folder, name + "_log.ldf") };
            }
            var mapped = files.Take(2).Select(instance.MapPath).ToList();
            for (int i = 0; i < 2; i++)
            {
                if (mapped[i] == null || !Directory.Exists(Path.GetDirectoryName(mapped[i])))
                    throw Error(5133, "Directory lookup for the file \"{0}\" failed with the operating system error 3(The system cannot find the path specified.).", files[i]);
                if (File.Exists(mapped[i]))
                    throw Error(5170, "Cannot create file '{0}' because it already exists. Change the file path or the file name, and retry the operation.", files[i]);
            }
            SqliteConnection.CreateFile(mapped[0]);
            File.WriteAllBytes(mapped[1], new byte[0]);
            RunSqlite(instance.MasterFile, "INSERT INTO sysdatabases (name, filename, logfile, options) VALUES (@n, @f, @l, '')",
                new Dictionary<string, object> { { "@n", name }, { "@f", files[0] }, { "@l", files[1] } });
        }

        internal static List<string> DatabaseNames(InstanceSettings instance)
        {
            return RunSqlite(instance.MasterFile, "SELECT name FROM sysdatabases ORDER BY rowid", null)[0].Rows.Cast<DataRow>().Select(r => (string)r[0]).ToList();
        }

        /// <summary>The catalog row (name, filename, logfile) of a database, or the error given.</summary>
        internal static string[] FindDatabase(InstanceSettings instance, string name, int number, string message)
        {
            DataTable t = RunSqlite(instance.MasterFile, "SELECT name, filename, logfile FROM sysdatabases WHERE lower(name) = lower(@n)", new Dictionary<string, object> { { "@n", name } })[0];
            if (t.Rows.Count == 0)
                throw Error(number, message, name);
            return t.Rows[0].ItemArray.Select(v => v as string).ToArray();
        }

        private static string DatabaseFile(InstanceSettings instance, string name)
        {
            return instance.MapPath(FindDatabase(instance, name, 911, "Database '{0}' does not exist. Make sure that the name is entered correctly.")[1]);
        }

        private static int FreeMegabytes(string folder)
        {
            string full = Path.GetFullPath(folder).TrimEnd('/') + "/";
            DriveInfo drive = DriveInfo.GetDrives().Where(d => full.StartsWith(d.RootDirectory.FullName.TrimEnd('/') + "/"))
                .OrderByDescending(d => d.RootDirectory.FullName.Length).First();
            // Free space is that of the host file system holding the drive's mapped folder, so
            // drives mapped onto one file system all report the same figure.
            return (int)(drive.AvailableFreeSpace / (1024 * 1024));
        }

        private static string Unquote(string name)
        {
            if (name.StartsWith("["))
                return name.Substring(1, name.Length - 2).Replace("]]", "]");
            return name.Trim('"');
        }

        internal static List<DataTable> RunSqlite(string file, string sql, IDictionary<string, object> parameters)
        {
            int affected;
            return RunSqlite(file, sql, parameters, null, out affected);
        }

        private static List<DataTable> RunSqlite(string file, string sql, IDictionary<string, object> parameters, IDictionary<string, object> attach, out int affected)
        {
            var tables = new List<DataTable>();
            using (var connection = new SqliteConnection("Data Source=" + file + ";Version=3;FailIfMissing=True"))
            {
                try
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        foreach (var a in attach ?? new Dictionary<string, object>())
                        {
                            command.CommandText = "ATTACH DATABASE @file AS \"" + a.Key + "\"";
                            command.Parameters.Add(new SqliteParameter("@file", a.Value));
                            command.ExecuteNonQuery();
                            command.Parameters.Clear();
                        }
                        command.CommandText = sql;
                        foreach (var p in parameters ?? new Dictionary<string, object>())
                            command.Parameters.Add(new SqliteParameter(p.Key, p.Value ?? DBNull.Value));
                        using (var reader = command.ExecuteReader())
                        {
                            do
                            {
                                if (reader.FieldCount == 0)
                                    continue;
                                var table = new DataTable();
                                for (int i = 0; i < reader.FieldCount; i++)
                                    table.Columns.Add("Column" + i, typeof(object)).Caption = reader.GetName(i);
                                var values = new object[reader.FieldCount];
                                while (reader.Read())
                                {
                                    reader.GetValues(values);
                                    table.Rows.Add(values);
                                }
                                tables.Add(table);
                            } while (reader.NextResult());
                            affected = reader.RecordsAffected;
                        }
                    }
                }
                catch (SqliteException e)
                {
                    // SQLite errors surface as SqlException number 0 with SQLite's own text, not
                    // SQL Server's error numbers and messages.
                    throw Error(0, "{0}", e.Message);
                }
            }
            return tables;
        }
    }
}
