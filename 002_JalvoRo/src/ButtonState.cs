namespace JalvoRo
{
    /// <summary>
    /// The look CustomButton draws: Normal, Hover while the pointer is over it, Pressed while the
    /// left button is down, Disabled while the control is disabled.
    /// </summary>
    public enum ButtonState
    {
        Normal,
        Hover,
        Pressed,
        Disabled
    }
}
