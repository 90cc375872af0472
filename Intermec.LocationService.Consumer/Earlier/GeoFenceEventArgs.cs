using System;
using Intermec.LocationService.Consumer;

namespace Intermec.LocationService.Consumer
{
    /// <summary>
    /// This object is used in GeoFenceEvent handlers to identify the location where a geofence event happened. 
    /// </summary>
    /// 
    public class GeoFenceEventArgs : EventArgs
    {
        /// <summary>  
        /// Enumeration of geofence event notification types - <see cref="EnterFence"/> and <see cref="ExitFence"/>
        /// </summary>
        /// 
        public enum EventTypes
        {
            /// <summary> Indicates that device's entry to the geofence has been detected. </summary>
            EnterFence = 0x1,
            /// <summary> Indicates that device's exit from the geofence has been detected. </summary>
            ExitFence = 0x2
        }

        internal string m_sRegionID;
        /// <summary>
        /// No EventTypes member has the value zero, so default(EventTypes) matches neither
        /// EnterFence nor ExitFence.
        /// </summary>
        internal GeoFenceEventArgs.EventTypes m_EventType;
        internal LocationData m_LocationData;

        /// <summary>
        /// Only code in this assembly can build these args. The values are stored as passed, with
        /// no null or range check, and the public properties expose them read-only.
        /// </summary>
        internal GeoFenceEventArgs(string aRegionID, GeoFenceEventArgs.EventTypes aEventType, LocationData aLocData)
        {
            m_sRegionID = aRegionID;
            m_EventType = aEventType;
            m_LocationData = aLocData;
        }
        /// <summary>
        /// GeoFence Region Identifier
        /// </summary>
        public string RegionID
        {
            get
            {
                return m_sRegionID;
            }
        }

        /// <summary>
        /// Event type
        /// </summary>
        public GeoFenceEventArgs.EventTypes EventType
        {
            get
            {
                return m_EventType;
            }
        }

        /// <summary>
        /// Location at the time of event notification
        /// </summary>
        public LocationData TriggerLocation
        {
            get
            {
                return m_LocationData;
            }
        }
    }
}  // namespace Intermec.LocationService.Consumer
