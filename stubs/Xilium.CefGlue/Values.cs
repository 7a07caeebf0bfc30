// Stand-in for the Xilium.CefGlue (Chromium/CEF) value containers: lists, process messages and V8 values, held in
// managed memory because there is no engine behind them.
namespace Xilium.CefGlue
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class CefListValue
    {
        private readonly List<KeyValuePair<CefValueType, object>> items = new List<KeyValuePair<CefValueType, object>>();

        private CefListValue()
        {
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public static CefListValue Create()
        {
            return new CefListValue();
        }

        public CefValueType GetValueType(int index)
        {
            return index >= 0 && index < this.items.Count ? this.items[index].Key : CefValueType.Invalid;
        }

        public bool GetBool(int index) { return (bool)this.Get(index, CefValueType.Bool, false); }
        public int GetInt(int index) { return (int)this.Get(index, CefValueType.Int, 0); }
        public double GetDouble(int index) { return (double)this.Get(index, CefValueType.Double, 0d); }
        public string GetString(int index) { return (string)this.Get(index, CefValueType.String, null); }
        public CefListValue GetList(int index) { return (CefListValue)this.Get(index, CefValueType.List, null); }

        public bool SetNull(int index) { return this.Set(index, CefValueType.Null, null); }
        public bool SetBool(int index, bool value) { return this.Set(index, CefValueType.Bool, value); }
        public bool SetInt(int index, int value) { return this.Set(index, CefValueType.Int, value); }
        public bool SetDouble(int index, double value) { return this.Set(index, CefValueType.Double, value); }
        public bool SetString(int index, string value) { return this.Set(index, CefValueType.String, value); }
        public bool SetList(int index, CefListValue value) { return this.Set(index, CefValueType.List, value); }

        /// <summary>
        /// A value of another type reads as the type's default, as CEF does.
        /// </summary>
        private object Get(int index, CefValueType type, object defaultValue)
        {
            return this.GetValueType(index) == type ? this.items[index].Value : defaultValue;
        }

        /// <summary>
        /// Setting past the end grows the list, the gap filled with nulls.
        /// </summary>
        private bool Set(int index, CefValueType type, object value)
        {
            if (index < 0)
            {
                return false;
            }

            while (this.items.Count <= index)
            {
                this.items.Add(new KeyValuePair<CefValueType, object>(CefValueType.Null, null));
            }

            this.items[index] = new KeyValuePair<CefValueType, object>(type, value);
            return true;
        }
    }

    public sealed class CefProcessMessage
    {
        private CefProcessMessage(string name)
        {
            this.Name = name;
            this.Arguments = CefListValue.Create();
        }

        public string Name { get; private set; }

        public CefListValue Arguments { get; private set; }

        public static CefProcessMessage Create(string name)
        {
            return new CefProcessMessage(name);
        }
    }

    public sealed class CefV8Value
    {
        private enum Kind { Undefined, Null, Bool, Int, Double, String, Object, Array, Function }

        private readonly Kind kind;
        private readonly object value;
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, CefV8Value> properties = new Dictionary<string, CefV8Value>();
        private readonly CefV8Handler handler; // no engine calls it

        private CefV8Value(Kind kind, object value, CefV8Handler handler = null)
        {
            this.kind = kind;
            this.value = value;
            this.handler = handler;
        }

        public bool IsUndefined { get { return this.kind == Kind.Undefined; } }
        public bool IsNull { get { return this.kind == Kind.Null; } }
        public bool IsBool { get { return this.kind == Kind.Bool; } }
        public bool IsInt { get { return this.kind == Kind.Int; } }
        public bool IsDouble { get { return this.kind == Kind.Double || this.kind == Kind.Int; } }
        public bool IsString { get { return this.kind == Kind.String; } }
        public bool IsArray { get { return this.kind == Kind.Array; } }

        /// <summary>
        /// As in V8, arrays and functions are objects too.
        /// </summary>
        public bool IsObject { get { return this.kind == Kind.Object || this.kind == Kind.Array || this.kind == Kind.Function; } }

        public static CefV8Value CreateUndefined() { return new CefV8Value(Kind.Undefined, null); }
        public static CefV8Value CreateNull() { return new CefV8Value(Kind.Null, null); }
        public static CefV8Value CreateBool(bool value) { return new CefV8Value(Kind.Bool, value); }
        public static CefV8Value CreateInt(int value) { return new CefV8Value(Kind.Int, value); }
        public static CefV8Value CreateDouble(double value) { return new CefV8Value(Kind.Double, value); }
        public static CefV8Value CreateString(string value) { return new CefV8Value(Kind.String, value); }
        public static CefV8Value CreateObject() { return new CefV8Value(Kind.Object, null); }
        public static CefV8Value CreateFunction(string name, CefV8Handler handler) { return new CefV8Value(Kind.Function, name, handler); }

        /// <summary>
        /// The new array has its length but no elements yet, as in V8.
        /// </summary>
        public static CefV8Value CreateArray(int length)
        {
            return new CefV8Value(Kind.Array, length);
        }

        public bool GetBoolValue() { return this.IsBool && (bool)this.value; }
        public int GetIntValue() { return this.kind == Kind.Int ? (int)this.value : this.kind == Kind.Double ? (int)(double)this.value : 0; }
        public double GetDoubleValue() { return this.kind == Kind.Int ? (int)this.value : this.kind == Kind.Double ? (double)this.value : 0d; }
        public string GetStringValue() { return this.IsString ? (string)this.value : string.Empty; }

        public int GetArrayLength()
        {
            if (!this.IsArray)
            {
                return 0;
            }

            int index;
            var highestIndex = this.keys.Select(key => int.TryParse(key, out index) ? index : -1).DefaultIfEmpty(-1).Max();
            return Math.Max((int)this.value, highestIndex + 1);
        }

        public string[] GetKeys()
        {
            return this.keys.ToArray();
        }

        public bool TryGetKeys(out string[] keys)
        {
            keys = this.IsObject ? this.GetKeys() : null;
            return keys != null;
        }

        public CefV8Value GetValue(string key)
        {
            CefV8Value result;
            return this.properties.TryGetValue(key, out result) ? result : CreateUndefined();
        }

        public CefV8Value GetValue(int index)
        {
            return this.GetValue(index.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The attribute is ignored here, so a ReadOnly property can still be overwritten and a
        /// DontEnum one still shows in GetKeys, unlike in V8.
        /// </summary>
        public bool SetValue(string key, CefV8Value value, CefV8PropertyAttribute attribute)
        {
            if (!this.IsObject)
            {
                return false;
            }

            if (!this.properties.ContainsKey(key))
            {
                this.keys.Add(key);
            }

            this.properties[key] = value;
            return true;
        }

        /// <summary>
        /// Only arrays take an index here; CEF sets an indexed property on any object.
        /// </summary>
        public bool SetValue(int index, CefV8Value value)
        {
            return this.IsArray && index >= 0 && this.SetValue(index.ToString(System.Globalization.CultureInfo.InvariantCulture), value, CefV8PropertyAttribute.None);
        }
    }

    public abstract class CefV8Handler
    {
        protected abstract bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception);
    }

    /// <summary>
    /// A frame's script context and its global object.
    /// </summary>
    public sealed class CefV8Context
    {
        private readonly CefV8Value global = CefV8Value.CreateObject();

        internal CefV8Context()
        {
        }

        /// <summary>
        /// Enter and Exit do nothing here and always succeed; in CEF, Enter makes this the current
        /// context until the matching Exit.
        /// </summary>
        public bool Enter() { return true; }

        public bool Exit() { return true; }

        public CefV8Value GetGlobal() { return this.global; }
    }
}
