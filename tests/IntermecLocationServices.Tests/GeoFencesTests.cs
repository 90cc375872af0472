/*
 * Exercises GeoFences import and export against KML and GeoRSS files written into a new temporary
 * folder for each test instance, which Dispose deletes again. Each test builds a GeoFences
 * collection and either imports a file written by Write or exports one and imports it back. It
 * then checks the region types, IDs, descriptions and coordinates that come out. Failures go
 * through AssertError, which the other test classes also call through a static import. Test
 * parallelization is turned off for the whole assembly, so tests that change the thread culture or
 * process environment variables can't overlap.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Intermec.LocationService.Consumer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IntermecLocationServices.Tests
{
    public class GeoFencesTests : IDisposable
    {
        /// <summary>
        /// Two KML placemarks. Dock1 is a closed ring of four longitude,latitude pairs. Yard2 has
        /// three pairs and doesn't repeat its first point, yet it still imports, as the count of 2
        /// below shows.
        /// </summary>
        const string Kml = @"<?xml version=""1.0""?>
<kml xmlns=""http://www.opengis.net/kml/2.2""><Document><name>t</name>
 <Placemark><name>Dock1</name><Polygon><outerBoundaryIs><LinearRing>
  <coordinates>-122.1,47.1 -122.0,47.1 -122.0,47.2 -122.1,47.1</coordinates>
 </LinearRing></outerBoundaryIs></Polygon></Placemark>
 <Placemark><name>Yard2</name><Polygon><outerBoundaryIs><LinearRing>
  <coordinates>10,50 11,50 11,51</coordinates>
 </LinearRing></outerBoundaryIs></Polygon></Placemark>
</Document></kml>";

        /// <summary>
        /// GeoRSS puts latitude first and separates numbers with spaces, the reverse of KML. The
        /// third number of the circle is its radius, read back as RadiusInMeters 250. Each guid
        /// becomes the RegionID and each description becomes the Description.
        /// </summary>
        const string GeoRss = @"<?xml version=""1.0""?>
<rss version=""2.0"" xmlns:georss=""http://www.georss.org/georss""><channel><title>t</title>
 <item><guid>Gate</guid><description>Main gate</description>
  <georss:polygon>45 -93 45 -92 46 -92 45 -93</georss:polygon></item>
 <item><guid>Hub</guid><description>Hub area</description>
  <georss:circle>47.5 -122.3 250</georss:circle></item>
</channel></rss>";

        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own GUID-named
        /// folder, created by the constructor and removed by Dispose.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public GeoFencesTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive delete also removes files the test exported, not only those made by
            // Write.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Returns the full path that Import takes; each call overwrites any earlier file of the
        /// same name in this test's folder.
        /// </summary>
        string Write(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Both hResult and Message must match exactly. Some messages carry the code as a prefix
        /// such as "515: " and some carry none, so callers pass the text verbatim.
        /// </summary>
        internal static void AssertError(int hResult, string message, Action action)
        {
            LocationServicesException ex = Assert.Throws<LocationServicesException>(action);
            Assert.Equal(hResult, ex.hResult);
            Assert.Equal(message, ex.Message);
        }

        [Fact]
        public void ImportKmlReadsPolygons()
        {
            GeoFences fences = new GeoFences();
            fences.Import(Write("a.kml", Kml));

            Assert.Equal(2, fences.Count);
            GeoPolygon dock = Assert.IsType<GeoPolygon>(fences[0]);
            Assert.Equal("Dock1", dock.RegionID);
            // The closing point is kept, so Dock1 has four vertexes in file order. Each KML
            // "lon,lat" pair is swapped, so "-122.1,47.1" becomes PointLatLong(47.1, -122.1).
            Assert.Equal(4, dock.Vertexes.Count);
            Assert.Equal(new PointLatLong(47.1, -122.1), dock.Vertexes[0]);
            Assert.Equal(new PointLatLong(47.2, -122.0), dock.Vertexes[2]);
            Assert.Equal("Yard2", fences[1].RegionID);
        }

        [Fact]
        public void ImportGeoRssReadsPolygonsCirclesAndDescriptions()
        {
            GeoFences fences = new GeoFences();
            fences.Import(Write("a.xml", GeoRss));

            Assert.Equal(2, fences.Count);
            GeoPolygon gate = Assert.IsType<GeoPolygon>(fences[0]);
            Assert.Equal("Main gate", gate.Description);
            // The third GeoRSS pair "46 -92" maps straight to (46, -92) because GeoRSS already
            // lists latitude first.
            Assert.Equal(new PointLatLong(46, -92), gate.Vertexes[2]);
            GeoCircle hub = Assert.IsType<GeoCircle>(fences[1]);
            Assert.Equal("Hub", hub.RegionID);
            Assert.Equal("Hub area", hub.Description);
            Assert.Equal(new PointLatLong(47.5, -122.3), hub.CenterPoint);
            Assert.Equal(250, hub.RadiusInMeters);
        }

        [Fact]
        public void ImportAppendsOrReplaces()
        {
            GeoFences fences = new GeoFences();
            string kml = Write("a.kml", Kml);
            // This first import runs on an empty collection, so its default option makes no
            // visible difference here.
            fences.Import(kml);
            // Append keeps Dock1 and Yard2 and adds Gate and Hub after them, in file order.
            fences.Import(Write("a.xml", GeoRss), GeoFences.ImportOptions.Append);
            Assert.Equal(new[] { "Dock1", "Yard2", "Gate", "Hub" }, Ids(fences));

            // Replace discards all four existing regions before loading, so only the two KML
            // regions remain.
            fences.Import(kml, GeoFences.ImportOptions.Replace);
            Assert.Equal(new[] { "Dock1", "Yard2" }, Ids(fences));
        }

        /// <summary>
        /// Walks the collection through its GeoRegion enumerator, so the list follows the
        /// collection's own order, matching the indexer order used elsewhere.
        /// </summary>
        static List<string> Ids(GeoFences fences)
        {
            List<string> ids = new List<string>();
            foreach (GeoRegion r in fences)
                ids.Add(r.RegionID);
            return ids;
        }

        [Fact]
        public void ImportOfEmptyPathFails()
        {
            // An empty path fails before any file is read, and this message has no code prefix.
            AssertError(513, "Null or empty file path", () => new GeoFences().Import(""));
        }

        [Fact]
        public void ImportOfOtherXmlFails()
        {
            string path = Write("a.gpx", "<gpx><wpt lat=\"1\" lon=\"2\"/></gpx>");
            // The file is well-formed XML but is neither KML nor GeoRSS, so it is rejected as
            // unsupported rather than as a parse error.
            AssertError(515, "515: Unsupported XML file format.", () => new GeoFences().Import(path));
        }

        [Fact]
        public void ImportOfMalformedXmlFails()
        {
            string path = Write("bad.kml", "this is not xml");
            LocationServicesException ex = Assert.Throws<LocationServicesException>(
                () => new GeoFences().Import(path));
            // Text that isn't XML at all gives 704. Only the code is checked, so the message may
            // change.
            Assert.Equal(704, ex.hResult);
        }

        /// <summary>
        /// Each case is well-formed and recognised, yet its coordinates are unusable: a KML pair
        /// "5" with no latitude, a GeoRSS polygon with an odd count of five numbers, and a circle
        /// with no radius. The KML case has no namespace and the georss prefix is bound to "g", yet
        /// both still reach the 516 parse error instead of 515.
        /// </summary>
        [Theory]
        [InlineData("<kml><Document><Placemark><name>A</name><Polygon><outerBoundaryIs><LinearRing><coordinates>1,2 3,4 5</coordinates></LinearRing></outerBoundaryIs></Polygon></Placemark></Document></kml>")]
        [InlineData("<rss><channel><item><guid>A</guid><georss:polygon xmlns:georss=\"g\">1 2 3 4 5</georss:polygon></item></channel></rss>")]
        [InlineData("<rss><channel><item><guid>A</guid><georss:circle xmlns:georss=\"g\">1 2</georss:circle></item></channel></rss>")]
        public void ImportOfBadCoordinatesFails(string xml)
        {
            string path = Write("c.xml", xml);
            AssertError(516, "516: XML parsing error/missing required tags.", () => new GeoFences().Import(path));
        }

        [Fact]
        public void ExportKmlImportsAgain()
        {
            GeoFences fences = new GeoFences();
            fences.Add(new GeoPolygon("P1", new List<PointLatLong> {
                new PointLatLong(1, 2), new PointLatLong(1, 3), new PointLatLong(2, 3) }));
            string path = Path.Combine(dir, "out.kml");
            fences.Export(path, GeoFences.XMLFileFormats.KML);

            GeoFences back = new GeoFences();
            back.Import(path);
            GeoPolygon p = Assert.IsType<GeoPolygon>(Assert.Single(back));
            Assert.Equal("P1", p.RegionID);
            // Three vertexes go out and four come back, with the first repeated at the end, so the
            // round trip closes the ring.
            Assert.Equal(new[] { new PointLatLong(1, 2), new PointLatLong(1, 3),
                new PointLatLong(2, 3), new PointLatLong(1, 2) }, p.Vertexes);
        }

        [Fact]
        public void ExportGeoRssImportsAgain()
        {
            GeoFences fences = new GeoFences();
            fences.Import(Write("a.xml", GeoRss));
            string path = Path.Combine(dir, "out.xml");
            // GeoRSS_Simple writes both polygons and circles, so guid, description, centre and
            // radius all survive the round trip.
            fences.Export(path, GeoFences.XMLFileFormats.GeoRSS_Simple);

            GeoFences back = new GeoFences();
            back.Import(path);
            Assert.Equal(new[] { "Gate", "Hub" }, Ids(back));
            Assert.Equal(((GeoPolygon)fences[0]).Vertexes, ((GeoPolygon)back[0]).Vertexes);
            GeoCircle hub = Assert.IsType<GeoCircle>(back[1]);
            Assert.Equal("Hub area", hub.Description);
            Assert.Equal(new PointLatLong(47.5, -122.3), hub.CenterPoint);
            Assert.Equal(250, hub.RadiusInMeters);
        }

        [Fact]
        public void ImportAndExportKeepDotDecimalsUnderACommaCulture()
        {
            // The culture is saved here and restored in finally, so a failing assert can't leave
            // de-DE on this thread for later tests.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator. Any parse or format that used the
            // current culture would read "47.1" as 471 or write "47,5".
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                GeoFences fences = new GeoFences();
                fences.Import(Write("a.kml", Kml));
                fences.Import(Write("a.xml", GeoRss), GeoFences.ImportOptions.Append);
                Assert.Equal(new PointLatLong(47.1, -122.1), ((GeoPolygon)fences[0]).Vertexes[0]);
                // fences[3] is Hub: the two KML regions come first, then Gate, then Hub.
                Assert.Equal(new PointLatLong(47.5, -122.3), ((GeoCircle)fences[3]).CenterPoint);
                string path = Path.Combine(dir, "out.xml");
                fences.Export(path, GeoFences.XMLFileFormats.GeoRSS_Simple);
                // The exact text shows export writes dot decimals and writes the radius 250 with
                // no fractional part, even under a comma culture.
                Assert.Contains("<georss:circle>47.5 -122.3 250</georss:circle>", File.ReadAllText(path));

                GeoFences back = new GeoFences();
                back.Import(path);
                Assert.Equal(((GeoPolygon)fences[0]).Vertexes, ((GeoPolygon)back[0]).Vertexes);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ExportOfNothingFails()
        {
            string path = Path.Combine(dir, "none.kml");
            // Exporting an empty collection raises 523 instead of producing a file with no
            // regions.
            AssertError(523, "523: No valid regions to export.",
                () => new GeoFences().Export(path, GeoFences.XMLFileFormats.GeoRSS_Simple));

            // KML holds polygons only: circles alone export nothing.
            GeoFences circles = new GeoFences();
            circles.Add(new GeoCircle("C1", new PointLatLong(1, 1), 10));
            AssertError(523, "523: No valid regions to export.",
                () => circles.Export(path, GeoFences.XMLFileFormats.KML));
        }
    }
}
