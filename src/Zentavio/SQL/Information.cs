using System;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using Microsoft.SqlServer.Management.Common;

namespace Zentavio.SQL
{
    /// <summary>
    ///     Information class.
    ///     Contains additional SQL related information, such as computer name where instance has been installed.
    /// </summary>
    [ComVisibleAttribute(false)]
    public class Information
    {
        [ComVisible(false)]
        public static string GetSQLServerNetName(string instanceName)
        {
            // Keeps the text before the first backslash, so "localhost\SQLEXPRESS" gives
            // "localhost"; the local aliases ("localhost", "(local)", ".") are matched
            // case-insensitively and become this machine's name.
            var serverName = instanceName.Split(new char[] {'\\'})[0];
            if (string.Compare(serverName, "localhost", true) == 0 || string.Compare(serverName, "(local)", true) == 0 || serverName == ".")
            {
                serverName = Environment.MachineName;
            }
            return serverName;
        }


        [ComVisible(false)]
        public static string GetSQLServerNetName(ServerConnection connection, string instanceName)
        {
            // Only names containing a colon make the server report its own machine name; all
            // others are resolved from the text alone.
            if (instanceName.IndexOf(':') == -1)
            {
                return GetSQLServerNetName(instanceName);
            }
            var server = new Microsoft.SqlServer.Management.Smo.Server(connection);
            return server.Information.NetName;
        }
    }
}
