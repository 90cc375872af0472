namespace Intermec.LocationService.Consumer
{
    /// <summary>
    /// Represents the border of an enclosed region of geographical 
    /// space defined by a circle.
    /// </summary>
    public class GeoCircle : GeoRegion
    {
        #region Private Declarations

        /// <summary>
        /// The geographical point representing
        /// the center point of the circle.
        /// </summary>
        private PointLatLong m_CenterPoint;

        /// <summary>
        /// The radius in meters from the specified CenterPoint
        /// </summary>
        private double m_dblRadiusInMeters;

        #endregion Private Declarations

        #region Constructor

        /// <summary>
        /// Constructs a GeoCircle with the specified <b>RegionID</b>, <b>CenterPoint</b>,
        /// and <b>RadiusInMeters</b>.
        /// </summary>
        /// <param name="aRegionID">Region Identifier</param>
        /// <param name="aCenterPoint">
        /// The geographical point representing the center point of the circle.
        /// </param>
        /// <param name="aRadiusInMeters">
        /// The radius in meters from the specified aCenterPoint.
        /// </param>
        public GeoCircle(
            string aRegionID,
            PointLatLong aCenterPoint,
            double aRadiusInMeters)
        {
            // Setters run in order, so a null ID throws before the center or radius is assigned. A
            // rejected radius does not throw and leaves the field at 0.
            RegionID = aRegionID;
            CenterPoint = aCenterPoint;
            RadiusInMeters = aRadiusInMeters;
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Gets or sets the geographical point representing 
        /// the center point of the circle.
        /// </summary>
        public PointLatLong CenterPoint
        {
            get { return m_CenterPoint; }
            set { m_CenterPoint = value; }
        }

        /// <summary>
        /// Gets or sets the radius in meters from the specified 
        /// <b>CenterPoint</b>.
        /// </summary>
        public double RadiusInMeters
        {
            get { return m_dblRadiusInMeters; }
            set
            {
                // Zero, negative and NaN radii fail this test. The old value is kept and only a
                // result code is recorded; nothing is thrown.
                if (value > 0)
                {
                    m_dblRadiusInMeters = value;
                }
                else
                {
                    hr.hResult = hr.hResultTag.HRESULT_ERROR_INVALID_RADIUS;
                }
            }
        }

        #endregion Public Properties
    }

}
