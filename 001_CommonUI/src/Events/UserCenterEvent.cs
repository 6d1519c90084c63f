/*
 * Three classes each wrap one response object in a public field set by their constructor: token
 * info, signed-in user info or visitor info. The field stays writable after construction, so a
 * holder can replace the wrapped data.
 */
namespace Common.UI.Events
{
    public class TokenInfoChangedEvent
    {
        public Common.Models.TokenInfoResp Data;

        public TokenInfoChangedEvent(Common.Models.TokenInfoResp data)
        {
            Data = data;
        }
    }

    public class UserInfoChangedEvent
    {
        public Common.Models.MeUserInfoResp Data;

        public UserInfoChangedEvent(Common.Models.MeUserInfoResp data)
        {
            Data = data;
        }
    }

    public class VisitorInfoChangedEvent
    {
        public Common.Models.VisitorInfoResp Data;

        public VisitorInfoChangedEvent(Common.Models.VisitorInfoResp data)
        {
            Data = data;
        }
    }
}
