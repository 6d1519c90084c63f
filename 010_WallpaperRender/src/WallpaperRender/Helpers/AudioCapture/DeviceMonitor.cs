using System;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using Serilog;

namespace WallpaperRender.Helpers.AudioCapture
{
	/// <summary>
	/// Independent MMDevice device hot-swap listener.
	/// Implements NAudio's IMMNotificationClient and registers it
	/// with an MMDeviceEnumerator.
	/// </summary>
	public sealed class DeviceMonitor : IMMNotificationClient, IDisposable
	{
		private MMDeviceEnumerator enumerator;
		private string currentDeviceId;
		private bool isRegistered;
		private bool disposed;
		/// <summary>
		/// Raised on the notification thread that Windows calls back on, not the UI thread.
		/// </summary>
		public event Action DeviceChanged;
		public bool IsRunning => isRegistered;

		public void Start()
		{
			if (disposed) throw new ObjectDisposedException(Resources.LogMessages.eO());
			if (isRegistered) return;
			enumerator = new MMDeviceEnumerator();
			// From here on the enumerator calls back into this object, so isRegistered is set
			// right after.
			enumerator.RegisterEndpointNotificationCallback(this);
			isRegistered = true;
			Log.Information(Resources.LogMessages.eo());
		}

		/// <summary>
		/// Set the device ID of the current render endpoint.
		/// Subsequent OnDefaultDeviceChanged / OnDeviceRemoved will filter
		/// by this ID.
		/// </summary>
		public void SetCurrentDeviceId(string deviceId)
		{
			currentDeviceId = deviceId;
		}

		public void Stop()
		{
			if (!isRegistered) return;
			// Each step is wrapped separately so a failed unregister still disposes the
			// enumerator.
			try { enumerator?.UnregisterEndpointNotificationCallback(this); }
			catch (Exception ex) { Log.Warning(ex, Resources.LogMessages.eP()); }
			try { enumerator?.Dispose(); }
			catch (Exception ex) { Log.Warning(ex, Resources.LogMessages.ep()); }
			enumerator = null;
			isRegistered = false;
			// Cleared so a later Start must set the device ID again before removals are reported.
			currentDeviceId = null;
			Log.Information(Resources.LogMessages.eQ());
		}

		public void Dispose()
		{
			if (disposed) return;
			// Set before Stop so Start refuses to re-register after disposal.
			disposed = true;
			Stop();
		}

		// ---------------- IMMNotificationClient implementation ------------------

		void IMMNotificationClient.OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId)
		{
			// Only handle render-side (Multimedia) default device changes
			if (flow != DataFlow.Render || role != Role.Multimedia) return;
			// Callbacks can arrive while Stop runs; ignore them once unregistered.
			if (!isRegistered) return;

			// Windows sometimes passes null
			if (string.IsNullOrEmpty(defaultDeviceId))
			{
				// Null means no default device; report it only if a device was being tracked.
				if (currentDeviceId == null) return;
				Log.Information(Resources.LogMessages.eq());
				DeviceChanged?.Invoke();
				return;
			}

			// Without a tracked ID, any new default counts as a change.
			if (defaultDeviceId == currentDeviceId) return;

			Log.Information(Resources.LogMessages.eR(), currentDeviceId ?? Resources.LogMessages.eI(), defaultDeviceId);
			DeviceChanged?.Invoke();
		}

		void IMMNotificationClient.OnDeviceAdded(string pwstrDeviceId)
		{
			// Ignore new device insertion
		}

		void IMMNotificationClient.OnDeviceRemoved(string pwstrDeviceId)
		{
			if (!isRegistered) return;
			// Only removal of the tracked device matters; other devices are ignored.
			if (currentDeviceId == null || pwstrDeviceId != currentDeviceId) return;

			Log.Information(Resources.LogMessages.er(), pwstrDeviceId);
			DeviceChanged?.Invoke();
		}

		void IMMNotificationClient.OnDeviceStateChanged(string pwstrDeviceId, DeviceState newState)
		{
			// Ignore device state changes
		}

		void IMMNotificationClient.OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key)
		{
			// Ignore device property changes
		}
	}
}
