/*
 * Captures what the default playback device renders, through WASAPI loopback via NAudio, and hands
 * raw float packets to event handlers. StartAsync opens the device, settles on a 32-bit format,
 * raises OnFormatReady, starts a background task and then starts the audio client. The task polls
 * ReadAudio at about half the device period, raising OnPacket for each packet and OnPacketBatchEnd
 * for each drained batch. Device-level errors, or 100 failures in a row, set a reconnect flag,
 * raise ReconnectNeeded and end the loop, and the class does not restart itself. StopAsync ends
 * the loop and stops the client, Cleanup releases the client and device, and Dispose cancels
 * without waiting, runs Cleanup and frees the enumerator.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using Serilog;

namespace WallpaperRender.Helpers.AudioCapture
{
    public sealed class LoopbackCapture : IDisposable
    {
        private readonly MMDeviceEnumerator _deviceEnumerator;
        private MMDevice? _device;
        private AudioClient? _audioClient;
        private AudioCaptureClient? _captureClient;
        private WaveFormat? _waveFormat;
        
        private CancellationTokenSource? _cts;
        private Task? _captureTask;
        private volatile bool _isRunning;
        private const AudioClientStreamFlags LOOPBACK_FLAG = (AudioClientStreamFlags)0x00020000;
        /// <summary>
        /// HRESULTs that CaptureLoopAsync treats as ending the stream at once. E_NOTFOUND is
        /// checked only when fetching the default endpoint.
        /// </summary>
        private const int AUDCLNT_E_DEVICE_INVALIDATED = unchecked((int)0x88890004);
        private const int AUDCLNT_E_OUT_OF_ORDER = unchecked((int)0x88890007);
        private const int AUDCLNT_E_UNSUPPORTED_FORMAT = unchecked((int)0x88890008);
        private const int AUDCLNT_E_RESOURCES_INVALIDATED = unchecked((int)0x88890026);
        private const int E_NOTFOUND = unchecked((int)0x80070490);
        
        /// <summary>
        /// Consecutive non-fatal failures tolerated before the loop asks for a reconnect. Any
        /// successful read resets the count.
        /// </summary>
        private const int DEVICE_TO_REQUEST_ERROR_THRESHOLD = 100;
        
        /// <summary>
        /// Set by the capture task or by callers. It ends the loop and stays set until
        /// ClearReconnectRequest or a later StartAsync clears it.
        /// </summary>
        private volatile bool _reconnectRequested;

        public event Action<int, int>? OnFormatReady;
        /// <summary>
        /// The arguments are the buffer pointer, frame count, channel count and silent flag.
        /// ReadAudio releases the buffer right after the handlers return, so the pointer is usable
        /// only during the call.
        /// </summary>
        public event Action<nint, int, int, bool>? OnPacket;
        public event Action? OnPacketBatchEnd;
        /// <summary>
        /// Raised by RequestReconnect, which can run on the capture task's thread.
        /// </summary>
        public event Action? ReconnectNeeded;


        /// <summary>
        /// Both read 0 before StartAsync picks a format and after Cleanup.
        /// </summary>
        public int SampleRate => _waveFormat?.SampleRate ?? 0;
        public int Channels => _waveFormat?.Channels ?? 0;

        public bool IsRunning => _isRunning;

        public bool ReconnectRequested => _reconnectRequested;

        public string CurrentDeviceName => _device?.FriendlyName ?? "Unknown";
        
        public string? CurrentDeviceId => _device?.ID;
        
        public long DefaultDevicePeriod { get; private set; }
        public int BufferSize { get; private set; }

        public void RequestReconnect()
        {
            _reconnectRequested = true;
            ReconnectNeeded?.Invoke();
        }

        public void ClearReconnectRequest()
        {
            _reconnectRequested = false;
        }

        public LoopbackCapture()
        {
            _deviceEnumerator = new MMDeviceEnumerator();
        }

        /// <summary>
        /// Returns true when already running or once capture starts. Returns false when no active
        /// device or usable format is found, or when setup throws.
        /// </summary>
        public async Task<bool> StartAsync()
        {
            if (_isRunning)
                return true;

            try
            {
                try
                {
                    _device = _deviceEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
                }
                catch (COMException comEx) when (comEx.HResult == E_NOTFOUND)
                {
                    Log.Warning("LoopbackCapture: Windows Audio service is not running");
                    return false;
                }
                
                if (_device == null || _device.State != DeviceState.Active)
                {
                    Log.Warning("LoopbackCapture: No active audio render device found");
                    return false;
                }

                _audioClient = _device.AudioClient;
                _waveFormat = _audioClient.MixFormat;
                
                // Keeps the mix format when it is already 32-bit, and otherwise tries an IEEE
                // float format that the client accepts. Null means neither works.
                _waveFormat = ConvertFormatFromMixFormat(_waveFormat);
                if (_waveFormat == null)
                {
                    Log.Error("LoopbackCapture: Could not get valid wave format");
                    Cleanup();
                    return false;
                }

                DefaultDevicePeriod = _audioClient.DefaultDevicePeriod;
                // DefaultDevicePeriod is in 100-ns units, so 100 000 gives 10 ms.
                double latencyMs = DefaultDevicePeriod / 10_000.0;
                
                _audioClient.Initialize(
                    AudioClientShareMode.Shared,
                    LOOPBACK_FLAG,
                    0,
                    0, 
                    _waveFormat,
                    Guid.Empty);
                BufferSize = _audioClient.BufferSize;

                Log.Information(
                    "LoopbackCapture: Initialized capture on device '{DeviceName}' - " +
                    "Period: {SampleRate}Hz, {Channels}ch, {Latency:F2}ms latency, {BufferSize} frames buffer",
                    _device.FriendlyName, _waveFormat.SampleRate, 
                    _waveFormat.Channels, latencyMs, BufferSize);

                _captureClient = _audioClient.AudioCaptureClient;
                // Raised before the capture task starts, so handlers learn the rate and channels
                // before any OnPacket.
                OnFormatReady?.Invoke(_waveFormat.SampleRate, _waveFormat.Channels);

                _cts = new CancellationTokenSource();
                _reconnectRequested = false;

                // Set before Task.Run because the loop's while condition reads it. If it were set
                // afterwards, the task could exit on its first check.
                _isRunning = true;
                // RunCaptureLoopAsync reads _cts, which is assigned just above.
                _captureTask = Task.Run(RunCaptureLoopAsync, _cts.Token);
                
                _audioClient.Start();
                
                await Task.Yield();
                
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "LoopbackCapture: Failed to initialize audio client");
                // Clears the running flag and cancels the token, so a capture task that was
                // already launched leaves its loop.
                _isRunning = false;
                _cts?.Cancel();
                Cleanup();
                return false;
            }
        }

        public async Task StopAsync(int timeoutMs = 2000)
        {
            if (!_isRunning)
                return;

            // Cleared first so the loop condition fails even if cancellation arrives late.
            _isRunning = false;
            
            try
            {
                _cts?.Cancel();
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "LoopbackCapture: Error cancelling CTS");
            }

            if (_captureTask != null)
            {
                try
                {
                    // WaitAsync throws TimeoutException when the task outlives timeoutMs. The task
                    // is then dropped without further waiting.
                    await _captureTask.WaitAsync(TimeSpan.FromMilliseconds(timeoutMs));
                }
                catch (TimeoutException)
                {
                    Log.Error("LoopbackCapture: Capture task did not stop within {Timeout}ms", timeoutMs);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "LoopbackCapture: Error stopping capture task");
                }
                _captureTask = null;
            }

            try
            {
                // The client is stopped but not disposed, so the device and client stay held until
                // Cleanup.
                _audioClient?.Stop();
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "LoopbackCapture: Error stopping audio client");
            }

            _cts?.Dispose();
            _cts = null;
        }

        private async Task CaptureLoopAsync(CancellationToken token)
        {
            // Half the device period in whole ms, at least 1: 100 000 units → 10 ms → 5 ms, and 30
            // 000 → 3 → 1.
            var guessDelayOnStart = Math.Max(1, (int)(DefaultDevicePeriod / 10_000 / 2));
            var loopCount = 0;
            var deviceToRequestErrorCount = 0;

            Log.Information("LoopbackCapture: Capture loop started (guess delay: {Delay}ms)", guessDelayOnStart);

            while (_isRunning && !_reconnectRequested && !token.IsCancellationRequested)
            {
                try
                {
                    ReadAudio();
                    // Reset on success, so only 100 failures in a row trigger a reconnect.
                    deviceToRequestErrorCount = 0;
                }
                catch (COMException ex)
                {
                    int hr = ex.HResult;
                    
                    // These four codes skip the counter and request a reconnect at once.
                    if (hr == AUDCLNT_E_DEVICE_INVALIDATED || 
                        hr == AUDCLNT_E_OUT_OF_ORDER ||
                        hr == AUDCLNT_E_UNSUPPORTED_FORMAT ||
                        hr == AUDCLNT_E_RESOURCES_INVALIDATED)
                    {
                        Log.Error("LoopbackCapture: Device error 0x{HR:X08} on loop {Loop}", hr, loopCount);
                        RequestReconnect();
                        break;
                    }
                    
                    deviceToRequestErrorCount++;
                    Log.Error(ex, "LoopbackCapture: COM Error 0x{HR:X08}, error count: {Count}/{Threshold}", 
                        hr, deviceToRequestErrorCount, DEVICE_TO_REQUEST_ERROR_THRESHOLD);
                    
                    if (deviceToRequestErrorCount >= DEVICE_TO_REQUEST_ERROR_THRESHOLD)
                    {
                        Log.Error("LoopbackCapture: Too many errors, requesting reconnect");
                        RequestReconnect();
                        break;
                    }
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    deviceToRequestErrorCount++;
                    Log.Error(ex, "LoopbackCapture: Capture error, error count: {Count}/{Threshold}", 
                        deviceToRequestErrorCount, DEVICE_TO_REQUEST_ERROR_THRESHOLD);
                    
                    if (deviceToRequestErrorCount >= DEVICE_TO_REQUEST_ERROR_THRESHOLD)
                    {
                        Log.Error("LoopbackCapture: Too many errors, requesting reconnect");
                        RequestReconnect();
                        break;
                    }
                }

                loopCount++;

                try
                {
                    // A cancelled delay ends the loop right away instead of waiting out the
                    // period.
                    await Task.Delay(guessDelayOnStart, token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }

            Log.Information("LoopbackCapture: Capture loop ended after {Loops} loops (reconnect: {Reconnect})", 
                loopCount, _reconnectRequested);
        }

        private void ReadAudio()
        {
            if (_captureClient == null || _waveFormat == null)
                return;

            int channels = _waveFormat.Channels;
            
            int packetSize = _captureClient.GetNextPacketSize();
            // With no pending packet, it returns without raising OnPacketBatchEnd.
            if (packetSize == 0) return;

            while (packetSize > 0)
            {
                // The pointer refers to the client's buffer and stays valid until ReleaseBuffer
                // below, so OnPacket handlers must copy what they need during the call.
                nint buffer = _captureClient.GetBuffer(out int framesAvailable, out AudioClientBufferFlags flags);

                if (framesAvailable > 0)
                {
                    // The silent flag is only passed on; the buffer is forwarded either way.
                    bool silent = (flags & AudioClientBufferFlags.Silent) != 0;
                    OnPacket?.Invoke(buffer, framesAvailable, channels, silent);
                }

                // Released even when zero frames arrived, since WASAPI needs each GetBuffer
                // matched by ReleaseBuffer before the next one.
                _captureClient.ReleaseBuffer(framesAvailable);
                packetSize = _captureClient.GetNextPacketSize();
            }
            
            // Fires once per drained batch, after every packet in it has been handed out.
            OnPacketBatchEnd?.Invoke();
        }

        private WaveFormat? ConvertFormatFromMixFormat(WaveFormat mixFormat)
        {
            // A 32-bit mix format is kept as is. Other depths are swapped for IEEE float at the
            // same rate and channel count, if the shared-mode client accepts it.
            if (mixFormat.BitsPerSample != 32)
            {
                Log.Warning("LoopbackCapture: Expected 32-bit float format, got {Bits}-bit. Attempting conversion.", 
                    mixFormat.BitsPerSample);
                
                var ieeeFormat = WaveFormat.CreateIeeeFloatWaveFormat(
                    mixFormat.SampleRate, mixFormat.Channels);
                
                // Needs _audioClient assigned before this method runs, as StartAsync does; when it
                // is null, the method returns null.
                if (_audioClient != null && _audioClient.IsFormatSupported(AudioClientShareMode.Shared, ieeeFormat))
                {
                    mixFormat = ieeeFormat;
                }
                else
                {
                    Log.Error("LoopbackCapture: Cannot convert to 32-bit float format");
                    return null;
                }
            }

            int expectedBlockAlign = 4 * mixFormat.Channels;
            // The BlockAlign and channel-count checks only log; the format is still returned.
            if (mixFormat.BlockAlign != expectedBlockAlign)
            {
                Log.Warning(
                    "LoopbackCapture: BlockAlign mismatch. Got {Actual}, expected {Expected}. Using mix format values.",
                    mixFormat.BlockAlign, expectedBlockAlign);
            }

            if (mixFormat.Channels < 1 || mixFormat.Channels > 8)
            {
                Log.Warning("LoopbackCapture: Unusual channel count {Channels}, expected stereo or mono",
                    mixFormat.Channels);
            }
            
            return mixFormat;
        }

        public void Cleanup()
        {
            // The capture client is only dropped. The audio client and the device are each
            // disposed in their own try, so one failure does not skip the other.
            _captureClient = null;
            
            if (_audioClient != null)
            {
                try
                {
                    _audioClient.Dispose();
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "LoopbackCapture: Error disposing audio client");
                }
                _audioClient = null;
            }

            if (_device != null)
            {
                try
                {
                    _device.Dispose();
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "LoopbackCapture: Error disposing device");
                }
                _device = null;
            }

            _waveFormat = null;
        }

        public void Dispose()
        {
            // Cancels a running loop without waiting for it, then releases the device objects and
            // the enumerator.
            if (_isRunning)
            {
                Log.Warning("LoopbackCapture: Dispose called while still running");
                _isRunning = false;
                try
                {
                    _cts?.Cancel();
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "LoopbackCapture: Error cancelling CTS during dispose");
                }
            }
            
            Cleanup();
            _deviceEnumerator.Dispose();
        }

        private Task RunCaptureLoopAsync()
        {
            // Adapts CaptureLoopAsync to the Func<Task> that Task.Run expects. _cts is read when
            // the task begins.
            return CaptureLoopAsync(_cts!.Token);
        }
    }
}
