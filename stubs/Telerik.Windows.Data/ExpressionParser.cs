// Stand-in for the data core's expression text (Telerik.Windows.Data.Expressions): a column expression written
// as text ("Price * Quantity", "FirstName + ' ' + LastName") parsed into a tree that becomes a lambda over the
// item type once that type is known.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace Telerik.Windows.Data.Expressions
{
    /// <summary>A parsed expression: numbers, text, member paths, parentheses, unary minus and + - * / %.</summary>
    public class NodeExpression : Expression
    {
        private readonly Func<Expression, Expression> build;

        private NodeExpression(string text, Func<Expression, Expression> build)
        {
            this.Text = text;
            this.build = build;
        }

        public string Text { get; private set; }

        public override ExpressionType NodeType
        {
            get { return ExpressionType.Extension; }
        }

        public override Type Type
        {
            get { return typeof(object); }
        }

        /// <summary>The expression as a lambda over an item of the type (the sample item is not needed by this parser).</summary>
        public LambdaExpression ToLambda(Type elementType, object sample)
        {
            var parameter = Expression.Parameter(elementType ?? typeof(object), "item");
            return Expression.Lambda(this.build(parameter), parameter);
        }

        /// <summary>Parses the text; throws FormatException on a syntax error.</summary>
        public static NodeExpression Parse(string text)
        {
            // This stub parses only numbers, quoted text, member paths, parentheses, unary minus
            // and + - * / %. Telerik's expression language also accepts function calls and
            // comparison and logical operators, which throw FormatException here.
            var parser = new Parser(text ?? string.Empty);
            var build = parser.ParseExpression();
            parser.ExpectEnd();
            return new NodeExpression(text, build);
        }

        public override string ToString()
        {
            return this.Text;
        }

        private sealed class Parser
        {
            private readonly string text;
            private int position;

            public Parser(string text)
            {
                this.text = text;
            }

            public Func<Expression, Expression> ParseExpression()
            {
                var left = this.ParseTerm();
                while (true)
                {
                    char op = this.Peek();
                    if (op != '+' && op != '-')
                    {
                        return left;
                    }

                    this.position++;
                    var l = left;
                    var r = this.ParseTerm();
                    left = item => Binary(op, l(item), r(item));
                }
            }

            public void ExpectEnd()
            {
                this.SkipSpaces();
                if (this.position < this.text.Length)
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Unexpected '{0}' at {1}.", this.text[this.position], this.position));
                }
            }

            private Func<Expression, Expression> ParseTerm()
            {
                var left = this.ParseFactor();
                while (true)
                {
                    char op = this.Peek();
                    if (op != '*' && op != '/' && op != '%')
                    {
                        return left;
                    }

                    this.position++;
                    var l = left;
                    var r = this.ParseFactor();
                    left = item => Binary(op, l(item), r(item));
                }
            }

            private Func<Expression, Expression> ParseFactor()
            {
                char c = this.Peek();
                if (c == '(')
                {
                    this.position++;
                    var inner = this.ParseExpression();
                    if (this.Peek() != ')')
                    {
                        throw new FormatException("Missing ')'.");
                    }

                    this.position++;
                    return inner;
                }

                if (c == '-')
                {
                    this.position++;
                    var operand = this.ParseFactor();
                    return item => Expression.Negate(ToDouble(operand(item)));
                }

                if (c == '\'' || c == '"')
                {
                    int end = this.text.IndexOf(c, this.position + 1);
                    if (end < 0)
                    {
                        throw new FormatException("Missing closing quote.");
                    }

                    string value = this.text.Substring(this.position + 1, end - this.position - 1);
                    this.position = end + 1;
                    return item => Expression.Constant(value);
                }

                if (char.IsDigit(c) || c == '.')
                {
                    int start = this.position;
                    while (this.position < this.text.Length && (char.IsDigit(this.text[this.position]) || this.text[this.position] == '.'))
                    {
                        this.position++;
                    }

                    double number = double.Parse(this.text.Substring(start, this.position - start), CultureInfo.InvariantCulture);
                    return item => Expression.Constant(number);
                }

                if (char.IsLetter(c) || c == '_')
                {
                    int start = this.position;
                    while (this.position < this.text.Length && (char.IsLetterOrDigit(this.text[this.position]) || this.text[this.position] == '_' || this.text[this.position] == '.'))
                    {
                        this.position++;
                    }

                    string path = this.text.Substring(start, this.position - start);
                    return item => MemberAccessExpressionBuilderBase.MemberAccess(item, path, null, new ExpressionBuilderOptions());
                }

                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Unexpected '{0}' at {1}.", c, this.position));
            }

            private char Peek()
            {
                this.SkipSpaces();
                return this.position < this.text.Length ? this.text[this.position] : '\0';
            }

            private void SkipSpaces()
            {
                while (this.position < this.text.Length && char.IsWhiteSpace(this.text[this.position]))
                {
                    this.position++;
                }
            }

            private static Expression Binary(char op, Expression left, Expression right)
            {
                if (op == '+' && (left.Type == typeof(string) || right.Type == typeof(string)))
                {
                    var concat = typeof(string).GetMethod("Concat", new[] { typeof(object), typeof(object) });
                    return Expression.Call(concat, Expression.Convert(left, typeof(object)), Expression.Convert(right, typeof(object)));
                }

                left = ToDouble(left);
                right = ToDouble(right);
                switch (op)
                {
                    case '+': return Expression.Add(left, right);
                    case '-': return Expression.Subtract(left, right);
                    case '*': return Expression.Multiply(left, right);
                    case '/': return Expression.Divide(left, right);
                    default: return Expression.Modulo(left, right);
                }
            }

            private static Expression ToDouble(Expression value)
            {
                if (value.Type == typeof(double))
                {
                    return value;
                }

                if (value.Type.IsValueType && value.Type != typeof(object))
                {
                    return Expression.Convert(Nullable.GetUnderlyingType(value.Type) != null ? Expression.Coalesce(value, Expression.Default(Nullable.GetUnderlyingType(value.Type))) : value, typeof(double));
                }

                var toDouble = typeof(Convert).GetMethod("ToDouble", new[] { typeof(object), typeof(IFormatProvider) });
                return Expression.Call(toDouble, Expression.Convert(value, typeof(object)), Expression.Constant(CultureInfo.InvariantCulture, typeof(IFormatProvider)));
            }
        }
    }

    /// <summary>Converts the text of a column expression into a parsed expression.</summary>
    public class ExpressionTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            return text != null ? NodeExpression.Parse(text) : base.ConvertFrom(context, culture, value);
        }
    }
}
