/*
 * Brings an existing database's schema up to a target version by running the steps that the
 * embedded metadata lists for each version. upgradeDatabase opens the connection and reads the
 * current version as the highest ID in Schema_Migration, which is 0 when that table is missing or
 * empty. It then walks the type's versions in ascending order and hands each one above the current
 * version and not above NewSchemaVersion to upgradeToVersion. upgradeToVersion picks how to run
 * each step from its file extension, either installing a report or running SQL taken from an
 * assembly or from a formatted script. The first failing version has its migration record removed
 * and ends the run, while versions applied before it stay applied; the connection is closed on
 * every path.
 */
using System;

namespace DatabaseInstallDll
{
    /// <summary>
    /// Upgrades a database from the schema version recorded in its Schema_Migration table to
    /// NewSchemaVersion, running each version's steps in the order the metadata lists them.
    /// </summary>
    public class DatabaseUpgrader : DatabaseScriptHelper
    {
        /// <summary>
        /// MAX over an empty table returns NULL, which getCurrentSchemaVersion turns into 0.
        /// </summary>
        private const string SQL_SCHEMA_VERSION = "SELECT MAX([ID]) FROM [dbo].[Schema_Migration]";

        public DatabaseUpgrader(string sqlServerName,
                                string databaseName,
                                string userName,
                                string password,
                                string collation,
                                string databaseType,
                                int schemaVersion) : base(sqlServerName, databaseName, userName, password, collation, databaseType, schemaVersion)
        {
        }

        /// <summary>
        /// Runs the versions above the database's current one up to NewSchemaVersion. Each
        /// version's finalise.sql records it; when a step fails, the version's record is taken out
        /// again and false is returned.
        /// </summary>
        public bool upgradeDatabase(out int errorId)
        {
            TraceHelper.WriteLine("Start upgradeDatabase {0} on {1}, database {2}", DatabaseType, SqlServerName, DatabaseName);

            errorId = 0;
            try
            {
                // A failed open is reported as an unknown error before any version runs, and the
                // finally block still calls closeConnection.
                if (!SqlServer.openConnection(true))
                {
                    errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
                    return false;
                }

                // The current version is read once, so versions applied during the loop do not
                // change which ones qualify.
                int currentSchemaVersion = getCurrentSchemaVersion();
                // SortedVersions is ascending. For example, with versions 1 to 4, a current
                // version of 1 and NewSchemaVersion 3, version 2 runs and then version 3.
                foreach (int schemaVersion in Metadata[DatabaseType].SortedVersions)
                {
                    if (schemaVersion <= currentSchemaVersion || schemaVersion > NewSchemaVersion)
                    {
                        continue;
                    }

                    TraceHelper.WriteLine("DBInstall | upgradeDatabase - upgrade to version {0}", schemaVersion);
                    if (!upgradeToVersion(schemaVersion, out errorId))
                    {
                        TraceHelper.WriteError("DBInstall | upgradeDatabase - version {0} failed with {1}", schemaVersion, errorId);
                        // Only the failing version's record is removed, so the highest recorded ID
                        // is again the last version that succeeded, and a rerun starts at the
                        // failed one.
                        SqlServer.executeScript(string.Format(Resource.SQL_delete_migration_script, DatabaseName, schemaVersion));
                        return false;
                    }
                }
                // The result is also true when no version qualifies, for example when the database
                // is already at the target.
                return true;
            }
            catch (Exception exc)
            {
                TraceHelper.Write(exc);
                // Exceptions from reading the version or from opening the connection end up here
                // as an unknown error.
                errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
                return false;
            }
            finally
            {
                SqlServer.closeConnection();
            }
        }

        /// <summary>A database without a Schema_Migration table is at version 0.</summary>
        private int getCurrentSchemaVersion()
        {
            // A SqlException, such as the one raised when the table does not exist, counts as
            // version 0, so every version up to the target runs.
            object id;
            try
            {
                id = SqlServer.executeScalar(SQL_SCHEMA_VERSION);
            }
            catch (Microsoft.Data.SqlClient.SqlException exc)
            {
                TraceHelper.WriteLine("DBInstall | no schema version recorded: {0}", exc.Message);
                return 0;
            }
            // Convert.ToInt32 accepts whichever numeric type the ID column yields.
            return id == null || id is DBNull ? 0 : Convert.ToInt32(id);
        }

        private bool upgradeToVersion(int schemaVersion, out int errorId)
        {
            // The error is preset to unknown so that the assembly branch and the exception path
            // report it without setting it again; the script branch may overwrite it through
            // getFormattedScript.
            errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
            foreach (string step in Metadata[DatabaseType][schemaVersion].Steps)
            {
                // The create and options scripts are run by DatabaseCreator.
                if (step == ID_CREATE_DB_SCRIPT || step == ID_DB_OPTIONS_SCRIPT)
                {
                    continue;
                }

                TraceHelper.WriteLine("DBInstall | upgradeDatabase - version {0}, step {1}", schemaVersion, step);
                try
                {
                    string script;
                    // Lowercasing the extension makes ".RDL" and ".Dll" match as well.
                    string extension = System.IO.Path.GetExtension(step).ToLowerInvariant();
                    if (extension == ".rdl")
                    {
                        // The outcome of the report step is not checked here; only an exception
                        // makes this step fail.
                        IntstallReport(schemaVersion, step);
                    }
                    else if (extension == ".dll")
                    {
                        // Short-circuiting runs the script only when it could be taken from the
                        // assembly.
                        if (!getScriptFromDll(schemaVersion, step, out script) || !SqlServer.executeScript(script))
                        {
                            return false;
                        }
                    }
                    else if (!getFormattedScript(schemaVersion, step, out script, out errorId) || !SqlServer.executeScript(script))
                    {
                        // Both a formatting failure that left the code at 0 and a failed execution
                        // after successful formatting end up here, and both are reported as
                        // unknown, so a failed step never returns 0.
                        if (errorId == 0)
                        {
                            errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
                        }
                        return false;
                    }
                }
                catch (Exception exc)
                {
                    TraceHelper.Write(exc);
                    errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
                    return false;
                }
            }
            // The error is cleared only after every step of the version has succeeded.
            errorId = 0;
            return true;
        }
    }
}
