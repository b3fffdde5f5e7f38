/*
 * Builds SQL scripts and report definitions that are stored as embedded resources, keyed by
 * database type and schema version, and fills their placeholders. The constructor connects to the
 * reporting service and reads the resource metadata that lists the versions for each type, so both
 * must be available before any instance exists. Script builders fetch text through getScript and
 * fill it through createScript's string.Format. getFormattedScript chooses the builder from the
 * script id. Derived installer classes such as DatabaseCreator call these builders with version
 * numbers taken from Metadata.
 */
using System;
using System.Data.SqlClient;
using System.Resources;
using System.Reflection;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Formatters.Soap;

using DatabaseInstallDll;
using MetaData;

namespace DatabaseInstallDll
{
	public class DatabaseScriptHelper : DatabaseManager
	{
		#region convenient
		private System.Resources.ResourceManager _resourceManager;
		private MetaData.ResourceMetaData		  _metadata;
		
		/// <summary>
		/// Resource ids of the per-version scripts; getScript looks them up in lower case, so their
		/// case does not matter.
		/// </summary>
		protected const string ID_CREATE_DB_SCRIPT = "1_createDB.sql";
		protected const string ID_DB_OPTIONS_SCRIPT = "2_dbOptions.sql";
		protected const string ID_METAOBJECTS_SCRIPT = "3_createMetaObjects.sql";
        private const string ID_SCR_ADDLOGINS = "addLogins.sql";
        private const string ID_SCR_CREATETABLES = "createTables.sql";
        private const string ID_SCR_FINALISE = "finalise.sql";
        private const string ID_SCR_ADDLINKEDDB = "addLinkedDB.sql";
        private const string ID_SCR_SCHEMA_UPDATE = "finalise.sql";
        #endregion
        #region default metadata
        private const string DEFAULT_COLLATION = "Latin1_General_CI_AS";
		#endregion

		private	int		_newSchemaVersion;
		private string	_databaseType;
		private string	_collation;
		/// <summary>
		/// Connected once in the constructor and used by IntstallReport to create reports and set
		/// the default one.
		/// </summary>
		private readonly ReportingCommon.IReporting _ReportingMgr;  

        /// <summary>
        /// Public and replaceable; createAddLinkedDBScript throws if it has been set to null.
        /// </summary>
        public ILinkedDBInfo LinkedDBInfoImpl = new LinkedDBInfoDefaultImpl(); 

		public DatabaseScriptHelper(string sqlServerName, 
			string databaseName, string userName, string password,
			string collation, 
			string databaseType,
			int schemaVersion) : base (sqlServerName, databaseName, userName, password)
		{
			_collation			= collation;
			_databaseType		= databaseType;
			_newSchemaVersion   = schemaVersion;

            // Connecting here means that building any helper, even one that never installs a
            // report, needs the reporting service.
            _ReportingMgr = ReportingCommon.ReportingFactory.CreateInstance(ReportingCommon.ReportingFactory.REPORTING_TYPES.MS_SSRS);
            _ReportingMgr.Connect();


			Assembly thisAssembly = Assembly.GetExecutingAssembly();
			_resourceManager = new ResourceManager("DatabaseInstallDll.generated.databaseinstall", thisAssembly);
			
			// The metadata is stored as a SOAP-serialized string inside the same resource set as
			// the scripts.
			string serializedResourceMetaData = _resourceManager.GetString("@@METADATA");
			
			SoapFormatter soapFormatter = new SoapFormatter();			
			// The binder resolves types from assemblies named "ResourceMetaData", or from this
			// assembly, to types inside this assembly, so the serialized metadata deserializes
			// against local types.
			soapFormatter.Binder = new InternalSerializationBinder(new []{"ResourceMetaData"});
			using(MemoryStream stream = new MemoryStream((new ASCIIEncoding()).GetBytes(serializedResourceMetaData)))
			{
			    _metadata =(MetaData.ResourceMetaData) soapFormatter.Deserialize(stream);
				// An unknown databaseType stops construction, so every later
				// Metadata[DatabaseType] lookup has an entry.
				if(!_metadata.Contains(databaseType))
				{
					throw new Exception (string.Format("Cannot find database Type {0}", databaseType));
				}
			
				// A negative schemaVersion means the newest version listed for this type; zero or
				// positive values are kept as given.
				if(_newSchemaVersion < 0)
				{
					_newSchemaVersion = _metadata[databaseType].Newest.VersionNumber;
				}
			}
		}

