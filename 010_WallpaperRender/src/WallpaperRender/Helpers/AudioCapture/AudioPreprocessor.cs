using System;
using System.Runtime.InteropServices;
using Serilog;

namespace WallpaperRender.Helpers.AudioCapture
{
	/// <summary>
	/// Accumulates captured audio frames into left/right buffers and hands them
	/// to subscribers once <see cref="TargetFrames"/> frames have been collected.
	/// </summary>
	public class AudioPreprocessor
	{
		/// <summary>Per-frame buffer fire :L then R.</summary>
		public event Action<float[], float[]> OnBufferReady;

		private readonly SpectrumAnalysisConfig config;

		/// Intermediate frame buffer (fires only after accumulating TargetFrames frames).
		private readonly float[] leftBuffer;
		/// <summary>
		/// Each buffer holds HighN pairs: a level at even index and its reciprocal at odd index, so
		/// its length is 2 * HighN.
		/// </summary>
		private readonly float[] rightBuffer;
		private int accumulatedFrames;       // Current frame count
		private int droppedFrames;       // Drop counter

		private const float CenterValue = 127f;
		/// <summary>
		/// Reciprocal of CenterValue (1 / 127), stored beside each level so the pair stays
		/// consistent on silence.
		/// </summary>
		private const float InverseCenterValue = 0.007874016f;

		/// <summary>
		/// Buffers are filled only up to ValidBins frames; this assumes ValidBins &lt;= HighN or
		/// writes run past the arrays.
		/// </summary>
		public int TargetFrames => config.ValidBins;
		public int BufferFrames => config.HighN;
		public int AccumulatedFrames => accumulatedFrames;
		public int DroppedFrames => droppedFrames;

		// Temp buffer when bulk conversion, avoid GC
		private float[] conversionBuffer = new float[2048];

		public AudioPreprocessor(SpectrumAnalysisConfig config)
		{
			this.config = config;
			int bufCount = this.config.HighN * 2;
			leftBuffer = new float[bufCount];
			rightBuffer = new float[bufCount];
			InitializeBuffers();
			accumulatedFrames = 0;
			droppedFrames = 0;
		}

		private void InitializeBuffers()
		{
			for (int i = 0; i < config.HighN; i++)
			{
				int idx = i * 2;
				leftBuffer[idx] = CenterValue;
				leftBuffer[idx+1] = InverseCenterValue;
				rightBuffer[idx] = CenterValue;
				rightBuffer[idx+1] = InverseCenterValue;
			}
		}

		/// <summary>
		/// Called every time WASAPI capture delivers one period (frames, channels).
		/// Frames are accumulated until TargetFrames is reached.
		/// </summary>
		public void FeedPacket(IntPtr bufferPtr, int frames, int channels, bool isSilent)
		{
			// Never exceed target frames
			int remaining = TargetFrames - accumulatedFrames;
			// Frames beyond the target are discarded, not carried into the next batch; e.g. target
			// 512, accumulated 500, packet 480 keeps 12 and drops 468.
			int toProcess = Math.Min(frames, remaining);
			int dropped = frames - toProcess;
			if (dropped > 0)
			{
				droppedFrames += dropped;
			}
			// Once full, every packet is dropped until FlushIfReady resets the count.
			if (toProcess <= 0) return;

			if (isSilent)
			{
				for (int i = 0; i < toProcess; i++)
				{

					int idx = (accumulatedFrames + i) * 2;
					leftBuffer[idx] = CenterValue;
					leftBuffer[idx+1] = InverseCenterValue;
					rightBuffer[idx] = CenterValue;
					rightBuffer[idx+1] = InverseCenterValue;
				}
			}
			else
			{
				// Marshal.Copy bulk copy (one marshal call per packet vs per-frame)
				int totalFloats = toProcess * channels;
				if (totalFloats > conversionBuffer.Length) {
					// Grows to twice the need so slightly larger packets later avoid another
					// resize.
					Array.Resize(ref conversionBuffer, totalFloats * 2);
					Log.Information(Resources.LogMessages.em(), conversionBuffer.Length);
				}
				// Assumes the packet holds 32-bit float samples, interleaved by channel.
				Marshal.Copy(bufferPtr, conversionBuffer, 0, totalFloats);

				for (int i = 0; i < toProcess; i++)
				{
					float raw0 = conversionBuffer[i * channels];
					// Mono input is mirrored into the right channel.
					float raw1 = channels > 1 ? conversionBuffer[i * channels + 1] : raw0;
					// Maps a sample in -1..1 to 0..254 around 127; e.g. 0.5 gives 190.5. A sample
					// of exactly -1 gives 0 and a reciprocal of infinity.
					float valL = raw0 * CenterValue + CenterValue;
					float valR = raw1 * CenterValue + CenterValue;
					int idx = (accumulatedFrames + i) * 2;
					leftBuffer[idx] = valL;
					leftBuffer[idx+1] = 1f / valL;
					rightBuffer[idx] = valR;
					rightBuffer[idx+1] = 1f / valR;
				}
			}

			accumulatedFrames += toProcess;
		}

		/// <summary>
		/// When TargetFrames frames are accumulated, emit event to caller and reset.
		/// Returns true when the buffers were emitted.
		/// </summary>
		public bool FlushIfReady()
		{
			if (accumulatedFrames >= TargetFrames)
			{
				RaiseBufferReady();
				accumulatedFrames = 0;
				return true;
			}
			return false;
		}

		private void RaiseBufferReady()
		{
			// Subscribers get the live arrays, which the next FeedPacket overwrites after the
			// reset.
			OnBufferReady?.Invoke(leftBuffer, rightBuffer);
		}

		/// <summary>Reset state (when switching device or changing config)</summary>
		public void Reset()
		{
			for (var i = 0; i < this.config.HighN; i++)
			{
				int idx = i * 2;
				leftBuffer[idx] = CenterValue;
				leftBuffer[idx+1] = InverseCenterValue;
				rightBuffer[idx] = CenterValue;
				rightBuffer[idx+1] = InverseCenterValue;
			}
			accumulatedFrames = 0;
			droppedFrames = 0;
		}

		/// <summary>Debug info</summary>
		public string GetDebugInfo()
		{
			return $"Accumulated={accumulatedFrames}/{TargetFrames}, Dropped={droppedFrames}";
		}
	}
}
