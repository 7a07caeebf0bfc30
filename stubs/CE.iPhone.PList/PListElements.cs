// Stand-in for CE.iPhone.PList: the plist element types (dictionary, array, string, integer, real, bool, data, date).
using System;
using System.Collections.Generic;

namespace CE.iPhone.PList
{
    /// <summary>
    /// The two encodings a plist is written in.
    /// </summary>
    public enum PListFormat
    {
        Binary,
        Xml
    }

    /// <summary>
    /// Any node of a plist.
    /// </summary>
    public interface IPListElement
    {
    }

    /// <summary>
    /// A plist leaf holding one value; it converts to that value, and a null element converts to the default.
    /// </summary>
    public abstract class PListElement<T> : IPListElement
    {
        protected PListElement()
        {
        }

        protected PListElement(T value)
        {
            this.Value = value;
        }

        public T Value { get; set; }

        public static implicit operator T(PListElement<T> element)
        {
            return element == null ? default(T) : element.Value;
        }

        public override string ToString()
        {
            return Convert.ToString(this.Value);
        }
    }

    public class PListString : PListElement<string>
    {
        public PListString() { }

        public PListString(string value) : base(value) { }
    }

    public class PListInteger : PListElement<long>
    {
        public PListInteger() { }

        public PListInteger(long value) : base(value) { }
    }

    public class PListReal : PListElement<double>
    {
        public PListReal() { }

        public PListReal(double value) : base(value) { }
    }

    public class PListBool : PListElement<bool>
    {
        public PListBool() { }

        public PListBool(bool value) : base(value) { }
    }

    public class PListData : PListElement<byte[]>
    {
        public PListData() { }

        public PListData(byte[] value) : base(value) { }
    }

    public class PListDate : PListElement<DateTime>
    {
        public PListDate() { }

        public PListDate(DateTime value) : base(value) { }
    }

    public class PListArray : List<IPListElement>, IPListElement
    {
    }

    /// <summary>
    /// A plist dictionary; a plain string value is stored as a <see cref="PListString"/>.
    /// </summary>
    public class PListDict : Dictionary<string, IPListElement>, IPListElement
    {
        public void Add(string key, string value)
        {
            base.Add(key, new PListString(value));
        }
    }
}
