/*
 * Converts variant values to and from prefixed text such as "i32:42" or "str:abc", and wraps
 * entity property values that are tied to a description. BaseValueConverter picks a parser from
 * the type prefix when reading and picks a prefix from the runtime type when writing, so the
 * output of ConvertTo parses back to the same type under the same culture. ValueProperty passes
 * each assigned value through the CheckBorders method of its description. EnumProperty keeps an
 * option index and sets Parameter from the Value of the matching option.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using CALLEREX.Description;

namespace CALLEREX {
	  internal class BaseValueConverter {
		  /// <summary>
		  /// Leading white space is dropped first, since TrimStart with an empty array trims white
		  /// space. Then the first prefix found in mParsers chooses the parser, which receives only
		  /// the text after the prefix; for example "  u16:300" yields a UInt16 of 300 and "str:"
		  /// yields an empty string. Text that is empty after trimming gives null. Any other text
		  /// without a known prefix throws ArgumentException, and a number the chosen Convert call
		  /// rejects throws that call's own exception.
		  /// </summary>
		  public static object ConvertFrom(string value)
		  {
        var s = value.TrimStart(new char[0]);
        foreach (var p in mParsers) {
          if (s.StartsWith(p.Key)) {
            return p.Value(s.Substring(p.Key.Length), CultureInfo.CurrentCulture);
          }
        }
        if (s.Length == 0) {
          return null;
        }
        throw new ArgumentException("Type of variant value '" + s + "' cannot be determined");
		  }

      /// <summary>
      /// The prefix is chosen by the exact runtime type, so a boxed Int32 of 7 becomes "i32:7", and
      /// numbers are formatted with the current culture. Any type not listed, including bool and
      /// null, gives null instead of throwing.
      /// </summary>
      public static string ConvertTo(object value)
      {
        if (value is byte) {
          return "u8:" + ((byte) value).ToString();
        }
        else if (value is UInt16) {
          return "u16:" + ((UInt16) value).ToString();
        }
        else if (value is UInt32) {
          return "u32:" + ((UInt32) value).ToString();
        }
        else if (value is UInt64) {
          return "u64:" + ((UInt64) value).ToString();
        }
        else if (value is sbyte) {
          return "i8:" + ((sbyte) value).ToString();
        }
        else if (value is Int16) {
          return "i16:" + ((Int16) value).ToString();
        }
        else if (value is Int32) {
          return "i32:" + ((Int32) value).ToString();
        }
        else if (value is Int64) {
          return "i64:" + ((Int64) value).ToString();
        }
        else if (value is Single) {
          return "f32:" + ((Single) value).ToString();
        }
        else if (value is Double) {
          return "f64:" + ((Double) value).ToString();
        }
        else if (value is String) {
          return "str:" + ((String) value);
        }
        return null;
      }

      /// <summary>
      /// Maps each prefix to the parser ConvertFrom uses. Every key ends with a colon and none is a
      /// prefix of another, so the scan order does not change which entry matches. Only the float
      /// entries pass the culture explicitly; the integer Convert calls apply the current culture
      /// by themselves.
      /// </summary>
      static readonly KeyValuePair<string, Func<string, CultureInfo, object>>[] mParsers = {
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

	  }
   
    /// <summary>
    /// An entity property holds the description it was built from and exposes its value through
    /// Parameter, which subclasses override with their own storage and rules.
    /// </summary>
    public abstract class EntityPropertyBase {
      public PropertyDescription Description;

      public virtual object Parameter {
        get;
        set;
      }
    }

    public class ValueProperty : EntityPropertyBase {

      public ValueProperty(ValuePropertyDescription desc)
        : base() {
        Description = desc;
        // The default value is stored directly and does not pass through CheckBorders.
        mParameter = desc.DefaultValue;
      }

      public override object Parameter {
        get {
          return mParameter;
        }
        set {
          // Every assignment goes through CheckBorders of the description, and its result is what
          // gets stored. This relies on Description being the ValuePropertyDescription set by the
          // constructor.
          mParameter = (Description as ValuePropertyDescription).CheckBorders(value);
        }
      }

      private object mParameter;
    }

    public class EnumProperty : EntityPropertyBase {

      public EnumProperty(EnumPropertyDescription desc)
        : base() {
        Description = desc;
        // Finds the option whose value equals the default (converted to UInt32) and selects it
        // through Index, which also sets Parameter to that option's Value.
        int i = desc.EnumType.FindOptionIndex(Convert.ToUInt32(desc.DefaultValue));
        Index = i;
      }

      public override object Parameter {
        get {
          return mParameter;
        }
        // Stores the value as given without updating Index, so assigning Parameter directly can
        // leave Index pointing at a different option.
        set {
          mParameter = value;
        }
      }

      public int Index {
        get {
          return mIndex;
        }
        set {
          var d = (Description as EnumPropertyDescription);
          // An index at or past the option count is ignored, leaving both Index and Parameter as
          // they were; with 3 options, for example, assigning 3 changes nothing.
          if (value >= d.EnumType.Options.Count) {
            return;
          }
          mIndex = value;
          Parameter = d.EnumType.Options[mIndex].Value;
        }
      }

      int mIndex;
      object mParameter;
    }
}
