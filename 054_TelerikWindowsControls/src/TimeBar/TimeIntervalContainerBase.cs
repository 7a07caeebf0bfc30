/*
 * Measures the label sizes that time interval formats need, then lets the view refresh. It works
 * with the owning time bar's view manager: when the manager has label groups to measure or asks
 * for a view change, an empty interval source gets a one-tick placeholder interval. The next item
 * container preparation then queues the measurement or view refresh on the dispatcher. That work
 * removes the placeholder again and either updates the measurement groups or refreshes the view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.TimeBar
{
	/// <summary>
	/// Represents a base container for time intervals that represent the <see cref="ViewManager.Intervals"/> collection.
	/// </summary>
	[StyleTypedProperty(Property = "ItemHeaderStyle", StyleTargetType = typeof(Border))]
	public abstract class TimeIntervalContainerBase : ItemsControl
	{
        /// <summary>
        /// Identifies the ItemHeaderStyle dependency property.
        /// </summary>
		public static readonly DependencyProperty ItemHeaderStyleProperty = DependencyProperty.Register("ItemHeaderStyle", typeof(Style), typeof(TimeIntervalContainerBase), new PropertyMetadata());

		/// <summary>
		/// Set once a measurement has been queued, so later container preparations do not queue it
		/// again; cleared when a new label group is added. The view-change flag is cleared once its
		/// refresh is queued.
		/// </summary>
		private bool intervalFormatsMeasurementTriggered;
		private bool viewChangeRequested;

		/// <summary>
		/// Both are looked up lazily and cached after the first non-null result.
		/// </summary>
		private ViewManager manager;
		private TimeBarBase owner;

		/// <summary>
        /// Gets or sets the style of the header for each time interval..
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the HeaderStyle for every period item.")]
		public Style ItemHeaderStyle
		{
			get { return (Style)GetValue(ItemHeaderStyleProperty); }
			set { SetValue(ItemHeaderStyleProperty, value); }
		}

		/// <summary>
		/// Receives one measured size per entry of the table built from the group. Derived
		/// containers decide where the results are stored.
		/// </summary>
		internal abstract void SaveMeasuredResults(IEnumerable<ILabelMeasurement> labelMeasurements, double[] results);

		internal TimeBarBase TimeBarBase
		{
			get
			{
				if (owner == null)
				{
					owner = this.GetParent<TimeBarBase>();
				}

				return owner;
			}
		}

		/// <summary>
		/// Returns null without caching while no TimeBarBase ancestor is found, so later calls
		/// retry the lookup.
		/// </summary>
		private ViewManager Manager
		{
			get
			{
				if (manager == null)
				{
                                if (this.TimeBarBase == null)
                                {
                                    return null;
                                }
					manager = this.TimeBarBase.ViewManager;
				}

				return manager;
			}
		}

		/// <summary>
		/// The placeholder interval added by AddDummyItem. RemoveDummyItem compares against it so
		/// that real intervals are never cleared.
		/// </summary>
		private PeriodSpan DummyItem { get; set; }

		/// <summary>
		/// Invoked whenever application code or internal processes (such as a rebuilding layout pass) 
		/// call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. 
		/// For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			if (this.Manager != null)
			{
				if (this.Manager.IntervalFormatsToMeasure.Count > 0)
				{
					this.EnsureIntervalFormatsMeasurement();
				}

                // From here on, new label groups and view change requests from the manager go
                // through EnsureIntervalFormatsMeasurement.
                this.Manager.IntervalFormatsToMeasure.LabelMeasurementGroupAdded += this.OnLabelMeasurementGroupAdded;
                this.Manager.RequestViewChange += this.OnRequestViewChange;
			}
		}

		/// <summary>
		/// Prepares the styling of the specified item container.
		/// </summary>
		/// <param name="element">Contains the container.</param>
		/// <param name="item">Contains the item.</param>
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
			StyleManager.SetThemeFromParent(element, this);

			TimeIntervalControlBase intervalControl = element as TimeIntervalControlBase;
			if (intervalControl != null)
			{
				intervalControl.HeaderStyle = this.ItemHeaderStyle;
			}

			// Pending measurement takes precedence. If both measurement and a view change are
			// pending, the view change flag stays set and is handled by a later container
			// preparation, after the measurement has been triggered.
			if (this.Manager != null && this.Manager.IntervalFormatsToMeasure.Count > 0 && !this.intervalFormatsMeasurementTriggered)
			{
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					this.MeasureIntervalFormats();
				}));

				this.intervalFormatsMeasurementTriggered = true;
			}
			else if (this.viewChangeRequested)
			{
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					this.RequestViewChange();
				}));

				this.viewChangeRequested = false;
			}
		}

		/// <summary>
		/// Adds the placeholder only when the source is empty. It spans one tick starting at
		/// VisiblePeriodStart.
		/// </summary>
		private void AddDummyItem()
		{
			IList<PeriodSpan> itemsInternal = this.ItemsSource as IList<PeriodSpan>;
			if (itemsInternal.Count != 0)
				return;

            DummyItem = new PeriodSpan(this.TimeBarBase.VisiblePeriodStart, TimeSpan.FromTicks(1));
			itemsInternal.Add(DummyItem);
		}

		private void RemoveDummyItem()
		{
			IList<PeriodSpan> itemsInternal = this.ItemsSource as IList<PeriodSpan>;
			// Clears the source only when it holds exactly the placeholder. For example, a source
			// of two intervals, or of one real interval, is left as is.
			if (itemsInternal.Count != 1 || !itemsInternal[0].Equals(this.DummyItem))
				return;

			itemsInternal.Clear();
            DummyItem = null;
		}

		private void EnsureIntervalFormatsMeasurement()
		{
			if (this.ItemsSource == null)
				return;

			this.AddDummyItem();
		}

		private void MeasureIntervalFormats()
		{
			if (this.Manager == null)
			{
				return;
			}

			foreach (ILabelMeasurementGroup intervalFormats in this.Manager.IntervalFormatsToMeasure)
			{
				this.MeasureRequiredLabelFormatSize(intervalFormats);
			}

			// The placeholder is removed before Update is called, once every pending group has
			// been measured.
			this.RemoveDummyItem();

			this.Manager.IntervalFormatsToMeasure.Update();
		}

		private void RequestViewChange()
		{
			if (this.Manager == null)
			{
				return;
			}

			this.RemoveDummyItem();

			this.Manager.RefreshView();
		}

		/// <summary>
		/// Does nothing unless the items panel implements ISupportLabelMeasurement. Otherwise it
		/// measures two tables per group, the label strings and the interval span strings, and
		/// saves each result to its matching list.
		/// </summary>
		private void MeasureRequiredLabelFormatSize(ILabelMeasurementGroup intervalFormats)
		{
			ISupportLabelMeasurement panel = this.GetItemsPanel() as ISupportLabelMeasurement;

			if (panel == null)
				return;

			double[] labelMeasurements = panel.MeasureLabels(intervalFormats.CreateStringMeasurementTable());
			this.SaveMeasuredResults(intervalFormats.LabelMeasurements, labelMeasurements);

			labelMeasurements = panel.MeasureLabels(intervalFormats.CreateIntervalSpanStringMeasurementTable());
			this.SaveMeasuredResults(intervalFormats.IntervalSpanLabelMeasurements, labelMeasurements);
		}

		/// <summary>
		/// Resetting the flag lets the next container preparation queue a new measurement that
		/// includes the added group.
		/// </summary>
		private void OnLabelMeasurementGroupAdded(object sender, EventArgs e)
		{
			this.intervalFormatsMeasurementTriggered = false;
			this.EnsureIntervalFormatsMeasurement();
		}

		private void OnRequestViewChange(object sender, EventArgs e)
		{
			// The refresh itself runs from PrepareContainerForItemOverride, after the placeholder
			// (if one was needed) has produced a container.
			this.viewChangeRequested = true;
			this.EnsureIntervalFormatsMeasurement();
		}
	}
}
