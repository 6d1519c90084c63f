/*
 * Turns one frame of interleaved complex samples into 64 band levels. The constructor sizes every
 * buffer from the config and fills lookup tables once: the chirp sequence and its padded
 * transform, per-level twiddle factors, bit-reversed indices and a window. Process checks the
 * input length, splits it into real and imaginary halves, passes them to FFT, and
 * ProcessSpectrumBands folds FFT bins 1 to min(HighN, LowN)−1 into the 64 outputs by peak and then
 * scales them. The results live in one array that every Process call overwrites.
 */
using System;
using System.Numerics;
using Serilog;

namespace WallpaperRender.Helpers.AudioCapture
{
    public partial class FFTProcessor
    {
        private readonly SpectrumAnalysisConfig _config;
        
        /// <summary>
        /// HighN-long buffers: the split input that Process fills, and the FFT output that
        /// ProcessSpectrumBands reads.
        /// </summary>
        private readonly float[] _highOrderRealParts;
        private readonly float[] _highOrderImagParts;
        private readonly float[] _highOrderFFTRealParts;
        private readonly float[] _highOrderFFTImagParts;
        
        /// <summary>
        /// The 64 band levels, cleared and rebuilt by every Process call and handed out as-is
        /// through Output64.
        /// </summary>
        private readonly float[] _output64;
        /// <summary>
        /// Chirp e^(iπk²/n) and its conjugate, each HighN long, filled by
        /// GenerateBluesteinSequence.
        /// </summary>
        private readonly Complex[] _bluesteinSequence;
        private readonly Complex[] _bluesteinSequenceWFFT;
        /// <summary>
        /// Smallest power of two at least 2·HighN−1. It sizes the padded work buffers and the
        /// twiddle and bit-reversal tables.
        /// </summary>
        private readonly int _fftPaddingLength;
        
        /// <summary>
        /// Float copies of the two chirp sequences, made once in the constructor.
        /// </summary>
        private readonly float[] _bluesteinRealParts;
        private readonly float[] _bluesteinImagParts;
        private readonly float[] _bluesteinWFFTRealParts;
        private readonly float[] _bluesteinWFFTImagParts;
        
        /// <summary>
        /// Work buffers, each _fftPaddingLength long. PrecomputeBluesteinSequenceDFT fills the
        /// padded pair and passes _paddedFFTResultRealParts and _paddedFFTResultImagParts to FFT as
        /// its output.
        /// </summary>
        private readonly float[] _inputWorkRealParts;
        private readonly float[] _inputWorkImagParts;
        private readonly float[] _paddedRealParts;
        private readonly float[] _paddedImagParts;
        private readonly float[] _convolutionRealParts;
        private readonly float[] _convolutionImagParts;
        private readonly float[] _paddedFFTResultRealParts;
        private readonly float[] _paddedFFTResultImagParts;
        private readonly float[] _bluesteinResultRealParts;
        private readonly float[] _bluesteinResultImagParts;
        private readonly float[] _inverseResultRealParts;
        private readonly float[] _inverseResultImagParts;
        
        /// <summary>
        /// Per-level twiddle tables. The IFFT pair holds the same angles as the forward pair, with
        /// the opposite sign.
        /// </summary>
        private readonly float[][] _levelTwiddleFactorCos;
        private readonly float[][] _levelTwiddleFactorSin;
        private readonly float[][] _levelIFFTTwiddleFactorCos;
        private readonly float[][] _levelIFFTTwiddleFactorSin;
        
        /// <summary>
        /// For each index below the padding length, that index with its low log2(padding) bits
        /// reversed.
        /// </summary>
        private readonly int[] _bitReversedIndices;
        private readonly int _log2PaddingLength;
        
        /// <summary>
        /// LowN window weights, never negative. ProcessSpectrumBands scales FFT bin k by weight
        /// k−1.
        /// </summary>
        private readonly float[] _windowNormalized;
        private readonly float _normalizationCoefficient;

