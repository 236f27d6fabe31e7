using System;

namespace pelsaZo.Framework.Services.Interfaces {

    /// <summary>
    /// Network availability service.
    /// Polls endPoint for availability.
    /// Cycles endlessly. 
    /// Poll interval is settable.
    /// </summary> 
    public interface INetworkStatusService {
        /// <summary>
        /// Latest status seen by the monitor.
        /// </summary>
        NetworkStatus GetCurrentNetworkStatus { get; }
        event EventHandler<System.EventArgs<NetworkStatus>> NetworkStatusChanged;
        event InternetConnectionStatusEventHandler InternetConnectionStatusEvent;
        /// <summary>
        /// Raised separately from the general internet event so each link is reported on its own.
        /// </summary>
        event EvteZaConnectionStatusEventHandler EvteZaConnectionStatusEvent;
        bool IsNetConnectionAvailable { get;  }
        bool IsEvteZaConnectionAvailable { get;  }
        /// <summary>
        /// Starts endless polling of netConnUrl every netCheckInterval; the unit is set by the
        /// implementation.
        /// </summary>
        void StartConnectionMonitor(string netConnUrl, int netCheckInterval);
    }
}
