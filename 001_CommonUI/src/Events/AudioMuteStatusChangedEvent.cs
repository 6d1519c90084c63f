/*
 * Carries one mute flag, set by the constructor into a public field that stays writable.
 */
namespace Common.UI.Events
{
    public class AudioMuteStatusChangedEvent
    {
        public bool mute;
        public AudioMuteStatusChangedEvent(bool mute)
        {
            this.mute = mute;
        }
    }
}
