// Stand-in for Windows Installer's session (MSIHANDLE of an install) and the Pahvant.MSI wrapper's
// Session class: a package folder of .idt files opened into a session registered under a handle,
// its property bag, the installer log, condition evaluation and formatting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Pahvant.MSI
{
    /// <summary>Results of MsiEvaluateCondition.</summary>
    public enum Condition { False = 0, True = 1, None = 2, Error = 3 }

    /// <summary>An installer call that failed, with the installer's error code.</summary>
    public class InstallerException : ExternalException
    {
        public const int InvalidHandle = 6, FunctionFailed = 1627, BadQuerySyntax = 1615;

        public InstallerException(string message, int errorCode) : base(message, errorCode) { }
    }

    public class Session
    {
        private class State
        {
            public readonly Dictionary<string, string> properties = new Dictionary<string, string>();
            public Dictionary<string, Table> tables;   // null in a deferred session: it has no database
            public List<string> log;
        }

        private static readonly Dictionary<IntPtr, State> handles = new Dictionary<IntPtr, State>();
        private static int lastHandle;
        private readonly State state;

        /// <summary>The session behind a handle, as the installer hands it to a custom action.</summary>
        public Session(IntPtr handle)
        {
            lock (handles)
                if (!handles.TryGetValue(handle, out state))
                    throw new InstallerException("Invalid session handle " + handle, InstallerException.InvalidHandle);
            Handle = handle;
        }

        public IntPtr Handle { get; }

        /// <summary>
        /// Opens a package folder (one .idt file per table, the installer's text export) into a new
        /// session: the tables are held in memory for the session, and Property.idt gives the
        /// initial properties. The folder itself is never written.
        /// </summary>
        public static Session Open(string packageFolder)
        {
            State s = new State { tables = new Dictionary<string, Table>(), log = new List<string>() };
            foreach (string file in Directory.GetFiles(packageFolder, "*.idt"))
            {
                Table t = Table.Load(file);
                s.tables[t.Name] = t;
            }
            Table props;
            if (s.tables.TryGetValue("Property", out props))
                foreach (Row row in props.Rows)
                    s.properties[row.Cells[0]] = row.Cells[1] ?? "";
            return new Session(Register(s));
        }

        /// <summary>
        /// The session a deferred custom action of this install gets: no database, and only
        /// CustomActionData (the value of the property named like the action when it was scheduled)
        /// and ProductCode. It writes into the same log.
        /// </summary>
        public Session Deferred(string actionName)
        {
            State s = new State { log = state.log };
            s.properties["CustomActionData"] = Property[actionName];
            s.properties["ProductCode"] = Property["ProductCode"];
            return new Session(Register(s));
        }

        private static IntPtr Register(State s)
        {
            lock (handles)
            {
                IntPtr h = new IntPtr(++lastHandle);
                handles[h] = s;
                return h;
            }
        }

        /// <summary>Closes the handle; the session's data is dropped.</summary>
        public void Close()
        {
            lock (handles)
                handles.Remove(Handle);
        }

        public PropertyBag Property => new PropertyBag(state.properties);

        /// <summary>The session's database, or null in a deferred session.</summary>
        public Database ActiveDatabase => state.tables == null ? null : new Database(state.tables);

        /// <summary>Writes a line into the installer's log.</summary>
        public void Log(string text)
        {
            lock (state.log)
                state.log.Add(text);
        }

        /// <summary>The installer's log so far.</summary>
        public string[] LogLines
        {
            get { lock (state.log) return state.log.ToArray(); }
        }

        public Condition EvaluateCondition(string condition)
        {
            return new ConditionParser(condition, name => Property[name]).Evaluate();
        }

        /// <summary>
        /// Formats field 0 of the record: [PROPERTY] gives the property's value (empty if unset),
        /// [n] field n of the record, [%NAME] an environment variable, [\c] the character c, [~] a
        /// null character; brackets nest, the inner one is resolved first.
        /// </summary>
        public string FormatRecord(Record record)
        {
            string text = record.GetString(0);
            Stack<StringBuilder> open = new Stack<StringBuilder>();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && open.Count > 0 && i + 1 < text.Length) sb.Append(c).Append(text[++i]);
                else if (c == '[') { open.Push(sb); sb = new StringBuilder(); }
                else if (c == ']' && open.Count > 0)
                {
                    string name = sb.ToString();
                    sb = open.Pop();
                    sb.Append(Resolve(name, record));
                }
                else sb.Append(c);
            }
            while (open.Count > 0)
            {
                string rest = sb.ToString();
                sb = open.Pop().Append('[').Append(rest);
            }
            return sb.ToString();
        }

        private string Resolve(string name, Record record)
        {
            int field;
            if (name.Length == 2 && name[0] == '\\') return name.Substring(1);
            if (name == "~") return "\0";
            if (name.StartsWith("%")) return Environment.GetEnvironmentVariable(name.Substring(1)) ?? "";
            if (int.TryParse(name, out field) && field >= 0) return field <= record.FieldCount ? record.GetString(field) : "";
            return Property[name];
        }
    }

    /// <summary>Session.Property: get gives "" for an unset property; setting "" removes it.</summary>
    public class PropertyBag
    {
        private readonly Dictionary<string, string> properties;

        internal PropertyBag(Dictionary<string, string> properties) { this.properties = properties; }

        public string this[string name]
        {
            get { lock (properties) { string v; return properties.TryGetValue(name, out v) ? v : ""; } }
            set { lock (properties) { if (string.IsNullOrEmpty(value)) properties.Remove(name); else properties[name] = value; } }
        }

        /// <summary>The names of the properties that are set.</summary>
        public string[] Names
        {
            get { lock (properties) return new List<string>(properties.Keys).ToArray(); }
        }
    }
}
