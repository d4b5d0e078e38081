/*
 * Converts between .NET numeric or string values and text tagged with a type prefix, such as
 * "u16:300" or "str:abc". ConvertTo picks the prefix from the runtime type, and ConvertFrom picks
 * the parser from the prefix. The two round-trip for the eleven listed types, so a value keeps its
 * exact type when written as text.
 */
using CALLEREX.Description;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace CALLEREX
{
    internal class ValueConverter : TypeConverter
    {
        /// <summary>
        /// Accepts strings so the string branch of ConvertFrom is used; other source types are left
        /// to the base class.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// The prefix table is tried in order, but no prefix begins another, so the order does not
        /// change the result. Integer parsers ignore the culture argument, while the floating-point
        /// ones use it.
        /// </summary>
        private static readonly KeyValuePair<string, Func<string, CultureInfo, object>>[] mParsers =
            new KeyValuePair<string, Func<string, CultureInfo, object>>[]
            {
                new KeyValuePair<string, Func<string, CultureInfo, object>>("u8:", (s, c) => Convert.ToByte(s)),
                new KeyValuePair<string, Func<string, CultureInfo, object>>("u16:", (s, c) => Convert.ToUInt16(s)),
                new KeyValuePair<string, Func<string, CultureInfo, object>>("u32:", (s, c) => Convert.ToUInt32(s)),
                new KeyValuePair<string, Func<string, CultureInfo, object>>("u64:", (s, c) => Convert.ToUInt64(s)),

                new KeyValuePair<string, Func<string, CultureInfo, object>>("i8:", (s, c) => Convert.ToSByte(s)),
                new KeyValuePair<string, Func<string, CultureInfo, object>>("i16:", (s, c) => Convert.ToInt16(s)),
                new KeyValuePair<string, Func<string, CultureInfo, object>>("i32:", (s, c) => Convert.ToInt32(s)),
                new KeyValuePair<string, Func<string, CultureInfo, object>>("i64:", (s, c) => Convert.ToInt64(s)),

                new KeyValuePair<string, Func<string, CultureInfo, object>>("f32:", (s, c) => Convert.ToSingle(s, c)),
                new KeyValuePair<string, Func<string, CultureInfo, object>>("f64:", (s, c) => Convert.ToDouble(s, c)),

                new KeyValuePair<string, Func<string, CultureInfo, object>>("str:", (s, c) => s)
            };

        /// <summary>
        /// Leading white space is trimmed first, since TrimStart with an empty array trims white
        /// space. The first matching prefix is then cut off and the rest parsed. Example: "
        /// u16:300" becomes "u16:300", then "300", then UInt16 300, while "u8:300" fails with
        /// Convert.ToByte's OverflowException. "str:" yields an empty string, but empty or
        /// all-white-space input yields null, and any other unprefixed text raises
        /// ArgumentException.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string str = value as string;
            if (str != null)
            {
                string str2 = str.TrimStart(new char[0]);
                foreach (KeyValuePair<string, Func<string, CultureInfo, object>> pair in mParsers)
                {
                    string key = pair.Key;
                    if (str2.StartsWith(key))
                    {
                        return pair.Value(str2.Substring(key.Length), culture);
                    }
                }
                if (str2.Length == 0)
                {
                    return null;
                }
                throw new ArgumentException("Type of variant value '" + str2 + "' cannot be determined");
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Only string targets are handled here. The runtime type picks the prefix; integers are
        /// formatted with the current culture and floats with the culture argument. Other value
        /// types or destinations go to the base converter.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is byte)
                {
                    return "u8:" + ((byte)value).ToString();
                }

                if (value is UInt16)
                {
                    return "u16:" + ((UInt16)value).ToString();
                }

                if (value is UInt32)
                {
                    return "u32:" + ((UInt32)value).ToString();
                }

                if (value is UInt64)
                {
                    return "u64:" + ((UInt64)value).ToString();
                }

                if (value is sbyte)
                {
                    return "i8:" + ((sbyte)value).ToString();
                }

                if (value is Int16)
                {
                    return "i16:" + ((Int16)value).ToString();
                }

                if (value is Int32)
                {
                    return "i32:" + ((Int32)value).ToString();
                }

                if (value is Int64)
                {
                    return "i64:" + ((Int64)value).ToString();
                }

                if (value is float)
                {
                    return "f32:" + ((float)value).ToString(culture);
                }

                if (value is double)
                {
                    return "f64:" + ((double)value).ToString(culture);
                }

                if (value is string)
                {
                    return "str:" + (string)value;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
