/*
 * Static helpers behind GraphicIndicator's value pipeline. Coercion of Value sends each new value
 * either straight into InternalValue or into the indicator's refresh timer, and coercion of
 * InternalValue replaces NaN and applies snapping. A change to RefreshRate creates, retunes or
 * drops that timer. The class also turns a ValueSource into PlaybackData items, starts a
 * PlaybackWorker on its own thread, and relays re-measure requests to the indicator's group.
 */
namespace Telerik.Windows.Controls.Gauge
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using Telerik.Windows.Data;

    internal static class IndicatorHelper
    {
        internal static object CoerceInternalValueProperty(DependencyObject source, object value)
        {
            double val = (double)value;

            GraphicIndicator indicator = source as GraphicIndicator;
            if (indicator != null)
            {
                // A NaN value falls back first to OffPosition and then to the owner's Min; with no
                // owner scale, the NaN is returned unchanged.
                if (double.IsNaN(val))
                {
                    val = indicator.OffPosition;
                    
                    if (double.IsNaN(val))
                    {
                        ScaleBase scale = ScaleObject.GetOwner(source);

                        if (scale != null)
                        {
                            val = scale.Min;
                        }
                    }
                }
                else
                {
                    // snap value
                    switch (indicator.SnapType)
                    {
                        // SnapType.None or any other value leaves a non-NaN value unsnapped.
                        case SnapType.ToGrid:
                            val = SnapValueToGrid(val, indicator);
                            break;
                        case SnapType.ToInterval:
                            val = SnapValueToInterval(val, indicator);
                            break;
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// The value itself is never changed; coercion is used only to push each new value down the
        /// refresh path.
        /// </summary>
        internal static object CoerceValueProperty(DependencyObject source, object value)
        {
            GraphicIndicator indicator = source as GraphicIndicator;
            
            if (indicator != null)
            {
                RefreshInternalValue(indicator, (double)value);
            }

            return value;
        }

        internal static Collection<PlaybackData> CreateDataForPlayback(System.Collections.IEnumerable valueSource, IndicatorValueMappingCollection valueMappings)
        {
            Collection<PlaybackData> dataCollection = new Collection<PlaybackData>();

            // Items that are already PlaybackData are added as they are; every other item becomes
            // a new PlaybackData instance.
            foreach (object dataItem in valueSource)
            {
                PlaybackData indicatorData = dataItem as PlaybackData;

                if (indicatorData == null)
                {
                    indicatorData = new PlaybackData();

                    if (valueMappings.Count > 0)
                    {
                        foreach (IndicatorValueMapping itemMapping in valueMappings)
                        {
                            MapDataToIndicator(dataItem, indicatorData, itemMapping);
                        }
                    }
                    else
                    {
                        // Without mappings, the item's text is parsed with the current culture,
                        // unlike the invariant culture that mappings use. Text that does not parse
                        // leaves Value at its default.
                        double val;
                        if (Double.TryParse(dataItem.ToString(), out val))
                        {
                            indicatorData.Value = val;
                        }
                    }
                }

                dataCollection.Add(indicatorData);
            }

            return dataCollection;
        }

        internal static Collection<PlaybackData> CreateDataForPlaybackFromValueSource(GraphicIndicator indicator)
        {
            return CreateDataForPlayback(indicator.ValueSource, indicator.ValueMappings);
        }

        internal static void MapDataToIndicator(object dataItem, PlaybackData indicatorData, IndicatorValueMapping itemMapping)
        {
            // A null field value leaves this mapping's member unset on the PlaybackData.
            object fieldValue = ObjectDataBinder.GetValue(dataItem, itemMapping.FieldName);

            if (fieldValue == null)
            {
                return;
            }

            if (fieldValue.GetType() == typeof(DateTime))
            {
                // A DateTime becomes its OLE Automation date, a double counting days, so date
                // fields can feed Value or Duration as numbers.
                fieldValue = ((DateTime)fieldValue).ToOADate();
            }

            switch (itemMapping.ValueMember)
            {
                case IndicatorValueMember.Value:
                    indicatorData.Value = Convert.ToDouble(fieldValue, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case IndicatorValueMember.Duration:
                    if (fieldValue.GetType() == typeof(TimeSpan))
                    {
                        indicatorData.Duration = (TimeSpan)fieldValue;
                    }
                    else
                    {
                        // A non-TimeSpan duration is read as a count of ticks, so 10000000 becomes
                        // one second.
                        indicatorData.Duration = new TimeSpan(Convert.ToInt64(fieldValue, System.Globalization.CultureInfo.InvariantCulture));
                    }

                    break;
                default:
                    // Any member other than Value or Duration throws NotImplementedException,
                    // which ends the whole CreateDataForPlayback call.
                    throw new NotImplementedException("Databinding for the specified IndicatorValueMember is not implemented.");
            }
        }

        internal static PlaybackWorker PlaybackDataCollection(Collection<PlaybackData> dataCollection, GraphicIndicator indicator, PropertyChangedEventHandler frameChanged)
        {
            PlaybackWorker worker = new PlaybackWorker()
            {
                DataCollection = dataCollection,
                Indicator = indicator,
            };

            if (frameChanged != null)
            {
                // The frame handler is attached before the thread starts, so it sees the worker's
                // events from the first frame.
                worker.PropertyChanged += new PropertyChangedEventHandler(frameChanged);
            }

            worker.Thread = new Thread(worker.RunPlayback);
            worker.Thread.Start();
            
            // The caller spins until the thread's state no longer includes Unstarted and then
            // sleeps for a millisecond before returning the worker.
            do
            {
            }
            while ((worker.Thread.ThreadState & ThreadState.Unstarted) != 0);
            
            Thread.Sleep(1);

            return worker;
        }
        
        internal static  void RefreshInternalValue(GraphicIndicator indicator, double value)
        {
            // With a positive RefreshRate, the value is only buffered, and InternalValue changes
            // on the timer's next tick; with zero or a negative rate, InternalValue is set at
            // once.
            if (indicator.RefreshRate.Ticks > 0)
            {
                indicator.RefreshTimer.AddValue(value);
            }
            else
            {
                indicator.SetValue(GraphicIndicator.InternalValueProperty, value);
            }
        }

        internal static void RefreshRatePropertyChangedHandler(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicIndicator indicator = dependencyObject as GraphicIndicator;
            
            if (indicator != null)
            {
                TimeSpan newValue = (TimeSpan)eventArgs.NewValue;
                // There are four cases: an existing timer gets the new interval or is stopped and
                // dropped when the rate is no longer positive, and a missing timer is created only
                // for a positive rate.
                if (indicator.RefreshTimer != null)
                {
                    if (indicator.RefreshRate.Ticks > 0)
                    {
                        indicator.RefreshTimer.UpdateInterval();
                    }
                    else
                    {
                        indicator.RefreshTimer.StopTimer();
                        indicator.RefreshTimer = null;
                    }
                }
                else
                {
                    if (indicator.RefreshRate.Ticks > 0)
                    {
                        indicator.RefreshTimer = new IndicatorRefreshTimer(indicator);
                    }
                }
            }
        }

        internal static void RefreshRange(GraphicIndicator indicator)
        {
            GaugeRange range = ScaleObject.GetRange(indicator);
            if (range != null)
            {
                // Clearing and then restoring the range makes the dependency property see a real
                // change, since setting the same value again would not fire its change callback.
                ScaleObject.SetRange(indicator, null);
                ScaleObject.SetRange(indicator, range);
            }
        }

        internal static void MeasureIndicator(GraphicIndicator indicator)
        {
            // Group is assigned only during IndicatorGroup.MeasureIndicator, so an indicator that
            // has never been measured by a group is skipped.
            if (indicator != null && indicator.Group != null)
            {
                indicator.Group.MeasureIndicator(indicator);
            }
        }

        private static double SnapValueToGrid(double value, GraphicIndicator indicator)
        {
            double newValue = value;
            // Grid snapping applies only when the owner is a GraphicScale; otherwise the value
            // passes through unchanged.
            GraphicScale owner = ScaleObject.GetOwner(indicator) as GraphicScale;
            if (owner != null)
            {
                newValue = owner.GetSnappedToGridValue(value);
            }

            return newValue;
        }

        private static double SnapValueToInterval(double value, GraphicIndicator indicator)
        {
            double newValue = value;
            ScaleBase scale = ScaleObject.GetOwner(indicator);
            // The value is rounded to the nearest multiple of SnapInterval counted from scale.Min,
            // using Math.Round's round-half-to-even. For example, with Min 10 and interval 5, 23
            // gives 10 + round(2.6)·5 = 25, while 22.5 gives 10 + round(2.5)·5 = 20.
            if (scale != null && !double.IsNaN(indicator.SnapInterval) && indicator.SnapInterval > 0)
            {
                newValue = scale.Min + Math.Round((newValue - scale.Min) / indicator.SnapInterval) * indicator.SnapInterval;
            }

            return newValue;
        }
    }
}
