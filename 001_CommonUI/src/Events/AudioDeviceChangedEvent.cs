/*
 * Declares an empty class with no data, so its type alone names the event.
 */
namespace Common.UI.Events;

public class AudioDeviceChangedEvent
{
}