		#region script and update functions
		protected bool createDbOptionsScript(int schemaVersion, out string script, out int errorId)
		{
			errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
			return formatUsingDatabaseNameAndCollation(schemaVersion, ID_DB_OPTIONS_SCRIPT, out script, out errorId);
		}

		/// <summary>
		/// Returns false for a missing or empty resource and leaves errorId at ZENTAVIO_ERR_UNKNOWN.
		/// </summary>
		protected bool getScript(int schemaVersion, string resId, out string script, out int errorId)
		{
			errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
			// The key is type/version/ plus the resource id, all lower-cased, for example type
			// "Main", version 3 and "1_createDB.sql" give "main/3/1_createdb.sql".
			string key = String.Format("{0}/{1}/", DatabaseType, schemaVersion);
			script = _resourceManager.GetString((key + resId).ToLowerInvariant());			
			return !string.IsNullOrEmpty(script);
		}

		/// <summary>
		/// resId names the report resource with dot-separated parts. The leading parts become the
		/// folder and the second-to-last part becomes the report name. The report text is read for
		/// schemaVersion and the report is published through the reporting manager.
		/// </summary>
		protected void IntstallReport(int schemaVersion, string resId)
		{
			string folder = "";
			string reporttitle = resId;
			string localizedReportName = resId;

			// For "Sales.Monthly.rdl" the parts are [Sales, Monthly, rdl]. The folder becomes
			// "Sales", reporttitle becomes "Monthly.rdl" and localizedReportName becomes
			// "Monthly".
			string[] resIdParts = resId.Split(new char[] { '.' });

			if ( resIdParts.Length > 1 )
			{
				folder += string.Join("/", resIdParts, 0, resIdParts.Length - 2);
				reporttitle = string.Join(".", resIdParts, resIdParts.Length - 2, 2);
			}
			// This step needs at least two parts; a resId without a dot makes the start index -1,
			// and string.Join throws.
			if (resIdParts.Length > 0)
			{
				localizedReportName = string.Join(".", resIdParts, resIdParts.Length - 2, 1);
			}

			string report_text;
			int errorId;

			if (!getScript(schemaVersion, resId, out report_text, out errorId))
			{
				throw new Exception(String.Format("Can not read the report text for {0}!", resId));
			}

			// The path is taken before localization, so it can be compared with the default report
			// path below; the report itself is created under the localized name.
			string unlocalizedReportPath = _ReportingMgr.GetItemPath(folder, localizedReportName);
            //translate the report name
            //both: srd-file name on disk and server-url can contain language items 
            //to be replaced by localized versions because asp.net has troubles
            //with refering to .de files from their ASPX/.CS versions 
            //so an internal assumption is that they are named, localized 
		    localizedReportName = RSCommon.Localizer.GetLocReportName(localizedReportName);
		
			TraceHelper.WriteLine("Create report: SqlServerName={0}, DatabaseName={1}, folder={2}, report_name={3}",
				SqlServerName, DatabaseName, folder, localizedReportName);

			// Index [1] of the returned user info is the password of the query user, with which
			// the report's data source logs in under the shared user name.
			string reportLoginQueryPwd = ZentavioBase.Core.BISDBUserHelper.GetDBUserInfoFromFile(ZentavioBase.Core.ZENTAVIOEventLogDeclares.ZENTAVIOEventLogSQLUser_Query,
				new string[] { Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_PWHASH(), Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_VIKEY() })[1];

			_ReportingMgr.CreateReport(this.SqlServerName, this.DatabaseName, ZentavioBase.Core.ZENTAVIOEventLogDeclares.ZENTAVIOEventLog_SharedUserName,
                reportLoginQueryPwd,
				folder, localizedReportName, report_text);

			//set the created report as master
			if (String.Compare(unlocalizedReportPath, _ReportingMgr.GetDefaultReportPath(), true) == 0)
			{
				// The default report is matched by its unlocalized path, ignoring case, but the
				// path that is set as default is the one of the report just created under its
				// localized name.
				string reportpath = _ReportingMgr.GetItemPath(folder, localizedReportName);

				_ReportingMgr.SetReportAsDefault(reportpath);
			}
		}


