// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): expressions over a feature's fields (field calculator).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Zalnonor.DotNetMap.Data.Features;

namespace Zalnonor.DotNetMap.Data.Expressions
{
    /// <summary>
    /// An expression read once and evaluated for each feature. It knows numbers (1, 2.5), texts ('a' or "a"),
    /// true, false, null, fields in brackets ([Name]), + - * / % (+ joins texts when one side is a text, &amp;
    /// always joins), comparisons (= == &lt;&gt; != &lt; &lt;= &gt; &gt;=), AND, OR, NOT and parentheses.
    /// </summary>
    public class Expression
    {
        private readonly List<string> tokens = new List<string>();
        private readonly Func<Feature, IDictionary<string, object>, object> root;
        private int position;

        public Expression(string literal)
        {
            this.Literal = literal;
            this.Tokenize(literal ?? string.Empty);
            this.root = this.ParseOr();
            if (this.position < this.tokens.Count)
            {
                throw new FormatException(this.tokens[this.position]);
            }
        }

        public string Literal { get; }

        /// <summary>The value for the feature; a bracketed name not among its fields is looked up in the variables.</summary>
        public object Evaluate(Feature feature, IDictionary<string, object> variables)
        {
            return this.root(feature, variables);
        }

        private void Tokenize(string s)
        {
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '[')
                {
                    int end = s.IndexOf(']', i);
                    if (end < 0)
                    {
                        throw new FormatException(s.Substring(i));
                    }
                    this.tokens.Add(s.Substring(i, end - i + 1));
                    i = end + 1;
                }
                else if (c == '\'' || c == '"')
                {
                    StringBuilder sb = new StringBuilder("'");
                    i++;
                    while (true)
                    {
                        if (i >= s.Length)
                        {
                            throw new FormatException(s);
                        }
                        if (s[i] == c)
                        {
                            if (i + 1 < s.Length && s[i + 1] == c)
                            {
                                sb.Append(c);
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        sb.Append(s[i++]);
                    }
                    this.tokens.Add(sb.ToString());
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                {
                    int start = i;
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.'))
                    {
                        i++;
                    }
                    this.tokens.Add(s.Substring(start, i - start));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_'))
                    {
                        i++;
                    }
                    this.tokens.Add(s.Substring(start, i - start).ToUpperInvariant());
                }
                else
                {
                    string two = i + 1 < s.Length ? s.Substring(i, 2) : null;
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "==")
                    {
                        this.tokens.Add(two);
                        i += 2;
                    }
                    else if ("+-*/%&=<>()".IndexOf(c) >= 0)
                    {
                        this.tokens.Add(c.ToString());
                        i++;
                    }
                    else
                    {
                        throw new FormatException(s.Substring(i));
                    }
                }
            }
        }

        private string Peek => this.position < this.tokens.Count ? this.tokens[this.position] : null;

        private bool Accept(params string[] options)
        {
            if (Array.IndexOf(options, this.Peek) >= 0)
            {
                this.position++;
                return true;
            }
            return false;
        }

        private Func<Feature, IDictionary<string, object>, object> ParseOr()
        {
            var left = this.ParseAnd();
            while (this.Accept("OR"))
            {
                var l = left;
                var r = this.ParseAnd();
                left = (f, v) => ToBool(l(f, v)) || ToBool(r(f, v));
            }
            return left;
        }

        private Func<Feature, IDictionary<string, object>, object> ParseAnd()
        {
            var left = this.ParseNot();
            while (this.Accept("AND"))
            {
                var l = left;
                var r = this.ParseNot();
                left = (f, v) => ToBool(l(f, v)) && ToBool(r(f, v));
            }
            return left;
        }

        private Func<Feature, IDictionary<string, object>, object> ParseNot()
        {
            if (this.Accept("NOT"))
            {
                var operand = this.ParseNot();
                return (f, v) => !ToBool(operand(f, v));
            }
            return this.ParseComparison();
        }

        private Func<Feature, IDictionary<string, object>, object> ParseComparison()
        {
            var left = this.ParseAdditive();
            string op = this.Peek;
            if (this.Accept("=", "==", "<>", "!=", "<", "<=", ">", ">="))
            {
                var l = left;
                var r = this.ParseAdditive();
                left = (f, v) => Compare(op, l(f, v), r(f, v));
            }
            return left;
        }

