/*
 * Reads geofence regions from KML or GeoRSS XML files into GeoRegion objects and writes them back
 * out in either format. ImportGeoFences opens the file, scans to the first kml or rss element and
 * hands the same reader to the matching importer, which walks element depths to collect names and
 * coordinates and builds GeoPolygon or GeoCircle instances. The two coordinate parsers turn text
 * into PointLatLong lists, culture-independently. The exporters write a complete document to a
 * caller-supplied writer and report through a ref count how many regions they wrote, which
 * GeoFences.Export and ToString use to detect an empty result. Bad input is either thrown as
 * LocationServicesException or recorded in hr.hResult while processing continues.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Intermec.LocationService.Consumer
{
    /// <summary>
    /// XML Support.
    /// </summary>
    internal class XMLSupport
    {
        #region Constants

        /// <summary>
        /// KML root tag
        /// </summary>
        private const string TAG_KML = "kml";

        /// <summary>
        /// KML document tag
        /// </summary>
        private const string TAG_KML_DOC = "Document";

        /// <summary>
        /// KML style tag
        /// </summary>
        private const string TAG_KML_STYLE = "Style";
        
        /// <summary>
        /// KML id attribute
        /// </summary>
        private const string ATTRIB_KML_ID = "id";

        /// <summary>
        /// KML line style tag
        /// </summary>
        private const string TAG_KML_LINESTYLE = "LineStyle";

        /// <summary>
        /// KML width tag
        /// </summary>
        private const string TAG_KML_WIDTH = "width";

        /// <summary>
        /// KML poly style tag
        /// </summary>
        private const string TAG_KML_POLYSTYLE = "PolyStyle";

        /// <summary>
        /// KML color tag
        /// </summary>
        private const string TAG_KML_COLOR = "color";

        /// <summary>
        /// KML place mark tag
        /// </summary>
        private const string TAG_KML_PLACEMARK = "Placemark";

        /// <summary>
        /// KML name tag
        /// </summary>
        private const string TAG_KML_NAME = "name";
        
        /// <summary>
        /// KML style URL tag
        /// </summary>
        private const string TAG_KML_STYLEURL = "styleUrl";

        /// <summary>
        /// KML polygon tag
        /// </summary>
        private const string TAG_KML_POLYGON = "Polygon";

        /// <summary>
        /// KML tessellate tag
        /// </summary>
        private const string TAG_KML_TESSELLATE = "tessellate";

        /// <summary>
        /// KML outbound tag
        /// </summary>
        private const string TAG_KML_OUTBOUND = "outerBoundaryIs";

        /// <summary>
        /// KML linear ring tag
        /// </summary>
        private const string TAG_KML_LINEARRING = "LinearRing";

        /// <summary>
        /// KML Coordinates tag
        /// </summary>
        private const string TAG_KML_COORDINATES = "coordinates";

        //For GeoRSS

        /// <summary>
        /// RSS root tag
        /// </summary>
        private const string TAG_RSS = "rss";

        /// <summary>
        /// RSS channel tag
        /// </summary>
        private const string TAG_RSS_CHANNEL = "channel";

        /// <summary>
        /// RSS item tag
        /// </summary>
        private const string TAG_RSS_ITEM = "item";

        /// <summary>
        /// RSS Guid tag'guid'
        /// </summary>
        private const string TAG_RSS_GUID = "guid";

        /// <summary>
        /// RSS title tag
        /// </summary>
        private const string TAG_RSS_TITLE = "title";
                
        /// <summary>
        /// RSS Description tag
        /// </summary>
        private const string TAG_RSS_DESC = "description";

        /// <summary>
        /// RSS PUB_DATE tag
        /// </summary>
        private const string TAG_RSS_PUBDATE = "pubDate";

        /// <summary>
        /// Text for import
        /// </summary>
        private const string TEXT_RSS_DESC =
            "Regions exported from Location Services Resource Kit.";

        /// <summary>
        /// GeoRSS Polygon tag
        /// </summary>
        private const string TAG_GEORSS_POLYGON = "georss:polygon";

        /// <summary>
        /// GeoRSS Circle tag
        /// </summary>
        private const string TAG_GEORSS_CIRCLE = "georss:circle";

        /// <summary>
        /// GeoRSS Time Stamp Format
        /// </summary>
        private const string GEORSS_TIMESTAMP_FORMAT = "ddd, d MMM yyyy HH:mm:ss G\\MT";
        
        #endregion Constants
                
        #region Internal Static Methods

        #region Import GeoFences

        /// <summary>
        /// Reads the specified XML document into a collection of GeoRegion Objects.
        /// </summary>
        /// <param name="aFilePath">
        /// The file name for the Extensible Markup Language (XML) file.
        /// </param>
        /// <returns>
        /// A List of GeoRegion.
        /// </returns>
        internal static List<GeoRegion> ImportGeoFences(string aFilePath)
        {
            // An empty path is rejected here with the same invalid-path tag that a failing reader
            // constructor gets below, so callers see one error code for both cases.
            if (aFilePath == null || aFilePath.Length == 0)
            {
                throw new LocationServicesException(
                    hr.hResultTag.HRESULT_ERROR_INVALID_FILE_PATH,
                    "Null or empty file path");
            }

            // list stays null unless a kml or rss root is found; GeoFences.Import checks for null
            // before adding anything.
            List<GeoRegion> list = null;
            // Format selector: 0 means no recognised root yet, 1 means KML and 2 means GeoRSS.
            int iType = 0;
            XmlTextReader xtr = null;
            try
            {
                xtr = new XmlTextReader(aFilePath);
            }
            catch (Exception ex)
            {
                throw new LocationServicesException(
                    hr.hResultTag.HRESULT_ERROR_INVALID_FILE_PATH,
                    ex.Message);
            }
            try
            {
                // Skipping whitespace nodes lets the importers call Read() once after a start tag
                // and land directly on its text content instead of on indentation.
                xtr.WhitespaceHandling = WhitespaceHandling.None;
                // With no resolver, external resources referenced by the document, such as a DTD,
                // are not fetched while reading.
                xtr.XmlResolver = null;
                try
                {
                    // Only the root scan is wrapped for XmlException; the loop stops on the first
                    // element named kml or rss, leaving the reader positioned on it so the
                    // importer continues from there. Other elements before it are ignored.
                    while (xtr.Read())
                    {
                        if (xtr.NodeType == XmlNodeType.Element)
                        {
                            if (xtr.Name == TAG_KML)
                            {
                                iType = 1;
                                break;
                            }
                            else if (xtr.Name == TAG_RSS)
                            {
                                iType = 2;
                                break;
                            }
                        }
                    }
                }
                catch (XmlException ex)
                {
                    // Malformed XML found while looking for the root becomes a
                    // LocationServicesException with the import-file tag, carrying the parser's
                    // message.
                    throw new LocationServicesException(
                        hr.hResultTag.HRESULT_ERROR_IMPORT_FILE, 
                        ex.Message);
                }
                // The reader is passed on still positioned at the root, so the importer's first
                // Read() moves to the root's first child.
                if (iType == 1)
                {
                    list = ImportGeoFencesKML(ref xtr);
                }
                else if (iType == 2)
                {
                    list = ImportGeoFencesGeoRSS_Simple(ref xtr);
                }
                else
                {
                    // A readable XML file with neither root element is not an exception: the tag
                    // is recorded and the method returns null.
                    hr.hResult = hr.hResultTag.HRESULT_ERROR_IMPORT_NOT_GEOFENCE_XML;
                }
            }
            finally
            {
                // Runs even when an importer throws (for example on a bad number or an
                // out-of-range coordinate), so the file handle is always released.
                xtr.Close();
            }
            return list;
        }

        #region KML

        /// <summary>
        /// Imports Keyhole Markup Language (KML) from the specified 
        /// XmlTextReader to a List of GeoRegion
        /// </summary>
        /// <param name="xtrReader">
        /// XmlTextReader with the following assumptions:
        /// - Assumes GeoFence tags are avaiable only for selected fields
        /// - Assumes the conditional fields corresponding to the options
        /// set in the specified XmlTextReader object is available.
        /// </param>
        /// <returns>
        /// Returns a List of GeoRegion
        /// </returns>
        internal static List<GeoRegion> ImportGeoFencesKML(ref XmlTextReader xtrReader)
        {
            
            // Starting value only; iDepth is overwritten with the Placemark's depth before any
            // depth comparison uses it, because every comparison is guarded by bIsPlaceMarkFound.
            int iDepth = 2; //'kml' root tag is on depth '2'.
            bool bIsPlaceMarkFound = false;
            bool bIsPolygonFound = false;
            //We don't support MultiGeometry tag
            bool bIsOutboundFound = false;
            bool bIsLinearRingFound = false;
            string strRegionName = null;
            
            List<GeoRegion> list = new List<GeoRegion>();
            List<PointLatLong> points = null;

            // A small state machine over the nesting Placemark > Polygon > outerBoundaryIs >
            // LinearRing > coordinates. Each level is only recognised at exactly one level deeper
            // than its parent (depth d, d+1, d+2, d+3, d+4 relative to the Placemark), so
            // same-named elements elsewhere, such as inner boundaries, are ignored.
            while (xtrReader.Read())
            {
                if (xtrReader.NodeType == XmlNodeType.Element) //'Start tag'
                {
                    // Only the first Placemark start is taken while one is open; the flag is
                    // cleared again by its end tag.
                    if (!bIsPlaceMarkFound &&                                            
                        xtrReader.Name == TAG_KML_PLACEMARK)
                    {
                        bIsPlaceMarkFound = true;
                        // Records the Placemark's depth so that its direct children (name,
                        // Polygon) are recognised at iDepth + 1.
                        iDepth = xtrReader.Depth;
                    }
                    else if (bIsPlaceMarkFound && 
                             xtrReader.Depth == (iDepth + 1))
                    {
                        // A name is taken only as a direct child of the Placemark; a name inside a
                        // nested element sits at a different depth and is skipped.
                        if (xtrReader.Name == TAG_KML_NAME)
                        {
                            // Advances onto the element's content; if the stream ends here the
                            // loop stops and the regions collected so far are returned.
                            if (!xtrReader.Read())
                            {
                                break;
                            }
                            if (xtrReader.NodeType == XmlNodeType.Text)
                            {
                                strRegionName = xtrReader.Value;
                            }
                        }
                        else if (!bIsPolygonFound && xtrReader.Name == TAG_KML_POLYGON)
                        {
                            // Only the first Polygon start is recognised until its end tag resets
                            // the flag, after which another Polygon in the same Placemark can be
                            // read.
                            bIsPolygonFound = true;
                        }
                    }
                    else if (bIsPolygonFound &&
                             xtrReader.Depth == (iDepth + 2))
                    {
                        // outerBoundaryIs must sit directly under the Polygon (iDepth + 2);
                        // innerBoundaryIs never matches, so holes are not imported.
                        if (!bIsOutboundFound && xtrReader.Name == TAG_KML_OUTBOUND)
                        {
                            bIsOutboundFound = true;
                        }
                    }
                    else if (bIsOutboundFound &&
                             xtrReader.Depth == (iDepth + 3))
                    {
                        // The LinearRing directly under outerBoundaryIs (iDepth + 3) enables
                        // coordinate parsing one level further down.
                        if (!bIsLinearRingFound && xtrReader.Name == TAG_KML_LINEARRING)
                        {
                            bIsLinearRingFound = true;
                        }
                    }
                    else if (bIsLinearRingFound &&
                             xtrReader.Depth == (iDepth + 4))
                    {
                        // Only the coordinates element inside that ring, at iDepth + 4, is parsed.
                        if (xtrReader.Name == TAG_KML_COORDINATES)
                        {
                            if (!xtrReader.Read())
                            {
                                break;
                            }
                            if (xtrReader.NodeType == XmlNodeType.Text)
                            {
                                // Trim removes surrounding whitespace so the parser does not start
                                // or end on empty tokens; a later coordinates element in the same
                                // Polygon replaces this list.
                                points = ParseKMLPolygonData(xtrReader.Value.Trim());
                            }
                        }
                    }
                }
                else if (xtrReader.NodeType == XmlNodeType.EndElement) //'End tag'
                {
                    // End tags are matched by name and open flag, unwinding the state machine one
                    // level at a time.
                    if (bIsPlaceMarkFound && xtrReader.Name == TAG_KML_PLACEMARK)
                    {
                        bIsPlaceMarkFound = false;
                    }
                    else if (bIsPolygonFound && xtrReader.Name == TAG_KML_POLYGON)
                    {
                        // The Polygon end tag is where a region is emitted, combining the last
                        // name and coordinates seen in this Placemark.
                        bIsPolygonFound = false;
                        // The GeoPolygon constructor runs the RegionID and Vertexes setters: a
                        // null name throws LocationServicesException, while null or invalid points
                        // only record the invalid-polygon tag and leave Vertexes unset.
                        list.Add(new GeoPolygon(strRegionName, points));
                        strRegionName = null;
                        points = null;
                    }
                    else if (bIsLinearRingFound && xtrReader.Name == TAG_KML_LINEARRING)
                    {
                        // Clearing the ring and boundary flags on their end tags stops a later
                        // coordinates element outside a ring from being parsed.
                        bIsLinearRingFound = false;
                    }
                    else if (bIsOutboundFound && xtrReader.Name == TAG_KML_OUTBOUND)
                    {
                        bIsOutboundFound = false;
                    }
                }
            }
            // Regions are returned in document order; the list is never null, though it may be
            // empty.
            return list;
        }

        /// <summary>
        /// Extract an array of latitude and longitude as 
        /// a list of PointLatLong from a space-delimited latitude and longitude pairs 
        /// string in KML format.
        /// </summary>
        /// <param name="sData">
        /// Space-delimited latitude and longitude pairs. 
        /// Longitude pairs are separated from latitude by comma;
        /// latitude from next pair by space. 
        /// Each pair is represented in the string as "longitude,latitude".
        /// </param>
        /// <returns>An array of PointLatLong points.</returns>
        internal static List<PointLatLong> ParseKMLPolygonData(string sData)
        {
            // The comma separates longitude, latitude and any further values inside one KML tuple.
            char[] cDelim = {'\x2C'};
            int i = 0;
            double dLatitude = 0, dLongitude = 0;
            List<PointLatLong> pts = new List<PointLatLong>();
            string[] sSplits, sXYs;
            int j, k;
            if (sData != null && sData.Length > 0)
            {
                // Split with a null separator splits on any whitespace character, so tuples may be
                // separated by spaces, tabs or newlines; runs of whitespace produce empty tokens,
                // which are skipped below.
                sSplits = sData.Split(null);    // '\x20'-separated
                if (sSplits == null)
                {
                    hr.hResult = hr.hResultTag.HRESULT_ERROR_KML_COORDINATES_ERROR;
                }
                for (j = 0; j < sSplits.Length; j++)
                {
                    if (sSplits[j].Length > 0)
                    {
                        // Example: the tuple "20,10,0" gives the parts "20", "10" and "0".
                        sXYs = sSplits[j].Split(cDelim);    // '\x2C'-separated
                        if (sXYs != null)
                        {
                            i = 0;
                            for (k = 0; k < sXYs.Length; k++)
                            {
                                if (sXYs[k].Length > 0)
                                {
                                    switch (i)
                                    {
                                        case 0:
                                            dLongitude = Convert.ToDouble(sXYs[k], CultureInfo.InvariantCulture);
                                            break;
                                        case 1:
                                            dLatitude = Convert.ToDouble(sXYs[k], CultureInfo.InvariantCulture);
                                            break;
                                    }
                                    i++;
                                }
                            }
                            // At least a longitude and a latitude are required. The PointLatLong
                            // constructor takes latitude first and throws
                            // LocationServicesException if |latitude| > 90 or |longitude| > 180.
                            if (i > 1)
                            {
                                pts.Add(new PointLatLong(dLatitude, dLongitude));
                            }
                            else
                            {
                                // A tuple with a single value, such as "20", adds no point; the
                                // tag is recorded and parsing continues with the next tuple.
                                hr.hResult = hr.hResultTag.HRESULT_ERROR_KML_COORDINATES_ERROR;
                            }
                        }
                    }
                }
            }
            else
            {
                // Null or empty input records the error tag and returns an empty list rather than
                // null.
                hr.hResult = hr.hResultTag.HRESULT_ERROR_KML_COORDINATES_ERROR;
            }
            return pts;
        }
        #endregion KML

        #region GeoRSS

        /// <summary>
        /// Imports GeoFences from the GeoRSS Simple in AtomPub HTTP POST Binding 
        /// (RFC5023) in an XmlTextReader to an List of GeoRegion
        /// </summary>
        /// <param name="xtrReader">     
        /// XmlTextReader with the following assumptions:
        /// - Assumes GeoFence tags are avaiable only for selected fields
        /// - Assumes the conditional fields corresponding to the options
        /// set in the specified XmlTextReader object is available.
        /// </param>
        /// <returns>
        /// Returns a List of GeoRegion
        /// </returns>
        internal static List<GeoRegion> ImportGeoFencesGeoRSS_Simple(
            ref XmlTextReader xtrReader)
        {            
            // Starting value only; iDepth is replaced by the item's depth before it is used, since
            // every depth test requires bIsItemFound.
            int iDepth = 2; //'rss' root tag is on depth '2'.
            bool bIsItemFound = false;
            string strRegionName = null;
            string strDescr = null;
            List<GeoRegion> list = new List<GeoRegion>();
            List<PointLatLong> ptsList = null;
            double dLatitude = 0;
            double dLongitude = 0;
            double dRadius = 0;
            int j = 0;
            // Each item's guid, description and either georss:polygon or georss:circle are
            // gathered from its direct children (item depth + 1) and turned into one region when
            // the item's end tag arrives.
            while (xtrReader.Read())
            {
                if (xtrReader.NodeType == XmlNodeType.Element) //'Start tag'
                {
                    // Only one item is tracked at a time; nested items are not recognised until
                    // the open one closes.
                    if (!bIsItemFound && xtrReader.Name == TAG_RSS_ITEM)
                    {
                        bIsItemFound = true;
                        iDepth = xtrReader.Depth;
                    }
                    else if (bIsItemFound && 
                             xtrReader.Depth == (iDepth + 1))
                    {
                        // The guid text becomes the RegionID; without a guid the item produces no
                        // region.
                        if (xtrReader.Name == TAG_RSS_GUID)
                        {
                            if (!xtrReader.Read())
                            {
                                break;
                            }
                            if (xtrReader.NodeType == XmlNodeType.Text)
                            {
                                strRegionName = xtrReader.Value;
                            }
                        }
                        else if (xtrReader.Name == TAG_GEORSS_POLYGON)
                        {
                            if (!xtrReader.Read())
                            {
                                break;
                            }
                            if (xtrReader.NodeType == XmlNodeType.Text)
                            {
                                // Names are compared as qualified names, so these tags only match
                                // when the document uses the literal georss prefix. A later
                                // polygon element in the same item replaces this list.
                                ptsList = ParseGeoRSSPolygonData(
                                    xtrReader.Value.Trim());
                            }
                        }
                        else if (xtrReader.Name == TAG_GEORSS_CIRCLE)
                        {
                            if (!xtrReader.Read())
                            {
                                break;
                            }
                            if (xtrReader.NodeType == XmlNodeType.Text)
                            {
                                // Circle text is "latitude longitude radius",
                                // whitespace-separated. Example: "45.5 -122.6 500" gives latitude
                                // 45.5, longitude -122.6 and radius 500.
                                string sData = xtrReader.Value.Trim();
                                string[] sSplits = sData.Split(null);    // '\x20'-separated
                                if (sSplits == null)
                                {
                                    hr.hResult = 
                                        hr.hResultTag.HRESULT_ERROR_KML_COORDINATES_ERROR;
                                }
                                // j counts non-empty tokens, so repeated spaces do not shift the
                                // fields; tokens after the third are counted but ignored.
                                j = 0;
                                for (int k = 0; k < sSplits.Length; k++)
                                {
                                    if (sSplits[k].Length > 0)
                                    {
                                        switch (j)
                                        {
                                            case 0:
                                                dLatitude = Convert.ToDouble(sSplits[k], CultureInfo.InvariantCulture);
                                                break;
                                            case 1:
                                                dLongitude = Convert.ToDouble(sSplits[k], CultureInfo.InvariantCulture);
                                                break;
                                            case 2:
                                                dRadius = Convert.ToDouble(sSplits[k], CultureInfo.InvariantCulture);
                                                break;
                                        }
                                        j++;
                                    }
                                }
                                // With fewer than three values the tag is recorded; dRadius then
                                // keeps its reset value of 0, so no circle is created for this
                                // item.
                                if (j < 3)
                                {
                                    hr.hResult = 
                                        hr.hResultTag.HRESULT_ERROR_KML_COORDINATES_ERROR;
                                }
                            }
                        }
                        else if (xtrReader.Name == TAG_RSS_DESC)
                        {
                            if (!xtrReader.Read())
                            {
                                break;
                            }
                            if (xtrReader.NodeType == XmlNodeType.Text)
                            {
                                strDescr = xtrReader.Value;
                            }
                        }
                    }
                }
                else if (xtrReader.NodeType == XmlNodeType.EndElement) //'End tag'
                {
                    if (bIsItemFound && xtrReader.Name == TAG_RSS_ITEM)
                    {
                        bIsItemFound = false;
                        // Regions are built only at the item end, after all children are seen, so
                        // guid, description and geometry may appear in any order inside the item.
                        if (strRegionName != null)
                        {
                            // A polygon takes precedence over a circle in the same item.
                            // ParseGeoRSSPolygonData always returns a list, so a polygon element
                            // with text selects this branch even when fewer than three points were
                            // parsed; the Vertexes setter then records the invalid-polygon tag and
                            // leaves Vertexes unset.
                            if (ptsList != null)
                            {
                                GeoPolygon gRgnPoly = 
                                    new GeoPolygon(strRegionName, ptsList);
                                // Description is set after construction; a null or empty value is
                                // stored as is, and text over 256 characters makes the setter
                                // throw.
                                gRgnPoly.Description = strDescr;
                                list.Add(gRgnPoly);
                            }
                            else if (dRadius != 0)
                            {
                                // A circle is built only when a nonzero radius was parsed; the
                                // GeoCircle setter records an error for a negative radius instead
                                // of storing it.
                                PointLatLong ptCenter = 
                                    new PointLatLong(dLatitude, dLongitude);
                                GeoCircle gRgnCircle = 
                                    new GeoCircle(strRegionName, ptCenter, dRadius);
                                gRgnCircle.Description = strDescr;
                                list.Add(gRgnCircle);
                            }
                            // Reset only inside the guid branch because otherwise it is already
                            // null.
                            strRegionName = null;
                        }
                        
                        // All per-item values are cleared at every item end, so geometry from an
                        // item without a guid cannot leak into the next item.
                        strDescr = null;
                        ptsList = null;
                        dLatitude = 0;
                        dLongitude = 0;
                        dRadius = 0;
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Extract an array of latitude and longitude as 
        /// a list of PointLatLong from a space-delimited latitude and longitude pairs 
        /// string in GeoRSS format.
        /// </summary>
        /// <param name="sData">
        /// Space-delimited latitude and longitude pairs. 
        /// Each pair is represented as "latitude longitude".
        /// </param>
        /// <returns>An array of PointLatLong points.</returns>
        internal static List<PointLatLong> ParseGeoRSSPolygonData(string sData)
        {
            // i counts non-empty tokens; even positions are latitudes and odd positions
            // longitudes, the reverse of the KML tuple order.
            int i = 0;
            double dLatitude = 0, dLongitude = 0;
            List<PointLatLong> pts = new List<PointLatLong>();
            if (sData != null && sData.Length > 0)
            {
                string[] sSplits = sData.Split(null);    // '\x20'-separated
                if (sSplits == null)
                {
                    hr.hResult = hr.hResultTag.HRESULT_ERROR_KML_COORDINATES_ERROR;
                }
                i = 0;
                // Example: "10 20 10 30 20 30" yields three points, (10, 20), (10, 30) and (20,
                // 30), as latitude and longitude.
                for (int j = 0; j < sSplits.Length; j++)
                {
                    if (sSplits[j].Length > 0)
                    {
                        switch (i % 2)
                        {
                            case 0:
                                dLatitude = Convert.ToDouble(sSplits[j], CultureInfo.InvariantCulture);
                                break;
                            case 1:
                                dLongitude = Convert.ToDouble(sSplits[j], CultureInfo.InvariantCulture);
                                // A point is added only once its longitude arrives; PointLatLong
                                // throws if either value is out of range.
                                pts.Add(new PointLatLong(dLatitude, dLongitude));
                                break;
                        }
                        i++;
                    }
                }
                // An odd count means a trailing latitude without a longitude; that value is
                // dropped, the tag is recorded, and the points before it are still returned.
                if (i % 2 != 0)
                {
                    hr.hResult = hr.hResultTag.HRESULT_ERROR_KML_COORDINATES_ERROR;
                }
            }
            else
            {
                // Null or empty input records the error tag and returns an empty list rather than
                // null.
                hr.hResult = hr.hResultTag.HRESULT_ERROR_KML_COORDINATES_ERROR;
            }
            return pts;
        }

        #endregion GeoRSS
        #endregion Import GeoFences

        #region Export GeoFences
        /// <summary>
        /// Converts the values of a collection of 
        /// GeoFences to its equivalent XML string representation using 
        /// the specified XmlTextWriter and XMLFileFormat.
        /// </summary>
        /// <param name="aWriter">
        /// The XmlTextWriter to write the XML content to.
        /// </param>
        /// <param name="aDocTitle">
        /// The XML document title.
        /// </param>
        /// <param name="aRegionList">
        /// The collection of GeoFences to convert the XML form.
        /// </param>
        /// <param name="aNumOfRegionsExported">Return count of GeoFences exported.</param>
        internal static void ExportGeoFencesKml(ref XmlTextWriter aWriter, 
            string aDocTitle,
            IList<GeoRegion> aRegionList,
            ref int aNumOfRegionsExported)        
        {
            // Reset first so the caller gets an accurate count even though this method only adds
            // to it.
            aNumOfRegionsExported = 0;
            try
            {
                // Writes the XML declaration, then the kml root with its default and prefixed
                // namespace declarations.
                aWriter.WriteStartDocument();
                aWriter.WriteStartElement(TAG_KML);
                aWriter.WriteAttributeString("xmlns", 
                    "http://www.opengis.net/kml/2.2");
                aWriter.WriteAttributeString("xmlns", "gx", 
                    null, "http://www.google.com/kml/ext/2.2");
                aWriter.WriteAttributeString("xmlns", TAG_KML, 
                    null, "http://www.opengis.net/kml/2.2");
                //For NAVTEQ destination map to appear in GE
                aWriter.WriteAttributeString("xmlns", "atom", 
                    null, 
                    "http://www.w3.org/2005/Atom");

                //Document
                aWriter.WriteStartElement(TAG_KML_DOC);

                //Document scope-name
                aWriter.WriteElementString(TAG_KML_NAME, aDocTitle);

                //Default Stype
                aWriter.WriteStartElement(TAG_KML_STYLE);
                //<Style id="trans-blue">
                aWriter.WriteAttributeString(ATTRIB_KML_ID, "trans-blue");

                //      <LineStyle>
                aWriter.WriteStartElement(TAG_KML_LINESTYLE);
                //          <width>1.5</width>
                aWriter.WriteElementString(TAG_KML_WIDTH, "1.5");
                // A single shared Style is written once per document; every Placemark refers to it
                // through styleUrl "#trans-blue", so both strings must stay in step.
                aWriter.WriteEndElement();  //          </LineStyle>

                //      <PolyStyle>
                aWriter.WriteStartElement(TAG_KML_POLYSTYLE);
                //          <color>4fff0000</color>
                aWriter.WriteElementString(TAG_KML_COLOR, "4fff0000");
                aWriter.WriteEndElement();  //          </PolyStyle>

                aWriter.WriteEndElement();//    </Style>

                // Only GeoPolygon entries are written to KML; GeoCircle entries are skipped and
                // not counted.
                foreach (GeoRegion gr in aRegionList)
                {
                    if (gr is GeoPolygon)
                    {
                        GeoPolygon gp = (GeoPolygon)gr;
                        // A polygon whose vertex list was never accepted by the Vertexes setter is
                        // skipped and not counted.
                        if (gp.Vertexes != null)
                        {
                            aNumOfRegionsExported += 1;

                            //  <Placemark>
                            aWriter.WriteStartElement(TAG_KML_PLACEMARK);

                            aWriter.WriteElementString(TAG_KML_NAME, gp.RegionID);
                            aWriter.WriteElementString(TAG_KML_STYLEURL, "#trans-blue");
                            //      <Polygon>
                            aWriter.WriteStartElement(TAG_KML_POLYGON);
                            aWriter.WriteElementString(TAG_KML_TESSELLATE, "1");

                            //          <outerBoundaryIs>
                            aWriter.WriteStartElement(TAG_KML_OUTBOUND);

                            //              <LinearRing>
                            aWriter.WriteStartElement(TAG_KML_LINEARRING);
                            // The capacity is only an initial size estimate; the builder grows as
                            // needed.
                            StringBuilder sbCoordTmp = new StringBuilder(
                                (gp.Vertexes.Count + 1) * 23 + 50);
                            int iCountTmp = 0;
                            // KML tuples are written as "longitude,latitude", culture-independent
                            // via XmlConvert, separated by single spaces with no trailing space.
                            foreach (PointLatLong xy in gp.Vertexes)
                            {
                                sbCoordTmp.Append(XmlConvert.ToString(xy.Longitude));
                                sbCoordTmp.Append(',');
                                sbCoordTmp.Append(XmlConvert.ToString(xy.Latitude));
                                if (iCountTmp < gp.Vertexes.Count - 1)
                                {
                                    sbCoordTmp.Append(' ');
                                }
                                iCountTmp++;
                            }
                            // KML rings must be closed, so the first vertex is repeated when the
                            // last differs. Example: vertices (10, 20), (10, 30), (20, 30) as
                            // latitude and longitude give "20,10 30,10 30,20 20,10". Re-importing
                            // such a file keeps the repeated point, so the polygon comes back with
                            // one extra vertex.
                            if (!gp.Vertexes[0].Equals(gp.Vertexes[iCountTmp - 1]))
                            {
                                sbCoordTmp.Append(' ');
                                sbCoordTmp.Append(XmlConvert.ToString(gp.Vertexes[0].Longitude));
                                sbCoordTmp.Append(',');
                                sbCoordTmp.Append(XmlConvert.ToString(gp.Vertexes[0].Latitude));
                            }
                            // The three end calls below must match the three start calls above in
                            // reverse order: LinearRing, outerBoundaryIs and Polygon.
                            aWriter.WriteElementString(
                                TAG_KML_COORDINATES, sbCoordTmp.ToString());
                            aWriter.WriteEndElement();  //              </LinearRing>
                            aWriter.WriteEndElement();  //          </outerBoundaryIs>
                            aWriter.WriteEndElement();  //        </Polygon>

                            //     </Placemark>
                            aWriter.WriteEndElement();

                        }
                    }
                }
                // Closes Document and the kml root; an empty region list still produces a valid
                // document holding only the name and style.
                aWriter.WriteEndElement();  // </Document>
                aWriter.WriteEndElement();  // </kml>
                aWriter.WriteEndDocument();

                // Flushing pushes buffered output to the underlying stream or StringWriter before
                // the caller reads or closes it.
                aWriter.Flush();
            }
            catch (Exception ex)
            {
                // Any writer failure is rethrown as a LocationServicesException with the file-IO
                // tag, carrying the original message.
                throw new LocationServicesException(
                    hr.hResultTag.HRESULT_ERROR_FILE_IO,
                    ex.Message);
            }
        }

        /// <summary>
        /// Converts the values of a collection of 
        /// GeoFences to its equivalent XML document representation using 
        /// the specified XmlTextWriter and XMLFileFormat.
        /// </summary>
        /// <param name="aWriter">
        /// The XmlTextWriter to write the XML content to.
        /// </param>
        /// <param name="aDocTitle">
        /// The XML document title.
        /// </param>
        /// <param name="aRegionList">
        /// The collection of GeoFences to convert the XML form.
        /// </param>
        /// <param name="aNumOfRegionsExported">Return count of GeoFences exported.</param>
        internal static void ExportGeoFencesGeoRSS_Simple(ref XmlTextWriter aWriter,
            string aDocTitle,
            IList<GeoRegion> aRegionList,
            ref int aNumOfRegionsExported)
        {
            // Reset first so the caller sees only the regions written by this call.
            aNumOfRegionsExported = 0;
            try
            {
                aWriter.WriteStartDocument();
                aWriter.WriteStartElement(TAG_RSS);
                aWriter.WriteAttributeString("version", "2.0");
                aWriter.WriteAttributeString("xmlns", "georss", 
                    null, "http://www.georss.org/georss");

                //Channel
                aWriter.WriteStartElement(TAG_RSS_CHANNEL);
                //Channel part 1
                aWriter.WriteElementString(TAG_RSS_TITLE, aDocTitle);
                aWriter.WriteElementString(TAG_RSS_DESC, TEXT_RSS_DESC);
                // The current UTC time is formatted with the invariant culture; the backslash
                // makes M literal, so the value ends in the text GMT.
                aWriter.WriteElementString(TAG_RSS_PUBDATE,
                    DateTime.UtcNow.ToString(GEORSS_TIMESTAMP_FORMAT, CultureInfo.InvariantCulture));

                // Unlike the KML export, both polygons and circles are written here, each as one
                // item.
                foreach (GeoRegion gr in aRegionList)
                {
                    if (gr is GeoPolygon)
                    {
                        GeoPolygon gp = (GeoPolygon)gr;
                        // Polygons without accepted vertices are skipped and not counted.
                        if (gp.Vertexes != null)
                        {
                            aNumOfRegionsExported += 1;

                            aWriter.WriteStartElement(TAG_RSS_ITEM);
                            aWriter.WriteElementString(TAG_RSS_GUID, gp.RegionID);
                            // The description element is written only for non-empty descriptions,
                            // which the importer reads back into Description.
                            if (gp.Description != null && gp.Description.Length > 0)
                                aWriter.WriteElementString(TAG_RSS_DESC, gp.Description);
                            // Item - part 1
                            aWriter.WriteElementString(TAG_RSS_PUBDATE,
                                DateTime.UtcNow.ToString(GEORSS_TIMESTAMP_FORMAT, CultureInfo.InvariantCulture));
                            // The capacity is only an initial estimate; the builder grows as
                            // needed.
                            StringBuilder sbCoordTmp = new StringBuilder(
                                (gp.Vertexes.Count + 1) * 23 + 50);
                            int iCountTmp = 0;
                            foreach (PointLatLong xy in gp.Vertexes)
                            {
                                sbCoordTmp.Append(XmlConvert.ToString(xy.Latitude));
                                sbCoordTmp.Append(' ');
                                sbCoordTmp.Append(XmlConvert.ToString(xy.Longitude));
                                if (iCountTmp < gp.Vertexes.Count - 1)
                                {
                                    sbCoordTmp.Append(' ');
                                }
                                iCountTmp++;
                            }
                            // GeoRSS pairs are "latitude longitude" separated by spaces, and the
                            // ring is closed by repeating the first vertex. Example: (10, 20),
                            // (10, 30), (20, 30) gives "10 20 10 30 20 30 10 20".
                            if (!gp.Vertexes[0].Equals(gp.Vertexes[iCountTmp - 1]))
                            {
                                sbCoordTmp.Append(' ');
                                sbCoordTmp.Append(XmlConvert.ToString(gp.Vertexes[0].Latitude));
                                sbCoordTmp.Append(' ');
                                sbCoordTmp.Append(XmlConvert.ToString(gp.Vertexes[0].Longitude));

                            }
                            aWriter.WriteElementString(
                                TAG_GEORSS_POLYGON, sbCoordTmp.ToString());
                            aWriter.WriteEndElement();  // </item>
                        }
                    }
                    else if (gr is GeoCircle)
                    {
                        // Circles are always counted and written; the CenterPoint is read without
                        // a null check, so a missing center causes the wrapping exception below.
                        GeoCircle gc = (GeoCircle)gr;
                        aNumOfRegionsExported += 1;

                        aWriter.WriteStartElement(TAG_RSS_ITEM);
                        aWriter.WriteElementString(TAG_RSS_GUID, gc.RegionID);
                        if (gc.Description != null && gc.Description.Length > 0)
                            aWriter.WriteElementString(TAG_RSS_DESC, gc.Description);
                        // Item - part 1
                        aWriter.WriteElementString(TAG_RSS_PUBDATE,
                            DateTime.UtcNow.ToString(GEORSS_TIMESTAMP_FORMAT, CultureInfo.InvariantCulture));
                        // Invariant formatting keeps '.' as the decimal separator, matching the
                        // InvariantCulture parsing on import. Example: center (45.5, -122.6),
                        // radius 500 gives "45.5 -122.6 500".
                        String sCircle = String.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", 
                            gc.CenterPoint.Latitude,
                            gc.CenterPoint.Longitude,
                            gc.RadiusInMeters);
                        aWriter.WriteElementString(
                            TAG_GEORSS_CIRCLE, sCircle);
                        aWriter.WriteEndElement();  // </item>

                    }
                }

                aWriter.WriteEndElement();  // </channel>
                aWriter.WriteEndElement();  // </rss>
                aWriter.WriteEndDocument();

                // Flushes after closing channel and rss so the whole document reaches the
                // underlying writer before the caller uses it.
                aWriter.Flush();
            }
            catch (Exception ex)
            {
                // Writer failures surface as LocationServicesException with the file-IO tag, so
                // callers handle one exception type for both formats.
                throw new LocationServicesException(
                    hr.hResultTag.HRESULT_ERROR_FILE_IO,
                    ex.Message);
            }
        }

        #endregion
        #endregion Internal Static Methods
    }
}