        /// <summary>
        /// Returns the live buffer, not a copy. Its values change on the next Process call, so a
        /// caller that keeps them must copy them first.
        /// </summary>
        public float[] Output64 => _output64;

        public FFTProcessor(SpectrumAnalysisConfig config)
        {
            _config = config;
            
            int highOrderLength = _config.HighN;
            _highOrderRealParts = new float[highOrderLength];
            _highOrderImagParts = new float[highOrderLength];
            _highOrderFFTRealParts = new float[highOrderLength];
            _highOrderFFTImagParts = new float[highOrderLength];
            
            _output64 = new float[64];
            
            _fftPaddingLength = GetBluesteinPaddingLength(highOrderLength);
            
            // Exact for a power of two: 2048 gives 11.
            _log2PaddingLength = (int)Math.Log2(_fftPaddingLength);
            
            _bluesteinSequence = new Complex[highOrderLength];
            _bluesteinSequenceWFFT = new Complex[highOrderLength];
            GenerateBluesteinSequence(highOrderLength);
            
            _bluesteinRealParts = new float[highOrderLength];
            _bluesteinImagParts = new float[highOrderLength];
            _bluesteinWFFTRealParts = new float[highOrderLength];
            _bluesteinWFFTImagParts = new float[highOrderLength];
            
            for (int i = 0; i < highOrderLength; i++)
            {
                _bluesteinRealParts[i] = (float)_bluesteinSequence[i].Real;
                _bluesteinImagParts[i] = (float)_bluesteinSequence[i].Imaginary;
                _bluesteinWFFTRealParts[i] = (float)_bluesteinSequenceWFFT[i].Real;
                _bluesteinWFFTImagParts[i] = (float)_bluesteinSequenceWFFT[i].Imaginary;
            }
            
            _inputWorkRealParts = new float[_fftPaddingLength];
            _inputWorkImagParts = new float[_fftPaddingLength];
            _paddedRealParts = new float[_fftPaddingLength];
            _paddedImagParts = new float[_fftPaddingLength];
            _convolutionRealParts = new float[_fftPaddingLength];
            _convolutionImagParts = new float[_fftPaddingLength];
            _paddedFFTResultRealParts = new float[_fftPaddingLength];
            _paddedFFTResultImagParts = new float[_fftPaddingLength];
            _bluesteinResultRealParts = new float[_fftPaddingLength];
            _bluesteinResultImagParts = new float[_fftPaddingLength];
            _inverseResultRealParts = new float[_fftPaddingLength];
            _inverseResultImagParts = new float[_fftPaddingLength];
            
            // One slot more than the level count, so a level number can index directly. Slot 0 is
            // never filled and stays null.
            _levelTwiddleFactorCos = new float[_log2PaddingLength + 1][];
            _levelTwiddleFactorSin = new float[_log2PaddingLength + 1][];
            _levelIFFTTwiddleFactorCos = new float[_log2PaddingLength + 1][];
            _levelIFFTTwiddleFactorSin = new float[_log2PaddingLength + 1][];
            
            PrecomputeTwiddleFactors(_fftPaddingLength);
            
            _bitReversedIndices = new int[_fftPaddingLength];
            
            PrecomputeBitReversedIndices(_fftPaddingLength, _log2PaddingLength);
            
            // Runs after the float chirp copies exist, because it reads _bluesteinRealParts and
            // _bluesteinImagParts. It also runs after the twiddle and bit-reversal tables are
            // built.
            PrecomputeBluesteinSequenceDFT(highOrderLength);
            
            _windowNormalized = new float[_config.LowN];
            
            PrecomputeWindow();
            
            _normalizationCoefficient = _config.GetNormalizationCoefficient();
        }

