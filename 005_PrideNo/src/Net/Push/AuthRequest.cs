/*
 * Auth push message: op auth, with uid and token added to data.
 */
namespace PrideNo.Net.Push
{
    public class AuthRequest : AbstractMessage
    {
        public AuthRequest(string userId, string token) : base("auth")
        {
            Data.Add("uid", userId);
            Data.Add("token", token);
        }
    }
}
