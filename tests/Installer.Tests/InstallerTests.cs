/*
 * Tests ValidateAddAction against an installer session opened on a package written as .idt table
 * files. TestAction reads the SQLDatabases rows, keeps those whose condition is not false,
 * validates them, and builds an action chain and a rollback chain from Step records. Validate
 * hands the chains to the DoAdd and UndoAdd deferred steps. The tests then run Execute and
 * Rollback in sessions of their own, appending to one shared list to check the order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CAFrameworkNS;
using Pahvant.MSI;
using Xunit;
using Record = Pahvant.MSI.Record;

namespace Installer.Tests
{
    public class InstallerTests : IDisposable
    {
        private readonly string package = Path.Combine(Path.GetTempPath(), "installer-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Session session;

        public InstallerTests()
        {
            Directory.CreateDirectory(package);
            // Each .idt file holds a row of column names, a row of column types, and a row with
            // the table name and its key columns, followed by the data. LEVEL is set to 5.
            Write("Property", "Property\tValue", "s72\tl0", "Property\tProperty", "LEVEL\t5");
            // With LEVEL 5, LOGDB (LEVEL > 3) is kept and SKIPDB (LEVEL < 3) is dropped. AUDITDB's
            // empty condition is not false, so it is kept. BADDB's condition, the property BAD, is
            // unset and so false until a test sets it.
            Write("SQLDatabases", "PropertyPrefix\tDatabaseType\tAddCondition", "s72\ts72\tS255", "SQLDatabases\tPropertyPrefix",
                "LOGDB\tLogbook\tLEVEL > 3", "SKIPDB\tNone\tLEVEL < 3", "AUDITDB\tAuditTrail\t", "BADDB\tBad\tBAD");
            session = Session.Open(package);
        }

        public void Dispose()
        {
            session.Close();
            Directory.Delete(package, true);
        }

        private void Write(string table, params string[] lines)
        {
            File.WriteAllLines(Path.Combine(package, table + ".idt"), lines);
        }

        [Fact]
        public void ValidateAddAction_HandsChainsToDeferredSteps()
        {
            List<string> executed = new List<string>();
            // Validate succeeds and puts the two chains into the DoAdd and UndoAdd properties.
            Assert.Equal(MSIError.Success, new TestAction(session.Handle, executed).Validate("DoAdd", "UndoAdd"));

            // Each deferred session sees only its named step's data and has no active database, as
            // a deferred step would.
            Session deferred = session.Deferred("DoAdd"), rollback = session.Deferred("UndoAdd");
            Assert.Null(deferred.ActiveDatabase);
            Assert.Equal(MSIError.Success, new TestAction(deferred.Handle, executed).Execute());
            Assert.Equal(MSIError.Success, new TestAction(rollback.Handle, executed).Rollback());
            // Execute runs the kept rows in table order. Rollback runs the undo records in
            // reverse, AUDITDB before LOGDB.
            Assert.Equal(new[] { "LOGDB", "AUDITDB", "rollback undo AUDITDB", "rollback undo LOGDB" }, executed);
        }

        [Fact]
        public void ValidateAddAction_CAErrorFailsWithItsMessage()
        {
            // Setting BAD makes BADDB's condition true, so ValidateRecord sees the Bad row and
            // throws.
            session.Property["BAD"] = "1";
            Assert.Equal(MSIError.InstallFailure, new TestAction(session.Handle, new List<string>()).Validate("DoAdd", "UndoAdd"));
            Assert.Equal("", session.Property["DoAdd"]);
            // DoAdd stays empty, so no chain is handed on. The message is built from BADDB and Bad
            // and logged with the action and method name in front.
            Assert.Contains("TestAction.Validate: The database name property BADDB_DBNAME of the Bad database is not set.", session.LogLines);
        }

        [Serializable]
        private class Step : SettingsRecord
        {
            public readonly string name;
            public Step(string name, SettingsRecord previous) : base(previous) { this.name = name; }
        }

        private class NoDbPropertyError : CAError
        {
            public NoDbPropertyError(string prefix, string dbType) : base(new string[] { prefix, dbType }) { }
        }

        private class TestAction : ValidateAddAction
        {
            private readonly List<string> executed;

            public TestAction(IntPtr session, List<string> executed) : base(session, true) { this.executed = executed; }

            protected override View GetView(Database db)
            {
                return db.OpenView("SELECT `PropertyPrefix`, `DatabaseType`, `AddCondition` FROM SQLDatabases");
            }

            protected override bool FilterRecord(Record r)
            {
                // An empty condition does not evaluate to false, which is why AUDITDB is kept.
                return session.EvaluateCondition(r.GetString(3)) != Condition.False;
            }

            protected override void ValidateRecord(Record r)
            {
                if (r.GetString(2) == "Bad")
                    throw new NoDbPropertyError(r.GetString(1), r.GetString(2));
            }

            protected override SettingsRecord CreateActionRecord(Record r, SettingsRecord previous)
            {
                return new Step(r.GetString(1), previous);
            }

            protected override SettingsRecord CreateRollbackRecord(Record r, SettingsRecord previous)
            {
                return new Step("undo " + r.GetString(1), previous);
            }

            protected override void ExecuteRecord(SettingsRecord record, bool rollback)
            {
                executed.Add((rollback ? "rollback " : "") + ((Step)record).name);
            }
        }
    }
}
