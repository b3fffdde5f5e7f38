// Stands in for SQL Server Management Objects (Microsoft.SqlServer.Management.Common / .Smo, the
// members this project calls) over the instances of the stand-in's store. The server's
// information type is named ServerInformation (SMO: Information), so that it does not clash with
// Zentavio.SQL.Information where both namespaces are used.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Microsoft.Data.SqlClient;
using Microsoft.SqlServer.Management.Smo;
using SqlServerStandIn;

namespace Microsoft.SqlServer.Management.Common
{
    public class SqlConnectionInfo
    {
        public SqlConnectionInfo(string serverName)
        {
            ServerName = serverName;
            UseIntegratedSecurity = true;
        }

        public SqlConnectionInfo(string serverName, string userName, string password)
        {
            ServerName = serverName;
            UserName = userName;
            Password = password;
        }

        public string ServerName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool UseIntegratedSecurity { get; set; }

        public string ConnectionString
        {
            get
            {
                var builder = new SqlConnectionStringBuilder { DataSource = ServerName, InitialCatalog = "master" };
                if (UseIntegratedSecurity)
                    builder.IntegratedSecurity = true;
                else
                {
                    builder.UserID = UserName ?? "";
                    builder.Password = Password ?? "";
                }
                return builder.ConnectionString;
            }
        }
    }

    public class ServerVersion
    {
        internal ServerVersion(Version version)
        {
            Major = version.Major;
            Minor = version.Minor;
            BuildNumber = version.Build;
        }

        public int Major { get; private set; }
        public int Minor { get; private set; }
        public int BuildNumber { get; private set; }
    }

    /// <summary>Thrown when a connection cannot be made; the inner exception is the SqlException.</summary>
    public class ConnectionFailureException : Exception
    {
        public ConnectionFailureException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class ServerConnection
    {
        private readonly SqlConnection connection;

        public ServerConnection(SqlConnectionInfo connectionInfo)
        {
            connection = new SqlConnection(connectionInfo.ConnectionString);
        }

        public ServerConnection(SqlConnection sqlConnection)
        {
            connection = sqlConnection;
        }

        /// <summary>
        /// In this stub these three flags are only stored and never reach the SqlConnection. In
        /// SMO, encryption and certificate trust shape the connection that is opened.
        /// </summary>
        public bool TrustServerCertificate { get; set; }
        public bool NonPooledConnection { get; set; }
        public bool EncryptConnection { get; set; }
        public SqlConnection SqlConnectionObject { get { return connection; } }
        public bool IsOpen { get { return connection.State == ConnectionState.Open; } }
        public string ServerInstance { get { return connection.DataSource; } }

        public ServerVersion ServerVersion { get { return new ServerVersion(Version.Parse(Instance.Version)); } }

        /// <summary>The connected instance's settings; connects first, as SMO does on first use.</summary>
        internal InstanceSettings Instance
        {
            get
            {
                Connect();
                return connection.Instance;
            }
        }

        public void Connect()
        {
            if (IsOpen)
                return;
            try
            {
                connection.Open();
            }
            catch (SqlException e)
            {
                throw new ConnectionFailureException("Failed to connect to server " + ServerInstance + ".", e);
            }
        }

        public void Disconnect()
        {
            connection.Close();
        }

        public object ExecuteScalar(string sqlCommand)
        {
            Connect();
            using (var command = new SqlCommand(sqlCommand, connection))
                return command.ExecuteScalar();
        }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    using Microsoft.SqlServer.Management.Common;

    public enum ServerLoginMode
    {
        Normal = 0,
        Integrated = 1,
        Mixed = 2,
        Unknown = 9
    }

    public class Server
    {
        private Settings settings;

        /// <summary>The default instance of this machine.</summary>
        public Server() : this(new ServerConnection(new SqlConnectionInfo("(local)"))) { }

        public Server(ServerConnection serverConnection)
        {
            ConnectionContext = serverConnection;
        }

        public ServerConnection ConnectionContext { get; private set; }
        public ServerInformation Information { get { return new ServerInformation(ConnectionContext.Instance); } }
        /// <summary>
        /// A new collection is built from the store on every read, so a database created meanwhile
        /// shows up at once. SMO keeps its Databases collection until Refresh is called.
        /// </summary>
        public DatabaseCollection Databases { get { return new DatabaseCollection(Engine.DatabaseNames(ConnectionContext.Instance)); } }

        public Settings Settings
        {
            get
            {
                if (settings == null)
                {
                    InstanceSettings instance = ConnectionContext.Instance;
                    settings = new Settings { LoginMode = instance.LoginMode, DefaultFile = instance.DefaultFile };
                }
                return settings;
            }
        }

        /// <summary>Writes the changed settings to the instance (the login mode applies at once).</summary>
        public void Alter()
        {
            if (settings == null)
                return;
            InstanceSettings instance = InstanceSettings.Load(ConnectionContext.Instance.Folder);
            // The saved mode is checked by the next SqlConnection.Open, with no restart. SQL
            // Server only uses a changed authentication mode after its service restarts.
            instance.LoginMode = settings.LoginMode;
            instance.DefaultFile = settings.DefaultFile ?? "";
            instance.Save();
        }
    }

    public class ServerInformation
    {
        private readonly InstanceSettings instance;

        internal ServerInformation(InstanceSettings instance)
        {
            this.instance = instance;
        }

        public Version Version { get { return Version.Parse(instance.Version); } }
        public string Edition { get { return instance.Edition; } }
        public string Language { get { return CultureInfo.GetCultureInfo(instance.Language).EnglishName; } }
        public string NetName { get { return instance.Host; } }
    }

    public class Settings
    {
        public ServerLoginMode LoginMode { get; set; }
        public string DefaultFile { get; set; }
    }

    public class Database
    {
        public string Name { get; internal set; }
    }

    public class DatabaseCollection : IEnumerable
    {
        private readonly List<Database> items;

        internal DatabaseCollection(IEnumerable<string> names)
        {
            items = names.Select(n => new Database { Name = n }).ToList();
        }

        public int Count { get { return items.Count; } }
        public Database this[string name] { get { return items.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase)); } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public static class SmoApplication
    {
        /// <summary>The running instances of the store (localOnly: of this machine).</summary>
        public static DataTable EnumAvailableSqlServers(bool localOnly)
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Server", typeof(string));
            table.Columns.Add("Instance", typeof(string));
            table.Columns.Add("IsClustered", typeof(bool));
            table.Columns.Add("Version", typeof(string));
            table.Columns.Add("IsLocal", typeof(bool));
            // IsClustered is always false in this stub, and only instances in the store are
            // listed. The real enumeration reports clustered instances as such.
            foreach (InstanceSettings i in InstanceSettings.All().Where(i => i.Running && (!localOnly || i.IsLocal)))
                table.Rows.Add(i.ServerName, i.Host, i.IsDefault ? "" : i.Name, false, i.Version, i.IsLocal);
            return table;
        }
    }
}
