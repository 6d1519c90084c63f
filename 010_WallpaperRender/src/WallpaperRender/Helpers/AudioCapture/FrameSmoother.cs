/*
 * Turns a 128-value spectrum frame into 16 gain factors that follow the frame's loudness slowly.
 * Each call takes the peak of each run of 8 values and lifts quiet groups to a third of the
 * loudest. It then moves each stored level toward its group value by a limited step, rising faster
 * than falling, and writes 1/level as the gain. The 16 levels in _norm persist between calls.
 */
using System;

namespace WallpaperRender.Helpers.AudioCapture
{
    public sealed class FrameSmoother
    {
        private readonly float[] _norm;
        private readonly float[] _prevLow64;
        private readonly float[] _prevHigh64;
        
        private const float PrevCap = 20f;
        private const float DbHead = 40f;
        private const float DbFoot = -40f;
        private const float NormMin = -1f;
        private const float NormMax = 1f;
        private const float RATIO_THRESHOLD = 0.25f;
        private const float MERGE_COEFF_RECIP = 1.0f / 3.0f;
        private const float MIN_THRESHOLD = 1e-4f;
        private const float MAX_SPEED = 0.25f;
        private const float SPEED_SCALE = 1f;
        private int _frameCount;
        
        public int FrameCount => _frameCount;

        public FrameSmoother()
        {
            _norm = new float[16];
            _prevLow64 = new float[128];
            _prevHigh64 = new float[128];
        }

        public void Process(float[] audioBuffer, float speed, Span<float> outProcessedAudio)
        {
            Span<float> mergedValues = stackalloc float[16];
            
            for (int chunk = 0; chunk < 2; chunk++)
            {
                for (int group = 0; group < 8; group++)
                {
                    // The base index walks 0, 8, …, 120, so audioBuffer needs at least 128 values.
                    // Chunk 1, group 2 covers indices 80–87.
                    int baseIndex = chunk * 64 + group * 8;
                    float maxVal = audioBuffer[baseIndex];
                    for (int k = 1; k < 8; k++)
                    {
                        float val = audioBuffer[baseIndex + k];
                        if (val > maxVal) maxVal = val;
                    }
                    mergedValues[chunk * 8 + group] = maxVal;
                }
            }
            
            float globalMax = mergedValues[0];
            for (int i = 1; i < 16; i++)
            {
                if (mergedValues[i] > globalMax) globalMax = mergedValues[i];
            }
            
            // Raises every group to at least a third of the loudest: a peak of 0.9 lifts anything
            // below 0.3 to 0.3.
            float thresholdRel = globalMax * MERGE_COEFF_RECIP;
            for (int i = 0; i < 16; i++)
            {
                if (mergedValues[i] < thresholdRel)
                {
                    mergedValues[i] = thresholdRel;
                }
            }
            
            float normMax = _norm[0];
            for (int i = 1; i < 16; i++)
            {
                if (_norm[i] > normMax) normMax = _norm[i];
            }
            // Levels near zero, at construction or after Reset, are set to 1 once a frame carries
            // signal, so stepping starts from 1 rather than 0.
            if (normMax < MIN_THRESHOLD && globalMax >= MIN_THRESHOLD)
            {
                for (int i = 0; i < 16; i++)
                {
                    _norm[i] = 1f;
                }
            }
            
            float clampedSpeed = MathF.Min(SPEED_SCALE * speed, MAX_SPEED);
            
            for (int i = 0; i < 16; i++)
            {
                float curVal = mergedValues[i];
                float normVal = _norm[i];
                
                float diff = curVal - normVal;
                float diffAbs = MathF.Abs(diff);
                
                if (diffAbs <= MIN_THRESHOLD)
                {
                    _norm[i] = curVal;
                }
                else
                {
                    // Steps are capped at min(speed, 0.25) and never pass the target, and a
                    // falling level moves half as far. For example, level 1.0, target 0.3 and
                    // speed 1 give a step of 0.25, so the new level is 0.875.
                    float effectiveStep = MathF.Min(clampedSpeed, diffAbs);
                    float Direction = diff > 0 ? 1.0f : -0.5f;
                    _norm[i] = normVal + effectiveStep * Direction;
                }
            }
            
            for (int i = 0; i < 16; i++)
            {
                float n = _norm[i];
                // The gain is the reciprocal of the level, or 0 for levels below 1e-4, so level
                // 0.5 gives 2. outProcessedAudio needs at least 16 slots.
                outProcessedAudio[i] = n >= MIN_THRESHOLD ? 1f / n : 0f;
            }
        }

        public void Reset()
        {
            // Clearing _norm makes the next non-silent frame reseed all levels at 1.
            Array.Clear(_prevLow64);
            Array.Clear(_prevHigh64);
            Array.Clear(_norm);
            _frameCount = 0;
        }
    }
}
