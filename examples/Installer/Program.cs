// Plays the installer's part and no more: opens a package folder into a session, sets the
// properties given on the command line, runs the named custom actions of DBAction in order
// (the deferred ones in their own sessions with their CustomActionData, the rollback after a
// failed deferred step), then prints the properties that changed, the ComboBox rows and the log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CAFrameworkNS;
using Pahvant.MSI;

namespace Installer
{
    public static class Program
    {
        /// <summary>
        /// Validate stores the serialized chains in properties with these two names, and Run opens
        /// its deferred sessions under the same names; both properties are also left out of the
        /// changed-properties listing.
        /// </summary>
        private const string ExecuteAction = "DBActionExecute";
        private const string RollbackAction = "DBActionRollback";

        private const string Usage =
            "usage: Installer.exe PACKAGE_FOLDER [NAME=VALUE]... ACTION[:ARG,ARG]...\n" +
            "  ACTION: a public custom action of DBAction (CountSQLInstances, ValidateDB,\n" +
            "  getNeededFreeDiskSpaceForSQLDatabasesFromMSI:LOGDB, ...), Validate (the immediate step of the\n" +
            "  install), Execute (the deferred step; its rollback runs when it fails) or Rollback.";

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            Session session = Session.Open(args[0]);
            var actions = new List<string>();
            foreach (string arg in args.Skip(1))
            {
                // An argument counts as a property only when it has an '=' after the first
                // character and no ':' before that '='. For example, "LOGDB=Logbook" sets LOGDB,
                // "Action:A=B" runs Action with argument "A=B", and "=x" is taken as an action
                // name.
                int eq = arg.IndexOf('=');
                if (eq > 0 && arg.IndexOf(':', 0, eq) < 0)
                    session.Property[arg.Substring(0, eq)] = arg.Substring(eq + 1);
                else
                    actions.Add(arg);
            }
            // The snapshot is taken after the command-line assignments, so the later comparison
            // shows only what the actions changed.
            Dictionary<string, string> before = session.Property.Names.ToDictionary(n => n, n => session.Property[n]);

            int rc = 0;
            foreach (string action in actions)
            {
                string result, message = "";
                try
                {
                    // The result is the returned value's text, such as "Success" or
                    // "InstallFailure" for an MSIError, or the ToString of whatever a reflected
                    // method returns.
                    result = Run(session, action);
                }
                catch (TargetInvocationException e)
                {
                    // The installer fails an action that throws (1603) and logs the exception's message.
                    result = MSIError.InstallFailure.ToString();
                    // Invoke wraps the exception an action throws, so its own message is in
                    // InnerException.
                    message = " (" + e.InnerException.Message + ")";
                }
                Console.WriteLine("{0}: {1}{2}", action, result, message);
                // Results are compared as text, so a reflected action returning InstallFailure
                // matches too. The run stops at the first failure and exits with 1; only a failed
                // Execute is followed by Rollback, in its own deferred session.
                if (result == MSIError.InstallFailure.ToString())
                {
                    if (action == "Execute")
                        Console.WriteLine("Rollback: {0}", Run(session, "Rollback"));
                    rc = 1;
                    break;
                }
            }

            Console.WriteLine("--- properties changed");
            // The union also covers properties that existed only before; TryGetValue leaves old as
            // null for new names, so those show as changed. Line breaks are replaced by " | " to
            // keep each value on one line.
            foreach (string name in session.Property.Names.Union(before.Keys).OrderBy(n => n))
            {
                string old;
                before.TryGetValue(name, out old);
                if (old != session.Property[name] && name != ExecuteAction && name != RollbackAction)
                    Console.WriteLine("{0} = {1}", name, session.Property[name].Replace("\r\n", " | "));
            }
            Console.WriteLine("--- ComboBox");
            using (Database db = session.ActiveDatabase)
            using (View view = db.OpenView("SELECT `Property`, `Order`, `Value` FROM `ComboBox` ORDER BY `Property`"))
            {
                view.Execute();
                // Fields are 1-based in select order, giving Property, Order and Value; the loop
                // ends when Fetch returns null and disposes each record.
                for (Record r; (r = view.Fetch()) != null; )
                    using (r)
                        Console.WriteLine("{0}\t{1}\t{2}", r.GetString(1), r.GetInteger(2), r.GetString(3));
            }
            Console.WriteLine("--- log");
            foreach (string line in session.LogLines)
                Console.WriteLine(line);
            session.Close();
            return rc;
        }

        private static string Run(Session session, string action)
        {
            // Splitting at the first ':' only lets the arguments contain ':' themselves, so
            // "X:C:\a,b" gives the name X and the arguments "C:\a" and "b".
            string[] parts = action.Split(new[] { ':' }, 2);
            string name = parts[0];
            if (name == "Validate")
                return new DBAction.DBAction(session.Handle, true).Validate(ExecuteAction, RollbackAction).ToString();
            if (name == "Execute" || name == "Rollback")
            {
                // Execute and Rollback each get a deferred session under their action's name,
                // which is closed before the result is returned.
                Session deferred = session.Deferred(name == "Execute" ? ExecuteAction : RollbackAction);
                MSIError result = name == "Execute"
                    ? new DBAction.DBAction(deferred.Handle, true).Execute()
                    : new DBAction.DBAction(deferred.Handle, true).Rollback();
                deferred.Close();
                return result.ToString();
            }
            // Every argument is passed as a string, so the named public method needs exactly that
            // many parameters that accept strings, or Invoke throws.
            object[] arguments = parts.Length > 1 ? parts[1].Split(',') : new object[0];
            return typeof(DBAction.DBAction).GetMethod(name).Invoke(new DBAction.DBAction(session.Handle, true), arguments).ToString();
        }
    }
}
