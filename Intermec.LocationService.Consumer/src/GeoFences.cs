using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;

namespace Intermec.LocationService.Consumer
{
    /// <summary>
    /// A collection of <b>GeoRegion</b> objects.
    /// </summary>
    public class GeoFences : Collection<GeoRegion>
    {
        #region Constructor

        /// <summary>
        /// Constructs an empty <b>GeoFences</b> collection.
        /// </summary>
        public GeoFences()
        {
        }

        /// <summary>
        /// Construct a <b>GeoFences</b> collection that contains the elements 
        /// from the specified collection.
        /// Shallow copy of GeoRegion objects in the specified collection.
        /// </summary>
        /// <param name="aRegionList">
        /// A collection containing GeoRegion objects to add to this instance.
        /// </param>
        public GeoFences(IList<GeoRegion> aRegionList)
            : base(aRegionList)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Imports GeoFences in specified XML document and 
        /// appends them to this GeoFences instance.
        /// </summary>
        /// <param name="aXMLFilePath">
        /// The file name for the Extensible Markup Language (XML) file.
        /// </param>
        public void Import(string aXMLFilePath)
        {
            // Append is the default, so existing fences are kept.
            Import(aXMLFilePath, ImportOptions.Append);
        }

        /// <summary>
        /// Imports GeoFences in specified XML document.
        /// </summary>
        /// <param name="aXMLFilePath">
        /// The file name for the Extensible Markup Language (XML) file.
        /// </param>
        /// <param name="aImportOpt">
        /// An ImportOptions object that determines whether or not existing 
        /// GeoFences in this GeoFences instance are discarded.
        /// </param>
        public void Import(string aXMLFilePath, ImportOptions aImportOpt)
        {
            // The file is read before the collection is cleared. If the import throws, Replace
            // leaves the existing contents untouched. A null result with Replace still leaves the
            // collection empty.
            List<GeoRegion> regionsTmp = XMLSupport.ImportGeoFences(aXMLFilePath);
            if (aImportOpt == ImportOptions.Replace)
                Items.Clear();
            if (regionsTmp != null)
            {
                foreach (GeoRegion r in regionsTmp)
                {
                    // Items is the inner list of Collection<T>, so these adds bypass InsertItem.
                    // Regions with a RegionID already present are added again.
                    Items.Add(r);
                }
            }
        }

        /// <summary>
        /// Exports all GeoFences in this instance to a specified file path.
        /// </summary>
        /// <param name="aXMLFilePath">
        /// The file name for the Extensible Markup Language (XML) file.
        /// </param>
        /// <param name="aFormat">
        /// An XMLFileFormats object representing the XML format to use for 
        /// this XML document.
        /// </param>
        public void Export(string aXMLFilePath, XMLFileFormats aFormat)
        {
            int iCount = 0;
            XmlTextWriter xtw = null;
            try
            {
                // A null encoding makes XmlTextWriter write UTF-8 and omit the encoding attribute.
                // Creation failures lose their original exception type; only the message is
                // carried into LocationServicesException.
                xtw = new XmlTextWriter(aXMLFilePath, null);
            }
            catch (Exception ex)
            {
                throw new LocationServicesException(
                    hr.hResultTag.HRESULT_ERROR_FILE_IO,
                    ex.Message);
            }
            try
            {
                // The title is the text after the last backslash. "\\Temp\\fences.kml" gives
                // "fences.kml", and a path with no backslash is used whole. Forward slashes are
                // not split on.
                int iPos = aXMLFilePath.LastIndexOf('\\');
                string strTitle = null;
                if (iPos >= 0)
                {
                    strTitle = aXMLFilePath.Substring(iPos + 1);
                }
                else
                {
                    strTitle = aXMLFilePath; 
                }

                //Use indenting for readability
                xtw.Formatting = Formatting.Indented;

                // The file has already been created at this point. An unknown format writes
                // nothing, leaves iCount at 0 and reaches the no-export code below.
                switch (aFormat)
                {
                    case XMLFileFormats.KML:
                        XMLSupport.ExportGeoFencesKml(ref xtw, strTitle, Items, ref iCount);
                        break;
                    case XMLFileFormats.GeoRSS_Simple:
                        XMLSupport.ExportGeoFencesGeoRSS_Simple(ref xtw, strTitle, Items, ref iCount);
                        break;
                    default:
                        break;
                }
            }
            finally
            {
                // Runs even when an exporter throws, so the file handle is released before the
                // exception propagates.
                xtw.Close();
            }
            // An export with nothing written is reported through a result code, not an exception,
            // and the file stays on disk.
            if (iCount == 0)
            {
                hr.hResult = hr.hResultTag.HRESULT_ERROR_NO_GEOFENCE_EXPORTED;
            }
        }

