using System;

namespace Intermec.LocationService.Consumer
{
	/// <summary>
	/// Summary description for LocationServicesException.
	/// </summary>
	public class LocationServicesException :  System.Exception
	{
		// Error codes specific to this class.
		internal const int RC_INVALID_LATITUDE = 701;
		/// <summary>
		/// Keep these values distinct, since callers tell these failures apart only by the code
		/// stored in hResult.
		/// </summary>
		internal const int RC_INVALID_LONGITUDE = 702;
		internal const int RC_REGION_DESC_TOO_BIG = 703;
		internal const int RC_XML_ERROR = 704;
		internal const int RC_UNSUPPORTED_FEATURE = 705;


		/// <summary>
		/// hResult contains the error code associated with an exception.
		/// It can potentially contains any error codes documented in
		/// lserror.h.
		/// </summary>
		public int hResult;


		/// <summary>
		/// Class Constructor
		/// </summary>
		///
		/// <param Name="hResult">
		/// Error code)
		/// </param>
		///
		/// <param Name="Message">
		/// String instance that provides a detailed description of the
		/// exception.
		/// </param>
		///
		/// <returns>
		/// N/A
		/// </returns>
		internal LocationServicesException(int hResult, string Message) : base(Message)
		{
			// This constructor sets only this public field; the inherited Exception.HResult keeps
			// its default value.
			this.hResult = hResult;
		}

	}
}