        private Func<Feature, IDictionary<string, object>, object> ParseAdditive()
        {
            var left = this.ParseMultiplicative();
            while (true)
            {
                string op = this.Peek;
                if (!this.Accept("+", "-", "&"))
                {
                    return left;
                }
                var l = left;
                var r = this.ParseMultiplicative();
                left = (f, v) => Arithmetic(op, l(f, v), r(f, v));
            }
        }

        private Func<Feature, IDictionary<string, object>, object> ParseMultiplicative()
        {
            var left = this.ParseUnary();
            while (true)
            {
                string op = this.Peek;
                if (!this.Accept("*", "/", "%"))
                {
                    return left;
                }
                var l = left;
                var r = this.ParseUnary();
                left = (f, v) => Arithmetic(op, l(f, v), r(f, v));
            }
        }

        private Func<Feature, IDictionary<string, object>, object> ParseUnary()
        {
            if (this.Accept("-"))
            {
                var operand = this.ParseUnary();
                return (f, v) => -ToNumber(operand(f, v));
            }
            if (this.Accept("+"))
            {
                var operand = this.ParseUnary();
                return (f, v) => ToNumber(operand(f, v));
            }
            return this.ParsePrimary();
        }

        private Func<Feature, IDictionary<string, object>, object> ParsePrimary()
        {
            string token = this.Peek;
            if (token == null)
            {
                throw new FormatException(this.Literal);
            }
            this.position++;
            if (token == "(")
            {
                var inner = this.ParseOr();
                if (!this.Accept(")"))
                {
                    throw new FormatException(this.Literal);
                }
                return inner;
            }
            if (token[0] == '[')
            {
                string name = token.Substring(1, token.Length - 2).Trim();
                return (f, v) => Field(f, v, name);
            }
            if (token[0] == '\'')
            {
                string text = token.Substring(1);
                return (f, v) => text;
            }
            if (char.IsDigit(token[0]) || token[0] == '.')
            {
                double number = double.Parse(token, NumberStyles.Float, CultureInfo.InvariantCulture);
                return (f, v) => number;
            }
            switch (token)
            {
                case "TRUE": return (f, v) => true;
                case "FALSE": return (f, v) => false;
                case "NULL": return (f, v) => null;
            }
            throw new FormatException(token);
        }

        private static object Field(Feature feature, IDictionary<string, object> variables, string name)
        {
            if (feature != null && feature.Properties.ContainsProperty(name))
            {
                return feature.Properties[name].Value;
            }
            object value;
            if (variables != null && variables.TryGetValue(name, out value))
            {
                return value;
            }
            throw new KeyNotFoundException(name);
        }

        private static bool IsNumber(object value)
        {
            return value is double || value is float || value is decimal || value is int || value is long || value is short || value is byte;
        }

        private static double ToNumber(object value)
        {
            return Convert.ToDouble(value, value is string ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
        }

        private static bool ToBool(object value)
        {
            return value is bool b ? b : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        private static string ToText(object value)
        {
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        private static object Arithmetic(string op, object left, object right)
        {
            if (op == "&" || (op == "+" && (left is string || right is string)))
            {
                return ToText(left) + ToText(right);
            }
            if (left == null || right == null)
            {
                return null;
            }
            double a = ToNumber(left);
            double b = ToNumber(right);
            switch (op)
            {
                case "+": return a + b;
                case "-": return a - b;
                case "*": return a * b;
                case "/":
                    if (b == 0)
                    {
                        throw new DivideByZeroException();
                    }
                    return a / b;
                default: return a % b;
            }
        }

        private static bool Compare(string op, object left, object right)
        {
            int order;
            if (left == null || right == null)
            {
                order = left == right ? 0 : (left == null ? -1 : 1);
                if (op != "=" && op != "==" && op != "<>" && op != "!=")
                {
                    return false;
                }
            }
            else if (IsNumber(left) && IsNumber(right))
            {
                order = ToNumber(left).CompareTo(ToNumber(right));
            }
            else if (left is bool && right is bool)
            {
                order = ((bool)left).CompareTo((bool)right);
            }
            else
            {
                order = string.Compare(ToText(left), ToText(right), StringComparison.CurrentCulture);
            }
            switch (op)
            {
                case "=":
                case "==": return order == 0;
                case "<>":
                case "!=": return order != 0;
                case "<": return order < 0;
                case "<=": return order <= 0;
                case ">": return order > 0;
                default: return order >= 0;
            }
        }
    }
}
