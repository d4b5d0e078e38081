/*
 * Supplies two-way converters between a pair of types, either built from a forward and a backward
 * delegate or backed by the TypeConverter that TypeDescriptor reports for T1. It also caches one
 * default converter per type pair, created on first request.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace CALLEREX.DataBinding
{
    public class ConverterViaDelegates <T1, T2> : IConverter<T1, T2>
    {
        private Func<T2, T1> mBackwardConverter;
        private Func<T1, T2> mForwardConverter;

        public T1 Convert(T2 value) { return mBackwardConverter(value); }

        public T2 Convert(T1 value) { return mForwardConverter(value); }

        public ConverterViaDelegates(Func<T1, T2> forwardConverter, Func<T2, T1> backwardConverter)
        {
            if (forwardConverter == null) throw new ArgumentNullException("forwardConverter");
            if (backwardConverter == null) throw new ArgumentNullException("backwardConverter");
            mForwardConverter = forwardConverter;
            mBackwardConverter = backwardConverter;
        }
    }

    public static class Converters
    {
        /// <summary>
        /// Decimal to int truncates toward zero, so 2.7m gives 2, and throws OverflowException
        /// outside the int range. Casting a NaN or infinite double to decimal also throws
        /// OverflowException.
        /// </summary>
        public static readonly IConverter<int, decimal> IntegerToDecimal = new ConverterViaDelegates<int, decimal>(v => (decimal)v, v => (int)v);
        public static readonly IConverter<double, decimal> DoubleToDecimal = new ConverterViaDelegates<double, decimal>(v => (decimal)v, v => (double)v);
    }

    public class DefaultConverter<T1, T2> : IConverter<T1, T2>
    {
        /// <summary>
        /// Both directions use T1's converter: ConvertTo makes a T2 from a T1, and ConvertFrom
        /// makes a T1 from a T2, both under the current culture.
        /// </summary>
        private TypeConverter mConverter = TypeDescriptor.GetConverter(typeof(T1));

        public T1 Convert(T2 value) { return (T1)mConverter.ConvertFrom(value); }

        public T2 Convert(T1 value) { return (T2)mConverter.ConvertTo(value, typeof(T2)); }

        public DefaultConverter()
        {
            if (!mConverter.CanConvertTo(typeof(T2))) throw new ArgumentException("Type \"" + typeof(T1).Name + "\" cannot be converted to type \"" + typeof(T2).Name + "\"");
            if (!mConverter.CanConvertFrom(typeof(T2))) throw new ArgumentException("Type \"" + typeof(T1).Name + "\" cannot be converted from type \"" + typeof(T2).Name + "\"");
        }
    }

    public static class Conversion
    {
        public static IConverter<T1, T2> GetDefaultConverter<T1, T2>()
        {
            // Each closed holder type has its own static field, so the cache is kept per type
            // pair. If the DefaultConverter constructor throws, nothing is stored and a later call
            // tries again.
            IConverter<T1, T2> result = DefaultConverterHolder<T1, T2>.Value;
            if(result == null)
            {
                result = new DefaultConverter<T1, T2>();
                DefaultConverterHolder<T1, T2>.Value = result;
            }

            return result;
        }

        private class DefaultConverterHolder<T1, T2>
        {
            public static IConverter<T1, T2> Value;
        }
    }
}
