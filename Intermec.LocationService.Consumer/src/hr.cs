/*
 * Turns numeric result codes into exceptions: assigning a positive code to the static hResult
 * property looks up a message by code range, stores both, and throws a LocationServicesException
 * carrying that code and message. Zero and negative codes are stored without throwing, so callers
 * can route every result through the property and only failures interrupt them. The stored code
 * and message are static and shared by all callers in the process. The nested constants name the
 * codes the geofence classes use, most of which land in the 501-and-up message block.
 */
using System;

namespace Intermec.LocationService.Consumer
{
    internal class hr
	{
		/// <summary>
		/// Formatted "code: text" string for the last positive code; left unchanged when a zero or
		/// negative code is assigned.
		/// </summary>
		private static String message;
		private static int _lasthResult;

        /// <summary>
        /// Reading returns the last assigned value, including one that caused a throw, since the
        /// field is written before the lookup.
        /// </summary>
        internal static int hResult
		{
			get
			{
				return _lasthResult;
			}
			set
			{
				_lasthResult = value;
                // Only positive codes are failures; 0 or any negative value is recorded and the
                // setter returns normally.
                if (_lasthResult > 0)
				{
                    // Because the code is already above 0, index 0 ("Operation completed
                    // successfully.") is never used here; codes 1 to 17 map directly. Codes in the
                    // gaps, such as 18 or 104, fall through to "Unknown Error Code".
                    if (_lasthResult < CommonReturns.Length)
						message = _lasthResult + ": " + CommonReturns[_lasthResult];
                    else if (_lasthResult > 100 && _lasthResult < ParsingResults.Length + 101)
						message = _lasthResult + ": " + ParsingResults[_lasthResult - 101];
                    else if (_lasthResult > 200 && _lasthResult < ServerResponses.Length + 201)
						message = _lasthResult + ": " + ServerResponses[_lasthResult - 201];
                    else if (_lasthResult > 500 && _lasthResult < ConsumerResponses.Length + 501)
						message = _lasthResult + ": " + ConsumerResponses[_lasthResult - 501];
					else
						message = _lasthResult + ": " + "Unknown Error Code";
					
					// Thrown after the field is set, so a caller that catches it can still read
					// hr.hResult for the same code.
					throw (new LocationServicesException(_lasthResult, message));
				}
			}
		}

		// Error messages to be displayed to the user.

		private static String[] CommonReturns = { "Operation completed successfully.",
                                    "An internal error occurred.",
									"Unknown error.",
									"Failed to open a connection to LS Server.",
									"Timed out in receiving a response from LS Server.",
									"Log file open failed.",
									"Connection to LS Server has not been opened yet.",
									"Buffer is too small for the returned data.",
									"Unknown error.",
									"Unknown LS Server response code.",
									"Unknown error.",
									"Invalid parameter.",
									"Insufficient memory.",
                                    "Unknown error.",
                                    "Lost connection to LS Server.",
                                    "Array index out of bounds.",
                                    "Internal read buffer has no more room for incoming messages.",
                                    "Internal read thread stopped." };

 
        /// <summary>
        /// Indexed by code minus 101, covering codes 101 to 103.
        /// </summary>
        private static String[] ParsingResults = { "LS Server response code missing.",
                                     "LS Server response code contains non-numeric characters.",
                                     "Invalid location data message format." };

		/// <summary>
		/// Indexed by code minus 201, covering codes 201 to 213.
		/// </summary>
		private static String[] ServerResponses = { "Internal error occured in the LS Server.", 
									"LS Server encounters invalid parameter.", 
									"LS Server encounters insufficient memory.",
									"LS Server does not recognize the specified provider type.",
									"LS Server times out on operation.",
									"Exception occured in LS Server.",
									"This client has not registered with LS Server.",
									"Duplicate provider.",
									"This client has already registered with LS Server.",
									"LS Server does not recognize the message.",
									"LS Server failed to send a message.",
									"Location data is not available.",
									"The demo license has expired."};

		/// <summary>
		/// Indexed by code minus 501, covering codes 501 to 524; for example 513 gives index 12,
		/// "Error occurs during file I/O operations."
		/// </summary>
		private static String[] ConsumerResponses = { "Failed to create a new LOCMSGBUFFER for session data",
									"Failed to malloc buffer to hold session data.",
									"Failed to create a mutex to protect data transfer",
									"GPX conversion error, invalid location data.",
									"GPX conversion error.",
									"GPX conversion error, bad location data syntax.",
									"GPX conversion error.",
									"Timed out waiting for callback notification.",
									"No data to be converted.",
									"Event message queue is shutting down.",
                                    "Server shutdown, possibly because of unlicensed timeout.",
                                    "Internal mutex error.",
                                    "Error occurs during file I/O operations.",
                                    "Geofencing was already started.",
                                    "Unsupported XML file format.",
                                    "XML parsing error/missing required tags.",
                                    "Region ID exceeds maximum character limit.",
                                    "Region ID is empty or contains non-alphanumeric characters.",
                                    "Region description contains non-printable characters.",
                                    "Invalid region type.",
                                    "Invalid circle, radius is 0 or negative value.",
                                    "Invalid polygon, less than 3 distinctive vertexes.",
                                    "No valid regions to export.",
                                    "Duplicate region ID." };

        /// <summary>
        /// Error codes used by the geofence classes. Codes set through
        /// <b>hResult</b> index the messages above (501 and up index
        /// ConsumerResponses); codes thrown with their own message are
        /// <b>LocationServicesException</b> codes.
        /// </summary>
        internal class hResultTag
        {
            /// <summary>
            /// These four reuse the exception's own 701 to 704 codes rather than an index into the
            /// message tables.
            /// </summary>
            internal const int HRESULT_ERROR_INVALID_LATITUDE = LocationServicesException.RC_INVALID_LATITUDE;
            internal const int HRESULT_ERROR_INVALID_LONGITUDE = LocationServicesException.RC_INVALID_LONGITUDE;
            internal const int HRESULT_ERROR_REGION_DESC_TOO_LARGE = LocationServicesException.RC_REGION_DESC_TOO_BIG;
            internal const int HRESULT_ERROR_IMPORT_FILE = LocationServicesException.RC_XML_ERROR;
            internal const int HRESULT_ERROR_FILE_IO = 513;
            /// <summary>
            /// Same value as the constant above, so both produce the file I/O message when assigned
            /// to hResult.
            /// </summary>
            internal const int HRESULT_ERROR_INVALID_FILE_PATH = 513;
            /// <summary>
            /// 515 gives index 14, "Unsupported XML file format."; 516 gives index 15, the XML
            /// parsing message.
            /// </summary>
            internal const int HRESULT_ERROR_IMPORT_NOT_GEOFENCE_XML = 515;
            internal const int HRESULT_ERROR_KML_COORDINATES_ERROR = 516;
            internal const int HRESULT_ERROR_REGION_ID_TOO_LARGE = 517;
            internal const int HRESULT_ERROR_INVALID_REGION_ID = 518;
            internal const int HRESULT_ERROR_INVALID_REGION_DESCRIPTION = 519;
            /// <summary>
            /// 521 gives index 20, the invalid circle message; 520, index 19, has no constant here.
            /// </summary>
            internal const int HRESULT_ERROR_INVALID_RADIUS = 521;
            internal const int HRESULT_ERROR_INVALID_POLYGON = 522;
            /// <summary>
            /// 523 gives index 22, "No valid regions to export."
            /// </summary>
            internal const int HRESULT_ERROR_NO_GEOFENCE_EXPORTED = 523;
        }
    }
}
