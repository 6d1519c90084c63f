namespace PrideNo.Events;

/// <summary>Posted on the event bus when the user has logged out (UserViewModel.Logout).</summary>
public class LogoutEvent
{
}