        private void GenerateBluesteinSequence(int n)
        {
            for (int k = 0; k < n; k++)
            {
                // Math.PI * k * k is evaluated left to right in double, so k² cannot overflow int.
                // For n = 8 and k = 2 the angle is π/2, which gives (0, 1) and the conjugate (0,
                // −1).
                double angle = Math.PI * k * k / n;
                _bluesteinSequence[k] = new Complex(Math.Cos(angle), Math.Sin(angle));
                _bluesteinSequenceWFFT[k] = Complex.Conjugate(_bluesteinSequence[k]);
            }
        }
        
        private void PrecomputeBluesteinSequenceDFT(int n)
        {
            Array.Clear(_paddedRealParts, 0, _fftPaddingLength);
            Array.Clear(_paddedImagParts, 0, _fftPaddingLength);
            
            // Index 0 is written once, because its mirror L−0 would fall one past the end.
            _paddedRealParts[0] = _bluesteinRealParts[0];
            _paddedImagParts[0] = _bluesteinImagParts[0];
            
            for (int i = 1; i < n; i++)
            {
                float real = _bluesteinRealParts[i];
                float imag = _bluesteinImagParts[i];
                
                _paddedRealParts[i] = real;
                _paddedImagParts[i] = imag;
                
                // Each chirp value also goes to L−i, which wraps negative lags around the end.
                // With n = 1000 and L = 2048, entry 999 lands at 999 and at 1049, and slots
                // 1000–1048 stay zero from the clear.
                _paddedRealParts[_fftPaddingLength - i] = real;
                _paddedImagParts[_fftPaddingLength - i] = imag;
            }
            
            FFT(_paddedRealParts, _paddedImagParts, 
                _paddedFFTResultRealParts, _paddedFFTResultImagParts, 
                false);
        }
        
        private void PrecomputeWindow()
        {
            float alpha = _config.Alpha;
            float oneMinusAlpha = 1f - alpha;
            int windowLength = _config.LowN;
            
            for (int i = 0; i < windowLength; i++)
            {
                // The angle runs from 0 to π, so the weight goes from 2α−1 at i = 0 to 1 at the
                // last index. With LowN = 5 and α = 0.5 the weights are 0, 0.146, 0.5, 0.854 and
                // 1.
                double angle = (Math.PI * i) / (windowLength - 1);
                float windowValue = alpha - oneMinusAlpha * (float)Math.Cos(angle);
                // Clamps the start of the curve to zero when α < 0.5 makes it negative.
                _windowNormalized[i] = Math.Max(windowValue, 0f);
            }
        }

        public void Process(float[] complexSamples)
        {
            // Input is interleaved as [re0, im0, re1, im1, …], so HighN = 4 needs exactly 8
            // floats. Any other length throws before a buffer is touched.
            int expectedLength = _config.HighN * 2;
            if (complexSamples.Length != expectedLength)
            {
                throw new ArgumentException($"Expected {expectedLength} floats, got {complexSamples.Length}");
            }
            
            ExtractComplexParts(complexSamples);
            
            FFT(_highOrderRealParts, _highOrderImagParts, 
                _highOrderFFTRealParts, _highOrderFFTImagParts);
            
            ProcessSpectrumBands();
        }

        private void ExtractComplexParts(float[] complexSamples)
        {
            for (int i = 0; i < _config.HighN; i++)
            {
                int idx = i * 2;
                _highOrderRealParts[i] = complexSamples[idx];
                _highOrderImagParts[i] = complexSamples[idx + 1];
            }
        }

