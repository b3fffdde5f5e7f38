using System.Globalization;
using System.Resources;

namespace RSCommon
{
    /// <summary>Localized names of the published reports.</summary>
    public static class Localizer
    {
        private static readonly ResourceManager ReportNames = new ResourceManager("RSCommon.ReportNames", typeof(Localizer).Assembly);

        /// <summary>The report name for the current UI culture, or the name itself where there is no translation.</summary>
        public static string GetLocReportName(string name)
        {
            string localized = ReportNames.GetString(name, CultureInfo.CurrentUICulture);
            return string.IsNullOrEmpty(localized) ? name : localized;
        }
    }
}
