namespace App.Media;

/// <summary>
/// A colour with red, green and blue channels in 0..1. Red(), Green() and Blue() read them.
/// </summary>
internal readonly struct RgbColor
{
    private readonly float red;
    private readonly float green;
    private readonly float blue;

    public RgbColor(float red, float green, float blue)
    {
        this.red = red;
        this.green = green;
        this.blue = blue;
    }

    public float Red() => red;

    public float Green() => green;

    public float Blue() => blue;
}
