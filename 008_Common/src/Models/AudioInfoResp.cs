/*
 * JSON payload carrying one audio_silent flag, which the constructor sets.
 */
using Newtonsoft.Json;

namespace Common.Models
{
    public class AudioInfoResp
    {
        [JsonProperty("audio_silent")] public bool AudioSilent;

        public AudioInfoResp(bool silent)
        {
            AudioSilent = silent;
        }
    }
}
