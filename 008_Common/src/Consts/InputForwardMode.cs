namespace Common.Consts;

/// <summary>
/// Whether mouse and keyboard input on the desktop is forwarded to the wallpapers.
/// </summary>
public enum InputForwardMode
{
    Off,
    On,
}
