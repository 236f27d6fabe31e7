using System;

namespace pelsaZo.Framework.Services {

    /// <summary>
    /// Delegate for the event of network availability.
    /// Emitted by the NetworkStatusService to indicate if the network is present.
    /// </summary>
    public delegate void EvteZaConnectionStatusEventHandler(object sender, bool isConnectionAlive);
}
