/*
 * Drives LocationReceiver through a line-based feed file whose path is put in the ITCLS_FEED
 * environment variable, then checks the data, events and errors that come out. A feed line is a
 * fix ("lat lon alt ID description"), an ENTER or EXIT region line, a SHUTDOWN line, or a '#' or
 * blank line that is skipped. Fixes are read on demand through UpdateLocationData or pushed
 * through LocationNotify and GeoFenceEvent. Tests that wait for pushed data block on the
 * LocationServerShutdown event that the SHUTDOWN line raises. ITCLS_FEATURE_VERSION selects
 * feature version 1 where a test sets it; otherwise version 2 applies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Intermec.LocationService.Consumer;
using Xunit;
using static IntermecLocationServices.Tests.GeoFencesTests;

namespace IntermecLocationServices.Tests
{
    // Runs LocationReceiver on the ITCLSConsumer.DLL stand-in (stubs/), one test at a time.
    [Collection("ITCLSConsumer stand-in")]
    public class LocationReceiverTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Set by the LocationServerShutdown handler added in Open. Each test instance starts with
        /// a fresh, unset event.
        /// </summary>
        readonly ManualResetEvent shutdown = new ManualResetEvent(false);

        public LocationReceiverTests()
        {
            Directory.CreateDirectory(dir);
            // Environment variables are process-wide, so both are cleared for every test;
            // otherwise a feed or version left by an earlier test would carry over.
            Environment.SetEnvironmentVariable("ITCLS_FEED", null);
            Environment.SetEnvironmentVariable("ITCLS_FEATURE_VERSION", null);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        void Feed(params string[] lines)
        {
            string path = Path.Combine(dir, "feed.txt");
            File.WriteAllLines(path, lines);
            // The receiver looks up this variable when it is opened, so Feed must run before the
            // receiver is constructed.
            Environment.SetEnvironmentVariable("ITCLS_FEED", path);
        }

        LocationReceiver Open()
        {
            LocationReceiver receiver = new LocationReceiver(null);
            // The handler is attached at once, and a ManualResetEvent stays set, so
            // WaitForShutdown also succeeds when SHUTDOWN was reached before the wait began.
            receiver.LocationServerShutdown += delegate { shutdown.Set(); };
            return receiver;
        }

        void WaitForShutdown()
        {
            // The ten-second limit turns a hang into a failure with a readable message.
            Assert.True(shutdown.WaitOne(10000), "no LocationServerShutdown");
        }

        [Fact]
        public void OpenSessionChecksLogAndServer()
        {
            // No feed is set yet, so 202 here shows the log arguments are checked before any
            // connection is tried.
            AssertError(202, "Invalid file name for logging, or invalid destination.",
                () => new LocationReceiver(null, LocationReceiver.LogDestinationValues.FormatFile, null, 0, 1000));
            // With ITCLS_FEED cleared, opening the connection fails with 3.
            AssertError(3, "3: Failed to open a connection to LS Server.", () => new LocationReceiver(null));

            Feed("1 2 3");
            string log = Path.Combine(dir, "ls.log");
            using (new LocationReceiver(null, LocationReceiver.LogDestinationValues.FormatFile, log, 0, 1000))
            {
            }
            // The using block closes the receiver before the log is read. With
            // ITCLS_FEATURE_VERSION unset, the log reports feature version 2.
            Assert.Contains("LocSrvConsumerFeatureVersion: 2", File.ReadAllText(log));
        }

        [Fact]
        public void UpdateLocationDataFillsCurrentLocation()
        {
            // The comment and blank lines are skipped, so the first fix read is the 47.5 line.
            // Everything after the ID, spaces included, becomes the description.
            Feed("# a fix", "", "47.5 -122.25 30.5 LOC1 Main gate", "1 1 1");
            using (LocationReceiver receiver = Open())
            {
                receiver.UpdateLocationData();
                LocationData here = receiver.CurrentLocation;
                Assert.Equal(47.5, here.Latitude);
                Assert.Equal(-122.25, here.Longitude);
                Assert.Equal(30.5, here.Altitude);
                Assert.Equal("LOC1", here.LocationID);
                Assert.Equal("Main gate", here.LocationDescription);
                // The feed has no time field, so the test only checks that UTCTime falls within
                // the last minute.
                Assert.InRange(here.UTCTime, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            }

            Feed("SHUTDOWN");
            using (LocationReceiver receiver = Open())
            {
                // A feed with no fix before SHUTDOWN leaves nothing to read, so UpdateLocationData
                // raises 212.
                AssertError(212, "212: Location data is not available.", () => receiver.UpdateLocationData());
            }
        }

        [Fact]
        public void LocationNotifyDeliversFixesInOrder()
        {
            Feed("1 2 3 A", "ENTER X", "4 5 6 B Second one", "7 8 9 C", "SHUTDOWN");
            List<LocationData> fixes = new List<LocationData>();
            using (LocationReceiver receiver = Open())
            {
                // Adding a handler is enough to start pushed fixes; LocationNotifyEnabled is never
                // set in this test.
                receiver.LocationNotify += delegate(object sender, LocationData ld) { fixes.Add(ld); };
                WaitForShutdown();
            }
            // The ENTER line is not a fix, so three fixes arrive, in feed order.
            Assert.Equal(new[] { "A", "B", "C" }, fixes.ConvertAll(ld => ld.LocationID));
            Assert.Equal(4, fixes[1].Latitude);
            Assert.Equal(5, fixes[1].Longitude);
            Assert.Equal(6, fixes[1].Altitude);
            Assert.Equal("Second one", fixes[1].LocationDescription);
        }

        [Fact]
        public void LocationNotifyEnabledFalseStopsFixes()
        {
            Feed("1 2 3 A", "4 5 6 B", "7 8 9 C", "SHUTDOWN");
            List<string> ids = new List<string>();
            using (LocationReceiver receiver = Open())
            {
                receiver.LocationNotify += delegate(object sender, LocationData ld)
                {
                    ids.Add(ld.LocationID);
                    // Turning notification off from inside the handler stops delivery after A,
                    // although B and C are still in the feed.
                    receiver.LocationNotifyEnabled = false;
                };
                WaitForShutdown();
                Assert.False(receiver.LocationNotifyEnabled);
            }
            Assert.Equal(new[] { "A" }, ids);
        }

        [Fact]
        public void GeoFencingRaisesEventsOfStartedRegions()
        {
            string fences = Path.Combine(dir, "fences.xml");
            File.WriteAllText(fences, "<rss><channel><item><guid>Hub</guid>" +
                "<georss:circle xmlns:georss=\"g\">1 2 50</georss:circle></item></channel></rss>");
            GeoFences geoFences = new GeoFences();
            geoFences.Import(fences);
            Feed("1 2 3 A", "ENTER Hub", "ENTER Other", "5 6 7 B", "EXIT Hub", "SHUTDOWN");
            List<GeoFenceEventArgs> events = new List<GeoFenceEventArgs>();
            using (LocationReceiver receiver = Open())
            {
                receiver.GeoFenceEvent += delegate(object sender, GeoFenceEventArgs e) { events.Add(e); };
                // Only regions in the imported set raise events, so "ENTER Other" raises nothing.
                // Each event carries the last fix before its line: the enter event carries A at
                // latitude 1, and the exit event carries B.
                receiver.StartGeoFencing(geoFences, 0);
                WaitForShutdown();
                receiver.StopGeoFencing();
            }
            Assert.Equal(2, events.Count);
            Assert.Equal("Hub", events[0].RegionID);
            Assert.Equal(GeoFenceEventArgs.EventTypes.EnterFence, events[0].EventType);
            Assert.Equal(1, events[0].TriggerLocation.Latitude);
            Assert.Equal("Hub", events[1].RegionID);
            Assert.Equal(GeoFenceEventArgs.EventTypes.ExitFence, events[1].EventType);
            Assert.Equal("B", events[1].TriggerLocation.LocationID);
        }

        [Fact]
        public void GeoFencingNeedsRegionsAndFeatureVersion2()
        {
            Feed("1 2 3");
            using (LocationReceiver receiver = Open())
            {
                // Under feature version 2, an empty region set fails with 1.
                AssertError(1, "1: An internal error occurred.", () => receiver.StartGeoFencing(new GeoFences(), 0));
            }

            Environment.SetEnvironmentVariable("ITCLS_FEATURE_VERSION", "1");
            using (LocationReceiver receiver = Open())
            {
                LocationServicesException ex = Assert.Throws<LocationServicesException>(
                    () => receiver.StartGeoFencing(new GeoFences(), 0));
                // Under feature version 1, geofencing fails with 705. Only the code is checked.
                Assert.Equal(705, ex.hResult);
            }
        }

        [Fact]
        public void ShutdownStopsLocationData()
        {
            Feed("1 2 3", "SHUTDOWN");
            using (LocationReceiver receiver = Open())
            {
                // Enabling notification without a handler still consumes the feed up to SHUTDOWN;
                // afterwards reads raise 511 instead of returning the last fix.
                receiver.LocationNotifyEnabled = true;
                WaitForShutdown();
                AssertError(511, "Location Data Server has shutdown, no location data available",
                    () => receiver.UpdateLocationData());
            }

            // The same with no LocationServerShutdown handler.
            Feed("1 2 3", "SHUTDOWN");
            using (LocationReceiver receiver = new LocationReceiver(null))
            {
                receiver.LocationNotifyEnabled = true;
                Exception ex = null;
                // With no shutdown event to wait on, the loop polls every 100 ms for up to ten
                // seconds. Record.Exception returns null while the read still succeeds and stops
                // the loop at the first exception.
                for (int i = 0; i < 100 && ex == null; i++)
                {
                    Thread.Sleep(100);
                    ex = Record.Exception(() => receiver.UpdateLocationData());
                }
                Assert.Equal(511, Assert.IsType<LocationServicesException>(ex).hResult);
            }
        }

        [Theory]
        [InlineData("<gpx><wpt lat=\"north\" lon=\"1\"/></gpx>")]
        [InlineData("<gpx></gpx>")]
        [InlineData("<gpx><wpt lat=")]
        public void RawDataThatIsNotGpxFails(string gpx)
        {
            byte[] raw = System.Text.Encoding.ASCII.GetBytes(gpx);
            // A non-numeric lat, a gpx element with no waypoint, and truncated XML all fail the
            // GPX conversion with the same 504.
            AssertError(504, "504: GPX conversion error, invalid location data.", () => new LocationData(raw, raw.Length));
        }

        [Fact]
        public void LegacyLocationNotifyDeliversFixes()
        {
            // Feature version 1 still pushes fixes, skips ENTER lines and raises
            // LocationServerShutdown on SHUTDOWN.
            Environment.SetEnvironmentVariable("ITCLS_FEATURE_VERSION", "1");
            Feed("1 2 3 A First", "ENTER X", "4 5 6 B", "SHUTDOWN");
            List<LocationData> fixes = new List<LocationData>();
            ManualResetEvent first = new ManualResetEvent(false);
            using (LocationReceiver receiver = Open())
            {
                receiver.LocationNotify += delegate(object sender, LocationData ld) { fixes.Add(ld); first.Set(); };
                Assert.True(first.WaitOne(10000), "no LocationNotify");
                // Once A has been delivered, UpdateLocationData reports A's coordinates (1, 2).
                receiver.UpdateLocationData();
                Assert.Equal(1, receiver.CurrentLocation.Latitude);
                Assert.Equal(2, receiver.CurrentLocation.Longitude);
                WaitForShutdown();
            }
            Assert.Equal(new[] { "A", "B" }, fixes.ConvertAll(ld => ld.LocationID));
            Assert.Equal("First", fixes[0].LocationDescription);
            Assert.Equal(4, fixes[1].Latitude);
        }
    }
}
