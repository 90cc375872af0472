using System;
using System.Collections.Generic;

namespace Intermec.LocationService.Consumer
{
    /// <summary>
    /// An abstract class to be extended for defining different geofence shapes.
    /// </summary>
    ///
    public abstract class GeoRegion
    {
        /// <summary> Maximum length in a character for geofence region id. </summary>
        protected const int MAX_REGION_ID_LEN = 32;

        /// <summary> Maximum length in a character for geofence region description. </summary>
        protected const int MAX_REGION_DESC_LEN = 256;

        /// <summary> Geofence region id value. </summary>
        protected string m_sRegionID; 

        /// <summary> Geofence region description. </summary>
        protected string m_sDescription; 

        /// <summary> 
        /// Gets or sets the identifier for the geofence region.
        /// </summary> 
        /// <exception cref="LocationServicesException">Thrown when value is null</exception>
        /// 
        public string RegionID
        {
            get
            {
                return m_sRegionID;
            }
            // Only null throws here. An id longer than 32 characters, or one that
            // LSUtility.IsAlphaNumeric rejects, keeps the previous id and writes the error code to
            // hr.hResult instead. Exactly 32 characters is accepted.
            set
            {
                if (value != null)
                {
                    if (value.Length <= MAX_REGION_ID_LEN)
                    {
                        if (LSUtility.IsAlphaNumeric(value))
                        {
                            m_sRegionID = value;
                        }
                        else
                        {
                            hr.hResult = (int)HRESULTS.E_NON_ALPHANUMERIC_ID;
                        }
                    }
                    else
                    {
                        hr.hResult = (int)HRESULTS.E_REGION_ID_MAX;
                    }
                }
                else
                {
                    throw new LocationServicesException((int)HRESULTS.E_NON_ALPHANUMERIC_ID, "Null region ID.");
                }
            }
        }

        /// <summary> 
        /// Gets or sets the description for the geofence region.
        /// </summary> 
        /// <exception cref="LocationServicesException">Thrown when value is not valid</exception>
        /// 
        public string Description
        {
            get
            {
                return m_sDescription;
            }
            // Null and the empty string skip every check and are stored as given. More than 256
            // characters throws. Non-printable text keeps the previous description and only writes
            // the code to hr.hResult.
            set
            {
                if ((value != null) && (value.Length > 0))
                {
                    if (value.Length <= MAX_REGION_DESC_LEN)
                    {
                        if (LSUtility.IsPrintable(value))
                        {
                            m_sDescription = value;
                        }
                        else
                        {
                            hr.hResult = (int)HRESULTS.E_NONPRINTABLE_DESCRIPTION;
                        }
                    }
                    else
                    {
                        throw new LocationServicesException((int)HRESULTS.E_REGION_DESC_MAX, "Region description exceeds maximum character limit.");
                    }
                }
                else
                {
                    m_sDescription = value;
                }
            }
        }
    }

    /// <summary>
    /// Represents a geofence in a poloyon shape.
    /// </summary>
    /// <remarks>
    /// <para>
    /// In the Location Services Resource Kit, <see cref="GeoPolygon"/> class is used to describe 
    /// a polygon geofence (region) which has a list of coordinate points.
    /// These coordinate points are defined in the <see cref="PointLatLong"/> class.
    /// </para>
    /// </remarks>
    /// 
    public class GeoPolygon : GeoRegion
    {
        internal List<PointLatLong> m_Vertexes;
						
        /// <summary> 
        /// Constructor of <see cref="GeoPolygon"/>.
        /// </summary> 
        /// <param name="aRegionID">Region identifier</param> 
        /// <param name="aVertexList">List of vertex coordinates</param>
        /// <remarks>
        /// <para>
        /// Simply to create an empty GeoPolygon object, you can pass an empty list of vertex coordinates.
        /// </para>
        /// </remarks>
        /// <seealso cref="PointLatLong"/>
        /// 
        public GeoPolygon(string aRegionID, List<PointLatLong> aVertexList) 
        {
            // RegionID is set first, so a null id throws before the vertex list is examined.
            RegionID = aRegionID;
            Vertexes = aVertexList; 
        }

