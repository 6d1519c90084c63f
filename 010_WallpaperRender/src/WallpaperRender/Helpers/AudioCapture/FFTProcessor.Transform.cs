using System;

namespace WallpaperRender.Helpers.AudioCapture
{
    public partial class FFTProcessor
    {
        /// <summary>
        /// With bluestein = true: the DFT of the HighN input samples by Bluestein's chirp-z
        /// method. With false: the radix-2 transform of a padding-length input.
        /// </summary>
        private void FFT(float[] inRe, float[] inIm, float[] outRe, float[] outIm, bool bluestein = true)
        {
            if (!bluestein)
            {
                Radix2(inRe, inIm, outRe, outIm, false);
                return;
            }

            int n = _config.HighN;
            int length = _fftPaddingLength;

            // a[k] = x[k] * conj(w[k]), zero-padded to the padding length.
            Array.Clear(_inputWorkRealParts, 0, length);
            Array.Clear(_inputWorkImagParts, 0, length);
            for (int k = 0; k < n; k++)
            {
                float cr = _bluesteinWFFTRealParts[k];
                float ci = _bluesteinWFFTImagParts[k];
                _inputWorkRealParts[k] = inRe[k] * cr - inIm[k] * ci;
                _inputWorkImagParts[k] = inRe[k] * ci + inIm[k] * cr;
            }

            Radix2(_inputWorkRealParts, _inputWorkImagParts, _bluesteinResultRealParts, _bluesteinResultImagParts, false);

            // Circular convolution with the chirp, whose spectrum was precomputed.
            for (int k = 0; k < length; k++)
            {
                float ar = _bluesteinResultRealParts[k];
                float ai = _bluesteinResultImagParts[k];
                float br = _paddedFFTResultRealParts[k];
                float bi = _paddedFFTResultImagParts[k];
                _convolutionRealParts[k] = ar * br - ai * bi;
                _convolutionImagParts[k] = ar * bi + ai * br;
            }

            Radix2(_convolutionRealParts, _convolutionImagParts, _inverseResultRealParts, _inverseResultImagParts, true);

            // X[k] = conj(w[k]) * conv[k] / L
            float scale = 1f / length;
            for (int k = 0; k < n; k++)
            {
                float vr = _inverseResultRealParts[k] * scale;
                float vi = _inverseResultImagParts[k] * scale;
                float cr = _bluesteinWFFTRealParts[k];
                float ci = _bluesteinWFFTImagParts[k];
                outRe[k] = vr * cr - vi * ci;
                outIm[k] = vr * ci + vi * cr;
            }
        }

        /// <summary>
        /// Iterative radix-2 transform of the padding length (unscaled in both directions).
        /// </summary>
        private void Radix2(float[] inRe, float[] inIm, float[] outRe, float[] outIm, bool inverse)
        {
            int length = _fftPaddingLength;
            for (int i = 0; i < length; i++)
            {
                int r = _bitReversedIndices[i];
                outRe[r] = inRe[i];
                outIm[r] = inIm[i];
            }

            for (int level = 1; level <= _log2PaddingLength; level++)
            {
                int half = 1 << (level - 1);
                int size = half << 1;
                float[] cos = inverse ? _levelIFFTTwiddleFactorCos[level] : _levelTwiddleFactorCos[level];
                float[] sin = inverse ? _levelIFFTTwiddleFactorSin[level] : _levelTwiddleFactorSin[level];
                for (int start = 0; start < length; start += size)
                {
                    for (int j = 0; j < half; j++)
                    {
                        int top = start + j;
                        int bottom = top + half;
                        float tr = outRe[bottom] * cos[j] - outIm[bottom] * sin[j];
                        float ti = outRe[bottom] * sin[j] + outIm[bottom] * cos[j];
                        outRe[bottom] = outRe[top] - tr;
                        outIm[bottom] = outIm[top] - ti;
                        outRe[top] += tr;
                        outIm[top] += ti;
                    }
                }
            }
        }
    }
}
