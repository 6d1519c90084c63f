/*
 * An empty class: an instance conveys nothing except its type, with no payload fields.
 */
namespace Common.UI.Events
{
    public class PluginVersionInfoChangedEvent
    {
    }
}
