// Stands in for Microsoft.Data.SqlClient (the members this project calls): connections to the
// instances of the stand-in's store (SqlServerStandIn.InstanceSettings), commands run by its Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using SqlServerStandIn;

namespace Microsoft.Data.SqlClient
{
    /// <summary>A server error; ErrorCode is SqlClient's HRESULT, Number the server's error number.</summary>
    public sealed class SqlException : DbException
    {
        internal SqlException(int number, string message) : base(message, -2146232060)
        {
            Number = number;
        }

        public int Number { get; private set; }
    }

    public sealed class SqlConnectionStringBuilder : DbConnectionStringBuilder
    {
        public SqlConnectionStringBuilder() { }

        public SqlConnectionStringBuilder(string connectionString)
        {
            // Keywords are parsed by the base DbConnectionStringBuilder, which accepts any name.
            // SqlClient's builder throws ArgumentException for a keyword it does not support.
            ConnectionString = connectionString;
        }

        public string DataSource { get { return Get("Data Source", "Server", "Address", "Addr"); } set { this["Data Source"] = value; } }
        public string UserID { get { return Get("User ID", "UID", "User"); } set { this["User ID"] = value; } }
        public string Password { get { return Get("Password", "PWD"); } set { this["Password"] = value; } }
        public string InitialCatalog { get { return Get("Initial Catalog", "Database"); } set { this["Initial Catalog"] = value; } }

        public bool IntegratedSecurity
        {
            get { return new[] { "true", "yes", "sspi" }.Contains(Get("Integrated Security", "Trusted_Connection").ToLowerInvariant()); }
            set { this["Integrated Security"] = value; }
        }

        private string Get(params string[] keys)
        {
            object value;
            foreach (string key in keys)
                if (TryGetValue(key, out value))
                    return Convert.ToString(value);
            return "";
        }
    }

    public sealed class SqlConnection : IDisposable
    {
        public SqlConnection() : this("") { }

        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
            State = ConnectionState.Closed;
        }

        public string ConnectionString { get; set; }
        public ConnectionState State { get; private set; }
        public string DataSource { get { return new SqlConnectionStringBuilder(ConnectionString).DataSource; } }

        private string database;

        public string Database
        {
            get { return database ?? new SqlConnectionStringBuilder(ConnectionString).InitialCatalog; }
            internal set { database = value; }
        }

        internal InstanceSettings Instance { get; private set; }

        /// <summary>
        /// Connects to the instance: it must be in the store and running; a SQL login needs a
        /// login with that password and the instance not in Integrated mode; the initial catalog
        /// (default master) must exist.
        /// </summary>
        public void Open()
        {
            if (State == ConnectionState.Open)
                throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            var builder = new SqlConnectionStringBuilder(ConnectionString);
            InstanceSettings instance = InstanceSettings.Find(builder.DataSource);
            if (instance == null || !instance.Running)
                throw Engine.Error(instance == null ? -1 : 2, "A network-related or instance-specific error occurred while establishing a connection to SQL Server. " +
                    "The server was not found or was not accessible. Verify that the instance name is correct and that SQL Server is configured to allow remote connections. " +
                    "(provider: SQL Network Interfaces, error: {0})", instance == null ? "26 - Error Locating Server/Instance Specified" : "40 - Could not open a connection to SQL Server");
            // With integrated security, no login check is made here and any caller gets in. A real
            // server still refuses a Windows user that has no login.
            if (!builder.IntegratedSecurity)
            {
                var login = instance.Logins.FirstOrDefault(l => string.Equals(l.Name, builder.UserID, StringComparison.OrdinalIgnoreCase) && l.Password != null);
                if (instance.LoginMode == Microsoft.SqlServer.Management.Smo.ServerLoginMode.Integrated || login == null || login.Password != builder.Password)
                    throw Engine.Error(18456, "Login failed for user '{0}'.", builder.UserID);
            }
            string catalog = builder.InitialCatalog.Length > 0 ? builder.InitialCatalog : "master";
            database = Engine.FindDatabase(instance, catalog, 4060, "Cannot open database \"{0}\" requested by the login. The login failed.")[0];
            Instance = instance;
            State = ConnectionState.Open;
        }

        public void ChangeDatabase(string databaseName)
        {
            database = Engine.FindDatabase(Instance, databaseName, 911, "Database '{0}' does not exist. Make sure that the name is entered correctly.")[0];
        }

        public void Close()
        {
            State = ConnectionState.Closed;
            database = null;
        }

