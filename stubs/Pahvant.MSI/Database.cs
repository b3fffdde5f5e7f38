// Stand-in for Windows Installer's database, view and record handles and the Pahvant.MSI wrapper's
// Database, View and Record classes: tables loaded from .idt files, held in memory for a session,
// and the installer SQL the custom actions run (SELECT ... [WHERE col = ? AND ...] [ORDER BY ...],
// INSERT INTO ... VALUES (...) TEMPORARY).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Pahvant.MSI
{
    internal class Row
    {
        public string[] Cells;   // null for a null field
        public bool Temporary;
    }

    internal class Table
    {
        public string Name;
        public string[] Columns;
        public bool[] IsInteger;
        public int[] Keys;
        public readonly List<Row> Rows = new List<Row>();

        /// <summary>
        /// Reads an .idt file: column names, column types (s72, I2, L255, ...), then the table name
        /// (after an optional code page) with its primary key columns, then one row a line. Tabs,
        /// carriage returns and line feeds inside values are stored as \x10, \x11 and \x19.
        /// </summary>
        public static Table Load(string file)
        {
            // Every file is read as UTF-8, and a code page before the table name is skipped rather
            // than used, whereas Windows Installer's import decodes the text by that code page.
            string[] lines = File.ReadAllLines(file, Encoding.UTF8);
            Table t = new Table { Columns = lines[0].Split('\t') };
            // Only types starting with i count as integers; binary (v) columns stay text holding
            // the file name from the .idt, where Windows Installer's import loads that file as a
            // stream.
            t.IsInteger = lines[1].Split('\t').Select(type => type.StartsWith("i", StringComparison.OrdinalIgnoreCase)).ToArray();
            string[] head = lines[2].Split('\t');
            int skip = head[0].All(char.IsDigit) ? 1 : 0;
            t.Name = head[skip];
            t.Keys = head.Skip(skip + 1).Select(t.Column).ToArray();
            foreach (string line in lines.Skip(3))
            {
                if (line.Length == 0) continue;
                string[] cells = line.Split('\t').Select(c => c.Length == 0 ? null : c.Replace('\x10', '\t').Replace('\x11', '\r').Replace('\x19', '\n')).ToArray();
                Array.Resize(ref cells, t.Columns.Length);
                t.Rows.Add(new Row { Cells = cells });
            }
            return t;
        }

        public int Column(string name)
        {
            int i = Array.IndexOf(Columns, name);
            if (i < 0) throw new InstallerException("Unknown column " + Name + "." + name, InstallerException.BadQuerySyntax);
            return i;
        }

        public int CompareCell(int column, string a, string b)
        {
            if (a == null || b == null) return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            return IsInteger[column] ? int.Parse(a, CultureInfo.InvariantCulture).CompareTo(int.Parse(b, CultureInfo.InvariantCulture)) : string.CompareOrdinal(a, b);
        }
    }

    public class Database : IDisposable
    {
        private readonly Dictionary<string, Table> tables;

        internal Database(Dictionary<string, Table> tables) { this.tables = tables; }

        public View OpenView(string sql)
        {
            return new View(tables, sql);
        }

        public void Dispose() { }
    }

    public class View : IDisposable
    {
        public enum ModifyMode { Delete = 6 }

        private class Operand { public bool Param; public string Literal; public int Column; }

        private readonly Table table;
        private readonly bool insert, temporary;
        private readonly List<int> columns = new List<int>();          // SELECT list or INSERT columns
        private readonly List<KeyValuePair<int, Operand>> where = new List<KeyValuePair<int, Operand>>();
        private readonly List<Operand> values = new List<Operand>();   // INSERT values
        private readonly List<int> orderBy = new List<int>();
        private Queue<Row> result;

        // --- parsing ---
        private readonly List<string> tokens = new List<string>();    // identifiers keep their backquotes
        private int pos;

        internal View(Dictionary<string, Table> tables, string sql)
        {
            Tokenize(sql);
            // Any statement that is not a SELECT must be INSERT INTO, so UPDATE, DELETE, CREATE,
            // ALTER and DROP, which Windows Installer SQL accepts, fail here with BadQuerySyntax.
            if (Word("SELECT"))
            {
                bool all = Punct("*");
                List<string> names = new List<string>();
                if (!all) do names.Add(ColumnName()); while (Punct(","));
                Expect(Word("FROM"));
                // SELECT DISTINCT and joins over several tables in FROM, which Windows Installer
                // supports, are not parsed and end in BadQuerySyntax here.
                table = TableName(tables);
                if (all) columns.AddRange(Enumerable.Range(0, table.Columns.Length));
                else columns.AddRange(names.Select(table.Column));
                // A WHERE clause takes only column = value terms joined by AND; OR, other
                // comparisons, IS NULL and parentheses, all valid in Windows Installer SQL, give
                // BadQuerySyntax here.
                if (Word("WHERE"))
                    do
                    {
                        int column = table.Column(ColumnName());
                        Expect(Punct("="));
                        where.Add(new KeyValuePair<int, Operand>(column, Value()));
                    } while (Word("AND"));
                if (Word("ORDER"))
                {
                    Expect(Word("BY"));
                    do orderBy.Add(table.Column(ColumnName())); while (Punct(","));
                }
            }
            else
            {
                Expect(Word("INSERT") && Word("INTO"));
                insert = true;
                table = TableName(tables);
                Expect(Punct("("));
                do columns.Add(table.Column(ColumnName())); while (Punct(","));
                Expect(Punct(")") && Word("VALUES") && Punct("("));
                do values.Add(Value()); while (Punct(","));
                Expect(Punct(")") && values.Count == columns.Count);
                temporary = Word("TEMPORARY");
            }
            Expect(pos == tokens.Count);
        }

        private void Tokenize(string sql)
        {
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int start = i;
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '`' || c == '\'')
                {
                    i = sql.IndexOf(c, i + 1);
                    Expect(i > 0);
                    i++;
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '-')
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || (i == start && sql[i] == '-'))) i++;
                else i++;
                tokens.Add(sql.Substring(start, i - start));
            }
        }

        private static void Expect(bool ok)
        {
            if (!ok) throw new InstallerException("Bad query syntax", InstallerException.BadQuerySyntax);
        }

        private bool Word(string keyword)
        {
            if (pos < tokens.Count && string.Equals(tokens[pos], keyword, StringComparison.OrdinalIgnoreCase)) { pos++; return true; }
            return false;
        }

        private bool Punct(string p)
        {
            if (pos < tokens.Count && tokens[pos] == p) { pos++; return true; }
            return false;
        }

        private string Identifier()
        {
            Expect(pos < tokens.Count && (tokens[pos][0] == '`' || char.IsLetter(tokens[pos][0]) || tokens[pos][0] == '_'));
            return tokens[pos++].Trim('`');
        }

        /// <summary>`column` or `table`.`column`.</summary>
        private string ColumnName()
        {
            string name = Identifier();
            if (Punct(".")) name = Identifier();
            return name;
        }

        private Table TableName(Dictionary<string, Table> tables)
        {
            string name = Identifier();
            Table t;
            if (!tables.TryGetValue(name, out t))
                throw new InstallerException("Unknown table " + name, InstallerException.BadQuerySyntax);
            return t;
        }

        private Operand Value()
        {
            Expect(pos < tokens.Count);
            string tok = tokens[pos];
            if (Punct("?")) return new Operand { Param = true };
            if (tok[0] == '\'' || char.IsDigit(tok[0]) || tok[0] == '-')
            {
                pos++;
                return new Operand { Literal = tok.Trim('\'') };
            }
            return new Operand { Column = table.Column(ColumnName()), Literal = null };
        }

        // --- running ---

        public void Execute()
        {
            Execute(null);
        }

        /// <summary>Runs the query, the record's fields filling the ? markers in order.</summary>
        public void Execute(Record parameters)
        {
            int param = 0;
            Func<Operand, int, string> resolve = (op, column) =>
            {
                if (!op.Param) return op.Literal;
                Expect(parameters != null && param < parameters.FieldCount);
                param++;
                return table.IsInteger[column] ? Record.IntText(parameters.GetInteger(param)) : parameters.fields[param];
            };
            lock (table.Rows)
            {
                if (insert)
                {
                    Row row = new Row { Cells = new string[table.Columns.Length], Temporary = temporary };
                    for (int i = 0; i < columns.Count; i++)
                        row.Cells[columns[i]] = resolve(values[i], columns[i]);
                    if (!temporary)
                        throw new InstallerException("The database of a running install is read-only; only TEMPORARY rows can be inserted", InstallerException.FunctionFailed);
                    if (table.Rows.Any(r => table.Keys.All(k => table.CompareCell(k, r.Cells[k], row.Cells[k]) == 0)))
                        throw new InstallerException("A row with that primary key is already in " + table.Name, InstallerException.FunctionFailed);
                    table.Rows.Add(row);
                    return;
                }
                List<string> wanted = where.Select(w => resolve(w.Value, w.Key)).ToList();
                List<Row> rows = table.Rows.Where(row => Enumerable.Range(0, where.Count).All(i =>
                {
                    int column = where[i].Key;
                    string v = where[i].Value.Param || where[i].Value.Literal != null ? wanted[i] : row.Cells[where[i].Value.Column];
                    return row.Cells[column] != null && v != null && table.CompareCell(column, row.Cells[column], v) == 0;
                })).ToList();
                if (orderBy.Count > 0)
                    rows = rows.OrderBy(r => r, Comparer<Row>.Create((a, b) =>
                        orderBy.Select(c => table.CompareCell(c, a.Cells[c], b.Cells[c])).FirstOrDefault(c => c != 0))).ToList();
                result = new Queue<Row>(rows);
            }
        }

        /// <summary>The next row of the result, or null at its end.</summary>
        public Record Fetch()
        {
            if (result == null)
                throw new InstallerException("The view was not executed", InstallerException.FunctionFailed);
            if (result.Count == 0) return null;
            Row row = result.Dequeue();
            Record rec = new Record(columns.Count) { source = row };
            for (int i = 0; i < columns.Count; i++)
                rec.fields[i + 1] = row.Cells[columns[i]];
            return rec;
        }

        public void Modify(ModifyMode mode, Record record)
        {
            // The mode is not looked at: any value deletes the fetched row, where Windows
            // Installer's modify also updates, inserts, refreshes or validates according to the
            // mode.
            lock (table.Rows)
                if (record.source == null || !table.Rows.Remove(record.source))
                    throw new InstallerException("The record was not fetched from this table", InstallerException.FunctionFailed);
        }

        public void Close()
        {
            result = null;
        }

        public void Dispose() { Close(); }
    }

    public class Record : IDisposable
    {
        /// <summary>MSI_NULL_INTEGER: what GetInteger gives for a null or non-integer field.</summary>
        public const int NullInteger = int.MinValue;

        internal readonly string[] fields;
        internal Row source;

        /// <summary>A record with fields 1..count (and field 0).</summary>
        public Record(int count) { fields = new string[count + 1]; }

        /// <summary>A record with no fields whose field 0 is a format text.</summary>
        public Record(string format) : this(0) { fields[0] = format; }

        public int FieldCount => fields.Length - 1;

        public string GetString(int field)
        {
            return fields[field] ?? "";
        }

        public int GetInteger(int field)
        {
            int v;
            return int.TryParse(fields[field], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out v) ? v : NullInteger;
        }

        public void SetString(int field, string value)
        {
            fields[field] = string.IsNullOrEmpty(value) ? null : value;
        }

        public void SetInteger(int field, int value)
        {
            fields[field] = IntText(value);
        }

        internal static string IntText(int value)
        {
            return value == NullInteger ? null : value.ToString(CultureInfo.InvariantCulture);
        }

        public void Dispose() { }
    }
}
