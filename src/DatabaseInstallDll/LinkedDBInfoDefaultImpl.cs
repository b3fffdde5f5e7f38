/*
 * Provides the default linked-database details that DatabaseScriptHelper uses to build the
 * add-linked-database script. The user name is the fixed event-log writer user, and the password
 * is read from the database user info file. The server instance and database name come from values
 * under the platform registry key. A missing key or missing value throws instead of returning
 * empty strings.
 */
using ZentavioBase.Core;
using Zentavio.SecureInfo;
using DatabaseInstallDll;
using Microsoft.Win32;

namespace DatabaseInstallDll
{
    class LinkedDBInfoDefaultImpl: ILinkedDBInfo
    {
        public void GetLinkedDBInfo(out string DatabaseInstance, out string DatabaseName, 
            out string UserName, out string Pwd)
        {
            TraceHelper.WriteLine("LinkedDBInfoDefaultImpl: get dabase instance of EventLog database from registry");

            // The out parameters are set to empty strings first, so both are assigned on every
            // path, even though a missing registry entry later throws.
            DatabaseInstance = DatabaseName = string.Empty;
            UserName = ZENTAVIOEventLogDeclares.ZENTAVIOEventLog_WriterUserName;
            // Element [1] of the returned user info is the password, as in the other readers of
            // the same file.
            Pwd = ZentavioBase.Core.BISDBUserHelper.GetDBUserInfoFromFile(ZENTAVIOEventLogDeclares.ZENTAVIOEventLogSQLUser_Writer,
                new string[] { Declares.ZENTAVIO_CRYPTO_DBUSER_PWHASH(), Declares.ZENTAVIO_CRYPTO_DBUSER_VIKEY() })[1];

            // The key is opened read-only and disposed by the using block, including when one of
            // the throws below leaves it.
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(ZentavioDeclares.ZentavioRegistryPlatformPath))
            {
                if (rk == null)
                {
                    throw new System.Exception(string.Format("Registry key {0} is not available!", ZentavioDeclares.ZentavioRegistryPlatformPath));
                }

                // Each value is checked for null before the string cast, so an absent value gives
                // a descriptive exception instead of an empty name.
                object instanceObj = rk.GetValue(ZENTAVIOEventLogDeclares.ZentavioRegistrySQLServerInstanceName);
                if (instanceObj == null)
                {
                    throw new System.Exception(string.Format("Registry key {0} is not available!",
                        ZENTAVIOEventLogDeclares.ZentavioRegistrySQLServerInstanceName));
                }
                // The cast assumes the registry value is a string; a value of another registry
                // type would make it throw.
                DatabaseInstance = (string)instanceObj;

                object dbNameObj = rk.GetValue(ZENTAVIOEventLogDeclares.ZentavioRegistryLogbookDatabaseName);
                if (dbNameObj == null)
                {
                    throw new System.Exception(string.Format("Registry key {0} is not available!",
                        ZENTAVIOEventLogDeclares.ZentavioRegistryLogbookDatabaseName));
                }
                DatabaseName = (string)dbNameObj;
            }

            TraceHelper.WriteLine("LinkedDBInfoDefaultImpl: Instance={0} DBName={1}", DatabaseInstance, DatabaseName);
        }
    }
}
