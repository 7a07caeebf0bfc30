/*
 * Assigns fills to map shapes so that shapes whose geographic bounds intersect tend to get
 * different entries from ShapeFillCollection, with a matching highlight fill when highlights are
 * given. Prepare must run first: it numbers the shapes by hash code and builds a boolean adjacency
 * matrix from bounds intersection. Colorize then runs ColoriseGraph, which starts every shape with
 * the full list of fill indices and narrows those lists by propagation and forced choices, then
 * applies the first remaining index of each list. A change to either fill collection rebuilds a
 * private highlight list sized to match the shape fills.
 */
namespace Telerik.Windows.Controls.Map
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Markup;

    /// <summary>
    /// Lets XAML place child fill elements directly into ShapeFillCollection.
    /// </summary>
    [ContentPropertyAttribute("ShapeFillCollection")]
    public class GraphColoriser : DependencyObject, IMapShapeColorizer
    {

        #region Dependency properties stuff

        public static readonly DependencyProperty ShapeFillCollectionProperty;
        public static readonly DependencyProperty HighlightFillCollectionProperty;

        public static readonly DependencyProperty ExtendedPropertyNameProperty = DependencyProperty.Register(
             "ExtendedPropertyName",
             typeof(string),
             typeof(GraphColoriser),

              new PropertyMetadata(string.Empty));

        /// <summary>
        /// Both collection properties are read-only. Their keys are kept so the class itself can
        /// set the values, and the public DependencyProperty fields are taken from those keys after
        /// registration.
        /// </summary>
        static GraphColoriser()
        {
            ShapeFillCollectionPropertyKey =
                DependencyPropertyExtensions.RegisterReadOnly(
                "ShapeFillCollection",
                typeof(MapShapeFillCollection),
                typeof(GraphColoriser),
                new PropertyMetadata(new MapShapeFillCollection()));

            HighlightFillCollectionPropertyKey =
                DependencyPropertyExtensions.RegisterReadOnly(
                "HighlightFillCollection",
                typeof(MapShapeFillCollection),
                typeof(GraphColoriser),
                new PropertyMetadata(new MapShapeFillCollection()));

            ShapeFillCollectionProperty = ShapeFillCollectionPropertyKey.DependencyProperty;
            HighlightFillCollectionProperty = HighlightFillCollectionPropertyKey.DependencyProperty;

        }

        public event System.EventHandler<ShapeColorizerEventArgs> PrepareCompleted;

        private static readonly DependencyPropertyKey ShapeFillCollectionPropertyKey;
        private static readonly DependencyPropertyKey HighlightFillCollectionPropertyKey;


        #endregion Dependency properties stuff

        #region Non-DependencyProperties

        // Hash of the shape to its index
        private Dictionary<int, int> hashToIndexDictionary;

        // Dictionary that represents one color with number (not hash)
        private Dictionary<int, List<int>> indexToColorDictionary;

        // Array that represents the shapes of the graph
        private bool[,] graph;

        // The collection of highlight brushes whitch represent the hightlight brush set
        private MapShapeFillCollection highlightCollection;

        public event System.EventHandler UpdateLegend;

        /// <summary>
        /// Each instance gets its own pair of collections through the private keys, because the
        /// metadata default is one collection instance that every coloriser would otherwise share.
        /// </summary>
        public GraphColoriser()
        {
            this.highlightCollection = new MapShapeFillCollection();
            this.SetValue(GraphColoriser.ShapeFillCollectionPropertyKey, new MapShapeFillCollection());
            this.SetValue(GraphColoriser.HighlightFillCollectionPropertyKey, new MapShapeFillCollection());

            // Both collections feed the same handler, since the highlight mirror depends on the
            // counts of both.
            this.ShapeFillCollection.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(FillCollectionChanged);
            this.HighlightFillCollection.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(FillCollectionChanged);
        }

        #endregion Non-DependencyProperties

        #region Properties

        public string ExtendedPropertyName
        {
            get { return (string)this.GetValue(ExtendedPropertyNameProperty); }
            set { this.SetValue(ExtendedPropertyNameProperty, value); }
        }

        /// <summary>
        /// Cleared at the start of Prepare and set only after the graph is built and
        /// PrepareCompleted has been raised, so handlers of that event still see false.
        /// </summary>
        public bool IsPrepared { get; set; }

        public MapShapeFillCollection ShapeFillCollection
        {
            get { return (MapShapeFillCollection)this.GetValue(ShapeFillCollectionProperty); }
        }

        public MapShapeFillCollection HighlightFillCollection
        {
            get { return (MapShapeFillCollection)this.GetValue(HighlightFillCollectionProperty); }
        }

        public bool ResetOnItemsChanged { get; set; }

        public ColorizerUsageMode UsageMode
        {
            get { return ColorizerUsageMode.ResetOnItemsChanged; }
        }

        #endregion Properties

        #region IMapShapeColorizer implementation

        public void Colorize(System.Collections.Generic.IEnumerable<object> shapes)
        {
            // With no shape fills there is nothing to pick from, and the shapes are left
            // untouched.
            if (this.ShapeFillCollection.Count != 0)
            {
                // Prepare the list of the shapes

                ObservableCollection<IGeoSizeProvider> shapesCollection = new ObservableCollection<IGeoSizeProvider>();
                // Only shapes that expose geographic bounds are kept, matching the filter Prepare
                // uses when it numbers the shapes.
                foreach (object shape in shapes)
                {
                    IGeoSizeProvider sp = shape as IGeoSizeProvider;
                    if (sp != null)
                    {
                        shapesCollection.Add(sp);
                    }
                }

                // Candidate lists are rebuilt from scratch on every call, using the current
                // ShapeFillCollection and the graph from the last Prepare.
                this.ColoriseGraph();

                // Set brashes for the shapes
                foreach (object shape in shapesCollection)
                {

                    IColorable shp = shape as IColorable;
                    if (shp != null)
                    {
                        // A shape's hash code maps to its node index, and the node index maps to
                        // its candidate list; the first remaining candidate is the fill index. A
                        // shape that the last Prepare did not see has no hash entry, so Prepare
                        // must have been given the same shapes.
                        shp.ShapeFill = this.ShapeFillCollection[this.indexToColorDictionary[this.hashToIndexDictionary[shape.GetHashCode()]].FirstOrDefault()];

                        // FillCollectionChanged keeps the highlight mirror at the shape fill
                        // count, so the same fill index is valid in it.
                        if (this.highlightCollection.Count != 0)
                        {
                            shp.HighlightFill = this.highlightCollection[this.indexToColorDictionary[this.hashToIndexDictionary[shape.GetHashCode()]].FirstOrDefault()];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the hash-to-index map and the adjacency matrix. Shapes with an equal hash code
        /// share one index and so one colour.
        /// </summary>
        public void Prepare(IEnumerable<object> shapes)
        {
            this.IsPrepared = false;
            bool isOK = true;

            // A new map is made on every call so that hashes from an earlier shape set do not
            // linger; SetGraphConnections fills it.
            this.hashToIndexDictionary = new Dictionary<int, int>();

            // Prepare the list of the shapes
            ObservableCollection<IGeoSizeProvider> shapesCollection = new ObservableCollection<IGeoSizeProvider>();
            foreach (object shape in shapes)
            {
                IGeoSizeProvider sp = shape as IGeoSizeProvider;
                if (sp != null)
                {
                    shapesCollection.Add(sp);
                }
            }

            // Setting graph connections
            if (isOK)
            {
                this.SetGraphConnections(shapesCollection);
                // PrepareCompleted receives the original, unfiltered shapes sequence.
                this.OnPrepareCompleted(new ShapeColorizerEventArgs(shapes));
                this.IsPrepared = true;
            }

        }

        public void SetColor(IExtendedData item)
        {
        }

        protected virtual void OnPrepareCompleted(ShapeColorizerEventArgs args)
        {
            if (this.PrepareCompleted != null)
            {
                this.PrepareCompleted(this, args);
            }
        }

        /// <summary>
        /// Raised with null event data, so handlers cannot rely on e.
        /// </summary>
        protected virtual void OnUpdateLegend()
        {
            if (this.UpdateLegend != null)
            {
                this.UpdateLegend(this, null);
            }
        }

        // Get the shapes that are close to the shape in globalGroup
        private static IEnumerable<IGeoSizeProvider> GetSurroundingShapes(IGeoSizeProvider shape, IEnumerable<IGeoSizeProvider> globalGroup)
        {
            // The result includes the shape itself whenever its bounds intersect themselves;
            // GetNeighbours later ignores that diagonal entry.
            return globalGroup.Where(sh => sh.GeoBounds.Intersect(shape.GeoBounds));
        }

        // Change the color of the shape by index
        private void ColoriseGraph()
        {
            // Prepearing the list of colors for each node
            this.indexToColorDictionary = new Dictionary<int, List<int>>();
            this.indexToColorDictionary.Clear();
            // The keys here are hash codes. Each one is turned into its node index, which becomes
            // the key of the candidate list, so indexToColorDictionary is keyed by node index.
            foreach (int index in this.hashToIndexDictionary.Keys)
            {
                // Candidates are fill positions, so with fills F0, F1 and F2 every node starts
                // with [0, 1, 2]. IndexOf returns the first match, so a fill listed twice yields
                // its first position twice.
                var initializeEnumerable = from fill in this.ShapeFillCollection
                                           select this.ShapeFillCollection.IndexOf(fill);
                List<int> currentColorStack = new List<int>(initializeEnumerable);
                this.indexToColorDictionary.Add(this.hashToIndexDictionary[index], currentColorStack);
            }

            // Colorising graph
            List<int> indexsSingleCounted = new List<int>();
            // Remembers the node trimmed in the last forced step so that the next forced step
            // picks a different node; -1 excludes nothing.
            int colorLastIndex = -1;

            // Example, with keys enumerated as 0, 1, 2: three mutually touching shapes A, B and C
            // with fills [0, 1, 2] have no single lists. Forced steps trim A to [1, 2], then B to
            // [1, 2], then A to [2]. A then propagates 2, leaving B [1] and C [0, 1]. B propagates
            // 1, leaving C [0], so the result is A = 2, B = 1, C = 0.
            while (!this.IsColorised(this.indexToColorDictionary))
            {
                
                var selectedKeys = from sel in this.indexToColorDictionary 
                                   where (sel.Value.Count == 1) && !indexsSingleCounted.Contains(sel.Key) 
                                   select sel.Key;
                // The keys are copied before they are marked as counted, because the query is
                // lazy: evaluated again after marking, it would return nothing.
                var selCollection = new List<int>(selectedKeys);
                
                foreach (int i in selectedKeys)
                {
                    indexsSingleCounted.Add(i);
                }

                // Remove the color of the neibother
                if (selCollection.Count != 0)
                {
                    // Remove the color
                    foreach (int index in selCollection)
                    {
                        // A newly fixed node removes its single fill from every neighbour that
                        // still has a choice. Neighbours already down to one candidate are left as
                        // they are.
                        foreach (int neigh in this.GetNeighbours(index))
                        {
                            if (this.indexToColorDictionary[neigh].Count != 1
                                && this.indexToColorDictionary[neigh].Contains(this.indexToColorDictionary[index].FirstOrDefault()) && neigh != index)
                            {
                                this.indexToColorDictionary[neigh].Remove(this.indexToColorDictionary[index].FirstOrDefault());
                            }
                        }
                    }
                }
                else
                {
                    // Getting the shape not colorized in the rigth step - that has the highest number of neighbours
                    int neighboursMax = 0;
                    // With nothing new to propagate, a choice is forced on the node that still has
                    // several candidates and the most neighbours. Ties keep the first node found,
                    // and the node trimmed last time is skipped.
                    int indexMax = 0;

                    foreach (int index in this.indexToColorDictionary.Keys)
                    {
                        if ((this.GetNeighbours(index).Count > neighboursMax) && (this.indexToColorDictionary[index].Count > 1) && index != colorLastIndex)
                        {
                            neighboursMax = this.GetNeighbours(index).Count;
                            indexMax = index;
                        }
                    }

                    // No eligible node with several candidates has a neighbour, so the loop stops.
                    // Such nodes keep several candidates, and Colorize takes the first one.
                    if (neighboursMax == 0)
                    {
                        break;
                    }

                    List<int> currentColors = this.indexToColorDictionary[indexMax];
                    // The node was chosen only with more than one candidate, so removing the first
                    // leaves at least one. No list becomes empty here.
                    currentColors.RemoveAt(0);
                    colorLastIndex = indexMax;
                }
            }

        }

        /// <summary>
        /// IsNeighbourOfSameColor can return true only for a node that itself has exactly one
        /// candidate, so the second test never rescues a node whose count is not one. The result is
        /// true exactly when every list holds a single candidate.
        /// </summary>
        private bool IsColorised(Dictionary<int, List<int>> dict)
        {
            foreach (int index in dict.Keys)
            {
                if (dict[index].Count != 1 && this.IsNeighbourOfSameColor(index) == false)
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsNeighbourOfSameColor(int i)
        {
            List<int> neighbours = this.GetNeighbours(i);
            foreach (int neig in neighbours)
            {
                // Compares fixed single fills only; nodes that still have several candidates never
                // count as clashing.
                if (this.indexToColorDictionary[neig].Count == 1 && this.indexToColorDictionary[i].Count == 1 && this.indexToColorDictionary[neig].FirstOrDefault() == this.indexToColorDictionary[i].FirstOrDefault())
                {
                    return true;
                }
            }

            return false;
        }

        private List<int> GetNeighbours(int i)
        {
            List<int> li = new List<int>();
            // Reads row i of the adjacency matrix and skips the diagonal, where a shape may be
            // linked to itself. Example: row [true, true, false, true] for i = 0 gives [1, 3].
            for (int j = 0; j < this.graph.GetLength(1); j++)
            {
                if (this.graph[i, j] && i != j)
                {
                    li.Add(j);
                }
            }

            return li;
        }

        private void PrepareHashToIndexDictionary(ObservableCollection<IGeoSizeProvider> shapesCollection)
        {
            int counter = 0;
            foreach (IGeoSizeProvider shape in shapesCollection)
            {
                // Nodes are numbered from 0 in enumeration order. Assigning through the indexer
                // lets a repeated hash code overwrite its earlier position instead of throwing.
                this.hashToIndexDictionary[shape.GetHashCode()] = counter;
                counter++;
            }
        }

        private void SetGraphConnections(ObservableCollection<IGeoSizeProvider> shapesCollection)
        {
            // Setting connectivity for shapes
            if (shapesCollection != null)
            {
                PrepareHashToIndexDictionary(shapesCollection);

                // Preparing array of the graph
                graph = new bool[shapesCollection.Count, shapesCollection.Count];

                // Prepare graph that represents the shapes connectivity
                foreach (var it in shapesCollection)
                {
                    foreach (var sit in GetSurroundingShapes(it, shapesCollection))
                    {
                        // Only the outer shape's row is set here. The mirrored entry is set when
                        // the loop reaches the other shape, provided its intersection test agrees.
                        graph[this.hashToIndexDictionary[it.GetHashCode()], this.hashToIndexDictionary[sit.GetHashCode()]] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds highlightCollection so it has exactly as many entries as ShapeFillCollection,
        /// letting Colorize use one fill index for both. Nothing happens while
        /// HighlightFillCollection is empty.
        /// </summary>
        private void FillCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.highlightCollection != null && this.HighlightFillCollection.Count != 0)
            {
                // Copy all
                this.highlightCollection.Clear();
                foreach (MapShapeFill msf in this.HighlightFillCollection)
                {
                    this.highlightCollection.Add(msf);
                }

                // Extend if lees
                if (this.HighlightFillCollection.Count <= this.ShapeFillCollection.Count)
                {
                    // Shorter highlight lists are repeated cyclically. With highlights H0 and H1
                    // and five shape fills, positions 2 to 4 copy entries 0, 1 and 0, giving H0,
                    // H1, H0, H1, H0.
                    int tempCounter = this.HighlightFillCollection.Count;
                    for (int i = tempCounter; i < this.ShapeFillCollection.Count; i++)
                    {
                        this.highlightCollection.Add(this.highlightCollection[i - tempCounter]);
                    }
                }
                else
                {
                    // Longer lists are trimmed from the end, so four highlights and two shape
                    // fills keep only the first two.
                    for (int i = this.HighlightFillCollection.Count - 1; i >= this.ShapeFillCollection.Count; i--)
                    {
                        this.highlightCollection.RemoveAt(i);
                    }
                }
            }
        }

        #endregion IMapShapeColorizer implementation

    }
}
