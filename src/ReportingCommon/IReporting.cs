/*
 * Declares everything callers need from a report server: several ways to connect, URL and path
 * lookups, listing catalog items into a caller-supplied item manager, creating reports and data
 * sources, and managing descriptions, permissions, roles and server settings. Listing drives the
 * manager as a callback: each item goes to AddNewReportItem, and the object returned for a folder
 * comes back as the parent of that folder's children.
 */
using System.Runtime.InteropServices;

namespace ReportingCommon
{
    /// <summary>A report server manager, made by ReportingFactory.CreateInstance.</summary>
    [ComVisibleAttribute(false)]
    public interface IReporting
    {
        void Connect();
        /// <summary>
        /// The useDomainAccount default is copied into each calling assembly at compile time, so
        /// changing it here reaches a caller only once that caller is rebuilt.
        /// </summary>
        void Connect(bool WinAuth, bool useDomainAccount = false);
        void Connect(string ServerAddress);
        void Connect(string ServerAddress, bool WinAuth, bool useDomainAccount = false);
        void Connect(string ClientUrl, string ServerAddress);
        string GetDefaultServerURL();
        string GetServerURL();
        string GetReportBuilderURL();
        string GetReportBuilderURL2_0();
        string GetDefaultReportPath();
        string FindDefaultReportPath();
        string GetServerName();
        string GetUserPermissionFieldName();
        void ListItemsForAnonymousAccess(IReportItemMgr mgr_obj);
        /// <summary>
        /// Takes the richer manager, so this listing can call AddUserReportsItem as well as
        /// AddNewReportItem.
        /// </summary>
        void ListItemsForAuthenticatedAccess(IReportItemUIMgr mgr_obj);
        void ListItems(IReportItemMgr mgr_obj, bool OnlyWithPermissionID);
        bool IsReportExists(string reportPath);
        bool ReportWithParameter(string reportPath, string paramName);
        void CreateReport(string SQLInstance, string DBName, string UserName, string UserPwd, string ReportFolder, string ReportName, string ReportDefinition);
        void SetItemDescription(string item, string ReportDescription);
        string GetItemDescription(string item);
        void CreateTestReport(string ReportFolder, string ReportName, string ReportDefinition);
        string CreateDataSource(string DataSourceLocation, string DataSourceName, string SQLInstance, string DBName, string UserName, string UserPwd);
        string CreatePromptDataSource(string DataSourceLocation, string DataSourceName, string SQLInstance, string DBName);
        void SetSystemPermissions();
        void DeleteItem(string ItemName);
        string NameSpaceVersion { get; set; }
        bool IsWindowsDomainAccount { get; }
        void AddZENTAVIOReportBuilderPermission(string ItemName, string UserName);
        void AddZENTAVIOContentManagerPermission(string ItemName);
        bool IsReportBuilderRoleExists();
        void AddDefaultPermissions();
        void AddZENTAVIOPermissions();
        void EnableMyReportsFeature();
        /// <summary>
        /// Both values come back only through the out parameters; the method itself returns
        /// nothing.
        /// </summary>
        void GetFixedLogon(out string name, out string pwd);
        int GetSessionTimeout();
        void SetSessionTimeout(int timeout);
        void SetEnableRemoteErrors(bool enable);
        string GetItemPath(string folder, string name);
        void SetReportAsDefault(string reportPath);
        void UpdateDataSourcePassword(string DataSourceName, string NewPassword);
    }
}
