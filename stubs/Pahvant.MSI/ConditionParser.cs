// Stand-in for Windows Installer's condition evaluator (MsiEvaluateCondition): property names,
// "string" literals, integers, = <> < > <= >=, NOT, AND, OR and parentheses.
using System;
using System.Globalization;

namespace Pahvant.MSI
{
    internal class ConditionParser
    {
        private class SyntaxError : Exception { }

        /// <summary>An operand: its text, whether it was an integer literal, and whether it is an integer.</summary>
        private struct Value
        {
            public string Text; public bool IntLiteral, StringLiteral, IsInt; public int Int;
        }

        private readonly string text;
        private readonly Func<string, string> property;
        private int pos;

        public ConditionParser(string text, Func<string, string> property)
        {
            this.text = text ?? "";
            this.property = property;
        }

        public Condition Evaluate()
        {
            if (text.Trim().Length == 0) return Condition.None;
            try
            {
                bool result = Or();
                SkipSpace();
                if (pos < text.Length) throw new SyntaxError();
                return result ? Condition.True : Condition.False;
            }
            catch (SyntaxError) { return Condition.Error; }
        }

        // Precedence, loosest first: OR, AND, NOT.
        private bool Or() { bool a = And(); while (Keyword("OR")) { bool b = And(); a = a || b; } return a; }
        /// <summary>
        /// XOR, EQV and IMP, which Windows Installer also evaluates, are not parsed here: left over
        /// after an expression, they make Evaluate return Condition.Error.
        /// </summary>
        private bool And() { bool a = Not(); while (Keyword("AND")) { bool b = Not(); a = a && b; } return a; }

        private bool Not()
        {
            if (Keyword("NOT")) return !Not();
            SkipSpace();
            if (pos < text.Length && text[pos] == '(')
            {
                pos++;
                bool inner = Or();
                SkipSpace();
                if (pos >= text.Length || text[pos] != ')') throw new SyntaxError();
                pos++;
                return inner;
            }
            Value left = Operand();
            string op = Operator();
            if (op == null)
                return left.IntLiteral ? left.Int != 0 : left.Text.Length > 0;
            return Compare(left, op, Operand());
        }

        /// <summary>
        /// Integers are compared as integers when both sides are integers; an integer literal
        /// against a non-integer string is false, except for &lt;&gt;; everything else compares the
        /// strings, case-sensitively.
        /// </summary>
        private static bool Compare(Value a, string op, Value b)
        {
            int c;
            if (a.IsInt && b.IsInt)
                c = a.Int.CompareTo(b.Int);
            else if ((a.IntLiteral && !b.IsInt) || (b.IntLiteral && !a.IsInt))
                return op == "<>";
            else
                c = string.CompareOrdinal(a.Text, b.Text);
            switch (op)
            {
                case "=": return c == 0;
                case "<>": return c != 0;
                case "<": return c < 0;
                case ">": return c > 0;
                case "<=": return c <= 0;
                default: return c >= 0;
            }
        }

        private string Operator()
        {
            SkipSpace();
            // A ~ before an operator, which in Windows Installer makes the comparison
            // case-insensitive, matches none of these; the leftover text then makes Evaluate
            // return Condition.Error.
            foreach (string op in new[] { "<>", "<=", ">=", "=", "<", ">" })
                if (string.CompareOrdinal(text, pos, op, 0, op.Length) == 0)
                {
                    if (op.Length == 1 && pos + 1 < text.Length && "<>".IndexOf(text[pos + 1]) >= 0)
                        throw new SyntaxError();   // ><, <<, >>: substring operators are not supported
                    pos += op.Length;
                    return op;
                }
            return null;
        }

        private Value Operand()
        {
            SkipSpace();
            if (pos >= text.Length) throw new SyntaxError();
            Value v = new Value();
            // An operand starting with %, $, ?, & or !, which Windows Installer reads as an
            // environment variable or a component or feature state, reaches the final throw here
            // and gives Condition.Error.
            char c = text[pos];
            if (c == '"')
            {
                int end = text.IndexOf('"', pos + 1);
                if (end < 0) throw new SyntaxError();
                v.Text = text.Substring(pos + 1, end - pos - 1);
                v.StringLiteral = true;
                pos = end + 1;
            }
            else if (char.IsDigit(c) || (c == '-' && pos + 1 < text.Length && char.IsDigit(text[pos + 1])))
            {
                int start = pos++;
                while (pos < text.Length && char.IsDigit(text[pos])) pos++;
                v.Text = text.Substring(start, pos - start);
                if (!int.TryParse(v.Text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out v.Int))
                    throw new SyntaxError();
                v.IntLiteral = true;
            }
            else if (char.IsLetter(c) || c == '_')
            {
                string name = Name();
                if (IsKeyword(name)) throw new SyntaxError();
                v.Text = property(name) ?? "";
            }
            else throw new SyntaxError();
            v.IsInt = v.IntLiteral || !v.StringLiteral && int.TryParse(v.Text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out v.Int);
            return v;
        }

        private string Name()
        {
            int start = pos;
            while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '.')) pos++;
            return text.Substring(start, pos - start);
        }

        private static bool IsKeyword(string name)
        {
            return Array.IndexOf(new[] { "NOT", "AND", "OR" }, name.ToUpperInvariant()) >= 0;
        }

        private bool Keyword(string keyword)
        {
            SkipSpace();
            int start = pos;
            if (pos < text.Length && char.IsLetter(text[pos]) && Name().ToUpperInvariant() == keyword) return true;
            pos = start;
            return false;
        }

        private void SkipSpace()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
        }
    }
}
