using System.Runtime.InteropServices;

namespace ReportingCommon
{
    /// <summary>Kind of a report server item handed to an item manager.</summary>
    [ComVisibleAttribute(false)]
    public enum REPORTS_TYPE
    {
        Unknown = 0,
        Folder,
        Report,
        Resource,
        LinkedReport,
        DataSource,
        Model
    }

    /// <summary>
    /// Receives the listed items; implemented by the library's callers. The returned object is
    /// handed back as the parent of the item's children; null leaves the children out.
    /// </summary>
    [ComVisibleAttribute(false)]
    public interface IReportItemMgr
    {
        object AddNewReportItem(object parent, string name, string path, REPORTS_TYPE type);
    }

    /// <summary>An item manager that also shows the user's own reports folder.</summary>
    [ComVisibleAttribute(false)]
    public interface IReportItemUIMgr : IReportItemMgr
    {
        object AddUserReportsItem(string path);
    }
}
