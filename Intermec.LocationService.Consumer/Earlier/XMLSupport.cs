/*
 * Reads and writes lists of geofence regions as KML or GeoRSS-Simple XML. ImportGeoFences opens
 * the file and scans for the first kml or rss element, then hands the same reader to the matching
 * parser, which continues from that point. Each parser tracks nesting with a recorded element
 * depth and open-flags, turns coordinate text into PointLatLong values through ParseKMLPolygonData
 * or ParseGeoRSSPolygonData, and builds GeoPolygon or GeoCircle objects whose property setters
 * validate the values. The export methods write into an XmlTextWriter owned by the caller and
 * report how many regions they wrote through a ref count. Some malformed content only stores a
 * code in hr.hResult and parsing goes on, while a bad path, an unreadable file, malformed XML
 * during format detection or any writer failure becomes a LocationServicesException.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Intermec.LocationService.Consumer;

namespace Intermec.LocationService.Consumer
{
    /// <summary>
    /// Every method is static, and the tag constants are shared by importers and exporters, so
    /// renaming one changes both directions and keeps exported files readable by the importers.
    /// </summary>
    internal class XMLSupport
    {
        ///////////////////////////////////////////////////////////////////////////////////////
        // for Keyhole (KML) file format
        ///////////////////////////////////////////////////////////////////////////////////////
        private const string TAG_KML = "kml";
        private const string TAG_KML_DOC = "Document";
        private const string TAG_KML_STYLE = "Style";
        private const string ATTRIB_KML_ID = "id";
        private const string TAG_KML_LINESTYLE = "LineStyle";
        private const string TAG_KML_WIDTH = "width";
        private const string TAG_KML_POLYSTYLE = "PolyStyle";
        private const string TAG_KML_COLOR = "color";
        private const string TAG_KML_PLACEMARK = "Placemark";
        private const string TAG_KML_NAME = "name";
        private const string TAG_KML_STYLEURL = "styleUrl";
        private const string TAG_KML_POLYGON = "Polygon";
        private const string TAG_KML_TESSELLATE = "tessellate";
        private const string TAG_KML_OUTBOUND = "outerBoundaryIs";
        private const string TAG_KML_LINEARRING = "LinearRing";
        private const string TAG_KML_COORDINATES = "coordinates";
        
        ///////////////////////////////////////////////////////////////////////////////////////
        // for GeoRSS-simple file format
        ///////////////////////////////////////////////////////////////////////////////////////
        private const string TAG_RSS = "rss";
        private const string TAG_RSS_CHANNEL = "channel";
        private const string TAG_RSS_ITEM = "item";
        private const string TAG_RSS_GUID = "guid";
        private const string TAG_RSS_TITLE = "title";
        private const string TAG_RSS_DESC= "description";
        private const string TAG_RSS_PUBDATE = "pubDate";
        // to be used in export function.
        private const string TEXT_RSS_DESC = "Regions exported from Location Services Resource Kit.";
        private const string TAG_GEORSS_POLYGON = "georss:polygon";
        private const string TAG_GEORSS_CIRCLE = "georss:circle";
        // Standards of RFC2822
        private const string GEORSS_TIMESTAMP_FORMAT = "ddd, d MMM yyyy HH:mm:ss G\\MT";

        ///////////////////////////////////////////////////////////////////////////////////////
        static internal List<GeoRegion> ImportGeoFences(string aFilePath)
        {
            // The public GeoFences.Import overloads pass the path straight through, so this is
            // their argument check, made before any file is touched.
            if ((aFilePath == null) || (aFilePath.Length == 0))
            {
                throw new LocationServicesException((int)HRESULTS.E_IMPORT_FILEPATH_ERROR, "Null or empty file path");
            }
            
            // Stays null unless a kml or rss element is found; GeoFences.Import accepts a null
            // list and adds nothing (with Replace the collection is left empty).
            List<GeoRegion> retVal = null;
            int importType = 0;
            XmlTextReader xtrReader = null;
            
            try
            {
                // Any failure while constructing the reader becomes a LocationServicesException
                // with E_IMPORT_FILEPATH_ERROR and the underlying message.
                xtrReader = new XmlTextReader(aFilePath);
            }
            catch (Exception aEx)
            {
                throw new LocationServicesException((int)HRESULTS.E_IMPORT_FILEPATH_ERROR, aEx.Message);
            }
            
            try
            {
                // Whitespace-only nodes are skipped, so the parsers' single Read after a start tag
                // lands on the Text node or on the end tag rather than on formatting whitespace.
                xtrReader.WhitespaceHandling = WhitespaceHandling.None;  // ignore whitespaces
                xtrReader.XmlResolver = null;  // do not resolve external entities
                
                try
                {
                    // Scans element by element; the first element named kml or rss anywhere in the
                    // stream decides the format, and the break leaves the reader on it so the
                    // chosen parser resumes right after it.
                    while (xtrReader.Read())
                    {
                        if (xtrReader.NodeType == XmlNodeType.Element)
                        {
                            if (xtrReader.Name == TAG_KML)
                            {
                                importType = 1;
                                break;
                            }

                            if (xtrReader.Name == TAG_RSS)
                            {
                                importType = 2;
                                break;
                            }
                        }
                    }
                }
                catch (XmlException aEx)
                {
                    // Only an XmlException raised during this detection scan is wrapped here; XML
                    // errors, FormatException from number parsing and LocationServicesException
                    // from point or region validation inside the format parsers propagate
                    // unchanged after the finally closes the reader.
                    throw new LocationServicesException((int)HRESULTS.E_INVALIDXMLDOCUMENT, aEx.Message);
                }
                
                if (importType== 1)
                {
                    // KML format
                    retVal = ImportGeoFencesKML(ref xtrReader);
                }
                else if (importType == 2)
                {
                    // GeoRSS format
                    retVal = ImportGeoFencesGeoRSS_Simple(ref xtrReader);
                }
                else
                {
                    // With no recognised element, the code goes into hr.hResult and null is
                    // returned instead of throwing.
                    hr.hResult = (int)HRESULTS.E_UNKNOWN_XMLFORMAT;
                }
            }
            finally
            {
                // Runs on every path, including exceptions from the parsers, so the reader is
                // closed once parsing stops.
                xtrReader.Close();
            }
            
            return retVal;
        }
        
        /// <summary>
        /// Handles one Placemark at a time. Relative to the depth recorded at the Placemark, name
        /// and Polygon are expected at +1, outerBoundaryIs at +2, LinearRing at +3 and coordinates
        /// at +4, each honoured only while its parent's flag is set. A polygon is emitted when its
        /// Polygon end tag is read.
        /// </summary>
        static internal List<GeoRegion> ImportGeoFencesKML(ref XmlTextReader xtrReader)
        {
            // Only a placeholder; it is overwritten at the first Placemark start tag, and every
            // depth test is guarded by a flag that is set there first.
            int placemarkDepth = 2;
            bool bPlacemarkOpen = false;
            bool bPolygonOpen = false;
            bool bOuterBoundaryOpen = false;
            bool bLinearRingOpen = false;
            // Temporary holders of values within a Placemark.
            string regionName = null;
            List<PointLatLong> vertices = null;
            List<GeoRegion> polygonList = new List<GeoRegion>();

            while (xtrReader.Read())
            {
                if (xtrReader.NodeType == XmlNodeType.Element)
                {
                    // Doc(1) / Placemark(2) / {Polygon(3) | name(3)}
                    if ((!bPlacemarkOpen) && (xtrReader.Name == TAG_KML_PLACEMARK))
                    {
                        // Nested Placemark tags are ignored while one is open. Example: under kml
                        // and Document the Placemark has depth 2, so its name must be at depth 3
                        // and coordinates at depth 6.
                        bPlacemarkOpen = true;
                        placemarkDepth = xtrReader.Depth;
                    }
                    else if (bPlacemarkOpen && (xtrReader.Depth == (placemarkDepth + 1)))
                    {
                        if (xtrReader.Name == TAG_KML_NAME)
                        {
                            // Reads the content node, leaving the loop at end of input; only a
                            // Text node is taken, so an empty name element leaves regionName as it
                            // was.
                            if (!xtrReader.Read())
                                break;
                            if (xtrReader.NodeType == XmlNodeType.Text)
                            {
                                regionName = xtrReader.Value;
                            }
                        }
                        else if ((!bPolygonOpen) && (xtrReader.Name == TAG_KML_POLYGON))
                        {
                            // The flag is cleared at the Polygon end tag, so a second Polygon in
                            // the same Placemark is picked up after the first one closes.
                            bPolygonOpen = true;
                        }
                        // else: ignore other tags within a placemark tag
                    }
                    else if (bPolygonOpen && (xtrReader.Depth == (placemarkDepth + 2)))
                    {
                        // Only outerBoundaryIs is matched; any other boundary element at this
                        // depth is skipped along with its coordinates.
                        if ((!bOuterBoundaryOpen) && (xtrReader.Name == TAG_KML_OUTBOUND))
                        {
                            bOuterBoundaryOpen = true;
                        }
                    }
                    // {Polygon(3) / outerBoundaryIs(4) / LinearRing(5) / coordinates(6)
                    else if (bOuterBoundaryOpen && (xtrReader.Depth == (placemarkDepth + 3)))
                    {
                        if ((!bLinearRingOpen) && (xtrReader.Name == TAG_KML_LINEARRING))
                        {
                            bLinearRingOpen = true;
                        }
                    }
                    // Placemark(2)/Polygon(3)/outerBoundaryIs(4)/LinearRing(5)/{coordinates(6)}
                    else if (bLinearRingOpen && (xtrReader.Depth == (placemarkDepth + 4)))
                    {
                        // All other tags can be safely ignored
                        if (xtrReader.Name == TAG_KML_COORDINATES)
                        {
                            if (!xtrReader.Read())
                                break;
                            if (xtrReader.NodeType == XmlNodeType.Text)
                            {
                                // Trim drops surrounding whitespace before splitting; a later
                                // coordinates element in the same Polygon replaces the earlier
                                // vertex list.
                                vertices = ParseKMLPolygonData(xtrReader.Value.Trim());
                            }
                        }
                    }
                }
                // Read End Element
                else if (xtrReader.NodeType == XmlNodeType.EndElement)
                {
                    // Placemark end
                    if (bPlacemarkOpen && (xtrReader.Name == TAG_KML_PLACEMARK))
                    {
                        // Only this flag is reset here; regionName and vertices are cleared when a
                        // Polygon closes.
                        bPlacemarkOpen = false;
                    }
                    else if (bPolygonOpen && (xtrReader.Name == TAG_KML_POLYGON))
                    {
                        // Close tags within a polygon
                        bPolygonOpen = false;

                        // A null name makes the GeoPolygon RegionID setter throw
                        // LocationServicesException; null vertices or fewer than 3 distinct ones
                        // leave Vertexes null with a code in hr.hResult, and the region is still
                        // added but is later skipped by both exporters.
                        polygonList.Add(new GeoPolygon(regionName, vertices));
                        regionName = null;
                        vertices = null;
                    }
                    else if (bLinearRingOpen && (xtrReader.Name == TAG_KML_LINEARRING))
                    {
                        // LinearRing and outerBoundaryIs close on their own end tags, so the next
                        // Polygon starts with every flag cleared.
                        bLinearRingOpen = false;
                    }
                    else if (bOuterBoundaryOpen && (xtrReader.Name == TAG_KML_OUTBOUND))
                    {
                        bOuterBoundaryOpen = false;
                    }
                }
            }

            // An empty list, never null, when the document holds no complete Polygon.
            return polygonList;
        }

        /// <summary>
        /// Parses KML coordinate text: whitespace-separated tuples, each comma-separated as
        /// longitude, latitude and an optional third value that is ignored. Example: "10.5,20.25,0
        /// 11,21" gives PointLatLong(20.25, 10.5) and PointLatLong(21, 11). A closing tuple that
        /// repeats the first is kept, which GeoPolygon.IsValidPolygon accepts because it counts
        /// distinct points.
        /// </summary>
        static internal List<PointLatLong> ParseKMLPolygonData(string sData)
        {
            Char[] DELIM_FOR_LONG_LAT = {','};

            int i;
            double dLat = 0.0;
            double dLong = 0.0;
            string[] strVertexes;
            string[] strPair;
            List<PointLatLong> retList = new List<PointLatLong>(); 
            
            if ((sData != null) && (sData.Length > 0))
            {
                // Split(null) splits on any whitespace, so runs of spaces or line breaks give
                // empty tokens that the length test skips.
                strVertexes = sData.Split(null);
                if (strVertexes == null)
                {
                    hr.hResult = (int)HRESULTS.E_INVALIDXMLDOCUMENT;
                }
                
                for(i=0; i<strVertexes.Length; i++)
                {
                    if (strVertexes[i].Length > 0)
                    {
                        strPair = strVertexes[i].Split(DELIM_FOR_LONG_LAT);
                        if (strPair != null)
                        {
                            int j = 0;
                            // j counts only non-empty fields, so a stray comma as in "10.5,,20.25"
                            // still yields longitude 10.5 and latitude 20.25.
                            for(int k=0; k<strPair.Length; k++)
                            {
                                if (strPair[k].Length > 0)
                                {
                                    switch(j)
                                    {
                                        // Invariant culture keeps '.' as the decimal separator
                                        // whatever the device locale; a non-numeric field throws
                                        // FormatException, which nothing here catches.
                                        case 0:
                                            //  First value is longitude
                                            dLong = System.Convert.ToDouble(strPair[k], CultureInfo.InvariantCulture);
                                            break;
                                        case 1:
                                            // Second value is latitude 
                                            dLat = System.Convert.ToDouble(strPair[k], CultureInfo.InvariantCulture);
                                            break;
                                        default:
                                            break;
                                    }
                                    j++;
                                }
                            }               

                            // add in or ignore
                            if (j > 1)
                            {
                                // There's latitude(dLat) and longitude(dLong)
                                retList.Add(new PointLatLong(dLat, dLong));
                            }
                            else
                            {
                                // A tuple with a single value such as "7" adds no point; the code
                                // goes into hr.hResult and parsing goes on with the next tuple. A
                                // complete pair outside ±90 latitude or ±180 longitude makes the
                                // PointLatLong constructor throw instead.
                                hr.hResult = (int)HRESULTS.E_INVALIDXMLDOCUMENT;
                            }
                        }
                    }
                }
            }
            else
            {
                // Null or empty text returns an empty list, which the GeoPolygon Vertexes setter
                // then rejects.
                hr.hResult = (int)HRESULTS.E_INVALIDXMLDOCUMENT;
            }

            return retList;
        }
        
        /// <summary>
        /// Buffers the guid, description, georss:polygon and georss:circle children of one item and
        /// turns them into a region at the item's end tag. Elements are matched by their full
        /// prefixed name, so only the georss prefix is recognised. Channel-level title, description
        /// and pubDate are skipped because no item is open then.
        /// </summary>
        static internal List<GeoRegion> ImportGeoFencesGeoRSS_Simple(ref XmlTextReader xtrReader)
        {
            int iItemDepth = 2;
            bool bItemOpen = false;
            
            // to collect data
            string regionID = null;
            string desc = null;
            List<PointLatLong> vertices = null;
            double dCenterLat = 0.0; 
            double dCenterLong = 0.0;
            double dRadiusInMeters = 0.0;
            int circleValueNum;

            // to append GeoRegion
            List<GeoRegion> retVal = new List<GeoRegion>();

            // Structure of GeoRSS-simple file
            // rss(1) / channel(2) / {title(3)|description(3)|pubDate(3))|item(3)}
            // rss(1) / channel(2) / item(3) / { guid(4) | pubDate(4) | description(4) }
            // rss(1) / channel(2) / item(3) / { georss:polygon(4) | georss:circle(4) }
            
            while (xtrReader.Read())
            {
                switch (xtrReader.NodeType) 
                {
                    case XmlNodeType.Element:
                    {
                        if (!bItemOpen)
                        {
                            if (xtrReader.Name == TAG_RSS_ITEM)
                            {
                                // GeoFence definition start
                                bItemOpen = true;
                                // Under rss and channel the item sits at depth 2, so its fields
                                // are read at depth 3; deeper elements inside an item are ignored.
                                iItemDepth = xtrReader.Depth;
                            }
                        }
                        else if (bItemOpen && (xtrReader.Depth == (iItemDepth + 1)))
                        {
                            // Value within item tag <item></item>
                            if (xtrReader.Name == TAG_RSS_GUID)
                            {
                                // A failed Read breaks out of the switch only; the while
                                // condition's next Read is also false at end of input, so the loop
                                // still stops.
                                if (!xtrReader.Read())
                                    break;
                                if (xtrReader.NodeType == XmlNodeType.Text)
                                {
                                    regionID = xtrReader.Value;
                                }
                            }
                            else if (xtrReader.Name == TAG_GEORSS_POLYGON)
                            {
                                if (!xtrReader.Read())
                                    break;
                                if (xtrReader.NodeType == XmlNodeType.Text)
                                {
                                    // A later georss:polygon in the same item replaces the earlier
                                    // vertex list.
                                    vertices = ParseGeoRSSPolygonData(xtrReader.Value.Trim());
                                }
                            }
                            else if (xtrReader.Name == TAG_GEORSS_CIRCLE)
                            {
                                if (!xtrReader.Read())
                                    break;
                                if (xtrReader.NodeType == XmlNodeType.Text)
                                {
                                    // Circle text is latitude, longitude and radius separated by
                                    // whitespace, the order the exporter writes. Example: "45.5
                                    // -71.25 500" sets center (45.5, -71.25) and radius 500
                                    // metres; values past the third are ignored.
                                    string strValue = xtrReader.Value.Trim();
                                    string[] strData = strValue.Split(null);
                                    if (strData == null)
                                    {
                                        hr.hResult = (int)HRESULTS.E_INVALIDXMLDOCUMENT;
                                    }

                                    // Counts non-empty tokens only, so repeated spaces do not
                                    // shift the field positions.
                                    circleValueNum = 0;
                                    for(int i=0; i<strData.Length; i++)
                                    {
                                        if (strData[i].Length > 0)
                                        {
                                            switch (circleValueNum)
                                            {
                                                case 0:
                                                    dCenterLat = System.Convert.ToDouble(strData[i], CultureInfo.InvariantCulture);
                                                    break;
                                                case 1:
                                                    dCenterLong = System.Convert.ToDouble(strData[i], CultureInfo.InvariantCulture);
                                                    break;
                                                case 2:
                                                    dRadiusInMeters = System.Convert.ToDouble(strData[i], CultureInfo.InvariantCulture);
                                                    break;
                                                default:
                                                    break;
                                            }
                                            circleValueNum++;
                                        } 
                                    }
                                    
                                    // Fewer than three values records a code and keeps going; with
                                    // only two, the radius keeps its previous value, 0.0 unless an
                                    // earlier circle in this item set it, so usually no circle is
                                    // built.
                                    if (circleValueNum < 3)
                                    {
                                        hr.hResult = (int)HRESULTS.E_INVALIDXMLDOCUMENT;
                                    }
                                }
                                
                            }
                            else if (xtrReader.Name == TAG_RSS_DESC)
                            {
                                if (!xtrReader.Read())
                                    break;
                                if (xtrReader.NodeType == XmlNodeType.Text)
                                {
                                    // Becomes the region Description; that setter throws
                                    // LocationServicesException past 256 characters and, for
                                    // non-printable text, stores nothing and records a code.
                                    desc = xtrReader.Value;
                                }
                            }
                            // else: ignore other tags in <item></item>
                        }
                        break;
                    }
                
                    case XmlNodeType.EndElement:
                    {
                        if (bItemOpen && (xtrReader.Name == TAG_RSS_ITEM))
                        {
                            // GeoFence definition end within the XML file.
                            bItemOpen = false;
                            // Items without a guid produce no region. When both shapes are present
                            // the polygon wins; a circle needs a non-zero radius, and a negative
                            // one reaches the RadiusInMeters setter, which keeps 0 and records a
                            // code.
                            if (regionID != null)
                            {
                                if (vertices != null) 
                                {
                                    // The constructors validate through setters: a guid over 32
                                    // characters or not alphanumeric is not stored, leaving
                                    // RegionID null, and too few distinct vertices leave Vertexes
                                    // null, yet the region is still added.
                                    GeoPolygon poly = new GeoPolygon(regionID, vertices);
                                    poly.Description = desc;
                                    retVal.Add(poly);
                                }
                                else if (dRadiusInMeters != 0.0)
                                {
                                    GeoCircle circle = new GeoCircle(regionID, new PointLatLong(dCenterLat, dCenterLong), dRadiusInMeters);
                                    circle.Description = desc;
                                    retVal.Add(circle);
                                }
                                regionID = null;
                            }

                            // reset values for next GeoRegion
                            desc = null;
                            // Every buffer is cleared at each item end so values never carry into
                            // the next item, for example a radius turning a following item without
                            // a polygon into a circle.
                            vertices = null;
                            dCenterLat = 0.0;
                            dCenterLong = 0.0;
                            dRadiusInMeters = 0.0;
                        }
                        break;
                    }                 
                    
                    default:
                        break;
                }
            }
            
            // An empty list, never null, when no item yields a region.
            return retVal;
        }        

        /// <summary>
        /// Parses GeoRSS polygon text: a flat whitespace-separated list alternating latitude and
        /// longitude. A point is added each time a longitude completes a pair, so "45 -71 46 -71.5
        /// 45.5 -72" gives three points.
        /// </summary>
        internal static List<PointLatLong> ParseGeoRSSPolygonData(string sData)
        {
            int i;
            int vertexNum = 0;
            double dLat = 0.0;
            double dLong = 0.0;
            string[] strPolygonPoints;
            List<PointLatLong> retList = new List<PointLatLong>(); 
            
            if ((sData != null) && (sData.Length > 0))
            {
                strPolygonPoints = sData.Split(null);
                if (strPolygonPoints == null)
                {
                    hr.hResult = (int)HRESULTS.E_INVALIDXMLDOCUMENT;
                }

                vertexNum = 0;
                for(i=0; i<strPolygonPoints.Length; i++)
                {
                    if (strPolygonPoints[i].Length > 0)
                    {
                        // The running count of non-empty tokens sets each token's role, so blank
                        // runs from Split(null) never break the pairing.
                        switch(vertexNum % 2)
                        {
                            case 0:
                                dLat = System.Convert.ToDouble(strPolygonPoints[i], CultureInfo.InvariantCulture);
                                break;
                            case 1:
                                dLong = System.Convert.ToDouble(strPolygonPoints[i], CultureInfo.InvariantCulture);
                                // ready to add an vertex in PointLatLong
                                retList.Add(new PointLatLong(dLat, dLong));
                                break;
                        }
                        vertexNum++;
                    }
                }

                // An odd count means a trailing latitude had no longitude; it is dropped and a
                // code recorded, while the complete pairs are still returned.
                if ((vertexNum % 2) != 0)
                {
                    hr.hResult = (int)HRESULTS.E_INVALIDXMLDOCUMENT;
                }
            }
            else
            {
                hr.hResult = (int)HRESULTS.E_INVALIDXMLDOCUMENT;
            }

            return retList;
        }
        
        /// <summary>
        /// Writes one shared style and one Placemark per GeoPolygon whose Vertexes is not null;
        /// GeoCircle and any other region type are neither written nor counted, and descriptions
        /// are not written. The caller owns and closes the writer, and GeoFences.Export and
        /// ToString test the count reset here for zero.
        /// </summary>
        static internal void ExportGeoFencesKml(
                            ref XmlTextWriter aWriter,
                            string aDocTitle, 
                            IList<GeoRegion> aRegionList, 
                            ref int aNumOfRegionsExported)
        {
            aNumOfRegionsExported = 0;
            try
            {
                aWriter.WriteStartDocument();
                
                // Declares the KML namespace both as default and under the kml prefix, plus the gx
                // and atom prefixes, on the root element.
                aWriter.WriteStartElement(TAG_KML);
                aWriter.WriteAttributeString("xmlns", "http://www.opengis.net/kml/2.2");
                aWriter.WriteAttributeString("xmlns", "gx", null, "http://www.google.com/kml/ext/2.2");
                aWriter.WriteAttributeString("xmlns", TAG_KML, null, "http://www.opengis.net/kml/2.2");
                aWriter.WriteAttributeString("xmlns", "atom", null, "http://www.w3.org/2005/Atom");
                
                aWriter.WriteStartElement(TAG_KML_DOC);
                aWriter.WriteElementString(TAG_KML_NAME, aDocTitle);
                // Every Placemark refers to this style through the "#trans-blue" styleUrl below,
                // so the two strings must match.
                aWriter.WriteStartElement(TAG_KML_STYLE);
                aWriter.WriteAttributeString(ATTRIB_KML_ID, "trans-blue");
                
                aWriter.WriteStartElement(TAG_KML_LINESTYLE);
                aWriter.WriteElementString(TAG_KML_WIDTH, "1.5");
                aWriter.WriteEndElement();
                aWriter.WriteStartElement(TAG_KML_POLYSTYLE);
                aWriter.WriteElementString(TAG_KML_COLOR, "4fff0000");
                aWriter.WriteEndElement();
                
                aWriter.WriteEndElement();

                foreach (GeoRegion aRegion  in aRegionList)
                {
                    if (aRegion is GeoPolygon)
                    {
                        GeoPolygon aPoly = (GeoPolygon)aRegion;
                        if (aPoly.Vertexes == null) continue;

                        // Only polygons that have a vertex list reach this point, so the count
                        // equals the number of Placemarks written.
                        aNumOfRegionsExported++;

                        aWriter.WriteStartElement(TAG_KML_PLACEMARK);
                        aWriter.WriteElementString(TAG_KML_NAME, aPoly.RegionID);
                        aWriter.WriteElementString(TAG_KML_STYLEURL, "#trans-blue");
                        aWriter.WriteStartElement(TAG_KML_POLYGON);
                        aWriter.WriteElementString(TAG_KML_TESSELLATE, "1");
                        aWriter.WriteStartElement(TAG_KML_OUTBOUND);
                        aWriter.WriteStartElement(TAG_KML_LINEARRING);    
                        
                        // List of vertices
                        StringBuilder strbSB = new StringBuilder((aPoly.Vertexes.Count + 1) * 23 + 50);
                        // The constructor argument is only an initial capacity; the builder grows
                        // as needed.
                        int numOfVtx = 0;
                        foreach (PointLatLong aPt in aPoly.Vertexes)
                        {
                            // KML writes longitude,latitude with a comma inside each tuple and
                            // single spaces between tuples; XmlConvert gives culture-independent
                            // text that ParseKMLPolygonData reads back.
                            strbSB.Append(XmlConvert.ToString(aPt.Longitude));
                            strbSB.Append(',');
                            strbSB.Append(XmlConvert.ToString(aPt.Latitude));
                            if (numOfVtx < (aPoly.Vertexes.Count - 1))
                            {
                                strbSB.Append(' ');
                            }
                            numOfVtx++;
                        }
                        // The ring is closed by appending the first vertex unless the list already
                        // ends with it, compared exactly by PointLatLong.Equals. Example:
                        // latitude/longitude points (2,1), (4,3), (6,5) give "1,2 3,4 5,6 1,2"; an
                        // imported ring that is already closed is not extended again.
                        if (!aPoly.Vertexes[0].Equals(aPoly.Vertexes[(numOfVtx - 1)]))
                        {
                            // First and last vertexes are different
                            strbSB.Append(' ');
                            strbSB.Append(XmlConvert.ToString(aPoly.Vertexes[0].Longitude));
                            strbSB.Append(',');
                            strbSB.Append(XmlConvert.ToString(aPoly.Vertexes[0].Latitude));
                        }

                        aWriter.WriteElementString(TAG_KML_COORDINATES, strbSB.ToString());

                        aWriter.WriteEndElement();    // LinearRing
                        aWriter.WriteEndElement();    // outerBoundaryIs
                        aWriter.WriteEndElement();    // Polygon
                        aWriter.WriteEndElement();    // Placemark
                    }
                }
                
                // Document and kml are closed after the loop, so the output is well-formed even
                // with no regions; the caller then sees a count of zero.
                aWriter.WriteEndElement();    // Document
                aWriter.WriteEndElement();    // kml
                aWriter.WriteEndDocument();   // end of document
                aWriter.Flush();              // flush XMLWriter
            }
            catch (Exception aEx)
            {
                // Any writer or formatting failure becomes a LocationServicesException with
                // E_EXPORT_FILE_ERROR carrying the original message.
                throw new LocationServicesException((int)HRESULTS.E_EXPORT_FILE_ERROR, aEx.Message);
            }
        }

        /// <summary>
        /// Writes an RSS 2.0 channel whose items each carry a guid, an optional description, a
        /// pubDate and either a georss:polygon or a georss:circle. Both GeoPolygon with non-null
        /// Vertexes and GeoCircle are exported and counted; other GeoRegion subclasses are skipped.
        /// </summary>
        static internal void ExportGeoFencesGeoRSS_Simple(
                            ref XmlTextWriter aWriter,
                            string aDocTitle, 
                            IList<GeoRegion> aRegionList, 
                            ref int aNumOfRegionsExported)
        {
            aNumOfRegionsExported = 0;
            try
            {
                //  <rss version="2.0" 
                //       xmlns:georss="http://www.georss.org/georss">
                //  rss(1)
                aWriter.WriteStartDocument();
                aWriter.WriteStartElement(TAG_RSS);
                aWriter.WriteAttributeString("version", "2.0");
                // The importer matches the georss prefix literally in element names, so this
                // declaration and the element names must keep the same prefix.
                aWriter.WriteAttributeString("xmlns", "georss", null, "http://www.georss.org/georss");

                // <channel> 
                // channel(2)
                aWriter.WriteStartElement(TAG_RSS_CHANNEL);
                aWriter.WriteElementString(TAG_RSS_TITLE, aDocTitle);
                aWriter.WriteElementString(TAG_RSS_DESC, TEXT_RSS_DESC);
                // UtcNow is formatted with invariant culture; the backslash stops the M of GMT
                // being read as a month, so the suffix is literal text matching the UTC time. The
                // channel and each item are stamped separately at write time.
                aWriter.WriteElementString(TAG_RSS_PUBDATE, DateTime.UtcNow.ToString(GEORSS_TIMESTAMP_FORMAT, CultureInfo.InvariantCulture));

                // <item>
                // item(3)
                foreach (GeoRegion aRegion in aRegionList)
                {
                    if (aRegion is GeoPolygon)
                    {
                        GeoPolygon aPoly = (GeoPolygon)aRegion;
                        if (aPoly.Vertexes == null) continue;

                        aNumOfRegionsExported++;

                        aWriter.WriteStartElement(TAG_RSS_ITEM);
                        // The guid carries RegionID, which ImportGeoFencesGeoRSS_Simple reads back
                        // as the region id; the description element is omitted when empty, so a
                        // re-import leaves Description null.
                        aWriter.WriteElementString(TAG_RSS_GUID, aPoly.RegionID);
                        if ((aPoly.Description != null) && (aPoly.Description.Length > 0))
                        {
                            aWriter.WriteElementString(TAG_RSS_DESC, aPoly.Description);
                        }
                        aWriter.WriteElementString(TAG_RSS_PUBDATE, DateTime.UtcNow.ToString(GEORSS_TIMESTAMP_FORMAT, CultureInfo.InvariantCulture));
                        
                        // Polygon vertex points
                        StringBuilder strbSB = new StringBuilder((aPoly.Vertexes.Count + 1) * 23 + 50);
                        int numOfVtx = 0;
                        foreach (PointLatLong aPt in aPoly.Vertexes)
                        {
                            // GeoRSS puts latitude first, then longitude, all space-separated, the
                            // reverse of KML; ParseGeoRSSPolygonData pairs the values in this
                            // order.
                            strbSB.Append(XmlConvert.ToString(aPt.Latitude));
                            strbSB.Append(' ');
                            strbSB.Append(XmlConvert.ToString(aPt.Longitude));
                            if (numOfVtx < (aPoly.Vertexes.Count - 1))
                            {
                                strbSB.Append(' ');
                            }
                            numOfVtx++;
                        }                        
                        // Closes the ring as in KML, so (2,1), (4,3), (6,5) become "2 1 4 3 6 5 2
                        // 1".
                        if (!aPoly.Vertexes[0].Equals(aPoly.Vertexes[(numOfVtx - 1)]))
                        {
                            // First and last vertexes are different
                            strbSB.Append(' ');
                            strbSB.Append(XmlConvert.ToString(aPoly.Vertexes[0].Latitude));
                            strbSB.Append(' ');
                            strbSB.Append(XmlConvert.ToString(aPoly.Vertexes[0].Longitude));
                        }

                        aWriter.WriteElementString(TAG_GEORSS_POLYGON, strbSB.ToString());
                        aWriter.WriteEndElement();    // item
                    }
                    else if (aRegion is GeoCircle)
                    {
                        GeoCircle aCircle = (GeoCircle)aRegion;
                        // Circles have no vertex list to check, so each one is counted and
                        // written.
                        aNumOfRegionsExported++;

                        aWriter.WriteStartElement(TAG_RSS_ITEM);
                        aWriter.WriteElementString(TAG_RSS_GUID, aCircle.RegionID);
                        if ((aCircle.Description != null) && (aCircle.Description.Length > 0))
                        {
                            aWriter.WriteElementString(TAG_RSS_DESC, aCircle.Description);
                        }
                        aWriter.WriteElementString(TAG_RSS_PUBDATE, DateTime.UtcNow.ToString(GEORSS_TIMESTAMP_FORMAT, CultureInfo.InvariantCulture));
                        // Invariant culture keeps '.' as the decimal separator, so the importer
                        // can parse latitude, longitude and radius back in this order.
                        string strValue = String.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", 
                                                        aCircle.CenterPoint.Latitude, 
                                                        aCircle.CenterPoint.Longitude, 
                                                        aCircle.RadiusInMeters);
                        aWriter.WriteElementString(TAG_GEORSS_CIRCLE, strValue);

                        aWriter.WriteEndElement();    // item
                    }
                }                
                
                // The closing tags are written even when the loop exported nothing, leaving an
                // empty but well-formed channel.
                aWriter.WriteEndElement();    // </channel>
                aWriter.WriteEndElement();    // </rss>
                aWriter.WriteEndDocument();    // end of document
                aWriter.Flush();              // flush XMLWriter
            }
            catch (Exception aEx)
            {
                // Writer failures are wrapped exactly as in the KML exporter, with
                // E_EXPORT_FILE_ERROR and the original message.
                throw new LocationServicesException((int)HRESULTS.E_EXPORT_FILE_ERROR, aEx.Message);
            }
        }
    }
}
