/*
 * A map shape reader that builds shapes from an enumerable whose items carry a geometry property,
 * using GeospatialDataParser, and adds them to its Layer. Changes to Source or
 * GeospatialPropertyName schedule one read on the dispatcher. When Source raises collection-change
 * notifications, each change removes the shapes stamped with the source's hash code and reads the
 * whole source again with marking on. Each read reports through the preview and completed events,
 * carrying the parser's error when one occurred.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Telerik.Windows.Controls.Map
{
    public class SqlGeospatialDataReader : MapShapeReaderBase
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(IEnumerable), typeof(SqlGeospatialDataReader), new PropertyMetadata(null, ReaderPropertyChanged));
        public static readonly DependencyProperty GeospatialPropertyNameProperty = DependencyProperty.Register("GeospatialPropertyName", typeof(string), typeof(SqlGeospatialDataReader), new PropertyMetadata(string.Empty, ReaderPropertyChanged));
        /// <summary>
        /// Set while a StartRead is queued on the dispatcher, so that several property changes
        /// cause only one read.
        /// </summary>
        private bool invoked;
        /// <summary>
        /// Set while a RefreshItems is queued, so that a burst of collection notifications causes
        /// one refresh.
        /// </summary>
        private bool collectionChangedInvoked;
        /// <summary>
        /// True only while the current Source implements INotifyCollectionChanged; Read(object)
        /// passes it on as the parser's MarkShapes.
        /// </summary>
        private bool useCollectionEvents;

        public SqlGeospatialDataReader()
        {
        }

        public IEnumerable Source
        {
            get
            {
                return (IEnumerable)this.GetValue(SourceProperty);
            }
            set
            {
                this.SetValue(SourceProperty, value);
            }
        }

        public string GeospatialPropertyName
        {
            get
            {
                return (string)this.GetValue(GeospatialPropertyNameProperty);
            }
            set
            {
                this.SetValue(GeospatialPropertyNameProperty, value);
            }
        }

        public void Read()
        {
            this.Read(null);
        }

        public void Read(object userState)
        {
            this.Read(this.Source, this.GeospatialPropertyName, this.useCollectionEvents, userState);
        }

        public void Read(IEnumerable itemsSource, string geospatialPropertyName)
        {
            this.Read(itemsSource, geospatialPropertyName, null);
        }

        public void Read(IEnumerable itemsSource, string geospatialPropertyName, object userState)
        {
            this.Read(itemsSource, geospatialPropertyName, false, userState);
        }

        /// <summary>
        /// Example: setting Source and then GeospatialPropertyName in one pass queues a single
        /// StartRead, because invoked is still true at the second change. A Source change also
        /// moves the collection-change handler from the old value to the new one.
        /// </summary>
        private static void ReaderPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            SqlGeospatialDataReader reader = source as SqlGeospatialDataReader;
            if (reader != null)
            {
                if (!reader.invoked)
                {
                    reader.invoked = true;
                    reader.Dispatcher.BeginInvoke(new Action(reader.StartRead));
                }

                if (eventArgs.Property == SourceProperty)
                {
                    reader.AttachEvents(eventArgs);
                }
            }
        }

        /// <summary>
        /// Unhooks the old source before hooking the new one, so a replaced collection no longer
        /// triggers refreshes. A new value without notifications leaves useCollectionEvents false.
        /// </summary>
        private void AttachEvents(DependencyPropertyChangedEventArgs eventArgs)
        {
            INotifyCollectionChanged oldValue = eventArgs.OldValue as INotifyCollectionChanged;

            if (oldValue != null)
            {
                this.useCollectionEvents = false;
                oldValue.CollectionChanged -= this.OnCollectionChanged;
            }

            oldValue = eventArgs.NewValue as INotifyCollectionChanged;

            if (oldValue != null)
            {
                this.useCollectionEvents = true;
                oldValue.CollectionChanged += this.OnCollectionChanged;
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!collectionChangedInvoked)
            {
                collectionChangedInvoked = true;
                var dispatcher = this.Dispatcher;
                dispatcher.BeginInvoke(new Action(this.RefreshItems));
            }
        }

        /// <summary>
        /// The flag is cleared first so that later changes can queue another refresh. The source's
        /// stamped shapes are then removed, and the whole source is read again with marking on.
        /// </summary>
        private void RefreshItems()
        {
            this.collectionChangedInvoked = false;
            this.ClearSourceItems();
            this.Read(this.Source, this.GeospatialPropertyName, true, null);
        }

        /// <summary>
        /// Without a Layer there is nowhere to put shapes, so the read is skipped.
        /// </summary>
        private void StartRead()
        {
            this.invoked = false;
            if (this.Layer != null)
            {
                this.Read();
            }
        }

        /// <summary>
        /// A null source or an empty property name returns silently, and no completion events are
        /// raised.
        /// </summary>
        private void Read(IEnumerable itemsSource, string geospatialPropertyName, bool markShapes, object userState)
        {
            if (itemsSource == null || string.IsNullOrEmpty(geospatialPropertyName))
            {
                return;
            }

            GeospatialDataParser parser = new GeospatialDataParser(itemsSource, geospatialPropertyName, this.ExtendedPropertySet, this.CoordinateConverter);
            parser.PointTemplate = this.PointTemplate;
            parser.MarkShapes = markShapes;
            parser.ReadData();
            this.CompleteReading(parser, userState);
        }

        private void ClearSourceItems()
        {
            if (this.Layer != null && this.Source != null)
            {
                // Matches the hash code GeospatialDataParser stamped from the same collection
                // object, so only shapes read from this Source are removed.
                int sourceHash = this.Source.GetHashCode();
                var linqCast = this.Layer.Items.Cast<object>();
                var shapes = linqCast.Where(shape => this.ItemFromSource(shape, sourceHash));

                // The matches are copied out first, because removing from Layer.Items while the
                // lazy Where query is still enumerating it would change the collection during
                // enumeration.
                var list = new Collection<object>();

                foreach (var item in shapes)
                {
                    list.Add(item);
                }

                foreach (var item in list)
                {
                    this.Layer.Items.Remove(item);
                }
            }
        }

        /// <summary>
        /// Shapes with no extended data or no stamped hash never match, so shapes from other
        /// sources stay in the layer.
        /// </summary>
        private bool ItemFromSource(object shape, int sourceHash)
        {
            IExtendedData extendedShape = shape as IExtendedData;
            if (extendedShape != null && extendedShape.ExtendedData != null)
            {
                object hashValue = extendedShape.ExtendedData.GetValue(GeospatialDataParser.SourceHashName);
                return hashValue != null && (int)hashValue == sourceHash;
            }

            return false;
        }

        /// <summary>
        /// On success the preview event sees the shape list before the shapes are added to the
        /// layer. On error the preview gets a null list and nothing is added. ReadCompleted is
        /// raised in both cases.
        /// </summary>
        private void CompleteReading(GeospatialDataParser parser, object userState)
        {
            Exception error = parser.Error;
            if (error == null)
            {
                var shapesList = parser.ShapeList;
                PreviewReadShapesCompletedEventArgs e = new PreviewReadShapesCompletedEventArgs(error, shapesList);
                e.UserState = userState;

                this.OnPreviewReadCompleted(e);

                this.AddItemsToLayer(error, shapesList);
            }
            else
            {
                PreviewReadShapesCompletedEventArgs e = new PreviewReadShapesCompletedEventArgs(error, null);
                e.UserState = userState;

                this.OnPreviewReadCompleted(e);
            }

            ReadShapesCompletedEventArgs eventArgs = new ReadShapesCompletedEventArgs(error);

            eventArgs.UserState = userState;
            this.OnReadCompleted(eventArgs);
        }
    }
}
