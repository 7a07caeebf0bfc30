using System.Collections.Generic;
#if !SILVERLIGHT
#endif
using System.Windows;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Gets an adaptor that represent a single heatmap data Item and allows access to any part of its properties.
    /// </summary>
    public class HeatMapItem : DataItemBase
    {
        internal const string HeaderPropertyName = "Header";
        private HashSet<string> valuePathsSet;
        private string headerPath;

        internal HashSet<string> ValuePathsSet
        {
            get
            {
                return this.valuePathsSet;
            }

            set
            {
                if (this.valuePathsSet != value)
                {
                    if (this.valuePathsSet != null)
                    {
                        foreach (string valuePath in this.valuePathsSet)
                        {
                            this.UnregisterObservableProperty(valuePath, valuePath);
                        }
                    }

                    this.valuePathsSet = value;

                    if (this.valuePathsSet != null)
                    {
                        foreach (string valuePath in this.valuePathsSet)
                        {
                            this.RegisterObservableProperty(valuePath, valuePath);
                        }
                    }

                    this.OnPropertyChanged("ValuePaths");
                }
            }
        }

        internal string HeaderPath
        {
            get
            {
                return this.headerPath;
            }

            set
            {
                if (this.headerPath != value)
                {
                    this.UpdatePropertyRegistration(this.headerPath, value, HeatMapItem.HeaderPropertyName);
                    this.headerPath = value;
                    this.OnPropertyChanged(HeaderPropertyName);
                }
            }
        }

        internal object Header
        {
            get
            {
                object value = this.GetValue(this.HeaderPath);
                return value;
            }
        }

        internal double GetDoubleValue(string valuePath)
        {
            object value = this.GetValue(valuePath);
            if (value != null && value.GetType().IsNumericType())
            {
                return System.Convert.ToDouble(value);
            }

            return System.Double.NaN;
        }
    }
}
