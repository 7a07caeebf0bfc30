namespace Telerik.BlackDragon.Common.Projects
{
    using System;

    /// <summary>
    /// A property of a JSON project file changed; Configuration is null for the general value.
    /// </summary>
    public class JsonProjectPropertyChangedEventArgs : EventArgs
    {
        public JsonProjectPropertyChangedEventArgs(string propertyName, object oldValue, object newValue, string configuration)
        {
            this.PropertyName = propertyName;
            this.OldValue = oldValue;
            this.NewValue = newValue;
            this.Configuration = configuration;
        }

        public string PropertyName { get; private set; }

        public object OldValue { get; private set; }

        public object NewValue { get; private set; }

        public string Configuration { get; private set; }
    }
}
