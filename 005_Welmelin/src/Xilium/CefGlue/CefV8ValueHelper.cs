/*
 * Converts an array of V8 values into a CEF list, with one slot per argument index.
 * V8ValueListToListValue tests each value's kind and stores the matching primitive. Objects and
 * arrays are first flattened into value arrays by ParseObject or ParseArray, then converted by
 * calling V8ValueListToListValue again, so nested values become lists of lists.
 */
namespace Xilium.CefGlue
{
    public class CefV8ValueHelper
    {
        public static CefListValue V8ValueListToListValue(CefV8Value[] arguments)
        {
            var returnValue = CefListValue.Create();

            for (var i = 0; i < arguments.Length; i++)
            {
                var argument = arguments[i];
                // The checks run in a fixed order and the first match wins, so each value is
                // stored under exactly one type.
                if (argument.IsBool)
                {
                    returnValue.SetBool(i, argument.GetBoolValue());
                }
                else
                    if (argument.IsInt)
                {
                    returnValue.SetInt(i, argument.GetIntValue());
                }
                else
                        if (argument.IsDouble)
                {
                    returnValue.SetDouble(i, argument.GetDoubleValue());
                }
                else
                            if (argument.IsString)
                {
                    returnValue.SetString(i, argument.GetStringValue());
                }
                else
                                if (argument.IsObject)
                {
                    // Property names are dropped: {a:1, b:"x"} becomes the list [1, "x"], in the
                    // order TryGetKeys returns the keys.
                    var val = ParseObject(argument);
                    var list = V8ValueListToListValue(val);
                    returnValue.SetList(i, list);
                }
                else
                                    if (argument.IsArray)
                {
                    var val = ParseArray(argument);
                    var list = V8ValueListToListValue(val);
                    returnValue.SetList(i, list);
                }
                else
                {
                    // Any kind not matched above, such as null or undefined, leaves a null at this
                    // index, so positions still line up with the arguments.
                    returnValue.SetNull(i);
                }
            }
            return returnValue;
        }

        public static CefV8Value[] ParseObject(CefV8Value obj)
        {
            string[] keys;

            if (obj.IsObject && obj.TryGetKeys(out keys))
            {
                var result = new CefV8Value[keys.Length];

                for (int i = 0; i < keys.Length; i++)
                {
                    result[i] = obj.GetValue(keys[i]);
                }
                return result;
            }
            // An object whose keys cannot be read yields an empty array, which becomes an empty
            // list.
            return new CefV8Value[] { };
        }

        private static CefV8Value[] ParseArray(CefV8Value array)
        {
            if (array.IsArray)
            {
                // Elements are read by index from 0 to length-1, so [true, 3] becomes a list
                // holding a bool and then an int.
                var arrayLength = array.GetArrayLength();
                var result = new CefV8Value[arrayLength];

                for (int i = 0; i < arrayLength; i++)
                {
                    result[i] = array.GetValue(i);
                }
                return result;
            }
            else
            {
                return new CefV8Value[] { };
            }
        }
    }
}