        /// <summary>
        /// Converts this GeoFences instance to an XML string.
        /// If there is no GeoFences in this instance, return null.
        /// </summary>
        /// <param name="aFormat">
        /// An XMLFileFormats object representing the XML format to use
        /// in the new XML document.
        /// </param>
        /// <returns>The XML string.</returns>
        internal string ToString(XMLFileFormats aFormat)
        {
            // Returns null when nothing was exported, when the format is unknown, or when any
            // exception occurs. Callers cannot tell these cases apart.
            string strTmp = null;
            int iCount = 0;
            TextWriter tw = new StringWriter();
            XmlTextWriter xtw = null;
            try
            {
                xtw = new XmlTextWriter(tw);
            }
            catch (Exception)
            {
                return null;
            }

            try
            {
                // There is no file name here, so a fixed title is passed to the exporters.
                string strTitle = "ToString";
                // No indentation, so the string carries no added whitespace between elements.
                xtw.Formatting = Formatting.None;
                switch (aFormat)
                {
                    case XMLFileFormats.KML:
                        XMLSupport.ExportGeoFencesKml(ref xtw, strTitle, Items, ref iCount);
                        break;
                    case XMLFileFormats.GeoRSS_Simple:
                        XMLSupport.ExportGeoFencesGeoRSS_Simple(ref xtw, strTitle, Items, ref iCount);
                        break;
                    default:
                        break;
                }
                // The StringWriter is read only when at least one fence was written, which keeps
                // the null-on-empty rule.
                if (iCount > 0)
                {
                    strTmp = tw.ToString();
                }
            }
            catch (Exception)
            {}
            finally
            {
                tw.Close();
                xtw.Close();
            }
            return strTmp;
        }

        #endregion

        #region Public Enums

        /// <summary>
        /// Describes the import options
        /// </summary>
        public enum ImportOptions
        {
            /// <summary>
            /// Appends the GeoFences to this instance.
            /// </summary>
            Append = 1,
            /// <summary>
            /// Replaces the contents of this instance with GeoFences.
            /// </summary>
            Replace = 2,
        }

        /// <summary>
        /// Describes the types of XML formats supported for 
        /// exporting the GeoFences.
        /// </summary>
        public enum XMLFileFormats
        {
            /// <summary>
            /// Keyhole Markup Language (KML)
            /// </summary>
            KML = 1,
            /// <summary>
            /// GeoRSS simple encoding in AtomPub 
            /// HTTP POST Binding (RFC5023)
            /// </summary>
            GeoRSS_Simple = 2,
        };

        #endregion
    }

    /// <summary>
    /// Provides data for the <b>GeoFenceEvent</b>.
    /// </summary>
    public class GeoFenceEventArgs : EventArgs
    {
        #region Private Declarations

        /// <summary>
        /// Geographical region identifier
        /// </summary>
        internal string m_sRegionID;

        /// <summary>
        /// The type of this event
        /// </summary>
        internal EventTypes m_EventType;

        /// <summary>
        /// Location object
        /// </summary>
        internal LocationData m_LocationData;

        #endregion Private Declarations

        #region Constructor

        /// <summary>
        /// Constructs a <b>GeofenceEventArgs</b> object with the specified values.
        /// </summary>
        /// <param name="aRegionID">
        /// The identifier for the <b>GeoRegion</b> 
        /// for which the event was triggered.
        /// </param>
        /// <param name="aEventType">
        /// A <see cref="EventTypes"/> object that specifies
        /// the transition event type that triggered this event.
        /// </param>
        /// <param name="aLocData">
        /// The last reported Global Positioning System (GPS) <b>Location</b> 
        /// that triggered the event.
        /// </param>
        internal GeoFenceEventArgs(
            string aRegionID, EventTypes aEventType, LocationData aLocData)
        {
            // Stored as given without validation; null region IDs and locations pass through
            // unchanged. The public properties are read-only.
            m_sRegionID = aRegionID;
            m_EventType = aEventType;
            m_LocationData = aLocData;
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Gets the geographical region identifier
        /// </summary>
        public string RegionID
        {
            get { return m_sRegionID; }
        }

        /// <summary>
        /// Gets the type of this event
        /// </summary>
        public EventTypes EventType
        {
            get { return m_EventType; }
        }

        /// <summary>
        /// Gets the location object the trigger the event.
        /// </summary>
        public LocationData TriggerLocation
        {
            get { return m_LocationData; }
        }

        #endregion Public Properties

        #region Public Enums

        /// <summary>
        /// Describes the Geofence transition event types.
        /// </summary>
        public enum EventTypes
        {
            /// <summary>
            /// Entered a region or crossing from the outside to the inside of a 
            /// region's boundary.
            /// </summary>
            EnterFence = 1,
            /// <summary>
            /// Left a region or crossing from the inside to the outside of a 
            /// region's boundary.
            /// </summary>
            ExitFence = 2,
        };

        #endregion
    }
}