        public void Dispose()
        {
            Close();
        }
    }

    public sealed class SqlParameter
    {
        public SqlParameter() { }

        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public sealed class SqlParameterCollection : IEnumerable<SqlParameter>
    {
        private readonly List<SqlParameter> items = new List<SqlParameter>();

        public int Count { get { return items.Count; } }

        public SqlParameter this[string parameterName]
        {
            get
            {
                SqlParameter p = items.FirstOrDefault(i => string.Equals(i.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
                if (p == null)
                    throw new IndexOutOfRangeException("An SqlParameter with ParameterName '" + parameterName + "' is not contained by this SqlParameterCollection.");
                return p;
            }
        }

        public SqlParameter Add(SqlParameter value)
        {
            items.Add(value);
            return value;
        }

        public SqlParameter AddWithValue(string parameterName, object value)
        {
            return Add(new SqlParameter(parameterName, value));
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator<SqlParameter> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class SqlCommand : IDisposable
    {
        public SqlCommand() : this(null, null) { }
        public SqlCommand(string cmdText) : this(cmdText, null) { }

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
            CommandType = CommandType.Text;
            // The timeout is only stored and is never passed to Engine.Execute, so no command is
            // cut off here. SqlClient aborts a command after this many seconds.
            CommandTimeout = 30;
            Parameters = new SqlParameterCollection();
        }

        public string CommandText { get; set; }
        public CommandType CommandType { get; set; }
        public int CommandTimeout { get; set; }
        public SqlConnection Connection { get; set; }
        public SqlParameterCollection Parameters { get; private set; }

        public SqlDataReader ExecuteReader()
        {
            int affected;
            // Every result set is built before the reader is returned, so an error in a later
            // statement throws here. With SqlClient, such an error can surface later, from Read or
            // NextResult.
            List<DataTable> tables = Run("ExecuteReader", out affected);
            return new SqlDataReader(tables, affected);
        }

        public int ExecuteNonQuery()
        {
            int affected;
            Run("ExecuteNonQuery", out affected);
            return affected;
        }

        public object ExecuteScalar()
        {
            int affected;
            List<DataTable> tables = Run("ExecuteScalar", out affected);
            return tables.Count > 0 && tables[0].Rows.Count > 0 ? tables[0].Rows[0][0] : null;
        }

        public void Dispose() { }

        private List<DataTable> Run(string method, out int affected)
        {
            if (Connection == null || Connection.State != ConnectionState.Open)
                throw new InvalidOperationException(method + " requires an open and available Connection. The connection's current state is closed.");
            return Engine.Execute(Connection, CommandText ?? "", CommandType, Parameters, out affected);
        }
    }

    /// <summary>Reads the result sets of a command, all read when it ran.</summary>
    public sealed class SqlDataReader : DbDataReader
    {
        private readonly List<DataTable> tables;
        private int table;
        private int row = -1;
        private bool closed;

        internal SqlDataReader(List<DataTable> tables, int affected)
        {
            this.tables = tables;
            RecordsAffected = affected;
        }

        private DataTable Current { get { return table < tables.Count ? tables[table] : new DataTable(); } }

        public override int Depth { get { return 0; } }
        public override int FieldCount { get { return Current.Columns.Count; } }
        public override bool HasRows { get { return Current.Rows.Count > 0; } }
        public override bool IsClosed { get { return closed; } }
        public override int RecordsAffected { get; }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override bool Read() { return ++row < Current.Rows.Count; }

        public override bool NextResult()
        {
            row = -1;
            return ++table < tables.Count;
        }

        /// <summary>
        /// Close only sets the flag, so Read, NextResult and the getters keep working afterwards.
        /// SqlClient throws InvalidOperationException on a closed reader.
        /// </summary>
        public override void Close() { closed = true; }
        public override DataTable GetSchemaTable() { throw new NotSupportedException(); }
        public override string GetName(int ordinal) { return Current.Columns[ordinal].Caption; }

        public override int GetOrdinal(string name)
        {
            for (int i = 0; i < FieldCount; i++)
                if (string.Equals(GetName(i), name, StringComparison.OrdinalIgnoreCase))
                    return i;
            throw new IndexOutOfRangeException(name);
        }

        /// <summary>
        /// Before the first Read, row is -1, and Rows[-1] throws IndexOutOfRangeException.
        /// SqlClient throws InvalidOperationException when no row is current.
        /// </summary>
        public override object GetValue(int ordinal) { return Current.Rows[row][ordinal]; }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            Array.Copy(Current.Rows[row].ItemArray, values, n);
            return n;
        }

        public override bool IsDBNull(int ordinal) { return GetValue(ordinal) is DBNull; }
        /// <summary>
        /// The type comes from the value itself, and from the column only on DBNull.
        /// GetDataTypeName then gives a .NET name such as Int32, where SqlClient gives the server's
        /// type name.
        /// </summary>
        public override Type GetFieldType(int ordinal) { return IsDBNull(ordinal) ? Current.Columns[ordinal].DataType : GetValue(ordinal).GetType(); }
        public override string GetDataTypeName(int ordinal) { return GetFieldType(ordinal).Name; }
        /// <summary>
        /// Like the getters below, this converts with Convert, so a string "1" read by GetInt32
        /// succeeds. SqlClient throws InvalidCastException unless the column already has that type.
        /// </summary>
        public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
        public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
        public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
        public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal)); }
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
        public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
        public override Guid GetGuid(int ordinal) { object v = GetValue(ordinal); return v is Guid ? (Guid)v : new Guid(v.ToString()); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
        public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal)); }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var data = (byte[])GetValue(ordinal);
            if (buffer == null)
                return data.Length;
            int n = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            Array.Copy(data, dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string data = GetString(ordinal);
            if (buffer == null)
                return data.Length;
            int n = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            data.CopyTo((int)dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
    }
}
