using System;

namespace Intermec.LocationService.Consumer
{
    /// <summary>
    /// A geographic point in degrees. Out-of-range coordinates throw, and equality and hashing are
    /// by value.
    /// </summary>
    public class PointLatLong
    {
        #region Private Declarations

        private double m_dblLatitude;	/* Latitude - Positive value is used to indicate North latitude and negative value indicates South latitude */
        private double m_dblLongitude;	/* Longitude - Positive value is used to indicate East longitude and negative value indicates West longitude */

        #endregion Private Declarations

        #region Constructor

        /// <summary>
        /// Constructs a PointLatLong object by setting its members to the specified values.
        /// </summary>
        /// <param name="aLatitude">
        /// The latitude of the point in degrees 
        /// in the range of -90 to 90 inclusive.
        /// </param>
        /// <param name="aLongitude">
        /// The longitude of the point in degrees
        /// in the range of -180 to 180 inclusive.
        /// </param>
        public PointLatLong(double aLatitude, double aLongitude)
        {
            // Latitude is checked first, so a bad latitude throws before the longitude is looked
            // at.
            Latitude = aLatitude;
            Longitude = aLongitude;
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Gets or sets the latitude in floating-point format. 
        /// </summary>
        /// <value>
        /// A double.
        /// Positive value is used to indicate North latitude 
        /// and negative value indicates South latitude.
        /// </value>
        public double Latitude
        {
            get { return m_dblLatitude; }
            set
            {
                // Inclusive bounds: 90 and -90 are accepted. NaN fails the comparison and throws.
                if (Math.Abs(value) <= 90)
                {
                    m_dblLatitude = value;
                }
                else
                {
                    throw new LocationServicesException(
                        hr.hResultTag.HRESULT_ERROR_INVALID_LATITUDE,
                        "Latitude value is out of range.");
                }
            }
        }

        /// <summary>
        /// Gets or sets the longitude in floating-point format. 
        /// </summary>
        /// <value>
        /// A double.
        /// Positive value is used to indicate East longitude 
        /// and negative value indicates West longitude.
        /// </value>
        public double Longitude
        {
            get { return m_dblLongitude; }
            set
            {
                // Inclusive bounds: both 180 and -180 are accepted. They are stored as different
                // values and do not compare equal.
                if (Math.Abs(value) <= 180)
                {
                    m_dblLongitude = value;
                }
                else
                {
                    throw new LocationServicesException(
                        hr.hResultTag.HRESULT_ERROR_INVALID_LONGITUDE,
                        "Longitude value is out of range.");
                }
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Indicates whether this <b>PointLatLong</b> has the same 
        /// <b>Latitude</b> and <b>Longitude</b> to the specified object.
        /// </summary>
        /// <param name="obj">The object to be compared.</param>
        /// <returns>
        /// true if <b>obj</b> is a PointLatLong and has the same value; 
        /// otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // The as-cast lets a derived instance compare equal when its coordinates match.
            if (obj == null)
                return false;
            PointLatLong p = obj as PointLatLong;
            if ((System.Object)p == null)
                return false;
            // Exact double comparison: 0.1 + 0.2 does not equal 0.3, while 0.0 equals -0.0. The
            // setters keep NaN out.
            if ((m_dblLatitude == p.m_dblLatitude) && (m_dblLongitude == p.m_dblLongitude))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Indicates whether this <b>PointLatLong</b> has the same 
        /// <b>Latitude</b> and <b>Longitude</b> to the specified <b>PointLatLong</b>.
        /// </summary>
        /// <param name="p">The <b>PointLatLong</b> to be compared.</param>
        /// <returns>
        /// true if <b>p</b> is a PointLatLong and has the same value; 
        /// otherwise, false.
        /// </returns>
        public bool Equals(PointLatLong p)
        {
            if ((Object)p == null)
                return false;
            if ((m_dblLatitude == p.m_dblLatitude) && (m_dblLongitude == p.m_dblLongitude))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Gets a hash code for this PointLatLong
        /// </summary>
        /// <returns>
        /// The hash code is the <b>Latitude</b> and 
        /// <b>Longitude</b> multiplied by 1,000,000 and added to each other.
        /// </returns>
        public override int GetHashCode()
        {
            // (1.5, 2.25) hashes to 1,500,000 + 2,250,000 = 3,750,000; the cast truncates toward
            // zero. The largest magnitude is 90e6 + 180e6 = 270,000,000, which fits in an int.
            // Swapped coordinates, such as (2.25, 1.5), give the same hash.
            return (int)(m_dblLatitude * 1000000 + m_dblLongitude * 1000000);
        }

        /// <summary>
        /// Gets the distance in specified unit of measurement between this point and the specified point.
        /// </summary>
        /// <param name="p">
        /// The PointLatLong to which the distance should be computed.
        /// </param>
        /// <param name="aUnitType">
        /// The unit of measurement in which the distance should be returned.
        /// </param>
        /// <returns>Returns the distance in specified unit of measurement.</returns>
        public double GetDistance(PointLatLong p, LocationData.DistanceUnitTypes aUnitType)
        {
            // A null p throws NullReferenceException on p.Latitude. p is passed as the first point
            // and this point as the second.
            return LocationData.GetDistance(
                p.Latitude,
                p.Longitude,
                m_dblLatitude,
                m_dblLongitude,
                aUnitType);
        }

        #endregion Public Methods
    }

}
