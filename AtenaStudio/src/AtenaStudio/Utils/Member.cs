/*
 * Turns a lambda such as () => a.B.C into the text of its member path, and tests whether a type
 * derives from some construction of an open generic class. Name hands the lambda body to
 * GetMemberName, which walks the expression tree from the outermost member inward and joins the
 * names with dots.
 */
using System;
using System.Linq.Expressions;

namespace AtenaStudio.Utils
{
    public static class Member
    {
        /// <summary>
        /// Returns name of a method or a property whose access is through a lambda expression
        /// </summary>
        private static string GetMemberName(Expression expression)
        {
            // A Constant or Parameter root adds no prefix, so only member names reach the result;
            // a method call ends the walk with just the method's name and drops whatever it was
            // called on.
            switch (expression.NodeType)
            {
                case ExpressionType.MemberAccess:
                    var memberExpression = (MemberExpression)expression;
                    var parentName = GetMemberName(memberExpression.Expression);
                    if (string.IsNullOrEmpty(parentName))
                        return memberExpression.Member.Name;
                    return parentName + '.' + memberExpression.Member.Name;
                case ExpressionType.Call:
                    return ((MethodCallExpression)expression).Method.Name;
                case ExpressionType.Convert:
                    // Convert nodes appear when a value-type member is boxed to fit Func<object>,
                    // so unwrapping keeps the name reachable.
                    return GetMemberName(((UnaryExpression)expression).Operand);
                case ExpressionType.Constant:
                case ExpressionType.Parameter:
                    return string.Empty;
                default:
                    throw new ArgumentException("The expression is not a member access or method call expression");
            }
        }

        /// <summary>
        /// Returns name of a method or a property whose access is through a lambda expression
        /// </summary>
        public static string Name<T>(Expression<Func<T>> expression)
        {
            return GetMemberName(expression.Body);
        }

        public static bool IsSubclassOfRawGeneric(Type generic, Type toCheck) 
        {
            // Only base classes are walked, not interfaces. generic must itself be generic or
            // GetGenericTypeDefinition throws; for example, List<> matches a class deriving from
            // List<int>.
            while (toCheck != typeof(object)) 
            {
                var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (cur.IsGenericType && generic.GetGenericTypeDefinition() == cur.GetGenericTypeDefinition())
                {
                    return true;
                }
                toCheck = toCheck.BaseType;
            }

            return false;
        }
    }
}
