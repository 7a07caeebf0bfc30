using System.Collections.Specialized;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Implements an <see cref="AsyncReaderBase"/> via which a layer can populate itself with map shapes 
    /// using an <see cref="System.Data.IDataReader"/>, a binary object which comes from a data reader, or another collection.
    /// </summary>
    public class AsyncSqlGeospatialDataReader : AsyncReaderBase
    {
        /// <summary>
        /// Defines the <see cref="GeospatialPropertyName"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty GeospatialPropertyNameProperty = DependencyProperty.Register(
           "GeospatialPropertyName", typeof(string), typeof(AsyncSqlGeospatialDataReader), new PropertyMetadata(string.Empty, AsyncReaderBase.ReaderPropertyChanged));

        /// <summary>
        /// Defines the <see cref="Source"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(IEnumerable), typeof(AsyncSqlGeospatialDataReader),
            new PropertyMetadata(null, AsyncReaderBase.ReaderPropertyChanged));

        /// <summary>
        /// Set when a refresh has been queued on the dispatcher and cleared when it runs, so a
        /// burst of collection change notifications causes only one clear-and-reread.
        /// </summary>
        private bool collectionChangedInvoked = false;

        /// <summary>
        /// True only while Source implements INotifyCollectionChanged; it also decides whether
        /// shapes are tagged with the source hash code so they can be found and removed later.
        /// </summary>
        private bool useCollectionEvents;

        /// <summary>
        /// Gets or sets the <see cref="String"/> or <see cref="Byte"/> array geospatial property name. Represents the geospatial property name, which should be used in 
        /// order to determine what features will be parsed.
        /// The default value is string.Empty.
        /// </summary>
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

        /// <summary>
        /// Gets or sets the IEnumerable source. Represents the source, which the parser will use to create features from.
        /// Usually this would be IDataReader or byte array, but it can be whatever collection.
        /// The default value is null.
        /// </summary>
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

        /// <summary>
        /// See base.
        /// </summary>
        public override int ReadAsync()
        {
            return this.ReadAsync(null);
        }

        /// <summary>
        /// See base.
        /// </summary>
        public override int ReadAsync(object userState)
        {
            // The property values are copied into the parameters on the calling thread so the
            // background reader never has to touch dependency properties.
            var readerParams = new BackgroundSqlGeospatialDataReaderParameters
            {
                GeospatialPropertyName = this.GeospatialPropertyName,
                Source = this.Source,
                MarkShapes = this.useCollectionEvents,
                UserState = userState
            };

            this.SetBaseParameters(readerParams);
            return this.ReadAsyncBegin(readerParams);
        }

        /// <summary>
        /// See base.
        /// </summary>
        protected override void OnReaderPropertyChanged(DependencyPropertyChangedEventArgs eventArgs)
        {
            base.OnReaderPropertyChanged(eventArgs);
            // Only a Source change needs handlers moved; GeospatialPropertyName changes go through
            // the base handling alone.
            if (eventArgs.Property == AsyncSqlGeospatialDataReader.SourceProperty)
            {
                this.AttachEvents(eventArgs);
            }
        }

        /// <summary>
        /// A shape belongs to the source when its "System.SourceHashCode" value equals the hash
        /// code of the current Source; shapes without extended data or without that value never
        /// match.
        /// </summary>
        private static bool ItemFromSource(object shape, int sourceHash)
        {
            var extendedData = shape as IExtendedData;
            if (extendedData != null && extendedData.ExtendedData != null)
            {
                var value = extendedData.ExtendedData.GetValue("System.SourceHashCode");
                return value != null && (int)value == sourceHash;
            }

            return false;
        }

        private void AddReader(BackgroundReaderBaseParameters parameters)
        {
            var reader = new BackgroundSqlGeospatialDataReader();
            parameters.BackgroundReader = reader;
            this.RegisterBackgroundReader(parameters);
        }

        private void AttachEvents(DependencyPropertyChangedEventArgs eventArgs)
        {
            // The old collection is detached first, so when both values are observable the flag
            // ends up true for the new one.
            var oldCollection = eventArgs.OldValue as INotifyCollectionChanged;
            if (oldCollection != null)
            {
                this.useCollectionEvents = false;
                oldCollection.CollectionChanged -= this.OnCollectionChanged;
            }

            var newCollection = eventArgs.NewValue as INotifyCollectionChanged;
            if (newCollection != null)
            {
                this.useCollectionEvents = true;
                newCollection.CollectionChanged += this.OnCollectionChanged;
            }
        }

        /// <summary>
        /// Removes only the shapes tagged with the current Source hash code. Shapes from another
        /// source, or read while the source was not observable, are left in the layer.
        /// </summary>
        private void ClearSourceItems()
        {
            if (this.Layer != null && this.Source != null)
            {
                var sourceHash = this.Source.GetHashCode();
                var items = from shape in this.Layer.Items.Cast<object>()
                            where ItemFromSource(shape, sourceHash)
                            select shape;

                // The matches are copied into a separate list before removal, because the query is
                // lazy and removing items from Layer.Items while enumerating it would invalidate
                // the enumeration.
                var itemsToRemove = new Collection<object>();
                foreach (var item in items)
                {
                    itemsToRemove.Add(item);
                }

                foreach (var itemToRemove in itemsToRemove)
                {
                    this.Layer.Items.Remove(itemToRemove);
                }
            }
        }

        /// <summary>
        /// Change notifications can come in bursts; the refresh is posted to the dispatcher once
        /// and runs after the current change handling has finished.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!this.collectionChangedInvoked)
            {
                this.collectionChangedInvoked = true;
                this.Dispatcher.BeginInvoke(this.RefreshItems);
            }
        }

        private int ReadAsyncBegin(BackgroundSqlGeospatialDataReaderParameters parameters)
        {
            // Returns -1 without starting a reader when there is no source or no property name, so
            // callers must treat -1 as "nothing started".
            if (parameters.Source == null || string.IsNullOrEmpty(parameters.GeospatialPropertyName))
            {
                return -1;
            }
            
            this.AddReader(parameters);
            parameters.BackgroundReader.ReadAsync(parameters);
            return parameters.ReaderId;
        }

        private void RefreshItems()
        {
            // The flag is reset before clearing and rereading, so a change raised during the
            // reread queues a new refresh instead of being lost.
            this.collectionChangedInvoked = false;
            this.ClearSourceItems();
            this.ReadAsync();
        }
    }
}
