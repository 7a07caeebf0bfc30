// Stand-in for the data core's expression helpers (Telerik.Windows.Data.Expressions): member access by
// property path, options for null-safe access, and small rewriting helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Expression = System.Linq.Expressions.Expression;

namespace Telerik.Windows.Data.Expressions
{
    /// <summary>Options of the built expressions.</summary>
    public class ExpressionBuilderOptions
    {
        public ExpressionBuilderOptions()
        {
            this.LiftMemberAccessToNull = true;
        }

        /// <summary>Gets or sets a value indicating whether a null along a path gives null instead of an error.</summary>
        public bool LiftMemberAccessToNull { get; set; }

        public void CopyFrom(ExpressionBuilderOptions other)
        {
            this.LiftMemberAccessToNull = other.LiftMemberAccessToNull;
        }
    }

    /// <summary>Builds the access of a member path on an item.</summary>
    public class MemberAccessExpressionBuilderBase
    {
        public MemberAccessExpressionBuilderBase(Type itemType, Type memberType, string memberName)
        {
            this.ItemType = itemType;
            this.MemberType = memberType;
            this.MemberName = memberName;
            this.Options = new ExpressionBuilderOptions();
            this.ParameterExpression = System.Linq.Expressions.Expression.Parameter(itemType, "item");
        }

        public Type ItemType { get; private set; }

        public Type MemberType { get; private set; }

        public string MemberName { get; private set; }

        public ExpressionBuilderOptions Options { get; private set; }

        public ParameterExpression ParameterExpression { get; set; }

        public Expression CreateMemberAccessExpression()
        {
            return MemberAccess(this.ParameterExpression, this.MemberName, this.MemberType, this.Options);
        }

        public LambdaExpression CreateLambdaExpression()
        {
            return System.Linq.Expressions.Expression.Lambda(this.CreateMemberAccessExpression(), this.ParameterExpression);
        }

        /// <summary>The value of a member path (a.b.c, or an indexer [k]) on the instance; typed as memberType when given.</summary>
        public static Expression MemberAccess(Expression instance, string memberPath, Type memberType, ExpressionBuilderOptions options)
        {
            // options is never read here: each step off a reference-type instance that is not the
            // parameter gets a null check whatever LiftMemberAccessToNull says, unlike Telerik,
            // where false gives plain member access that throws on a null.
            Expression current = instance;
            if (!string.IsNullOrEmpty(memberPath))
            {
                foreach (var part in memberPath.Split('.'))
                {
                    current = Member(current, part.Trim());
                }
            }

            if (memberType != null && current.Type != memberType)
            {
                current = ConvertTo(current, memberType);
            }

            return current;
        }

        private static Expression Member(Expression instance, string name)
        {
            if (name.StartsWith("[", StringComparison.Ordinal) && name.EndsWith("]", StringComparison.Ordinal))
            {
                var key = name.Substring(1, name.Length - 2);
                var indexer = instance.Type.GetProperty("Item", new[] { typeof(string) });
                if (indexer != null)
                {
                    return System.Linq.Expressions.Expression.Property(instance, indexer, System.Linq.Expressions.Expression.Constant(key));
                }
            }

            var property = instance.Type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
            if (property != null)
            {
                return SafeAccess(instance, System.Linq.Expressions.Expression.Property(instance, property));
            }

            var field = instance.Type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                return SafeAccess(instance, System.Linq.Expressions.Expression.Field(instance, field));
            }

            // Unknown at compile time (object or dynamic items): read it through the binder at run time.
            return System.Linq.Expressions.Expression.Call(
                new Func<object, string, object>(ObjectDataBinder.GetValue).Method,
                System.Linq.Expressions.Expression.Convert(instance, typeof(object)),
                System.Linq.Expressions.Expression.Constant(name));
        }

        private static Expression SafeAccess(Expression instance, Expression access)
        {
            if (instance.Type.IsValueType || instance is ParameterExpression)
            {
                return access;
            }

            var type = access.Type.IsValueType && Nullable.GetUnderlyingType(access.Type) == null ? typeof(Nullable<>).MakeGenericType(access.Type) : access.Type;
            return System.Linq.Expressions.Expression.Condition(
                System.Linq.Expressions.Expression.Equal(instance, System.Linq.Expressions.Expression.Constant(null, instance.Type)),
                System.Linq.Expressions.Expression.Constant(null, type),
                type == access.Type ? access : System.Linq.Expressions.Expression.Convert(access, type));
        }

