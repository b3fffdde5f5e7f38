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
            Write("Property", "Property\tValue", "s72\tl0", "Property\tProperty", "LEVEL\t5", "NAME\tLogbook", "ZERO\t0");
            Write("ComboBox", "Property\tOrder\tValue\tText", "s72\ti2\ts64\tL64", "ComboBox\tProperty\tOrder",
                "DB_SERVERNAME\t1\told\told", "OTHER\t1\tkeep\tkeep");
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

        [Theory]
        [InlineData("", Condition.None)]
        [InlineData("NAME", Condition.True)]
        [InlineData("UNSET", Condition.False)]
        [InlineData("ZERO", Condition.True)]
        [InlineData("0", Condition.False)]
        [InlineData("LEVEL > 3", Condition.True)]
        [InlineData("LEVEL > 10", Condition.False)]
        [InlineData("LEVEL = \"5\"", Condition.True)]
        [InlineData("UNSET >= 0", Condition.False)]
        [InlineData("UNSET <> 0", Condition.True)]
        [InlineData("NAME = \"logbook\"", Condition.False)]
        [InlineData("NOT UNSET AND (NAME OR UNSET)", Condition.True)]
        [InlineData("NAME OR UNSET AND UNSET", Condition.True)]
        [InlineData("(NAME", Condition.Error)]
        [InlineData("LEVEL >", Condition.Error)]
        [InlineData("NAME NAME", Condition.Error)]
        public void EvaluateCondition_FollowsInstallerSyntax(string condition, Condition expected)
        {
            Assert.Equal(expected, session.EvaluateCondition(condition));
        }

        [Fact]
        public void Views_DeleteInsertTemporaryAndOrder()
        {
            using (Database db = session.ActiveDatabase)
            {
                const string select = "SELECT * FROM `ComboBox` WHERE `ComboBox`.`Property` = ? ORDER BY `ComboBox`.`Order`";
                using (View view = db.OpenView(select))
                using (Record vars = new Record(1))
                {
                    vars.SetString(1, "DB_SERVERNAME");
                    view.Execute(vars);
                    for (Record rec; (rec = view.Fetch()) != null; )
                        view.Modify(View.ModifyMode.Delete, rec);
                }
                using (View insert = db.OpenView("INSERT INTO `ComboBox` ( `ComboBox`.`Property`, `ComboBox`.`Order`, `ComboBox`.`Value`, `ComboBox`.`Text` ) VALUES ( ?, ?, ?, ? ) TEMPORARY"))
                    foreach (int order in new[] { 10, 2, 0, 2 })
                        using (Record vars = new Record(4))
                        {
                            vars.SetString(1, "DB_SERVERNAME");
                            vars.SetInteger(2, order);
                            vars.SetString(3, "S" + order);
                            vars.SetString(4, "S" + order);
                            if (Fetched(db, select, "DB_SERVERNAME").Contains("S" + order))
                                Assert.Throws<InstallerException>(() => insert.Execute(vars));   // same primary key
                            else
                                insert.Execute(vars);
                        }
                Assert.Equal(new[] { "S0", "S2", "S10" }, Fetched(db, select, "DB_SERVERNAME"));
                Assert.Equal(new[] { "keep" }, Fetched(db, select, "OTHER"));
            }
        }

        private static List<string> Fetched(Database db, string select, string property)
        {
            List<string> values = new List<string>();
            using (View view = db.OpenView(select))
            using (Record vars = new Record(1))
            {
                vars.SetString(1, property);
                view.Execute(vars);
                for (Record rec; (rec = view.Fetch()) != null; )
                    values.Add(rec.GetString(3));
            }
            return values;
        }

        [Fact]
        public void ValidateAddAction_HandsChainsToDeferredSteps()
        {
            List<string> executed = new List<string>();
            Assert.Equal(MSIError.Success, new TestAction(session.Handle, executed).Validate("DoAdd", "UndoAdd"));

            Session deferred = session.Deferred("DoAdd"), rollback = session.Deferred("UndoAdd");
            Assert.Null(deferred.ActiveDatabase);
            Assert.Equal(MSIError.Success, new TestAction(deferred.Handle, executed).Execute());
            Assert.Equal(MSIError.Success, new TestAction(rollback.Handle, executed).Rollback());
            Assert.Equal(new[] { "LOGDB", "AUDITDB", "rollback undo AUDITDB", "rollback undo LOGDB" }, executed);
        }

        [Fact]
        public void ValidateAddAction_CAErrorFailsWithItsMessage()
        {
            session.Property["BAD"] = "1";
            Assert.Equal(MSIError.InstallFailure, new TestAction(session.Handle, new List<string>()).Validate("DoAdd", "UndoAdd"));
            Assert.Equal("", session.Property["DoAdd"]);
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
