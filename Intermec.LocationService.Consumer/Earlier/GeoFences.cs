using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;

namespace Intermec.LocationService.Consumer
{
    /// <summary>
    /// A collection of geofences (<see cref="GeoRegion"/> classes).
    /// </summary>
    /// <remarks>
    /// <para>
    /// A file with KML (Keyhole Markup Language) or GeoRSS-
    /// Simple format for geofence regions can be imported into GeoFences
    /// with <see cref="GeoFences.Import(string)"/>.
    /// </para>
    /// </remarks>
    /// 
    public class GeoFences : Collection<GeoRegion>
    {
        /// <summary>  
        /// File formats for exported contents. There are two file formats - 
        /// <see cref="XMLFileFormats.KML"/> and <see cref="XMLFileFormats.GeoRSS_Simple"/>
        /// </summary>
        /// 
        public enum XMLFileFormats
        {
            /// <summary> Keyhole Markup Language file format. You may find the language 
            /// and file specification at http://www.opengeospatial.org/standards/kml. </summary>
            KML = 0x1,
            /// <summary> RSS w/ GeoRSS-Simple extension file format. You may find the 
            /// language and file specification at http://www.georss.org/. </summary>
            GeoRSS_Simple = 0x2
        }

        /// <summary>  
        /// File import options - <see cref="ImportOptions.Append"/> and <see cref="ImportOptions.Replace"/>
        /// </summary>
        /// 
        public enum ImportOptions
        {
            /// <summary> Appends new GeoRegions to the end of the collection. 
            /// The collection keeps existing GeoRegions and append imported regions.</summary>
            Append = 0x1,
            
            /// <summary> Replaces the whole list of GeoRegions. The collection 
            /// discards existing GeoRegions and imports new GeoRegions from the file.</summary>
            Replace = 0x2
        }

        /// <summary> Create an empty geofence entity. </summary> 
        /// 
        ///<overloads>Creates <see cref="GeoFences"/> collection.</overloads>
        public GeoFences() : base()
        {}

        /// <summary> Create a GeoFences entity holding the regions of <paramref name="aRegionList"/>. </summary> 
        /// <param name="aRegionList">List of <see cref="GeoRegion"/> to be added to this collection.</param> 
        /// 
        public GeoFences(IList<GeoRegion> aRegionList) : base(aRegionList)
        {}

        /// <summary>
        /// Imports a geofences collection from a KML or GeoRSS XML file and appends
        /// imported geofences to this collection.
        /// </summary>
        /// <param name="aXMLFilePath">File path to an input XML file.</param>
        /// 
        /// <exception cref="LocationServicesException">Thrown when aXMLFilePath value is empty or 
        /// XML file integrity validation error</exception>
        /// 
        public void Import(string aXMLFilePath)
        {
            // The single-argument form always appends.
            Import(aXMLFilePath, ImportOptions.Append);
        }

        /// <summary>
        /// Imports a geofences collection from a KML or GeoRSS XML file, and replaces
        /// or appends imported geofences to this collection.
        /// </summary>
        /// <param name="aXMLFilePath">File path to an input XML file.</param>
        /// <param name="aImportOpt">
        /// <see cref="Intermec.LocationService.Consumer.GeoFences.ImportOptions"/>s - 
        /// <see cref="ImportOptions.Append"/> and <see cref="ImportOptions.Replace"/>
        /// </param>
        /// 
        /// <exception cref="LocationServicesException">Thrown when aXMLFilePath value is empty or 
        /// XML file integrity validation error</exception>
        /// 
        public void Import(string aXMLFilePath, ImportOptions aImportOpt)
        {
            // The file is read before anything is cleared, so if it throws, the collection is
            // unchanged even with Replace.
            List<GeoRegion> regionList = XMLSupport.ImportGeoFences(aXMLFilePath);
            if (aImportOpt == ImportOptions.Replace)
            {
                // With Replace and a null result, the collection ends up empty.
                this.Items.Clear();
            }
            
            if (regionList != null) 
            {
                foreach (GeoRegion aRegion in regionList)
                {
                    // Adding through Items goes straight to the inner list and bypasses
                    // Collection<T>.InsertItem and any override of it.
                    this.Items.Add(aRegion);
                }
            }				
        }
        
