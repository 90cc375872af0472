/*
 * Connects a Windows Forms app to a native location service through P/Invoke. It opens a session,
 * registers as a consumer, and starts a background thread that turns native results into
 * LocationNotify, GeoFenceEvent and LocationServerShutdown events. The feature version reported by
 * the native library is read once, at construction, and picks the worker. Version 2 or higher uses
 * GetNativeMsgThread with a dispatcher and a location-update subscription. Lower versions use
 * CheckForData, which repeats blocking location requests. Events go to the owner control's UI
 * thread through BeginInvoke when a control was given; the session, dispatcher and subscription
 * state shared with the worker are mostly changed under lock(this), and Dispose releases them in
 * reverse order.
 */
namespace Intermec.LocationService.Consumer {
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using System.Threading;

    /// <summary>
    /// Owns native handles that are only released by Dispose, so callers should dispose it. Both
    /// worker loops test _pSessionHandle, so zeroing it during teardown also ends the background
    /// thread.
    /// </summary>
    public class LocationReceiver: IDisposable {
        /// <summary>
        /// Version buffers are allocated one byte larger than this, 11 bytes, so a trailing zero
        /// fits. LoadArgs is still handed 10 as the version length.
        /// </summary>
        public const int LST_PROVIDER_VERSION_SIZE = 10;

        /// <summary>
        /// The ID buffer is 9 bytes and the description buffer is 129 bytes, each one byte over the
        /// constant. Their first byte is set to zero before use, so a buffer the native side leaves
        /// untouched reads as empty.
        /// </summary>
        private const int LOCATION_ID_SIZE = 0x8;
        private const int LOCATION_DESC_SIZE = 0x80;

        /// <summary>
        /// 0x200 is 512 bytes of raw location data. The size variable passed with this buffer is
        /// in/out, so every request resets it to this capacity first.
        /// </summary>
        private const int MAX_RAW_LOCATION_DATA_SIZE = 0x200;
        /// <summary>
        /// Holds the fence ID text that the dispatcher returns with geofence enter and exit
        /// messages; 512 bytes.
        /// </summary>
        private const int MAX_MSG_STRING_DATA_SIZE = 0x200;	

        //! vars that are related to Location Library
        //! Get the Geo coordinates for the Latitude and Longitude values
        public LocationData CurrentLocation;
        /// <summary>
        /// Set when the server reports shutdown, through code 511 in CheckForData or a SHUTDOWN
        /// message in GetNativeMsgThread. UpdateLocationData then throws 511 without calling into
        /// the native library.
        /// </summary>
        bool LocationServerStopped = false;
        /// <summary>
        /// Replaced with a new instance on every UpdateLocationData call. CheckForData declares its
        /// own local of the same name, so the two paths never share this object.
        /// </summary>
        LocationDataC myLocationData;
        /// <summary>
        /// Read once in InitLS from LocSrvConsumerFeatureVersion. Above 0 selects the V1 request
        /// calls, which also return a location ID and description. 2 or higher selects the
        /// dispatcher thread and enables the LocationNotifyEnabled setter and geofencing.
        /// </summary>
        int MyLocationFeatureVersion;
        /// <summary>
        /// Native handles kept as Int32, where zero means not held. The session comes from
        /// LocSrvOpenHost, pMsgBuffer from forManagedRegisterCallback on the older path, and
        /// pDispatcher from LocSrvInitForManaged. Each is zeroed after release so that Dispose does
        /// not release it twice.
        /// </summary>
        int _pSessionHandle,pMsgBuffer, pDispatcher;
        //
        // LST v1.20 support
        // legacy: for LST v1.11 and earlier; LocationNotifyEvent is exclusive to LocSrvRequestLocationBlocking
        // LOCATION_UPDATE_ENABLE: for LST v1.20 or later; LocationNotifyEvent runs indepentant of LocSrvRequestLocationBlocking
        // LOCATION_UPDATE_DISABLE: for LST v1.20 or later; LocationNotifyEvent handlers are disabled
        //
        enum LocationUpdateTypes
        {
            /// <summary>
            /// LEGACY is the starting mode. In it, GetNativeMsgThread stays idle until a
            /// LocationNotify handler exists, then creates the dispatcher and subscribes.
            /// </summary>
            LEGACY = 0,
            LOCATION_UPDATE_ENABLE,
            LOCATION_UPDATE_DISABLE
        };

        /// <summary>
        /// Changed only by the LocationNotifyEnabled setter and by a successful StartGeoFencing.
        /// GetNativeMsgThread reads it to decide whether to idle and whether to subscribe.
        /// </summary>
        LocationUpdateTypes locUpdateType = LocationUpdateTypes.LEGACY;
        /// <summary>
        /// True only after a subscription succeeded, either through LocSrvSubscribeLocationUpdate
        /// or through StartGeoFencing. Subscribing and unsubscribing test and change it under
        /// lock(this), so neither call is issued twice for one state.
        /// </summary>
        bool fSubscribedLocUpdate = false;
        /// <summary>
        /// Lets Dispose know whether StopGeoFencing must run before the dispatcher is released.
        /// </summary>
        bool fGeoFencingStarted = false;
        //! A thread to check for data being available  in the receive buffer
        System.Threading.Thread workerThread;

