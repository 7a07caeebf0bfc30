/*
 * Converts values between V8 and the CLR in both directions. ConvertFrom maps a V8 value to null,
 * bool, int, double, string, a List<object> for arrays or a Dictionary<string, object> for
 * objects, recursing into each element. ConvertTo works the other way, guided by a CLR type. It
 * widens numbers to a V8 int or double and recurses into arrays and public struct fields using
 * each element's runtime type. It throws for any type it cannot map.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Xilium.CefGlue
{
    public class ConversionHelper
    {
        public static object ConvertFrom(CefV8Value value)
        {
            if (value.IsNull || value.IsUndefined)
                return null;
            if (value.IsBool)
                return value.GetBoolValue();
            if (value.IsInt)
                return value.GetIntValue();
            if (value.IsDouble)
                return value.GetDoubleValue();
            if (value.IsString)
                return value.GetStringValue();

            // Arrays are tested before objects, so a JS array becomes a list rather than a
            // dictionary. Its elements are read through GetKeys, in key order.
            if (value.IsArray)
            {
                List<object> arr = new List<object>();
                var keys = value.GetKeys();
                foreach (var key in keys)
                {
                    var val = value.GetValue(key);
                    arr.Add(ConvertFrom(val));
                }
                return arr;
            }

            if (value.IsObject)
            {
                var dict = new Dictionary<string, object>();
                var keys = value.GetKeys();
                foreach (var key in keys)
                {
                    var val = value.GetValue(key);
                    // Add throws if a key repeats, so this relies on GetKeys returning distinct
                    // names.
                    dict.Add(key, ConvertFrom(val));
                }
                return dict;
            }

            // Any kind not matched above yields null, the same result as JS null or undefined.
            return null;
        }

        public static CefV8Value ConvertTo(object obj, System.Type type)
        {
            // Void is checked before null, so a method with no return value maps to undefined
            // rather than null.
            if (type == typeof(void))
            {
                return CefV8Value.CreateUndefined();
            }
            if (obj == null)
            {
                return CefV8Value.CreateNull();
            }

            // For an int? holding 5, the type becomes int and the value converts as an ordinary
            // int. A null int? has already returned null above.
            System.Type underlyingType = Nullable.GetUnderlyingType(type);
            if (underlyingType != null)
            {
                type = underlyingType;
            }

            if (type == typeof(bool))
            {
                // These direct casts need obj to be boxed as exactly the tested type; for example,
                // a boxed long passed with type int throws InvalidCastException.
                return CefV8Value.CreateBool((bool)obj);
            }
            if (type == typeof(int))
            {
                return CefV8Value.CreateInt((int)obj);
            }
            if (type == typeof(string))
            {
                return CefV8Value.CreateString(obj as string);
            }
            if (type == typeof(double))
            {
                return CefV8Value.CreateDouble((double)obj);
            }
            if (type == typeof(decimal))
            {
                // Types whose range can exceed a 32-bit int go to double. A uint of 4000000000
                // becomes 4e9, and long or ulong values beyond 2^53 lose precision.
                return CefV8Value.CreateDouble(Convert.ToDouble(obj));
            }
            if (type == typeof(sbyte))
            {
                return CefV8Value.CreateInt(Convert.ToInt32(obj));
            }
            if (type == typeof(short))
            {
                return CefV8Value.CreateInt(Convert.ToInt32(obj));
            }
            if (type == typeof(long))
            {
                return CefV8Value.CreateDouble(Convert.ToDouble(obj));
            }
            if (type == typeof(byte))
            {
                return CefV8Value.CreateInt(Convert.ToInt32(obj));
            }
            if (type == typeof(ushort))
            {
                return CefV8Value.CreateInt(Convert.ToInt32(obj));
            }
            if (type == typeof(uint))
            {
                return CefV8Value.CreateDouble(Convert.ToDouble(obj));
            }
            if (type == typeof(ulong))
            {
                return CefV8Value.CreateDouble(Convert.ToDouble(obj));
            }
            if (type == typeof(float))
            {
                return CefV8Value.CreateDouble(Convert.ToDouble(obj));
            }
            if (type == typeof(char))
            {
                // A char becomes its numeric code, so 'A' becomes 65.
                return CefV8Value.CreateInt(Convert.ToInt32(obj));
            }

            if (type.IsArray)
            {
                System.Array arrayElem = (System.Array)obj;
                CefV8Value valueElem = CefV8Value.CreateArray(arrayElem.Length);

                for (int i = 0; i < arrayElem.Length; i++)
                {
                    object element = arrayElem.GetValue(i);
                    if (element != null)
                    {
                        // Each element converts by its runtime type, not the declared element
                        // type, so an object[] holding 1 and "a" gives the JS array [1, "a"].
                        CefV8Value jsElem = ConversionHelper.ConvertTo(element, element.GetType());
                        valueElem.SetValue(i, jsElem);
                    }
                    else
                    {
                        valueElem.SetValue(i, CefV8Value.CreateNull());
                    }
                }

                return valueElem;
            }

            // Structs other than primitives and enums become plain objects, and only public
            // instance fields are copied, so properties are not included. Enums and reference
            // types other than string and arrays fall through to the exception.
            if (type.IsValueType && !type.IsPrimitive && !type.IsEnum)
            {
                FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
                CefV8Value value = CefV8Value.CreateObject();

                for (int i = 0; i < fields.Length; i++)
                {
                    string name = fields[i].Name;
                    object val = fields[i].GetValue(obj);

                    if (val != null)
                    {
                        CefV8Value jsVal = ConversionHelper.ConvertTo(val, val.GetType());
                        value.SetValue(name, jsVal, CefV8PropertyAttribute.None);
                    }
                    else
                    {
                        value.SetValue(name, CefV8Value.CreateNull(), CefV8PropertyAttribute.None);
                    }
                }

                return value;
            }

            throw new Exception("Cannot convert object from CLR to Cef " + type.ToString() + ".");
        }
    }
}
