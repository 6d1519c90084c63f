/*
 * Holds init-only settings for a playback trigger, and its ToString builds a one-line description
 * that leaves out an empty process name or window title and shows volume only when one is set.
 */
using System;
using System.Text;

namespace Common.PlayBack
{
    public class PlaybackTrigger
    {
        public PlaybackTriggerType Type { get; init; }
        public string WindowTitle { get; init; } = null!;
        public string ProcessName { get; init; } = null!;
        public float? AudioVolume { get; init; }
        public string Effect { get; init; } = string.Empty;

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append($"PlaybackTrigger: {{ Type: {Type}, Effect: {Effect} ");

            if (!String.IsNullOrEmpty(ProcessName))
                sb.Append($"ProcessName: {ProcessName} ");

            if (!String.IsNullOrEmpty(WindowTitle))
                sb.Append($"WindowTitle: {WindowTitle} ");

            if (AudioVolume.HasValue)
            {
                // A negative volume is shown as Music; otherwise the fraction is scaled to a
                // rounded percent, so 0.456 becomes "46%".
                if (AudioVolume.Value < 0) //Music
                    sb.Append($"Music ");
                else
                    sb.Append($"AudioVolume: {AudioVolume * 100:0}% ");
            }

            return sb.ToString();
        }
    }
}
