/*
 * Converts values of the basic numeric types or string to and from text that starts with a type
 * tag, such as "i32:42" or "str:abc". ConvertTo picks the tag from the runtime type and appends
 * the value's ToString. ConvertFrom finds the tag in mParsers and parses the rest, so the two
 * methods form a pair. Both sides format and parse numbers in the current culture, so text is read
 * back correctly under the culture that wrote it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CALLEREX
{
    class BaseValueConverter
    {
        /// <summary>
        /// Tag-to-parser table that ConvertFrom searches in order, where the first tag the text
        /// starts with wins. The culture argument is used only by the two floating-point parsers.
        /// </summary>
        static readonly KeyValuePair<string, Func<string, CultureInfo, object>>[] mParsers = new KeyValuePair<string, Func<string, CultureInfo, object>>[]
        {
            new KeyValuePair<string,Func<string,CultureInfo,object>>("u8:", (s, c) => { return Convert.ToByte(s); } ),
            new KeyValuePair<string,Func<string,CultureInfo,object>>("u16:", (s, c) => { return Convert.ToUInt16(s); } ),
            new KeyValuePair<string,Func<string,CultureInfo,object>>("u32:", (s, c) => { return Convert.ToUInt32(s); } ),
            new KeyValuePair<string,Func<string,CultureInfo,object>>("u64:", (s, c) => { return Convert.ToUInt64(s); } ),
            new KeyValuePair<string,Func<string,CultureInfo,object>>("i8:", (s, c) => { return Convert.ToSByte(s); } ),
            new KeyValuePair<string,Func<string,CultureInfo,object>>("i16:", (s, c) => { return Convert.ToInt16(s); } ),
            new KeyValuePair<string,Func<string,CultureInfo,object>>("i32:", (s, c) => { return Convert.ToInt32(s); } ),
            new KeyValuePair<string,Func<string,CultureInfo,object>>("i64:", (s, c) => { return Convert.ToInt64(s); } ),
            new KeyValuePair<string,Func<string,CultureInfo,object>>("f32:", (s, c) => { return Convert.ToSingle(s, c); } ),
            new KeyValuePair<string,Func<string,CultureInfo,object>>("f64:", (s, c) => { return Convert.ToDouble(s, c); } ),
            new KeyValuePair<string,Func<string,CultureInfo,object>>("str:", (s, c) => { return  s; } )
        };

        public static object ConvertFrom(string value)
        {
            // Only leading whitespace is dropped. Anything after the tag, including spaces,
            // reaches the parser, and for "str:" it stays in the result.
            var copy = value.TrimStart();

            foreach (var v in mParsers)
            {
                // Example: " i32:42" trims to "i32:42", matches "i32:", and the remaining "42" is
                // parsed to the int 42.
                if (copy.StartsWith(v.Key))
                {
                    return v.Value(copy.Substring(v.Key.Length), CultureInfo.CurrentCulture);
                }
            }

            // Reached only when no tag matched: blank or whitespace-only input gives null, while
            // any other untagged text throws.
            if (copy.Length == 0)
            {
                return null;
            }

            throw new ArgumentException("Type of variant value '" + copy + "' cannot be determined");
        }

        public static string ConvertTo(object value)
        {
            // Each check is an exact boxed-type test, so null or a type not listed falls through
            // to the null return.
            if (value is byte) return "u8:" + ((Byte)value).ToString();
            if (value is ushort) return "u16:" + ((ushort)value).ToString();
            if (value is uint) return "u32:" + ((uint)value).ToString();
            if (value is ulong) return "u64:" + ((ulong)value).ToString();
            if (value is sbyte) return "i8:" + ((sbyte)value).ToString();
            if (value is short) return "i16:" + ((short)value).ToString();
            if (value is int) return "i32:" + ((int)value).ToString();
            if (value is long) return "i64:" + ((long)value).ToString();
            if (value is float) return "f32:" + ((float)value).ToString();
            if (value is double) return "f64:" + ((double)value).ToString();
            if (value is string) return "str:" + (string)value;

            return null;
        }
    }
}
