// Stands in for the SQL Server instances of a network: the instance store, a folder on this
// machine named by the environment variable ZENTAVIO_SQL_INSTANCES (default: <temp>/zentavio-sql-instances).
// Each instance has the folder <store>/<HOST>/<INSTANCE>/ (upper case; the default instance is
// MSSQLSERVER) holding instance.xml (this class, XML-serialized; other stand-ins read and write it
// through Load/Save) and master.mdf, the master catalog: a SQLite file with the table
// sysdatabases(name, filename, logfile, options), names compared case-insensitively. instance.xml:
//   <Instance>
//     <Host>VM</Host> <Name>SQLEXPRESS</Name> <Version>15.0.2000.5</Version>
//     <Edition>Express Edition (64-bit)</Edition> <Language>1033</Language> (an LCID)
//     <LoginMode>Mixed</LoginMode> (Normal | Integrated | Mixed) <DefaultFile /> (empty: master's folder)
//     <Running>true</Running> <ForceEncryption>false</ForceEncryption>
//     <Logins><Login Name="sa" Password="secret" /></Logins> (no Password: a Windows login)
//     <Protocols><Protocol Name="Sm" Enabled="true" /><Protocol Name="Np" Enabled="false" />
//                <Protocol Name="Tcp" Enabled="false" /><Protocol Name="Via" Enabled="false" /></Protocols>
//     <Drives><Drive Letter="C" Path="/srv/sql/c" /></Drives> (what xp_fixeddrives shows; X:\ paths map there)
//     <LinkedServers><LinkedServer Name="..." Product="..." Provider="..." DataSource="..." Catalog="..."
//                    RemoteUser="..." RemotePassword="..." /></LinkedServers> (remote login: sp_addlinkedsrvlogin)
//   </Instance>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.Win32;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    [XmlRoot("Instance")]
    public class InstanceSettings
    {
        public const string DefaultInstance = "MSSQLSERVER";

        public string Host;
        public string Name = DefaultInstance;
        public string Version = "15.0.2000.5";
        public string Edition = "Developer Edition (64-bit)";
        public int Language = 1033;
        public ServerLoginMode LoginMode = ServerLoginMode.Mixed;
        public string DefaultFile = "";
        public bool Running = true;
        public bool ForceEncryption;
        public List<Login> Logins = new List<Login>();
        public List<Protocol> Protocols = new List<Protocol>();
        public List<Drive> Drives = new List<Drive>();
        public List<LinkedServer> LinkedServers = new List<LinkedServer>();

        public class Login { [XmlAttribute] public string Name; [XmlAttribute] public string Password; }
        public class Protocol { [XmlAttribute] public string Name; [XmlAttribute] public bool Enabled; }
        public class Drive { [XmlAttribute] public string Letter; [XmlAttribute] public string Path; }
        public class LinkedServer { [XmlAttribute] public string Name, Product, Provider, DataSource, Catalog, RemoteUser, RemotePassword; }

        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(InstanceSettings));

        public static string StoreRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("ZENTAVIO_SQL_INSTANCES");
                return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "zentavio-sql-instances") : root;
            }
        }

        [XmlIgnore]
        public string Folder { get { return Path.Combine(StoreRoot, Host.ToUpperInvariant(), Name.ToUpperInvariant()); } }

        [XmlIgnore]
        public string MasterFile { get { return Path.Combine(Folder, "master.mdf"); } }

        [XmlIgnore]
        public bool IsLocal { get { return IsLocalHost(Host); } }

        /// <summary>The Windows service: MSSQLSERVER for the default instance, else MSSQL$NAME.</summary>
        [XmlIgnore]
        public string ServiceName { get { return IsDefault ? DefaultInstance : "MSSQL$" + Name; } }

        [XmlIgnore]
        public bool IsDefault { get { return string.Equals(Name, DefaultInstance, StringComparison.OrdinalIgnoreCase); } }

        /// <summary>HOST for the default instance, else HOST\NAME.</summary>
        [XmlIgnore]
        public string ServerName { get { return IsDefault ? Host : Host + "\\" + Name; } }

        public static bool IsLocalHost(string host)
        {
            return host == "." || string.Equals(host, "(local)", StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Splits a data source ("host", "host\instance", optionally "tcp:" before and ",port" after)
        /// into host and instance; the local aliases become this machine's name.
        /// </summary>
        public static void ParseDataSource(string dataSource, out string host, out string instance)
        {
            string s = Regex.Replace((dataSource ?? "").Trim(), @"^(tcp|np|lpc|admin):", "", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @",\s*\d+$", "");
            int slash = s.IndexOf('\\');
            host = slash < 0 ? s : s.Substring(0, slash);
            instance = slash < 0 ? DefaultInstance : s.Substring(slash + 1);
            if (IsLocalHost(host))
                host = Environment.MachineName;
            host = host.ToUpperInvariant();
            instance = instance.ToUpperInvariant();
        }

        /// <summary>The instance a data source names, or null when the store has none.</summary>
        public static InstanceSettings Find(string dataSource)
        {
            string host, instance;
            ParseDataSource(dataSource, out host, out instance);
            string folder = Path.Combine(StoreRoot, host, instance);
            return File.Exists(Path.Combine(folder, "instance.xml")) ? Load(folder) : null;
        }

        /// <summary>Every instance of the store, in the order of their folders' paths.</summary>
        public static IEnumerable<InstanceSettings> All()
        {
            if (!Directory.Exists(StoreRoot))
                return new InstanceSettings[0];
            return Directory.GetDirectories(StoreRoot).SelectMany(Directory.GetDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Where(f => File.Exists(Path.Combine(f, "instance.xml"))).Select(Load).ToList();
        }

        public static InstanceSettings Load(string folder)
        {
            using (var stream = File.OpenRead(Path.Combine(folder, "instance.xml")))
                return (InstanceSettings)serializer.Deserialize(stream);
        }

        public void Save()
        {
            Directory.CreateDirectory(Folder);
            string file = Path.Combine(Folder, "instance.xml");
            using (var stream = File.Create(file + ".tmp"))
                serializer.Serialize(stream, this);
            if (File.Exists(file))
                File.Replace(file + ".tmp", file, null);
            else
                File.Move(file + ".tmp", file);
        }

        /// <summary>
        /// Installs the instance: writes its settings and an empty master catalog; for this machine
        /// also the registry keys SQL Server's setup writes (the instance's id is its name).
        /// </summary>
        public void Add()
        {
            string host, name;
            ParseDataSource(Host + "\\" + Name, out host, out name);
            Host = host;
            Name = name;
            if (Protocols.Count == 0)
                foreach (string p in new[] { "Sm", "Np", "Tcp", "Via" })
                    Protocols.Add(new Protocol { Name = p, Enabled = p == "Sm" });
            Save();
            if (!File.Exists(MasterFile))
            {
                SqliteConnection.CreateFile(MasterFile);
                Engine.RunSqlite(MasterFile, "CREATE TABLE sysdatabases (name TEXT COLLATE NOCASE, filename TEXT, logfile TEXT, options TEXT); " +
                    "INSERT INTO sysdatabases (name, filename) VALUES ('master', @f)", new Dictionary<string, object> { { "@f", MasterFile } });
            }
            if (IsLocal)
                WriteRegistry();
        }

        private void WriteRegistry()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server"))
            {
                var names = new List<string>((string[])key.GetValue("InstalledInstances") ?? new string[0]);
                if (!names.Contains(Name, StringComparer.OrdinalIgnoreCase))
                    names.Add(Name);
                key.SetValue("InstalledInstances", names.ToArray(), RegistryValueKind.MultiString);
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
                key.SetValue(Name, Name);
            string currentVersionKey = IsDefault ? @"SOFTWARE\Microsoft\MSSQLServer\MSSQLServer\CurrentVersion"
                : @"SOFTWARE\Microsoft\Microsoft SQL Server\" + Name + @"\MSSQLServer\CurrentVersion";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(currentVersionKey))
            {
                key.SetValue("CurrentVersion", Version);
                key.SetValue("Language", Language, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// A path as the instance sees it on this machine: "X:\..." goes through the drive map,
        /// anything else is a path of this machine (backslashes become slashes). Null for an
        /// unmapped drive.
        /// </summary>
        public string MapPath(string path)
        {
            Match m = Regex.Match(path, @"^([A-Za-z]):[\\/]?(.*)$", RegexOptions.Singleline);
            if (!m.Success)
                return path.Replace('\\', '/');
            Drive drive = Drives.FirstOrDefault(d => string.Equals(d.Letter, m.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
            return drive == null ? null : Path.Combine(drive.Path, m.Groups[2].Value.Replace('\\', '/'));
        }
    }
}
