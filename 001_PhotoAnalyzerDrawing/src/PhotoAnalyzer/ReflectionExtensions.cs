/*
 * Reflection helpers that read attributes from members and turn a property into its display name
 * or browsable flag. The property can be given by name or by a lambda such as x => x.Width.
 * PropertyAccessor takes its Name from GetDisplayName.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;

namespace PhotoAnalyzer
{
    public static class ReflectionExtensions
    {
        public static T GetAttribute<T>(this MemberInfo member, bool isRequired)
            where T : Attribute
        {
            // Reads only attributes declared directly on the member. SingleOrDefault throws
            // InvalidOperationException if more than one attribute of type T is present.
            var attribute = member.GetCustomAttributes(typeof(T), false).SingleOrDefault();

            if (attribute == null && isRequired)
            {
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "The {0} attribute must be defined on member {1}",
                        typeof(T).Name,
                        member.Name));
            }

            return (T)attribute;
        }

        public static string GetPropertyDisplayName<T>(Expression<Func<T, object>> propertyExpression)
        {
            // Accepts a body that is the property access itself, or a Convert node wrapping it
            // when a value-type property is boxed to object.
            var memberInfo = GetPropertyInformation(propertyExpression.Body);
            if (memberInfo == null)
            {
                throw new ArgumentException(
                    "No property reference expression was found.",
                    "propertyExpression");
            }

            var attr = memberInfo.GetAttribute<DisplayNameAttribute>(false);
            if (attr == null)
            {
                return memberInfo.Name;
            }

            return attr.DisplayName;
        }

        public static MemberInfo GetPropertyInformation(Expression propertyExpression)
        {
            // x => x.Name gives a MemberExpression directly, while x => (object)x.Count wraps it
            // in Convert, which is unwrapped here. Fields and method calls yield null.
            var memberExpr = propertyExpression as MemberExpression;
            if (memberExpr == null)
            {
                var unaryExpr = propertyExpression as UnaryExpression;
                if (unaryExpr != null && unaryExpr.NodeType == ExpressionType.Convert)
                {
                    memberExpr = unaryExpr.Operand as MemberExpression;
                }
            }

            if (memberExpr != null && memberExpr.Member.MemberType == MemberTypes.Property)
            {
                return memberExpr.Member;
            }

            return null;
        }

        public static string GetPropertyDisplayName<T>(string propertyName)
        {

            // GetProperty by name finds only public properties; a miss throws ArgumentException.
            var property = typeof(T).GetProperty(propertyName);
            if (property == null)
            {
                throw new ArgumentException(
                    "No property reference expression was found.",
                    "propertyExpression");
            }

            var attr = property.GetAttribute<DisplayNameAttribute>(false);
            if (attr == null)
            {
                return property.Name;
            }

            return attr.DisplayName;
        }

        public static bool GetPropertyBrowsable<T>(string propertyName)
        {

            var property = typeof(T).GetProperty(propertyName);
            if (property == null)
            {
                throw new ArgumentException(
                    "No property reference expression was found.",
                    "propertyExpression");
            }

            // A property without BrowsableAttribute counts as not browsable here, whereas
            // GetBrowsable treats the same property as browsable.
            var attr = property.GetAttribute<BrowsableAttribute>(false);
            if (attr == null)
            {
                return false;
            }

            return attr.Browsable;
        }

        public static bool GetBrowsable(this PropertyInfo property)
        {
            var attr = property.GetAttribute<BrowsableAttribute>(false);
            // A missing attribute means browsable, matching BrowsableAttribute's default.
            if (attr == null)
            {
                return true;
            }

            return attr.Browsable;
        }

        /// <summary>
        /// Falls back to the property name when the property itself declares no
        /// DisplayNameAttribute.
        /// </summary>
        public static string GetDisplayName(this PropertyInfo property)
        {
            var attr = property.GetAttribute<DisplayNameAttribute>(false);
            if (attr == null)
            {
                return property.Name;
            }

            return attr.DisplayName;
        }
    }
}
