namespace Telerik.Windows.Controls.Sparklines
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Telerik.Windows.Data;

    /// <summary>
    /// Defines the base class for all data points and all visual components in the <see cref="RadSparkline"/> and in the <see cref="RadSparklineGroup"/>. 
    /// </summary>
    public abstract class SparkDataPoint : DataItemBase, IComparable, IComparable<double>, IComparable<long>, IComparable<SparkDataPoint>
    {
        /// <summary>
        /// Names passed to property registration and matched in OnPropertyChanged. They must stay
        /// the same as the property names.
        /// </summary>
        internal const string XValuePropertyName = "XValue";
        internal const string YValuePropertyName = "YValue";

        private const string XRangePropertyName = "XRange";
        private const string YRangePropertyName = "YRange";
        private const string EmptyPointBehaviorPropertyName = "EmptyPointBehavior";

        /// <summary>
        /// Scaling ranges for the points. They start empty until the owner assigns them.
        /// </summary>
        private DataRange xRange = DataRange.EmptyRange;
        private DataRange yRange = DataRange.EmptyRange;
        private string xValuePath;
        private string yValuePath;
        private EmptyPointBehavior emptyPointBehavior;
        private bool xValueCached;
        private bool yValueCached;
        private double? xValue;
        private double? yValue;
        private bool isEmpty;
        private int xIndex;

        /// <summary>
        /// Gets or sets the XValuePath.
        /// </summary>
        /// <value>The XValuePath.</value>
        public string XValuePath
        {
            get
            {
                return this.xValuePath;
            }
            set
            {
                if (this.xValuePath == value)
                {
                    return;
                }

                this.xValueCached = false;
                this.UpdatePropertyRegistration(this.xValuePath, value, XValuePropertyName);
                this.xValuePath = value;
            }
        }

        /// <summary>
        /// Gets the x-value.
        /// </summary>
        /// <value>The x-value.</value>
        public double? XValue
        {
            get
            {
                if (!this.xValueCached)
                {
                    // Falls back to the point's position in the series when there is no path or
                    // the path value is neither numeric nor a DateTime.
                    double? xValue = this.XIndex;
                    bool isDateTimePoint = false;

                    if (!string.IsNullOrEmpty(this.XValuePath))
                    {
                        object xObject = this.GetValue(this.XValuePath);

                        if (xObject != null && xObject.GetType().IsNumericType())
                        {
                            xValue = Convert.ToDouble(xObject);
                        }
                        else if (xObject is DateTime)
                        {
                            // A DateTime x-value becomes its tick count, so date points scale on
                            // the same numeric axis.
                            xValue = ((DateTime)xObject).Ticks;
                            isDateTimePoint = true;
                        }
                    }

                    this.xValue = xValue;
                    this.xValueCached = true;
                    this.IsDateTimePoint = isDateTimePoint;
                }

                return this.xValue;
            }
        }

        /// <summary>
        /// Gets or sets the YValuePath.
        /// </summary>
        /// <value>The YValuePath.</value>
        public string YValuePath
        {
            get
            {
                return this.yValuePath;
            }
            set
            {
                if (this.yValuePath == value)
                {
                    return;
                }

                this.yValueCached = false;
                this.UpdatePropertyRegistration(this.yValuePath, value, YValuePropertyName);
                this.yValuePath = value;
            }
        }

        /// <summary>
        /// Gets the y-value.
        /// </summary>
        /// <value>The y-value.</value>
        public double? YValue
        {
            get
            {
                if (!this.yValueCached)
                {
                    double? yValue;
                    // A null or non-numeric value becomes null, and a NaN value is also treated as
                    // empty.
                    object yObject = this.GetValue(this.YValuePath);
                    if (yObject != null && yObject.GetType().IsNumericType())
                    {
                        yValue = Convert.ToDouble(yObject);
                    }
                    else
                    {
                        yValue = null;
                    }

                    bool isEmpty = CheckIsEmpty(yValue);
                    // With ShowAsZero, an empty point reads as 0 but still reports IsEmpty as
                    // true.
                    this.yValue = (this.EmptyPointBehavior == EmptyPointBehavior.ShowAsZero && isEmpty) ? 0 : yValue;
                    this.IsEmpty = isEmpty;

                    this.yValueCached = true;
                }

                return this.yValue;
            }
        }

        internal bool IsDateTimePoint
        {
            get;
            private set;
        }

        internal EmptyPointBehavior EmptyPointBehavior
        {
            get
            {
                return this.emptyPointBehavior;
            }

            set
            {
                if (value != this.emptyPointBehavior)
                {
                    this.yValueCached = false;
                    this.emptyPointBehavior = value;
                    this.OnPropertyChanged(EmptyPointBehaviorPropertyName);
                }
            }
        }

        internal bool IsEmpty
        {
            get
            {
                if (!this.yValueCached)
                {
                    // Reading YValue refills the cache and sets isEmpty on the way.
                    double? yValue = this.YValue;
                }

                return this.isEmpty;
            }

            set
            {
                this.isEmpty = value;
            }
        }

        internal int XIndex
        {
            get
            {
                return this.xIndex;
            }
            set
            {
                // A new index invalidates the cached x-value, because the index is the fallback x.
                this.xValueCached = false;
                this.xIndex = value;
                this.OnXIndexChanged();
            }
        }

        internal DataRange XRange
        {
            get
            {
                return this.xRange;
            }
            set
            {
                if (value != this.xRange)
                {
                    this.xRange = value;
                    this.OnPropertyChanged(XRangePropertyName);
                }
            }
        }

        internal DataRange YRange
        {
            get
            {
                return this.yRange;
            }
            set
            {
                if (value != this.yRange)
                {
                    this.yRange = value;
                    this.OnPropertyChanged(YRangePropertyName);
                }
            }
        }

        /// <summary>
        /// Defines the equality operator.
        /// </summary>
        /// <param name="sparkDataPoint1">The first point.</param>
        /// <param name="sparkDataPoint2">The second point.</param>
        /// <returns>True if points are equal; otherwise, false.</returns>
        public static bool operator ==(SparkDataPoint sparkDataPoint1, SparkDataPoint sparkDataPoint2)
        {
            // Null-safe equality: two nulls are equal, and one null is unequal to anything.
            if (object.Equals(sparkDataPoint1, null))
            {
                return object.Equals(sparkDataPoint2, null);
            }

            return sparkDataPoint1.Equals(sparkDataPoint2);
        }

        /// <summary>
        /// Defines the non equality operator.
        /// </summary>
        /// <param name="sparkDataPoint1">The first point.</param>
        /// <param name="sparkDataPoint2">The second point.</param>
        /// <returns>True if points are not equal; otherwise, false.</returns>
        public static bool operator !=(SparkDataPoint sparkDataPoint1, SparkDataPoint sparkDataPoint2)
        {
            return !(sparkDataPoint1 == sparkDataPoint2);
        }

        /// <summary>
        /// Defines the less than operator (&lt;).
        /// </summary>
        /// <param name="sparkDataPoint1">The first point.</param>
        /// <param name="sparkDataPoint2">The second point.</param>
        /// <returns>True if the first point is less than the second; otherwise, false.</returns>
        public static bool operator <(SparkDataPoint sparkDataPoint1, SparkDataPoint sparkDataPoint2)
        {
            var compareResult = sparkDataPoint1.CompareTo(sparkDataPoint2);
            return compareResult < 0;
        }

        /// <summary>
        /// Defines the greater than operator (>).
        /// </summary>
        /// <param name="sparkDataPoint1">The first point.</param>
        /// <param name="sparkDataPoint2">The second point.</param>
        /// <returns>True if the first point is grater than the second; otherwise, false.</returns>
        public static bool operator >(SparkDataPoint sparkDataPoint1, SparkDataPoint sparkDataPoint2)
        {
            var compareResult = sparkDataPoint1.CompareTo(sparkDataPoint2);
            return compareResult > 0;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            SparkDataPoint dataPoint = obj as SparkDataPoint;

            // Points are equal when X, Y and the underlying item all match. Because of this, a
            // value change changes equality.
            return !object.Equals(dataPoint, null) &&
                object.Equals(this.XValue, dataPoint.XValue) &&
                object.Equals(this.YValue, dataPoint.YValue) &&
                object.Equals(this.DataItem, dataPoint.DataItem);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode()"/> is suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash uses only DataItem, so it stays stable while X or Y change. Points with no
            // item all hash to 0.
            if (this.DataItem != null)
            {
                return this.DataItem.GetHashCode();
            }

            return 0;
        }

        /// <summary>
        /// Compares the current instance with another object of the same type and returns an integer that
        /// indicates whether the current instance is less than, equal to, or greater than the other object. 
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>
        /// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value 
        /// has these meanings: Value Meaning Less than zero: This instance is less than obj.  Zero: This instance is equal to obj.  Greater than zero:
        /// This instance is greater than obj. 
        /// </returns>
        public int CompareTo(object obj)
        {
            // Boxed long and double values are compared against the x-value. Any other non-point
            // type throws.
            if (obj is long)
                return CompareTo((long)obj);
            if (obj is double)
                return CompareTo((double)obj);

            var dataPoint = obj as SparkDataPoint;
            if (dataPoint != null)
                return CompareTo(dataPoint);

            // A null obj fails before this exception is built, on the GetType call.
            throw new ArgumentException("SparkDataPoint instance cannot be compared to an object of type {0}.", obj.GetType().FullName);
        }

        /// <summary>
        /// Compares the current instance with another double precision floating-point value and returns an integer that
        /// indicates whether the current instance is less than, equal to, or greater than the value. 
        /// </summary>
        /// <param name="other">The value to compare.</param>
        /// <returns>
        /// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value 
        /// has these meanings: Value Meaning Less than zero: This instance is less than obj.  Zero: This instance is equal to obj.  Greater than zero:
        /// This instance is greater than obj. 
        /// </returns>
        public int CompareTo(double other)
        {
            // Comparisons use only XValue. XValue always has a value, because it falls back to
            // XIndex.
            return this.XValue.Value.CompareTo(other);
        }

        /// <summary>
        /// Compares the current instance with another long integer and returns an integer that
        /// indicates whether the current instance is less than, equal to, or greater than the value. 
        /// </summary>
        /// <param name="other">The value to compare.</param>
        /// <returns>
        /// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value 
        /// has these meanings: Value Meaning Less than zero: This instance is less than obj.  Zero: This instance is equal to obj.  Greater than zero:
        /// This instance is greater than obj. 
        /// </returns>
        public int CompareTo(long other)
        {
            return this.XValue.Value.CompareTo(other);
        }

        /// <summary>
        /// Compares the specified point with another point and returns an integer that
        /// indicates whether the current instance is less than, equal to, or greater than the other point. 
        /// </summary>
        /// <param name="other">The point to compare.</param>
        /// <returns>
        /// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value 
        /// has these meanings: Value Meaning Less than zero: This instance is less than obj.  Zero: This instance is equal to obj.  Greater than zero:
        /// This instance is greater than obj. 
        /// </returns>
        public int CompareTo(SparkDataPoint other)
        {
            return this.XValue.Value.CompareTo(other.XValue.Value);
        }

        internal virtual void OnXIndexChanged()
        {
        }

        /// <summary>
        /// Invoked when the range of the values for the dependent or the independent axis changes.
        /// </summary>
        protected virtual void OnDataRangeChanged()
        {
        }

        /// <summary>
        /// Invoked when the value of the dependent or the independent axis changes.
        /// </summary>
        protected virtual void OnDataValueChanged()
        {
        }

        /// <summary>
        /// Called when the value of a property changes.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            string propertyName = args.PropertyName;
            bool isXValueChange = propertyName == XValuePropertyName;
            bool isYValueChange = propertyName == YValuePropertyName;
            bool isEmptyPointBehaviorChange = propertyName == EmptyPointBehaviorPropertyName;
            if (isXValueChange)
            {
                // Changing the value path invalidates only the matching cache. An
                // EmptyPointBehavior change also invalidates Y, because it alters the stored Y.
                this.xValueCached = false;
            }
            else if (isYValueChange || isEmptyPointBehaviorChange)
            {
                this.yValueCached = false;
            }

            // Range changes and value changes both send subclasses to their rescale hooks.
            if (propertyName == XRangePropertyName || propertyName == YRangePropertyName)
            {
                this.OnDataRangeChanged();
            }

            if (isXValueChange || isYValueChange || isEmptyPointBehaviorChange)
            {
                this.OnDataValueChanged();
            }

            base.OnPropertyChanged(sender, args);
        }

        private static bool CheckIsEmpty(object value)
        {
            // Treats both null and NaN as an empty point.
            return value == null || (value is double && double.IsNaN((double)value));
        }
    }
}
