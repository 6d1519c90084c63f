/*
 * Concrete push requests: auth sends the user or visitor identity and the device, switch sends one
 * enable flag, and push_ack sends a task id. Each one only adds its keys to the base data map.
 */
namespace ElbeLix.Net.Push
{
    public class AuthRequest : AbstractMessage
    {

        public AuthRequest(string userId, string token, string deviceId, bool isVisitor, bool enableOperationPush = false)
             : base("auth")
        {
            Data.Add("user_id", userId);
            Data.Add("token", token);
            Data.Add("device_id", deviceId);
            Data.Add("is_visitor", isVisitor);
            // Defaults to false; PushService builds its AuthRequest with four arguments, so this
            // stays false there.
            Data.Add("enable_operation_push", enableOperationPush);

        }
    }

    public class PushSwitchRequest : AbstractMessage
    {

        public PushSwitchRequest(bool enable)
             : base("switch")
        {
            Data.Add("enable", enable);

        }
    }

    public class PushAckRequest : AbstractMessage
    {

        public PushAckRequest(string taskId)
             : base("push_ack")
        {
            Data.Add("task_id", taskId);

        }
    }
}