        /// <summary> Exports this geofences collection to a XML file in KML or GeoRSS format. </summary> 
        /// <param name="aXMLFilePath">File path to an output XML file.</param> 
        /// <param name="aFormat"> 
        /// <see cref="Intermec.LocationService.Consumer.GeoFences.XMLFileFormats"/>s - 
        /// <see cref="XMLFileFormats.KML"/> and <see cref="XMLFileFormats.GeoRSS_Simple"/>
        /// </param> 
        /// <exception cref="LocationServicesException">Thrown when aXMLFilePath value is empty or 
        /// XML file integrity validation error</exception>
        /// 
        public void Export(string aXMLFilePath, XMLFileFormats aFormat)
        {
            int exportedCnt = 0;
            // Created outside the main try, so the finally below only ever closes a writer that
            // was actually opened.
            XmlTextWriter aXMLWriter = null;
            try
            {
                // Creates or overwrites the file. A null encoding makes XmlTextWriter write UTF-8.
                aXMLWriter = new XmlTextWriter(aXMLFilePath, null);
            }
            catch(Exception aEx)
            {
                // Open failures such as a bad path or denied access surface as the documented
                // LocationServicesException with the export-file error code.
                throw new LocationServicesException((int)HRESULTS.E_EXPORT_FILE_ERROR, aEx.Message);
            }

            try
            {
                // Keeps only the text after the last backslash, so "C:\data\zones.kml" gives
                // "zones.kml". A name with no backslash is used whole.
                int i = aXMLFilePath.LastIndexOf('\\');
                string strPathless = null;
                if (i >= 0)
                {
                    strPathless = aXMLFilePath.Substring(i + 1);
                }
                else
                {
                    strPathless = aXMLFilePath;
                }

                aXMLWriter.Formatting = Formatting.Indented;

                // A value outside the two formats matches no case, leaving the created file empty.
                switch(aFormat)
                {
                    case XMLFileFormats.KML:
                        XMLSupport.ExportGeoFencesKml(ref aXMLWriter, 
                                                      strPathless,
                                                      this.Items, 
                                                      ref exportedCnt);
                        break;
                    
                    case XMLFileFormats.GeoRSS_Simple:
                        XMLSupport.ExportGeoFencesGeoRSS_Simple(ref aXMLWriter, 
                                                                strPathless, 
                                                                this.Items, 
                                                                ref exportedCnt);
                        break;
                }
            }
            finally
            {
                // Runs even when an exporter throws, so the file is released before the exception
                // propagates.
                aXMLWriter.Close();
            }
            
            // Exporting zero regions does not throw. The file is still written and only the status
            // code is set.
            if (exportedCnt == 0)
                hr.hResult = (int)HRESULTS.S_NO_REGION_EXPORTED;
        }

        /// <summary> Returns geofence contents in XML document form. </summary> 
        /// <param name="aFormat"> 
        /// <see cref="XMLFileFormats.KML"/> and <see cref="XMLFileFormats.GeoRSS_Simple"/>
        /// </param> 
        /// <returns>An XML generated out of this geofence collection in the specified format, 
        /// or null when nothing could be exported</returns>
        /// 
        internal string ToString(XMLFileFormats aFormat)
        {
            string retVal = null;
            int exportedCnt = 0;
            TextWriter str = new StringWriter();
            XmlTextWriter aXMLWriter = null;
            
            try
            {
                aXMLWriter = new XmlTextWriter(str);
            }
            catch (Exception aEx)
            {
                // The assert reports only in debug builds. Release builds just return null.
                Debug.Assert(false, "Could not open XMLTextWriter: " + aEx.Message);
                return null;
            }

            try
            {
                string strPathless = "ToString";
                // No indentation, so the returned XML is compact.
                aXMLWriter.Formatting = Formatting.None;

                switch(aFormat)
                {
                    case XMLFileFormats.KML:
                        XMLSupport.ExportGeoFencesKml(ref aXMLWriter,
                                                      strPathless,
                                                      this.Items,
                                                      ref exportedCnt);
                        break;

                    case XMLFileFormats.GeoRSS_Simple:
                        XMLSupport.ExportGeoFencesGeoRSS_Simple(ref aXMLWriter,
                                                                strPathless,
                                                                this.Items,
                                                                ref exportedCnt);
                        break;
                }

                // Returns null rather than an empty document when no region was exported.
                if (exportedCnt > 0)
                {
                    retVal = str.ToString();
                }
            }
            catch (Exception)
            {
                // export failure leaves the result null
            }
            finally
            {
                str.Close();
                aXMLWriter.Close();
            }

            // Null means the writer could not be created, nothing was exported, or an exporter
            // threw.
            return retVal;
        }
    }
}
