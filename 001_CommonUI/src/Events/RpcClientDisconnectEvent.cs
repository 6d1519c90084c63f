/*
 * Carries one Name string in a public field, which stays null unless assigned after construction.
 */
namespace Common.UI.Events
{
    public class RpcClientDisconnectEvent
    {
        public string Name;
    }
}
