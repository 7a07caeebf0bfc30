/*
 * Reads KML from a given stream, an embedded resource or a web address, and turns each Placemark
 * into map shape data records on background threads. ReadAsync starts a synchronization thread,
 * then PrepareReading obtains a stream, and BeginReadStream queues ProcessKmlThread, which walks
 * the XML: schemas and styles are registered as they appear, and each Placemark's outer XML goes
 * to its own thread-pool work item. A work item parses geometry, attaches extended data and style,
 * then decrements a shared pending counter and signals an AutoResetEvent. Placemarks whose
 * styleUrl names a style not yet registered are parked under a lock and finished when that style
 * arrives. The synchronization thread wakes on each signal and completes loading once the walk has
 * ended and no placemark is pending.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Threading;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
namespace Telerik.Windows.Controls.Map
{
	internal class BackgroundKmlStreamReader : BackgroundMapShapeDataReader
	{
		/// <summary>
		/// Progress is split into two halves of 50: one for reading the stream and one for
		/// finishing the queued placemarks (see GetProgress).
		/// </summary>
		private const double ProgressStreamMax = 50.0;

		private const double ProgressRest = 50.0;

		/// <summary>
		/// Guards unstyledPlacemarks together with style registration and lookup, so a placemark
		/// cannot miss a style registered between its failed lookup and its parking.
		/// </summary>
		private readonly object unstyledPlacemarkSynchronizer = new object();

		/// <summary>
		/// Set when the XML walk ends or when no stream could be opened; SynchronizationThread
		/// needs it, plus a zero pending count, before completing.
		/// </summary>
		private bool kmlProcessorComplete;

		/// <summary>
		/// -1 means not captured yet; GetProgress stores the pending count here the first time the
		/// stream reads as fully consumed and uses it as the denominator for the second half.
		/// </summary>
		private int completePendingShapesCounter = -1;

		private BackgroundKmlReaderParameters parameters;

		/// <summary>
		/// Placemarks queued but not yet finished; the walker increments and each worker decrements
		/// it with Interlocked.
		/// </summary>
		private int pendingShapesCounter;

		private KmlExtendedPropertySetManager propertySetManager;

		/// <summary>
		/// Signalled by the walker at its end, by every placemark worker and on cancellation; each
		/// signal wakes SynchronizationThread once. Disposed in Complete.
		/// </summary>
		private AutoResetEvent synchronizationManager = new AutoResetEvent(false);

		/// <summary>
		/// Expected byte count, from Stream.Length for seekable streams or the reported content
		/// length otherwise; zero or below turns off stream-based progress.
		/// </summary>
		private int streamLength;

		/// <summary>
		/// Fraction of the stream consumed, 0 to 1; only updated for seekable streams.
		/// </summary>
		private double streamProgress;

		/// <summary>
		/// Placemarks waiting for a shared style, keyed by the styleUrl text they referenced.
		/// </summary>
		private Dictionary<string, Collection<UnstyledPlacemark>> unstyledPlacemarks = new Dictionary<string, Collection<UnstyledPlacemark>>();

		private KmlStyleDataManager styleManager;

		/// <summary>
		/// Set just before Complete so OnCancelled stops signalling once the loop has ended.
		/// </summary>
		private bool synchronizationComplete;

		/// <summary>
		/// The synchronization thread starts before reading so it is already waiting;
		/// PrepareReading may finish synchronously or later through a web response callback.
		/// </summary>
		public override void ReadAsync(BackgroundReaderBaseParameters backgroundParameters)
		{
			base.ReadAsync(backgroundParameters);
			this.parameters = (backgroundParameters as BackgroundKmlReaderParameters);
			BackgroundReaderHelper.StartBackgroundThread(new Action(this.SynchronizationThread));
			this.PrepareReading();
		}

		/// <summary>
		/// Returns 0 while the length is unknown. Example: with streamProgress 0.4 the result is
		/// 20; once the stream is consumed, progress moves from 50 to 100 as placemarks finish.
		/// </summary>
		protected override int GetProgress()
		{
			int result = 0;
			if (this.streamLength > 0)
			{
				if (this.streamProgress < 1.0)
				{
					result = (int)Math.Round(50.0 * this.streamProgress);
				}
				else
				{
					if (this.completePendingShapesCounter == -1)
					{
						this.completePendingShapesCounter = this.pendingShapesCounter;
					}
					if (this.completePendingShapesCounter > 0)
					{
						// Example: snapshot 40 pending, now 10 pending gives 50 + (50 - 12.5) =
						// 87.5, which Math.Round takes to 88; with 0 pending the result is 100.
						result = (int)Math.Round(50.0 + (50.0 - 50.0 * this.pendingShapesCounter / this.completePendingShapesCounter));
					}
					else
					{
						result = 100;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Wakes the synchronization thread so it re-checks its completion condition; any exception
		/// from the event, which may already be disposed, is swallowed.
		/// </summary>
		protected override void OnCancelled()
		{
			base.OnCancelled();
			if (!this.synchronizationComplete)
			{
				try
				{
					this.synchronizationManager.Set();
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Appends a figure with only a start point and no segments; locations must hold at least
		/// one item, which GetCoordinates ensures by returning null instead of an empty collection.
		/// </summary>
		private static void AddEmptyFigure(PathGeometryData geometry, LocationCollection locations)
		{
			PathFigureData pathFigureData = new PathFigureData();
			pathFigureData.StartPoint = locations[0];
			geometry.Figures.Add(pathFigureData);
		}

		/// <summary>
		/// For each hole, adds a figure tracing the ring and then an empty figure at its last
		/// point; a ring whose Points are null or empty gets figures with no start point.
		/// </summary>
		private static void AddInnerPolygons(PathGeometryData geometry, List<PolyLineSegmentData> innerPolygons)
		{
			foreach (PolyLineSegmentData item in innerPolygons)
			{
				PathFigureData pathFigureData = new PathFigureData();
				pathFigureData.BeginInit();
				if (item.Points != null && item.Points.Count > 0)
				{
					pathFigureData.StartPoint = item.Points[0];
				}
				pathFigureData.Segments.Add(item);
				pathFigureData.EndInit();
				geometry.Figures.Add(pathFigureData);
				pathFigureData = new PathFigureData();
				pathFigureData.BeginInit();
				if (item.Points != null && item.Points.Count > 0)
				{
					pathFigureData.StartPoint = item.Points[item.Points.Count - 1];
				}
				pathFigureData.EndInit();
				geometry.Figures.Add(pathFigureData);
			}
		}

		/// <summary>
		/// Outer ring and holes share one geometry with the EvenOdd fill rule, so the holes render
		/// as gaps in the filled outer shape.
		/// </summary>
		private static PathData CreatePath(LocationCollection locations, List<PolyLineSegmentData> innerPolygons)
		{
			PathGeometryData pathGeometryData = new PathGeometryData();
			pathGeometryData.BeginInit();
			pathGeometryData.FillRule = FillRule.EvenOdd;
			InitializePolyLineSegment(pathGeometryData, locations, false);
			AddInnerPolygons(pathGeometryData, innerPolygons);
			pathGeometryData.EndInit();
			return new PathData
			{
				Data = pathGeometryData
			};
		}

		/// <summary>
		/// Looks up the first child with this local name in the parent's own namespace, so
		/// documents with a default KML namespace still match; returns null when absent.
		/// </summary>
		private static XElement GetChildByName(XElement element, string name)
		{
			element = element.Element(XName.Get(name, element.Name.NamespaceName));
			return element;
		}

		/// <summary>
		/// Follows Polygon → outerBoundaryIs → LinearRing; null if either level is missing.
		/// </summary>
		private static XElement GetOuterLinearRing(XElement element)
		{
			XElement xElement = BackgroundKmlStreamReader.GetChildByName(element, "outerBoundaryIs");
			if (xElement != null)
			{
				xElement = BackgroundKmlStreamReader.GetChildByName(xElement, "LinearRing");
			}
			return xElement;
		}

		/// <summary>
		/// With unclosed true the figure is neither closed nor filled, which is how a LineString
		/// inside a merged MultiGeometry stays an open line.
		/// </summary>
		private static void InitializePolyLineSegment(PathGeometryData geometry, LocationCollection locations, bool unclosed = false)
		{
			PolyLineSegmentData polyLineSegmentData = new PolyLineSegmentData();
			polyLineSegmentData.Points = locations;
			PathFigureData pathFigureData = new PathFigureData();
			pathFigureData.BeginInit();
			pathFigureData.StartPoint = locations[0];
			if (unclosed)
			{
				pathFigureData.IsClosed = false;
				pathFigureData.IsFilled = false;
			}
			pathFigureData.Segments.Add(polyLineSegmentData);
			pathFigureData.EndInit();
			geometry.Figures.Add(pathFigureData);
		}

		/// <summary>
		/// True when the children hold more than one LineString or Polygon in total, or a nested
		/// MultiGeometry; Points do not count. Example: one Polygon and three Points gives false,
		/// two LineStrings gives true.
		/// </summary>
		private static bool IsProcessMultiGeometryRequired(XElement element)
		{
			int lineOrPolygonCount = 0;
			for (XNode childNode = element.FirstNode; childNode != null; childNode = childNode.NextNode)
			{
				XElement childElement = childNode as XElement;
				if (childElement != null && childElement.NodeType == XmlNodeType.Element)
				{
					string localName;
					if ((localName = childElement.Name.LocalName) != null)
					{
						switch (localName)
						{
						case "LineString":
						case "Polygon":
							lineOrPolygonCount++;
							if (lineOrPolygonCount > 1)
							{
								return true;
							}
							break;
						case "MultiGeometry":
							return true;
						}
					}
				}
			}
			return false;
		}

		private static Uri SetDefaultKmlFileExtension(Uri uri)
		{
			uri = BackgroundReaderHelper.SetDefaultExtension(uri, ".kml");
			return uri;
		}

		/// <summary>
		/// With no style, shapes are left unstyled, while points still receive their name as text.
		/// </summary>
		private static void SetItemsStyle(List<ExtendedDataProvider> parsedItems, XElement placemark, KmlStyleData style)
		{
			bool hasStyle = style != null;
			foreach (ExtendedDataProvider parsedItem in parsedItems)
			{
				MapShapeData mapShapeData = parsedItem as MapShapeData;
				if (mapShapeData != null)
				{
					if (hasStyle)
					{
						BackgroundKmlStreamReader.SetMapShapeDataStyle(mapShapeData, style);
					}
				}
				else
				{
					KmlPointData kmlPointData = parsedItem as KmlPointData;
					if (kmlPointData != null)
					{
						if (hasStyle)
						{
							BackgroundKmlStreamReader.SetKmlPointDataStyle(kmlPointData, placemark, style);
						}
						else
						{
							BackgroundKmlStreamReader.SetKmlPointDataText(kmlPointData);
						}
					}
				}
			}
		}

		/// <summary>
		/// The balloon is only set when the placemark has an ExtendedData element and the style
		/// defines a BalloonStyle.
		/// </summary>
		private static void SetKmlPointDataStyle(KmlPointData point, XElement placemark, KmlStyleData style)
		{
			if (style.IconStyle != null)
			{
				point.Icon = style.IconStyle.IconUrl;
				point.ImageScale = style.IconStyle.Scale;
				point.HotSpot = style.IconStyle.HotSpot;
			}
			BackgroundKmlStreamReader.SetKmlPointDataText(point);
			XElement extendedDataElement = BackgroundKmlStreamReader.GetChildByName(placemark, "ExtendedData");
			if (extendedDataElement != null && style.BalloonStyle != null)
			{
				point.BalloonStyle = style.BalloonStyle;
				point.BalloonData = extendedDataElement;
			}
		}

		/// <summary>
		/// Copies the extended value stored as "Placemark.Name" into the point's text, when
		/// present.
		/// </summary>
		private static void SetKmlPointDataText(KmlPointData point)
		{
			if (point.ExtendedData != null)
			{
				object value = point.ExtendedData.GetValue("Placemark.Name");
				if (value != null)
				{
					string text = (string)value;
					point.Text = text;
				}
			}
		}

		/// <summary>
		/// Paths and polygons take fill from PolyStyle and, when Outline is set, stroke from
		/// LineStyle; polylines take only stroke from LineStyle; other shapes are left unchanged.
		/// </summary>
		private static void SetMapShapeDataStyle(MapShapeData shape, KmlStyleData style)
		{
			if (shape is PathData || shape is PolygonData)
			{
				if (style.PolyStyle != null)
				{
					MapShapeDataFill mapShapeDataFill = new MapShapeDataFill();
					if (style.PolyStyle.Fill)
					{
						mapShapeDataFill.FillColor = style.PolyStyle.Color;
					}
					if (style.PolyStyle.Outline)
					{
						mapShapeDataFill.StrokeThickness = style.LineStyle.Width;
						mapShapeDataFill.StrokeColor = style.LineStyle.Color;
					}
					shape.SerializedShapeFill = mapShapeDataFill;
				}
			}
			else if (shape is PolylineData)
			{
				MapShapeDataFill polylineFill = new MapShapeDataFill();
				if (style.LineStyle != null)
				{
					polylineFill.StrokeThickness = style.LineStyle.Width;
					polylineFill.StrokeColor = style.LineStyle.Color;
					shape.SerializedShapeFill = polylineFill;
				}
			}
		}

		/// <summary>
		/// Stream length is narrowed to int. The walk runs on the thread pool, so this returns at
		/// once, including when called from a web response callback.
		/// </summary>
		private void BeginReadStream()
		{
			Stream streamSource = this.parameters.StreamSource;
			if (streamSource.CanSeek)
			{
				this.streamLength = (int)streamSource.Length;
			}
			else
			{
				this.streamLength = this.parameters.StreamSourceContentLength;
			}
			ThreadPool.QueueUserWorkItem(new WaitCallback(this.ProcessKmlThread));
		}

		/// <summary>
		/// ProcessKmlThread never runs on this path, so the walk is marked done here to let the
		/// synchronization loop finish.
		/// </summary>
		private void CancelKmlStream(Exception error)
		{
			this.kmlProcessorComplete = true;
			base.CancelAsync(error);
		}

		/// <summary>
		/// Runs on the synchronization thread once all work is done; 100 is reported only when no
		/// error was recorded.
		/// </summary>
		private void Complete()
		{
			this.synchronizationManager.Dispose();
			if (this.parameters.Error == null)
			{
				this.ReportProgress(100);
			}
			CompleteLoading();
		}

		/// <summary>
		/// CloseInput makes disposing the reader close the source stream. The property set manager
		/// is created here, before any placemark is queued, because workers use it.
		/// </summary>
		private XmlReader CreateXmlReader()
		{
			XmlReaderSettings settings = new XmlReaderSettings
			{
				CloseInput = true,
				IgnoreComments = true,
				IgnoreProcessingInstructions = true
			};
			this.propertySetManager = new KmlExtendedPropertySetManager(this.parameters.ExtendedPropertySet);
			XmlReader result = XmlReader.Create(this.parameters.StreamSource, settings);
			return result;
		}

		/// <summary>
		/// Returns null rather than an empty collection so callers skip the geometry; the optional
		/// converter runs on the parsed locations.
		/// </summary>
		private LocationCollection GetCoordinates(XElement element)
		{
			LocationCollection locationCollection = new LocationCollection();
			element = BackgroundKmlStreamReader.GetChildByName(element, "coordinates");
			if (element != null)
			{
				locationCollection = LocationCollection.Parse(element.Value, true);
				if (this.parameters.CoordinateConverter != null)
				{
					locationCollection = this.parameters.CoordinateConverter.ConvertBack(locationCollection);
				}
			}
			if (locationCollection.Count > 0)
			{
				return locationCollection;
			}
			return null;
		}

		/// <summary>
		/// Lookup and parking share the lock used for style registration, so a style added
		/// concurrently is either found here or later finds this placemark in the dictionary.
		/// Returns null when the placemark was parked.
		/// </summary>
		private KmlStyleData GetStyle(XElement styleUrl, List<ExtendedDataProvider> parsedItems, XElement placemark)
		{
			KmlStyleData result;
			string text = styleUrl.Value;
			lock (this.unstyledPlacemarkSynchronizer)
			{
				result = this.styleManager.GetStyle(text);
				if (result == null)
				{
					if (!this.unstyledPlacemarks.ContainsKey(text))
					{
						this.unstyledPlacemarks.Add(text, new Collection<UnstyledPlacemark>());
					}
					this.unstyledPlacemarks[text].Add(new UnstyledPlacemark(parsedItems, placemark));
				}
			}
			return result;
		}

		/// <summary>
		/// Collects every LinearRing under every innerBoundaryIs; a ring without coordinates yields
		/// a segment with null Points.
		/// </summary>
		private List<PolyLineSegmentData> GetInnerPolygons(XElement element)
		{
			List<PolyLineSegmentData> list = new List<PolyLineSegmentData>();
			XName name = XName.Get("innerBoundaryIs", element.Name.NamespaceName);
			IEnumerable<XElement> enumerable = element.Elements(name);
			using (IEnumerator<XElement> enumerator = enumerable.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					XElement current = enumerator.Current;
					name = XName.Get("LinearRing", element.Name.NamespaceName);
					IEnumerable<XElement> linearRings = current.Elements(name);
					using (IEnumerator<XElement> linearRingEnumerator = linearRings.GetEnumerator())
					{
						while (linearRingEnumerator.MoveNext())
						{
							XElement linearRing = linearRingEnumerator.Current;
							LocationCollection coordinates = this.GetCoordinates(linearRing);
							PolyLineSegmentData polyLineSegmentData = new PolyLineSegmentData();
							polyLineSegmentData.BeginInit();
							polyLineSegmentData.Points = coordinates;
							polyLineSegmentData.EndInit();
							list.Add(polyLineSegmentData);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// The resource address gets the default .kml extension; on failure reading is cancelled
		/// instead of started.
		/// </summary>
		private void GetStreamSourceFromResource()
		{
			Exception error;
			Uri uri = this.parameters.Source;
			uri = BackgroundKmlStreamReader.SetDefaultKmlFileExtension(uri);
			this.parameters.StreamSource = BackgroundReaderHelper.GetStreamFromResource(uri, out error);
			if (error == null)
			{
				this.BeginReadStream();
			}
			else
			{
				this.CancelKmlStream(error);
			}
		}

		/// <summary>
		/// Any error from ending the request is passed to ReadResponse, which cancels.
		/// </summary>
		private void OnOpenReadCompleted(IAsyncResult asyncResult)
		{
			WebRequest webRequest = asyncResult.AsyncState as WebRequest;
			if (webRequest != null)
			{
				WebResponse response = null;
				Exception error = null;
				try
				{
					response = webRequest.EndGetResponse(asyncResult);
				}
				catch (Exception ex)
				{
					error = ex;
				}
				this.ReadResponse(response, error);
			}
		}

		/// <summary>
		/// Errors creating the request go through the same ReadResponse path as response errors.
		/// The cache level comes from the reader parameters.
		/// </summary>
		private void OpenReadAsync(Uri uri)
		{
			WebRequest webRequest = null;
			try
			{
				webRequest = WebRequest.Create(uri);
			}
			catch (Exception ex)
			{
				this.ReadResponse(null, ex);
				return;
			}
			webRequest.CachePolicy = new RequestCachePolicy(this.parameters.RequestCacheLevel);
			webRequest.BeginGetResponse(new AsyncCallback(this.OnOpenReadCompleted), webRequest);
		}

		/// <summary>
		/// A supplied stream is read directly; otherwise the source address is treated as a
		/// resource or a web address.
		/// </summary>
		private void PrepareReading()
		{
			if (this.parameters.StreamSource == null)
			{
				if (BackgroundReaderHelper.IsResourceUri(this.parameters.Source))
				{
					this.GetStreamSourceFromResource();
				}
				else
				{
					this.ReadExternalResource();
				}
			}
			else
			{
				this.BeginReadStream();
			}
		}

		/// <summary>
		/// ReadOuterXml consumes the whole element and moves the reader past it, so the caller must
		/// not call Read again for these cases.
		/// </summary>
		private void ProcessElement(XmlReader reader, ref int recordNumber)
		{
			switch (reader.Name)
			{
			case "Schema":
				{
					string xml = reader.ReadOuterXml();
					XElement element = XElement.Parse(xml);
					this.propertySetManager.RegisterSchema(element);
					break;
				}
			case "Style":
				{
					string xml = reader.ReadOuterXml();
					XElement element = XElement.Parse(xml);
					lock (this.unstyledPlacemarkSynchronizer)
					{
						Collection<string> addedStyles = this.styleManager.RegisterStyle(element);
						this.ProcessUnstyledPlacemarks(addedStyles);
					}
					break;
				}
			case "StyleMap":
				{
					string xml = reader.ReadOuterXml();
					XElement element = XElement.Parse(xml);
					lock (this.unstyledPlacemarkSynchronizer)
					{
						Collection<string> addedStyles = this.styleManager.RegisterStyleMap(element);
						this.ProcessUnstyledPlacemarks(addedStyles);
					}
					break;
				}
			case "Placemark":
				{
					string xml = reader.ReadOuterXml();
					// The counter rises before the work item is queued, so it cannot reach zero
					// while this placemark is still waiting to run.
					Interlocked.Increment(ref this.pendingShapesCounter);
					// Record numbers follow document order and are fixed here, so workers
					// finishing out of order keep their numbering.
					ThreadPool.QueueUserWorkItem(this.ProcessPlacemark, new object[2]
					{
						recordNumber++,
						xml
					});
					break;
				}
			default:
				// Reading steps into an element's children, so placemarks and styles nested in
				// containers are still reached.
				reader.Read();
				break;
			}
		}

		/// <summary>
		/// Elements with other names are ignored.
		/// </summary>
		private void ProcessGeometryElement(List<ExtendedDataProvider> parsedItems, XElement element)
		{
			switch (element.Name.LocalName)
			{
			case "Point":
				this.ProcessPoint(parsedItems, element);
				break;
			case "LineString":
				this.ProcessLineString(parsedItems, element);
				break;
			case "LinearRing":
				this.ProcessLinearRing(parsedItems, element);
				break;
			case "Polygon":
				this.ProcessPolygon(parsedItems, element);
				break;
			case "MultiGeometry":
				this.ProcessMultiGeometry(parsedItems, element);
				break;
			}
		}

		/// <summary>
		/// The style manager is created before any placemark is queued, because workers read from
		/// it.
		/// </summary>
		private void ProcessKmlThread(object state)
		{
			this.styleManager = new KmlStyleDataManager();
			XmlReader reader;
			using (reader = this.CreateXmlReader())
			{
				try
				{
					int recordNumber = 0;
					// Cancellation stops the walk between nodes; placemarks already queued still
					// run and decrement the counter.
					while (!base.CancellationPending && !reader.EOF)
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							this.ProcessElement(reader, ref recordNumber);
						}
						else
						{
							reader.Read();
						}
						// Progress is only tracked for seekable streams, since Position needs
						// them.
						if (this.streamLength > 0 && this.parameters.StreamSource.CanSeek)
						{
							this.streamProgress = this.parameters.StreamSource.Position / (double)this.streamLength;
						}
					}
				}
				catch (Exception error)
				{
					// A parse error cancels the whole read; the flag and signal below still run.
					base.CancelAsync(error);
				}
			}
			// Set after the reader is disposed; the signal lets the synchronization thread see
			// that the walk is over.
			this.kmlProcessorComplete = true;
			this.synchronizationManager.Set();
		}

		private void ProcessLinearRingSegment(PathGeometryData geometry, XElement element)
		{
			this.ProcessLineStringSegment(geometry, element, false);
		}

		private void ProcessLineString(List<ExtendedDataProvider> parsedItems, XElement element)
		{
			LocationCollection coordinates = this.GetCoordinates(element);
			if (coordinates != null)
			{
				PolylineData item = BackgroundReaderHelper.CreatePolyline(coordinates);
				parsedItems.Add(item);
			}
		}

		private void ProcessLineStringSegment(PathGeometryData geometry, XElement element)
		{
			this.ProcessLineStringSegment(geometry, element, true);
		}

		/// <summary>
		/// lineString true leaves the figure open and unfilled; a LinearRing passes false and stays
		/// closed. An empty figure at the first point follows.
		/// </summary>
		private void ProcessLineStringSegment(PathGeometryData geometry, XElement element, bool lineString)
		{
			LocationCollection coordinates = this.GetCoordinates(element);
			if (coordinates != null)
			{
				BackgroundKmlStreamReader.InitializePolyLineSegment(geometry, coordinates, lineString);
				BackgroundKmlStreamReader.AddEmptyFigure(geometry, coordinates);
			}
		}

		/// <summary>
		/// A single LineString or Polygon, possibly with Points, becomes separate items; more
		/// complex groups are merged into one path.
		/// </summary>
		private void ProcessMultiGeometry(List<ExtendedDataProvider> parsedItems, XElement element)
		{
			if (BackgroundKmlStreamReader.IsProcessMultiGeometryRequired(element))
			{
				PathGeometryData pathGeometryData = new PathGeometryData();
				this.ProcessMultiGeometry(parsedItems, element, pathGeometryData);
			}
			else
			{
				IEnumerable<XElement> enumerable = element.Elements();
				foreach (XElement item in enumerable)
				{
					this.ProcessGeometryElement(parsedItems, item);
				}
			}
		}

		/// <summary>
		/// The path is inserted at the index where this traversal started, so it comes before any
		/// points added meanwhile; it is only added when at least one figure was produced.
		/// </summary>
		private void ProcessMultiGeometry(List<ExtendedDataProvider> parsedItems, XElement element, PathGeometryData geometry)
		{
			int count = parsedItems.Count;
			geometry.BeginInit();
			geometry.FillRule = FillRule.EvenOdd;
			this.ProcessMultiGeometryFigures(parsedItems, geometry, element);
			geometry.EndInit();
			if (geometry.Figures.Count > 0)
			{
				PathData path = new PathData();
				path.BeginInit();
				path.Data = geometry;
				path.EndInit();
				parsedItems.Insert(count, path);
			}
		}

		/// <summary>
		/// Points inside a merged MultiGeometry still become separate items, and nested
		/// MultiGeometry children are flattened into the same geometry.
		/// </summary>
		private void ProcessMultiGeometryFigure(List<ExtendedDataProvider> parsedItems, PathGeometryData geometry, XElement element)
		{
			switch (element.Name.LocalName)
			{
			case "Point":
				this.ProcessPoint(parsedItems, element);
				break;
			case "LinearRing":
				this.ProcessLinearRingSegment(geometry, element);
				break;
			case "LineString":
				this.ProcessLineStringSegment(geometry, element);
				break;
			case "Polygon":
				this.ProcessPolygonSegments(geometry, element);
				break;
			case "MultiGeometry":
				this.ProcessMultiGeometryFigures(parsedItems, geometry, element);
				break;
			}
		}

		private void ProcessMultiGeometryFigures(List<ExtendedDataProvider> parsedItems, PathGeometryData geometry, XElement element)
		{
			IEnumerable<XElement> enumerable = element.Elements();
			foreach (XElement item in enumerable)
			{
				this.ProcessMultiGeometryFigure(parsedItems, geometry, item);
			}
		}

		/// <summary>
		/// Decrement and signal run even when cancelled or given empty text, so the pending count
		/// always returns to zero.
		/// </summary>
		private void ProcessPlacemark(object state)
		{
			if (!base.CancellationPending)
			{
				object[] placemarkState = (object[])state;
				int recordNumber = (int)placemarkState[0];
				string text = (string)placemarkState[1];
				if (!string.IsNullOrEmpty(text))
				{
					XElement placemark = XElement.Parse(text);
					this.ProcessPlacemarkElement(placemark, recordNumber);
				}
			}
			// The decrement comes before Set, so the synchronization thread can see zero and
			// dispose the event before this Set runs; that case is swallowed.
			Interlocked.Decrement(ref this.pendingShapesCounter);
			try
			{
				this.synchronizationManager.Set();
			}
			catch (ObjectDisposedException)
			{
			}
		}

		/// <summary>
		/// Name, description and ExtendedData children fold into one ExtendedData; every other
		/// child is tried as geometry.
		/// </summary>
		private void ProcessPlacemarkElement(XElement placemark, int recordNumber)
		{
			List<ExtendedDataProvider> list = new List<ExtendedDataProvider>();
			ExtendedData extendedData = null;
			IEnumerable<XElement> enumerable = placemark.Elements();
			bool isStyleApplied;
			foreach (XElement item in enumerable)
			{
				string localName;
				if ((localName = item.Name.LocalName) != null)
				{
					switch (localName)
					{
					case "ExtendedData":
						extendedData = this.propertySetManager.CreateExtendedData(item, extendedData);
						continue;
					case "name":
						extendedData = this.propertySetManager.SetPlacemarkName(item.Value, extendedData);
						continue;
					case "description":
						extendedData = this.propertySetManager.SetPlacemarkDescription(item.Value, extendedData);
						continue;
					}
				}
				this.ProcessGeometryElement(list, item);
			}
			BackgroundReaderHelper.SetExtendedData(list, extendedData);
			{
				isStyleApplied = this.SetStyle(list, placemark);
				// The record is added whether or not its style is known; ShapeComplete runs now
				// only if the style resolved, otherwise when the style later arrives.
				this.AddShapeDataRecord(recordNumber, list);
				if (!isStyleApplied)
				{
					return;
				}
				this.ShapeComplete(list);
			}
		}

		/// <summary>
		/// Only the first coordinate of a Point is used.
		/// </summary>
		private void ProcessPoint(List<ExtendedDataProvider> parsedItems, XElement element)
		{
			LocationCollection coordinates = this.GetCoordinates(element);
			if (coordinates != null)
			{
				PointData item = BackgroundReaderHelper.CreateKmlPoint(coordinates[0]);
				parsedItems.Add(item);
			}
		}

		/// <summary>
		/// An outer ring with holes becomes a PathData; without holes it becomes a plain polygon.
		/// </summary>
		private void ProcessPolygon(List<ExtendedDataProvider> parsedItems, XElement element)
		{
			XElement outerLinearRing = BackgroundKmlStreamReader.GetOuterLinearRing(element);
			if (outerLinearRing != null)
			{
				LocationCollection coordinates = this.GetCoordinates(outerLinearRing);
				if (coordinates != null)
				{
					List<PolyLineSegmentData> innerPolygons = this.GetInnerPolygons(element);
					if (innerPolygons.Count > 0)
					{
						PathData item = BackgroundKmlStreamReader.CreatePath(coordinates, innerPolygons);
						parsedItems.Add(item);
					}
					else
					{
						MapShapeData polygon = BackgroundReaderHelper.CreatePolygon(new Collection<LocationCollection>
						{
							coordinates
						});
						parsedItems.Add(polygon);
					}
				}
			}
		}

		private void ProcessLinearRing(List<ExtendedDataProvider> parsedItems, XElement element)
		{
			LocationCollection coordinates = this.GetCoordinates(element);
			if (coordinates != null)
			{
				MapShapeData item = BackgroundReaderHelper.CreatePolygon(new Collection<LocationCollection>
				{
					coordinates
				});
				parsedItems.Add(item);
			}
		}

		/// <summary>
		/// Adds the closed outer ring, then its holes, then an empty figure at the outer ring's
		/// first point.
		/// </summary>
		private void ProcessPolygonSegments(PathGeometryData geometry, XElement element)
		{
			XElement outerLinearRing = BackgroundKmlStreamReader.GetOuterLinearRing(element);
			if (outerLinearRing != null)
			{
				LocationCollection coordinates = this.GetCoordinates(outerLinearRing);
				if (coordinates != null)
				{
					BackgroundKmlStreamReader.InitializePolyLineSegment(geometry, coordinates);
					List<PolyLineSegmentData> innerPolygons = this.GetInnerPolygons(element);
					if (innerPolygons.Count > 0)
					{
						BackgroundKmlStreamReader.AddInnerPolygons(geometry, innerPolygons);
					}
					BackgroundKmlStreamReader.AddEmptyFigure(geometry, coordinates);
				}
			}
		}

		/// <summary>
		/// Called under unstyledPlacemarkSynchronizer; the nested lock taken in GetStyle is
		/// re-entrant. Each parked placemark is styled and completed, then its key is removed.
		/// </summary>
		private void ProcessUnstyledPlacemarks(Collection<string> addedStyles)
		{
			foreach (string addedStyle in addedStyles)
			{
				if (this.unstyledPlacemarks.ContainsKey(addedStyle))
				{
					foreach (UnstyledPlacemark item in this.unstyledPlacemarks[addedStyle])
					{
						this.SetStyle(item.ParsedItems, item.Placemark);
						this.ShapeComplete(item.ParsedItems);
					}
					this.unstyledPlacemarks.Remove(addedStyle);
				}
			}
		}

		/// <summary>
		/// A relative source is resolved against the base address, and the resolved address is
		/// written back into the parameters.
		/// </summary>
		private void ReadExternalResource()
		{
			Uri baseAddress = this.parameters.Source;
			baseAddress = BackgroundReaderHelper.CompleteUri(baseAddress, this.parameters.BaseAddress);
			baseAddress = BackgroundKmlStreamReader.SetDefaultKmlFileExtension(baseAddress);
			this.parameters.Source = baseAddress;
			this.OpenReadAsync(baseAddress);
		}

		/// <summary>
		/// The content length is narrowed to int; an unknown length gives a non-positive value,
		/// which turns off stream progress.
		/// </summary>
		private void ReadResponse(WebResponse response, Exception error)
		{
			Stream stream = null;
			if (error == null)
			{
				stream = response.GetResponseStream();
			}
			if (error == null)
			{
				this.parameters.StreamSource = stream;
				this.parameters.StreamSourceContentLength = (int)response.ContentLength;
				this.BeginReadStream();
			}
			else
			{
				this.CancelKmlStream(error);
			}
		}

		/// <summary>
		/// A styleUrl that cannot be resolved yet returns false, with the placemark already parked
		/// by GetStyle. An inline Style is mixed with the shared one and takes its place; with
		/// neither, null is passed on.
		/// </summary>
		private bool SetStyle(List<ExtendedDataProvider> parsedItems, XElement placemark)
		{
			KmlStyleData kmlStyleData = null;
			KmlStyleData style = null;
			XElement inlineStyleElement = BackgroundKmlStreamReader.GetChildByName(placemark, "Style");
			if (inlineStyleElement != null)
			{
				style = new KmlStyleData(inlineStyleElement);
			}
			XElement styleUrlElement = BackgroundKmlStreamReader.GetChildByName(placemark, "styleUrl");
			if (styleUrlElement != null)
			{
				kmlStyleData = this.GetStyle(styleUrlElement, parsedItems, placemark);
			}
			if (styleUrlElement != null && kmlStyleData == null)
			{
				return false;
			}
			if (style != null)
			{
				KmlStyleDataManager.MixStyles(style, kmlStyleData);
				kmlStyleData = style;
			}
			BackgroundKmlStreamReader.SetItemsStyle(parsedItems, placemark, kmlStyleData);
			return true;
		}

		/// <summary>
		/// The loop only ends when the walk is complete and the pending count is zero; each state
		/// change is followed by a signal, so the final state is seen on some wake.
		/// </summary>
		private void SynchronizationThread()
		{
			this.ReportProgress(0);
			bool allWorkDone = false;
			while (!allWorkDone)
			{
				WaitHandle.WaitAll(new WaitHandle[1]
				{
					this.synchronizationManager
				});
				allWorkDone = (this.kmlProcessorComplete && this.pendingShapesCounter == 0);
				if (!allWorkDone)
				{
					this.ReportProgress(-1);
				}
			}
			this.synchronizationComplete = true;
			this.Complete();
		}

		/// <summary>
		/// Keeps a placemark's parsed items and its source element so styling can be applied once
		/// its style is registered.
		/// </summary>
		private class UnstyledPlacemark
		{
			public UnstyledPlacemark(List<ExtendedDataProvider> parsedItems, XElement placemark)
			{
				this.ParsedItems = parsedItems;
				this.Placemark = placemark;
			}

			public List<ExtendedDataProvider> ParsedItems
			{
				get;
				private set;
			}

			public XElement Placemark
			{
				get;
				private set;
			}
		}
	}
}
