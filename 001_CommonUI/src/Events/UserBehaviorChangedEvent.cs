/*
 * An empty class: an instance has no fields, only its type.
 */
namespace Common.UI.Events
{
    public class UserBehaviorChangedEvent
    {
    }
}
