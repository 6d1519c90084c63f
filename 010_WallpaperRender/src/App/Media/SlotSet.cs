/*
 * Keeps five RgbColor values in separate fields, each read and replaced only through its own get
 * and set pair, with no checks or links between them.
 */
namespace App.Media;
internal sealed class SlotSet
{
    /// <summary>
    /// Until its setter is called, each field holds RgbColor's default value.
    /// </summary>
    private RgbColor first;
    private RgbColor second;
    private RgbColor third;
    private RgbColor fourth;
    private RgbColor fifth;

    public RgbColor GetFirst()
    {
        return first;
    }

    /// <summary>
    /// Each setter simply overwrites its field, so the last call wins.
    /// </summary>
    public void SetFirst(RgbColor value)
    {
        first = value;
    }

    public RgbColor GetSecond()
    {
        return second;
    }

    public void SetSecond(RgbColor value)
    {
        second = value;
    }

    public RgbColor GetThird()
    {
        return third;
    }

    public void SetThird(RgbColor value)
    {
        third = value;
    }

    public RgbColor GetFourth()
    {
        return fourth;
    }

    public void SetFourth(RgbColor value)
    {
        fourth = value;
    }

    public RgbColor GetFifth()
    {
        return fifth;
    }

    public void SetFifth(RgbColor value)
    {
        fifth = value;
    }
}
