using System;

namespace WallpaperRender.Helpers.AudioCapture
{
    /// <summary>
    /// Configuration for spectrum analysis parameters - hardcoded C++ implementation compatible
    /// </summary>
    public class SpectrumAnalysisConfig
    {
        // C++ hardcoded parameters (extracted from C++ implementation)
        private float _exponent = 0.25f;                    // Exponential scaling factor: pow(x, 0.25f)
        private float _alpha = 0.501f;                      // Normalized frequency range: 0.501f
        private float _highLimit = 30.0f;                   // High frequency limit: 30 * samplingRateMod
        private float _lowCutoff = 10.0f;                   // Low frequency cutoff: 10.0f  // CRITICAL!
        private int _sampleRate = 48000;                    // As (int) sampling rate
        private int _channels = 2;
        private int _highN = 0;                              // Calculated: highLimit * 64
        private int _lowN = 0;                               // Calculated: lowCutoff * 64
        private int _validBins = 0;                          // As (int) calculated
        private int _outputBins = 64;                        // Output bins count
        private int[] _binMappingTable = Array.Empty<int>(); // Pre-computed mapping table

        // Audio processing constants matching C++
        // NOTE: _aProc parameter replace to fixed 0.001
        private float _audioProcessingExponent = 1.0f;       // 1.f in normalization

        public float Exponent { get => _exponent; set => _exponent = value; }
        public float Alpha { get => _alpha; set => _alpha = value; }
        public float HighLimit { get => _highLimit; set => _highLimit = value; }
        public float LowCutoff { get => _lowCutoff; set => _lowCutoff = value; }
        public int SampleRate { get => _sampleRate; private set => _sampleRate = value; }
        public int Channels { get => _channels; set => _channels = value; }
        public int HighN { get => _highN; private set => _highN = value; }
        public int LowN { get => _lowN; private set => _lowN = value; }
        public int ValidBins { get => _validBins; private set => _validBins = value; }
        public int OutputBins { get => _outputBins; set => _outputBins = value; }
        public int[] BinMappingTable { get => _binMappingTable; private set => _binMappingTable = value; }

        public SpectrumAnalysisConfig(int sampleRate = 48000)
        {
            SampleRate = sampleRate;
            CalculateIntermediateValues();
            PrecomputeBinMapping();
        }

        private void CalculateIntermediateValues()
        {
            // Sampling rate modifier: max(samplingRate / 44100.f, 1.f)
            float samplingRateMod = Math.Max(SampleRate / 44100f, 1f);

            // With defaults at 48000 Hz: HighN = (int)(1.088 * 64 * 30) = 2089, LowN = 640,
            // ValidBins = (int)(2089 * 2/3) = 1392.
            HighN = (int)(samplingRateMod * 64 * HighLimit);
            // LowN does not scale with sample rate, so the mapping table length stays fixed at 64
            // * LowCutoff.
            LowN = (int)(64 * LowCutoff);

            // Valid bins: highN - highN * (lowCutoff / highLimit)
            float validRatio = 1f - LowCutoff / HighLimit;
            ValidBins = (int)(HighN * validRatio);
        }

        /// <summary>
        /// Pre-compute bin mapping table once instead of per-frame.
        /// Maps each low-frequency FFT bin to its output bin index using the exponential formula.
        /// Each entry advances at most one output bin beyond the previous entry.
        /// </summary>
        private void PrecomputeBinMapping()
        {
            // Sized by LowN, so a LowCutoff of zero or below leaves an empty table; ToString reads
            // the first six entries and needs LowN of at least 6.
            BinMappingTable = new int[LowN];
            if (LowN <= 0)
                return;

            BinMappingTable[0] = 0;

            int lastOutputBin = 0;
            int maxK = LowN - 1;

            for (int i = 1; i < LowN; i++)
            {
                // Entry i uses index i - 1, so entries 0 and 1 both map to output bin 0.
                int fftData = i - 1;      // was "j' in C++
                int outputBin; // 'k' in C++
                if (fftData == 0)
                    outputBin = 0;
                else
                    outputBin = (int)(MathF.Pow((float)fftData / maxK, Exponent) * OutputBins) % OutputBins;

                // Limits each step to one output bin up, so no output bin is skipped; a drop, such
                // as from the modulo wrap, is taken as is.
                lastOutputBin = Math.Min(outputBin, lastOutputBin + 1);

                BinMappingTable[i] = lastOutputBin;
            }
        }

        /// <summary>
        /// Update sample rate and recalculate all parameters
        /// </summary>
        public void UpdateSampleRate(int sampleRate)
        {
            SampleRate = sampleRate;
            CalculateIntermediateValues();
            PrecomputeBinMapping();
        }

        /// <summary>
        /// Get frequency resolution (Hz per bin)
        /// </summary>
        public float GetFrequencyResolution()
        {
            // Divides by HighN, which is zero when HighLimit is zero or below.
            return (float)SampleRate / HighN;
        }

        /// <summary>
        /// Convert frequency to FFT bin index
        /// </summary>
        public float FrequencyToFFTBin(float frequency)
        {
            return frequency * HighN / SampleRate;
        }

        /// <summary>
        /// Convert FFT bin index to output bin index (exponential mapping)
        /// </summary>
        public int FFTBinToOutputBin(int fftBin)
        {
            if (fftBin <= 0) return 0;
            // Indexes at or above LowN are clamped to the last output bin instead of reading past
            // the table.
            if (fftBin >= LowN) return OutputBins - 1;
            return BinMappingTable[fftBin];
        }

        /// <summary>
        /// Convert frequency directly to output bin
        /// </summary>
        public int FrequencyToOutputBin(float frequency)
        {
            float fftBin = FrequencyToFFTBin(frequency);
            return FFTBinToOutputBin((int)fftBin);
        }

        public float AudioProcessingExponent { get => _audioProcessingExponent; set => _audioProcessingExponent = value; }

        /// <summary>
        /// Get normalization coefficient: aProc * lowN / (highN * 0.5)
        /// Unified audio processing constants
        /// </summary>
        public float GetNormalizationCoefficient()
        {
            // Defaults at 48000 Hz: 1 * 0.001 * (640 / 1044.5) is about 0.000613.
            return AudioProcessingExponent * 0.001f * (LowN / (HighN * 0.5f));
        }

        public override string ToString()
        {
            float normCoeff = GetNormalizationCoefficient();
            return $"SpectrumConfig(SR={SampleRate}, Exp={Exponent}, Alpha={Alpha}, High={HighLimit}, Low={LowCutoff}, N=({HighN},{LowN}), Valid={ValidBins}, Res={GetFrequencyResolution():F1}Hz, NormCoeff={normCoeff:F4}, BinMap=[{BinMappingTable[0]},{BinMappingTable[1]},{BinMappingTable[2]},{BinMappingTable[3]},{BinMappingTable[4]},{BinMappingTable[5]},...])";
        }
    }
}
