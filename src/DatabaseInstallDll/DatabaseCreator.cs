/*
 * Creates a new database of the configured type and brings it to the requested schema version.
 * createDatabase first refuses to run if the database already exists. It then walks every schema
 * version known to the metadata in sorted order, running that version's create script and its
 * database-options script. Finally it hands over to DatabaseUpgrader, which upgrades to
 * NewSchemaVersion. All steps share the inherited SqlServer connection, which the finally block
 * closes on every return path.
 */
using System;
using System.Data.SqlClient;


namespace DatabaseInstallDll
{

    public class DatabaseCreator : DatabaseScriptHelper
    {
		/// <summary>
		/// Path, file name and the two sizes are used only as placeholders {1} to {4} of the
		/// create-database script built in createDB.
		/// </summary>
		private string _physicalPath;
		private string _fileName;
		private int    _dbSize;
		private int    _logSize;
        private const string ID_SCR_ADDLOGINS = "addLogins.sql";
        private const string ID_SCR_CREATETABLES = "createTables.sql";
        private const string ID_SCR_FINALISE = "finalise.sql";

		public DatabaseCreator(string sqlServerName, 
							   string databaseName,
							   string physicalPath,
							   string fileName,
							   int dbSizeInMB,
							   int logSizeInMb,
							   string userName,
							   string password,
							   string collation, 
							   string databaseType,
							   int schemaVersion): base(sqlServerName, databaseName, userName, password, collation, databaseType, schemaVersion)
		{
			
			_physicalPath = physicalPath;
			_fileName	  = fileName;
			_dbSize		  = dbSizeInMB;
			_logSize	  = logSizeInMb;
		}


		public string PhysicalPath
		{
			get
			{
				return _physicalPath;
			}
		}
		
		public string FileName
		{
			get
			{
				return _fileName;
			}
		}
		
		public int DbSize
		{
			get
			{
				return _dbSize;
			}
		}
		
		public int LogSize
		{
			get
			{
				return _logSize;
			}
		}

		/// <summary>
		/// Returns true on success with errorId from the upgrader. Returns false with errorId -5 if
		/// the database exists, -3 if a create script fails to run, or ZENTAVIO_ERR_UNKNOWN for a
		/// connection, options-script or exception failure.
		/// </summary>
		public bool createDatabase(out int errorId)
		{
			TraceHelper.WriteLine("Start createDatabase {0}", this.DatabaseType);

			errorId = 0;
			bool res = true;
			try
			{
				int lastSchemaVersion = 0;

				// Checked before anything runs, so an existing database is never overwritten or
				// partly modified.
				if (SqlServer.IsDatabaseExist())
				{
					TraceHelper.WriteError("DBInstall | createDatabase - database already exists! Instance={0}, Database={1}, Type={2}",
						SqlServerName, DatabaseName, DatabaseType);
					errorId = -5;
					return false;
				}

                //because installer packages of canceled releases can be consolidated, every version's create script is
                //tried; versions without a create script are skipped
                foreach (int schemaVersion in Metadata[DatabaseType].SortedVersions)
				{
					TraceHelper.WriteLine("DBInstall | createDatabase - try to call create db script with version '{0}' - old: '{1}' new: '{2}'",
						schemaVersion.ToString(), lastSchemaVersion.ToString(), NewSchemaVersion.ToString());

                    // createDB also returns true when a version has no create script, so such
                    // versions fall through to the options step; any errorId it set is replaced by
                    // -3 here.
                    if (!createDB(schemaVersion, out errorId)) //create databasefile and set cultural settings
					{
						errorId = -3;
						return false;
					}

					// The connection is opened after the create script has run, so it can reach
					// the newly created database.
					if (!SqlServer.openConnection(true))
					{
						errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
						return false;
					}

					string script;
					// A missing options script makes createDbOptionsScript return false, so the
					// version is skipped; only a script that exists and fails to execute aborts
					// the install.
					if (createDbOptionsScript(schemaVersion, out script, out errorId) && !SqlServer.executeScript(script))
					{
						errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
						return false;
					}
				}

				// create operative database
				TraceHelper.WriteLine("DBInstall | createDatabase - database created. Start upgrade process.");

			    // The upgrader receives the same server, credentials, collation and type, and
			    // NewSchemaVersion as its target; it carries on from the freshly created database.
			    DatabaseUpgrader upgrader = new DatabaseUpgrader(SqlServerName, DatabaseName, SqlUserName, SqlPassword, Collation, DatabaseType, NewSchemaVersion);
                // Copied so that a linked-database source set on this creator is also used when
                // the upgrader builds linked-database scripts.
                upgrader.LinkedDBInfoImpl = LinkedDBInfoImpl;
				return upgrader.upgradeDatabase(out errorId);
			}
			catch (System.Exception exc)
			{
				TraceHelper.Write (exc);
				res = false;
				errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
			}
			finally
			{
				// Runs on the early returns and after upgradeDatabase as well, so the shared
				// connection is never left open by this method.
				SqlServer.closeConnection();
			}
			return res;
		}

		/// <summary>
		/// Fills the create script with {0} database name, {1} physical path, {2} file name, {3}
		/// database size in MB, {4} log size in MB and {5} collation; for example DbSize 100
		/// becomes the text "100".
		/// </summary>
		private bool createDB(int schemaVersion, out int errorId)
		{
			errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
			string [] parameters = new string [] { DatabaseName,
												   PhysicalPath,
												   FileName,
												   DbSize.ToString(),
												   LogSize.ToString(),
												   Collation };
			string script;
			bool res = createScript(schemaVersion, ID_CREATE_DB_SCRIPT, parameters, out script, out errorId);							  
			// If no script could be built (none stored for this version, or placeholders that do
			// not fit), it returns true without executing anything; otherwise the result of
			// executeMainScript decides.
			return !res || SqlServer.executeMainScript(script);
		}
    }
}
