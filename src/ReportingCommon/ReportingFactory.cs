/*
 * Maps a REPORTING_TYPES value to an IReporting implementation: MS_SSRS, the enum's only member,
 * yields a new ReportingSSRS.ReportingMgr, and any other value, such as an out-of-range cast,
 * yields null.
 */
using System.Runtime.InteropServices;
using ReportingSSRS;

namespace ReportingCommon
{
    [ComVisibleAttribute(false)]
    public class ReportingFactory
    {
        [ComVisibleAttribute(false)]
        public enum REPORTING_TYPES
        {
            [ComVisibleAttribute(false)] MS_SSRS = 0
        }

        [ComVisibleAttribute(false)]
        public static IReporting CreateInstance(ReportingFactory.REPORTING_TYPES type)
        {
            IReporting phImpl = null;
            if (type == ReportingFactory.REPORTING_TYPES.MS_SSRS)
                phImpl = new ReportingSSRS.ReportingMgr();
            return phImpl;
        }
    }
}