        /// <summary> 
        /// Gets or sets the vertexes of this geopolygon.
        /// </summary> 
        ///
        public List<PointLatLong> Vertexes
        {
            get
            {
                return m_Vertexes;
            }
            // A null list, fewer than 3 entries or fewer than 3 distinct points keeps the current
            // vertex list and only writes E_GEOPOLYGON_GE_3 to hr.hResult. From the constructor,
            // an empty list therefore leaves Vertexes null. The caller's list instance itself is
            // stored, so later changes to it are not rechecked.
            set
            {
                // The null and Count checks come before IsValidPolygon, which reads
                // aVertexList.Count and would throw on null.
                if ((value != null) && (value.Count >= 3))
                {
                    if (IsValidPolygon (value))
                    {
                        m_Vertexes = value;
                    }
                    else
                    {
                        hr.hResult = (int)HRESULTS.E_GEOPOLYGON_GE_3;
                    }
                }
                else
                {
                    hr.hResult = (int)HRESULTS.E_GEOPOLYGON_GE_3;
                }
            }
        }  

        /// <summary> 
        /// Checks to see if the passed-in vertex list defines a valid polygon. The number of distinct vertexes should be at least 3.
        /// </summary> 
        /// <param name="aVertexList">List of <see cref="PointLatLong"/> vertexes</param>
        /// <returns>true if the given list defines a polygon, false otherwise.</returns>
        ///
        static internal bool IsValidPolygon(List<PointLatLong> aVertexList)
        {
            // Distinct points are found with PointLatLong.Equals, an exact coordinate match, in a
            // quadratic scan. A closed square given as A,B,C,D,A has 4 distinct points and passes,
            // while A,B,A,B has 2 and fails. Collinear points are not rejected.
            bool retVal = true;
            List<PointLatLong> pointsTable = new List<PointLatLong>(aVertexList.Count);
            bool bRecord;
            int i;

            foreach(PointLatLong aPt in aVertexList)
            {
                bRecord = true;  
                for(i=0; i<pointsTable.Count; i++)
                {
                    if(aPt.Equals(pointsTable[i]))
                    {
                        bRecord = false;
                        break;
                    }
                }
                
                if(bRecord)
                {
                    pointsTable.Add(aPt);
                }
            }

            if (pointsTable.Count < 3)
                retVal = false;

            pointsTable.Clear();
            return retVal;
        }
    }

    /// <summary>
    /// Represents a geofence in a circle shape.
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
    /// The center point is defined in the <see cref="PointLatLong"/> class
    /// and the invalid range of radius value is defined in the Intermec.LocationService.Consumer namespace.
    /// </para>
    /// </remarks>
    /// 
    public class GeoCircle : GeoRegion
    {
        private PointLatLong m_CenterPoint;				
        private double m_dblRadiusInMeters;				
						
        /// <summary> 
        /// Constructor of <see cref="GeoCircle"/>.
        /// </summary> 
        /// <param name="aRegionID">Region identifier</param> 
        /// <param name="aCenterPoint"><see cref="PointLatLong"/> as a center point of the circle</param> 
        /// <param name="aRadiusInMeters">Radius of the circle</param>
        /// <remarks>
        /// <para>
        /// Simply to create an empty GeoCircle object, you can pass new PointLatLong(0.0, 0.0) as a center point and 0.01 as a radius.
        /// </para>
        /// </remarks>
        /// <seealso cref="PointLatLong"/>
        /// 
        public GeoCircle(string aRegionID, PointLatLong aCenterPoint, double aRadiusInMeters) 
        {
            // A null id throws here before the center and radius are assigned.
            RegionID = aRegionID;
            CenterPoint = aCenterPoint; 
            RadiusInMeters = aRadiusInMeters;
        }
		
        /// <summary> 
        /// Gets or sets the center point of this geocircle on
        /// <see cref="PointLatLong"/> class. 
        /// </summary> 
        /// 
        public PointLatLong CenterPoint
        {
            get
            {
                return m_CenterPoint;
            }
            // There is no null check. PointLatLong's own setters already bound the latitude and
            // longitude.
            set
            {
                m_CenterPoint = value;
            }
        }
		
        /// <summary> 
        /// Gets or sets the radius of this geocircle. 
        /// </summary> 
        /// 
        public double RadiusInMeters
        {
            get
            {
                return m_dblRadiusInMeters;
            }
            // Zero, negative values and NaN all fail the test. They keep the previous radius (0.0
            // when called from the constructor) and only write the error code to hr.hResult.
            // Positive infinity passes.
            set
            {
                if (value > 0)
                {
                    m_dblRadiusInMeters = value;
                }
                else
                {
                    hr.hResult = (int)HRESULTS.E_GEOCIRCLE_INVALIDRADIUS;
                }
            }
        }
    }
}
