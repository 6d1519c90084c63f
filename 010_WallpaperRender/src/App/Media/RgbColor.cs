namespace App.Media;

/// <summary>
/// A colour with red, green and blue channels in 0..1. A() reads red, a() green and B() blue.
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

    public float A() => red;

    public float a() => green;

    public float B() => blue;
}
