// Stands in for SQL Server's setup: adds (or re-adds, keeping its databases) an instance to the
// store named by ZENTAVIO_SQL_INSTANCES; for this machine it also writes setup's registry keys.
using System;
using System.Linq;
using Microsoft.SqlServer.Management.Smo;

namespace SqlServerStandIn
{
    internal static class Program
    {
        private const string Usage = "usage: SqlServer.exe --instance HOST[\\NAME] [--version 15.0.2000.5] [--edition TEXT] [--language LCID]\n" +
            "  [--login-mode Integrated|Mixed|Normal] [--default-path PATH] [--login NAME=PASSWORD]... [--windows-login NAME]...\n" +
            "  [--drive LETTER=FOLDER]... [--protocols Sm,Np,Tcp] [--force-encryption] [--stopped]";

        private static int Main(string[] args)
        {
            var settings = new InstanceSettings();
            string protocols = null;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string value = i + 1 < args.Length ? args[i + 1] : null;
                    switch (args[i])
                    {
                        case "--instance":
                            string host, name;
                            InstanceSettings.ParseDataSource(value, out host, out name);
                            settings.Host = host;
                            settings.Name = name;
                            break;
                        case "--version": Version.Parse(value); settings.Version = value; break;
                        case "--edition": settings.Edition = value; break;
                        case "--language": settings.Language = int.Parse(value); break;
                        case "--login-mode": settings.LoginMode = (ServerLoginMode)Enum.Parse(typeof(ServerLoginMode), value, true); break;
                        case "--default-path": settings.DefaultFile = value; break;
                        case "--login":
                            settings.Logins.Add(new InstanceSettings.Login { Name = value.Split('=')[0], Password = value.Substring(value.IndexOf('=') + 1) });
                            break;
                        case "--windows-login": settings.Logins.Add(new InstanceSettings.Login { Name = value }); break;
                        case "--drive":
                            settings.Drives.Add(new InstanceSettings.Drive { Letter = value.Split('=')[0], Path = value.Substring(value.IndexOf('=') + 1) });
                            break;
                        case "--protocols": protocols = value; break;
                        case "--force-encryption": settings.ForceEncryption = true; i--; break;
                        case "--stopped": settings.Running = false; i--; break;
                        default: throw new ArgumentException("unknown option " + args[i]);
                    }
                    i++;
                }
                if (settings.Host == null)
                    throw new ArgumentException("--instance is missing");
                if (protocols != null)
                    foreach (string p in new[] { "Sm", "Np", "Tcp", "Via" })
                        settings.Protocols.Add(new InstanceSettings.Protocol { Name = p, Enabled = protocols.Split(',').Contains(p, StringComparer.OrdinalIgnoreCase) });
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is NullReferenceException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(Usage);
                return 2;
            }
            settings.Add();
            Console.WriteLine("{0} added: {1}", settings.ServerName, settings.Folder);
            return 0;
        }
    }
}
