/*
 * Shows notification cards under WinForms and checks their size, position, visible texts and the
 * action words their clicks report. The message test sends a WM_COPYDATA message straight into
 * MessageForm's WndProc and finds the card it opened. Forms a test creates are tracked and
 * disposed afterwards, and Dispose also sweeps cards still in Application.OpenForms, so no card
 * carries over into the Single() lookup of a later test.
 */
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

namespace JalvoRo.Tests;

/// <summary>
/// Runs under Mono with WinForms on an X display (xvfb-run). The card loads its art from
/// Resources/Assets relative to the working directory, as the program does from its own folder.
/// </summary>
public class NotificationTests : IDisposable
{
    private readonly List<Form> _forms = new List<Form>();

    public NotificationTests()
    {
        // xUnit makes a new instance for each test, so every test starts from the build folder
        // where the assets are copied.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
    }

    public void Dispose()
    {
        // Backwards by index: a closing card leaves OpenForms while this runs.
        for (var i = Application.OpenForms.Count - 1; i >= 0; i--)
        {
            if (i < Application.OpenForms.Count && Application.OpenForms[i] is HNotificationForm form) form.Dispose();
        }
        foreach (Form form in _forms) form.Dispose();
    }

    private T Track<T>(T form) where T : Form
    {
        _forms.Add(form);
        return form;
    }

    private static IEnumerable<Control> AllControls(Control parent)
    {
        foreach (Control c in parent.Controls)
        {
            yield return c;
            foreach (Control child in AllControls(c)) yield return child;
        }
    }

    private static void Click(Control control)
    {
        // OnClick is protected, so reflection raises the Click handlers directly.
        typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(control, new object[] { EventArgs.Empty });
    }

    [Fact]
    public void CardWithImageShowsAtBottomRight()
    {
        string image = Path.Combine(Path.GetTempPath(), "jalvo-card-" + Guid.NewGuid() + ".png");
        // A 300 x 150 image has a 2:1 aspect, so the card's width can be derived from it.
        using (var bitmap = new Bitmap(300, 150)) bitmap.Save(image, ImageFormat.Png);

        var card = Track(new HNotificationForm("Title", "Subtitle", "Tag", image));
        card.Show();

        Rectangle area = Screen.PrimaryScreen.WorkingArea;
        // At 100 px high the image is 300*100/150 = 200 px wide; adding 1 and 178 gives a card of
        // 379 x 100.
        Assert.Equal(new Size(300 * 100 / 150 + 1 + 178, 100), card.Size);
        // The card sits 10 px in from the working area's right and bottom edges.
        Assert.Equal(new Point(area.Right - card.Width - 10, area.Bottom - 100 - 10), card.Location);
        Assert.True(card.TopMost);
        Assert.False(card.ShowInTaskbar);
        var texts = AllControls(card).Where(c => c.Visible).Select(c => c.Text).ToList();
        Assert.Contains("Title", texts);
        Assert.Contains("Subtitle", texts);
        Assert.Contains("Tag", texts);
        card.Dispose();
        File.Delete(image);
    }

    [Fact]
    public void CardWithoutImageUsesBundledBackground()
    {
        Size background;
        using (var bundled = System.Drawing.Image.FromFile("Resources/Assets/background.jpg")) background = bundled.Size;

        var card = Track(new HNotificationForm("Title", "Subtitle", "", ""));

        Assert.Equal(background.Width * 100 / background.Height + 1 + 178, card.Width);
        // An empty tag must not leave a visible, empty tag label.
        Assert.DoesNotContain(AllControls(card).OfType<RoundedLabel>(), l => l.Text == "" && l.Visible);
    }

    [Theory]
    [InlineData("card", "click", true)]
    [InlineData("close", "close", true)]
    [InlineData("setting", "setting", false)]
    public void ClicksReportTheirWord(string target, string word, bool closes)
    {
        var card = Track(new HNotificationForm("Title", "Subtitle", "Tag", ""));
        var words = new List<string>();
        card.Action += (sender, action) => words.Add(action);
        card.Show();

        // The card itself is clicked through its title label; the two image buttons are told apart
        // only by location, with close at (150,4) and setting at (122,4).
        Control control = target == "card"
            ? AllControls(card).First(c => c.Text == "Title")
            : AllControls(card).OfType<AnimatedTransparentImageButton>()
                .First(b => b.Location == (target == "close" ? new Point(150, 4) : new Point(122, 4)));
        Click(control);

        Assert.Equal(new[] { word }, words);
        // A closing card may be either disposed or only hidden, so either one counts.
        Assert.Equal(closes, card.IsDisposed || !card.Visible);
    }

    private class DeliveringMessageForm : MessageForm
    {
        public void Deliver(string text)
        {
            IntPtr data = Marshal.StringToHGlobalUni(text);
            // Three pointer-sized slots hold COPYDATASTRUCTURE's dwData, cbData and lpData; cbData
            // is written as an Int32 in the second slot, two bytes per UTF-16 char.
            IntPtr copyData = Marshal.AllocHGlobal(IntPtr.Size * 3);
            try
            {
                Marshal.WriteIntPtr(copyData, 0, IntPtr.Zero);
                Marshal.WriteInt32(copyData, IntPtr.Size, text.Length * 2);
                Marshal.WriteIntPtr(copyData, IntPtr.Size * 2, data);
                Message m = Message.Create(Handle, 0x004A, IntPtr.Zero, copyData); // WM_COPYDATA
                // Calling WndProc directly, rather than posting the message, makes the card open
                // on this thread before Deliver returns.
                WndProc(ref m);
            }
            finally
            {
                Marshal.FreeHGlobal(copyData);
                // Both buffers are freed as soon as WndProc returns, so the form must copy the
                // text during the call.
                Marshal.FreeHGlobal(data);
            }
        }
    }

    [Fact]
    public void MessageFormShowsTheCardItReceives()
    {
        var window = Track(new DeliveringMessageForm());
        Assert.Equal(Common.Constants.NotificationWndMessageService, window.Text);

        // Newline-separated title, subtitle and tag, which the assertions below look for on the
        // card.
        window.Deliver("Pushed title\nPushed subtitle\nNew\n");

        HNotificationForm card = Application.OpenForms.OfType<HNotificationForm>().Single();
        Assert.True(card.Visible);
        Assert.Contains(AllControls(card), c => c.Text == "Pushed title");
        Assert.Contains(AllControls(card), c => c.Text == "New" && c.Visible);
    }
}