        private static Expression ConvertTo(Expression value, Type type)
        {
            if (type == typeof(object) || value.Type == typeof(object))
            {
                if (value.Type == typeof(object) && type != typeof(object))
                {
                    return System.Linq.Expressions.Expression.Call(
                        typeof(MemberAccessExpressionBuilderBase).GetMethod("ChangeType", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(type),
                        value);
                }

                return System.Linq.Expressions.Expression.Convert(value, type);
            }

            try
            {
                return System.Linq.Expressions.Expression.Convert(value, type);
            }
            catch (InvalidOperationException)
            {
                return System.Linq.Expressions.Expression.Convert(System.Linq.Expressions.Expression.Convert(value, typeof(object)), type);
            }
        }

        // Called from built expressions: converts a value read at run time to the declared member type.
        internal static T ChangeType<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }

            if (value is T)
            {
                return (T)value;
            }

            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                return (T)(target.IsEnum ? Enum.Parse(target, value.ToString()) : System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.CurrentCulture));
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException || ex is ArgumentException)
            {
                return default(T);
            }
        }
    }

    /// <summary>Creates member access builders.</summary>
    public static class ExpressionBuilderFactory
    {
        public static MemberAccessExpressionBuilderBase MemberAccess(Type elementType, Type memberType, string memberName)
        {
            return new MemberAccessExpressionBuilderBase(elementType, memberType, memberName);
        }
    }

    /// <summary>Expression rewriting.</summary>
    public static class ExpressionExtensions
    {
        /// <summary>The lambda with its body guarded: an exception while evaluating gives the default value.</summary>
        public static LambdaExpression NestInTryCatch(this LambdaExpression lambda)
        {
            var body = System.Linq.Expressions.Expression.TryCatch(
                lambda.Body,
                System.Linq.Expressions.Expression.Catch(typeof(Exception), System.Linq.Expressions.Expression.Default(lambda.Body.Type)));
            return System.Linq.Expressions.Expression.Lambda(body, lambda.Parameters);
        }
    }

    /// <summary>Replaces the parameters of an expression by another parameter.</summary>
    public static class ParameterRewriter
    {
        public static Expression Rewrite(Expression expression, ParameterExpression parameter)
        {
            var lambda = expression as LambdaExpression;
            if (lambda == null || lambda.Parameters.Count != 1)
            {
                return expression;
            }

            Expression source = parameter;
            if (lambda.Parameters[0].Type != parameter.Type)
            {
                source = System.Linq.Expressions.Expression.Convert(parameter, lambda.Parameters[0].Type);
            }

            return new Replacer(lambda.Parameters[0], source).Visit(lambda.Body);
        }

        private sealed class Replacer : ExpressionVisitor
        {
            private readonly ParameterExpression from;
            private readonly Expression to;

            public Replacer(ParameterExpression from, Expression to)
            {
                this.from = from;
                this.to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                return node == this.from ? this.to : base.VisitParameter(node);
            }
        }
    }

    /// <summary>Compiled predicates of a lambda, cached per item type.</summary>
    public class FuncCache<TResult>
    {
        private readonly Expression expression;
        private readonly Dictionary<Type, Delegate> cache = new Dictionary<Type, Delegate>();

        public FuncCache(Expression expression)
        {
            this.expression = expression;
        }

        public Func<object, TResult> GetFunc(Type itemType)
        {
            Delegate compiled;
            if (!this.cache.TryGetValue(itemType, out compiled))
            {
                var parameter = System.Linq.Expressions.Expression.Parameter(typeof(object), "item");
                var node = this.expression as NodeExpression;
                var lambda = node != null ? node.ToLambda(itemType, null) : this.expression;
                var typed = System.Linq.Expressions.Expression.Parameter(itemType, "typed");
                var body = (Expression)System.Linq.Expressions.Expression.Invoke(
                    System.Linq.Expressions.Expression.Lambda(ParameterRewriter.Rewrite(lambda, typed), typed),
                    System.Linq.Expressions.Expression.Convert(parameter, itemType));
                if (body.Type != typeof(TResult))
                {
                    body = System.Linq.Expressions.Expression.Convert(body, typeof(TResult));
                }

                compiled = System.Linq.Expressions.Expression.Lambda<Func<object, TResult>>(body, parameter).Compile();
                this.cache[itemType] = compiled;
            }

            return (Func<object, TResult>)compiled;
        }
    }

    /// <summary>A filter given as a lambda over the item.</summary>
    public class LambdaFilterDescriptor : OperatorValueFilterDescriptorBase
    {
        private readonly LambdaExpression lambda;

        public LambdaFilterDescriptor(LambdaExpression lambda, FilterOperator filterOperator, object value, bool isCaseSensitive)
        {
            this.lambda = lambda;
            this.Operator = filterOperator;
            this.Value = value;
            this.IsCaseSensitive = isCaseSensitive;
        }

        public override Type DataType
        {
            get { return this.lambda.Body.Type; }
        }

        protected override Expression CreateMemberExpression(Expression instance)
        {
            var parameter = instance as ParameterExpression ?? System.Linq.Expressions.Expression.Parameter(instance.Type, "item");
            return ParameterRewriter.Rewrite(this.lambda, parameter);
        }
    }
}
