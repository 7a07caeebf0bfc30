using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Map
{
	/// <summary>
	/// Base class for all map measure shapes.
	/// </summary>
	public abstract class MapBaseControl : Control, ILayer
	{
		/// <summary>
		/// Identifies the MapControl dependency property.
		/// </summary>
		public static readonly DependencyProperty MapControlProperty =
			DependencyProperty.Register("MapControl", typeof(RadMap), typeof(MapBaseControl),
			new PropertyMetadata(MapControlChanged)
			);

		/// <summary>
		/// Gets or sets the map control.
		/// </summary>
		/// <value>The map control.</value>
		public RadMap MapControl
		{
			get
			{
				return (RadMap)this.GetValue(MapBaseControl.MapControlProperty);
			}
			set
			{
				this.SetValue(MapBaseControl.MapControlProperty, value);
			}
		}

		/// <summary>
		/// Multis the scale image_ motion finished.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		public  virtual void MultiscaleImage_MotionFinished(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Multis the scale image_ viewport changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		public virtual void MultiscaleImage_ViewportChanged(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The template may be applied after MapControl is set; this passes the map again so
			// the template parts get updated, with null as old so no handler is removed.
			if (this.MapControl != null)
			{
				this.OnMapInitialize(null, this.MapControl);
			}
		}

		/// <summary>
		/// Called when the MapControl property changed.
		/// </summary>
		/// <param name="source">Dependency object container.</param>
		/// <param name="eventArgs">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void MapControlChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
		{
			// The property is registered on this type only, so source is always a MapBaseControl
			// here.
			MapBaseControl shape = source as MapBaseControl;
			RadMap oldMapControl = eventArgs.OldValue as RadMap;
			RadMap newMapControl = eventArgs.NewValue as RadMap;

			// Called for every change, including when the map is cleared (new is null), so
			// subclasses can drop old handlers.
			shape.OnMapInitialize(oldMapControl, newMapControl);
		}

		/// <summary>
		/// Called when MapControl is changed.
		/// </summary>
		/// <param name="oldMapControl">The old map control.</param>
		/// <param name="newMapControl">The new map control.</param>
		protected abstract void OnMapInitialize(RadMap oldMapControl, RadMap newMapControl);
	}
}
