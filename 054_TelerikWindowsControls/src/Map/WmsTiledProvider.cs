/*
 * Map provider that exposes the WMS request parameters as dependency properties and keeps one
 * WmsTileSource in step with them. Each parameter change runs OnParametersChanged. Once BaseUri
 * and Layers are both non-empty, it either creates a 256x256 source or copies the current values
 * into the first existing source. Version is coerced to one of the supported WMS versions. Clone
 * copies the four parameters, so the clone builds its own tile source through the same callbacks
 * instead of sharing this one.
 */
using System;
using System.Linq;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
	public class WmsTiledProvider : TiledProvider, ICloneable
	{
		/// <summary>
		/// The default is null, so a provider made with the parameterless constructor has no tile
		/// source until BaseUri is set.
		/// </summary>
		public static readonly DependencyProperty BaseUriProperty = DependencyProperty.Register("BaseUri", typeof(string), typeof(WmsTiledProvider), new PropertyMetadata(null, new PropertyChangedCallback(WmsTiledProvider.ParametersChanged)));

		public static readonly DependencyProperty LayersProperty = DependencyProperty.Register("Layers", typeof(string), typeof(WmsTiledProvider), new PropertyMetadata("Countries,Borders,Coastlines", new PropertyChangedCallback(WmsTiledProvider.ParametersChanged)));

		public static readonly DependencyProperty ProjectionProperty = DependencyProperty.Register("Projection", typeof(string), typeof(WmsTiledProvider), new PropertyMetadata("EPSG:4326", new PropertyChangedCallback(WmsTiledProvider.ParametersChanged)));
		/// <summary>
		/// The coercion runs before the change callback, so tile sources only ever see a supported
		/// version string.
		/// </summary>
		public static readonly DependencyProperty VersionProperty = DependencyProperty.Register("Version", typeof(string), typeof(WmsTiledProvider), new PropertyMetadata("1.3.0", new PropertyChangedCallback(WmsTiledProvider.ParametersChanged), new CoerceValueCallback(WmsTiledProvider.VersionCoerced)));
		/// <summary>
		/// Any other value, including null, is coerced to "1.3.0". The comparison is exact, so
		/// "1.3" or "1.3.0 " is replaced.
		/// </summary>
		private static readonly string[] SupportedVersions = new string[]
		{
			"1.3.0", 
			"1.1.1", 
			"1.1.0", 
			"1.0.7", 
			"1.0.0"
		};
		private MercatorProjection projection = new MercatorProjection();

		public string BaseUri
		{
			get
			{
				return (string)base.GetValue(WmsTiledProvider.BaseUriProperty);
			}
			set
			{
				base.SetValue(WmsTiledProvider.BaseUriProperty, value);
			}
		}

		public string Layers
		{
			get
			{
				return (string)base.GetValue(WmsTiledProvider.LayersProperty);
			}
			set
			{
				base.SetValue(WmsTiledProvider.LayersProperty, value);
			}
		}

		public string Projection
		{
			get
			{
				return (string)base.GetValue(WmsTiledProvider.ProjectionProperty);
			}
			set
			{
				base.SetValue(WmsTiledProvider.ProjectionProperty, value);
			}
		}

		public string Version
		{
			get
			{
				return (string)base.GetValue(WmsTiledProvider.VersionProperty);
			}
			set
			{
				base.SetValue(WmsTiledProvider.VersionProperty, value);
			}
		}

		public override ISpatialReference SpatialReference
		{
			get
			{
				return this.projection;
			}
		}

		public WmsTiledProvider()
		{

		}

		/// <summary>
		/// Because Layers already has a non-empty default, a non-empty baseUri here creates the
		/// tile source during construction.
		/// </summary>
		public WmsTiledProvider(string baseUri)
		{
			this.BaseUri = baseUri;
		}

		/// <summary>
		/// Setting BaseUri in the constructor already triggers source creation on the clone when
		/// valid. The later setters then update that source; a setter whose value equals the
		/// clone's current value does not fire the callback. The clone gets its own WmsTileSource
		/// rather than a copy of this provider's sources.
		/// </summary>
		public object Clone()
		{
			WmsTiledProvider wmsTiledProvider = new WmsTiledProvider(this.BaseUri);
			wmsTiledProvider.Layers = this.Layers;
			wmsTiledProvider.Projection = this.Projection;
			wmsTiledProvider.Version = this.Version;
			base.InheritParameters(wmsTiledProvider);
			return wmsTiledProvider;
		}

		private static void ParametersChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
		{
			WmsTiledProvider wmsTiledProvider = source as WmsTiledProvider;
			if (wmsTiledProvider != null)
			{
				wmsTiledProvider.OnParametersChanged();
			}
		}

		/// <summary>
		/// For example, "1.2.0" becomes "1.3.0", while "1.1.1" is kept.
		/// </summary>
		private static object VersionCoerced(DependencyObject source, object value)
		{
			string text = value as string;
			if (text != null)
			{
				if (!WmsTiledProvider.SupportedVersions.Contains(text))
				{
					text = "1.3.0";
				}
			}
			else
			{
				text = "1.3.0";
			}
			return text;
		}

		/// <summary>
		/// The source reads these values on each GetTile call, so the change takes effect on the
		/// next tile request without rebuilding the source.
		/// </summary>
		private void InitializeTileSource(WmsTileSource source)
		{
			source.BaseUri = this.BaseUri;
			source.Layers = this.Layers;
			source.Projection = this.Projection;
			source.Version = this.Version;
		}

		/// <summary>
		/// While BaseUri or Layers is empty, nothing changes and any existing source keeps its old
		/// values. With sources present, only the first key in enumeration order is updated, and
		/// only if it is a WmsTileSource. Otherwise a new 256x256 source is created, filled and
		/// added under its own UniqueId.
		/// </summary>
		private void OnParametersChanged()
		{
			if (this.ValidateParameters())
			{
				if (base.MapSources.Count > 0)
				{
					WmsTileSource source = base.MapSources[base.MapSources.Keys.FirstOrDefault<string>()] as WmsTileSource;
					if (source != null)
					{
						this.InitializeTileSource(source);
						return;
					}
				}
				else
				{
					WmsTileSource wmsTileSource = new WmsTileSource(this.BaseUri, 256, 256);
					this.InitializeTileSource(wmsTileSource);
					base.MapSources.Add(wmsTileSource.UniqueId, wmsTileSource);
				}
			}
		}

		/// <summary>
		/// Projection and Version are not checked, since they have defaults and Version is always
		/// coerced.
		/// </summary>
		private bool ValidateParameters()
		{
			return !string.IsNullOrEmpty(this.BaseUri) && !string.IsNullOrEmpty(this.Layers);
		}
	}
}
