/*
 * Map provider whose tile sources are built from URL format strings and projected with Mercator.
 * Assigning SourceFormat queues a dispatcher callback. That callback adds a source for the format,
 * or reuses an existing one, keyed by the sanitized format, and makes it current. AddTileSource
 * can also be called directly; the first source added becomes current automatically. Clone copies
 * every source, the current selection and the inherited parameters into a new provider.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Telerik.Windows.Controls.Map
{
	public class OsmBasedMapProvider : TiledProvider, ICloneable
	{
		/// <summary>
		/// Read only when the queued SourceFormat handler runs, not at the moment the format is
		/// set. A value assigned in the same dispatcher turn therefore still applies.
		/// </summary>
		public static readonly DependencyProperty MaxSourceZoomLevelProperty = DependencyProperty.Register("MaxSourceZoomLevel", typeof(int), typeof(OsmBasedMapProvider), new PropertyMetadata(18));

		public static readonly DependencyProperty SourceFormatProperty = DependencyProperty.Register("SourceFormat", typeof(string), typeof(OsmBasedMapProvider), new PropertyMetadata(new PropertyChangedCallback(OsmBasedMapProvider.SourceFormatChanged)));

		private MercatorProjection projection = new MercatorProjection();

		public int MaxSourceZoomLevel
		{
			get
			{
				return (int)base.GetValue(OsmBasedMapProvider.MaxSourceZoomLevelProperty);
			}
			set
			{
				base.SetValue(OsmBasedMapProvider.MaxSourceZoomLevelProperty, value);
			}
		}

		public string SourceFormat
		{
			get
			{
				return (string)base.GetValue(OsmBasedMapProvider.SourceFormatProperty);
			}
			set
			{
				base.SetValue(OsmBasedMapProvider.SourceFormatProperty, value);
			}
		}

		public override ISpatialReference SpatialReference
		{
			get
			{
				return this.projection;
			}
		}

		public OsmBasedMapProvider()
		{

		}

		public OsmBasedMapSource AddTileSource(string format, int maxZoomLevel = 18)
		{
			OsmBasedMapSource osmBasedMapSource = null;
			if (!string.IsNullOrEmpty(format))
			{
				string id = OsmBasedMapSource.GetId(format);
				if (!base.MapSources.ContainsKey(id))
				{
					osmBasedMapSource = OsmBasedMapSource.CreateInstance(format, maxZoomLevel);
					base.MapSources.Add(id, osmBasedMapSource);
				}
				else
				{
					osmBasedMapSource = (base.MapSources[id] as OsmBasedMapSource);
				}
			}
			// Automatic selection happens only when this is the sole source, whether it was just
			// created or reused.
			if (osmBasedMapSource != null && base.MapSources.Count == 1)
			{
				this.SetMapSource(osmBasedMapSource.UniqueId);
			}
			return osmBasedMapSource;
		}

		public object Clone()
		{
			OsmBasedMapProvider osmBasedMapProvider = new OsmBasedMapProvider();
			// Each value is cast to OsmBasedMapSource by the foreach, so every entry must be of
			// that type.
			foreach (OsmBasedMapSource current in base.MapSources.Values)
			{
				osmBasedMapProvider.MapSources.Add(current.UniqueId, current.Clone());
			}
			// Runs after the sources are copied, so the clone already holds a source under the
			// current id.
			base.InheritCurrentSource(osmBasedMapProvider);
			base.InheritParameters(osmBasedMapProvider);
			return osmBasedMapProvider;
		}

		public override void SetMapSourceToClone(MapProviderBase clone, string uniqueId)
		{
			OsmBasedMapProvider osmBasedMapProvider = clone as OsmBasedMapProvider;
			// Copies the source only when the clone lacks that id and this provider has it; the
			// base call then does the selection.
			if (osmBasedMapProvider != null && !osmBasedMapProvider.MapSources.ContainsKey(uniqueId) && base.MapSources.ContainsKey(uniqueId))
			{
				osmBasedMapProvider.MapSources.Add(uniqueId, (base.MapSources[uniqueId] as OsmBasedMapSource).Clone());
			}
			base.SetMapSourceToClone(clone, uniqueId);
		}

		private static void SourceFormatChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
		{
			OsmBasedMapProvider osmBasedMapProvider = source as OsmBasedMapProvider;
			if (osmBasedMapProvider != null)
			{
				osmBasedMapProvider.OnUriFormatChanged((string)eventArgs.NewValue);
			}
		}

		private void OnUriFormatChanged(string format)
		{
			// Deferred through the dispatcher, so the property callback returns before any source
			// is added. SetMapSource here selects the source even when other sources already
			// exist.
			base.Dispatcher.BeginInvoke(new Action(delegate
			{
				OsmBasedMapSource osmBasedMapSource = this.AddTileSource(format, this.MaxSourceZoomLevel);
				if (osmBasedMapSource != null)
				{
					this.SetMapSource(osmBasedMapSource.UniqueId);
				}
			}), new object[0]);
		}
	}
}