		/// <summary>
		/// errorId is 0 on success and -1 (false is returned) when placeholders do not fit the
		/// parameters; otherwise it keeps getScript's value. When parameters are passed, literal
		/// braces in a script must be written doubled ({{ }}); without parameters the script is
		/// used as stored.
		/// </summary>
		protected bool createScript(int schemaVersion, string resId, string[] parameters, out string script, out int errorId)
		{
			// The -2 is overwritten at once by getScript, so a missing script leaves
			// ZENTAVIO_ERR_UNKNOWN.
			errorId = -2;
			bool result = getScript(schemaVersion, resId, out script, out errorId);

			if(result)
			{
				try
				{
					// With parameters {"Db1", "Latin1_General_CI_AS"}, a script containing "{0}"
					// and "{1}" gets the name and the collation; a placeholder such as "{2}" with
					// only two parameters throws FormatException.
					script = (parameters == null || parameters.Length == 0 ) ? script : string.Format(script, parameters);					
					result = true;
					errorId = 0;
				}
				catch (FormatException fExc)
				{
					TraceHelper.Write(fExc);
					result = false;
					errorId = -1;
				}
			}
			return result;
		}

		/// <summary>
		/// Loads an action assembly named scriptId from the platform installation folder and runs
		/// its static BISDBAction.Action.DoAction method. It returns that method's boolean result
		/// and hands back the text the method leaves in its fifth argument as script.
		/// </summary>
		protected bool getScriptFromDll(int schemaVersion, string scriptId, out string script)
		{
			// to access registry path 
			const string UPD_SCRIPT_NAMESPACE = "BISDBAction";
			const string UPD_SCRIPT_CLASS = "Action";

			string InstallationPath = string.Empty;
			// If the registry key is absent, InstallationPath stays empty and the assembly path
			// starts with "\Platform\".
			Microsoft.Win32.RegistryKey bisregkey =  Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"software\Security Systems\Platform");				
			if (bisregkey != null) 
			{
				InstallationPath = bisregkey.GetValue("InstallationPath").ToString(); 
				bisregkey.Close();
			}

			string action_dll_name = InstallationPath + @"\Platform\" + scriptId;
			Assembly actionAssembly = Assembly.LoadFrom(action_dll_name);
			// DoAction is looked up by name only, so the action assembly must contain a single
			// public method of that name on BISDBAction.Action.
			MethodInfo doAction = actionAssembly.GetType(string.Format("{0}.{1}", UPD_SCRIPT_NAMESPACE,UPD_SCRIPT_CLASS)).GetMethod("DoAction");
			string Message = string.Empty;
			object[] arguments = new object[] {SqlServerName, DatabaseName, DatabaseType, schemaVersion, Message};                
			bool Succ =Convert.ToBoolean(doAction.Invoke(null, arguments));
			// Reflection writes out and ref results back into the arguments array, so the fifth
			// element holds the message DoAction set.
			script = arguments[4].ToString();
			return Succ;
		}

		protected bool getFormattedScript(int schemaVersion, string scriptId, out string script, out int errorId)
		{
			errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
			// This first read only checks that the script exists for the version; each builder
			// below reads it again and formats it with its own parameters.
			bool res = getScript(schemaVersion, scriptId, out script, out errorId);
						
			if(res)
			{
				// The scripts named here need extra placeholders such as passwords or
				// linked-server details; any other script gets just the database name and
				// collation.
				switch (scriptId)
				{
                    case ID_SCR_ADDLINKEDDB:
				        res = createAddLinkedDBScript(schemaVersion, out script, out errorId);
				        break;
                    case ID_SCR_ADDLOGINS:
						res = createAddLogginScript(schemaVersion, out script, out errorId);
						break;
					case ID_SCR_CREATETABLES:
						res = createGenerateTablesScript(schemaVersion, out script, out errorId);
						break;
					case ID_SCR_FINALISE:
						res = createFinaliseScript(schemaVersion, out script, out errorId);
						break;
					default:
						res = formatUsingDatabaseNameAndCollation(schemaVersion, scriptId, out script, out errorId);
						break;
				}
				
			}

			return res;
		}

		protected bool createMetaObjectsScript(int schemaVersion, out string script, out int errorId)
		{
			errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
			return formatUsingDatabaseNameAndCollation(schemaVersion, ID_METAOBJECTS_SCRIPT, out script, out errorId);
		}

