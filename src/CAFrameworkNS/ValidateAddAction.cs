using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Pahvant.MSI;
using Zentavio.UiWiz.Common;

namespace CAFrameworkNS
{
    /// <summary>
    /// Base of a custom action that adds things in the deferred part of an install. The immediate
    /// step (Validate) walks the rows of GetView, keeps those FilterRecord keeps, validates them and
    /// builds two chains of SettingsRecord: the actions and their rollback. As the installer
    /// requires, it hands them to the deferred actions through the properties named like those
    /// actions, which the deferred sessions see as CustomActionData. Execute and Rollback then run
    /// ExecuteRecord over their chain.
    /// </summary>
    public abstract class ValidateAddAction : ILogger
    {
        protected Session session;
        protected readonly bool verboseLogging;

        protected ValidateAddAction(IntPtr session, bool verboseLogging)
        {
            this.session = new Session(session);
            this.verboseLogging = verboseLogging;
        }

        /// <summary>Writes a line into the installer's log.</summary>
        public void log(string text)
        {
            session.Log(text);
        }

        protected abstract View GetView(Database db);
        protected abstract bool FilterRecord(Record r);
        /// <summary>Throws a CAError when the row cannot be installed.</summary>
        protected abstract void ValidateRecord(Record r);
        protected abstract SettingsRecord CreateActionRecord(Record r, SettingsRecord previous);
        protected abstract SettingsRecord CreateRollbackRecord(Record r, SettingsRecord previous);
        protected abstract void ExecuteRecord(SettingsRecord record, bool rollback);

        /// <summary>
        /// The immediate step: builds the chains and sets the properties executeAction and
        /// rollbackAction (the names of the deferred and rollback custom actions) to them.
        /// </summary>
        public MSIError Validate(string executeAction, string rollbackAction)
        {
            string type = GetType().Name;
            try
            {
                SettingsRecord actions = null, rollbacks = null;
                using (Database db = session.ActiveDatabase)
                using (View view = GetView(db))
                {
                    view.Execute();
                    for (Record r; (r = view.Fetch()) != null; )
                        using (r)
                        {
                            if (!FilterRecord(r))
                            {
                                if (verboseLogging) log(type + ".Validate: row skipped: " + r.GetString(1));
                                continue;
                            }
                            ValidateRecord(r);
                            actions = CreateActionRecord(r, actions);
                            rollbacks = CreateRollbackRecord(r, rollbacks);
                            if (verboseLogging) log(type + ".Validate: row added: " + r.GetString(1));
                        }
                }
                session.Property[executeAction] = Serialize(actions);
                session.Property[rollbackAction] = Serialize(rollbacks);
                return MSIError.Success;
            }
            catch (Exception e)
            {
                return Fail(type + ".Validate", e);
            }
        }

        /// <summary>The deferred step: runs the action chain of CustomActionData in the order it was built.</summary>
        public MSIError Execute()
        {
            return Run(false);
        }

        /// <summary>The rollback step: runs the rollback chain of CustomActionData, the last built first.</summary>
        public MSIError Rollback()
        {
            return Run(true);
        }

        private MSIError Run(bool rollback)
        {
            string step = GetType().Name + (rollback ? ".Rollback" : ".Execute");
            try
            {
                List<SettingsRecord> records = new List<SettingsRecord>();
                for (SettingsRecord r = Deserialize(session.Property["CustomActionData"]); r != null; r = r.previous)
                    records.Add(r);
                if (!rollback)
                    records.Reverse();
                if (verboseLogging) log(step + ": " + records.Count + " records");
                foreach (SettingsRecord r in records)
                    ExecuteRecord(r, rollback);
                return MSIError.Success;
            }
            catch (Exception e)
            {
                return Fail(step, e);
            }
        }

        /// <summary>Logs why a step failed (a CAError by its message, anything else in full).</summary>
        private MSIError Fail(string step, Exception e)
        {
            if (e is CAError)
            {
                log(step + ": " + e.Message);
            }
            else
            {
                log("Exception in " + step + ":");
                log(e.ToString());
            }
            return MSIError.InstallFailure;
        }

        private static string Serialize(SettingsRecord chain)
        {
            if (chain == null) return "";
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, chain);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        private static SettingsRecord Deserialize(string data)
        {
            if (data.Length == 0) return null;
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(data)))
                return (SettingsRecord)new BinaryFormatter().Deserialize(ms);
        }
    }
}