        //! Defines the LocationNotify Event to be handled by the subscribing application
        public event LocationNotifyEventHandler LocationNotify;
        //! Defines the Location Server  Shutdown Event to be handled by the subscribing application
        public event LocationServerShutdownHandler LocationServerShutdown;
        //! Defines the GeoFence Event to be handled by the subscribing application
        public event GeoFenceEventHandler GeoFenceEvent;
        //! Data used by FireLocationDataEvent and FireLocationServerShutdown
        //! stores the delegate for LocationNotify so it can be called via Invoke() or BeginInvoke()
        internal enum EventMsgTypes
        {
            /// <summary>
            /// These values are compared with the iMsgType returned by LocSrvGetEventMsg: 1 is an
            /// update, 2 a shutdown, 3 a fence entry and 4 a fence exit. Any other value falls into
            /// the switch's default and is ignored.
            /// </summary>
            LOCATION_UPDATE = 1,
            SHUTDOWN,
            ENTER_GEOFENCE,
            EXIT_GEOFENCE
        };
        /// <summary>
        /// Control.BeginInvoke needs a delegate plus an object array. The object arrays built by
        /// the worker threads match these (sender, args) signatures.
        /// </summary>
        internal delegate void FireLocationDataEvent(object sender, LocationData ld);
        /// <summary>
        /// Bound to FireAsyncLocationEvent in InitLS, before the worker thread starts, so the
        /// worker never sees it as null.
        /// </summary>
        internal FireLocationDataEvent MyLocationDataEvent = null;
        //! stores the delegate for LocationServerShutdown so it can be called via Invoke() or BeginInvoke()
        internal delegate void FireLocationServerShutdown(object sender, EventArgs Dummy);
        internal FireLocationServerShutdown MyLocationServerShutdownEvent = null;
        //! stores the delegate for GeoFenceEvent so it can be called via Invoke() or BeginInvoke()
        internal delegate void FireGeoFenceEvent(object sender, GeoFenceEventArgs evtArgs);
        internal FireGeoFenceEvent MyGeoFenceEvent = null;
        /// <summary>
        /// When non-null, events are posted to this control's thread with BeginInvoke, which does
        /// not wait for the handler. When null, handlers run directly on the worker thread.
        /// </summary>
        internal Control OwnerCtrl = null;
        //! marker indicates whether an object is disposed
        bool CalledDispose = false;

#region DLLImports
        [DllImport("ITCLSConsumer.DLL")]
        internal static extern int LocSrvConsumerFeatureVersion();

        /// <summary>
        /// Waits on the message handle for up to Timeout milliseconds. BufferSize is passed by
        /// reference, so callers reset it to the buffer capacity before each call.
        /// </summary>
        [DllImport("ITCLSConsumer.DLL")]
        internal static extern int LocSrvRequestLocationBlocking(Int32 pSessionHandle, 
            Int32 pMsgHandle, LocationDataC pLocationData,
            byte[] buffer, ref Int32 BufferSize, byte[] version,
            MySystemTime stUTCTIME, Int32 Timeout);
        [DllImport("ITCLSConsumer.DLL")]
        internal static extern int LocSrvRequestLocationNonBlocking(Int32 pSessionHandle, 
            LocationDataC pLocationData,
            byte[] buffer, ref Int32 BufferSize, byte[] version,
            MySystemTime stUTCTIME, Int32 Timeout);
        /// <summary>
        /// Same as the plain blocking request, plus two extra byte buffers for the location ID and
        /// description. It is used only when the feature version is above 0.
        /// </summary>
        [DllImport("ITCLSConsumer.DLL")]
        internal static extern int LocSrvRequestLocationBlockingV1(Int32 pSessionHandle, 
            Int32 pMsgHandle, LocationDataC pLocationData,
            byte[] buffer, ref Int32 BufferSize, byte[] version,
            MySystemTime stUTCTIME, Int32 Timeout,
            byte[] LocationID, byte[] LocationDesc);
        [DllImport("ITCLSConsumer.DLL")]
        internal static extern int LocSrvRequestLocationNonBlockingV1(Int32 pSessionHandle, 
            LocationDataC pLocationData,
            byte[] buffer, ref Int32 BufferSize, byte[] version,
            MySystemTime stUTCTIME, Int32 Timeout,
            byte[] LocationID, byte[] LocationDesc);

        /// <summary>
        /// The strings are marshalled as platform-character pointers. The new session handle comes
        /// back through the ref parameter.
        /// </summary>
        [DllImport("ITCLSConsumer.DLL")]
        internal static extern int LocSrvOpenHost(ref  Int32 pSessionHandle,
            [MarshalAs(UnmanagedType.LPTStr)]String lpServerURI, Int32 logFormat, [MarshalAs(UnmanagedType.LPTStr)]String lpLogFilename,
            Int64 maxLogSize, UInt32 timeOut);

        /// <summary>
        /// Returns the message buffer handle through the ref parameter. The older blocking requests
        /// need it, and Dispose releases it on the older path.
        /// </summary>
        [DllImport("ITCLSConsumer.DLL")]
         internal static extern Int32 forManagedRegisterCallback(Int32 pSessionHandle, ref Int32 pMsgBuffer);


       [DllImport("ITCLSConsumer.DLL")]
       internal static extern Int32 forManagedDeRegisterCallback(Int32 pSessionHandle, Int32 pMsgBuffer);

      [DllImport("ITCLSConsumer.DLL")]
      internal static extern Int32 LocSrvRegisterConsumer(Int32 pSessionHandle, UInt32 timeOut);


       [DllImport("ITCLSConsumer.DLL")]
      internal static extern Int32 LocSrvDeregisterConsumer(Int32 pSessionHandle, UInt32 timeOut);


       [DllImport("ITCLSConsumer.DLL")]
      internal static extern Int32 LocSrvClose(Int32 pSessionHandle);

       [DllImport("ITCLSConsumer.DLL")]
       internal static extern Int32 LocSrvSubscribeLocationUpdate(
               Int32 pSessionHandle,
               UInt32 timeOut
           );

