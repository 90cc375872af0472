using System;

namespace Intermec.LocationService.Consumer
{
    /// <summary>
    /// Unlike the other handlers here, the location payload is passed directly instead of being
    /// wrapped in an EventArgs subclass.
    /// </summary>
    public delegate void LocationNotifyEventHandler(Object sender, LocationData ld);

    /// <summary>
    /// Event Handler for GeoFence notification
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="evtArgs">GeoFenceEvent information</param>
    public delegate void GeoFenceEventHandler(Object sender, GeoFenceEventArgs evtArgs);

    /// <summary>
    /// Event Handler for Location Server shutdown notification
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="dummyObject">System.EventArgs instance</param>
    public delegate void LocationServerShutdownHandler(Object sender, System.EventArgs dummyObject);
}
