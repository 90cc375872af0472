using System;
using System.Threading;

namespace Intermec.LocationService.Consumer.Example
{
    /// <summary>
    /// Example of the consumer library: imports geofences, exports them to the
    /// other format, then follows the Location Service until it shuts down.
    /// </summary>
    internal class Program
    {
        #region Private Declarations

        /// <summary>
        /// Set when the Location Service shuts down.
        /// </summary>
        private static ManualResetEvent m_Shutdown = new ManualResetEvent(false);

        #endregion Private Declarations

        #region Methods

        /// <summary>
        /// Runs the example.
        /// </summary>
        /// <param name="aArgs">The geofence file (KML or GeoRSS) and the export path.</param>
        /// <returns>0 when done, 1 on a usage or Location Services error.</returns>
        private static int Main(string[] aArgs)
        {
            // Exactly two arguments are accepted: the geofence file to import and the path to
            // export to. Any other count prints usage and returns 1 before anything is opened.
            if (aArgs.Length != 2)
            {
                Console.Error.WriteLine("usage: LocationServiceExample.exe FENCEFILE EXPORTPATH");
                return 1;
            }
            try
            {
                GeoFences fences = new GeoFences();
                fences.Import(aArgs[0]);
                foreach (GeoRegion region in fences)
                {
                    Console.WriteLine(Describe(region));
                }
                // Export runs before the receiver is opened. Export reports its own Location
                // Services errors and does not rethrow them, so a failed export does not stop the
                // rest of the example.
                Export(fences, aArgs[0], aArgs[1]);

                // A null control means the receiver calls the handlers below directly on its
                // worker thread instead of posting them through a form's BeginInvoke.
                using (LocationReceiver receiver = new LocationReceiver(null))
                {
                    receiver.UpdateLocationData();
                    LocationData here = receiver.CurrentLocation;
                    Console.WriteLine("Location: " + Describe(here));
                    foreach (GeoRegion region in fences)
                    {
                        // Only circles have a single centre, so polygons are skipped in this
                        // distance listing.
                        GeoCircle circle = region as GeoCircle;
                        if (circle != null)
                        {
                            Console.WriteLine("  {0:F1} m to the centre of {1}", circle.CenterPoint.GetDistance(
                                new PointLatLong(here.Latitude, here.Longitude),
                                LocationData.DistanceUnitTypes.Meters), circle.RegionID);
                        }
                    }

                    // With no control, these handlers run on the receiver's worker thread, not on
                    // the thread running Main.
                    receiver.LocationNotify += delegate(object aSender, LocationData aLocation)
                    {
                        Console.WriteLine("LocationNotify: " + Describe(aLocation));
                    };
                    receiver.GeoFenceEvent += delegate(object aSender, GeoFenceEventArgs aEventArgs)
                    {
                        Console.WriteLine("GeoFenceEvent: {0} {1} at {2}",
                            aEventArgs.EventType, aEventArgs.RegionID, Describe(aEventArgs.TriggerLocation));
                    };
                    receiver.LocationServerShutdown += delegate(object aSender, EventArgs aEventArgs)
                    {
                        // The main thread is blocked on this event below. Setting it is the only
                        // thing that lets StopGeoFencing and the disposal run.
                        m_Shutdown.Set();
                        Console.WriteLine("LocationServerShutdown");
                    };
                    // The handlers are attached before geofencing starts because the worker raises
                    // an enter or exit event only when GeoFenceEvent already has a handler. A
                    // delay of 0 is allowed.
                    receiver.StartGeoFencing(fences, 0);
                    // This blocks until the shutdown handler sets the event. Nothing else ends the
                    // wait.
                    m_Shutdown.WaitOne();
                    receiver.StopGeoFencing();
                }
                return 0;
            }
            catch (LocationServicesException ex)
            {
                // Only Location Services errors are turned into exit code 1. Any other exception
                // propagates out of Main.
                Console.Error.WriteLine("Location Services error {0}: {1}", ex.hResult, ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Exports the geofences to the format that the imported file is not in.
        /// </summary>
        /// <param name="aFences">The geofences.</param>
        /// <param name="aImportPath">The imported file; KML when it ends in .kml.</param>
        /// <param name="aExportPath">The file to export to.</param>
        private static void Export(GeoFences aFences, string aImportPath, string aExportPath)
        {
            // The export goes to the format the import is not in. A name ending in ".kml" (any
            // case) is exported as simple GeoRSS, and any other name is exported as KML.
            GeoFences.XMLFileFormats format =
                aImportPath.EndsWith(".kml", StringComparison.OrdinalIgnoreCase)
                ? GeoFences.XMLFileFormats.GeoRSS_Simple : GeoFences.XMLFileFormats.KML;
            try
            {
                aFences.Export(aExportPath, format);
                Console.WriteLine("Exported to {0} as {1}", aExportPath, format);
            }
            catch (LocationServicesException ex)
            {
                // The failure is written to standard output and swallowed, so Main carries on.
                Console.WriteLine("Export as {0} failed: {1}", format, ex.Message);
            }
        }

        /// <summary>
        /// Describes a region.
        /// </summary>
        /// <param name="aRegion">The region.</param>
        /// <returns>One line of text.</returns>
        private static string Describe(GeoRegion aRegion)
        {
            // The parentheses are added whenever Description is not null, so an empty description
            // gives "A ()" for region "A".
            string text = aRegion.RegionID + (aRegion.Description != null ? " (" + aRegion.Description + ")" : "");
            GeoCircle circle = aRegion as GeoCircle;
            if (circle != null)
            {
                return string.Format("Circle {0}: centre {1}, {2}, radius {3} m", text,
                    circle.CenterPoint.Latitude, circle.CenterPoint.Longitude, circle.RadiusInMeters);
            }
            // Every region that is not a GeoCircle must be a GeoPolygon. Any other GeoRegion type
            // fails the cast below with InvalidCastException.
            text = "Polygon " + text + ":";
            foreach (PointLatLong vertex in ((GeoPolygon)aRegion).Vertexes)
            {
                text += string.Format(" ({0}, {1})", vertex.Latitude, vertex.Longitude);
            }
            return text;
        }

        /// <summary>
        /// Describes a location.
        /// </summary>
        /// <param name="aLocation">The location, or null.</param>
        /// <returns>One line of text.</returns>
        private static string Describe(LocationData aLocation)
        {
            // A null location gives placeholder text rather than an exception.
            if (aLocation == null)
                return "(no location)";
            // The "u" format writes UTCTime in sortable form ending in 'Z'. It does not convert
            // the value to UTC.
            return string.Format("{0}, {1}, altitude {2} m, ID {3}, {4} at {5:u}",
                aLocation.Latitude, aLocation.Longitude, aLocation.Altitude,
                aLocation.LocationID, aLocation.LocationDescription, aLocation.UTCTime);
        }

        #endregion Methods
    }
}
