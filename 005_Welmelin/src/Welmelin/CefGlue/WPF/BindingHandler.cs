/*
 * Exposes .NET objects registered on the browser core to page script and runs their methods when
 * script asks. When a script context is created, ContextCreated sends the renderer one message per
 * bound object with its name and public method names. When the renderer asks for a method to be
 * run, ExecuteBoundMethod looks up the object and turns the CEF argument list into CLR values.
 * FindBestMethod then picks the overload that accepts those values at the lowest total
 * GetChangeTypeCost, converting each value with ChangeType. The only shared state is the
 * BoundObjects map, which is read from the browser core on every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Reflection;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Xilium.CefGlue;
using Xilium.CefGlue.WPF;

namespace Welmelin.CefGlue.WPF
{
    public class BindingHandler
    {
        /// <summary>
        /// Source of the name-to-instance map; it is read at call time rather than copied here.
        /// </summary>
        private readonly BrowserCore browserCore;

        public BindingHandler(BrowserCore browserCore)
        {
            this.browserCore = browserCore;
        }

        internal void ContextCreated(CefBrowser browser)
        {
            // Each bound object gets its own message, so the renderer receives one message per
            // entry.
            foreach (var keyValuePair in browserCore.BoundObjects)
            {
                var message = CefProcessMessage.Create(Constants.ObjectsToBindMessageName);

                // Public instance methods include inherited ones such as ToString and GetHashCode,
                // and an overloaded method appears once per overload.
                var methodNames = keyValuePair.Value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Select(method => method.Name).ToArray();
                var namesAndValuesList = CefListValue.Create();
                for (int i = 0; i < methodNames.Count(); i++)
                {
                    namesAndValuesList.SetString(i, methodNames[i]);
                }

                // Index 0 holds the key the object is registered under, and index 1 holds the
                // method-name list.
                message.Arguments.SetString(0, keyValuePair.Key);
                message.Arguments.SetList(1, namesAndValuesList);
                browser.SendProcessMessage(CefProcessId.Renderer, message);
            }
        }

        /// <summary>
        /// When objectName is not registered, all three outputs keep their defaults: a null result
        /// and type, and an empty exception.
        /// </summary>
        internal void ExecuteBoundMethod(CefBrowser browser, string objectName, string methodName, CefListValue argumentsList, out object result, out Type resultType, out string exception)
        {
            exception = string.Empty;
            result = null;
            resultType = null;

            object boundInstance;
            if (browserCore.BoundObjects.TryGetValue(objectName, out boundInstance)){
                var type = boundInstance.GetType();
                // Looking up by name returns every public instance overload, and choosing among
                // them is left to FindBestMethod.
                var methods = type.GetMember(methodName, MemberTypes.Method, BindingFlags.Public | BindingFlags.Instance);
                if (!methods.Any())
                {
                    // FindBestMethod then receives an empty set and finds no method, so the
                    // argument-mismatch message below replaces this one.
                    exception = string.Format("No member named {0} found.", methodName);
                }

                var values = ConvertCefListValueToObjects(argumentsList);

                MethodInfo methodToExecute;
                IList<object> suppliedArgumentsAdapted;
                FindBestMethod(values, methods, out methodToExecute, out suppliedArgumentsAdapted);
                if (methodToExecute != null)
                {
                    try
                    {
                        // The arguments were already converted while the method was being chosen,
                        // so their types match its parameters.
                        result = methodToExecute.Invoke(boundInstance, suppliedArgumentsAdapted.ToArray());
                        resultType = methodToExecute.ReturnType;
                    }
                    catch (TargetInvocationException targetInvocationException)
                    {
                        // Reflection wraps any exception thrown inside the called method, so the
                        // inner message is the one the method itself raised.
                        exception = targetInvocationException.InnerException.Message;
                    }
                    catch (Exception e)
                    {
                        // Failures raised by Invoke itself, rather than by the method, report
                        // their own message.
                        exception = e.Message;
                    }
                }
                else
                {
                    exception = "Argument mismatch for method \"" + methodName + "\".";
                }
            }
        }

        /// <summary>
        /// Nested lists become nested object[] through recursion, and a null list yields an empty
        /// array. Entries of any type not in the switch, such as dictionaries or binary values, are
        /// dropped, so the result can be shorter than Count.
        /// </summary>
        private static object[] ConvertCefListValueToObjects(CefListValue listValue)
        {
            var listOfObjects = new List<object>();
            // Casting to object compares the reference itself and bypasses any == overload the
            // type defines.
            if ((object)listValue != null)
            {
                for (var listValueArguments = 0; listValueArguments < listValue.Count; listValueArguments++)
                {
                    var valueType = listValue.GetValueType(listValueArguments);
                    switch (valueType)
                    {
                        case CefValueType.Bool:
                            listOfObjects.Add(listValue.GetBool(listValueArguments));
                            break;
                        case CefValueType.Double:
                            listOfObjects.Add(listValue.GetDouble(listValueArguments));
                            break;
                        case CefValueType.Int:
                            listOfObjects.Add(listValue.GetInt(listValueArguments));
                            break;
                        case CefValueType.List:
                            listOfObjects.Add(ConvertCefListValueToObjects(listValue.GetList(listValueArguments)));
                            break;
                        case CefValueType.String:
                            listOfObjects.Add(listValue.GetString(listValueArguments));
                            break;
                        case CefValueType.Null:
                            listOfObjects.Add(null);
                            break;
                    }
                }
            }

            return listOfObjects.ToArray();
        }

        /// <summary>
        /// Only members with exactly as many parameters as supplied values are considered, and the
        /// costs of their arguments are summed. A negative cost or a conversion exception rules a
        /// method out. The lowest total wins, and a tie goes to the method found first because the
        /// comparison is strict. Example: a script number 3.5 arrives as a double, and for
        /// overloads F(int) and F(float) the costs are 3 and 1, so F(float) is chosen. Both outputs
        /// stay null when nothing fits.
        /// </summary>
        private static void FindBestMethod(IList<object> suppliedArguments, IEnumerable<MemberInfo> members, out MethodInfo bestMethod, out IList<object> bestMethodArguments)
        {
            bestMethod = null;
            bestMethodArguments = null;
            // -1 means no candidate yet, which lets the first fitting method be accepted whatever
            // its cost.
            var bestMatchCost = -1;
            foreach (var method in members.OfType<MethodInfo>())
            {
                var parameterInfos = method.GetParameters();
                if (suppliedArguments.Count == parameterInfos.Length)
                {
                    var parameterMismatch = 0;
                    var arguments = new List<object>();
                    var conversionCost = 0;
                    try
                    {
                        for (var i = 0; i < suppliedArguments.Count; i++)
                        {
                            var parameterInfo = parameterInfos[i];
                            var cost = GetChangeTypeCost(suppliedArguments[i], parameterInfo.ParameterType);
                            if (cost < 0)
                            {
                                parameterMismatch++;
                                // One unconvertible argument is enough to reject the method, so
                                // the remaining arguments are not checked.
                                break;
                            }
                            // Arguments are converted while their cost is counted, so the winning
                            // method's arguments are ready without a second pass.
                            arguments.Add(ChangeType(suppliedArguments[i], parameterInfo.ParameterType));
                            conversionCost += cost;
                        }
                    }
                    catch (Exception)
                    {
                        parameterMismatch++;

                    }

                    if (parameterMismatch <= 0)
                    {
                        if (conversionCost < bestMatchCost || bestMatchCost < 0)
                        {
                            bestMethod = method;
                            bestMethodArguments = arguments;
                            bestMatchCost = conversionCost;
                        }

                        // A total of 0 cannot be beaten, so the search stops at the first exact
                        // match.
                        if (conversionCost == 0)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throws when GetChangeTypeCost rejects the pair, so this method never performs a
        /// conversion the cost table does not allow.
        /// </summary>
        private static object ChangeType(object value, Type conversionType)
        {
            if (GetChangeTypeCost(value, conversionType) < 0)
            {
                throw new Exception("No conversion available.");
            }

            if (value == null)
            {
                return null;
            }

            // Convert.ChangeType cannot produce a Nullable<T>, so the conversion targets the
            // underlying type, and the boxed result still fits the nullable parameter.
            var nonNullable = Nullable.GetUnderlyingType(conversionType);
            if (nonNullable != null)
            {
                conversionType = nonNullable;
            }
            
            // A CefListValue becomes object[] through the same recursive conversion that is used
            // for arguments.
            var localValue = value as CefListValue;
            if (localValue != null)
            {
                return ConvertCefListValueToObjects(localValue);
            }

            // Convert.ChangeType rounds when it narrows a double to an integer type; for example,
            // 2.7 becomes 3 for an int parameter.
            return Convert.ChangeType(value, conversionType);
        }

        /// <summary>
        /// Returns -1 when the value cannot go to the type; otherwise it returns a rank in which 0
        /// is exact and larger numbers are worse fits. Ranges are checked against the value itself,
        /// so an int 300 fits short but not byte.
        /// </summary>
        private static int GetChangeTypeCost(object value, Type conversionType)
        {
            // 64-bit integer parameters are rejected for every value, before any other check.
            if (conversionType == typeof(long) || conversionType == typeof(long?)
                                               || conversionType == typeof(ulong) || conversionType == typeof(ulong?))
            {
                return -1;
            }

            // null fits reference types and Nullable<T> at no cost, and fits no other value type.
            if (value == null)
            {
                if (!conversionType.IsValueType)
                {
                    return 0;
                }
                if (conversionType.IsGenericType
                    && conversionType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                {
                    return 0;
                }

                return -1;
            }

            var type = value.GetType();
            if (type == conversionType)
            {
                return 0;
            }

            // A Nullable<T> target adds 1 to every cost, so a plain parameter beats a nullable
            // one: an int value costs 0 for int and 1 for int?.
            int nullableCost = 0;
            var nonNullable = Nullable.GetUnderlyingType(conversionType);
            if (nonNullable != null)
            {
                conversionType = nonNullable;
                nullableCost++;
            }

            if (type == conversionType)
            {
                return nullableCost;
            }

            // Booleans convert only to bool.
            if (type == typeof(bool))
            {
                if (conversionType == typeof(bool))
                {
                    return nullableCost;
                }

                return -1;
            }

            // An int prefers int, then uint, short, ushort, char, sbyte and byte, then the
            // floating and decimal types; for example, 65 costs 4 for char and 9 for double.
            if (type == typeof(int))
            {
                var integerValue = (int)value;

                if (conversionType == typeof(int))
                {
                    return nullableCost;
                }

                if (conversionType == typeof(uint) && integerValue >= 0)
                {
                    return nullableCost + 1;
                }
                if (conversionType == typeof(short) && integerValue >= -32768 && integerValue <= 32767)
                {
                    return nullableCost + 2;
                }
                if (conversionType == typeof(ushort) && integerValue >= 0 && integerValue <= 65535)
                {
                    return nullableCost + 3;
                }
                if (conversionType == typeof(char) && integerValue >= 0 && integerValue <= 65535)
                {
                    return nullableCost + 4;
                }
                if (conversionType == typeof(sbyte) && integerValue >= -128 && integerValue <= 127)
                {
                    return nullableCost + 5;
                }
                if (conversionType == typeof(byte) && integerValue >= 0 && integerValue <= 255)
                {
                    return nullableCost + 6;
                }
                if (conversionType == typeof(double))
                {
                    return nullableCost + 9;
                }
                if (conversionType == typeof(float))
                {
                    return nullableCost + 10;
                }
                if (conversionType == typeof(decimal))
                {
                    return nullableCost + 11;
                }
                if (conversionType == typeof(long))
                {
                    return -1;
                }
                if (conversionType == typeof(ulong))
                {
                    return -1;
                }
                return -1;
            }

            // A double prefers float and decimal to the integer types, and integer targets only
            // need the value to be in range, so fractions pass. Example: 70000.0 fails short and
            // ushort but costs 4 for uint.
            if (type == typeof(double))
            {
                var doubleValue = (double)value;

                if (conversionType == typeof(double))
                {
                    return nullableCost;
                }
                if (conversionType == typeof(float) && doubleValue >= -3.4028234663852886E+38
                    && doubleValue <= 3.4028234663852886E+38)
                {
                    return (nullableCost + 1);
                }
                if (conversionType == typeof(decimal))
                {
                    return (nullableCost + 2);
                }
                if (conversionType == typeof(int) && doubleValue >= -2147483648.0 && doubleValue <= 2147483647.0)
                {
                    return (nullableCost + 3);
                }
                if (conversionType == typeof(uint) && doubleValue >= 0.0 && doubleValue <= 4294967295.0)
                {
                    return (nullableCost + 4);
                }
                if (conversionType == typeof(short) && doubleValue >= -32768.0 && doubleValue <= 32767.0)
                {
                    return (nullableCost + 5);
                }
                if (conversionType == typeof(ushort) && doubleValue >= 0.0 && doubleValue <= 65535.0)
                {
                    return (nullableCost + 6);
                }
                if (conversionType == typeof(char) && doubleValue >= 0.0 && doubleValue <= 65535.0)
                {
                    return (nullableCost + 6);
                }
                if (conversionType == typeof(sbyte) && doubleValue >= -128.0 && doubleValue <= 127.0)
                {
                    return (nullableCost + 8);
                }
                if (conversionType == typeof(byte) && doubleValue >= 0.0 && doubleValue <= 255.0)
                {
                    return (nullableCost + 9);
                }
                if (conversionType == typeof(long))
                {
                    return -1;
                }
                if (conversionType == typeof(ulong))
                {
                    return -1;
                }
                return -1;
            }
            // Strings go only to string, and numeric text is not parsed.
            if (type == typeof(string))
            {
                if (conversionType == typeof(string))
                {
                    return nullableCost;
                }
                return -1;
            }
            // A CefListValue fits only object[] or IEnumerable<object>; any other target falls
            // through to -1.
            if (type == typeof(CefListValue))
            {
                if (conversionType == typeof(object[]) || conversionType == typeof(IEnumerable<object>))
                {
                    return nullableCost;
                }
            }

            return -1;
        }
    }
}
