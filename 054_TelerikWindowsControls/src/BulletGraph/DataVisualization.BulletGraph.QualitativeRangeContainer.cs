/*
 * Keeps the bands of a bullet graph end to end. Whenever the children source is replaced, its
 * collection changes, or one of its items changes, it calls SetRange and then walks the bands in
 * order, feeding each one the sum of the previous lengths. A range change triggers the same walk
 * without SetRange. Band order in the source therefore decides the layout, and only ascending
 * values give adjacent, non-empty bands.
 */
namespace Telerik.Windows.Controls.BulletGraph
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using Telerik.Windows.Automation.Peers;

    public class QualitativeRangeContainer : BulletGraphContainerBase
    {
        #region .ctors and Fields
        static QualitativeRangeContainer()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QualitativeRangeContainer), new FrameworkPropertyMetadata(typeof(QualitativeRangeContainer)));
        }

        public QualitativeRangeContainer()
        {
        }
        #endregion

        #region Protected methods

        protected override void OnChildrenSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // SetRange runs before the lengths are recomputed, and both run before the base
            // handler.
            this.SetRange(this.ChildrenSource);
            this.CalculateQualitativeRanges(newValue);

            base.OnChildrenSourceChanged(oldValue, newValue);
        }

        protected override void OnChildrenSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.SetRange(this.ChildrenSource);
            this.CalculateQualitativeRanges(this.ChildrenSource);

            base.OnChildrenSourceCollectionChanged(sender, e);
        }

        protected override void OnChildrenSourceItemChanged(object sender, PropertyChangedEventArgs e)
        {
            this.SetRange(this.ChildrenSource);
            this.CalculateQualitativeRanges(this.ChildrenSource);

            base.OnChildrenSourceItemChanged(sender, e);
        }

        #region OnInitialized

        /// <summary> Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.
        /// </summary>
        [Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(QualitativeRangeContainer));
        }

        #endregion

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new QualitativeRangeContainerAutomationPeer(this);
        }

        protected override void OnRangeChanged()
        {
            base.OnRangeChanged();
            // A range change does not call SetRange; it only recomputes lengths against the new
            // Range and then updates the panel.
            this.CalculateQualitativeRanges(this.ChildrenSource);
            this.UpdatePanel();
        }

        /// <summary>
        /// Every item must be a QualitativeRange, because the foreach casts each one. Nothing
        /// happens without a range or a source. Example: on 0 to 100, bands valued 30 and 70 get
        /// offsets 0 and 30.
        /// </summary>
        private void CalculateQualitativeRanges(IEnumerable ranges)
        {
            if (this.Range == default(AutoRange) || ranges == null)
            {
                return;
            }

            double offset = 0;
            double itemLength;

            foreach (QualitativeRange range in ranges)
            {
                itemLength = range.CalculateLength(offset);
                offset += itemLength;
            }
        }

        #endregion
    }
}
