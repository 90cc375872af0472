using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace Intermec.LocationService.Consumer
{
    /// <summary>
    /// Represents a location reported by the Location Service.
    /// </summary>
    public class LocationData
    {
        #region Constants

        /// <summary>
        /// Mean radius of the earth in meters.
        /// </summary>
        private const double EARTH_RADIUS_IN_METERS = 6371008.8;

        /// <summary>
        /// Meters in a statute mile.
        /// </summary>
        private const double METERS_PER_MILE = 1609.344;

        #endregion Constants

        #region Private Declarations

        /// <summary>
        /// Any field that neither a constructor nor LoadArgs fills keeps its default: 0,
        /// DateTime.MinValue or null.
        /// </summary>
        private double m_dblLatitude;
        private double m_dblLongitude;
        private double m_dblAltitude;
        private DateTime m_UTCTime;
        private string m_sProviderVersion;
        private string m_sLocationID;
        private string m_sLocationDescription;
        private string m_sRawData;

        #endregion Private Declarations

        #region Constructor

        /// <summary>
        /// Constructs an empty LocationData.
        /// </summary>
        public LocationData()
        {
        }

        /// <summary>
        /// Constructs a LocationData from raw location data as the Location
        /// Service sends it with an event: a GPX document with one <b>wpt</b>.
        /// </summary>
        /// <param name="aRawData">The raw location data, ASCII.</param>
        /// <param name="aRawDataSize">The number of bytes used in aRawData.</param>
        public LocationData(byte[] aRawData, int aRawDataSize)
        {
            // Only the first aRawDataSize bytes are decoded. Under ASCII decoding, any byte above
            // 0x7F becomes '?'.
            m_sRawData = Encoding.ASCII.GetString(aRawData, 0, aRawDataSize);
            XmlElement wpt = null;
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities named in the received document are
                // not fetched.
                doc.XmlResolver = null;
                doc.LoadXml(m_sRawData);
                // Only the first wpt element is read. When there is none, the indexer returns null
                // rather than throwing, and the error path below is taken.
                wpt = doc.GetElementsByTagName("wpt")[0] as XmlElement;
                if (wpt != null)
                {
                    // XmlConvert parses culture-invariantly, so "47.5" reads the same on any
                    // device locale. A missing attribute yields "", which throws FormatException
                    // and is caught below.
                    m_dblLatitude = XmlConvert.ToDouble(wpt.GetAttribute("lat"));
                    m_dblLongitude = XmlConvert.ToDouble(wpt.GetAttribute("lon"));
                    // Only direct children are examined. Unknown elements are ignored, and a
                    // repeated element keeps its last value.
                    foreach (XmlNode node in wpt.ChildNodes)
                    {
                        switch (node.Name)
                        {
                            case "ele":
                                m_dblAltitude = XmlConvert.ToDouble(node.InnerText);
                                break;
                            case "time":
                                // Utc mode converts an offset time to UTC; for example,
                                // 10:00:00+02:00 is stored as 08:00:00 UTC.
                                m_UTCTime = XmlConvert.ToDateTime(node.InnerText,
                                    XmlDateTimeSerializationMode.Utc);
                                break;
                            case "name":
                                m_sLocationID = node.InnerText;
                                break;
                            case "desc":
                                m_sLocationDescription = node.InnerText;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is XmlException || ex is FormatException || ex is OverflowException)
            {
                // Clearing wpt sends a partly parsed document down the same path as one with no
                // wpt element.
                wpt = null;
            }
            if (wpt == null)
            {
                hr.hResult = 504;
            }
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Gets the latitude in degrees; positive is North.
        /// </summary>
        public double Latitude
        {
            get { return m_dblLatitude; }
        }

        /// <summary>
        /// Gets the longitude in degrees; positive is East.
        /// </summary>
        public double Longitude
        {
            get { return m_dblLongitude; }
        }

        /// <summary>
        /// Gets the altitude in meters.
        /// </summary>
        public double Altitude
        {
            get { return m_dblAltitude; }
        }

        /// <summary>
        /// Gets the UTC time of this location.
        /// </summary>
        public DateTime UTCTime
        {
            get { return m_UTCTime; }
        }

        /// <summary>
        /// Gets the version of the location provider.
        /// </summary>
        public string ProviderVersion
        {
            get { return m_sProviderVersion; }
        }

        /// <summary>
        /// Gets the location identifier.
        /// </summary>
        public string LocationID
        {
            get { return m_sLocationID; }
        }

        /// <summary>
        /// Gets the location description.
        /// </summary>
        public string LocationDescription
        {
            get { return m_sLocationDescription; }
        }

        /// <summary>
        /// Gets the raw location data (GPX) as sent by the Location Service.
        /// </summary>
        public string RawData
        {
            get { return m_sRawData; }
        }

        #endregion Public Properties

        #region Methods

        /// <summary>
        /// Loads this LocationData with the values that ITCLSConsumer.DLL returned.
        /// </summary>
        /// <param name="aLocationData">Latitude, longitude and altitude.</param>
        /// <param name="aRawData">Raw location data, NUL-terminated ASCII.</param>
        /// <param name="aProviderVersion">Provider version, NUL-terminated ASCII.</param>
        /// <param name="aProviderVersionSize">Max length of the provider version.</param>
        /// <param name="aUTCTime">UTC time of the location.</param>
        /// <param name="aLocationID">Location identifier, NUL-terminated ASCII.</param>
        /// <param name="aLocationDesc">Location description, NUL-terminated ASCII.</param>
        internal void LoadArgs(LocationDataC aLocationData, byte[] aRawData,
            byte[] aProviderVersion, int aProviderVersionSize, MySystemTime aUTCTime,
            byte[] aLocationID, byte[] aLocationDesc)
        {
            m_dblLatitude = aLocationData.Latitude;
            m_dblLongitude = aLocationData.Longitude;
            m_dblAltitude = aLocationData.Altitude;
            // The native SYSTEMTIME must hold a valid date. An all-zero structure (year 0, month
            // 0) makes this constructor throw ArgumentOutOfRangeException. wDayOfWeek is not used.
            m_UTCTime = new DateTime(aUTCTime.wYear, aUTCTime.wMonth, aUTCTime.wDay,
                aUTCTime.wHour, aUTCTime.wMinute, aUTCTime.wSecond,
                aUTCTime.wMilliseconds, DateTimeKind.Utc);
            // Each string is cut at its first NUL. The provider version is also capped at
            // aProviderVersionSize, so the extra terminator byte in its buffer is never read.
            m_sRawData = AsciiZ(aRawData, aRawData.Length);
            m_sProviderVersion = AsciiZ(aProviderVersion, aProviderVersionSize);
            m_sLocationID = AsciiZ(aLocationID, aLocationID.Length);
            m_sLocationDescription = AsciiZ(aLocationDesc, aLocationDesc.Length);
        }

        /// <summary>
        /// Gets the text of a NUL-terminated ASCII byte array.
        /// </summary>
        /// <param name="aBytes">The byte array.</param>
        /// <param name="aMaxSize">Max number of bytes to read.</param>
        /// <returns>The text before the first NUL.</returns>
        private static string AsciiZ(byte[] aBytes, int aMaxSize)
        {
            // The search is bounded by the smaller of aMaxSize and the array length, so an
            // oversized aMaxSize cannot read past the array. For example, an 11-byte buffer with a
            // limit of 10 and no NUL gives the first 10 bytes.
            int iLen = Array.IndexOf(aBytes, (byte)0, 0, Math.Min(aMaxSize, aBytes.Length));
            if (iLen < 0)
                iLen = Math.Min(aMaxSize, aBytes.Length);
            return Encoding.ASCII.GetString(aBytes, 0, iLen);
        }

        /// <summary>
        /// Gets the great-circle distance between two points on the earth.
        /// </summary>
        /// <param name="aLat1">Latitude of the first point in degrees.</param>
        /// <param name="aLong1">Longitude of the first point in degrees.</param>
        /// <param name="aLat2">Latitude of the second point in degrees.</param>
        /// <param name="aLong2">Longitude of the second point in degrees.</param>
        /// <param name="aUnitType">The unit of the returned distance.</param>
        /// <returns>The distance in the specified unit.</returns>
        public static double GetDistance(double aLat1, double aLong1,
            double aLat2, double aLong2, DistanceUnitTypes aUnitType)
        {
            // This is the haversine formula. Dividing by 360 on the next line converts degrees to
            // radians and halves the difference in one step.
            double dLat1 = aLat1 * Math.PI / 180;
            double dLat2 = aLat2 * Math.PI / 180;
            double dSinLat = Math.Sin((dLat2 - dLat1) / 2);
            double dSinLong = Math.Sin((aLong2 - aLong1) * Math.PI / 360);
            double a = dSinLat * dSinLat +
                Math.Cos(dLat1) * Math.Cos(dLat2) * dSinLong * dSinLong;
            // Atan2(sqrt a, sqrt(1 - a)) equals asin(sqrt a) for 0 ≤ a ≤ 1. For example, one
            // degree of latitude along a meridian gives about 111,195 m with this radius.
            double dMeters = 2 * EARTH_RADIUS_IN_METERS *
                Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            // Any unit other than Kilometers or Miles, including an undefined enum value, returns
            // meters.
            switch (aUnitType)
            {
                case DistanceUnitTypes.Kilometers:
                    return dMeters / 1000;
                case DistanceUnitTypes.Miles:
                    return dMeters / METERS_PER_MILE;
                default:
                    return dMeters;
            }
        }

        #endregion Methods

        #region Public Enums

        /// <summary>
        /// Describes the units of measurement of a distance.
        /// </summary>
        public enum DistanceUnitTypes
        {
            /// <summary>
            /// Meters
            /// </summary>
            Meters,
            /// <summary>
            /// Kilometers
            /// </summary>
            Kilometers,
            /// <summary>
            /// Statute miles
            /// </summary>
            Miles,
        }

        #endregion
    }

    /// <summary>
    /// Coordinates as ITCLSConsumer.DLL fills them in place.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class LocationDataC
    {
        /// <summary>
        /// The field order and double type must match the native structure. Because this is a
        /// blittable class passed by reference, the native writes land directly in this object.
        /// </summary>
        public double Latitude;
        public double Longitude;
        public double Altitude;
    }

    /// <summary>
    /// The Win32 SYSTEMTIME as ITCLSConsumer.DLL fills it in place.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class MySystemTime
    {
        /// <summary>
        /// These are eight 16-bit fields in SYSTEMTIME order. wDayOfWeek must stay in place for the
        /// layout even though nothing reads it.
        /// </summary>
        public ushort wYear;
        public ushort wMonth;
        public ushort wDayOfWeek;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;
    }
}