       [DllImport("ITCLSConsumer.DLL")]
       internal static extern Int32 LocSrvUnsubscribeLocationUpdate(
               Int32 pSessionHandle,
               UInt32 timeOut
           );

       [DllImport("ITCLSConsumer.DLL")]
       internal static extern Int32 LocSrvInitForManaged(
               Int32 pSessionHandle,
               ref Int32 pDispatcher
           );

       [DllImport("ITCLSConsumer.DLL")]
       internal static extern Int32 LocSrvDeinitForManaged(
               Int32 pDispatcher
           );

       /// <summary>
       /// Fetches the next dispatcher message. Both sizes are in/out: they go in as the buffer
       /// capacities and come back as the byte counts the switch then reads.
       /// </summary>
       [DllImport("ITCLSConsumer.DLL")]
       internal static extern Int32 LocSrvGetEventMsg(
               Int32 pDispatcher,
               ref Int32 iMsgType,
               byte[] bRawLocData,
               ref Int32 iRawLocDataSize,
               byte[] bStringData,
               ref Int32 iStringDataSize,
               ref Int32 pMsgData
           );

       /// <summary>
       /// Expects bMessage to end in a zero byte, which LogMessage appends.
       /// </summary>
       [DllImport("ITCLSConsumer.DLL")]
       internal static extern void LocSrvLogMsgForManaged(
               Int32 pSessionHandle,
               Int32 severity,
               byte[] bMessage
           );

       /// <summary>
       /// Takes the fence list as XML bytes with their length, the number of regions and the delay.
       /// </summary>
       [DllImport("ITCLSConsumer.DLL")]
       internal static extern Int32 LocSrvStartGeoFencingForManaged(
               Int32 pSessionHandle,
               byte[] bXMLRegions,
               Int32 iXmlLen,
               UInt32 uiNumOfRegions,
               UInt32 uiDelay);

       [DllImport("ITCLSConsumer.DLL")]
       internal static extern Int32 LocSrvStopGeoFencing(
               Int32 pSessionHandle
           );
#endregion

        //! constructor, intializes variables
        private void InitLS(String URI, LogDestinationValues LogDestination, String LogFilename, int maxLogSize, UInt32 timeout)
        {
                // Initialization shared by all three constructors; it ends by starting the worker
                // thread.
                Int32 ret = 0;

                // The three forwarding delegates are created before the thread starts, because the
                // worker hands them to BeginInvoke or calls them directly.
                CurrentLocation = new LocationData();
                MyLocationDataEvent = new FireLocationDataEvent(FireAsyncLocationEvent);
                MyLocationServerShutdownEvent = new FireLocationServerShutdown(FireAsynchServerShutdownEvent);
                MyGeoFenceEvent = new FireGeoFenceEvent(FireAsyncGeoFenceEvent);
                // Read before anything else, because the version decides which worker method the
                // thread runs.
                MyLocationFeatureVersion = LocSrvConsumerFeatureVersion();

                // open host and create session
                // Invalid file and invalid destination can be checked ahead of time
                if (LogDestination == LogDestinationValues.FormatFile)
                {
                    if (LogFilename == null || LogFilename.Length < 1)
                    {
                        hr.hResult = 202;
                    }
                }
                // Consumer registration below runs only when opening the host returned 0, because
                // registration needs the session handle that opening sets.
                ret = LocSrvOpenHost(ref _pSessionHandle, null, (int)LogDestination, LogFilename, maxLogSize, timeout);

                if (ret != 0)
                {
                    hr.hResult = ret;
                }
                // register with the LST
                else
                {
                    ret = LocSrvRegisterConsumer(_pSessionHandle, timeout);
                    if (ret != 0)
                    {
                        hr.hResult = ret;
                    }
                }
                // The thread is started even when opening or registration failed. A handle still
                // at zero then makes either worker's loop condition false, and the thread ends at
                // once.
                if (MyLocationFeatureVersion >= 2)
                {
                    LogMessage(LogSeverities.INFO, "LocationReceiver::InitLS", "LocSrvConsumerFeatureVersion: " + MyLocationFeatureVersion);
                    workerThread = new Thread(this.GetNativeMsgThread);
                }
                else
                {
                    workerThread = new Thread(this.CheckForData);
                }
                // A background thread does not keep the process alive after the forms close.
                workerThread.IsBackground = true;
                workerThread.Start();
        }
        //! constructor, sets Owner Control to calling form, and uses
        //! default Timeout
        private uint RawLocationBufferSize = MAX_RAW_LOCATION_DATA_SIZE;
        /// <summary>
        /// Uses a 5000 ms timeout with logging disabled.
        /// </summary>
        public LocationReceiver(Control CallingForm)
        {
            OwnerCtrl = CallingForm;
            InitLS(null, LogDestinationValues.LogDisable, null, 0, 5000);
        }

        public LocationReceiver(Control CallingForm, UInt32 timeout)
        {
            OwnerCtrl = CallingForm;
            InitLS(null, LogDestinationValues.LogDisable, null, 0, timeout);
        }

        public LocationReceiver(Control CallingForm, LogDestinationValues LogDestination, String LogFilename, int maxLogSize, UInt32 timeout)
        {
            OwnerCtrl = CallingForm;

            // Checks the arguments before any native call: file logging without a file name throws
            // error 202 and opens no session.
            if (LogFilename == null || LogFilename.Length < 1)
            {
                if (LogDestination == LogDestinationValues.FormatFile)
                {
                    throw new LocationServicesException(202, "Invalid file name for logging, or invalid destination.");
                }
            }

            InitLS(null, LogDestination, LogFilename, maxLogSize, timeout);
        }


