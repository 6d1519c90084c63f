namespace PrideNo.Services;

/// <summary>
/// User storage service App registers in its container. No member of it is called anywhere.
/// </summary>
public class UserStorageService
{
}
