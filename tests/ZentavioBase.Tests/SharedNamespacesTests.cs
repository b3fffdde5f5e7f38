/*
 * Checks two helpers from shared namespaces: reading a database user's name and password from the
 * file the platform program writes, and translating report names for the current UI culture. Each
 * test restores what it changes, the temporary installation folder or the thread's UI culture, in
 * a finally block.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;
using ZentavioBase.Core;
using Zentavio.SecureInfo;

namespace ZentavioBase.Tests
{
    public class SharedNamespacesTests
    {
        [Fact]
        public void GetDBUserInfoFromFile_ReadsWhatThePlatformWrote_AndFailsForAUserWithoutFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zentavio-base-tests-" + Guid.NewGuid().ToString("N"));
            try
            {
                // Main returning 0 means the user file was written; the password holds a pipe and
                // a space to check they survive the round trip.
                Assert.Equal(0, Platform.Program.Main(new[] { "--installation-path", dir, "--user", "LogbookWriter=p|w 1" }));
                string[] keys = { Declares.ZENTAVIO_CRYPTO_DBUSER_PWHASH(), Declares.ZENTAVIO_CRYPTO_DBUSER_VIKEY() };

                // The writer-user constant must select the file written for LogbookWriter, as the
                // next assertion shows.
                string[] info = BISDBUserHelper.GetDBUserInfoFromFile(ZENTAVIOEventLogDeclares.ZENTAVIOEventLogSQLUser_Writer, keys);

                Assert.Equal(new[] { "LogbookWriter", "p|w 1" }, info);
                Assert.Throws<FileNotFoundException>(() => BISDBUserHelper.GetDBUserInfoFromFile("NoSuchUser", keys));
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void GetLocReportName_TranslatesForTheUICulture_AndKeepsANameWithoutTranslation()
        {
            // The UI culture belongs to the thread, which may run other tests, so it is saved here
            // and restored in finally.
            CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                Assert.Equal("Ereignisliste", RSCommon.Localizer.GetLocReportName("Events List"));
                // Alarms has no German translation, so the name comes back unchanged.
                Assert.Equal("Alarms", RSCommon.Localizer.GetLocReportName("Alarms"));

                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                // The invariant culture gets the English name itself.
                Assert.Equal("Events List", RSCommon.Localizer.GetLocReportName("Events List"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }
    }
}
