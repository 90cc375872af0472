namespace Intermec.LocationService.Consumer
{
    /// <summary>
    /// Represents an enclosed region of geographical space defined by a polygon 
    /// or circle.
    /// </summary>
    public abstract class GeoRegion
    {
        #region Constants

        /// <summary>
        /// Max allowable length of the GeoRegion ID, inclusive.
        /// </summary>
        protected const int MAX_REGION_ID_LEN = 32;

        /// <summary>
        /// Max allowable length of the GeoRegion Description, inclusive.
        /// </summary>
        protected const int MAX_REGION_DESC_LEN = 256;

        #endregion Constants

        #region Private Declarations

        /// <summary>
        /// Identifier that uniquely associates this GeoRegion instance with 
        /// an actual Georegion
        /// This field has a maximum length of 32 alphanumeric characters, 
        /// inclusive. Getting or setting this field to longer strings 
        /// will cause failure.
        /// </summary>
        protected string m_sRegionID;

        /// <summary>
        /// A description of this GeoRegion.
        /// This is a free form text field that does not support Unicode. 
        /// The description is a maximum of 256 characters, inclusive.
        /// </summary>
        protected string m_sDescription;

        #endregion Private Declarations

        #region polymorphic properties

        /// <summary>
        /// Gets or sets the identifier that uniquely associates this GeoRegion 
        /// with an actual Georegion.
        /// This field has a maximum length of 32 alphanumeric characters, 
        /// inclusive. Setting this field to a longer string will cause failure.
        /// </summary>
        public string RegionID
        {
            get { return m_sRegionID; }
            set
            {
                // A null ID throws, while a long or non-alphanumeric ID only records a code and
                // keeps the old value. Length is checked first, so a 40-character ID with symbols
                // reports too large.
                if (value != null)
                {
                    // Inclusive limit: 32 characters pass, 33 fail.
                    if (value.Length <= MAX_REGION_ID_LEN)
                    {
                        // An empty string reaches here and fails, because IsAlphaNumeric returns
                        // false for empty input.
                        if (LSUtility.IsAlphaNumeric(value))
                        {
                            m_sRegionID = value;
                        }
                        else
                        {
                            hr.hResult = hr.hResultTag.HRESULT_ERROR_INVALID_REGION_ID;
                        }
                    }
                    else
                    {
                        hr.hResult = hr.hResultTag.HRESULT_ERROR_REGION_ID_TOO_LARGE;
                    }
                }
                else
                {
                    throw new LocationServicesException(
                        hr.hResultTag.HRESULT_ERROR_INVALID_REGION_ID, "Null region ID.");
                }
            }
        }

        /// <summary>
        /// Gets or sets a description of this GeoRegion.
        /// This is a free form text field that does not support Unicode. 
        /// The description is a maximum of 256 characters, inclusive. 
        /// </summary>
        public string Description
        {
            get { return m_sDescription; }
            set
            {
                // Null and empty bypass validation and are stored as given, so the getter can
                // return either of them.
                if (value != null && value.Length > 0)
                {
                    // Unlike the other checks, exceeding 256 characters throws. Non-printable text
                    // only records a code and keeps the previous description.
                    if (value.Length <= MAX_REGION_DESC_LEN)
                    {
                        // Printable means ASCII 0x20 to 0x7E. Tabs, newlines and any non-ASCII
                        // character are rejected.
                        if (LSUtility.IsPrintable(value))
                        {
                            m_sDescription = value;
                        }
                        else
                        {
                            hr.hResult = hr.hResultTag.HRESULT_ERROR_INVALID_REGION_DESCRIPTION;
                        }                        
                    }
                    else
                    {
                        throw new LocationServicesException(
                            hr.hResultTag.HRESULT_ERROR_REGION_DESC_TOO_LARGE,
                            "Region description exceeds maximum character limit.");
                    }
                }
                else
                {
                    m_sDescription = value;
                }
            }
        }

        #endregion

        #region polymorphic internal methods

        /// <summary>
        /// Default constructor
        /// </summary>
        protected GeoRegion()
        {
        }

        #endregion
    }
}
