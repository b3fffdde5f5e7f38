/*
 * Holds string constants naming the local SQL Server host and its default instance, plus the
 * version-string prefixes that tell SQL Server 2000 through 2014 apart.
 */
using System.Data.SqlClient;


namespace DBAction
{
    public class DataBaseDefinitions 
    {
        public const string LocalComputer = "(local)";
        public const string UnnamedSqlServerInstance = "MSSQLSERVER";

        //SQL Server version prefixes :
        public const string Sql2000VersionStringStartsWith8dot = "8.";
        public const string Sql2005VersionStringStartsWith9dot = "9.";
        /// <summary>
        /// The trailing dot keeps the prefixes distinct: a version such as "11.0.2100" starts with
        /// "11." but not with "10.".
        /// </summary>
        public const string Sql2008VersionStringStartsWith10dot = "10.";
        public const string Sql2012VersionStringStartsWith11dot = "11.";
        public const string Sql2014VersionStringStartsWith12dot = "12.";
    }
}
