// Stand-in for the larger product's platform installation, which the back end only reads:
// writes the platform registry key's values into Mono's registry and the encrypted DB-user files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using ZentavioBase.Core;
using Zentavio.SecureInfo;

namespace Platform
{
    public static class Program
    {
        private const string Usage =
            "usage: Platform.exe [--installation-path DIR] [--reporting-url URL] [--logbook-instance INSTANCE]\n" +
            "                    [--logbook-database NAME] [--user NAME=PASSWORD]...";

        public static int Main(string[] args)
        {
            try
            {
                var values = new Dictionary<string, string>();
                var users = new List<string>();
                for (int i = 0; i + 1 < args.Length; i += 2)
                {
                    switch (args[i])
                    {
                        case "--installation-path": values[ZentavioDeclares.ZentavioRegistryInstallationPath] = Path.GetFullPath(args[i + 1]); break;
                        case "--reporting-url": values["ReportingServicesURL"] = args[i + 1]; break;
                        case "--logbook-instance": values[ZENTAVIOEventLogDeclares.ZentavioRegistrySQLServerInstanceName] = args[i + 1]; break;
                        case "--logbook-database": values[ZENTAVIOEventLogDeclares.ZentavioRegistryLogbookDatabaseName] = args[i + 1]; break;
                        case "--user": users.Add(args[i + 1]); break;
                        default: throw new ArgumentException("unknown option " + args[i]);
                    }
                }
                if (args.Length == 0 || args.Length % 2 != 0)
                {
                    throw new ArgumentException("options take one value each");
                }

                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ZentavioDeclares.ZentavioRegistryPlatformPath))
                {
                    foreach (var value in values)
                    {
                        key.SetValue(value.Key, value.Value);
                        Console.WriteLine("HKLM\\{0}\\{1} = {2}", ZentavioDeclares.ZentavioRegistryPlatformPath, value.Key, value.Value);
                    }
                }

                foreach (string user in users)
                {
                    int eq = user.IndexOf('=');
                    if (eq <= 0)
                    {
                        throw new ArgumentException("--user takes NAME=PASSWORD");
                    }
                    string name = user.Substring(0, eq);
                    string file = WriteDBUser(name, user.Substring(eq + 1));
                    Console.WriteLine("DB user {0}: {1}", name, file);
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine(Usage);
                return 1;
            }
        }

        /// <summary>Writes the encrypted entry "name|*|password" of a DB user; returns the file.</summary>
        public static string WriteDBUser(string name, string password)
        {
            string file = BISDBUserHelper.GetDBUserFilePath(name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, Encrypt(name + BISDBUserHelper.FieldSeparator + password));
            return file;
        }

        /// <summary>The inverse of Zentavio.Core.Crypto.Decrypt with the DB-user keys.</summary>
        public static string Encrypt(string plain)
        {
            byte[] key = new Rfc2898DeriveBytes(Declares.ZENTAVIO_CRYPTO_DBUSER_PWHASH(), Encoding.ASCII.GetBytes(Declares.ZENTAVIO_CRYPTO_SALTKEY())).GetBytes(32);
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(key, Encoding.ASCII.GetBytes(Declares.ZENTAVIO_CRYPTO_DBUSER_VIKEY())))
            {
                byte[] data = Encoding.UTF8.GetBytes(plain);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
