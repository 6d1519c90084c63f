namespace PrideNo.Events;

/// <summary>
/// Posted on the event bus when the primary display's resolution is reported; Name is "WIDTHxHEIGHT".
/// </summary>
public class DisplayChangedEvent(string name)
{
    public string Name { get; } = name;
}
