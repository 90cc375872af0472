using System;
using System.Collections.Generic;

namespace Intermec.LocationService.Consumer
{
    /// <summary>
    /// Represents the borders of an enclosed region of geographical space 
    /// defined by a polygon.
    /// </summary>
    public class GeoPolygon : GeoRegion
    {
        #region Private Declarations

        /// <summary>
        /// The list of points describing the polygon. The order of the points in
        /// the list is significant and the points must describe the polygon in 
        /// increasing longitudes. 
        /// </summary>
        internal List<PointLatLong> m_Vertexes;

        #endregion Private Declarations

        #region Constructor

        /// <summary>
        /// Constructs a GeoPolygon with the specified RegionID and 
        /// a list of points describing the polygon.
        /// The order of the points in the list is significant and the points 
        /// must describe the polygon in increasing longitudes.        
        /// </summary>
        /// <param name="aRegionID">Region Identifier</param>
        /// <param name="aVertexList">
        /// The list of points describing the polygon. 
        /// The order of the points in the list is significant and the points 
        /// must describe the polygon in increasing longitudes. 
        /// </param>
        public GeoPolygon(string aRegionID, List<PointLatLong> aVertexList)
        {
            RegionID = aRegionID;
            // Goes through the setter, so an invalid list leaves m_Vertexes null in a new instance
            // instead of throwing.
            Vertexes = aVertexList;
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Gets or sets the list of points describing the polygon. 
        /// The order of the points in the list is significant and the points 
        /// must describe the polygon in increasing longitudes. 
        /// </summary>
        public List<PointLatLong> Vertexes
        {
            get { return m_Vertexes; }
            set
            {
                // A null list or one with fewer than three entries is rejected with a result code
                // and the old list is kept. An accepted list is stored by reference, so later
                // changes to it skip this check.
                if (value != null && value.Count >= 3)
                {
                    if (IsValidPolygon(value))
                    {
                        m_Vertexes = value;
                    }
                    else
                    {
                        hr.hResult = hr.hResultTag.HRESULT_ERROR_INVALID_POLYGON;
                    }
                }
                else
                {
                    hr.hResult = hr.hResultTag.HRESULT_ERROR_INVALID_POLYGON;
                }
            }
        }

        #endregion Public Properties

        #region Internal Static Methods

        /// <summary>
        /// Indicates whether specified list of PointLatLong points 
        /// form a valid geographical area which is a polygon.
        /// </summary>
        /// <param name="aVertexList">List of PointLatLong points</param>
        /// <returns>
        /// true if the list of points describe a closed area; 
        /// otherwise false.
        /// </returns>
        internal static bool IsValidPolygon(List<PointLatLong> aVertexList)
        {
            // Counts distinct vertices using PointLatLong.Equals, which is exact double equality.
            // [A,B,A,B] has two distinct points and fails; [A,B,C,A] has three and passes. The
            // cost is quadratic in the vertex count. The caller has already excluded a null list.
            bool bResult = true;
            List<PointLatLong> vertexesTmp = 
                new List<PointLatLong>(aVertexList.Count);
            bool bNeedAdd;
            int i;
            foreach (PointLatLong vertex in aVertexList)
            {
                bNeedAdd = true;
                for (i = 0; i < vertexesTmp.Count; i++)
                {
                    if (vertex.Equals(vertexesTmp[i]))
                    {
                        bNeedAdd = false;
                        break;
                    }
                }
                if (bNeedAdd)
                    vertexesTmp.Add(vertex);
            }
            // Only the number of distinct points is tested; area is not computed, so any three
            // distinct points pass.
            if (vertexesTmp.Count < 3)  // None closed area.
                bResult = false;
            vertexesTmp.Clear();
            return bResult;
        }

        #endregion
    }
}
