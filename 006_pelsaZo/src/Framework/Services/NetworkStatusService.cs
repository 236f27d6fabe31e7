/*
 * Tracks connectivity in two ways. The OS network-availability event is turned into
 * NetworkStatusChanged notifications. StartConnectionMonitor runs background loops that ping a
 * host at a fixed interval. Each ping result is marshalled to the UI thread, where it updates a
 * stored flag and raises InternetConnectionStatusEvent or EvteZaConnectionStatusEvent. The
 * IsXAvailable properties return that stored flag, which is false until the first stored result.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Framework.Services {
	class NetworkStatusService : INetworkStatusService {
		bool isNetAvailable;
		bool isEvteZaConnectionAvailable;

		public event InternetConnectionStatusEventHandler InternetConnectionStatusEvent;
		public event EvteZaConnectionStatusEventHandler EvteZaConnectionStatusEvent;

		/// <summary>
		/// Backing store for the add and remove accessors of NetworkStatusChanged.
		/// </summary>
		WeakEvent<EventArgs<NetworkStatus>> networkStatusChanged = new WeakEvent<EventArgs<NetworkStatus>>();

		public NetworkStatusService() {
			NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
		}

		public void StartConnectionMonitor(string netConnUrl, int netCheckInterval) {
			// Background threads, so they do not keep the process alive at exit. Each call starts
			// another pair of loops (internet and evteZa) that never end.
			Thread netConnectionThread = new Thread(() => InternetConnectionMonitor(netConnUrl, netCheckInterval)) {
				IsBackground = true
			};
			netConnectionThread.Start();
			new Thread(() => EvteZaConnectionMonitor(netConnUrl, netCheckInterval)) { IsBackground = true }.Start();
		}

		private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e) {
			// The status comes from GetIsNetworkAvailable, not from the event args, so it can only
			// be Disconnected or ConnectedToNetwork. Whether the host can be reached is left to
			// the ping loops.
			var connectionStatus = GetCurrentNetworkStatus;
			networkStatusChanged.Raise(this, new EventArgs<NetworkStatus>(connectionStatus));
		}

		public NetworkStatus GetCurrentNetworkStatus {
			get {
				var status = NetworkStatus.Disconnected;
				if (NetworkInterface.GetIsNetworkAvailable()) {
					status = NetworkStatus.ConnectedToNetwork;
				}
				return status;
			}
		}

		public event EventHandler<EventArgs<NetworkStatus>> NetworkStatusChanged {
			add { networkStatusChanged.Add(value); }
			remove { networkStatusChanged.Remove(value); }
		}

		public void InternetConnectionMonitor(string netConnUrl, int interval) {
			while (true) {
				try {
					using (var ping = new Ping()) {
						// Ping.Send with only a host uses the library's default timeout. Any
						// status other than Success, such as TimedOut, counts as offline, and so
						// does a PingException.
						PingReply reply = ping.Send(netConnUrl);
						if (reply.Status == IPStatus.Success) {
							RaiseNetStatusChanged(true);
						} else {
							RaiseNetStatusChanged(false);
						}
					}
				} catch (PingException) {
					RaiseNetStatusChanged(false);
				}
				// The sleep comes after the report, so one cycle is the ping time plus the
				// interval in milliseconds. For example, an interval of 5000 and a 20 ms reply
				// gives about 5.02 s between reports.
				Thread.Sleep(interval);
			}
		}

		public void EvteZaConnectionMonitor(string emsConnUrl, int interval) {
			while (true) {
				try {
					using (Ping ping = new Ping()) {
						// Maps success and failure the same way as the internet loop, but reports
						// through the EvteZa event.
						PingReply reply = ping.Send(emsConnUrl);
						if (reply.Status == IPStatus.Success) {
							RaiseEvteZaConnectionStatusChanged(true);
						} else {
							RaiseEvteZaConnectionStatusChanged(false);
						}
					}
				} catch (PingException) {
					RaiseEvteZaConnectionStatusChanged(false);
				}
				Thread.Sleep(interval);
			}
		}

		private void RaiseNetStatusChanged(bool status) {
			ExecuteAction.OnUIThread(() => { //ensures all subscribers get the event on the right thread
				if (InternetConnectionStatusEvent != null) {
					// The flag is written only when the event has a subscriber, so with none
					// attached IsNetConnectionAvailable keeps its previous value. The event is
					// raised with a null sender.
					isNetAvailable = status;
					InternetConnectionStatusEvent.Invoke(null, status);
				}
			}, true);
		}

		private void RaiseEvteZaConnectionStatusChanged(bool status) {
			ExecuteAction.OnUIThread(() => { //ensures all subscribers get the event on the right thread
				if (EvteZaConnectionStatusEvent != null) {
					// Same rule as the internet flag: IsEvteZaConnectionAvailable changes only
					// while someone is subscribed.
					isEvteZaConnectionAvailable = status;
					EvteZaConnectionStatusEvent.Invoke(null, status);
				}
			}, true);
		}

		public bool IsNetConnectionAvailable {
			get { return isNetAvailable; }
		}

		public bool IsEvteZaConnectionAvailable {
			get { return isEvteZaConnectionAvailable; }
		}
	}
}
