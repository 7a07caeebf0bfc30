/*
 * Attributes that attach a log format to a property. The base builds the format from property
 * names, and the derived attribute adds a default value and may be applied more than once.
 */
namespace Telerik.BlackDragon.Common.Data.Tracing
{
    using System;
    using System.Linq;

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class LogFormatAttribute : Attribute
    {
        public string Format { get; private set; }

        public string Name { get; set; }

        public LogFormatAttribute(params string[] properties)
        {
            // Each name is quoted inside a bracket template, and the results are joined with
            // spaces. For Framework the result is "{["Framework"]}", quotes included. With no
            // names, Format is empty.
            this.Format = string.Join(" ", properties.Select(p => string.Format("\"{{[\"{0}\"]}}\"", p)));
        }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class LogFormatWithDefaultAttribute : LogFormatAttribute
    {
        public string DefaultValue { get; private set; }

        public LogFormatWithDefaultAttribute(string property, string defaultValue)
            : base(property)
        {
            this.DefaultValue = defaultValue;
        }

        /// <summary>
        /// No property is given here, so the params base receives an empty array and Format is
        /// empty.
        /// </summary>
        public LogFormatWithDefaultAttribute(string defaultValue)
        {
            this.DefaultValue = defaultValue;
        }
    }
}
