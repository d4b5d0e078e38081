/*
 * Wraps a property's getter and setter in delegates compiled once from expression trees, so later
 * reads and writes avoid a reflection invoke on each call. The generic PropertyAccessor<T> works
 * on instances of T and feeds PropertyComparer<T>, which orders T objects by one property. The
 * non-generic PropertyAccessor works on plain objects and can also be built from a get/set
 * delegate pair, optionally with string labels for an int value. The constructors that take a
 * property, and both factories, set the property type first and then call InitTypeInfo to derive
 * the comparable and enum information.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace PhotoAnalyzer
{
    internal class PropertyAccessor<T>
    {
        public Type PropertyType { get { return mPropertyType; } }
        /// <summary>
        /// GetGetMethod and GetSetMethod return only public accessors. A property whose setter is
        /// non-public or missing is therefore read-only here, and SetValue must not be called on
        /// it.
        /// </summary>
        public bool IsReadonly { get { return mAction == null; } }

        /// <summary>
        /// Boxed enum members in Enum.GetValues order, or null for a non-enum property.
        /// </summary>
        public object[] GetEnumValues() { return mEnumValues; }

        public bool IsComparable { get { return mIsComparable; } }
        public bool IsEnumerable { get { return mIsEnumerable; } }

        public void SetValue(T obj, object value) { mAction.Invoke(obj, value); }
        public object GetValue(T obj) { return mFunc.Invoke(obj); }

        public string Name { get { return mName; } }
        private string mName = string.Empty;

        /// <summary>
        /// Builds o =&gt; (object)((DeclaringType)o).getter(). The inner cast lets T be a base or
        /// interface type, and the outer conversion boxes value-type results.
        /// </summary>
        private static Func<T, object> BuildGetAccessor(MethodInfo method)
        {
            var obj = Expression.Parameter(typeof(T), "o");

            var expr =
                Expression.Lambda<Func<T, object>>(
                    Expression.Convert(
                    Expression.Call(
                        Expression.Convert(obj, method.DeclaringType), method),
                    typeof(object)),
                    obj);

            return expr.Compile();
        }

        /// <summary>
        /// Builds (o, v) =&gt; ((DeclaringType)o).setter((ParamType)v). For a value-type parameter
        /// the conversion from object is an unbox, so v must hold exactly that type; for example, a
        /// boxed int passed to a double property throws InvalidCastException.
        /// </summary>
        private static Action<T, object> BuildSetAccessor(MethodInfo method)
        {
            var obj = Expression.Parameter(typeof(T), "o");
            var value = Expression.Parameter(typeof(object), "v");

            var expr = Expression.Lambda<Action<T, object>>(
                    Expression.Call(
                        Expression.Convert(obj, method.DeclaringType),
                        method,
                        Expression.Convert(value, method.GetParameters()[0].ParameterType)), obj, value);

            return expr.Compile();
        }

        protected void InitTypeInfo()
        {
            mIsComparable = typeof(IComparable).IsAssignableFrom(mPropertyType);
            // Here "enumerable" means the property type is an enum, not that it implements
            // IEnumerable.
            mIsEnumerable = (mPropertyType.IsEnum);
            if (mIsEnumerable)
            {
                mEnumValues = Enum.GetValues(mPropertyType).Cast<object>().ToArray();
            }
        }

        protected void InitViaProperty()
        {
            mPropertyType = mPropertyInfo.PropertyType;

            // Uses DisplayNameAttribute when present, otherwise the property name.
            mName = mPropertyInfo.GetDisplayName();

            // The property must have a public getter; without one BuildGetAccessor receives null
            // and the expression call throws.
            mFunc = BuildGetAccessor(mPropertyInfo.GetGetMethod());
            if (mPropertyInfo.GetSetMethod() != null)
            {
                mAction = BuildSetAccessor(mPropertyInfo.GetSetMethod());
            }

            InitTypeInfo();
        }

        public PropertyAccessor(string propertyName)
        {
            // A name that T has no public property for yields null, and InitViaProperty then
            // throws.
            mPropertyInfo = typeof(T).GetProperty(propertyName);
            InitViaProperty();
        }

        public PropertyAccessor(PropertyInfo property)
        {
            mPropertyInfo = property;
            InitViaProperty();
        }

        public PropertyAccessor() { }

        private bool mIsComparable;
        private bool mIsEnumerable;

        private PropertyInfo mPropertyInfo;
        private Func<T, object> mFunc;
        private Action<T, object> mAction;

        private Type mPropertyType;
        private object[] mEnumValues;
    }

    internal class PropertyComparer<T> : IComparer<T>
    {
        public bool DescendOrder { get { return mMultiplier < 0; } set { mMultiplier = value ? -1 : 1; } }

        /// <summary>
        /// Rejects a property type that does not implement IComparable at construction, before any
        /// sort runs.
        /// </summary>
        public PropertyComparer(PropertyAccessor<T> accessor)
        {
            mAccessor = accessor;
            if (!accessor.IsComparable)
            {
                throw new ArgumentException("Property " + mAccessor.Name + " is not comarable");
            }
        }

        public int Compare(T x, T y)
        {
            // A null property value sorts before any other value.
            var lhs = (IComparable)mAccessor.GetValue(x);
            var rhs = (IComparable)mAccessor.GetValue(y);
            // Comparer.Default calls CompareTo for non-null values, and the multiplier flips the
            // sign. Example: 3 vs 5 gives a negative result, and with DescendOrder -1 times that
            // is positive, so 5 sorts first.
            return mMultiplier * System.Collections.Comparer.Default.Compare(lhs, rhs);
        }

        private PropertyAccessor<T> mAccessor;
        private int mMultiplier = 1;
    }

    public class PropertyAccessor
    {
        /// <summary>
        /// FromMethodsWithIndex sets this when string labels are supplied. The value stays an
        /// Int32, and the labels are exposed only through EnumValues.
        /// </summary>
        public bool isIndex { get; set; }

        public bool IsReadOnly { get { return mSetter == null; } }
        public Type PropertyType { get { return mPropertyType; } }
        public object[] EnumValues { get { return mEnumValues; } }

        public string Name { get { return mName; } }
        private string mName = string.Empty;

        public bool IsComparable { get { return mIsComparable; } }
        public bool IsConvertible { get { return mIsConvertible; } }
        /// <summary>
        /// True for an enum property type or when labels were supplied, since both fill
        /// mEnumValues.
        /// </summary>
        public bool IsEnumerable { get { return mEnumValues != null; } }

        /// <summary>
        /// Same shape as the generic builder, but the target is typed object, so any instance of
        /// the declaring type can be passed.
        /// </summary>
        private static Func<object, object> BuildGetAccessor(MethodInfo method)
        {
            var obj = Expression.Parameter(typeof(object), "o");

            var expr =
                Expression.Lambda<Func<object, object>>(
                    Expression.Convert(
                    Expression.Call(
                        Expression.Convert(obj, method.DeclaringType), method),
                    typeof(object)),
                    obj);

            return expr.Compile();
        }

        private static Action<object, object> BuildSetAccessor(MethodInfo method)
        {
            var obj = Expression.Parameter(typeof(object), "o");
            var value = Expression.Parameter(typeof(object), "v");

            var expr = Expression.Lambda<Action<object, object>>(
                    Expression.Call(
                        Expression.Convert(obj, method.DeclaringType),
                        method,
                        Expression.Convert(value, method.GetParameters()[0].ParameterType)), obj, value);

            return expr.Compile();
        }

        protected void InitTypeInfo()
        {
            mIsComparable = typeof(IComparable).IsAssignableFrom(mPropertyType);
            mIsConvertible = typeof(IConvertible).IsAssignableFrom(mPropertyType);
            if (mPropertyType.IsEnum)
            {
                mEnumValues = Enum.GetValues(mPropertyType).Cast<object>().ToArray();
            }
        }

        protected void InitViaProperty(PropertyInfo propertyInfo)
        {
            mPropertyType = propertyInfo.PropertyType;
            mName = propertyInfo.GetDisplayName();
            mGetter = BuildGetAccessor(propertyInfo.GetGetMethod());
            if (propertyInfo.GetSetMethod() != null)
            {
                mSetter = BuildSetAccessor(propertyInfo.GetSetMethod());
            }
            InitTypeInfo();
        }

        public void SetValue(object obj, object value) { mSetter.Invoke(obj, value); }
        public object GetValue(object obj) { return mGetter.Invoke(obj); }

        public PropertyAccessor(PropertyInfo propertyInfo)
        {
            InitViaProperty(propertyInfo);
        }

        public PropertyAccessor() { }

        /// <summary>
        /// TVALUE becomes the property type, so FromMethods&lt;SomeEnum&gt; fills EnumValues and
        /// int gives a comparable, convertible accessor. A null setMethod leaves the accessor
        /// read-only. A null getMethod leaves no getter, so GetValue must not be called.
        /// </summary>
        public static PropertyAccessor FromMethods<TVALUE>(string propertyName, Action<TVALUE> setMethod, Func<TVALUE> getMethod)
        {
            var accessor = new PropertyAccessor();
            accessor.mPropertyType = typeof(TVALUE);
            accessor.mName = propertyName;
            if (setMethod != null)
            {
                // For instance methods the object passed to GetValue or SetValue is used as the
                // receiver when it is of the method's declaring type; otherwise the delegate
                // itself is invoked.
                var setter = setMethod.Method.IsStatic ? null : BuildSetAccessor(setMethod.Method);
                // The fallback cast to TVALUE unboxes, so v must be a TVALUE, or null when TVALUE
                // is a reference type.
                accessor.mSetter = (o, v) =>
                {
                    if (setter != null && setMethod.Method.DeclaringType.IsInstanceOfType(o)) setter(o, v);
                    else setMethod((TVALUE)v);
                };
            }
            if (getMethod != null)
            {
                var getter = getMethod.Method.IsStatic ? null : BuildGetAccessor(getMethod.Method);
                // Mirrors the setter: the receiver-based getter runs only for an instance of the
                // declaring type; otherwise the delegate itself is called and its result is boxed.
                accessor.mGetter = o => (getter != null && getMethod.Method.DeclaringType.IsInstanceOfType(o)) ? getter(o) : (object)getMethod();
            }

            accessor.InitTypeInfo();
            return accessor;
        }

        /// <summary>
        /// Builds an int-valued accessor the same way FromMethods&lt;int&gt; does. Passing
        /// enumValues fills EnumValues with those strings and sets isIndex.
        /// </summary>
        public static PropertyAccessor FromMethodsWithIndex(string propertyName, Action<Int32> setMethod, Func<Int32> getMethod, IEnumerable<string> enumValues)
        {
            var accessor = new PropertyAccessor();
            accessor.mPropertyType = typeof(Int32);
            accessor.mName = propertyName;
            if (setMethod != null)
            {
                var setter = setMethod.Method.IsStatic ? null : BuildSetAccessor(setMethod.Method);
                accessor.mSetter = (o, v) =>
                {
                    if (setter != null && setMethod.Method.DeclaringType.IsInstanceOfType(o)) setter(o, v);
                    else setMethod((Int32)v);
                };
            }
            if (getMethod != null)
            {
                var getter = getMethod.Method.IsStatic ? null : BuildGetAccessor(getMethod.Method);
                accessor.mGetter = o => (getter != null && getMethod.Method.DeclaringType.IsInstanceOfType(o)) ? getter(o) : (object)getMethod();
            }

            // InitTypeInfo runs first so the string list then sets EnumValues; int is not an enum,
            // so nothing is overwritten.
            accessor.InitTypeInfo();
            if(enumValues != null)
                accessor.mEnumValues = enumValues.Cast<object>().ToArray();
            accessor.isIndex = (enumValues != null);

            return accessor;
        }

        private Action<object, object> mSetter;
        private Func<object, object> mGetter;

        private Type mPropertyType;
        private object[] mEnumValues;

        private bool mIsComparable;
        private bool mIsConvertible;
    }
}
