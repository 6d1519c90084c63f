/*
 * Renders controls from the program and checks pixels or geometry. The checks cover the Danger
 * button's fill colour at its centre, the rounded form's clipped corner and kept edge strip, and
 * the responsive form's column widths.
 */
using Xunit;

namespace JalvoRo.Tests;

public class ControlsTests
{
    [Fact]
    public void ModernButtonRendersItsPreset()
    {
        // Empty text leaves the centre pixel to the button's fill.
        using (var button = new ModernButton { Style = ModernButton.ButtonStyle.Danger, Size = new Size(100, 30), Text = "" })
        using (var bitmap = new Bitmap(100, 30))
        {
            button.DrawToBitmap(bitmap, new Rectangle(0, 0, 100, 30));

            Assert.Equal(Color.FromArgb(220, 53, 69).ToArgb(), bitmap.GetPixel(50, 15).ToArgb());
        }
    }

    [Fact]
    public void RoundedFormClipsCornersAndKeepsShadowStrip()
    {
        using (var form = new ModernRoundedForm { Size = new Size(400, 300) })
        {
            form.Show();

            Assert.True(form.Region.IsVisible(200, 150));
            // Point (1,1) lies in a clipped corner, while x 397 is 3 px inside the right edge and
            // must stay in the region.
            Assert.False(form.Region.IsVisible(1, 1));
            Assert.True(form.Region.IsVisible(397, 150));
        }
    }

    [Fact]
    public void ResponsiveFormSplitsColumns30To40To30()
    {
        using (var form = new ResponsiveForm { ClientSize = new Size(500, 300) })
        {
            form.Show();
            var layout = (TableLayoutPanel)form.Controls[0];

            // A width of 500 split 30/40/30 gives 150, 200 and 150.
            Assert.Equal(new[] { 150, 200, 150 }, layout.GetColumnWidths());
        }
    }
}
