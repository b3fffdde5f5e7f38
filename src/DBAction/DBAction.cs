/*
 * Discovers SQL Server instances, validates the one the user picks, and creates or upgrades the
 * databases listed in the installer's SQLDatabases table. The dialog-time methods work on session
 * properties named from a prefix, such as PREFIX_SERVERNAME, PREFIX_DBNAME, PREFIX_EXISTS and
 * PREFIX_ERROR. The prefix is read from CurrentDB, and most problems are reported as message text
 * in those properties rather than through the return code. The overrides GetView, FilterRecord,
 * CreateActionRecord, CreateRollbackRecord and ExecuteRecord plug into the ValidateAddAction base.
 * They turn each SQLDatabases row into a serializable DBActionRecord holding everything needed
 * later, then replay those records through the DatabaseOperations helper. Create and upgrade
 * decisions depend on properties that CheckDatabases and ValidateDB set, so those checks have to
 * run before the records are built.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections;
using Microsoft.Data.SqlClient;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.Management.Common;
using Microsoft.Win32;
using Pahvant.MSI;
using CAFrameworkNS;

namespace DBAction
{
	/// <summary>
	/// Each public method returning MSIError is a separate entry point that works only through
	/// session properties; the overrides further down serve the base class's record pipeline.
	/// </summary>
	public class DBAction : ValidateAddAction
	{
		/// <summary>
		/// Every SQL Server, registry-independent instance lookup and service operation in this
		/// class goes through this helper; it is created once in the constructor and receives this
		/// action, so it can use the same session and logging.
		/// </summary>
		protected DatabaseOperations dbOps;
        /// <summary>
        /// Column ordinals for records returned by GetView: MSI records are 1-based, so
        /// PropertyPrefix is field 1 and AddCondition is field 7, matching the SELECT column order
        /// exactly. If the column list in GetView changes, these values have to change with it.
        /// </summary>
        public enum DBField
        {
            PropertyPrefix = 1,
            DatabaseType = 2,
            Path = 3,
            File = 4,
            dbSize = 5,
            logSize = 6,
            AddCondition = 7
        }

		/// <summary>
		/// Snapshot of one SQLDatabases row plus the session properties it depends on, so
		/// ExecuteRecord needs no session access; previous links it to the record built before it
		/// through the SettingsRecord base.
		/// </summary>
		[Serializable]
		private class DBActionRecord : SettingsRecord
		{
			/// <summary>
			/// create makes a new database, upgrade runs the upgrade path, and none is used by
			/// rollback records, for which ExecuteRecord only reapplies the security mode and
			/// network protocols.
			/// </summary>
			public enum DBActionMode { none, create, upgrade }

			/// <summary>
			/// Every field is readonly and set only by the constructor, so a record cannot change
			/// between the moment it is built and the moment it is executed.
			/// </summary>
			public readonly DBActionMode mode;
			public readonly string instanceName, dbName, path, file;
			public readonly string sqlAuth, user, password, dbType;
			/// <summary>
			/// Integer form of ServerLoginMode; action records take it from
			/// PREFIX_SET_SECURITYMODE, rollback records from the mode the server reported while
			/// the record was built.
			/// </summary>
			public readonly int securityMode;
			/// <summary>
			/// Every record built in this class sets this to "Tcp", which is the only value
			/// ExecuteRecord acts on.
			/// </summary>
			public readonly string networkProtocols;
			public readonly string serviceName;
			/// <summary>
			/// Gates the protocol change in ExecuteRecord; rollback records always pass false, so a
			/// rollback never touches protocols.
			/// </summary>
			public readonly bool isLocalDB;
            public readonly string collation;
            /// <summary>
            /// Sizes come from the dbSize and logSize columns, which
            /// getNeededFreeDiskSpaceForSQLDatabasesFromMSI treats as megabytes; upgrade and
            /// rollback records pass 0, which on its own keeps ExecuteRecord from creating a
            /// database.
            /// </summary>
            public readonly int dbSize, logSize;

			/// <summary>
			/// Arguments are stored unchanged; no validation happens here, so null path, file,
			/// collation or dbType values are carried through to ExecuteRecord.
			/// </summary>
			public DBActionRecord( DBActionMode mode, string instanceName, string dbName, string path, string file
				, int dbSize, int logSize, string sqlAuth, string user, string password, string collation, string dbType, int securityMode
				, string networkProtocols, string serviceName, bool isLocalDB, SettingsRecord previous)
				: base (previous)
			{
				this.mode = mode;
				this.instanceName = instanceName;
				this.dbName = dbName;
				this.path = path;
				this.file = file;
				this.dbSize = dbSize;
				this.logSize = logSize;
				this.sqlAuth = sqlAuth;
				this.user = user;
				this.password = password;
				this.collation = collation;
				this.dbType = dbType;
				this.securityMode = securityMode;
				this.networkProtocols = networkProtocols;
				this.serviceName = serviceName;
				this.isLocalDB = isLocalDB;
			}
		}

		/// <summary>
		/// Both arguments go to the base class; the helper is built afterwards because it is handed
		/// this fully based instance.
		/// </summary>
		public DBAction( IntPtr msiSession, bool verboseLogging )
			: base( msiSession, verboseLogging )
		{
			// --> create instance of helper class
			dbOps = new DatabaseOperations(this);
		}

		/// <summary>
		/// Returns the non-empty CurrentDB property value, which names the database whose dialog is
		/// active, for example a value such as "ACEDB". A null or empty value, or any non-CAError
		/// exception while reading it, becomes NoCurrentDBError; CAErrors pass through unchanged.
		/// </summary>
		private string getPrefix()
		{
			try{
				string prefix = session.Property["CurrentDB"];
				if (prefix == null || prefix.Length == 0)
					throw new NoCurrentDBError();

				return prefix;
			}
			catch(CAError ca) { throw ca; }
			catch(Exception)
			{
				// Turns failures of the property read itself into the same error as a missing
				// prefix, so callers see a single error type.
				throw new NoCurrentDBError ();
			}
		}

		/// <summary>
		/// Collects server names already claimed in this installation run by the databases listed
		/// in PREFIX_EXCLUDE, a '|'-separated list of other prefixes. An entry counts only when its
		/// PREFIX_EDITION equals one of the '|'-separated editions in DBEDITIONS_TO_EXCLUDE; the
		/// literal entry "(LOCAL)" is added instead when the helper's instance list contains it.
		/// Example: PREFIX_EXCLUDE = "SHELLDB", DBEDITIONS_TO_EXCLUDE = "Express Edition with
		/// Advanced Services" and SHELLDB_EDITION equal to that text add SHELLDB_SERVERNAME and
		/// SHELLDB_NEW_INSTANCE. If either list property is empty, the result is empty.
		/// </summary>
		private ArrayList findExclusions (string prefix)
		{
			// The list may hold duplicates, because "(LOCAL)" is added once per listed edition,
			// and may hold null entries when a server property is unset; callers only use Contains
			// and Remove on it.
			ArrayList dbServers = new ArrayList();
			//Check if the "exclude" list is not empty for this MSI.Database and add it to the dbServers list
			if (session.Property[prefix + "_EXCLUDE"] != null && session.Property[prefix + "_EXCLUDE"].Length > 0)
			{
				string excludedDatabases = session.Property[prefix + "_EXCLUDE"];
				foreach(string ex in excludedDatabases.Split(new char[]{'|'}))
				{
					// The edition list is read again for every excluded prefix, so each prefix is
					// compared with every edition.
					if (session.Property["DBEDITIONS_TO_EXCLUDE"] != null && session.Property["DBEDITIONS_TO_EXCLUDE"].Length > 0)
					{
						log("DBAction.findExclusions: DBEDITIONS_TO_EXCLUDE: " + session.Property["DBEDITIONS_TO_EXCLUDE"]);
						string databaseEditions = session.Property["DBEDITIONS_TO_EXCLUDE"];
						foreach(string dbex in databaseEditions.Split(new char[]{'|'}))
						{
							log("DBAction.findExclusions: before (LOCAL) + ex = " + ex + ", prefix = " + prefix);
							if ("(LOCAL)".Equals(ex))
							{
								log("DBAction.findExclusions: in (LOCAL) + ex = " + ex + ", prefix = " + prefix);
								// Another instance enumeration runs for each edition in this
								// branch; the result is used only to confirm that "(LOCAL)" is
								// present.
								if (dbOps.findSQLInstances(false, true, false).Contains("(LOCAL)"))
								{
									log("DBAction.findExclusions: in (LOCAL) and (LOCAL) present + ex = " + ex + ", prefix = " + prefix);
									dbServers.Add("(LOCAL)");
								}
							}
							else
							{
								log("DBAction.findExclusions: else (LOCAL) + ex = " + ex + ", prefix = " + prefix);
								// Exact, case-sensitive comparison of the edition text; a prefix
								// whose edition property is unset never matches.
								if (session.Property[ex + "_EDITION"] != null  && session.Property[ex + "_EDITION"] == dbex)
								{
									log("DBAction.findExclusions: in if  (LOCAL) + ex = " + ex + ", dbex = " + dbex + "session.Property[ex_EDITION]" + session.Property[ex + "_EDITION"]);
									// Both the server name and the requested new instance name are
									// excluded, because CheckAndSetNewInstanceName compares
									// MACHINE\name strings against this list.
									dbServers.Add(session.Property[ex + "_SERVERNAME"]);
									dbServers.Add(session.Property[ex + "_NEW_INSTANCE"]);
									log (String.Format("DBAction.findExclusions: findExclusions of existing SQL Server: {0}_SERVERNAME: {1}", ex, session.Property[ex + "_SERVERNAME"]));
									log (String.Format("DBAction.findExclusions: findExclusions of existing SQL Server: {0}_NEW_INSTANCE: {1}", ex, session.Property[ex + "_NEW_INSTANCE"]));
								}
							}
						}
					}
				}
			}

			return dbServers;
		}

		/// <summary>
		/// Publishes two dialog properties: DBInstanceCount with the number of instances the helper
		/// reports, and DBDefaultInstance set to "1" when any name lacks a backslash, meaning an
		/// unnamed instance. Example: the list ["HOST\APP1", "HOST"] gives DBInstanceCount = "2"
		/// and DBDefaultInstance = "1". Any exception is logged and returns InstallFailure.
		/// </summary>
		public MSIError CountSQLInstances ()
		{
            try{
                log ("DBAction.CountSQLInstances: Start");
                // Cleared before enumeration so a "1" left from an earlier call cannot survive
                // when the default instance is gone or the enumeration fails.
                session.Property["DBDefaultInstance"] = "";
                ArrayList sqlInstances = dbOps.findSQLInstances(true, false, true);
                string sqlInstanceCount = sqlInstances.Count.ToString();
                session.Property["DBInstanceCount"] = sqlInstanceCount;
                log("DBAction.CountSQLInstances: found " + sqlInstanceCount + " instances." );
                foreach (string s in sqlInstances)
                {
                    // A single backslash-free entry is enough; later entries can only set the same
                    // value again.
                    if (s.IndexOf('\\') == -1)
                    {
                        session.Property["DBDefaultInstance"] = "1";
                    }
                }
            }
            catch (Exception ex)
            {
                log("Exception in DBAction.CountSQLInstances:");
                log(ex.ToString());
                if (ex is ExternalException)
                    log("DBAction.CountSQLInstances: ExternalException error code: " + ((ExternalException)ex).ErrorCode.ToString());
                if (ex is TargetInvocationException)
                    log("DBAction.CountSQLInstances: TargetInvocationException inner stacktrace: " + ex.StackTrace);

                return MSIError.InstallFailure;
            }

            return MSIError.Success;
		}


		/// <summary>
		/// Rebuilds the ComboBox choices for the current prefix's PREFIX_SERVERNAME property: it
		/// deletes every existing row for that property, then inserts one row per discovered
		/// instance that findExclusions does not list. Value and Text are both the instance name. A
		/// missing active database or any exception returns InstallFailure.
		/// </summary>
		public MSIError LookupInstances ()
		{
			ArrayList sqlInstances;

			try{
				// The using block disposes the database handle when the method leaves, including
				// through the early return below.
				using (Database db = session.ActiveDatabase)
				{
                    if (db == null)
                    {
                        log("No active database in DBAction.LookupInstances!");
                        return MSIError.InstallFailure;
                    }

					//-----------------------------------------------------------------------------------------------------
                    // Delete old entries in ComboBox for property '*_SERVERNAME', because they are out of date:
					using (View view = db.OpenView("SELECT * FROM `ComboBox` WHERE `ComboBox`.`Property` = ? ORDER BY `ComboBox`.`Order`"))
					{
						using (Record vars = new Record(1))
						{
							// The property name is bound to the single ? marker in the SELECT, so
							// only rows for this prefix's server combo are touched.
							vars.SetString(1, session.Property["CurrentDB"] + "_SERVERNAME");
							view.Execute(vars);
							int nDeleted = 0;
							// Each fetched row is deleted through the same view and then disposed;
							// the loop ends when Fetch returns null, and nDeleted only feeds the
							// log.
							while (true)
							{
								using (Record rec = view.Fetch( ))
								{
									if (rec == null) break;
									nDeleted++;
									view.Modify(View.ModifyMode.Delete, rec);
								}
							}
							log(String.Format("DBAction.LookupInstances: Removed entries for " + session.Property["CurrentDB"] + "_SERVERNAME: {0}", nDeleted));
						}
						view.Close();
					}

					//-----------------------------------------------------------------------------------------------------
                    // Populate ComboBox with available instances to select from for adding database:
					string insertQuery = "INSERT INTO `ComboBox` ( `ComboBox`.`Property`, `ComboBox`.`Order`, `ComboBox`.`Value`, `ComboBox`.`Text` ) VALUES ( ?, ?, ?, ? ) TEMPORARY";

					// Instances are enumerated inside the insert view's scope, after the deletions
					// above, so the combo never shows old and new rows together.
					using (View cview = db.OpenView(insertQuery))
					{
						sqlInstances = dbOps.findSQLInstances(true, false, true);
						ArrayList dbExcludes = findExclusions (session.Property["CurrentDB"]);

						// Order is the index in the full list, so excluded entries leave gaps: for
						// [A, B, C] with B excluded, A gets Order 0 and C gets Order 2.
						for (int i = 0; i < sqlInstances.Count; i++)
							if (!dbExcludes.Contains(sqlInstances[i]))
							{
								using (Record vars = new Record(4))
								{
									vars.SetString(1, session.Property["CurrentDB"] + "_SERVERNAME");
									vars.SetInteger(2, i);
									vars.SetString(3, (string) sqlInstances[i]);
									vars.SetString(4, (string) sqlInstances[i]);
									cview.Execute(vars);
								}
							}
						cview.Close();
					}
				}
			}
			catch(Exception ex)
			{
                log("Exception in DBAction.LookupInstances:");
                log(ex.ToString());
                if (ex is ExternalException)
                    log("DBAction.LookupInstances: ExternalException error code: " + ((ExternalException)ex).ErrorCode.ToString());
                if (ex is TargetInvocationException)
                    log("DBAction.LookupInstances: TargetInvocationException inner stacktrace: " + ex.StackTrace);

				return MSIError.InstallFailure;
			}

			return MSIError.Success;
		}


		/// <summary>
		/// When PREFIX_SERVERNAME names a server that dbOps.isSQLServerLocal does not consider
		/// local, PREFIX_INSTALL_NEW_INSTANCE is cleared. For a local server the property is left
		/// as it was, and any exception, including a missing CurrentDB, returns InstallFailure.
		/// </summary>
		public MSIError CheckSQLServerLocal ()
		{
			try {
				log ("DBAction.CheckSQLServerLocal: Begin");
				string prefix = getPrefix ();
				string sqlInstance = session.Property [prefix + "_SERVERNAME"];
				bool isLocal = dbOps.isSQLServerLocal(sqlInstance);

				// if SQL Server is remote then set the property "_INSTALL_NEW_INSTANCE" to "" because
				// SQL Server can only be installed on the local PC:
				if (!isLocal) {
					session.Property [prefix + "_INSTALL_NEW_INSTANCE"] = "";
					log (String.Format ("DBAction.CheckSQLServerLocal: Property '{0}_INSTALL_NEW_INSTANCE' was set to '{1}' because the chosen SQL Server {2} is not on the local PC!", prefix, "", sqlInstance));
				}
			}
			catch (Exception ex) {
				log ("Exception in DBAction.CheckSQLServerLocal:");
				log (ex.ToString ());
				if (ex is ExternalException)
					log ("DBAction.CheckSQLServerLocal: ExternalException error code: " + ((ExternalException)ex).ErrorCode.ToString ());
				if (ex is TargetInvocationException)
					log ("DBAction.CheckSQLServerLocal: TargetInvocationException inner stacktrace: " + ex.StackTrace);

				return MSIError.InstallFailure;
			}

			log ("DBAction.CheckSQLServerLocal: End");
			return MSIError.Success;
		}


		/// <summary>
		/// Runs two independent checks. First it sets SQL_INSTALL_PATH_LENGTH_OK to "1" or "" from
		/// the helper's verdict on SOURCEDIR; the 95-character limit mentioned in the logs is
		/// applied inside the helper. Then, for every SQLDatabases row, it requires PREFIX_DBNAME
		/// and sets PREFIX_EXISTS to "1" when that database is already on PREFIX_SERVERNAME.
		/// CAErrors such as NoDbPropertyError propagate to the caller; other exceptions return
		/// InstallFailure.
		/// </summary>
		public MSIError CheckDatabases ()
		{
			try {
				// Check if the SQL Server installation will probably succeed, because of the length of the installation path "SOURCEDIR"
                string instPath = session.Property["SOURCEDIR"];
                log("DBAction.CheckDatabases: Checking if SQL Server installation will probably succeed, because of the length of the installation path");
				// An empty SOURCEDIR makes the flag "", the same result as a path judged too long.
				if (!String.IsNullOrEmpty(instPath))
				{
					log(String.Format("DBAction.CheckDatabases: Checking length of MSI property 'SOURCEDIR' = '{0}', should be less than 95 characters!", instPath));
					bool installPathLengthOK = dbOps.sqlServerInstallPathLenghtOK(instPath);
					if (installPathLengthOK)
					{
						log("DBAction.CheckDatabases: Length is ok -> less than 95 characters");
						session.Property["SQL_INSTALL_PATH_LENGTH_OK"] = "1";
					}
					else
					{
						log("DBAction.CheckDatabases: Length is NOT ok -> equal or higher than 95 characters");
						session.Property["SQL_INSTALL_PATH_LENGTH_OK"] = "";
					}
				}
				else
				 {
					log(String.Format("DBAction.CheckDatabases: Checking if SQL Server installation will probably succeed is not possible because of the length of the  MSI property 'SOURCEDIR' = '{0}' is null or empty", instPath));
					session.Property["SQL_INSTALL_PATH_LENGTH_OK"] = "";
				}

				// Check existence of databases which should be created:
				using (Database db = session.ActiveDatabase)
				{
					// GetView returns every row without applying AddCondition, so databases that
					// will not be installed still need a DBNAME property here.
					using (View view = GetView(db))
					{
						view.Execute();
						while (true)
						{
							using (Record rec = view.Fetch())
							{
								if (rec == null) break;
								
								string prefix = rec.GetString((int)DBField.PropertyPrefix);
								string dbName = session.Property[prefix + "_DBNAME"];

								log(String.Format("DBAction.CheckDatabases: dbName = '{0}'", dbName));

								// A missing database name aborts the whole check through the
								// CAError rethrow instead of being recorded per row.
								if (dbName == null || dbName.Length == 0)
									throw new NoDbPropertyError (prefix, rec.GetString((int)DBField.DatabaseType));

								string instanceName = session.Property[prefix + "_SERVERNAME"];

								log(String.Format("DBAction.CheckDatabases: instanceName = '{0}'", instanceName));
								
								// With no server chosen yet the database counts as not existing
								// rather than raising an error.
								if (instanceName == null || instanceName.Length == 0)
								{
									log("DBAction.CheckDatabases: ... no instance string for " + dbName + ", returning \"not found\"");
									session.Property[prefix + "_EXISTS"] = "";
								}
								else
								{
									// The two-argument overload is the one ValidateDB uses when
									// PREFIX_AUTH is "NT"; no user or password from the session is
									// passed here.
									Boolean exists = dbOps.checkDatabase (instanceName, dbName);
									if (exists)
										session.Property [prefix + "_EXISTS"] = "1";
									else
										session.Property [prefix + "_EXISTS"] = "";
								}
							}
						}
					}
				}
			}
			catch(CAError ca){ throw ca; }
			catch(Exception ex)
			{
                log("Exception in DBAction.CheckDatabases:");
                log(ex.ToString());
                if (ex is ExternalException)
                    log("DBAction.CheckDatabases: ExternalException error code: " + ((ExternalException)ex).ErrorCode.ToString());
                if (ex is TargetInvocationException)
                    log("DBAction.CheckDatabases: TargetInvocationException inner stacktrace: " + ex.StackTrace);

				return MSIError.InstallFailure;
			}

			return MSIError.Success;
		}


		/// <summary>
		/// Validates the new instance the user requested for the current prefix and, if accepted,
		/// presets the instance, server and service properties. Rejections are written as message
		/// text to PREFIX_NEW_INSTANCE_ERROR, so the method returns Success even for invalid names.
		/// It then aligns the server properties of the other SQLDatabases rows and checks whether
		/// their databases can be created there. An unknown PREFIX_NEW_INSTANCE_TYPE or a missing
		/// CurrentDB throws, because nothing here catches those.
		/// </summary>
		public MSIError CheckAndSetNewInstanceName ()
		{
			string prefix = getPrefix();
			// All output properties are cleared first, so a rejected name leaves empty server and
			// service properties instead of the previous selection.
			session.Property [prefix + "_INSTANCENAME_DLG"] = "";
			session.Property [prefix + "_INSTANCENAME"] = "";
			session.Property [prefix + "_SERVERNAME"] = "";
			session.Property [prefix + "_SERVICENAME"] = "";
			session.Property [prefix + "_NEW_INSTANCE_ERROR"] = "";
			// The edition is preset for a new instance; findExclusions later compares
			// PREFIX_EDITION with DBEDITIONS_TO_EXCLUDE.
			session.Property [prefix + "_EDITION"] = "Express Edition with Advanced Services";

			if ("NAMED".Equals(session.Property[prefix + "_NEW_INSTANCE_TYPE"]))
			{
				// check instance name for allowed characters to create a new instance: §https://docs.microsoft.com/en-us/sql/sql-server/install/instance-configuration?view=sql-server-ver15
				string inst = session.Property[prefix + "_NEW_INSTANCE"];
				// Accepts 1 to 16 characters: a leading letter, optionally followed by up to 14
				// letters, digits or underscores and a final letter or digit. "APP_1" matches;
				// "APP_" (ends in an underscore) and "1APP" (starts with a digit) do not.
				Regex instanceNameRegExp = new Regex(@"^[A-Za-z]([A-Za-z0-9_]{0,14}[A-Za-z0-9])?$");
				if(!instanceNameRegExp.IsMatch(inst))
				{
					session.Property[prefix + "_NEW_INSTANCE_ERROR"] = new InstanceNameInvalidError(inst).Message;
				}
				else if(inst.ToUpper().Contains("DEFAULT"))
				{
					session.Property[prefix + "_NEW_INSTANCE_ERROR"] = new InstanceNameInvalidError(inst).Message;
				}
				else if(inst.ToUpper().Contains("MSSQLSERVER"))
				{
					session.Property[prefix + "_NEW_INSTANCE_ERROR"] = new InstanceNameInvalidError(inst).Message;
				}
				else if(inst.ToUpper().StartsWith("$")
					|| inst.ToUpper().StartsWith("_")
					|| inst.ToUpper().Contains("\\")
					|| inst.ToUpper().Contains(",")
					|| inst.ToUpper().Contains(":")
					|| inst.ToUpper().Contains(";")
					|| inst.ToUpper().Contains("'")
					|| inst.ToUpper().Contains("&")
					|| inst.ToUpper().Contains("@")
					|| inst.ToUpper().Contains("#")
					|| inst.ToUpper().Contains(" "))
				{
					session.Property[prefix + "_NEW_INSTANCE_ERROR"] = new InstanceNameInvalidError(inst).Message;
				}
				else if (dbOps.findSQLInstances(false, true, false).Contains(Environment.MachineName + "\\" + inst))
				{
					session.Property[prefix + "_NEW_INSTANCE_ERROR"] = new InstanceAlreadyExistsError(inst).Message;
				}
				else if(findExclusions(prefix).Contains(Environment.MachineName + "\\" + inst))
				{
					session.Property[prefix + "_NEW_INSTANCE_ERROR"] = new InstanceAlreadyCreatedError(inst).Message;
				}
				else if (dbOps.findSQLInstances(false, true, false).Count >= 16)
				{
					log(String.Format("DBAction.CheckAndSetNewInstanceName: InstanceCountAlreadyExhaustedError -> dbOps.findSQLInstances(false, true, false).Count = {0} >= 16, prefix = '{1}'", dbOps.findSQLInstances(false, true, false).Count, prefix));
					session.Property[prefix + "_NEW_INSTANCE_ERROR"] = new InstanceCountAlreadyExhaustedError().Message;
				}
				else
				{
					// get a current collection of localInstances
					ArrayList localInstances = dbOps.findSQLInstances(false, true, false);

					// get a list of concurrent exclusions which have been created in the current installation run:
					ArrayList conflictingInstances = findExclusions(prefix);
					foreach (string conflictingInstance in conflictingInstances)// iterate over the list of conflictingInstances to check for their availability in the list of the localInstances
					{
						log (String.Format("DBAction.CheckAndSetNewInstanceName: conflictingInstance = {0}, prefix = '{1}'", conflictingInstance, prefix));
						if (!localInstances.Contains(conflictingInstance)) // add a conflictingInstance which is not present in the list of localInstances
						{
							log (String.Format("DBAction.CheckAndSetNewInstanceName: localInstances.Add(conflictingInstance) = {0}, prefix = '{1}'", conflictingInstance, prefix));
							localInstances.Add(conflictingInstance);
						}
					}

					// Example: 14 existing instances plus 2 planned ones that do not exist yet
					// give 16, so the request is refused with the will-exhaust message.
					if(localInstances.Count >= 16) // check if the sum of independent instances in localInstances > max possible count of independent instances
					{
						log (String.Format("DBAction.CheckAndSetNewInstanceName: InstanceCountWillExhaustError -> localInstances.Count = {0} >= 16, prefix = '{1}'", localInstances.Count, prefix));
						session.Property[prefix + "_NEW_INSTANCE_ERROR"] = new InstanceCountWillExhaustError().Message;
					}
					else
					{
						// Accepted: for name "APP1" on machine "HOST", the server becomes
						// "HOST\APP1" and the service "MSSQL$APP1".
						session.Property[prefix + "_INSTANCENAME_DLG"] = inst;
						session.Property[prefix + "_INSTANCENAME"] = inst;
						session.Property[prefix + "_SERVERNAME"] = Environment.MachineName + "\\" + inst;
						session.Property[prefix + "_SERVICENAME"] = "MSSQL$" + inst;
					}
				}
			}
			else if ("UNNAMED".Equals(session.Property[prefix + "_NEW_INSTANCE_TYPE"]))
			{
				// DBDefaultInstance holds "1" after CountSQLInstances finds an unnamed instance,
				// so evaluating its value as a condition is True; the fresh enumeration also
				// catches an existing "(LOCAL)" entry.
				if (session.EvaluateCondition(session.Property["DBDefaultInstance"]) == Condition.True || dbOps.findSQLInstances(false, true, false).Contains("(LOCAL)"))
				{
					session.Property [prefix + "_NEW_INSTANCE_ERROR"] = new DefaultInstanceAlreadyExistsError().Message;
				}
				else
				{
					// A new default instance shows as "(LOCAL)" in the dialog, has an empty
					// instance name and uses the fixed service name MSSQLSERVER.
					session.Property[prefix + "_INSTANCENAME_DLG"] = "(LOCAL)";
					session.Property[prefix + "_INSTANCENAME"] = "";
					session.Property[prefix + "_SERVERNAME"] = "(LOCAL)";
					session.Property[prefix + "_SERVICENAME"] = "MSSQLSERVER";
					session.Property[prefix + "_NEW_INSTANCE_ERROR"] = "";
				}
			}
			else
			{
				// This exception is not caught here and reaches the caller of the custom action.
				throw new Exception("Invalid " + prefix + "_NEW_INSTANCE_TYPE: " + session.Property[prefix + "_NEW_INSTANCE_TYPE"]);
			}

			// Loop over all database instances to be installed (ACEDB, SHELLDB...) to ensure that
			// their server property follows the server of the above selected or created sql server instance.
			// Also check if the database to install already exists in that SQL server instance;
			// problems are reported in the property "_NEW_INSTANCE_ERROR".
			using (Database db = session.ActiveDatabase)
			{
				// ACEDB keeps its own server: the copy below is skipped whenever the current
				// prefix or the row is ACEDB. Rows on a different server are skipped, and when the
				// current prefix is ACEDB only the ACEDB row is checked.
				using (View view = GetView(db))
				{
					view.Execute();
					while (true)
					{
						using (Record rec = view.Fetch())
						{
							if (rec == null) break;
							
							string mPrefix = rec.GetString((int) DBField.PropertyPrefix);
							log (String.Format("DBAction.CheckAndSetNewInstanceName: mPrefix = {0}", mPrefix));
							if (prefix != "ACEDB" && mPrefix != "ACEDB")
							{
								session.Property[mPrefix + "_SERVERNAME"] = session.Property[prefix + "_SERVERNAME"];
								log (String.Format("DBAction.CheckAndSetNewInstanceName: session.Property[{0}_SERVERNAME] = session.Property[{1}_SERVERNAME] = {2}", mPrefix, prefix, session.Property[prefix + "_SERVERNAME"]));
							}
							// Compared after the copy above, so for non-ACEDB pairs this
							// comparison always matches unless one side is ACEDB.
							if (!session.Property[prefix + "_SERVERNAME"].Equals(session.Property[mPrefix + "_SERVERNAME"]))
							{
								log (String.Format("DBAction.CheckAndSetNewInstanceName: session.Property[{0}_SERVERNAME] = {1}, session.Property[{2}_SERVERNAME] = {3}", prefix, session.Property[prefix + "_SERVERNAME"], mPrefix, session.Property[mPrefix + "_SERVERNAME"]));
								continue;
							}
							
							if (prefix == "ACEDB" && mPrefix != "ACEDB")
								continue;

							// Check if databases to install are already present
							if (session.EvaluateCondition (mPrefix + "_EXISTS") == Condition.False) {
								try {
									log ("DBAction.CheckAndSetNewInstanceName: before checkDatabase 2nd time");
									// An existing database counts as a conflict only when its
									// row's AddCondition holds and a DBNAME is set; the error is
									// caught just below and appended.
									bool dbPresent = dbOps.checkDatabase (session.Property [prefix + "_SERVERNAME"], session.Property [mPrefix + "_DBNAME"]);
									if (dbPresent) {
										if (session.EvaluateCondition (rec.GetString ((int)DBField.AddCondition)) == Condition.True && session.EvaluateCondition (mPrefix + "_DBNAME") == Condition.True) {
											throw new DatabaseAlreadyExistsError (session.Property [prefix + "_SERVERNAME"], session.Property [mPrefix + "_DBNAME"]);
										}
									}
									else
									{
										session.Property [mPrefix + "_EXISTS"] = "";
									}
									log (String.Format ("DBAction.CheckAndSetNewInstanceName: after checkDatabase 2nd time session.Property[mPrefix + _DBNAME]={1} dbPresent = {0}", dbPresent, session.Property [mPrefix + "_DBNAME"]));
								} catch (CAError e) {
									// Messages accumulate with CRLF separators, so several
									// databases can report problems in one pass.
									session.Property [prefix + "_NEW_INSTANCE_ERROR"] += e.Message + "\r\n";
								}
							}

							// Only databases still missing that will actually be added are checked
							// for creatability with the formatted Path and File texts.
							if (session.EvaluateCondition (mPrefix + "_EXISTS") == Condition.False &&
								session.EvaluateCondition (rec.GetString ((int) DBField.AddCondition)) == Condition.True &&
								session.EvaluateCondition (mPrefix + "_DBNAME") == Condition.True) {
								try {
									// The Path and File column texts are wrapped in records so
									// session.FormatRecord can resolve the references they
									// contain.
									using (Record path = new Record (rec.GetString ((int) DBField.Path))) {
										using (Record file = new Record (rec.GetString ((int) DBField.File))) {
											dbOps.checkNewDatabase (session.Property [mPrefix + "_DBNAME"], session.FormatRecord(path), session.FormatRecord(file), dbOps.isSQLServerLocal(session.Property[prefix + "_SERVERNAME"]));
										}
									}
								}
								catch (CAError e) {
									session.Property [prefix + "_NEW_INSTANCE_ERROR"] += e.Message + "\r\n";
								}
							}
						}
					}
				}
			}
			return MSIError.Success;
		}

		/// <summary>
		/// Splits a connection string into a Hashtable: parts are separated by ';' and each part
		/// must contain exactly one '='. Empty parts are skipped; parts with no '=' or several are
		/// logged and dropped. Keys keep their case and spacing, so "Server=X" is stored under
		/// "Server" and "SERVER =X" under "SERVER ". Example: "SERVER=HOST\APP1;DATABASE=Main;"
		/// gives SERVER = "HOST\APP1" and DATABASE = "Main".
		/// </summary>
		private Hashtable parseConnString (string connString)
		{
			Hashtable res = new Hashtable ();

			log ("DBAction.parseConnString: Parsing connection string");

			string[] cParts = connString.Split (new char[]{ ';' });
			foreach (string cPart in cParts) {
				if (cPart.Length == 0)
					continue;

				string[] keyValue = cPart.Split (new char[]{'='});

				if (keyValue.Length != 2) {
					log ("DBAction.parseConnString:  found unparseable connection string part (does not follow 'key=value'): " + cPart);
					// throw away and keep parsing the rest
					continue;
				}

				// Hashtable.Add throws on a repeated key, so a string with SERVER twice makes
				// ParseConnectString return InstallFailure.
				res.Add (keyValue [0], keyValue [1]);
			}
			return res;
		}


		/// <summary>
		/// Fills the current prefix's server, instance, service and database properties from
		/// PREFIX_CONNECTSTRING, whose SERVER and DATABASE keys must be upper case. A missing
		/// string or key throws a CAError, which the catch turns into InstallFailure. Properties
		/// written before the failure stay set: a missing DATABASE still leaves PREFIX_SERVERNAME
		/// updated.
		/// </summary>
		public MSIError ParseConnectString ()
		{
			try
			{
				string prefix = getPrefix();
				log ("DBAction.ParseConnectString(" + prefix + ")");
                session.Property[prefix + "_CONNECTSTRING_ERROR"] = "";
				string cString = session.Property [prefix + "_CONNECTSTRING"];
				if (cString == null || cString.Length == 0)
					throw new NoConnectStringError( prefix );

				Hashtable cParts = parseConnString (cString);

                string server = (string)cParts["SERVER"];
                if (server == null || server.Length == 0)
                    throw new ConnectStringKeyMissingError(prefix, "SERVER");
                session.Property[prefix + "_SERVERNAME"] = server;

                // A server of "(LOCAL)" in any case, or any name without a backslash, is treated
                // as a default instance; "HOST" gives instance name "HOST" and service
                // "MSSQLSERVER".
                if (server.ToUpper() == "(LOCAL)" || !server.Contains("\\"))
                {
                    session.Property[prefix + "_INSTANCENAME_DLG"] = server;
                    session.Property[prefix + "_INSTANCENAME"] = server;
                    session.Property[prefix + "_SERVICENAME"] = "MSSQLSERVER"; // sqlInstanceServiceName should be MSSQLSERVER or MSSQL$PREFIX_DBNAME
                }
                else
                {
                    // Only the second backslash-separated part is used: "HOST\APP1" gives "APP1"
                    // and service "MSSQL$APP1", and "A\B\C" gives "B".
                    session.Property[prefix + "_INSTANCENAME_DLG"] = server.Split(new char[] { '\\' })[1];
                    session.Property[prefix + "_INSTANCENAME"] = server.Split(new char[] { '\\' })[1];
                    session.Property[prefix + "_SERVICENAME"] = "MSSQL$" + session.Property[prefix + "_INSTANCENAME"]; // sqlInstanceServiceName should be MSSQLSERVER or MSSQL$PREFIX_DBNAME
                }

				// DATABASE goes to PREFIX_DATABASE, not PREFIX_DBNAME, which CheckDatabases and
				// the record builders read.
				string database = (string) cParts["DATABASE"];
				if (database == null || database.Length == 0)
					throw new ConnectStringKeyMissingError (prefix, "DATABASE");
				session.Property[prefix + "_DATABASE"] = database;
			}
			catch(Exception ex)
			{
                log("Exception in DBAction.ParseConnectString:");
                log(ex.ToString());
                if (ex is ExternalException)
                    log("DBAction.ParseConnectString: ExternalException error code: " + ((ExternalException)ex).ErrorCode.ToString());
                if (ex is TargetInvocationException)
                    log("DBAction.ParseConnectString: TargetInvocationException inner stacktrace: " + ex.StackTrace);

                return MSIError.InstallFailure;
            }

			return MSIError.Success;
		}


		/// <summary>
		/// Validates PREFIX_SERVERNAME with PREFIX_AUTH credentials in stages: version range and
		/// language, edition, locality, security mode, a test connection, then each SQLDatabases
		/// row on that server, and finally the instance count for NextDB. Connection failures in
		/// the first two stages append to PREFIX_ERROR, copy it into PREFIX_CONNECT_ERROR and
		/// return Success so the dialog can show the text. Unexpected exceptions, such as an
		/// unparsable version bound, return InstallFailure.
		/// </summary>
		public MSIError ValidateDB ()
		{
			try
			{
				string prefix = getPrefix();
                log("DBAction.ValidateDB:(" + prefix + ")");
                // Every output property is cleared first so results of an earlier validation
                // cannot survive; for any prefix other than ACEDB, the shared DB9000, FILTERDB,
                // AUDITDB and SHELLDB flags are cleared as well.
                session.Property[prefix + "_ERROR"] = "";
				session.Property[prefix + "_SECURITYMODE"] = "";
				session.Property[prefix + "_VERSIONOK"] = "";
				session.Property[prefix + "_LANGUAGE"] = "";
				session.Property[prefix + "_EDITION"] = "";
				session.Property[prefix + "_LOCAL"] = "";
				session.Property[prefix + "_REMOTESQLPATH"] = "";
				session.Property [prefix + "_CONNECT_ERROR"] = "";
				if (prefix != "ACEDB"){
					session.Property ["DB9000_LOCAL"] = "";
					session.Property ["FILTERDB_LOCAL"] = "";
					session.Property ["AUDITDB_LOCAL"] = "";
					session.Property ["SHELLDB_LOCAL"] = "";
					session.Property ["DB9000_REMOTESQLPATH"] = "";
					session.Property ["FILTERDB_REMOTESQLPATH"] = "";
					session.Property ["AUDITDB_REMOTESQLPATH"] = "";
				}

				// A null server name throws at the ToUpper calls below and ends in InstallFailure.
				string sqlInstance =  session.Property [prefix + "_SERVERNAME"];  // sqlInstance should format in the MSI property should be LOCALHOST or LOCALHOST\MYINSTANCE
                log("DBAction.ValidateDB: Reporting Service SQL Server instancename = " + sqlInstance);
                string sqlAuth = session.Property [prefix + "_AUTH"];
                string user = string.Empty;
				string tmpUser = session.Property[prefix + "_USER"];
                string password = string.Empty;
				string tmpPassword = session.Property [prefix + "_PASS"];
				// With "NT" authentication user and password are null and only the single-argument
				// helper overloads are used; the raw property values are kept in tmpUser and
				// tmpPassword for the finally block.
				if (sqlAuth == "NT"){
					user = null;
					password = null;
				} else {
					user = session.Property [prefix + "_USER"];
					password = session.Property [prefix + "_PASS"];
				}
				log (String.Format ("DBAction.ValidateDB: SQL Authentication = '{0}'", sqlAuth));

				string sqlInstanceServiceName = string.Empty;
                string serverName = string.Empty;
				// "(LOCAL)" or this machine's name means the default instance and service
				// MSSQLSERVER. Otherwise, "HOST\APP1" gives service "MSSQL$APP1" and server
				// "HOST". A remote name without a backslash, such as "OTHER", gives "MSSQL$OTHER"
				// and "OTHER", because IndexOf returns -1 and Substring(0) keeps the whole string.
				if (sqlInstance.ToUpper().Equals("(LOCAL)") || sqlInstance.ToUpper().Equals(Environment.MachineName.ToUpper()))
				{
					log (String.Format ("DBAction.ValidateDB: sqlInstance = '{0}'", sqlInstance));
					sqlInstanceServiceName = "MSSQLSERVER";
					log (String.Format ("DBAction.ValidateDB: new sqlInstanceServiceName = '{0}' because of the unnamed instance", sqlInstanceServiceName));

					serverName = sqlInstance; // serverName in the MSI Property should be LOCALHOST
					log (String.Format ("DBAction.ValidateDB: new serverName = '{0}' because of the unnamed instance", serverName));
				}
				else
				{
					sqlInstanceServiceName = "MSSQL$" + sqlInstance.Substring(sqlInstance.IndexOf("\\") + 1);
					log (String.Format ("DBAction.ValidateDB: sqlInstanceServiceName = '{0}'", sqlInstanceServiceName));
					
					serverName = sqlInstance.Split(new char[]{'\\'})[0];
					log (String.Format ("DBAction.ValidateDB: serverName = '{0}'", serverName));
				}
				
				string searchInstancenameForRegistry = string.Empty;

				// Check if the SQL Server is on the local machine: 
				// set local SQL Server property which allows operations on the local SQL Server 
				// (create db, detach/attach, manipulate the ERRORLOG for the server compatibility level):
				bool isLocal = dbOps.isSQLServerLocal(sqlInstance); 

				// Same test as above; it also records NAMED or UNNAMED and the name later looked
				// up in the registry.
				if (sqlInstance.ToUpper().Equals("(LOCAL)") || sqlInstance.ToUpper().Equals(Environment.MachineName.ToUpper()))
				{
					session.Property [prefix + "_INSTANCENAME_DLG"] = "(LOCAL)";
					session.Property [prefix + "_INSTANCENAME"] = "";
					session.Property [prefix + "_SERVICENAME"] = "MSSQLSERVER";
					session.Property [prefix + "_NEW_INSTANCE_TYPE"] = "UNNAMED";
					// for registry checking:
					searchInstancenameForRegistry = "MSSQLSERVER";
				}
				else
				{
					session.Property [prefix + "_INSTANCENAME_DLG"] = sqlInstance.Substring(sqlInstance.IndexOf("\\") + 1);
					session.Property [prefix + "_INSTANCENAME"] = sqlInstance.Substring(sqlInstance.IndexOf("\\") + 1);
					session.Property [prefix + "_SERVICENAME"] = "MSSQL$" + sqlInstance.Substring(sqlInstance.IndexOf("\\") + 1);
					session.Property [prefix + "_NEW_INSTANCE_TYPE"] = "NAMED";
					// for registry checking:
					searchInstancenameForRegistry = sqlInstance.Substring(sqlInstance.IndexOf("\\") + 1);
				}

				// All six bounds have to be integer properties; int.Parse throws on a missing or
				// non-numeric value.
				int lowestMajorVersion = int.Parse(session.Property["LowestSqlMajorVersion"]);
				int lowestMinorVersion = int.Parse(session.Property["LowestSqlMinorVersion"]);
				int lowestBuildNumber = int.Parse(session.Property["LowestSqlBuildNumber"]);
				int highestMajorVersion = int.Parse(session.Property["HighestSqlMajorVersion"]);
				int highestMinorVersion = int.Parse(session.Property["HighestSqlMinorVersion"]);
				int highestBuildNumber = int.Parse(session.Property["HighestSqlBuildNumber"]);
				int serverMajorVersion = -1;
				int serverMinorVersion = -1;
				int serverBuildNumber = -1;
				string edition = string.Empty;
				string language = "";

				// Created before the try so the finally block always has an object to disconnect,
				// even if setup fails.
				Microsoft.SqlServer.Management.Smo.Server sqlValidateCheckServer = new Microsoft.SqlServer.Management.Smo.Server();
				try
				{
					log(String.Format("DBAction.ValidateDB: Try to connect the SQL Server with instancename '{0}'", sqlInstance));
                    if (sqlAuth == "NT")
					{
						sqlValidateCheckServer = dbOps.setupSQLServerConnection (sqlInstance);
					}
					else
					{
						sqlValidateCheckServer = dbOps.setupSQLServerConnection (sqlInstance, sqlAuth, user, password);
					}
					sqlValidateCheckServer.ConnectionContext.Connect ();
					log(String.Format("DBAction.ValidateDB: Chosen SQL Server with instancename '{0}' can be connected", sqlInstance));
					string dbVersion = sqlValidateCheckServer.Information.Version.ToString();
					log(String.Format("DBAction.ValidateDB: Version string of SQL Server with instancename '{0}': {1}", sqlInstance, dbVersion));
					serverMajorVersion = sqlValidateCheckServer.ConnectionContext.ServerVersion.Major;
					serverMinorVersion = sqlValidateCheckServer.ConnectionContext.ServerVersion.Minor;
					serverBuildNumber = sqlValidateCheckServer.ConnectionContext.ServerVersion.BuildNumber;
					log(String.Format("DBAction.ValidateDB: Version string of SQL Server with instancename '{0}' in parts: majorVersion = '{1}', minorVersion = '{2}', buildNumber = '{3}'", sqlInstance, serverMajorVersion, serverMinorVersion, serverBuildNumber));
					// The version checks compare major, then minor, then build. With a lowest of
					// 11.0.2100 and a highest of 15.0.4000, server 15.0.2000 passes the lower
					// bound on major and the upper bound on build, while 15.0.4001 fails the upper
					// bound.
					log(String.Format("DBAction.ValidateDB: Got SQL server version: '{0}.{1}.{2}'", serverMajorVersion, serverMinorVersion, serverBuildNumber));

					//check the version (lowest supported version <= serverVersion <= highestsupported version)
					if( (serverMajorVersion > lowestMajorVersion)
						|| (serverMajorVersion == lowestMajorVersion && serverMinorVersion > lowestMinorVersion)
						|| (serverMajorVersion == lowestMajorVersion && serverMinorVersion == lowestMinorVersion && serverBuildNumber >= lowestBuildNumber) )
					{
						log ("  DBAction.ValidateDB: Version lower bound OK: " + dbVersion + " >= " + lowestMajorVersion.ToString() + "." + lowestMinorVersion.ToString() + "." + lowestBuildNumber.ToString());
						if( (serverMajorVersion < highestMajorVersion)
							|| (serverMajorVersion == highestMajorVersion && serverMinorVersion < highestMinorVersion)
							|| (serverMajorVersion == highestMajorVersion && serverMinorVersion == highestMinorVersion && serverBuildNumber <= highestBuildNumber) )
						{
							log ("  DBAction.ValidateDB: Version upper bound OK: " + dbVersion + " <= " + highestMajorVersion.ToString() + "." + highestMinorVersion.ToString() + "." + highestBuildNumber.ToString());
							session.Property [prefix + "_VERSIONOK"] = "1";
						}
						else
						{
							log ("  DBAction.ValidateDB: Version upper bound NOT OK: " + dbVersion + " > " + highestMajorVersion.ToString() + "." + highestMinorVersion.ToString() + "." + highestBuildNumber.ToString());
							session.Property [prefix + "_VERSIONOK"] = "";
							session.Property [prefix + "_ERROR"] += new SQLVersionTooHighError( dbVersion , highestMajorVersion.ToString() + "." + highestMinorVersion.ToString() + "." + highestBuildNumber.ToString() ).Message + "\r\n";
						}
					}
					else
					{
						log ("  DBAction.ValidateDB: Version lower bound NOT OK: " + dbVersion + " < " + lowestMajorVersion.ToString() + "." + lowestMinorVersion.ToString() + "." + lowestBuildNumber.ToString());
						session.Property [prefix + "_VERSIONOK"] = "";
						// A version below the lowest bound leaves VERSIONOK empty, but the message
						// is suppressed when PREFIX_MSDE_UPGRADE is "1".
						if(session.EvaluateCondition(prefix + "_MSDE_UPGRADE <> \"1\"") == Condition.True)
						{
							session.Property [prefix + "_ERROR"] += new SQLVersionTooLowError( dbVersion , lowestMajorVersion.ToString() + "." + lowestMinorVersion.ToString() + "." + lowestBuildNumber.ToString() ).Message + "\r\n";
						}
					}

					// IS-7722 Database compatibility level and server upgrade:
					// add the update of the RSDB_SSRS_serverName for database compatibility level update
					if (serverMajorVersion >= 14 /* Microsoft SQL Server 2017*/ && prefix.Contains("LOGDB"))
					{
						// For major version 14 and above and a prefix containing "LOGDB",
						// RSDB_SSRS_SERVERNAME receives the host part computed above, not the full
						// instance string.
						log ("DBAction.ValidateDB: SQL2017 LogDB Identified updating RSDB_SSRS_ServerName");
						session.Property ["RSDB_SSRS_SERVERNAME"] = serverName;
					}

					// The language reported by the server is stored first; on a local server
					// SetSQLServerLanguage may overwrite it with the registry value, and its
					// return code is ignored.
					language = sqlValidateCheckServer.Information.Language.ToString();
					log(String.Format("DBAction.ValidateDB: Language string: {0}", language));
					session.Property [prefix + "_LANGUAGE"] = language;
					if (isLocal)
					{
						string instanceName = SearchAndSetInstanceNameForRegistry(searchInstancenameForRegistry);
						if (instanceName != null)
						{
							SetSQLServerLanguage(instanceName, prefix);
						}
						else
						{
							log("DBAction.ValidateDB: Problem evaluating the SQL server language ID, " + prefix + "_LANGUAGE was set to " + language);
						}
					}
				}
				catch(Exception ex)
				{
					// Connection failures get their message wrapped in SQLConnectError; when the
					// inner SqlException carries the error code tested here, its own message is
					// appended as well.
					if (ex is  ConnectionFailureException)
					{
						string mess = "\r\n" + ex.Message + "\r\n";
						log("DBAction.ValidateDB: ConnectionFailureException: " + mess);
						if (ex.InnerException is SqlException && ((SqlException)ex.InnerException).ErrorCode == -2146232060)
						{
							mess += "\r\n" + ((SqlException)ex.InnerException).Message;
							log("DBAction.ValidateDB: InnerException in ConnectionFailureException: " + mess);
						}
						session.Property [prefix + "_ERROR"] += new SQLConnectError(mess).Message + "\r\n";
					}
					else
					{
						string mess = "\r\n" + ex.Message;
						log("DBAction.ValidateDB: Exception in DBAction: 'else' path " + mess);
						session.Property [prefix + "_ERROR"] += new SQLConnectError (mess).Message + "\r\n";
					}

					log(String.Format("DBAction.ValidateDB: Chosen SQL Server with instancename {0} cannot be connected!", sqlInstance));
					// PREFIX_CONNECT_ERROR mirrors the whole accumulated PREFIX_ERROR text, and
					// the early return skips every later stage.
					session.Property [prefix + "_CONNECT_ERROR"] = session.Property [prefix + "_ERROR"];
					return MSIError.Success;
				}
				finally
				{
				  // Runs on every exit from the try, including the early return in the catch.
				  sqlValidateCheckServer.ConnectionContext.Disconnect();
				}

				Microsoft.SqlServer.Management.Smo.Server sqlEditionGetterServer = new Microsoft.SqlServer.Management.Smo.Server();
				try
				{
					log(String.Format("DBAction.ValidateDB: Try to connect the SQL Server with instancename '{0}' to get the Edition", sqlInstance));
                    // The helper may rewrite sqlInstance here, and the rewritten string is what
                    // all later connections and the per-row server comparison use.
                    sqlInstance = dbOps.checkAndSetInstanceString(sqlInstance);
                    if (sqlAuth == "NT")
					{
						sqlEditionGetterServer = dbOps.setupSQLServerConnection(sqlInstance);
					}
					else
					{
						sqlEditionGetterServer = dbOps.setupSQLServerConnection(sqlInstance, sqlAuth, user, password);
					}
					sqlEditionGetterServer.ConnectionContext.Connect();
					edition = sqlEditionGetterServer.Information.Edition.ToString();
					session.Property [prefix + "_EDITION"] = edition;
				}
			    catch(Exception ex)
			    {
					if (ex is  ConnectionFailureException)
					{
						string mess = "\r\n" + ex.Message+ "\r\n";
						log("DBAction.ValidateDB: ConnectionFailureException: get edition: " + mess);
						if (ex.InnerException is SqlException && ((SqlException)ex.InnerException).ErrorCode == -2146232060)
						{
							mess += "\r\n" + ((SqlException)ex.InnerException).Message;
							log("DBAction.ValidateDB: InnerException in ConnectionFailureException: get edition: " + mess);
						}
						session.Property [prefix + "_ERROR"] += new SQLConnectError(mess).Message + "\r\n";
					}
					else
					{
						string mess = "\r\n" + ex.Message;
						log("DBAction.ValidateDB: Exception in DBAction: get edition: " + mess);
						session.Property [prefix + "_ERROR"] += new SQLConnectError (mess).Message + "\r\n";
					}

					log(String.Format("DBAction.ValidateDB: Chosen SQL Server with instancename {0} cannot be connected to retrieve the Edition", sqlInstance));
					session.Property [prefix + "_CONNECT_ERROR"] = session.Property [prefix + "_ERROR"];
					return MSIError.Success;
			    }
				finally
				{
					sqlEditionGetterServer.ConnectionContext.Disconnect();
				}

				// Locality sets PREFIX_LOCAL, which CreateActionRecord later reads to choose
				// between the local and the remote data path. The registry language lookup is
				// repeated here.
				if (isLocal)
				{
					log(String.Format("DBAction.ValidateDB: Chosen SQL Server with instancename {0} is on the local computer", sqlInstance));
					session.Property [prefix + "_LOCAL"] = "1";
					log(String.Format("DBAction.ValidateDB: session.Property[{0}_LOCAL] was set to '1'", prefix));
					if (prefix != "ACEDB")
					{
						session.Property ["DB9000_LOCAL"] = "1";
						session.Property ["FILTERDB_LOCAL"] = "1";
						session.Property ["AUDITDB_LOCAL"] = "1";
						session.Property ["SHELLDB_LOCAL"] = "1";
						log("DBAction.ValidateDB: session.Property[DB9000_LOCAL] was set to '1'");
						log("DBAction.ValidateDB: session.Property[FILTERDB_LOCAL] was set to '1'");
						log("DBAction.ValidateDB: session.Property[AUDITDB_LOCAL] was set to '1'");
						log("DBAction.ValidateDB: session.Property[SHELLDB_LOCAL] was set to '1'");
					}
					string instanceName = SearchAndSetInstanceNameForRegistry(searchInstancenameForRegistry);
					if (instanceName != null)
					{
						SetSQLServerLanguage(instanceName, prefix);
					}
					else
					{
						log(String.Format("DBAction.ValidateDB: Problem evaluating the SQL server language ID, {0}_LANGUAGE was set to {1}", prefix, language));
					}
				}
				else
				{
					log(String.Format("DBAction.ValidateDB: Chosen SQL Server with instancename {0} is on a remote computer", sqlInstance));
					session.Property [prefix + "_LOCAL"] = "";
					log(String.Format("DBAction.ValidateDB: session.Property[{0}_LOCAL] was set to ''", prefix));
					if (prefix != "ACEDB")
					{
						session.Property ["DB9000_LOCAL"] = "";
						session.Property ["FILTERDB_LOCAL"] = "";
						session.Property ["AUDITDB_LOCAL"] = "";
						log("DBAction.ValidateDB: session.Property[DB9000_LOCAL] was set to ''");
						log("DBAction.ValidateDB: session.Property[FILTERDB_LOCAL] was set to ''");
						log("DBAction.ValidateDB: session.Property[AUDITDB_LOCAL] was set to ''");
					}
				}

				// Reads the current login mode. Any mode other than Mixed is reported as an error
				// only when PREFIX_SET_SECURITYMODE is negative, meaning the mode may not be
				// changed. These messages are appended without a trailing line break.
				Microsoft.SqlServer.Management.Smo.ServerLoginMode sqlSecurityMode ;
				if (sqlAuth == "NT")
				{
					sqlSecurityMode = dbOps.getSecurityMode(sqlInstance);
				}
				else
				{
					sqlSecurityMode = dbOps.getSecurityMode(sqlInstance, sqlAuth, user, password);
				}
				switch (sqlSecurityMode)
				{
					case Microsoft.SqlServer.Management.Smo.ServerLoginMode.Normal:
						session.Property [prefix + "_SECURITYMODE"] = "Normal";
						if(session.EvaluateCondition(prefix + "_SET_SECURITYMODE < 0") == Condition.True)
							session.Property [prefix + "_ERROR"] += new SQLSecurityModeError( "Normal" , "Mixed" ).Message;
						break;
					case Microsoft.SqlServer.Management.Smo.ServerLoginMode.Integrated:
						session.Property [prefix + "_SECURITYMODE"] = "Integrated";
						if(session.EvaluateCondition(prefix + "_SET_SECURITYMODE < 0") == Condition.True)
							session.Property [prefix + "_ERROR"] += new SQLSecurityModeError( "Integrated" , "Mixed" ).Message;
						break;
					case Microsoft.SqlServer.Management.Smo.ServerLoginMode.Mixed:
						session.Property [prefix + "_SECURITYMODE"] = "Mixed";
						break;
					case Microsoft.SqlServer.Management.Smo.ServerLoginMode.Unknown:
						session.Property [prefix + "_SECURITYMODE"] = "Unknown";
						if(session.EvaluateCondition(prefix + "_SET_SECURITYMODE < 0") == Condition.True)
							session.Property [prefix + "_ERROR"] += new SQLSecurityModeError( sqlSecurityMode.ToString() , "Mixed" ).Message;
						break;
					default: break;
				}

				Microsoft.SqlServer.Management.Smo.Server sqlDBConnect = new Microsoft.SqlServer.Management.Smo.Server();
				try
				{
					if (sqlAuth == "NT")
					{
						sqlDBConnect = dbOps.setupSQLServerConnection(sqlInstance);
					}
					else
					{
						sqlDBConnect = dbOps.setupSQLServerConnection(sqlInstance, sqlAuth, user, password);
					}

					// When the mode is not Mixed and may be changed, the server is switched to
					// Mixed and restarted before the test connection; the finally block switches
					// it back.
					if (sqlSecurityMode != Microsoft.SqlServer.Management.Smo.ServerLoginMode.Mixed && session.EvaluateCondition(prefix + "_SET_SECURITYMODE >= 0") == Condition.True)
					{
						log(String.Format("DBAction.ValidateDB: Set the security mode of SQL Server '{0}' temporarily to 'mixed', actual '{1}'", sqlInstance, sqlSecurityMode.ToString()));
						if (sqlAuth == "NT")
						{
							dbOps.setSecurityMode(sqlInstance, Microsoft.SqlServer.Management.Smo.ServerLoginMode.Mixed, sqlInstanceServiceName);
						}
						else
						{
							dbOps.setSecurityMode(sqlInstance, Microsoft.SqlServer.Management.Smo.ServerLoginMode.Mixed, sqlInstanceServiceName, sqlAuth, user, password);
						}
						dbOps.restartSQLServer(serverName, sqlInstanceServiceName, user, password, sqlInstance);
					 }

					log(String.Format("DBAction.ValidateDB: Try to connect to SQL Server '{0}' to verify the connection.", sqlInstance));
					 // If reading the edition fails after connecting, only a generic "---"
					 // connection error is recorded. In the outer catch only
					 // ConnectionFailureException is recorded, so other exceptions are logged and
					 // validation continues.
					 sqlDBConnect.ConnectionContext.Connect();
					 try
					 {
						 string serverEdition = sqlDBConnect.Information.Edition;
						 log(String.Format("DBAction.ValidateDB: Testconnection to SQL Server '{0}' successfull. Edition of the SQL Server is '{1}'", sqlInstance, serverEdition));
					 }
					 catch(Exception ex)
					 {
						 log(String.Format("DBAction.ValidateDB: Exception during Testconnection to SQL Server '{0}', Message: '{1}'", sqlInstance, ex.Message));
						 session.Property [prefix + "_ERROR"] += new SQLConnectError( "---").Message + "\r\n";
						 session.Property [prefix + "_CONNECT_ERROR"] = session.Property [prefix + "_ERROR"];
					 }
				}
				catch(Exception ex)
				{
					log(String.Format("DBAction.ValidateDB: Connection with SQL Server with given credentials user = '{0}', password = '{1}' -> instanceName = '{2}' failed!", user, "*****", sqlInstance));
					if (ex is  ConnectionFailureException)
					{
						string mess;
						if (ex.InnerException is SqlException)
							mess = ((SqlException)ex.InnerException).Message;
						else
							mess = ex.Message;

						session.Property [prefix + "_ERROR"] += new SQLConnectError (mess).Message + "\r\n";
						session.Property [prefix + "_CONNECT_ERROR"] = session.Property [prefix + "_ERROR"];
					}
				}
				finally
				{
					log(String.Format("DBAction.ValidateDB: Closing connection to SQL Server '{0}'", sqlInstance));
					sqlDBConnect.ConnectionContext.Disconnect();

					// The restore uses the same condition as the switch and the original mode
					// captured earlier, so it runs even when the switch or the connection failed
					// partway.
					if (sqlSecurityMode != Microsoft.SqlServer.Management.Smo.ServerLoginMode.Mixed && session.EvaluateCondition(prefix + "_SET_SECURITYMODE >= 0") == Condition.True)
					{
						if (sqlAuth == "NT")
						{
							dbOps.setSecurityMode(sqlInstance, sqlSecurityMode, sqlInstanceServiceName);
						}
						else
						{
							dbOps.setSecurityMode(sqlInstance, sqlSecurityMode, sqlInstanceServiceName, sqlAuth, user, password);
						}
						log(String.Format("DBAction.ValidateDB: Reset the security mode of SQL Server '{0}' to '{1}'", sqlInstance, sqlSecurityMode.ToString()));
						dbOps.restartSQLServer(serverName, sqlInstanceServiceName, user, password, sqlInstance);
					}
					// The credential properties are written back from the values read at the
					// start, whatever the authentication type.
					session.Property [prefix + "_USER"] = tmpUser;
					session.Property [prefix + "_PASS"] = tmpPassword;
				}

				// Same per-database pass as in CheckAndSetNewInstanceName, but it uses the current
				// credentials, compares against sqlInstance as returned by
				// checkAndSetInstanceString, and records the remote data path.
				using (Database db = session.ActiveDatabase)
				{
					using (View view = GetView(db))
					{
						view.Execute();
						while (true)
						{
							using (Record rec = view.Fetch())
							{
								if (rec == null) break;
								
								string mPrefix = rec.GetString((int) DBField.PropertyPrefix);
								log (String.Format("DBAction.ValidateDB: mPrefix = {0}", mPrefix));
								if (prefix != "ACEDB" && mPrefix != "ACEDB")
								{
									session.Property[mPrefix + "_SERVERNAME"] = session.Property[prefix + "_SERVERNAME"];
									log (String.Format("DBAction.ValidateDB: session.Property[{0}_SERVERNAME] = session.Property[{1}_SERVERNAME] = {2}", mPrefix, prefix, session.Property[prefix + "_SERVERNAME"]));
								}
								// Rows match only when their server property equals sqlInstance
								// exactly, so a rewrite by checkAndSetInstanceString can make rows
								// be skipped.
								if (!sqlInstance.Equals(session.Property[mPrefix + "_SERVERNAME"]))
								{
									log (String.Format("DBAction.ValidateDB: sqlInstance = {0}, session.Property[{1}_SERVERNAME] = {2}", sqlInstance, mPrefix, session.Property[mPrefix + "_SERVERNAME"]));
									continue;
								}
								
								if (prefix == "ACEDB" && mPrefix != "ACEDB")
									continue;

								// Check if databases to install are already present
								if (session.EvaluateCondition (mPrefix + "_EXISTS") == Condition.False) {
									try {
										log ("DBAction.ValidateDB: before checkDatabase 2nd time");
										bool dbPresent;
										if (sqlAuth == "NT") {
											dbPresent = dbOps.checkDatabase (sqlInstance, session.Property [mPrefix + "_DBNAME"]);
										} else {
											dbPresent = dbOps.checkDatabase (sqlInstance, sqlAuth, user, password, session.Property [mPrefix + "_DBNAME"]);
										}
										if (dbPresent) {
											if (session.EvaluateCondition (rec.GetString ((int)DBField.AddCondition)) == Condition.True && session.EvaluateCondition (mPrefix + "_DBNAME") == Condition.True) {
												throw new DatabaseAlreadyExistsError (sqlInstance, session.Property [mPrefix + "_DBNAME"]);
											}
										}
										else
										{
											session.Property [mPrefix + "_EXISTS"] = "";
										}
										log (String.Format ("DBAction.ValidateDB: after checkDatabase 2nd time session.Property[mPrefix + _DBNAME]={1} dbPresent = {0}", dbPresent, session.Property [mPrefix + "_DBNAME"]));
									} catch (CAError e) {
										session.Property [prefix + "_ERROR"] += e.Message + "\r\n";
									}
								}

								log(String.Format("DBAction.ValidateDB: checking create for {0}", mPrefix));
								// The creatability check runs only for rows that will be added and
								// databases still missing; PREFIX_EXISTS may have been cleared
								// just above.
								if (session.EvaluateCondition (rec.GetString ((int) DBField.AddCondition)) == Condition.True && session.EvaluateCondition (mPrefix + "_DBNAME") == Condition.True) {
									try {
										if (session.EvaluateCondition (mPrefix + "_EXISTS") == Condition.False) {
											using (Record path = new Record (rec.GetString ((int) DBField.Path))) {
												using (Record file = new Record (rec.GetString ((int) DBField.File))) {
													dbOps.checkNewDatabase (session.Property [mPrefix + "_DBNAME"], session.FormatRecord(path), session.FormatRecord(file), isLocal);
												}
											}
											// For a remote server the local Path column is not
											// used; the server's default path is fetched and
											// published for this prefix and, unless it is ACEDB,
											// for the shared DB9000, FILTERDB and AUDITDB
											// properties.
											if (!isLocal)
											{
												// get default installation path from remote SQL Server:
												string sqlServerDefaultPath = string.Empty;
												bool succOk;
												if (sqlAuth == "NT")
												{
													succOk = dbOps.getDefaultPathFromSQLServer (sqlInstance, out sqlServerDefaultPath);
												}
												else
												{
													succOk = dbOps.getDefaultPathFromSQLServer (sqlInstance, sqlAuth, user, password, out sqlServerDefaultPath);
												}
												if (succOk)
												{
													log(String.Format("DBAction.ValidateDB: The default installation path on the remote SQL server could be retrieved -> path = '{0}'!", sqlServerDefaultPath));
													session.Property [prefix + "_REMOTESQLPATH"] = sqlServerDefaultPath;
													log(String.Format("DBAction.ValidateDB: session.Property[{0}_REMOTESQLPATH] was set to '{1}'", prefix, sqlServerDefaultPath));
													if (prefix != "ACEDB")
													{
														session.Property ["DB9000_REMOTESQLPATH"] = sqlServerDefaultPath;
														session.Property ["FILTERDB_REMOTESQLPATH"] = sqlServerDefaultPath;
														session.Property ["AUDITDB_REMOTESQLPATH"] = sqlServerDefaultPath;
														log(String.Format("DBAction.ValidateDB: session.Property[DB9000_REMOTESQLPATH] was set to '{0}'", sqlServerDefaultPath));
														log(String.Format("DBAction.ValidateDB: session.Property[FILTERDB_REMOTESQLPATH] was set to '{0}'", sqlServerDefaultPath));
														log(String.Format("DBAction.ValidateDB: session.Property[AUDITDB_REMOTESQLPATH] was set to '{0}'", sqlServerDefaultPath));
													}
												}
												else
												{
													log(String.Format("DBAction.ValidateDB: The default installation path on the remote SQL server could NOT be retrieved -> path = '{0}'!", sqlServerDefaultPath));
													session.Property [prefix + "_REMOTESQLPATH"] = "";
													log(String.Format("DBAction.ValidateDB: session.Property[{0}_REMOTESQLPATH] was set to '{1}'", prefix, ""));
													if (prefix != "ACEDB")
													{
														session.Property ["DB9000_REMOTESQLPATH"] = "";
														session.Property ["FILTERDB_REMOTESQLPATH"] = "";
														session.Property ["AUDITDB_REMOTESQLPATH"] = "";
														log(String.Format("DBAction.ValidateDB: session.Property[DB9000_REMOTESQLPATH] was set to '{0}'", ""));
														log(String.Format("DBAction.ValidateDB: session.Property[FILTERDB_REMOTESQLPATH] was set to '{0}'", ""));
														log(String.Format("DBAction.ValidateDB: session.Property[AUDITDB_REMOTESQLPATH] was set to '{0}'", ""));
													}
													// On failure PREFIX_ERROR is replaced with this
													// message instead of appended to, so messages
													// recorded earlier in this pass are discarded.
													session.Property[prefix + "_ERROR"] = String.Format("The default installation path on the remote SQL Server '{0}' could NOT be retrieved -> path = '{1}'!", sqlInstance, sqlServerDefaultPath);
												}
											}
										}
									}
									catch (CAError e) {
										session.Property [prefix + "_ERROR"] += e.Message + "\r\n";
									}
								}
							}
						}
					}
				}

				// count of instances for the next database to install
				if (session.Property ["NextDB"] != null && session.Property ["NextDB"].Length > 0) {
					// When NextDB is set, counts the instances still usable for it. Entries
					// claimed by NextDB's exclusions are removed when this server's edition is
					// listed in DBEDITIONS_TO_EXCLUDE, and each "(LOCAL)" entry is subtracted.
					// Example: [HOST\A, (LOCAL), HOST\B] with exclusion HOST\B leaves 2, minus 1
					// for (LOCAL), so NEXTDB_AvailableInstances becomes "1".
					ArrayList availableInstances = dbOps.findSQLInstances (true, false, false);

					log ("DBAction.ValidateDB: DBEDITIONS_TO_EXCLUDE = " + session.Property ["DBEDITIONS_TO_EXCLUDE"]);
					log ("DBAction.ValidateDB: " + prefix + "_EDITION = " + session.Property [prefix + "_EDITION"]);
					if (session.Property ["DBEDITIONS_TO_EXCLUDE"] != null && session.Property ["DBEDITIONS_TO_EXCLUDE"].Length > 0) {
						string databaseEditions = session.Property ["DBEDITIONS_TO_EXCLUDE"];
						foreach (string dbEdition in databaseEditions.Split (new char[]{ '|' })) {
							if (session.Property [prefix + "_EDITION"] == dbEdition) {
								ArrayList dbExcludes = findExclusions (session.Property ["NextDB"]);
								foreach (string exInst in dbExcludes) {
									// ArrayList.Remove drops only the first equal entry and
									// ignores names not in the list.
									availableInstances.Remove (exInst);
									log ("DBAction.ValidateDB: excluded Instance: " + exInst);
								}
							}
						}
					}

					int availableInstancesCount = availableInstances.Count;
					log ("DBAction.ValidateDB availableInstances.Count = " + availableInstancesCount.ToString ());
					// Each decrement matches a "(LOCAL)" entry still in the list, so the count
					// cannot drop below zero.
					if (availableInstancesCount >= 1) {
						foreach (string inst in availableInstances) {
							if (inst == "(LOCAL)") {
								availableInstancesCount--;
								log ("DBAction.ValidateDB -> (LOCAL) found -> reduce availableInstances.Count = " + availableInstancesCount.ToString ());
							}
						}
					}
					string nextDBPrefix = session.Property ["NextDB"];
					session.Property [nextDBPrefix + "_AvailableInstances"] = availableInstancesCount.ToString ();
				}
			}
			catch(Exception ex)
			{
                log("DBAction.ValidateDB: Exception in DBAction.ValidateDB:");
                log(ex.ToString());
                if (ex is ExternalException)
                    log("DBAction.ValidateDB: ExternalException error code: " + ((ExternalException)ex).ErrorCode.ToString());
                if (ex is TargetInvocationException)
                    log("DBAction.ValidateDB: TargetInvocationException inner stacktrace: " + ex.StackTrace);

                return MSIError.InstallFailure;
            }

			return MSIError.Success;
		}

		/// <summary>
		/// Sums dbSize plus logSize in megabytes over SQLDatabases rows and returns kilobytes;
		/// AddCondition is not applied. A prefix other than ACEDB sums every non-ACEDB row; ACEDB
		/// uses only its own row plus a fixed 14. Example: ACEDB with dbSize 50 and logSize 20
		/// gives (14 + 70) × 1024 = 86016; two other rows of 100+50 and 200+100 give 450 × 1024 =
		/// 460800.
		/// </summary>
		public long getNeededFreeDiskSpaceForSQLDatabasesFromMSI( string prefix )
		{
			long neededSpace = 0;
			using (Database db = session.ActiveDatabase)
			{
				using (View view = GetView(db))
				{
					view.Execute();
					while (true)
					{
						using (Record rec = view.Fetch())
						{
							if (rec == null) break;

							string mPrefix = rec.GetString((int) DBField.PropertyPrefix);
							if (prefix != "ACEDB")
							{
								if (mPrefix == "ACEDB")
								{
									continue;
								}
							}
							else
							{
								if (mPrefix != "ACEDB")
								{
									continue;
								}
								// This is an assignment, not an addition, made for each ACEDB row
								// before that row's sizes are added.
								neededSpace = 14; // to avoid violation of the minimum database size
							}

							// add dbSize + logSize:
							neededSpace += rec.GetInteger((int) DBField.dbSize) + rec.GetInteger((int) DBField.logSize);
						}
					}
				}
			}

			neededSpace = neededSpace * 1024; // MBytes -> KBytes
			log(String.Format("DBAction.getNeededFreeDiskSpaceForSQLDatabasesFromMSI() table 'SQLDatabases' for '{0}': " + neededSpace/1024 + " MBytes " + neededSpace + " KBytes", prefix));

			return neededSpace;
		}

		/// <summary>
		/// Reads the Language value of a local instance from HKLM and stores it in PREFIX_LANGUAGE.
		/// "MSSQLSERVER" uses the fixed default-instance path; any other name is inserted under the
		/// Microsoft SQL Server key. The value name is matched case-insensitively. A missing key or
		/// value leaves the property unchanged and still returns Success; exceptions return
		/// InstallFailure.
		/// </summary>
		public MSIError SetSQLServerLanguage( string instanceName, string prefix )
		{
			try
			{
				string setup = string.Empty;

				if (instanceName.ToUpper() == "MSSQLSERVER")
				{
					setup = @"SOFTWARE\Microsoft\MSSQLServer\MSSQLServer\CurrentVersion";
				}
				else
				{
					setup = @"SOFTWARE\Microsoft\Microsoft SQL Server\" + instanceName + @"\MSSQLServer\CurrentVersion";
				}

				// OpenSubKey returns null for a missing key and opens it read-only; the using
				// block closes it.
				using (RegistryKey setupKey = Registry.LocalMachine.OpenSubKey(setup))
				{
					if (setupKey != null)
					{
						string[] keyValueNames = setupKey.GetValueNames();
						string langId = string.Empty;
						foreach(string key in keyValueNames)
						{
							if (key.ToUpper() == "LANGUAGE")
							{
								langId = setupKey.GetValue(key).ToString();
								session.Property [prefix + "_LANGUAGE"] = langId;
								log ("DBAction.SetSQLServerLanguage from registry = " + langId);
								break;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				log("DBAction.SetSQLServerLanguage: Exception in DBAction.SetSQLServerLanguage:");
				log(ex.ToString());
				if (ex is ExternalException)
					log("DBAction.SetSQLServerLanguage: ExternalException error code: " + ((ExternalException)ex).ErrorCode.ToString());
				return MSIError.InstallFailure;
			}

			return MSIError.Success;
		}

        // added for checking of the instancename in the registry (e.g., for collation in table SQLCollations)
        private string SearchAndSetInstanceNameForRegistry(string instanceName)
        {
            // Maps an instance name to the name used in registry paths. It first returns the data
            // of a case-insensitively matching value under Instance Names\SQL; otherwise it
            // returns a matching subkey name, in its stored casing, under the default-instance key
            // for "MSSQLSERVER" or the general key for any other name. It returns null when
            // nothing matches or on any exception.
            log(String.Format("DBAction.SearchAndSetInstanceNameForRegistry: instanceName '{0}' Start", instanceName));
			try
			{
				using (RegistryKey instNameRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
				{
					bool found = false;
					string foundInstanceName = null;
					if (instNameRegKey != null)
					{
						string[] valueNames = instNameRegKey.GetValueNames();
						foreach (string key in valueNames)
						{
							// GetValue runs for every value before the name comparison, so a value
							// whose data is null throws here and the method returns null.
							string instanceId = instNameRegKey.GetValue(key).ToString();
							if (instanceName.ToUpper() == key.ToUpper())
							{
								foundInstanceName = instanceId;
								found = true;
								break;
							}
						}
					}

					if (found)
					{
						return foundInstanceName;
					}
					else
					{
						string regSubGeneralKey = string.Empty;
						// Only the fallback search depends on the default-instance name; the first
						// lookup treats MSSQLSERVER like any other name.
						if(instanceName.ToUpper() == "MSSQLSERVER")
						{
							regSubGeneralKey = @"SOFTWARE\Microsoft\MSSQLServer";
						}
						else
						{
							regSubGeneralKey = @"SOFTWARE\Microsoft\Microsoft SQL Server";
						}
						using (RegistryKey mssqlserverRegKey = Registry.LocalMachine.OpenSubKey(regSubGeneralKey))
						{
							if (mssqlserverRegKey != null)
							{
								string[] subKeyNames = mssqlserverRegKey.GetSubKeyNames();
								foreach (string key in subKeyNames)
								{
									if (instanceName.ToUpper() == key.ToUpper())
									{
										foundInstanceName = key;
										break;
									}
								}
							}
						}
						if  (foundInstanceName == null)
						{
							log ("DBAction.SearchAndSetInstanceNameForRegistry: instanceName could not be evaluated!");
						}
						log(String.Format("DBAction.SearchAndSetInstanceNameForRegistry: instanceName to search for '{0}'", foundInstanceName));
						return foundInstanceName;
					}
				}
			}
			catch (Exception ex)
			{
				log("DBAction.SearchAndSetInstanceNameForRegistry: Exception in DBAction.SearchAndSetInstanceNameForRegistry");
				log(ex.ToString());
				return null;
			}
		}


		/// <summary>
		/// Looks up the Collation of the first SQLCollations row whose LanguageId equals langId
		/// parsed as an integer. A non-numeric langId, a missing table or no matching row (Fetch
		/// returns null, so GetString throws) all end in the catch and return null, which
		/// CreateActionRecord passes on as the collation.
		/// </summary>
		private string getCollation( string langId )
		{
			try {
				log ("DBAction.getCollation: Reading collation for langId " + langId + " from SQLCollations");
				using (Database db = session.ActiveDatabase) {
					using (View view = db.OpenView ("SELECT `Collation` FROM `SQLCollations` WHERE `LanguageId` = ?")) {
						using (Record vars = new Record (1)) {
							vars.SetInteger (1, int.Parse (langId));
							// The parameter record is disposed right after Execute; the fetch
							// below reads the result of that execution.
							view.Execute (vars);
						}

						using (Record rec = view.Fetch ()) {
							string col = rec.GetString (1);
							view.Close ();
							log ("DBAction.getCollation: Got collation " + col);
							return col;
						}
					}
				}
			}
			catch(Exception ex)
			{
				log("DBAction.getCollation: Exception in DBAction.getCollation: use default");
				log(ex.ToString());
				return null;
			}
		}

		/// <summary>
		/// The column order here defines the DBField ordinals; there is no WHERE clause, so
		/// filtering by AddCondition is done in FilterRecord or by each caller.
		/// </summary>
		protected override View GetView(Database db)
		{
			return db.OpenView ("SELECT `PropertyPrefix`, `DatabaseType`, `Path`, `File`, `dbSize`, `logSize`, `AddCondition` FROM SQLDatabases");
		}

		/// <summary>
		/// Keeps a row when its AddCondition evaluates True or is empty (Condition.None) and drops
		/// it only on False; a condition with a syntax error throws instead of being skipped.
		/// </summary>
		protected override bool FilterRecord(Record r)
		{
			Condition addCondition = session.EvaluateCondition (r.GetString((int)DBField.AddCondition));
			if (addCondition == Condition.Error)
			{
				throw new Exception("DBAction.FilterRecord: Error in Condition: " + r.GetString((int)DBField.AddCondition));
			}
			else
			{
				return addCondition != Condition.False;
			}
		}

		/// <summary>
		/// No per-row checks are made here; rows reach CreateActionRecord as FilterRecord leaves
		/// them.
		/// </summary>
		protected override void ValidateRecord( Record r)
		{
		}

		/// <summary>
		/// Chooses create or upgrade from PREFIX_EXISTS. For create, the data path is
		/// PREFIX_REMOTESQLPATH when PREFIX_LOCAL is empty and the formatted Path column otherwise,
		/// then cut with Path.GetDirectoryName: "C:\Data\App\" becomes "C:\Data\App", while
		/// "C:\Data\App" becomes "C:\Data". PREFIX_SET_SECURITYMODE has to be an integer or
		/// int.Parse throws.
		/// </summary>
		protected override SettingsRecord CreateActionRecord( Record r, SettingsRecord previous )
		{
			using (Record path = new Record (r.GetString ((int)DBField.Path)))
			{
				string prefix = r.GetString((int) DBField.PropertyPrefix);
				string installationPath = string.Empty;

				string sqlAuth = session.Property [prefix + "_AUTH"];
				log ("DBAction.CreateActionRecord: Preparing to create record -> sqlAuth=" + sqlAuth);
				string user = string.Empty;
				string password = string.Empty;
				if (sqlAuth == "NT"){
					user = null;
					password = null;
				} else {
					user = session.Property [prefix + "_USER"];
					password = session.Property [prefix + "_PASS"];
				}
				// The local flag is evaluated again here for the record, independent of the
				// PREFIX_LOCAL property used to choose the path.
				bool isLocal = dbOps.isSQLServerLocal(session.Property[prefix + "_SERVERNAME"]);

				// A bare property as a condition is False when PREFIX_EXISTS is empty, which
				// CheckDatabases and ValidateDB set for databases not found.
				if (session.EvaluateCondition (prefix + "_EXISTS") == Condition.False)
				{
					log ("DBAction.CreateActionRecord: Preparing to create database " + session.Property [prefix + "_DBNAME"] + " on " + session.Property [prefix + "_SERVERNAME"]);
					// An empty remote path gives a null path in the record, and ExecuteRecord then
					// skips creation without an error.
					if (session.Property [prefix + "_LOCAL"] == "")
					{
						installationPath = session.Property [prefix + "_REMOTESQLPATH"];
						log(String.Format("DBAction.CreateActionRecord: session.Property[{0}_REMOTESQLPATH] remote InstallationPath = '{1}'", prefix, installationPath));
					}
					else
					{
						installationPath = session.FormatRecord(path);
						log(String.Format("DBAction.CreateActionRecord: local InstallationPath for {0} = '{1}'", prefix, installationPath));
					}
					using (Record file = new Record (r.GetString ((int) DBField.File))) {
						using (Record dbType = new Record (r.GetString ((int) DBField.DatabaseType))) {
							return new DBActionRecord( DBActionRecord.DBActionMode.create
																	, session.Property [prefix + "_SERVERNAME"]
																	, session.Property [prefix + "_DBNAME"]
																	, installationPath != null && installationPath.Length > 0 ? Path.GetDirectoryName(installationPath) : null
																	, session.FormatRecord (file)
																	, r.GetInteger((int) DBField.dbSize)
																	, r.GetInteger((int) DBField.logSize)
										, sqlAuth
										, user
										, password
																	, getCollation(session.Property["ProductLanguage"])
																	, session.FormatRecord (dbType)
																	, int.Parse(session.Property[prefix + "_SET_SECURITYMODE"])
																	, "Tcp"
																	, session.Property[prefix + "_SERVICENAME"]
																	, isLocal
																	, previous);
						}
					}
				}
				else
				{
					log ("DBAction.CreateActionRecord: Preparing to upgrade database " + session.Property [prefix + "_DBNAME"] + " on " + session.Property [prefix + "_SERVERNAME"]);
					using (Record dbType = new Record (r.GetString ((int) DBField.DatabaseType))) {
						// Upgrade records carry no path, file or sizes; the collation is still
						// looked up from ProductLanguage.
						return new DBActionRecord( DBActionRecord.DBActionMode.upgrade
																, session.Property [prefix + "_SERVERNAME"]
																, session.Property [prefix + "_DBNAME"]
																, null
																, null
																, 0
				, 0
																, sqlAuth
																, user
																, password
																, getCollation(session.Property["ProductLanguage"]) // use collation for CREATE DATABASE
																, session.FormatRecord (dbType)
																, int.Parse(session.Property[prefix + "_SET_SECURITYMODE"])
																, "Tcp"
																, session.Property[prefix + "_SERVICENAME"]
																, isLocal
																, previous);
					}
				}
			}
		}

		/// <summary>
		/// Builds the rollback record with mode none and the login mode the server has right now,
		/// so executing it restores that mode. isLocalDB is false, so protocols are left alone.
		/// Reaching the server is needed here; a getSecurityMode failure propagates to the caller.
		/// </summary>
		protected override SettingsRecord CreateRollbackRecord( Record r, SettingsRecord previous)
		{
			string prefix = r.GetString ((int)DBField.PropertyPrefix);

			log ("DBAction.CreateRollbackRecord: Preparing to create record for rollback " + session.Property [prefix + "_DBNAME"] + " on " + session.Property [prefix + "_SERVERNAME"]);
			string instanceName = session.Property [prefix + "_SERVERNAME"];
			string sqlAuth = session.Property [prefix + "_AUTH"];
			log ("DBAction.CreateActionRecord: Preparing to create record -> sqlAuth=" + sqlAuth);
			string user = string.Empty;
			string password = string.Empty;
			int securityMode;
			if (sqlAuth == "NT"){
				user = null;
				password = null;
				log (String.Format("DBAction.CreateRollbackRecord: instanceName: '{0}', Login with Windows Authentication", instanceName));
				// The enum value is stored as an int because DBActionRecord keeps securityMode as
				// an int; ExecuteRecord casts it back.
				securityMode = (int)dbOps.getSecurityMode (instanceName);
			} else {
				user = session.Property [prefix + "_USER"];
				password = session.Property [prefix + "_PASS"];
				log (String.Format("DBAction.CreateRollbackRecord: instanceName: '{0}', Login with username: '{1}', password: '{2}'", instanceName, user, "*****"));
				securityMode = (int)dbOps.getSecurityMode (instanceName, sqlAuth, user, password);
			}
			log (String.Format("DBAction.CreateRollbackRecord: getSecurityMode: '{0}'", securityMode));

			return new DBActionRecord( DBActionRecord.DBActionMode.none
										, instanceName
										, session.Property [prefix + "_DBNAME"]
										, null
										, null
										, 0
			, 0
										, sqlAuth
										, user
										, password
										, null
										, null
										, securityMode
										, "Tcp"
										, session.Property[prefix + "_SERVICENAME"]
										, false
										, previous);
		}

		/// <summary>
		/// Applies one record in three steps: the login mode if managed, TCP for local servers, and
		/// then, outside rollback only, either creation or upgrade. A create needs dbType and path
		/// non-empty and both sizes above zero. Any other mode upgrades when dbType is set and is
		/// not "ACEDB". Exceptions from the helper propagate to the caller.
		/// </summary>
		protected override void ExecuteRecord( SettingsRecord record, bool rollback )
		{
			DBActionRecord settingsRecord = (DBActionRecord) record;
			log ("DBAction.ExecuteRecord: Start");
			string sqlAuth = settingsRecord.sqlAuth;
			// A negative value means the mode is not managed, and Unknown cannot be applied. The
			// int value is cast back to the enum.
			if (settingsRecord.securityMode >= 0 && settingsRecord.securityMode != (int)Microsoft.SqlServer.Management.Smo.ServerLoginMode.Unknown)
			{
				if (sqlAuth == "NT"){
					log (String.Format("DBAction.ExecuteRecord instanceName: '{0}', Login with Windows Authentication", settingsRecord.instanceName));
					dbOps.setSecurityMode (settingsRecord.instanceName, (Microsoft.SqlServer.Management.Smo.ServerLoginMode)settingsRecord.securityMode, settingsRecord.serviceName);
				} else {
					log (String.Format("DBAction.ExecuteRecord instanceName: '{0}', Login with username: '{1}', password: '{2}'", settingsRecord.instanceName, settingsRecord.user, "*****"));
					dbOps.setSecurityMode (settingsRecord.instanceName, (Microsoft.SqlServer.Management.Smo.ServerLoginMode)settingsRecord.securityMode, settingsRecord.serviceName, settingsRecord.sqlAuth, settingsRecord.user, settingsRecord.password);
				}
			}

			// Rollback records always have isLocalDB false, so only action records for local
			// servers change protocols.
			if (settingsRecord.networkProtocols == "Tcp" && settingsRecord.isLocalDB) {
				if (sqlAuth == "NT") {
					log (String.Format ("DBAction.ExecuteRecord instanceName: '{0}', Login with Windows Authentication", settingsRecord.instanceName));
					dbOps.checkAndSetNetworkProtocols (settingsRecord.instanceName, settingsRecord.serviceName, settingsRecord.networkProtocols);
				} else {
					log (String.Format ("DBAction.ExecuteRecord instanceName: '{0}', Login with username: '{1}', password: '{2}'", settingsRecord.instanceName, settingsRecord.user, "*****"));
					dbOps.checkAndSetNetworkProtocols (settingsRecord.instanceName, sqlAuth, settingsRecord.user, settingsRecord.password , settingsRecord.serviceName, settingsRecord.networkProtocols);
				}
			}

			// During rollback only the login mode and protocol steps above run.
			if (!rollback)
			{
				if (settingsRecord.mode == DBActionRecord.DBActionMode.create)
				{
					// A create record missing any of these values is skipped without logging.
					if (settingsRecord.dbType != null
						&& settingsRecord.dbType.Length > 0
						&& settingsRecord.path != null
						&& settingsRecord.path.Length > 0
						&& settingsRecord.dbSize > 0
						&& settingsRecord.logSize > 0)
					{
						log (String.Format("DBAction.ExecuteRecord: Creating database '{0}' with settingsRecord.path = '{1}'", settingsRecord.dbName, settingsRecord.path));
						dbOps.createDB(settingsRecord.instanceName, settingsRecord.dbName, settingsRecord.path, settingsRecord.file,
							settingsRecord.dbSize, settingsRecord.logSize, settingsRecord.sqlAuth, settingsRecord.user, settingsRecord.password, settingsRecord.collation,
							settingsRecord.dbType);
					}
				}
				else
				{
					// Rollback-style records with mode none carry a null dbType, so they never
					// reach upgradeDB; "ACEDB" is compared against the formatted DatabaseType
					// text.
					if (settingsRecord.dbType != null && settingsRecord.dbType.Length > 0 && settingsRecord.dbType != "ACEDB")
					{
						log(String.Format("DBAction.ExecuteRecord: Upgrading database '{0}'", settingsRecord.dbName));
						dbOps.upgradeDB(settingsRecord.instanceName, settingsRecord.dbName,
							settingsRecord.sqlAuth, settingsRecord.user, settingsRecord.password, settingsRecord.collation,
							settingsRecord.dbType);
					}
				}
			}
		}

		/// <summary>
		/// StackFrame(1) inside the constructor refers to the method that created the error,
		/// normally getPrefix, and that method name is its only argument.
		/// </summary>
		private class NoCurrentDBError :CAError
		{
			public NoCurrentDBError() : base ( new string[]{ (new System.Diagnostics.StackFrame(1)).GetMethod().Name }) {}
		}

		/// <summary>
		/// Raised by CheckDatabases with the prefix and the raw, unformatted DatabaseType text of
		/// the row missing its DBNAME.
		/// </summary>
		private class NoDbPropertyError : CAError
		{
			public NoDbPropertyError( string prefix, string dbType ) : base ( new string[]{ prefix, dbType }) {}
		}

		/// <summary>
		/// Used by every instance-name rejection in CheckAndSetNewInstanceName: pattern mismatch,
		/// reserved substrings and forbidden characters.
		/// </summary>
		private class InstanceNameInvalidError : CAError
		{
			public InstanceNameInvalidError( string instanceName ) : base( new string[]{ instanceName } ) {}
		}

		/// <summary>
		/// The requested MACHINE\name is already among the instances the helper reports.
		/// </summary>
		private class InstanceAlreadyExistsError : CAError
		{
			public InstanceAlreadyExistsError( string instanceName ) : base( new string[]{ instanceName } ) {}
		}
		/// <summary>
		/// The requested name is already planned for another database in this run.
		/// </summary>
		private class InstanceAlreadyCreatedError : CAError
		{
			public InstanceAlreadyCreatedError( string instanceName ) : base( new string[]{ instanceName } ) {}
		}
		/// <summary>
		/// Installed instances alone already reach 16.
		/// </summary>
		private class InstanceCountAlreadyExhaustedError : CAError
		{
			public InstanceCountAlreadyExhaustedError() : base() {}
		}
		/// <summary>
		/// Installed plus planned instances reach 16.
		/// </summary>
		private class InstanceCountWillExhaustError : CAError
		{
			public InstanceCountWillExhaustError() : base() {}
		}
		/// <summary>
		/// An unnamed instance already exists, either from DBDefaultInstance or from a "(LOCAL)"
		/// entry.
		/// </summary>
		private class DefaultInstanceAlreadyExistsError : CAError
		{
			public DefaultInstanceAlreadyExistsError() : base() {}
		}

		/// <summary>
		/// Raised by ParseConnectString when PREFIX_CONNECTSTRING is null or empty.
		/// </summary>
		private class NoConnectStringError : CAError
		{
			public NoConnectStringError( string prefix ) : base ( new string[]{ prefix }) {}
		}

		/// <summary>
		/// The key is the exact upper-case name that was looked up, "SERVER" or "DATABASE".
		/// </summary>
		private class ConnectStringKeyMissingError : CAError
		{
			public ConnectStringKeyMissingError( string prefix, string key ) : base ( new string[]{ prefix, key }) {}
		}

		/// <summary>
		/// Both versions are passed as dotted text, the current one as reported by the server.
		/// </summary>
		private class SQLVersionTooHighError : CAError
		{
			public SQLVersionTooHighError( string currentVersion, string requiredVersion )
				: base ( new string[]{ currentVersion, requiredVersion }) {}
		}

		private class SQLVersionTooLowError : CAError
		{
			public SQLVersionTooLowError( string currentVersion, string requiredVersion )
				: base ( new string[]{ currentVersion, requiredVersion }) {}
		}

		private class SQLSecurityModeError : CAError
		{
			public SQLSecurityModeError( string currentMode, string requiredMode )
				: base ( new string[]{ currentMode, requiredMode }) {}
		}

		/// <summary>
		/// ValidateDB wraps whole exception messages, possibly with leading and trailing line
		/// breaks, or the placeholder "---".
		/// </summary>
		private class SQLConnectError : CAError
		{
			public SQLConnectError( string errorMessage )
				: base ( new string[]{ errorMessage }) {}
		}

		/// <summary>
		/// Thrown and caught inside the same per-row try blocks, so its message only ever ends up
		/// in an error property.
		/// </summary>
		private class DatabaseAlreadyExistsError : CAError
		{
			public DatabaseAlreadyExistsError( string instanceName, string dbName )
				: base ( new string[]{ instanceName, dbName }) {}
		}
	}
}