		protected bool createAddLinkedDBScript(int schemaVersion, out string script, out int errorId)
		{
            TraceHelper.WriteLine("createAddLinkedDBScript: trying to get information about the linked db!");
		    if (LinkedDBInfoImpl == null)
		    {
                TraceHelper.WriteLine("createAddLinkedDBScript: variable LinkedDBInfoImpl is not defined!");
                throw new Exception("Can not get information about Linked Database Server!");
		    }
		    string linkedServer, linkedDatabase, pwd, userName;
            // Initialised so that the trace and args are defined even if GetLinkedDBInfo assigns
            // nothing useful.
            linkedServer = linkedDatabase = pwd = userName = String.Empty;
                
		    LinkedDBInfoImpl.GetLinkedDBInfo(out linkedServer, out linkedDatabase, out userName, out pwd);
            TraceHelper.WriteLine("createAddLinkedDBScript: linkedServer={0} linkedDatabase={1}", linkedServer, linkedDatabase);
		    // Placeholder order in the script: {0} this database, {1} linked server, {2} linked
		    // database, {3} user name, {4} password.
		    string[] args = new[] {DatabaseName, linkedServer, linkedDatabase, userName, pwd};
			return createScript(schemaVersion, ID_SCR_ADDLINKEDDB, args, out script, out errorId);
        }

        protected bool createAddLogginScript(int schemaVersion, out string script, out int errorId)
        {
			errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
            //get password for LogbuchWriter SQLServer DB user
            string pwdWriter = ZentavioBase.Core.BISDBUserHelper.GetDBUserInfoFromFile(ZentavioBase.Core.ZENTAVIOEventLogDeclares.ZENTAVIOEventLogSQLUser_Writer,
                new string[] { Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_PWHASH(), Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_VIKEY() })[1];
            string pwdQuery = ZentavioBase.Core.BISDBUserHelper.GetDBUserInfoFromFile(ZentavioBase.Core.ZENTAVIOEventLogDeclares.ZENTAVIOEventLogSQLUser_Query,
                new string[] { Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_PWHASH(), Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_VIKEY() })[1];
            
            string pwdSmartClient = ZentavioBase.Core.BISDBUserHelper.GetDBUserInfoFromFile("SmartClient",
                new string[] { Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_PWHASH(), Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_VIKEY() })[1];
            string pwd9000Reader = ZentavioBase.Core.BISDBUserHelper.GetDBUserInfoFromFile("Db9000Query",
                new string[] { Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_PWHASH(), Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_VIKEY() })[1];
            string pwd9000Writer = ZentavioBase.Core.BISDBUserHelper.GetDBUserInfoFromFile("Db9000Writer",
                new string[] { Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_PWHASH(), Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_VIKEY() })[1];

			// The order here, not the order of reading above, fixes the placeholders: {0}
			// database, {1} query, {2} writer, {3} SmartClient, {4} Db9000Query, {5} Db9000Writer.
			string[] parameters = new[] {DatabaseName, pwdQuery, pwdWriter, pwdSmartClient, pwd9000Reader, pwd9000Writer};
			return createScript(schemaVersion, ID_SCR_ADDLOGINS, parameters, out script, out errorId);
		}

		protected bool createFinaliseScript(int schemaVersion, out string script, out int errorId)
		{
			errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
			return formatUsingDatabaseNameAndCollation(schemaVersion, ID_SCR_FINALISE, out script, out errorId);
		}

		protected bool createGenerateTablesScript(int schemaVersion, out string script, out int errorId)
		{
			errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;

			// The create-tables script receives the same two placeholders as
			// formatUsingDatabaseNameAndCollation, {0} name and {1} collation.
			string[] parameters = new[] {DatabaseName, Collation};
			return createScript(schemaVersion, ID_SCR_CREATETABLES, parameters, out script, out errorId);
		}

		protected bool formatUsingDatabaseNameAndCollation(int schemaVersion, string scriptId, out string script, out int errorId)
		{
			errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
			// Collation is read at call time, so a value assigned through the Collation setter
			// applies to every script built afterwards.
			string[] parameters = new string[] {DatabaseName, Collation};
			return createScript(schemaVersion, scriptId, parameters, out script, out errorId);
		}

		#endregion
		#region Properties
		public int NewSchemaVersion
		{
			get
			{
				return _newSchemaVersion;
			}
		}

		public string DatabaseType
		{
			get
			{
				return _databaseType;
			}
		}

		public string Collation
		{
			set
			{
				_collation = value;
			}
			get
			{
				return _collation;
			}
		}

		public MetaData.ResourceMetaData Metadata
		{
			get
			{
				return _metadata;
			}
		}
		#endregion
	}
}
