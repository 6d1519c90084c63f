namespace PrideNo.Helpers;

/// <summary>Arguments of a launch from the UU client: its token and the launch source.</summary>
public class UULaunchArgs
{
    public string UUToken { get; set; }
    public string Source { get; set; }
}
