/*
 * Two classes of the same shape each carry one visibility flag set by their constructor. Because
 * they are distinct types, the UI-named and backend-named notifications stay apart.
 */
namespace Common.UI.Events
{
    public class DesktopWidgetVisibleNotifyUIEvent
    {
        public bool Visible;

        public DesktopWidgetVisibleNotifyUIEvent(bool visible)
        {
            Visible = visible;
        }
    }

    public class DesktopWidgetVisibleNotifyBackendEvent
    {
        public bool Visible;

        public DesktopWidgetVisibleNotifyBackendEvent(bool visible)
        {
            Visible = visible;
        }
    }
}
