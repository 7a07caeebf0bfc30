/*
 * Keeps the styles and style maps of a KML document and resolves a style URL to its style data.
 * Styles are stored under "#" plus their id. A StyleMap is reduced to the styleUrl of its normal
 * pair, and stylesMapping records the maps that point at each style URL. Both register methods
 * return the URLs that have just become resolvable, so styles and maps may arrive in either order.
 */
namespace Telerik.Windows.Controls.Map
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Xml.Linq;

    internal class KmlStyleDataManager
    {
        private Dictionary<string, KmlStyleData> styles = new Dictionary<string, KmlStyleData>();
        /// <summary>
        /// Maps each style map URL to the styleUrl of its normal pair.
        /// </summary>
        private Dictionary<string, string> stylesMap = new Dictionary<string, string>();
        /// <summary>
        /// The reverse of stylesMap: each style URL maps to every map URL that names it.
        /// </summary>
        private Dictionary<string, Collection<string>> stylesMapping = new Dictionary<string, Collection<string>>();

        /// <summary>
        /// Fills each sub-style that the inline style lacks from the shared style. For an inline
        /// style built by the KmlStyleData constructor and left unchanged, LineStyle and PolyStyle
        /// are never null, so only the balloon and icon styles can come from style.
        /// </summary>
        public static void MixStyles(KmlStyleData inlineStyle, KmlStyleData style)
        {
            if (inlineStyle != null && style != null)
            {
                inlineStyle.BalloonStyle = inlineStyle.BalloonStyle ?? style.BalloonStyle;
                inlineStyle.IconStyle = inlineStyle.IconStyle ?? style.IconStyle;
                inlineStyle.LineStyle = inlineStyle.LineStyle ?? style.LineStyle;
                inlineStyle.PolyStyle = inlineStyle.PolyStyle ?? style.PolyStyle;
            }
        }

        /// <summary>
        /// Follows one level of mapping; an unknown id, or a map whose normal style isn't
        /// registered yet, gives null.
        /// </summary>
        public KmlStyleData GetStyle(string styleId)
        {
            if (this.stylesMap.ContainsKey(styleId))
            {
                styleId = this.stylesMap[styleId];
            }

            if (this.styles.ContainsKey(styleId))
            {
                return this.styles[styleId];
            }

            return null;
        }

        /// <summary>
        /// A new id returns itself plus any maps already pointing at it, while replacing an
        /// existing id returns an empty collection. Example: if StyleMap m with normal styleUrl #s
        /// is registered first, registering Style s then returns "#s" and "#m".
        /// </summary>
        public Collection<string> RegisterStyle(XElement styleElement)
        {
            Collection<string> addedStyles = new Collection<string>();
            XAttribute attribute = styleElement.Attribute("id");
            if (attribute != null)
            {
                KmlStyleData style = new KmlStyleData(styleElement);
                string styleId = "#" + attribute.Value;
                if (this.styles.ContainsKey(styleId))
                {
                    this.styles[styleId] = style;
                }
                else
                {
                    this.styles.Add(styleId, style);
                    addedStyles.Add(styleId);
                    if (this.stylesMapping.ContainsKey(styleId))
                    {
                        foreach (var mapId in this.stylesMapping[styleId])
                        {
                            addedStyles.Add(mapId);
                        }
                    }
                }
            }

            return addedStyles;
        }

        public Collection<string> RegisterStyleMap(XElement styleMapElement)
        {
            Collection<string> addedStyles = new Collection<string>();
            XAttribute attribute = styleMapElement.Attribute("id");
            if (attribute != null)
            {
                string styleMapId = "#" + attribute.Value;
                // Pair is looked up in the StyleMap's own namespace, so any KML namespace version
                // matches.
                XName pairElementName = XName.Get("Pair", styleMapElement.Name.NamespaceName);
                IEnumerable<XElement> pairs = styleMapElement.Elements(pairElementName);
                foreach (XElement pair in pairs)
                {
                    this.AddStyles(addedStyles, styleMapId, pair);
                }
            }

            return addedStyles;
        }

        /// <summary>
        /// Only the pair whose key is normal is used. Its styleUrl text is stored as given, so it
        /// needs the leading # to match a registered style. A map id seen before only has its
        /// target replaced and is not reported.
        /// </summary>
        private void AddStyles(Collection<string> addedStyles, string styleMapId, XElement pair)
        {
            XName keyElementName = XName.Get("key", pair.Name.NamespaceName);
            XElement key = pair.Element(keyElementName);
            XName urlElementName = XName.Get("styleUrl", pair.Name.NamespaceName);
            XElement url = pair.Element(urlElementName);
            if (key != null && url != null && !string.IsNullOrEmpty(key.Value))
            {
                string keyValue = "#" + key.Value;
                if (keyValue == "#normal")
                {
                    string styleId = url.Value;
                    if (this.stylesMap.ContainsKey(styleMapId))
                    {
                        this.stylesMap[styleMapId] = styleId;
                    }
                    else
                    {
                        this.stylesMap.Add(styleMapId, styleId);

                        if (this.styles.ContainsKey(styleId))
                        {
                            addedStyles.Add(styleMapId);
                        }

                        if (!this.stylesMapping.ContainsKey(styleId))
                        {
                            this.stylesMapping.Add(styleId, new Collection<string>());
                        }

                        this.stylesMapping[styleId].Add(styleMapId);
                    }
                }
            }
        }
    }
}
