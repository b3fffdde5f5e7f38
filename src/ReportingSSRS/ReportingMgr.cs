/*
 * Connects to a Reporting Services 2005 SOAP endpoint through one proxy, m_rs, and uses it to list
 * the report catalog into caller-supplied item managers, create folders, shared data sources and
 * reports, and manage roles, item policies and server system properties. A Connect overload must
 * run first: it sets m_SSRSUrl and builds m_rs, which stay null until then and which most other
 * members depend on. Catalog listing recurses through IterateItems, which can drop reports that
 * lack the userPermission parameter. Permission methods read the current policy list, add to it or
 * merge into it, and write the whole list back. Credentials come from the current Windows identity
 * or from a fixed logon whose password is read from a local file or fetched from a web endpoint
 * derived from a client URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using ReportingCommon;
using System.Management;
using System.Linq;

namespace ReportingSSRS
{
    /// <summary>
    /// Summary description for ReportingMgr.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ReportingMgr : IReporting
    {
        /// <summary>
        /// Base server address without the web service suffix. Connect sets it, and it is then used
        /// to build the service URL, the Report Builder URLs and the server name.
        /// </summary>
        private string m_SSRSUrl;
        /// <summary>
        /// SOAP proxy created anew by every Connect call. Credentials, timeout and URL are set on
        /// each new instance, so nothing carries over from an earlier connection.
        /// </summary>
        private ReportingSSRS.ReportService2005.ReportingService2005 m_rs;

        /// <summary>
        /// Name of the registry value, under the platform key, that GetDefaultServerURL reads.
        /// </summary>
        private const string   Registry_ReportingServicesURL = "ReportingServicesURL";
        /// <summary>
        /// Appended to m_SSRSUrl to form the proxy URL, so the base address must not end with a
        /// slash.
        /// </summary>
        private const string   m_SSRS_WSDL               = "/ReportService2005.asmx";
        private const string   m_SSRS_ReportBuilder      = "/ReportBuilder/ReportBuilder.application";
        /// <summary>
        /// Report parameter name that marks a report as listable when listing filters by
        /// permission. ReportWithParameter matches it case-insensitively.
        /// </summary>
        private const string _ZENTAVIOPermissionID = "userPermission";
        private const string _ZENTAVIOReportBuilderRole = "ZENTAVIOReportBuilder";
        private const string _ZENTAVIOContentManagerRole = "ZENTAVIOContentManager";
        /// <summary>
        /// User name of the fixed logon used when Windows authentication is off. Its password is
        /// filled in by the Connect overloads.
        /// </summary>
        private const string _FixedLogon_Name = "MgtS-SSRS-viewer";
        /// <summary>
        /// The path is used for the existence check and the My Reports node, and the name is used
        /// to skip that folder in the root listing.
        /// </summary>
        private const string _MyReportPath = "/My Reports";
        private const string _MyReportName = "My Reports";
        /// <summary>
        /// Root folder skipped by ListItemsForAnonymousAccess, matched case-insensitively on its
        /// path. The default permission methods also grant content manager rights on it.
        /// </summary>
        private const string _UserFoldersPath = "/Users Folders";

        /// <summary>
        /// Never used as an account name directly. GetUserNameFromSID turns it into a
        /// domain\account name through WMI before roles are granted.
        /// </summary>
        private const string _UsersSID = "S-1-5-32-545";

        /// <summary>
        /// Starting with an empty password means GetFixedLogon returns an empty string, not null,
        /// when no fixed-logon Connect has run.
        /// </summary>
        public ReportingMgr()
        {
            _FixedLogon_Pwd = string.Empty;
        }

        /// <summary>
        /// Holds the fixed logon password. It is set only when a Connect overload takes the
        /// non-Windows branch, and GetFixedLogon hands it out.
        /// </summary>
        private string _FixedLogon_Pwd;

        #region IReporting Members
        [System.Runtime.InteropServices.ComVisible(false)]
        public void Connect()
        {
            // Shorthand for the registry address with Windows authentication and
            // DefaultCredentials.
            Connect(true, false);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="WinAuth"></param>
        /// <param name="useDomainAccount">when true, the default network credentials are used</param>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void Connect(bool WinAuth, bool useDomainAccount = false)
        {
            // If the registry key or value is missing, the address is an empty string and the
            // proxy URL becomes just the asmx suffix.
            Connect(GetDefaultServerURL(), WinAuth, useDomainAccount);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public void Connect(string ServerAddress)
        {
            Connect(ServerAddress, true, false);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public void Connect(string ServerAddress,
                            bool WinAuth, bool useDomainAccount = false)
        {
            // The address is stored before the proxy is built, so GetServerURL and
            // GetReportBuilderURL reflect the latest call even if a later step throws.
            m_SSRSUrl = ServerAddress;

            m_rs = new ReportingSSRS.ReportService2005.ReportingService2005();

            // There are three credential outcomes: DefaultNetworkCredentials when both flags are
            // true, DefaultCredentials when only WinAuth is true, and the fixed logon when WinAuth
            // is false, in which case useDomainAccount is ignored.
            if (WinAuth)
            {
                if (useDomainAccount)
                {
                    m_rs.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                else
                {
                    m_rs.Credentials = CredentialCache.DefaultCredentials;
                } 
            }
            else
            {
                // Reads the "MgtsSSRSViewer" entry through the helper, passing two values from
                // Declares. Element 1 of the returned array is taken as the password, so the array
                // must have at least two elements.
                _FixedLogon_Pwd = ZentavioBase.Core.BISDBUserHelper.GetDBUserInfoFromFile("MgtsSSRSViewer",
                                      new string[] { Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_PWHASH(), Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_VIKEY() })[1];
                m_rs.Credentials = new NetworkCredential(_FixedLogon_Name, _FixedLogon_Pwd);
            }

            // The SOAP call timeout is in milliseconds, and 5 * 60 * 1000 = 300000.
            m_rs.Timeout = 5 * 60 * 1000; // 5 minutes

            m_rs.Url = m_SSRSUrl + m_SSRS_WSDL;
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public void Connect(string ClientUrl ,string ServerAddress)
        {
            // Variant for client-driven setups: the credential mode comes from a web service found
            // through ClientUrl, not from caller flags.
            m_SSRSUrl = ServerAddress;

            m_rs = new ReportingSSRS.ReportService2005.ReportingService2005();

            // Writing the backing field directly makes the IsWindowsDomainAccount getter return
            // this answer instead of reading the registry. If the web call throws, the exception
            // leaves this method before credentials, timeout or URL are set on the new proxy.
            _isWindowsDomainAccount = IsSsrsDomainAccountEnabled(ClientUrl);
            if (IsWindowsDomainAccount)
            {
                    m_rs.Credentials = CredentialCache.DefaultCredentials;
            }
            else
            {
                // The password is fetched over HTTP from the client host rather than read from a
                // local file, as the other overload does.
                _FixedLogon_Pwd = GetDBUserInfoPwdForClient(ClientUrl,"MgtsSSRSViewer");
                m_rs.Credentials = new NetworkCredential(_FixedLogon_Name, _FixedLogon_Pwd);
            }

            m_rs.Timeout = 5 * 60 * 1000; // 5 minutes

            m_rs.Url = m_SSRSUrl + m_SSRS_WSDL;
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public string GetDefaultServerURL()
        {
            string Address = string.Empty;

            // Opens the local machine platform key read-only. A missing key or value leaves the
            // empty string in place.
            using (Microsoft.Win32.RegistryKey RegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ZentavioBase.Core.ZentavioDeclares.ZentavioRegistryPlatformPath))
            {
                if (RegistryKey != null)
                {
                    object R_Address = RegistryKey.GetValue(Registry_ReportingServicesURL);
                    if (R_Address != null)
                    {
                        // A direct cast, so the registry value must be stored as a string type for
                        // this to succeed.
                        Address = (string)R_Address;
                    }
                }
            }

            return Address;
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public string GetServerURL()
        {
            // Null until a Connect overload has run.
            return m_SSRSUrl;
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public string GetReportBuilderURL()
        {
            // The result is only as valid as m_SSRSUrl. Before Connect, concatenating with null
            // yields just the suffix.
            return m_SSRSUrl + m_SSRS_ReportBuilder;
        }
        [System.Runtime.InteropServices.ComVisible(false)]
        public string GetReportBuilderURL2_0()
        {
            return m_SSRSUrl + m_SSRS_ReportBuilder2_0;
        }

        private const string m_SSRS_ReportBuilder2_0 = "/ReportBuilder/ReportBuilder_2_0_0_0.application";

        /// <summary>
        /// Fallback returned by FindDefaultReportPath whenever no report marked "Default" is found.
        /// </summary>
        private const string m_SSRS_DefaultReportPath = "/ZENTAVIO Reports/Events List";
        private const string m_SSRS_DefaultZENTAVIOReportFolderPath = "/ZENTAVIO Reports";
        private const string m_SSRS_DefaultReportDescription = "Default";

        [System.Runtime.InteropServices.ComVisible(false)]
        public string GetDefaultReportPath()
        {
            return m_SSRS_DefaultReportPath;
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public string FindDefaultReportPath()
        {
            // CheckExists returns false on any service error, so an unreachable server also falls
            // back to the fixed path here.
            if (!CheckExists(ReportingSSRS.ReportService2005.ItemTypeEnum.Folder, m_SSRS_DefaultZENTAVIOReportFolderPath))
            {
                return m_SSRS_DefaultReportPath;
            }

            ReportingSSRS.ReportService2005.CatalogItem[] childitems;
            // Lists only direct children of the folder, without recursion, so reports in
            // subfolders are never considered. Each report found costs one extra GetProperties
            // call to read its description.
            childitems = m_rs.ListChildren(m_SSRS_DefaultZENTAVIOReportFolderPath, false);

            foreach (ReportingSSRS.ReportService2005.CatalogItem childitem in childitems)
            {
                if (childitem.Type == ReportingSSRS.ReportService2005.ItemTypeEnum.Report)
                {
                    // Returns the first report in /ZENTAVIO Reports whose description is "Default" in
                    // any case. If there is none, or the folder is missing, the fixed default path
                    // is returned.
                    if (string.Compare(GetItemDescription(childitem.Path), m_SSRS_DefaultReportDescription, true) == 0)
                        return childitem.Path;
                }
            }
            return m_SSRS_DefaultReportPath;
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public string GetServerName()
        {
            // For a base shaped like scheme, colon, two slashes, host, optional colon and port,
            // then path: splitting on ':' leaves the text after the scheme in element 1, which
            // holds the host but not the port. Splitting that on '/' gives two empty strings and
            // then the host, so element 2 is returned. For example, "//srv01/ReportServer" splits
            // into "", "", "srv01", "ReportServer".
            string[] PathElements = m_SSRSUrl.Split(':');
            PathElements = PathElements[1].Split('/');
            return PathElements[2];
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public string GetUserPermissionFieldName()
        {
            // Exposes the parameter name that ReportWithPermissionID checks, so callers can supply
            // that parameter when rendering.
            return _ZENTAVIOPermissionID;
        }

        /// <summary>
        /// Lists the root's direct children apart from My Reports and Users Folders. Non-report
        /// items are always added, but root-level reports are added only when they declare the
        /// permission parameter. Every added item is then expanded with filtering on.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void ListItemsForAnonymousAccess(IReportItemMgr mgr_obj)
        {
            ReportingSSRS.ReportService2005.CatalogItem[] childitems;
            childitems = m_rs.ListChildren("/", false);

            foreach (ReportingSSRS.ReportService2005.CatalogItem childitem in childitems)
            {
                if ((string.Compare(childitem.Name, _MyReportName, true) != 0) &&
                    (string.Compare(childitem.Path, _UserFoldersPath, true) != 0))
                {
                    if ((childitem.Type != ReportingSSRS.ReportService2005.ItemTypeEnum.Report) || ReportWithPermissionID(childitem.Path))
                    {
                        object new_obj;
                        // A null parent marks the item as top level in the manager's tree.
                        new_obj = mgr_obj.AddNewReportItem(null,
                                                           childitem.Name,
                                                           childitem.Path,
                                                           GetReportType(childitem.Type));
                        // Passing false for non-folders makes IterateItems return at once, so only
                        // folders are expanded.
                        IterateItems(mgr_obj,
                                     new_obj,
                                     childitem.Path,
                                     childitem.Type == ReportingSSRS.ReportService2005.ItemTypeEnum.Folder,
                                     true);
                    }
                }
            }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public void ListItemsForAuthenticatedAccess(IReportItemUIMgr mgr_obj)
        {
            // The filtered shared catalog comes first. The My Reports node is then added as a
            // separate item through AddUserReportsItem.
            ListItemsForAnonymousAccess(mgr_obj);

            // list users reports from My Reports folder
            if (!CheckExists(ReportingSSRS.ReportService2005.ItemTypeEnum.Folder, _MyReportPath))
            {
                // no such directory
                return;
            }

            object my_reports;
            my_reports = mgr_obj.AddUserReportsItem(_MyReportPath);
            // The contents of My Reports are listed with permission filtering on, just like the
            // shared folders.
            IterateItems(mgr_obj,
                         my_reports,
                         _MyReportPath,
                         true,
                         true);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public void ListItems(IReportItemMgr mgr_obj, bool OnlyWithPermissionID)
        {
            // Unlike the anonymous listing, starting at the root this way includes My Reports and
            // Users Folders, and the caller decides whether reports are filtered.
            IterateItems(mgr_obj, null, "/", true, OnlyWithPermissionID);
        }

        /// <summary>
        /// Depth-first walk. Each folder costs one GetItemType call and one ListChildren call, and
        /// each report costs a GetReportParameters call when filtering, so large catalogs make many
        /// round trips.
        /// </summary>
        private void IterateItems(IReportItemMgr mgr_obj, object parent_item, string path, bool is_folder, bool OnlyWithPermissionID)
        {
            // Data sources, models and reports end here, because only folders are listed further.
            if (!is_folder)
            {
                // item does not have children
                return;
            }
            if (!CheckExists(ReportingSSRS.ReportService2005.ItemTypeEnum.Folder, path))
            {
                // should never turn true
                return;
            }

            ReportingSSRS.ReportService2005.CatalogItem[] childitems;
            childitems = m_rs.ListChildren(path, false);

            foreach (ReportingSSRS.ReportService2005.CatalogItem childitem in childitems)
            {
                // Only reports are filtered. Folders, data sources and other items pass through
                // even when the filter is on.
                if ((childitem.Type == ReportingSSRS.ReportService2005.ItemTypeEnum.Report) && OnlyWithPermissionID)
                {
                    // check ReportingServicesUI.UserPermission parameter
                    if (!ReportWithPermissionID(childitem.Path))
                    {
                        // report does not represent specified view
                        continue;
                    }
                }

                // The manager decides what to keep. If it returns null for an item, that item's
                // subtree is not walked.
                object new_obj = mgr_obj.AddNewReportItem(parent_item,
                                                          childitem.Name,
                                                          childitem.Path,
                                                          GetReportType(childitem.Type));
                if (new_obj != null)
                {
                    IterateItems(mgr_obj,
                                 new_obj,
                                 childitem.Path,
                                 childitem.Type == ReportingSSRS.ReportService2005.ItemTypeEnum.Folder,
                                 OnlyWithPermissionID);
                }
            }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public bool IsReportExists(string reportPath)
        {
            // True only when an item exists at the path and is a Report. A folder at the same
            // path, or any service error, gives false.
            return CheckExists(ReportingSSRS.ReportService2005.ItemTypeEnum.Report, reportPath);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public bool ReportWithParameter(string reportPath, string paramName)
        {
            ReportingSSRS.ReportService2005.ReportParameter[] parameters;
            // With forRendering false and null history, values and credentials, the call returns
            // the parameter definitions stored with the report. Unlike CheckExists, errors here
            // propagate to the caller.
            parameters = m_rs.GetReportParameters(reportPath, null, false, null, null);

            foreach (ReportingSSRS.ReportService2005.ReportParameter param in parameters)
            {
                // The match ignores case, so "UserPermission" also matches "userPermission".
                if (string.Compare(param.Name, paramName, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        private bool ReportWithPermissionID(string path)
        {
            return ReportWithParameter(path, _ZENTAVIOPermissionID);
        }

        /// <summary>
        /// Maps the service item type to REPORTS_TYPE one to one. Unknown and any value not listed
        /// both give REPORTS_TYPE.Unknown.
        /// </summary>
        private REPORTS_TYPE GetReportType(ReportingSSRS.ReportService2005.ItemTypeEnum type)
        {
            switch (type)
            {
                case ReportingSSRS.ReportService2005.ItemTypeEnum.DataSource:
                    return REPORTS_TYPE.DataSource;

                case ReportingSSRS.ReportService2005.ItemTypeEnum.Folder:
                    return REPORTS_TYPE.Folder;

                case ReportingSSRS.ReportService2005.ItemTypeEnum.LinkedReport:
                    return REPORTS_TYPE.LinkedReport;

                case ReportingSSRS.ReportService2005.ItemTypeEnum.Model:
                    return REPORTS_TYPE.Model;

                case ReportingSSRS.ReportService2005.ItemTypeEnum.Report:
                    return REPORTS_TYPE.Report;

                case ReportingSSRS.ReportService2005.ItemTypeEnum.Resource:
                    return REPORTS_TYPE.Resource;

                case ReportingSSRS.ReportService2005.ItemTypeEnum.Unknown:
                default:
                    return REPORTS_TYPE.Unknown;
            }
        }

        private const string _ZENTAVIOEventLogDS = "EventLog Datasource";
        private const string _ZENTAVIOAuditTrailDS = "AuditTrail Datasource";
        /// <summary>
        /// Lowercase marker searched within the lowercased report name to choose the data source
        /// kind.
        /// </summary>
        private const string _AuditTrail = "audittrail";
        private const string _ZENTAVIOAuditTrailDB = "ZENTAVIOAuditTrail";

        /// <summary>
        /// Picks the data source from the report name. A name containing "audittrail" in any case,
        /// such as "Monthly AuditTrail", gets the prompting "AuditTrail Datasource" at the root,
        /// and UserName and UserPwd are ignored. Any other name gets "EventLog Datasource" at the
        /// root with those stored credentials. Both data sources are overwritten on each call.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void CreateReport(string SQLInstance, string DBName, string UserName, string UserPwd, string ReportFolder, string ReportName, string ReportDefinition)
        {
            string DSName = "";
            if (ReportName.ToLower().Contains(_AuditTrail))
            {
                DSName = CreatePromptDataSource("/", _ZENTAVIOAuditTrailDS, SQLInstance, DBName);
            }
            else

                DSName = CreateDataSource("/", _ZENTAVIOEventLogDS, SQLInstance, DBName, UserName, UserPwd);

            // Data source permissions are set before the report exists. The report must then be
            // created before the reference is set, because SetItemReferenceDataSource reads the
            // report's own data source list.
            SetDSPermissions(DSName);

            CreateReport(ReportFolder, ReportName, ReportDefinition);

            // Only the report's first data source is rebound to the shared one.
            SetItemReferenceDataSource(DSName, ReportFolder, ReportName);
        }

        /// <summary>
        /// Writes the single Description property of the item. FindDefaultReportPath compares this
        /// value to "Default".
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void SetItemDescription(string item, string ReportDescription)
        {
            ReportingSSRS.ReportService2005.Property[] newProperties = new ReportingSSRS.ReportService2005.Property[1];
            newProperties[0] = new ReportingSSRS.ReportService2005.Property();
            newProperties[0].Name = "Description";
            newProperties[0].Value = ReportDescription;

            m_rs.SetProperties(item, newProperties);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public string GetItemDescription(string item)
        {
            ReportingSSRS.ReportService2005.Property[] properties = new ReportingSSRS.ReportService2005.Property[1];
            properties[0] = new ReportingSSRS.ReportService2005.Property();
            properties[0].Name = "Description";

            // The service returns the requested properties. If it returns an empty array, the
            // method returns an empty string.
            properties = m_rs.GetProperties(item, properties);
            if (properties.Length > 0)
                return properties[0].Value;
            else
                return string.Empty;
        }

        /// <summary>
        /// Resolves the SID through WMI on the report server host taken from GetServerName, so
        /// Connect must have run and the remote machine must allow the WMI query. The result is
        /// "domain\account".
        /// </summary>
        private string GetUserNameFromSID(string sid)
        {
            string server = GetServerName();
            // The object path has the form \\server\root\cimv2:Win32_SID.SID='sid'.
            ManagementObject QueryObject = new ManagementObject("\\\\" + server + "\\root\\cimv2:Win32_SID.SID='" + sid + "'");
            string account_name = (string)QueryObject.Properties["AccountName"].Value;
            return (string)QueryObject.Properties["ReferencedDomainName"].Value + @"\" + account_name;
        }

        /// <summary>
        /// The role check searches role names across all scopes and is case-sensitive.
        /// </summary>
        private void SetDSPermissions(string Datasource)
        {
            // If the ZENTAVIOReportBuilder role exists, no permission is added here. Otherwise the
            // group resolved from _UsersSID gets the server's My Reports role on the data source.
            if (IsRoleExists(_ZENTAVIOReportBuilderRole))
            {
                return;
            }

            // The role name comes from the server's MyReportsRole system property, not from a
            // constant.
            AddPermission(Datasource, GetUserNameFromSID(_UsersSID), GetMyReportsRole());
        }

        /// <summary>
        /// Creates only the report. No data source is created or bound and no permissions are set.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void CreateTestReport(string ReportFolder, string ReportName, string ReportDefinition)
        {
            CreateReport(ReportFolder, ReportName, ReportDefinition);
        }

        /// <summary>
        /// The name is derived from instance and database, with backslashes turned into dots. For
        /// example, instance "SRV\INST" and database "Events" give "SRV\INST.Events" and then
        /// "SRV.INST.Events", placed under "/Data Sources".
        /// </summary>
        private string CreateDataSource(string SQLInstance, string DBName,
                                      string UserName, string UserPwd)
        {
            string DataSourceName = (SQLInstance + "." + DBName).Replace('\\', '.');

            return CreateDataSource("/Data Sources", DataSourceName, SQLInstance, DBName,
                             UserName, UserPwd);
        }

        /// <summary>
        /// Creates a shared SQL data source with stored credentials and returns its full catalog
        /// path.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public string CreateDataSource(string DataSourceLocation, string DataSourceName,
                                      string SQLInstance, string DBName,
                                      string UserName, string UserPwd)
        {
            // create data source
            CreateFolder(DataSourceLocation);

            // CreateFolder has already made each segment of the location exist. For "/", no folder
            // is created.
            ReportingSSRS.ReportService2005.DataSourceDefinition definition = new ReportingSSRS.ReportService2005.DataSourceDefinition();
            definition.Extension = "SQL";
            definition.ConnectString = "Data Source=" + SQLInstance + ";Initial Catalog=" + DBName;
            definition.UserName = UserName;
            definition.Password = UserPwd;
            // Setting ImpersonateUserSpecified makes the proxy send ImpersonateUser, which is left
            // at its default of false.
            definition.ImpersonateUserSpecified = true;
            definition.Prompt = null;
            definition.WindowsCredentials = false;
            // Store keeps UserName and UserPwd on the server. Because WindowsCredentials is false,
            // they are used as a database login rather than a Windows account.
            definition.CredentialRetrieval = ReportingSSRS.ReportService2005.CredentialRetrievalEnum.Store;

            // Overwrite is true, so an existing data source with the same name and location is
            // replaced.
            m_rs.CreateDataSource(DataSourceName, DataSourceLocation, true, definition, null);


            // Builds the path returned to the caller. Location "/" with "EventLog Datasource"
            // gives "/EventLog Datasource", and "/Data Sources" with "SRV.INST.Events" gives
            // "/Data Sources/SRV.INST.Events".
            return (DataSourceLocation == "/" ? "" : DataSourceLocation) + "/" + DataSourceName;
        }

        /// <summary>
        /// Same as the stored-credential version, except that no user name or password is stored
        /// and a prompt text is set. Credential retrieval is left at the proxy's default value.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public string CreatePromptDataSource(string DataSourceLocation, string DataSourceName, string SQLInstance, string DBName)
        {
            // create data source
            CreateFolder(DataSourceLocation);

            ReportingSSRS.ReportService2005.DataSourceDefinition definition = new ReportingSSRS.ReportService2005.DataSourceDefinition();
            definition.Extension = "SQL";
            definition.ConnectString = "Data Source=" + SQLInstance + ";Initial Catalog=" + DBName;
            definition.Prompt = "Enter credentials";

            
            m_rs.CreateDataSource(DataSourceName, DataSourceLocation, true, definition, null);

            return (DataSourceLocation == "/" ? "" : DataSourceLocation) + "/" + DataSourceName;
        }

        /// <summary>
        /// ReportFolder is expected without a leading slash. "ZENTAVIO Reports" becomes the parent
        /// "/ZENTAVIO Reports", and "/" becomes "" and then the root "/".
        /// </summary>
        private void CreateReport(string ReportFolder, string ReportName, string ReportDefinition)
        {
            if (ReportFolder == "/")
            {
                ReportFolder = string.Empty;
            }
            // Creates any missing folder segments before the report is uploaded into them.
            CreateFolder(ReportFolder);
            ReportFolder = "/" + ReportFolder;

            // The report definition text is sent to the service as UTF-8 bytes.
            byte[] definition = System.Text.Encoding.UTF8.GetBytes(ReportDefinition);

            // Overwrite is true, so an existing report with the same name is replaced. Warnings
            // returned by the call are ignored.
            m_rs.CreateReport(ReportName, ReportFolder, true, definition, null);
        }

        /// <summary>
        /// Replaces the report's first data source with an embedded SQL definition that holds
        /// stored credentials, instead of a shared reference.
        /// </summary>
        private void SetItemEmbeddedDataSource(string SQLInstance, string DBName,
                                               string UserName, string UserPwd,
                                               string ReportFolder, string ReportName)
        {
            ReportingSSRS.ReportService2005.DataSourceDefinition definition = new ReportingSSRS.ReportService2005.DataSourceDefinition();
            definition.Extension = "SQL";
            definition.ConnectString = "Data Source=" + SQLInstance + ";Initial Catalog=" + DBName;
            definition.UserName = UserName;
            definition.Password = UserPwd;
            definition.ImpersonateUserSpecified = true;
            definition.Prompt = null;
            definition.WindowsCredentials = false;
            definition.CredentialRetrieval = ReportingSSRS.ReportService2005.CredentialRetrievalEnum.Store;

            string ReportPath;
            // Root reports become "/Name". Other folders get a leading slash added, so "Sales" and
            // "Events" give "/Sales/Events".
            if (ReportFolder == "/")
            {
                ReportPath = ReportFolder + ReportName;
            }
            else
            {
                ReportPath = @"/" + ReportFolder + @"/" + ReportName;
            }

            ReportingSSRS.ReportService2005.DataSource[] dataSources = m_rs.GetItemDataSources(ReportPath);
            // Index 0 requires the report to define at least one data source. Any other data
            // sources are written back unchanged.
            dataSources[0].Item = definition;
            m_rs.SetItemDataSources(ReportPath, dataSources);
        }

        /// <summary>
        /// Points the report's first data source at a shared data source path, such as one returned
        /// by CreateDataSource.
        /// </summary>
        private void SetItemReferenceDataSource(string DataSourcePath,
                               string ReportFolder, string ReportName)
        {
            string ReportPath;
            if (ReportFolder == "/")
            {
                ReportPath = ReportFolder + ReportName;
            }
            else
            {
                ReportPath = @"/" + ReportFolder + @"/" + ReportName;
            }

            // The reference must be a full catalog path, such as "/EventLog Datasource".
            ReportingSSRS.ReportService2005.DataSourceReference dataReference = new ReportingSSRS.ReportService2005.DataSourceReference();
            dataReference.Reference = DataSourcePath;

            ReportingSSRS.ReportService2005.DataSource[] dataSources = m_rs.GetItemDataSources(ReportPath);
            dataSources[0].Item = dataReference;

            m_rs.SetItemDataSources(ReportPath, dataSources);
        }

        /// <summary>
        /// Creates every missing folder along a slash-separated path, from the root down. For "A/B"
        /// or "/A/B", it checks "/A" and creates A under "/", then checks "/A/B" and creates B
        /// under "/A". Empty segments are skipped, so "" or "/" creates nothing.
        /// </summary>
        private void CreateFolder(string name)
        {
            string parent_folder = string.Empty;
            string[] PathElements = name.Split('/');
            foreach (string PathFolder in PathElements)
            {
                if (string.IsNullOrEmpty(PathFolder))
                {
                    continue;
                }
                // If an item of another type already holds the path, CheckExists is false and the
                // create call goes to the service anyway.
                if (!CheckExists(ReportingSSRS.ReportService2005.ItemTypeEnum.Folder, parent_folder + '/' + PathFolder))
                {
                    m_rs.CreateFolder(PathFolder, string.IsNullOrEmpty(parent_folder) ? "/" : parent_folder, null);
                }
                // The parent path is extended whether the folder was created or already existed.
                parent_folder += '/' + PathFolder;
            }
        }

        /// <summary>
        /// True only when the item exists with exactly this type. A missing item, a type mismatch,
        /// or any service or network exception all return false.
        /// </summary>
        private bool CheckExists(ReportingSSRS.ReportService2005.ItemTypeEnum type, string item)
        {
            try
            {
                return (type == m_rs.GetItemType(item));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The expected task count of 3 is used when no system role carries the "System User" name.
        /// </summary>
        private string GetSystemRole_SystemUser()
        {
            const int TASK_COUNT = 3;
            return GetSystemRole("System User", TASK_COUNT);
        }

        /// <summary>
        /// The expected task count of 6 is used when no system role carries the "System
        /// Administrator" name.
        /// </summary>
        private string GetSystemRole_SystemAdministrator()
        {
            const int TASK_COUNT = 6;
            return GetSystemRole("System Administrator", TASK_COUNT);
        }

        /// <summary>
        /// Finds a system-scope role in three stages: first a case-insensitive name match, then the
        /// first role with exactly task_count tasks, then simply the first role. It throws only
        /// when the server lists no system roles at all.
        /// </summary>
        private string GetSystemRole(string role_name, int task_count)
        {
            ReportingSSRS.ReportService2005.Role[] roles = m_rs.ListRoles(ReportingSSRS.ReportService2005.SecurityScopeEnum.System);
            foreach (ReportingSSRS.ReportService2005.Role role in roles)
            {
                if (string.Compare(role.Name, role_name, true) == 0)
                {
                    return role.Name;
                }
            }
            foreach (ReportingSSRS.ReportService2005.Role role in roles)
            {
                string desc;
                ReportingSSRS.ReportService2005.Task[] tasks;
                // Costs one GetRoleProperties call per system role until a match is found.
                tasks = m_rs.GetRoleProperties(role.Name, out desc);
                if (tasks.Length == task_count)
                {
                    return role.Name;
                }
            }
            if (roles.Length != 0)
            {
                return roles[0].Name;
            }
            throw new Exception("Can not find system role " + role_name);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public void SetSystemPermissions()
        {
            // The group resolved from _UsersSID gets the system user role. The fixed logon
            // account, qualified with this process's machine name, gets the system administrator
            // role.
            SetSystemPermissionForUsers(GetUserNameFromSID(_UsersSID), GetSystemRole_SystemUser());
            string c_user_name = System.Environment.MachineName + @"\MgtS-SSRS-viewer";
            SetSystemPermissionForUsers(c_user_name, GetSystemRole_SystemAdministrator());
        }

        /// <summary>
        /// Adds a system policy for the user unless one already exists. An existing entry, matched
        /// case-insensitively, stops the method even when it holds a different role.
        /// </summary>
        private void SetSystemPermissionForUsers(string user_name, string role_name)
        {
            ReportingSSRS.ReportService2005.Policy[] policies;
            policies = m_rs.GetSystemPolicies();

            ArrayList new_policies = new ArrayList();

            foreach (ReportingSSRS.ReportService2005.Policy policy in policies)
            {
                if (string.Compare(policy.GroupUserName, user_name, true) == 0)
                {
                    // this user already have permissions
                    return;
                }
                // Existing policies are kept and the new one is appended, because
                // SetSystemPolicies replaces the whole system policy list.
                new_policies.Add(policy);
            }

            ReportingSSRS.ReportService2005.Policy new_policy = new ReportingSSRS.ReportService2005.Policy();

            new_policy.GroupUserName = user_name;

            ReportingSSRS.ReportService2005.Role new_role = new ReportingSSRS.ReportService2005.Role();
            new_role.Name = role_name;

            new_policy.Roles = new ReportingSSRS.ReportService2005.Role[1] { new_role };
            new_policies.Add(new_policy);

            ReportingSSRS.ReportService2005.Policy[] new_sys_policies;
            new_sys_policies = (ReportingSSRS.ReportService2005.Policy[])(new_policies.ToArray(typeof(ReportingSSRS.ReportService2005.Policy)));

            // Nothing is written if the early return was taken.
            m_rs.SetSystemPolicies(new_sys_policies);
        }

        /// <summary>
        /// Grants RoleName to UserName on the item by merging into its current policies. If the
        /// user already holds the role, nothing is written. If the user holds other roles, the role
        /// is appended to them. Otherwise a new policy entry is added. The full list is then
        /// written back with SetPolicies.
        /// </summary>
        private void AddPermission(string ItemName, string UserName, string RoleName)
        {
            ReportingSSRS.ReportService2005.Policy newPolicy = new ReportingSSRS.ReportService2005.Policy();
            newPolicy.GroupUserName = UserName;
            ReportingSSRS.ReportService2005.Role role = new ReportingSSRS.ReportService2005.Role();
            role.Name = RoleName;

            newPolicy.Roles = new ReportingSSRS.ReportService2005.Role[] { role };
            ArrayList newPolicies = new ArrayList();
            bool bInherit;
            // The inherit flag is read but not used. Inherited policies returned here are written
            // back as the item's own list.
            ReportingSSRS.ReportService2005.Policy[] policies = m_rs.GetPolicies(ItemName, out bInherit);
            bool bUserFound = false;
            foreach (ReportingSSRS.ReportService2005.Policy policy in policies)
            {
                // The user match ignores case, but the role name check below is case-sensitive.
                if (policy.GroupUserName.ToLower() == UserName.ToLower())
                {
                    // Happens when ZENTAVIOReportBuilder role was created and user was added
                    // into this role, but there was no default role "Report Bulider"
                    // to inherit permissions.
                    ReportingSSRS.ReportService2005.Role[] oldRoles = policy.Roles;
                    ArrayList newRoles = new ArrayList();
                    foreach (ReportingSSRS.ReportService2005.Role oldRole in oldRoles)
                    {
                        newRoles.Add(oldRole);
                        if (oldRole.Name == RoleName)
                        {
                            return; // SQL 2008 work around, so new permission would not replace old one
                        }
                    }
                    newRoles.Add(role);
                    policy.Roles = (ReportingSSRS.ReportService2005.Role[])(newRoles.ToArray(typeof(ReportingSSRS.ReportService2005.Role)));

                    bUserFound = true;
                }
                // Every existing policy is kept, including the merged one, so SetPolicies does not
                // drop other users.
                newPolicies.Add(policy);
            }
            if (!bUserFound)
            {
                newPolicies.Add(newPolicy);
            }

            ReportingSSRS.ReportService2005.Policy[] zentavioPolicies = (ReportingSSRS.ReportService2005.Policy[])(newPolicies.ToArray(typeof(ReportingSSRS.ReportService2005.Policy)));
            m_rs.SetPolicies(ItemName, zentavioPolicies);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public void DeleteItem(string ItemName)
        {
            m_rs.DeleteItem(ItemName);
        }

        /// <summary>
        /// A new array is built on each access. Order matters because FindStandartRole compares
        /// tasks position by position.
        /// </summary>
        private static string[] ZENTAVIOReportBuilderTaskIDs
        {
            get
            {
                return new string[]{
					"E2723F22-E29C-496b-B981-1D775F45FC09", // ConsumeReports
					"993C580B-3FBF-444b-B85E-A8DA50ADF40F", // CreateAndSaveLinkedReports
					"2FBF7AE5-0DB6-46f2-B9BB-480794FBC97E", // CreateLinkedReports
					"F95F31D0-834A-4c0e-B290-E3E4477908CA", // ExecuteAndViewReports
					"A1BDCA29-F891-418f-BEAA-43E937F800C4", // GenerateModelReports
					"4BF862B5-10D0-4793-B075-802F7775561E", // ListChildren
				};
            }
        }

        /// <summary>
        /// Appended to the Report Builder task list when NameSpaceVersion is 14 or higher.
        /// </summary>
        private static string[] ZENTAVIOReportBuilder2017AndAboveAdditionalTaskIDs
        {
            get
            {
                return new string[]{
                   "938488DB-E742-4362-9837-499B168D8C79"  //ListFolderChildren
				};
            }
        }

        /// <summary>
        /// Appended to the content manager task list when NameSpaceVersion is 14 or higher.
        /// </summary>
        private static string[] ZENTAVIOContentManager2017AndAboveAdditionalTaskIDs
        {
            get
            {
                return new string[]{
                    "938488DB-E742-4362-9837-499B168D8C79", //ListFolderChildren
                    "42AD2650-A3A9-478F-B6DF-51456A08461E"  //UpdateFolder
				};
            }
        }

        /// <summary>
        /// Used both to create the ZENTAVIOContentManager role and, in GetContentManagerRole, to
        /// find a built-in role with the same tasks.
        /// </summary>
        private static string[] ZENTAVIOContentManagerTaskIDs
        {
            get
            {
                return new string[]{
                    "E96A7928-F3A5-409d-A6AA-0808172B28CB", //CreateDataSources
					"3246FDF7-16FB-4802-ABFA-76D4F4A8AD62", // CreateFolders
					"E2723F22-E29C-496b-B981-1D775F45FC09", // ConsumeReports
					"88552A24-99BA-46ab-90CD-EF66FD3E444D", // CreateAndSaveReports
					"993C580B-3FBF-444b-B85E-A8DA50ADF40F", // CreateAndSaveLinkedReports
					"1D574E69-B01D-4278-A25A-DEE6B3790F81", // CreateModels
					"2FBF7AE5-0DB6-46f2-B9BB-480794FBC97E", // CreateLinkedReports
					"683665AB-EE4B-4026-99AE-68A9899F8B6E", // DeleteDataSources
					"75D856B8-2FC1-41c9-8DFA-FE0FF6153C20", // DeleteFolders
					"F95F31D0-834A-4c0e-B290-E3E4477908CA", // ExecuteAndViewReports
					"7813C99B-3F84-4d02-930F-72FA3B86024A", // ListAllModelItems
					"B96D28BB-23D0-4a32-B57A-7C12EBDD0704", // ListAllReportServerInfo
					"AD4523AD-09B6-46ab-A7F0-AD1F52449FE1", // ListAllSubscriptions
					"A1BDCA29-F891-418f-BEAA-43E937F800C4", // GenerateModelReports
					"F59546B7-49A1-41de-8E9A-34137F3D677F", // ReadModelItemContentsAndProperties
					"4BF862B5-10D0-4793-B075-802F7775561E", // ListChildren
				};
            }
        }

        /// <summary>
        /// Added only when creating the ZENTAVIOReportBuilder role. GetReportBuilderRole does not
        /// include it when searching for a built-in role.
        /// </summary>
        private static string[] ZENTAVIOReportBuilderAdditionalTaskIDs
        {
            get
            {
                return new string[]{
                    "B96D28BB-23D0-4a32-B57A-7C12EBDD0704", // ListAllReportServerInfo
                };
            }
        }

        /// <summary>
        /// Text that the role lookups parse with Convert.ToInt16, so it must be numeric, empty or
        /// null. A value of "14" or more selects the extended task lists.
        /// </summary>
        private string namespace_version;

        [System.Runtime.InteropServices.ComVisible(false)]
        public string NameSpaceVersion
        {
            [System.Runtime.InteropServices.ComVisible(false)]
            get { return namespace_version; }
            
            [System.Runtime.InteropServices.ComVisible(false)]
            set { namespace_version = value; }
        }

        /// <summary>
        /// Three states: null means not yet decided, and true or false is cached from the registry
        /// or from the client web service.
        /// </summary>
        private bool? _isWindowsDomainAccount;
        [System.Runtime.InteropServices.ComVisible(false)]
		public bool IsWindowsDomainAccount
        {
            [System.Runtime.InteropServices.ComVisible(false)]
            get
            {
				// Reads the registry only once, and only if Connect(ClientUrl, ServerAddress) has
				// not already set the value.
				if (_isWindowsDomainAccount == null)
				{
                    _isWindowsDomainAccount = IsSsrsDomainAccountEnabledInRegistry();
				}

				return _isWindowsDomainAccount.Value;
            }
        }

        /// <summary>
        /// Builds the role's Task array from the base IDs and then the additional IDs. A null
        /// additional list adds nothing. Callers check IsRoleExists first.
        /// </summary>
        private void CreateZENTAVIORole(string name, string description, string[] role_tasks, string[] additional_role_tasks)
        {
            ArrayList task_list = new ArrayList();
            foreach (string task_id in role_tasks)
            {
                ReportingSSRS.ReportService2005.Task task;
                task = new ReportingSSRS.ReportService2005.Task();
                task.TaskID = task_id;

                task_list.Add(task);
            }

            if (additional_role_tasks != null)
            {
                foreach (string task_id in additional_role_tasks)
                {
                    ReportingSSRS.ReportService2005.Task task;
                    task = new ReportingSSRS.ReportService2005.Task();
                    task.TaskID = task_id;

                    task_list.Add(task);
                }
            }

            ReportingSSRS.ReportService2005.Task[] tasks;
            tasks = (ReportingSSRS.ReportService2005.Task[])(task_list.ToArray(typeof(ReportingSSRS.ReportService2005.Task)));

            m_rs.CreateRole(name, description, tasks);
        }

        /// <summary>
        /// The role gets its six base tasks plus the one additional task, with the description
        /// taken from Resource.
        /// </summary>
        private void CreateZENTAVIOReportBuilderRole()
        {
            CreateZENTAVIORole(_ZENTAVIOReportBuilderRole,
                          Resource.ZENTAVIOReportBuilderRoleDescription,
                          ZENTAVIOReportBuilderTaskIDs, ZENTAVIOReportBuilderAdditionalTaskIDs);
        }

        /// <summary>
        /// The content manager role is created from its base task list only, with no additional
        /// tasks.
        /// </summary>
        private void CreateZENTAVIOContentManagerRole()
        {
            CreateZENTAVIORole(_ZENTAVIOContentManagerRole,
                          Resource.ZENTAVIOContentManagerRoleDescription,
                          ZENTAVIOContentManagerTaskIDs, null);
        }

        /// <summary>
        /// Creates the ZENTAVIOReportBuilder role on demand, then grants it to the user on the
        /// item.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void AddZENTAVIOReportBuilderPermission(string ItemName, string UserName)
        {
            if (!IsRoleExists(_ZENTAVIOReportBuilderRole))
            {
                CreateZENTAVIOReportBuilderRole();
            }
            AddPermission(ItemName, UserName, _ZENTAVIOReportBuilderRole);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public void AddZENTAVIOContentManagerPermission(string ItemName)
        {
            if (!IsRoleExists(_ZENTAVIOContentManagerRole))
            {
                CreateZENTAVIOContentManagerRole();
            }
            // The account is qualified with the machine name where this code runs.
            string administrators_user_name = System.Environment.MachineName + @"\MgtS-SSRS-viewer";
            AddPermission(ItemName, administrators_user_name, _ZENTAVIOContentManagerRole);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public bool IsReportBuilderRoleExists()
        {
            return IsRoleExists(_ZENTAVIOReportBuilderRole);
        }

        /// <summary>
        /// The name match across all scopes is exact and case-sensitive.
        /// </summary>
        private bool IsRoleExists(string role_name)
        {
            ReportingSSRS.ReportService2005.Role[] roles;
            roles = m_rs.ListRoles(ReportingSSRS.ReportService2005.SecurityScopeEnum.All);
            foreach (ReportingSSRS.ReportService2005.Role role in roles)
            {
                if (role.Name == role_name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first role whose task list has the same length as tasks and the same TaskID
        /// at each index. The order and letter casing of the IDs must therefore match what the
        /// service returns. Otherwise it throws with the Resource.RoleNotFound message.
        /// </summary>
        private string FindStandartRole(string[] tasks)
        {
            ReportingSSRS.ReportService2005.Role[] roles;
            roles = m_rs.ListRoles(ReportingSSRS.ReportService2005.SecurityScopeEnum.All);
            foreach (ReportingSSRS.ReportService2005.Role role in roles)
            {
                string desc;
                ReportingSSRS.ReportService2005.Task[] all_tasks;
                all_tasks = m_rs.GetRoleProperties(role.Name, out desc);
                if (all_tasks.Length == tasks.Length)
                {
                    bool all_tasks_found = true;
                    for (int i = 0; i < all_tasks.Length; i++)
                    {
                        if (all_tasks[i].TaskID != tasks[i])
                        {
                            all_tasks_found = false;
                            break;
                        }
                    }
                    if (all_tasks_found)
                    {
                        return role.Name;
                    }
                }
            }
            throw new Exception(Resource.RoleNotFound);
        }

        /// <summary>
        /// NameSpaceVersion "13" or empty gives the six base tasks, and "14" gives seven.
        /// </summary>
        private string GetReportBuilderRole()
        {
            string[] tasks;
            // Convert.ToInt16 throws for non-numeric text. Empty or null skips the parse and uses
            // the base list.
            if (!string.IsNullOrEmpty(NameSpaceVersion) && Convert.ToInt16(NameSpaceVersion) >= 14)//SQL 2017 and above
            {
                tasks = ZENTAVIOReportBuilderTaskIDs.Concat(ZENTAVIOReportBuilder2017AndAboveAdditionalTaskIDs).ToArray();
            }
            else
            {
                tasks = ZENTAVIOReportBuilderTaskIDs;
            }
               
            return FindStandartRole(tasks);
        }

        /// <summary>
        /// Picks the sixteen base content manager tasks, or eighteen for version 14 and above, and
        /// looks up the matching built-in role.
        /// </summary>
        private string GetContentManagerRole()
        {
            string[] tasks;
            if (!string.IsNullOrEmpty(NameSpaceVersion) && Convert.ToInt16(NameSpaceVersion) >= 14) //SQL 2017 and above
            {
                tasks = ZENTAVIOContentManagerTaskIDs.Concat(ZENTAVIOContentManager2017AndAboveAdditionalTaskIDs).ToArray();
            }
            else
            {
                tasks = ZENTAVIOContentManagerTaskIDs;
            }

            return FindStandartRole(tasks);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public void AddDefaultPermissions()
        {
            // These use the built-in roles found by their task lists. AddZENTAVIOPermissions uses the
            // ZENTAVIO roles instead, creating them when needed.
            AddDefaultReportBuilderPermission("/", GetUserNameFromSID(_UsersSID));
            // The fixed logon account gets content manager rights both on the root and on Users
            // Folders.
            AddDefaultConentManagerPermission("/");
            AddDefaultConentManagerPermission(_UserFoldersPath);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public void AddZENTAVIOPermissions()
        {
            // Each call creates its ZENTAVIO role first if it is missing, so this works on a
            // server where neither role exists yet.
            AddZENTAVIOReportBuilderPermission("/", GetUserNameFromSID(_UsersSID));
            AddZENTAVIOContentManagerPermission("/");
            AddZENTAVIOContentManagerPermission(_UserFoldersPath);
        }

        private void AddDefaultReportBuilderPermission(string ItemName, string UserName)
        {
            AddPermission(ItemName, UserName, GetReportBuilderRole());
        }

        private void AddDefaultConentManagerPermission(string ItemName)
        {
            string administrators_user_name = System.Environment.MachineName + @"\MgtS-SSRS-viewer";
            AddPermission(ItemName, administrators_user_name, GetContentManagerRole());
        }

        /// <summary>
        /// Sets the server's EnableMyReports system property to "true".
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void EnableMyReportsFeature()
        {
            ReportingSSRS.ReportService2005.Property[] newProperties = new ReportingSSRS.ReportService2005.Property[1];
            newProperties[0] = new ReportingSSRS.ReportService2005.Property();
            newProperties[0].Name = "EnableMyReports";
            newProperties[0].Value = "true";
            m_rs.SetSystemProperties(newProperties);
        }

        /// <summary>
        /// Reads the MyReportsRole system property and assumes the service returns it as the first
        /// element.
        /// </summary>
        private string GetMyReportsRole()
        {
            ReportingSSRS.ReportService2005.Property[] properties = new ReportingSSRS.ReportService2005.Property[1];
            properties[0] = new ReportingSSRS.ReportService2005.Property();
            properties[0].Name = "MyReportsRole";
            properties = m_rs.GetSystemProperties(properties);
            return properties[0].Value;
        }

        /// <summary>
        /// The password is empty unless a Connect overload took the fixed-logon branch.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void GetFixedLogon(out string name, out string pwd)
        {
            name = _FixedLogon_Name;
            pwd  = _FixedLogon_Pwd;
        }

        /// <summary>
        /// The property comes back as text. Convert.ToInt32 gives 0 for a null value and throws for
        /// text that is not numeric.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public int GetSessionTimeout()
        {
            ReportingSSRS.ReportService2005.Property[] properties = new ReportingSSRS.ReportService2005.Property[1];
            properties[0] = new ReportingSSRS.ReportService2005.Property();
            properties[0].Name = "SessionTimeout";
            properties = m_rs.GetSystemProperties(properties);
            return Convert.ToInt32(properties[0].Value);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public void SetSessionTimeout(int timeout)
        {
            ReportingSSRS.ReportService2005.Property[] newProperties = new ReportingSSRS.ReportService2005.Property[1];
            newProperties[0] = new ReportingSSRS.ReportService2005.Property();
            newProperties[0].Name = "SessionTimeout";
            // The value is stored as decimal text, so 600 is sent as "600".
            newProperties[0].Value = timeout.ToString();
            m_rs.SetSystemProperties(newProperties);
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public void SetEnableRemoteErrors(bool enable)
        {
            ReportingSSRS.ReportService2005.Property[] newProperties = new ReportingSSRS.ReportService2005.Property[1];
            newProperties[0] = new ReportingSSRS.ReportService2005.Property();
            newProperties[0].Name = "EnableRemoteErrors";
            // bool.ToString() gives "True" or "False".
            newProperties[0].Value = enable.ToString();

            m_rs.SetSystemProperties(newProperties);
        }

        /// <summary>
        /// Builds a catalog path with the same folder rules as CreateReport. ("/", "X") and ("",
        /// "X") both give "/X", and ("Sales", "X") gives "/Sales/X".
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public string GetItemPath(string folder, string name)
        {
            if (folder == "/")
            {
                folder = string.Empty;
            }

            return (folder.Length == 0 ? "" : "/" + folder) + "/" + name;
        }

        /// <summary>
        /// Only sets this report's description. A report marked earlier keeps its marker, and
        /// FindDefaultReportPath returns whichever marked report ListChildren gives first.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void SetReportAsDefault(string reportPath)
        {
            SetItemDescription(reportPath, m_SSRS_DefaultReportDescription);
        }

        /// <summary>
        /// Expects the full catalog path of the data source. The whole definition is read, only the
        /// password is replaced, and it is written back, so all other settings are kept.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void UpdateDataSourcePassword(string DataSourceName, string NewPassword)
        {
                ReportingSSRS.ReportService2005.DataSourceDefinition updatedDefinition = m_rs.GetDataSourceContents(DataSourceName);

                updatedDefinition.Password = NewPassword;

                m_rs.SetDataSourceContents(DataSourceName, updatedDefinition);
        }
        #endregion

        /// <summary>
        /// The request URL keeps only the scheme and host of ClientUrl, dropping any port and path.
        /// The service name is posted as a JSON string and the encrypted JSON string reply is
        /// decrypted.
        /// </summary>
        private string GetDBUserInfoPwdForClient(string ClientUrl, string UserName)
        {
            string Pwd = string.Empty;
            string Endpoint = "/ZENTAVIOWebService/ZentavioCommon/GetDBUserInfo";
            Uri url = new Uri(ClientUrl);
            var requestUrl = url.Scheme + "://" + url.Host + Endpoint;

            using (var client = new WebClient())
            {
                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                client.Encoding = System.Text.Encoding.UTF8;
                client.Headers["Content-type"] = "application/json";
                // The serializer turns the name into a quoted JSON string. The reply is expected
                // to be a JSON string too.
                var result = client.UploadString(requestUrl, "POST", serializer.Serialize("MgtsSSRSViewer"));
                // Decrypts with the PWHASH, SALTKEY and VIKEY values from Declares.
                string decriptedResponse = Zentavio.Core.Crypto.Decrypt(serializer.Deserialize<string>(result),
                                                                                        Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_PWHASH(),
                                                                                Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_SALTKEY(), Zentavio.SecureInfo.Declares.ZENTAVIO_CRYPTO_DBUSER_VIKEY());


                // The text before the first "|*|" is the password, so "abc|*|xyz" gives "abc".
                // Text without the separator is returned whole.
                Pwd = decriptedResponse.Split(new string[] { "|*|" }, StringSplitOptions.None)[0];                
            }

            return Pwd;
        }

        /// <summary>
        /// Makes a GET request to the endpoint on ClientUrl's scheme and host and reads a JSON
        /// boolean. Any failure is rethrown to the caller.
        /// </summary>
        private bool IsSsrsDomainAccountEnabled(string ClientUrl)
        {
            bool isDomainAccount = false; 
            try
            {
            string Endpoint = "/ZENTAVIOWebService/ZentavioCommon/IsSsrsDomainAccountEnabled";
            Uri url = new Uri(ClientUrl);
            var requestUrl = url.Scheme + "://" + url.Host + Endpoint;

            using (var client = new WebClient())
            {
                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                
                var result = client.DownloadString(requestUrl);
                // The reply must be a bare JSON true or false, or deserialization throws.
                isDomainAccount = serializer.Deserialize<bool>(result);
            }
                
            }
             catch (Exception ex)
            {
               
                throw ex;
            }

            return isDomainAccount;
        }

        /// <summary>
        /// Any failure, including a registry error or a value Convert.ToBoolean cannot parse,
        /// returns false. A string "True" gives true, a numeric 1 gives true, and a string "1"
        /// throws inside the try and gives false.
        /// </summary>
        private bool  IsSsrsDomainAccountEnabledInRegistry()
        {
             bool isDomainAccount = false;
			try
			{

				const string Registry_IsSSRSDomainEnabled = @"ReportingServicesDomainEnabled";

				using (Microsoft.Win32.RegistryKey RegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ZentavioBase.Core.ZentavioDeclares.ZentavioRegistryPlatformPath))
				{
					if (RegistryKey != null)
					{
						if (RegistryKey.GetValue(Registry_IsSSRSDomainEnabled) != null)
							isDomainAccount = Convert.ToBoolean(RegistryKey.GetValue(Registry_IsSSRSDomainEnabled));
					}
				}
			}
			catch { }
            return isDomainAccount;
        }
    }
}
