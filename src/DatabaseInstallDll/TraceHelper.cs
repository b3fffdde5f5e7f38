/*
 * Sends trace and error messages to the shared SimpleLogger and to System.Diagnostics.Trace
 * listeners. WriteLineToConsole goes only to Trace listeners. Write dumps an exception as a block
 * of lines under a lock.
 */
using System;
using System.Diagnostics;

namespace DatabaseInstallDll
{
    internal class TraceHelper
    {
        public static void WriteLine(string format, params object[] args)
        {
            // args are applied with string.Format, so literal braces in a format with no arguments
            // must still be doubled.
            string msg = string.Format(format, args);

            Zentavio.Core.SimpleLogger.Instance.WriteNormal(msg);

            Trace.WriteLine(msg);
        }

        public static void WriteLineToConsole(string format, params object[] args)
        {
            string msg = string.Format(format, args);

            // Unlike WriteLine, this does not reach SimpleLogger, so these messages appear only
            // where a Trace listener is attached.
            Trace.WriteLine(msg);
        }

        public static void WriteError(string format, params object[] args)
        {
            string msg = string.Format(format, args);

            msg = string.Format("ERROR: {0}", msg);
            // The finished text is passed as an argument to "{0}", so braces in the error message
            // are not parsed a second time.
            WriteLine("{0}", msg);
        }

        public static string GenerateExcInfo(System.Exception ex)
        {
            string allmsg = ex.Message;
            // Walks the InnerException chain, adding one line per message; an exception with two
            // inner levels yields three lines.
            while (ex.InnerException != null)
            {
                allmsg += Environment.NewLine + ex.InnerException.Message;
                ex = ex.InnerException;
            }
            return allmsg;
        }

        public static void Write(System.Exception x)
        {
            // The lock keeps the lines of one exception together when several threads call Write;
            // WriteLine calls made outside Write can still come in between.
            lock (typeof(TraceHelper))
            {
                WriteLine("--- Exception ---");
                WriteLine("Message:");
                WriteLine("{0}", GenerateExcInfo(x));
                WriteLine("Source:");
                WriteLine("{0}", x.Source);
                WriteLine("StackTrace:");
                WriteLine("{0}", x.StackTrace);
            }
        }
    }
}