        private void ProcessSpectrumBands()
        {
            // Cleared so the peak comparison starts at zero. Magnitudes are never negative, so an
            // output that no bin maps to stays 0.
            Array.Clear(_output64, 0, 64);
            
            // Capped at LowN so windowNorm[bandIndex − 1] stays inside the LowN-long window. The
            // loop starts at 1, which leaves bin 0 out.
            int fftLength = Math.Min(_highOrderFFTImagParts.Length, _config.LowN);
            int[] binMapping = _config.BinMappingTable;
            
            float[] imagParts = _highOrderFFTImagParts;
            float[] realParts = _highOrderFFTRealParts;
            float[] windowNorm = _windowNormalized;
            float[] output = _output64;
            float normCoeff = _normalizationCoefficient;
            
            for (int bandIndex = 1; bandIndex < fftLength; bandIndex++)
            {
                float imag = imagParts[bandIndex];
                float real = realParts[bandIndex];
                
                // The weight multiplies the squared magnitude, so the magnitude itself scales by
                // the weight's square root. For example, re 3, im 4 and weight 0.25 give 25 × 0.25
                // = 6.25, so the magnitude is 2.5.
                float magnitudeSquared = (imag * imag + real * real) * windowNorm[bandIndex - 1];
                float magnitude = MathF.Sqrt(magnitudeSquared);
                
                int outputBin = binMapping[bandIndex];
                // The uint cast rejects negative indices and indices of 64 or more in one test.
                // When several bins map to one output, the largest magnitude wins.
                if ((uint)outputBin < 64u && magnitude > output[outputBin])
                {
                    output[outputBin] = magnitude;
                }
            }
            
            for (int i = 0; i < 64; i++)
            {
                output[i] *= normCoeff;
            }
        }

        private static int ReverseBits(int value, int bits)
        {
            // Reverse the bits in the lower 'bits' positions
            int result = 0;
            for (int i = 0; i < bits; i++)
            {
                // Each pass shifts the lowest bit of value into result. Value 3 (011) with 3 bits
                // becomes 110 = 6, and value 1 becomes 100 = 4.
                result = (result << 1) | (value & 1);
                value >>= 1;
            }
            return result;
        }

        private void PrecomputeTwiddleFactors(int fftLength)
        {
            int numLevels = (int)Math.Log2((double)fftLength);
            
            for (int level = 1; level <= numLevels; level++)
            {
                // Level l gets 2^(l−1) factors at multiples of −2π/2^l. Level 2 gives angles 0 and
                // −π/2, so cos is {1, 0} and sin is {0, −1}.
                int numFactors = 1 << (level - 1);
                
                _levelTwiddleFactorCos[level] = new float[numFactors];
                _levelTwiddleFactorSin[level] = new float[numFactors];
                _levelIFFTTwiddleFactorCos[level] = new float[numFactors];
                _levelIFFTTwiddleFactorSin[level] = new float[numFactors];
                
                double angleFFT = -2.0 * Math.PI / (1 << level);
                double angleIFFT = 2.0 * Math.PI / (1 << level);
                
                for (int j = 0; j < numFactors; j++)
                {
                    _levelTwiddleFactorCos[level][j] = (float)Math.Cos(angleFFT * j);
                    _levelTwiddleFactorSin[level][j] = (float)Math.Sin(angleFFT * j);
                    
                    _levelIFFTTwiddleFactorCos[level][j] = (float)Math.Cos(angleIFFT * j);
                    _levelIFFTTwiddleFactorSin[level][j] = (float)Math.Sin(angleIFFT * j);
                }
            }
        }

        private void PrecomputeBitReversedIndices(int fftLength, int numBits)
        {
            for (int i = 0; i < fftLength; i++)
            {
                _bitReversedIndices[i] = ReverseBits(i, numBits);
            }
        }

        private static int GetBluesteinPaddingLength(int n)
        {
            // Doubles from 1 until it reaches 2n−1: n = 1000 needs 1999, which gives 2048, and n =
            // 1 gives 1.
            int targetLength = 2 * n - 1;
            int padding = 1;
            while (padding < targetLength)
                padding *= 2;
            return padding;
        }

        public string GetDebugInfo()
        {
            // Strict > keeps the first of equal peaks. If no output is above 0, it reports bin 0
            // with value 0.
            int peakIndex = 0;
            float peakValue = 0;
            for (int i = 0; i < 64; i++)
            {
                if (_output64[i] > peakValue) 
                { 
                    peakValue = _output64[i]; 
                    peakIndex = i; 
                }
            }
            return $"Peak bin: {peakIndex}, value: {peakValue:F4}, scale: {_normalizationCoefficient:F6}";
        }
    }
}
