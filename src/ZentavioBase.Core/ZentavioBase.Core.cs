using System;
using System.IO;
using Microsoft.Win32;

namespace ZentavioBase.Core
{
    public static class ZENTAVIODatabaseErrorDefinitions
    {
        public const int ZENTAVIO_ERR_UNKNOWN = -1000;
    }

    public static class ZentavioDeclares
    {
        /// <summary>The platform key under HKEY_LOCAL_MACHINE.</summary>
        public const string ZentavioRegistryPlatformPath = @"SOFTWARE\Security Systems\Platform";
        /// <summary>Value of the platform key holding the platform's installation folder.</summary>
        public const string ZentavioRegistryInstallationPath = "InstallationPath";
    }

    public static class ZENTAVIOEventLogDeclares
    {
        // Keys of the DB-user files of the platform installation.
        public const string ZENTAVIOEventLogSQLUser_Writer = "LogbookWriter";
        public const string ZENTAVIOEventLogSQLUser_Query = "LogbookQuery";

        // SQL logins of the logbook database.
        public const string ZENTAVIOEventLog_WriterUserName = "ZentavioLogbookWriter";
        public const string ZENTAVIOEventLog_SharedUserName = "ZentavioLogbookQuery";

        // Values of the platform key naming the logbook's SQL instance and database.
        public const string ZentavioRegistrySQLServerInstanceName = "LogbookSQLServerInstance";
        public const string ZentavioRegistryLogbookDatabaseName = "LogbookDatabaseName";
    }

    public static class BISDBUserHelper
    {
        /// <summary>Folder of the platform installation holding one encrypted file per DB user.</summary>
        public const string DBUserFolder = "DBUsers";
        public const string DBUserFileExtension = ".dbu";
        public const string FieldSeparator = "|*|";

        /// <summary>
        /// Reads the encrypted entry of a DB user from the platform installation and returns its
        /// fields: [0] the login name, [1] the password. keys holds the password hash and the IV key.
        /// </summary>
        public static string[] GetDBUserInfoFromFile(string user, string[] keys)
        {
            string cipher = File.ReadAllText(GetDBUserFilePath(user)).Trim();
            string plain = Zentavio.Core.Crypto.Decrypt(cipher, keys[0], Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_SALTKEY(), keys[1]);
            return plain.Split(new string[] { FieldSeparator }, StringSplitOptions.None);
        }

        public static string GetDBUserFilePath(string user)
        {
            using (RegistryKey platformKey = Registry.LocalMachine.OpenSubKey(ZentavioDeclares.ZentavioRegistryPlatformPath))
            {
                object installationPath = platformKey == null ? null : platformKey.GetValue(ZentavioDeclares.ZentavioRegistryInstallationPath);
                if (installationPath == null)
                {
                    throw new Exception(string.Format("Registry value {0}\\{1} is not available!",
                        ZentavioDeclares.ZentavioRegistryPlatformPath, ZentavioDeclares.ZentavioRegistryInstallationPath));
                }
                return Path.Combine((string)installationPath, DBUserFolder, user + DBUserFileExtension);
            }
        }
    }
}