        //! Destructor, stops the checkfordata thread
        ~LocationReceiver()
        {
            // Runs the full Dispose only if the object was not already disposed.
            if (!CalledDispose)
                Dispose();
        }
        //! public version of Dipose called to clean up resources
        public void Dispose()
        {
            // tell Dispose(bool) to actually do the work
            CalledDispose = true;
            // CalledDispose is set before the teardown, so GetNativeMsgThread's loop condition and
            // CheckForData's handler check stop doing work while handles are being released.
            Dispose(true);
            // don't call the Object finalize anymore
            GC.SuppressFinalize(this);
        }
        //! private version of Dispose called to clean up resources
        //! Either when destructor is called, or from the public Dispose() call
        virtual protected void Dispose(bool disposing)
        {
            // Order matters: unsubscribe and stop geofencing, then release the dispatcher or
            // callback buffer, then deregister the consumer and close the session. Each step needs
            // the handles that later steps release.
            if (disposing) { // if deterministic
               //! close the location service session
               if (MyLocationFeatureVersion >= 2)
               {
                   if (pDispatcher != 0)
                   {
                       // Uses the same lock the worker holds while it creates the dispatcher and
                       // subscribes. The later StopGeoFencing call may set LocationNotifyEnabled,
                       // which locks this again on the same thread; the lock allows that.
                       lock (this)
                       {
                           if (fSubscribedLocUpdate)
                           {
                               try
                               {
                                   // Exceptions are swallowed so teardown continues, and the flag
                                   // is cleared whether or not the call succeeded.
                                   LocSrvUnsubscribeLocationUpdate(_pSessionHandle, 3000);
                               }
                               catch (Exception) { }

                               fSubscribedLocUpdate = false;
                           }
                           if (fGeoFencingStarted)
                           {
                               try
                               {
                                   StopGeoFencing();
                               }
                               catch (Exception) { }

                               fGeoFencingStarted = false;
                           }
                           // Runs only after unsubscribing and stopping geofencing, which both
                           // still go through the session.
                           LocSrvDeinitForManaged(pDispatcher);
                           pDispatcher = 0;
                       }
                   }
               }
               else if (pMsgBuffer != 0)
               {
                   // On the older path, releases the callback buffer that CheckForData registered.
                   forManagedDeRegisterCallback(_pSessionHandle, pMsgBuffer);
                   pMsgBuffer = 0;
               }

               if (_pSessionHandle != 0)
               {
                   try
                   {
                       // Deregistration comes before close because it needs an open session.
                       // Zeroing the handle afterwards ends either worker's loop.
                       LocSrvDeregisterConsumer(_pSessionHandle, 3000);
                       LocSrvClose(_pSessionHandle);
                   }
                   catch (Exception) { }
                   _pSessionHandle = 0;
               }

            } // end if disposing

        }
        //! Called by the Subscribing application to request Location data
        public void UpdateLocationData()
        {
            // A one-off request made on the caller's thread. Results go into the public
            // CurrentLocation object rather than being returned.
            myLocationData = new LocationDataC();
            Int64 funcReturn;
           Int32 Timeout = 10000;
           Int32 BufferSize = (Int32)RawLocationBufferSize;
           byte[] bLocationData = new byte[RawLocationBufferSize];
           byte[] bprovideversion = new byte[LST_PROVIDER_VERSION_SIZE+1];
           byte[] bLocationId = new byte[LOCATION_ID_SIZE+1];
           byte[] bLocationDesc = new byte[LOCATION_DESC_SIZE+1];
           MySystemTime stUTCTIME = new MySystemTime();
           // Zero first bytes make the ID and description read as empty when the provider leaves
           // them unfilled.
           bLocationId[0] = 0;
           bLocationDesc[0] = 0;
          
            // if the server is known to be shutdown, skip the call
            // and return an error immediately
            if (LocationServerStopped)
            {
                // Throws at once once the server is known to be down, without calling the native
                // request.
                throw new LocationServicesException(511, "Location Data Server has shutdown, no location data available");
            }
            try
            {
                // Feature version above 0 uses the V1 call, which also fills the ID and
                // description buffers.
                if (MyLocationFeatureVersion > 0)
                {
                    funcReturn = LocSrvRequestLocationNonBlockingV1(_pSessionHandle, myLocationData,
                        bLocationData, ref BufferSize,
                        bprovideversion, stUTCTIME, Timeout,
                        bLocationId, bLocationDesc);
                }
                else
                {
                    funcReturn = LocSrvRequestLocationNonBlocking(_pSessionHandle,
                        myLocationData,
                        bLocationData, ref BufferSize,
                        bprovideversion, stUTCTIME, Timeout);
                }

                // Check to see that the function completed with out error 
                if (0 != funcReturn)
                {
                    hr.hResult = (int)funcReturn;
                }

                // Loads the returned buffers into the existing CurrentLocation object, replacing
                // its contents on each call.
                CurrentLocation.LoadArgs(myLocationData, bLocationData, 
                    bprovideversion, LST_PROVIDER_VERSION_SIZE, 
                    stUTCTIME, bLocationId, bLocationDesc);
            }
            catch (NotSupportedException error)
            {
                // Reported in a message box on the calling thread, so no exception reaches the
                // caller.
                MessageBox.Show(error.Message);
            }

        }
        //! Called by the Subscribing application to enable or disable LocationNotifyEvent

