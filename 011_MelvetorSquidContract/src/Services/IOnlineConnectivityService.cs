using System;
using System.Threading.Tasks;

namespace Melvetor.Squid.Contract.Services
{
	/// <summary>
	/// Provides the structure for an online connection service with a heartbeat
	/// </summary>
	public interface IOnlineConnectivityService : IDisposable
	{
		/// <summary>
		/// Fires when an event has been detected online
		/// </summary>
		event EventHandler OnSystemOnline;
		/// <summary>
		/// Fires when an event has been detected offline
		/// </summary>
		event EventHandler OnSystemOffline;
		/// <summary>
		/// sends a heartbeat at each iteration
		/// </summary>
		event EventHandler OnSendHeartBeat;

		/// <summary>
		/// Returns the global online/offline status. Only returns cached online/offline status.  For a live check utilize CheckOnlineNowAsync
		/// </summary>
		/// <returns></returns>
		bool IsDeviceOnline();

		/// <summary>
		/// Checks the connection to the endpoint set by the service config in an asynchronous manner and returns the result. Also raises the 
		/// appropriate Online/Offline event.
		/// </summary>
		/// <returns></returns>
		Task<bool> CheckOnlineNowAsync();
		/// <summary>
		/// restarts the timer in such a way as to force a check now
		/// </summary>
		void QueueOnlineCheck();

		/// <summary>
		/// Returns a boolean on whether the system is forced offline after a call to TakeOffline
		/// </summary>
		/// <returns></returns>
		bool IsForcedOffline();
		/// <summary>
		/// Forces the system to take itself offline.  This is intended to give a user a manual "offline" button to use in their apps
		/// </summary>
		void TakeOffline();
		/// <summary>
		/// ensures that the system is in automatic online detection mode by calling this method AFTER TakeOffline has been called.
		/// </summary>
		void TakeOnline();
		/// <summary>
		/// stops the ctivity of the online checker with no queue for later until you call ResumeOnlineChecking
		/// </summary>
		void PauseOnlineChecking();
		/// <summary>
		/// restarts the activity of the online checker
		/// </summary>
		void ResumeOnlineChecking();
		/// <summary>
		/// sets the interval for the heartbeat timer
		/// </summary>
		void SetHeartbeatInterval(int ms);
		/// <summary>
		/// resets the time on the heartbeat timer and starts it off.
		/// </summary>
		void RestartSendHeartbeatTimer();
	}
}
