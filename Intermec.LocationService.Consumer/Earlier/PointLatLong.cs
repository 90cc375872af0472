using System;

namespace Intermec.LocationService.Consumer
{
    /// <summary>
    /// Represents a coordinate point - a pair of Latitude and Longitude values.
    /// </summary>
    /// <remarks>
    /// <para>
    /// In the Location Services Resource Kit, <see cref="GeoCircle"/> class is used to describe 
    /// a circular geofence (circular region). A GeoCircle object has:
    /// <list type="bullet">
    /// <item><description>the center point</description></item>
    /// <item><description>radius</description></item>
    /// <item><description>region identifier</description></item>
    /// </list>
    /// The center point is defined in this class.
    /// </para>
    /// </remarks>
    /// <seealso cref="GeoCircle"/>
    public class PointLatLong
    {
        private double m_dblLatitude;				
        private double m_dblLongitude;				
						
        /// <summary> 
        /// Constructor of <see cref="PointLatLong"/>.
        /// </summary> 
        /// <param name="aLatitude">Latitude value</param> 
        /// <param name="aLongitude">Longitude value</param> 
        /// <remarks>
        /// <para>
        /// The Geographic coordinate system WGS-84 is used.
        /// <see cref="Latitude"/> should be between -90.0 and +90.0. 
        /// <see cref="Longitude"/> should be between -180.0 and +180.0.
        /// Do not use degree-minute-second(DMS) for input values.
        /// </para>
        /// </remarks>
        /// 
        public PointLatLong(double aLatitude, double aLongitude)
        {
            // Latitude is validated first, so an out-of-range latitude throws before the longitude
            // is looked at.
            Latitude = aLatitude; 
            Longitude = aLongitude;
        }
		
        /// <summary> 
        /// Gets or sets latitude value of the coordinate.
        /// </summary> 
        /// <exception cref="LocationServicesException">Thrown when latitude value is out of range</exception>
        /// 
        public double Latitude
        {
            get
            {
                return m_dblLatitude;
            }
            // The bounds are inclusive, so 90.0 and -90.0 are accepted. NaN fails the comparison
            // and throws.
            set
            {
                if (Math.Abs(value) <= 90.0)
                {
                    m_dblLatitude = value;
                }
                else
                {
                    throw new LocationServicesException((int)HRESULTS.E_INVALIDLATVALUE, "Latitude value is out of range.");
                }
            }
        }
		
        /// <summary> 
        /// Gets or sets longitude value of the coordinate.
        /// </summary> 
        /// <exception cref="LocationServicesException">Thrown when longitude value is out of range</exception>
        /// 
        public double Longitude
        {
            get
            {
                return m_dblLongitude;
            }
            // The bounds are inclusive, so -180.0 and 180.0 are both accepted. NaN throws.
            set
            {
                if (Math.Abs(value) <= 180.0)
                {
                    m_dblLongitude = value;
                }
                else
                {
                    throw new LocationServicesException((int)HRESULTS.E_INVALIDLONGVALUE, "Longitude value is out of range.");
                }
            }
        }

        /// <summary> 
        /// Determines whether this <see cref="PointLatLong"/> and another specified point have the same value.
        /// </summary> 
        /// <param name="obj"><see cref="PointLatLong"/> object to be tested for equality.</param> 
        /// <returns>true if given object represents the same point as this object, otherwise false.</returns>
        /// 
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            
            PointLatLong p = obj as PointLatLong;
            if (p == null)
            {
                return false;
            }

            // This is an exact double comparison with no tolerance, and 0.0 equals -0.0. NaN
            // cannot occur because the setters reject it.
            return ((m_dblLatitude == p.m_dblLatitude) && (m_dblLongitude == p.m_dblLongitude));
        }

        /// <summary> 
        /// Determines whether this <see cref="PointLatLong"/> and a specified <see cref="PointLatLong"/> have the same value.
        /// </summary> 
        /// <param name="p"><see cref="PointLatLong"/> object to be tested for equality.</param> 
        /// <returns>true if given object represents the same point as this object, otherwise false.</returns>
        /// 
        public bool Equals(PointLatLong p)
        {
            if (p == null)
            {
                return false;
            }
            
            return ((m_dblLatitude == p.m_dblLatitude) && (m_dblLongitude == p.m_dblLongitude));
        }

        /// <summary> 
        /// Gets the hash code of this object.
        /// </summary> 
        /// <returns>The hash code of this object.</returns>
        /// 
        public override int GetHashCode()
        {
            // Equal points always hash equally. Example: (1.5, 2.25) gives 1500000 + 2250000 =
            // 3750000, truncated to int, and swapping latitude and longitude gives the same hash.
            // With |lat| <= 90 and |long| <= 180 the sum stays within ±270,000,000, so the cast
            // cannot overflow.
            return ((int)(m_dblLatitude * 1000000 + m_dblLongitude * 1000000));
        }

        /// <summary> 
        /// Compute the distance between the current <see cref="PointLatLong"/> and specified <see cref="PointLatLong"/>.
        /// </summary> 
        /// <param name="p"><see cref="PointLatLong"/> object to measure the distance to.</param> 
        /// <param name="aUnitType">Unit type for measurement.</param> 
        /// <returns>Distance between this point and p in specified unit.</returns>
        ///
        public double GetDistance(PointLatLong p, LocationData.DistanceUnitTypes aUnitType)
        {
            // p is read through its properties, so a null p throws NullReferenceException. p's
            // coordinates are passed to LocationData.GetDistance before this point's.
            return LocationData.GetDistance(p.Latitude, p.Longitude, m_dblLatitude, m_dblLongitude, aUnitType);
        }
    }
}
