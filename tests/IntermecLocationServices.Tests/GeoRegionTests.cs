/*
 * Checks the validation rules of GeoCircle, GeoPolygon and PointLatLong, and the distances that
 * PointLatLong.GetDistance returns in each unit. Most rules are tested at the last accepted value
 * and just past it. Errors are matched on code and message through the shared AssertError helper.
 */
using System.Collections.Generic;
using Intermec.LocationService.Consumer;
using Xunit;
using static IntermecLocationServices.Tests.GeoFencesTests;

namespace IntermecLocationServices.Tests
{
    public class GeoRegionTests
    {
        /// <summary>
        /// A valid centre, reused wherever only the ID, description or radius is under test.
        /// </summary>
        static readonly PointLatLong Centre = new PointLatLong(10, 20);

        [Fact]
        public void ValidRegionsKeepTheirValues()
        {
            // (-90, 180) sits on both range limits. 32-character IDs and 256-character
            // descriptions are accepted, while the failing cases below use 33 and 257.
            PointLatLong corner = new PointLatLong(-90, 180);
            GeoCircle circle = new GeoCircle(new string('a', 32), corner, 0.5);
            circle.Description = new string('~', 256);
            Assert.Equal(32, circle.RegionID.Length);
            Assert.Equal(256, circle.Description.Length);
            Assert.Equal(corner, circle.CenterPoint);

            List<PointLatLong> vertexes = new List<PointLatLong> {
                new PointLatLong(0, 0), new PointLatLong(0, 1), new PointLatLong(1, 1) };
            // Assert.Same expects Vertexes to be the very list the caller passed, not a copy.
            Assert.Same(vertexes, new GeoPolygon("Z9", vertexes).Vertexes);
        }

        [Fact]
        public void RegionIdRules()
        {
            // Null and malformed IDs share code 518, but only the malformed case prefixes its
            // message with the code. A hyphen counts as non-alphanumeric.
            AssertError(518, "Null region ID.", () => new GeoCircle(null, Centre, 1));
            AssertError(518, "518: Region ID is empty or contains non-alphanumeric characters.",
                () => new GeoCircle("a-b", Centre, 1));
            AssertError(517, "517: Region ID exceeds maximum character limit.",
                () => new GeoCircle(new string('a', 33), Centre, 1));
        }

        [Fact]
        public void DescriptionRules()
        {
            GeoCircle circle = new GeoCircle("C", Centre, 1);
            // A tab fails as non-printable, whereas the '~' characters above pass.
            AssertError(519, "519: Region description contains non-printable characters.",
                () => circle.Description = "tab\there");
            // An over-long description raises 703 with unprefixed text, and an empty description
            // is accepted.
            AssertError(703, "Region description exceeds maximum character limit.",
                () => circle.Description = new string('x', 257));
            circle.Description = "";
            Assert.Equal("", circle.Description);
        }

        [Fact]
        public void CircleNeedsPositiveRadius()
        {
            // A zero radius fails. The 0.5 radius above shows that fractional radii are accepted.
            AssertError(521, "521: Invalid circle, radius is 0 or negative value.",
                () => new GeoCircle("C", Centre, 0));
        }

        [Fact]
        public void PolygonNeedsThreeDistinctVertexes()
        {
            string message = "522: Invalid polygon, less than 3 distinctive vertexes.";
            // A null list, two vertexes, and three vertexes where the first repeats as the last
            // all fail alike. The third list holds only two distinct points.
            AssertError(522, message, () => new GeoPolygon("P", null));
            AssertError(522, message, () => new GeoPolygon("P", new List<PointLatLong> {
                new PointLatLong(0, 0), new PointLatLong(0, 1) }));
            AssertError(522, message, () => new GeoPolygon("P", new List<PointLatLong> {
                new PointLatLong(0, 0), new PointLatLong(0, 1), new PointLatLong(0, 0) }));
        }

        [Fact]
        public void PointRangeRules()
        {
            // Each case is half a degree past its limit: ±90 for latitude, ±180 for longitude.
            AssertError(701, "Latitude value is out of range.", () => new PointLatLong(90.5, 0));
            AssertError(702, "Longitude value is out of range.", () => new PointLatLong(0, -180.5));
        }

        /// <summary>
        /// With precision 2, Assert.Equal rounds both values to two decimals before comparing, so
        /// only 111195.08, 111.20 and 69.09 must match. The unit values agree with each other:
        /// 111195.08 m / 1000 = 111.195 km, and / 1609.344 ≈ 69.093 miles.
        /// </summary>
        [Theory]
        [InlineData(LocationData.DistanceUnitTypes.Meters, 111195.08)]
        [InlineData(LocationData.DistanceUnitTypes.Kilometers, 111.19508)]
        [InlineData(LocationData.DistanceUnitTypes.Miles, 69.09341)]
        public void DistanceOfOneDegreeOnTheEquator(LocationData.DistanceUnitTypes unit, double expected)
        {
            Assert.Equal(expected, new PointLatLong(0, 0).GetDistance(new PointLatLong(0, 1), unit), 2);
        }

        [Fact]
        public void DistanceBetweenKnownPoints()
        {
            // Paris to London, about 343.5 km
            PointLatLong paris = new PointLatLong(48.8566, 2.3522);
            double km = paris.GetDistance(new PointLatLong(51.5074, -0.1278), LocationData.DistanceUnitTypes.Kilometers);
            Assert.InRange(km, 343, 344);
            // A point's distance to itself must be exactly 0, with no rounding tolerance.
            Assert.Equal(0, paris.GetDistance(paris, LocationData.DistanceUnitTypes.Meters));
        }
    }
}
