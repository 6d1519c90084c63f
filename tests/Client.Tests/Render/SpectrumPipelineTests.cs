using System.Runtime.InteropServices;
using WallpaperRender.Helpers.AudioCapture;
using Xunit;

namespace Client.Tests.Render;

public class SpectrumPipelineTests
{
    private static float[] PeakSpectrum(SpectrumAnalysisConfig config, double frequency)
    {
        var preprocessor = new AudioPreprocessor(config);
        var fft = new FFTProcessor(config);
        float[]? output = null;
        preprocessor.OnBufferReady += (left, right) =>
        {
            fft.Process(left);
            output = (float[])fft.Output64.Clone();
        };

        // One stereo packet of 32-bit float samples, as WASAPI loopback delivers it.
        int frames = preprocessor.TargetFrames;
        var samples = new float[frames * 2];
        for (int i = 0; i < frames; i++)
        {
            float v = 0.5f * (float)Math.Sin(2 * Math.PI * frequency * i / config.SampleRate);
            samples[2 * i] = v;
            samples[2 * i + 1] = v;
        }
        var handle = GCHandle.Alloc(samples, GCHandleType.Pinned);
        try
        {
            preprocessor.FeedPacket(handle.AddrOfPinnedObject(), frames, 2, false);
        }
        finally
        {
            handle.Free();
        }
        Assert.True(preprocessor.FlushIfReady());
        return output!;
    }

    private static int ArgMax(float[] values)
    {
        int best = 0;
        for (int i = 1; i < values.Length; i++)
            if (values[i] > values[best]) best = i;
        return best;
    }

    [Fact]
    public void SineThroughPreprocessorAndFftPeaksInItsBand()
    {
        const double frequency = 1000.0;
        var config = new SpectrumAnalysisConfig(48000);
        float[] output = PeakSpectrum(config, frequency);

        // The FFT bin of the tone, and the band the mapping table gives it (entry i reads bin i-1).
        int fftBin = (int)Math.Round(config.FrequencyToFFTBin((float)frequency));
        int expectedBand = config.BinMappingTable[fftBin + 1];
        Assert.InRange(ArgMax(output), expectedBand - 1, expectedBand + 1);
        Assert.True(output[ArgMax(output)] > 0f);
    }

    [Fact]
    public void SmootherGainFollowsTheLoudestGroupAndFloorsQuietOnes()
    {
        var smoother = new FrameSmoother();
        var frame = new float[128];
        frame[3] = 0.8f;     // left group 0
        frame[70] = 0.1f;    // right group 0 (group 8), below a third of the peak
        var gains = new float[16];
        for (int i = 0; i < 20; i++)
        {
            smoother.Process(frame, 0.25f, gains);
        }

        Assert.Equal(1f / 0.8f, gains[0], 3);
        // Quiet groups are floored at a third of the peak, so they get at most 3x its gain.
        Assert.Equal(3f / 0.8f, gains[8], 3);
    }

    [Fact]
    public void SmootherFallsAtHalfTheSpeedItRises()
    {
        var smoother = new FrameSmoother();
        var loud = new float[128];
        loud[0] = 1f;
        var gains = new float[16];
        smoother.Process(loud, 0.25f, gains);          // normaliser restarts at 1
        var quiet = new float[128];
        quiet[0] = 0.2f;
        smoother.Process(quiet, 0.25f, gains);
        // Falling from 1 towards 0.2 moves by half the 0.25 step.
        Assert.Equal(1f / 0.875f, gains[0], 3);
    }
}
