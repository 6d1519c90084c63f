/*
 * An empty class: an instance carries no data beyond its own type.
 */
namespace Common.UI.Events
{
    public class LogicSettingsSyncedEvent
    {
    }
}