        public bool LocationNotifyEnabled
        {
            // True in both LEGACY and ENABLE modes; only an explicit disable makes it false.
            get
            {
                // since hwap v1.20, event notification (if any) is always on
                // when backgroud thread is runnig

                return (locUpdateType != LocationUpdateTypes.LOCATION_UPDATE_DISABLE);
            }
            // Has no effect when the feature version is below 2. The mode is stored before the
            // lock. If the dispatcher does not exist yet, the worker subscribes when it creates
            // it, because the mode is then ENABLE. A failed call leaves fSubscribedLocUpdate
            // unchanged, and the code goes to hr.hResult.
            set
            {
                // supported since v1.20
                if (MyLocationFeatureVersion >= 2)
                {
                    Int32 ret = 0;
                    if (value)
                    {
                        locUpdateType = LocationUpdateTypes.LOCATION_UPDATE_ENABLE;
                        lock (this)
                        {
                            if (0 != pDispatcher && !fSubscribedLocUpdate)
                            {
                                ret = LocSrvSubscribeLocationUpdate(_pSessionHandle, 3000);
                                if (ret == 0)
                                {
                                    fSubscribedLocUpdate = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        locUpdateType = LocationUpdateTypes.LOCATION_UPDATE_DISABLE;
                        lock (this)
                        {
                            if (fSubscribedLocUpdate)
                            {
                                ret = LocSrvUnsubscribeLocationUpdate(_pSessionHandle, 3000);
                                if (ret == 0)
                                {
                                    fSubscribedLocUpdate = false;
                                }
                            }
                        }
                    }
                    if (ret != 0)
                    {
                        hr.hResult = ret;
                    }
                }
            }
        }

        //! An internal thread that constantly checks for data on the buffer
        //! and fires the LocationNotify event when it does
        private void CheckForData()
        {
            // Declares its own local LocationDataC, separate from the field that
            // UpdateLocationData uses.
            LocationDataC myLocationData = new LocationDataC();
            Int64 funcReturn;
           bool fAbort = false;
           Int32 Timeout = 10000;
           Int32 BufferSize = (Int32)RawLocationBufferSize;
           byte[] bLocationData = new byte[RawLocationBufferSize];
           byte[] bprovideversion = new byte[LST_PROVIDER_VERSION_SIZE+1];
           byte[] bLocationId = new byte[LOCATION_ID_SIZE+1];
           byte[] bLocationDesc = new byte[LOCATION_DESC_SIZE+1];
           MySystemTime stUTCTIME = new MySystemTime();
            bLocationId[0] = 0;
            bLocationDesc[0] = 0;
           // Runs until the session handle is zeroed by Dispose or a server code sets fAbort.
           while (0 != _pSessionHandle && false == fAbort)
           {
               // Requests are made only while a handler is attached and the object is not
               // disposed; otherwise the thread sleeps 500 ms per pass.
               if (LocationNotify != null && 
                   CalledDispose == false)
               {
                    try
                    {
                        // register the callback once
                        if (pMsgBuffer == 0) 
                        {
                            // Registered once, on the first pass that has a handler. The buffer
                            // handle is then reused by every blocking request until Dispose
                            // releases it.
                            funcReturn = forManagedRegisterCallback(_pSessionHandle, ref pMsgBuffer);
                            // (redundant) Check to see that the function completed without error 
                            if (0 != funcReturn)
                            {
                                hr.hResult = (int)funcReturn;
                            }
                        }
                        // Reset every pass because the previous request overwrote BufferSize with
                        // the returned length.
                        BufferSize = (int)RawLocationBufferSize;
                        //devloper should make sure location buffer size is sufficent to 
                        //hold incoming raw location data which may collect multi-siurces
                        if (MyLocationFeatureVersion > 0)
                        {
                            // blocking call, returns whenever data is available
                            funcReturn = LocationReceiver.LocSrvRequestLocationBlockingV1(_pSessionHandle, pMsgBuffer, myLocationData,
                                    bLocationData, ref BufferSize,
                                    bprovideversion, stUTCTIME, Timeout,
                                    bLocationId, bLocationDesc);
                        }
                        else
                        {
                            // blocking call, returns whenever data is available
                            funcReturn = LocationReceiver.LocSrvRequestLocationBlocking(_pSessionHandle, pMsgBuffer, myLocationData,
                                    bLocationData, ref BufferSize,
                                    bprovideversion, stUTCTIME, Timeout);
                        }

                        // Checked again because the handler may have been removed during a wait of
                        // up to 10000 ms.
                        if (LocationNotify != null)
                        {
                            // Check to see that the function completed without error 
                            if (0 != funcReturn)
                            {
                                // if timeout, sleep a little bit
                                if (212 == funcReturn)
                                {
                                    // Code 212 is handled as a timeout. The thread sleeps one
                                    // second and then requests again.
                                    Thread.Sleep(1000);
                                }
                                    // if there's an error, add it to the log, because this
                                    // could generate quite a bit of output
                                    // Added check for LST shutting down
                                else if (508 != funcReturn)
                                {
                                    // if registry access failure (i.e. LST being stopped), abort thread
                                    if (510 == funcReturn)
                                    {
                                        // Code 510 ends the thread without raising any event.
                                        fAbort = true;
                                        break;
                                    }
                                    // hey, the server's shutting down too
                                    else if (511 == funcReturn)
                                    {
                                        // Code 511 marks the server stopped, which later makes
                                        // UpdateLocationData throw, and ends the loop. The
                                        // shutdown event is raised once, through the owner control
                                        // when there is one.
                                        LocationServerStopped = true;
                                        fAbort = true;
                                        EventArgs Dummy = new EventArgs();
                                        if (OwnerCtrl != null)
                                        {
                                            OwnerCtrl.BeginInvoke(MyLocationServerShutdownEvent, new object[]{OwnerCtrl, Dummy});
                                        }
                                        else
                                        {
                                            MyLocationServerShutdownEvent(this, Dummy);
                                        }
                                    }
                                    else
                                    {
                                        hr.hResult = (int)funcReturn;
                                    }
                                }
                            }
                                // everything is hunky dory, let them know there's data.
                            else
                            {
                                // new return code, LST is indicating that there's some location info
                                // so populate the event arg and send it out.
                                    LocationData Args = new LocationData();
                                    // A new LocationData is built for each notification, while the
                                    // byte buffers are reused on the next pass.
                                    Args.LoadArgs(myLocationData, bLocationData,
                                        bprovideversion, LST_PROVIDER_VERSION_SIZE,
                                        stUTCTIME, bLocationId, bLocationDesc);
                            
                                if (OwnerCtrl != null)
                                {
                                    // BeginInvoke queues the handler on the control's thread and
                                    // returns, so this worker goes straight back to waiting.
                                    OwnerCtrl.BeginInvoke(MyLocationDataEvent, new object[]{OwnerCtrl, Args});
                                }
                                else
                                {
                                    MyLocationDataEvent(this, Args);
                                }
                            }
                        }
                    }
                    catch (NotSupportedException error)
                    {
                        // Shows NotSupportedException in a message box from the worker thread, and
                        // the loop continues.
                        MessageBox.Show(error.Message);
                    }

                } // end if (LocationNotify)
                else
                {
                    // Let's not hog the CPU
                    Thread.Sleep(500);
                }
            };  //end while(0 != _pSessionHandle) && fAbort == false
        } //End CheckForData

        //! ThreadSafe Event callback function
        private void FireAsyncLocationEvent(Object dummyobject, LocationData LDArgs)
        {
            // Copy the Event delegate before checking for null.
            LocationNotifyEventHandler tmpEventHandler = LocationNotify;
            // The handler list is copied to a local first, so a handler removed between the null
            // check and the call cannot cause a null call.
            if (null != tmpEventHandler)
            {
                tmpEventHandler(this, LDArgs);
            }

        }
        //! ThreadSafe Server Shutdown callback function
        private void FireAsynchServerShutdownEvent(Object dummyobject, System.EventArgs DummyArgs)
        {
            // Same local copy as for location events, so a late unsubscribe cannot cause a null
            // call.
            LocationServerShutdownHandler tmpEventHandler = LocationServerShutdown;
            if (null != tmpEventHandler)
            {
                tmpEventHandler(this, DummyArgs);
            }
        }
        //! ThreadSafe GeoFenceEvent callback function
        private void FireAsyncGeoFenceEvent(Object sender, GeoFenceEventArgs evtArgs)
        {
            // Raised with this receiver as sender, whichever sender was passed in.
            if (GeoFenceEvent != null)
            {
                GeoFenceEvent(this, evtArgs);
            }
        }

        //For log message
        private void LogMessage(LogSeverities severity, string funcName, string message)
        {
            // Builds "function [0xHANDLE] - message". For example, a handle of 255 gives "[0xFF]".
            // ASCII encoding turns characters outside ASCII into '?'.
            string logText = string.Format("{0} [0x{1}] - {2}", funcName, _pSessionHandle.ToString("X"), message);
            byte[] bText = System.Text.Encoding.ASCII.GetBytes(logText);
            // Copies into an array one byte longer and ends it with zero, so "ab" becomes {97, 98,
            // 0} for the native logger.
            byte[] bTextEnd = new byte[bText.Length + 1];
            Array.Copy(bText, bTextEnd, bText.Length);
            bTextEnd[bText.Length] = 0;
            LocSrvLogMsgForManaged(_pSessionHandle, (int)severity, bTextEnd);
        }
        /// <summary>
        /// Same as the other overload, with the return code added after a space, as in
        /// "LocSrvGetEventMsg returns (nonzero) 510".
        /// </summary>
        private void LogMessage(LogSeverities severity, string funcName, string message, int retCode)
        {
            string logText = string.Format("{0} [0x{1}] - {2} {3}", funcName, _pSessionHandle.ToString("X"), message, retCode);
            byte[] bText = System.Text.Encoding.ASCII.GetBytes(logText);
            byte[] bTextEnd = new byte[bText.Length + 1];
            Array.Copy(bText, bTextEnd, bText.Length);
            bTextEnd[bText.Length] = 0;
            LocSrvLogMsgForManaged(_pSessionHandle, (int)severity, bTextEnd);
        }

        /// <summary>
        /// Worker for feature version 2 or higher. It creates the dispatcher on demand, pulls
        /// messages one at a time and raises the matching event.
        /// </summary>
        private void GetNativeMsgThread()
        {
            Int32 iReturn = 0;
            Int32 iMsgType = 0;
            int iRawLocDataSize = MAX_RAW_LOCATION_DATA_SIZE;
            byte[] bRawLocData = new byte[MAX_RAW_LOCATION_DATA_SIZE];
            bool fAbort = false;
            int iStringDataSize = MAX_MSG_STRING_DATA_SIZE;
            byte[] bStringData = new byte[MAX_MSG_STRING_DATA_SIZE];
            Int32 iMsgData = 0;
            // Stops on abort, on Dispose or when the session handle is zeroed.
            while (!fAbort && !CalledDispose && 0 != _pSessionHandle)
            {
                // With no handler in LEGACY mode the thread idles, so no dispatcher or
                // subscription is created until someone listens. ENABLE and DISABLE modes go on to
                // create the dispatcher anyway.
                if (locUpdateType == LocationUpdateTypes.LEGACY && 
                    LocationNotify == null)
                {
                    // Don't hog the CPU
                    Thread.Sleep(500);
                    continue;
                }
                try
                {
                    // The dispatcher is created lazily under lock(this), matching Dispose and the
                    // LocationNotifyEnabled setter, which read pDispatcher and
                    // fSubscribedLocUpdate under the same lock.
                    if (0 == pDispatcher) 
                    {
                        lock(this)
                        {
                            iReturn = LocSrvInitForManaged(_pSessionHandle, ref pDispatcher);
                            if (iReturn != 0)
                            {
                                LogMessage(LogSeverities.ERROR, "LocationReceiver::GetNativeMsgThread", "LocSrvInitForManaged failed", iReturn);
                            }
                            else if (LocationUpdateTypes.LEGACY == locUpdateType || LocationUpdateTypes.LOCATION_UPDATE_ENABLE == locUpdateType)
                            {
                                // Subscribes right after creating the dispatcher in LEGACY or
                                // ENABLE mode. In DISABLE mode the dispatcher is created without a
                                // subscription.
                                iReturn = LocSrvSubscribeLocationUpdate(_pSessionHandle, 3000);
                                if (iReturn == 0)
                                {
                                    fSubscribedLocUpdate = true;
                                }
                                else
                                {
                                    LogMessage(LogSeverities.ERROR, "LocationReceiver::GetNativeMsgThread", "LocSrvSubscribeLocationUpdate failed", iReturn);
                                }
                            }
                        }
                    }

                    // Both sizes are reset each pass because the previous LocSrvGetEventMsg call
                    // replaced them with the lengths it returned.
                    iRawLocDataSize = MAX_RAW_LOCATION_DATA_SIZE;
                    iStringDataSize = MAX_MSG_STRING_DATA_SIZE;

                    iReturn = LocSrvGetEventMsg(pDispatcher, ref iMsgType, bRawLocData, ref iRawLocDataSize, bStringData, ref iStringDataSize, ref iMsgData);
                    if (iReturn != 0)
                    {
                        LogMessage(LogSeverities.ERROR, "LocationReceiver::GetNativeMsgThread", "LocSrvGetEventMsg returns (nonzero)", iReturn);
                        // Every nonzero result is logged. Code 510 ends the thread; any other code
                        // waits 500 ms and tries again.
                        if (510 == iReturn)
                        {
                            // LST is shutting down
                            fAbort = true;
                            break;
                        }

                        Thread.Sleep(500);
                        continue;
                    }
                    LogMessage(LogSeverities.INFO, "LocationReceiver::GetNativeMsgThread", "LocSrvGetEventMsg returns iMsgType=" + iMsgType);
                    // Messages whose type has no attached handler are consumed and dropped.
                    switch (iMsgType)
                    {
                    case (int)EventMsgTypes.LOCATION_UPDATE:
                        if (LocationNotify != null)
                        {
                            try
                            {
                                // A LocationData is built only from a non-empty returned payload.
                                // An empty update raises no event.
                                if (bRawLocData != null && iRawLocDataSize > 0)
                                {
                                    LocationData Args = new LocationData(bRawLocData, iRawLocDataSize);
                                    if (OwnerCtrl != null)
                                    {
                                        OwnerCtrl.BeginInvoke(MyLocationDataEvent, new object[] { OwnerCtrl, Args });
                                    }
                                    else
                                    {
                                        MyLocationDataEvent(this, Args);
                                    }
                                }
                            }
                            catch (Exception error)
                            {
                                // Errors from building the arguments or from a direct handler call
                                // are logged, so the thread keeps running.
                                LogMessage(LogSeverities.ERROR, "LocationReceiver::GetNativeMsgThread", "LocationNotify: " + error.Message);
                            }
                        }
                        break;
                    case (int)EventMsgTypes.ENTER_GEOFENCE:
                        if (GeoFenceEvent != null)
                        {
                            try
                            {
                                // The location stays null when no raw data came with the message.
                                LocationData ld = null;
                                if (bRawLocData != null && iRawLocDataSize > 0)
                                {
                                    ld = new LocationData(bRawLocData, iRawLocDataSize);
                                }
                                string fenceId =  null;
                                if (bStringData != null && iStringDataSize > 0)
                                {
                                    // Decodes exactly the returned byte count as ASCII; for
                                    // example, 5 returned bytes give a 5-character ID. When the
                                    // count is 0, the ID is the empty string.
                                    fenceId = Encoding.ASCII.GetString(bStringData, 0, iStringDataSize);
                                }
                                else
                                {
                                    fenceId = string.Empty;
                                }
                                GeoFenceEventArgs Args = new GeoFenceEventArgs(fenceId, GeoFenceEventArgs.EventTypes.EnterFence, ld);
                                if (OwnerCtrl != null)
                                {
                                    OwnerCtrl.BeginInvoke(MyGeoFenceEvent, new object[] { OwnerCtrl, Args });
                                }
                                else
                                {
                                    MyGeoFenceEvent(this, Args);
                                }     
                            }
                            catch (Exception error)
                            {
                                LogMessage(LogSeverities.ERROR, "LocationReceiver::GetNativeMsgThread", "LocationNotify: "+error.Message);
                            }          
                        }
                        break;
                    case (int)EventMsgTypes.EXIT_GEOFENCE:
                        if (GeoFenceEvent != null)
                        {
                            try
                            {
                                // Same handling as the enter case, except that the event type is
                                // ExitFence.
                                LocationData ld = null;
                                if (bRawLocData != null && iRawLocDataSize > 0)
                                {
                                    ld = new LocationData(bRawLocData, iRawLocDataSize);
                                }
                                string fenceId =  null;
                                if (bStringData != null && iStringDataSize > 0)
                                {
                                    fenceId = Encoding.ASCII.GetString(bStringData, 0, iStringDataSize);
                                }
                                else
                                {
                                    fenceId = string.Empty;
                                }
                                GeoFenceEventArgs Args = new GeoFenceEventArgs(fenceId, GeoFenceEventArgs.EventTypes.ExitFence, ld);
                                if (OwnerCtrl != null)
                                {
                                    OwnerCtrl.BeginInvoke(MyGeoFenceEvent, new object[] { OwnerCtrl, Args });
                                }
                                else
                                {
                                    MyGeoFenceEvent(this, Args);
                                }     
                            }
                            catch (Exception error)
                            {
                                LogMessage(LogSeverities.ERROR, "LocationReceiver::GetNativeMsgThread", "LocationNotify: "+error.Message);
                            }          
                        }
                        break;
                    case (int)EventMsgTypes.SHUTDOWN:
                        // Set before the handler check, so later UpdateLocationData calls throw
                        // even if nobody listens for shutdown. The loop itself keeps running.
                        LocationServerStopped = true;
                        if (LocationServerShutdown != null)
                        {
                            EventArgs Dummy = new EventArgs();

                            try
                            {
                                if (OwnerCtrl != null)
                                {
                                    OwnerCtrl.BeginInvoke(MyLocationServerShutdownEvent, new object[]{OwnerCtrl, Dummy});
                                }
                                else
                                {
                                    MyLocationServerShutdownEvent(this, Dummy);
                                }
                            }
                            catch (Exception error)
                            {
                                LogMessage(LogSeverities.ERROR, "LocationReceiver::GetNativeMsgThread", "LocationServerShutdown: "+error.Message);
                            }
                        }
                        break;
                    default:
                        break;
                    }

                }
                catch (NotSupportedException error)
                {
                    LogMessage(LogSeverities.ERROR, "LocationReceiver::GetNativeMsgThread", "Exception: "+error.Message);
                }
            }

            // Logged once when the loop ends, whether by abort, by Dispose or by a zeroed session
            // handle.
            LogMessage(LogSeverities.INFO, "LocationReceiver::GetNativeMsgThread", "exits");
        }  //End GetNativeMsgThread

        //! Log Destination Values when opening a session with LST
        public enum LogDestinationValues
        {
            /// <summary>
            /// Passed to LocSrvOpenHost as an int. The two short constructors use LogDisable;
            /// FormatFile requires a file name.
            /// </summary>
            FormatTripleIViewer = 1,
            FormatFile = 2,
            LogDisable = 3
        };

        #region LogSeverities
        /// <summary>
        /// Cast to int and passed as the severity argument of the native log call.
        /// </summary>
        internal enum LogSeverities
        {
            SUCCESS = 0,
            INFO,
            WARNING,
            ERROR
        };
        #endregion


        //! Start geofence
        public void StartGeoFencing(GeoFences geoFences, UInt32 uiDelay )
        {
            // Throws an unsupported-feature error when the feature version is below 2.
            if (MyLocationFeatureVersion < 2)
            {
                throw new LocationServicesException(
                    LocationServicesException.RC_UNSUPPORTED_FEATURE,
                    "Geofencing is not supported by ITCLSConsumer.dll. Minimal version required is 1.20."
                    );
            }
            // check uiDelay, 0 is ok
            if (geoFences == null)
            {
                hr.hResult = 11;
            }
            if (uiDelay > Int32.MaxValue)
            {
                hr.hResult = 11;
            }
            // Serializes the fences as simple GeoRSS XML. A null result becomes "", which produces
            // a zero-length array and goes to the error branch.
            byte[] bXMLFences = System.Text.Encoding.ASCII.GetBytes(geoFences.ToString( GeoFences.XMLFileFormats.GeoRSS_Simple ) ?? "");
            if (bXMLFences != null && bXMLFences.Length > 0)
            {
                // The region count passed is geoFences.Count. A nonzero result returns at once,
                // leaving the mode and flags unchanged.
                Int32 funcReturn = LocSrvStartGeoFencingForManaged(_pSessionHandle, bXMLFences, bXMLFences.Length, (uint)geoFences.Count, uiDelay);
                if (funcReturn != 0)
                {
                    hr.hResult = funcReturn;
                    return;
                }
                // On success, the mode and flags record an active subscription and running
                // geofencing, so Dispose later unsubscribes and stops geofencing.
                locUpdateType = LocationUpdateTypes.LOCATION_UPDATE_ENABLE;
                fSubscribedLocUpdate = true;
                fGeoFencingStarted = true;
            }
            else
            {
                // Logs the failure and sets hr.hResult to 1.
                LogMessage(LogSeverities.ERROR, "LocationReceiver::StartGeoFencing", "Failed to convert geofences to XML string.");
                hr.hResult = 1;
            }
        }
        //! Stop geofence
        public void StopGeoFencing()
        {
            // Throws the same unsupported-feature error as StartGeoFencing when the version is
            // below 2.
            if (MyLocationFeatureVersion < 2)
            {
                throw new LocationServicesException(
                    LocationServicesException.RC_UNSUPPORTED_FEATURE,
                    "Geofencing is not supported by ITCLSConsumer.dll. Minimal version required is 1.20."
                    );
            }
            Int32 funcReturn = LocSrvStopGeoFencing(_pSessionHandle);
            if (funcReturn == 0)
            {
                // Only turn off subscribing when SetLocationNotify is not set.
                if (LocationNotify == null)
                {
                    LocationNotifyEnabled = false;
                }
                // Cleared only on success. On failure the flag stays set, so Dispose tries to stop
                // geofencing again.
                fGeoFencingStarted = false;
            }
            else
            {
                hr.hResult = funcReturn;
            }
        }
    } // end class LocationReceiver
} // end namespace Intermec.LocationService.Consumer
