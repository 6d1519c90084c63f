using System;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace WallpaperRender.Helpers.AudioCapture
{
    /// <summary>
    /// Joins the spectrum pipeline: loopback packets go through the preprocessor, each full
    /// buffer through one FFT per channel, and the 64 left plus 64 right band levels are scaled
    /// by the smoother's group gains before FrameAvailable is raised with the 128 values.
    /// </summary>
    public sealed class AudioCapture : IDisposable
    {
        private static readonly Lazy<AudioCapture> _instance = new(() => new AudioCapture());

        public static AudioCapture Instance => _instance.Value;

        /// <summary>
        /// Rate at which the smoother's normaliser follows the levels, per frame.
        /// </summary>
        private const float SmoothingSpeed = 0.25f;

        public event Action<float[]> FrameAvailable;

        private readonly SemaphoreSlim _startStopLock = new(1, 1);
        private readonly object _pipelineLock = new();
        private readonly FrameSmoother _smoother = new();
        private readonly float[] _bands = new float[128];
        private readonly float[] _gains = new float[16];

        private LoopbackCapture _capture;
        private DeviceMonitor _deviceMonitor;
        private ReconnectCoordinator _reconnectCoordinator;
        private SpectrumAnalysisConfig _config;
        private AudioPreprocessor _preprocessor;
        private FFTProcessor _leftFft;
        private FFTProcessor _rightFft;

        public bool IsRunning => _capture?.IsRunning ?? false;

        public async Task StartAsync()
        {
            await _startStopLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (_capture != null)
                {
                    return;
                }

                var capture = new LoopbackCapture();
                capture.OnFormatReady += OnFormatReady;
                capture.OnPacket += OnPacket;
                capture.OnPacketBatchEnd += OnPacketBatchEnd;
                _capture = capture;

                _deviceMonitor = new DeviceMonitor();
                _deviceMonitor.DeviceChanged += capture.RequestReconnect;
                _reconnectCoordinator = new ReconnectCoordinator(capture, TeardownDependents);

                bool started = await capture.StartAsync().ConfigureAwait(false);
                _deviceMonitor.SetCurrentDeviceId(capture.CurrentDeviceId);
                _deviceMonitor.Start();
                // A failed first start is retried by the coordinator with its back-off.
                _reconnectCoordinator.Start();
                if (!started)
                {
                    capture.RequestReconnect();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "AudioCapture: start failed");
            }
            finally
            {
                _startStopLock.Release();
            }
        }

        public async Task StopAsync()
        {
            await _startStopLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var capture = _capture;
                if (capture == null)
                {
                    return;
                }

                if (_reconnectCoordinator != null)
                {
                    await _reconnectCoordinator.StopAsync().ConfigureAwait(false);
                    _reconnectCoordinator.Dispose();
                    _reconnectCoordinator = null;
                }
                _deviceMonitor?.Dispose();
                _deviceMonitor = null;

                await capture.StopAsync().ConfigureAwait(false);
                capture.OnFormatReady -= OnFormatReady;
                capture.OnPacket -= OnPacket;
                capture.OnPacketBatchEnd -= OnPacketBatchEnd;
                capture.Dispose();
                _capture = null;
                TeardownDependents();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "AudioCapture: stop failed");
            }
            finally
            {
                _startStopLock.Release();
            }
        }

        /// <summary>
        /// Builds the preprocessor and the two FFTs for the device's sample rate; they are rebuilt
        /// only when the rate changes.
        /// </summary>
        private void OnFormatReady(int sampleRate, int channels)
        {
            lock (_pipelineLock)
            {
                if (_config != null && _config.SampleRate == sampleRate)
                {
                    _config.Channels = channels;
                    _preprocessor.Reset();
                    return;
                }

                if (_preprocessor != null)
                {
                    _preprocessor.OnBufferReady -= OnBufferReady;
                }
                _config = new SpectrumAnalysisConfig(sampleRate) { Channels = channels };
                _preprocessor = new AudioPreprocessor(_config);
                _preprocessor.OnBufferReady += OnBufferReady;
                _leftFft = new FFTProcessor(_config);
                _rightFft = new FFTProcessor(_config);
                _smoother.Reset();
                Log.Information("AudioCapture: {Config}", _config);
            }
        }

        private void OnPacket(nint buffer, int frames, int channels, bool isSilent)
        {
            lock (_pipelineLock)
            {
                _preprocessor?.FeedPacket(buffer, frames, channels, isSilent);
            }
        }

        private void OnPacketBatchEnd()
        {
            lock (_pipelineLock)
            {
                _preprocessor?.FlushIfReady();
            }
        }

        private void OnBufferReady(float[] left, float[] right)
        {
            _leftFft.Process(left);
            _rightFft.Process(right);
            Array.Copy(_leftFft.Output64, 0, _bands, 0, 64);
            Array.Copy(_rightFft.Output64, 0, _bands, 64, 64);

            _smoother.Process(_bands, SmoothingSpeed, _gains);

            var frame = new float[128];
            for (int i = 0; i < 128; i++)
            {
                frame[i] = _bands[i] * _gains[i / 8];
            }
            FrameAvailable?.Invoke(frame);
        }

        /// <summary>
        /// Drops the buffered samples and the smoother's state, so nothing from the old device
        /// reaches the next frame.
        /// </summary>
        private void TeardownDependents()
        {
            lock (_pipelineLock)
            {
                _preprocessor?.Reset();
                _smoother.Reset();
            }
        }

        public void Dispose()
        {
            StopAsync().GetAwaiter().GetResult();
        }
    }
}
