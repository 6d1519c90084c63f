/*
 * Shows a fixed-size dialog as a shadowed bitmap on a layered popup: a white header holds the
 * title and message, and one or two buttons sit below it. Every size is a base constant multiplied
 * by _scale. UpdateLayout must run before RenderDialog, because drawing, hit tests and mouse
 * handlers all read the button positions it writes. WndProc turns every area outside the buttons
 * into a drag handle, and when a drag ends on a screen with another DPI scale it rebuilds the
 * layout and the bitmap. Each click that reaches HandleMouseClick closes the dialog, after running
 * the callback of the button under it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ElbeLix.Popups;

internal class InfoDialog : LayeredPopupForm
{
    /// <summary>
    /// Base dialog body size at scale 1, without the shadow margin that UpdateLayout adds around
    /// it.
    /// </summary>
    private const int DialogWidth = 448;

    private const int DialogHeight = 188;

    private const int CornerRadius = 7;

    private const int ButtonRadius = 3;

    /// <summary>
    /// Win32 WM_NCHITTEST; answering HtCaption makes the pointed area a drag handle, while HtClient
    /// keeps normal mouse input.
    /// </summary>
    private const uint WmNcHitTest = 132u;

    private const int HtCaption = 2;

    /// <summary>
    /// Win32 WM_NCLBUTTONDBLCLK and WM_EXITSIZEMOVE: a double click on a caption area, and the end
    /// of a move loop.
    /// </summary>
    private const int WmNcLButtonDblClk = 163;

    private const int WmExitSizeMove = 562;

    /// <summary>
    /// Button and spacing sizes at scale 1; Scale converts them before each use.
    /// </summary>
    private const int ButtonWidth = 194;

    private const int ButtonHeight = 30;

    private const int ButtonGap = 10;

    private const int ContentPadding = 24;

    private const int HeaderHeight = 106;

    private const int TitleFontSize = 20;

    private const int FontSize = 14;

    private const int ButtonFontSize = 14;

    /// <summary>
    /// Width of the shadow band; once scaled, it is the margin UpdateLayout adds to every button
    /// position.
    /// </summary>
    private const int ShadowSize = 12;

    private const int TitleSpacing = 12;

    private const int HtClient = 1;

    private const int ShadowOffset = 4;

    private const int MessageBottomSpacing = 4;

    private const string HiddenTitle = "桌面挂件已隐藏";

    private const string HiddenMessage = "如需重新显示，右键托盘图标，选择「显示桌面挂件」即可。";

    private const string ConfirmText = "我知道了";

    private static readonly Color HeaderColor = Color.FromArgb(255, 255, 255, 255);

    private static readonly Color BodyColor = Color.FromArgb(255, 243, 243, 243);

    private static readonly Color TextColor = Color.FromArgb(230, 0, 0, 0);

    private static readonly Color DividerColor = Color.FromArgb(15, 0, 0, 0);

    private static readonly Color PrimaryButtonColor = Color.FromArgb(179, 255, 255, 255);

    private static readonly Color SecondaryButtonColor = Color.FromArgb(255, 255, 141, 60);

    private static readonly Color SecondaryTextColor = Color.FromArgb(255, 255, 255, 255);

    private static readonly Color ButtonBorderTopColor = Color.FromArgb(15, 0, 0, 0);

    private static readonly Color ButtonBorderBottomColor = Color.FromArgb(41, 0, 0, 0);

    /// <summary>
    /// Factor applied to every base size; the constructor clamps it to at least 1, and ApplyScale
    /// replaces it after a drag to a screen with another DPI.
    /// </summary>
    private float _scale;

    /// <summary>
    /// Button rectangles in client pixels, written by UpdateLayout. In single-button mode the
    /// secondary fields keep old values, but every use checks _secondaryText first.
    /// </summary>
    private int _primaryX;

    private int _primaryY;

    private int _buttonWidth;

    private int _buttonHeight;

    private int _secondaryX;

    private int _secondaryY;

    /// <summary>
    /// A null title, message or primary text falls back to a wr.agv value in the constructor; a
    /// null or empty _secondaryText selects the single-button layout.
    /// </summary>
    private string _title;

    private string _message;

    private string _primaryText;

    private string _secondaryText;

    /// <summary>
    /// Callbacks run by HandleMouseClick before the dialog closes; either may be null.
    /// </summary>
    private Action _onPrimary;

    private Action _onSecondary;

    public InfoDialog(float scale = 1f, string title = null, string message = null, string primaryText = null, Action onPrimary = null, string secondaryText = null, Action onSecondary = null)
    {
        // Scales below 1 are raised to 1, so the dialog never draws below its base size.
        _scale = Math.Max(scale, 1f);
        _title = title ?? wr.agv.eR();
        _message = message ?? wr.agv.er();
        _primaryText = primaryText ?? wr.agv.my();
        _onPrimary = onPrimary;
        _secondaryText = secondaryText;
        _onSecondary = onSecondary;
        Text = wr.agv.mZ();
        // Until UpdateLayout runs, all button fields are zero.
        MouseClick += HandleMouseClick;
        MouseMove += HandleMouseMove;
    }

    /// <summary>
    /// Multiplies and truncates toward zero: at scale 1.25, Scale(30) gives 37 and Scale(194) gives
    /// 242.
    /// </summary>
    private int Scale(int value)
    {
        return (int)(value * _scale);
    }

    /// <summary>
    /// Places the buttons ContentPadding above the body's lower edge, shifted by the scaled shadow
    /// margin. With two buttons at scale 1: margin 12, pair width 194*2+10 = 398, offset
    /// (448-398)/2 = 25. The secondary button starts at x 37 and the primary at 12+25+194+10 = 241,
    /// both at y 12+188-30-24 = 146.
    /// </summary>
    private void UpdateLayout()
    {
        var margin = Scale(ShadowSize);
        _buttonWidth = Scale(ButtonWidth);
        _buttonHeight = Scale(ButtonHeight);
        if (!string.IsNullOrEmpty(_secondaryText))
        {
            var buttonsWidth = _buttonWidth * 2 + Scale(ButtonGap);
            var offset = (Scale(DialogWidth) - buttonsWidth) / 2;
            _secondaryX = margin + offset;
            _secondaryY = margin + Scale(DialogHeight) - _buttonHeight - Scale(ContentPadding);
            _primaryX = margin + offset + _buttonWidth + Scale(ButtonGap);
            _primaryY = _secondaryY;
            return;
        }
        // A single button at scale 1 sits against the right padding: x = 448+12-194-24 = 242, y =
        // 146.
        _primaryX = Scale(DialogWidth) + margin - _buttonWidth - Scale(ContentPadding);
        _primaryY = Scale(DialogHeight) + margin - _buttonHeight - Scale(ContentPadding);
    }

    /// <summary>
    /// Edges are inclusive, so the hit area is one pixel wider and taller than the button.
    /// </summary>
    private bool IsOverPrimary(Point point)
    {
        return point.X >= _primaryX && point.X <= _primaryX + _buttonWidth && point.Y >= _primaryY && point.Y <= _primaryY + _buttonHeight;
    }

    /// <summary>
    /// The text check comes first, so secondary coordinates are ignored in single-button mode.
    /// </summary>
    private bool IsOverSecondary(Point point)
    {
        return !string.IsNullOrEmpty(_secondaryText) && point.X >= _secondaryX && point.X <= _secondaryX + _buttonWidth && point.Y >= _secondaryY && point.Y <= _secondaryY + _buttonHeight;
    }

    protected override void WndProc(ref Message m)
    {
        if (m.Msg == WmNcHitTest)
        {
            if (!IsHandleCreated)
            {
                base.WndProc(ref m);
                return;
            }
            // LParam packs the screen point as two signed 16-bit halves; casting each to short
            // keeps negative coordinates on monitors left of or above the primary one.
            var x = (short)(m.LParam.ToInt32() & 65535);
            var y = (short)(m.LParam.ToInt32() >> 16);
            var point = PointToClient(new Point(x, y));
            // Only the buttons stay client area. Everything else reports caption, so pressing and
            // dragging there moves the window.
            m.Result = IsOverPrimary(point) || IsOverSecondary(point) ? ((IntPtr)HtClient) : ((IntPtr)HtCaption);
            return;
        }
        // Swallowed, so a double click on the drag area gets no default handling.
        if (m.Msg == WmNcLButtonDblClk)
        {
            return;
        }
        // When a move ends, the DPI scale at the new top-left corner is compared with the current
        // one. A difference over 0.01 re-lays out and re-renders the dialog, and the message then
        // skips the default handler.
        if (m.Msg == WmExitSizeMove)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                base.WndProc(ref m);
                return;
            }
            var location = GetLocation();
            var scale = PopupScreen.DpiScaleAt(location.X, location.Y);
            if (Math.Abs(scale - _scale) > 0.01f)
            {
                ApplyScale(scale);
                return;
            }
        }
        base.WndProc(ref m);
    }

    /// <summary>
    /// Pins the window at its current location before swapping the scale. UpdateLayout must come
    /// before RenderDialog, because drawing reads the positions it sets.
    /// </summary>
    private void ApplyScale(float scale)
    {
        var location = GetLocation();
        MoveTo(location.X, location.Y);
        _scale = scale;
        UpdateLayout();
        RenderDialog();
    }

    /// <summary>
    /// Layout and rendering come first, so GetSize reflects the final bitmap when centering. In a
    /// working area 1920 wide starting at 0, a 480-pixel-wide bitmap gets x = (1920-480)/2 = 720;
    /// the same rule applies vertically.
    /// </summary>
    public void ShowCentered()
    {
        UpdateLayout();
        RenderDialog();
        var bounds = PopupScreen.PrimaryWorkingArea();
        var x = bounds.Left + (bounds.Width - GetSize().Width) / 2;
        var y = bounds.Top + (bounds.Height - GetSize().Height) / 2;
        MoveTo(x, y);
        Show();
    }

    /// <summary>
    /// The line width is the scaled value of HtClient (1), never below 1 pixel, and both the
    /// divider and the button borders use it. The content is drawn through DrawContent, and the
    /// result is shown fully opaque.
    /// </summary>
    private void RenderDialog()
    {
        var width = Scale(DialogWidth);
        var height = Scale(DialogHeight);
        var shadowSize = Scale(ShadowSize);
        var lineWidth = Math.Max(Scale(HtClient), 1);
        var bitmap = PopupBitmaps.CreateShadowedBitmap(new Size(width, height), CornerRadius, shadowSize, 36, Scale(ShadowOffset), HeaderColor, (g, r) => DrawContent(g, r, lineWidth), shadowSize);
        ShowBitmap(bitmap, FullOpacity);
    }

    /// <summary>
    /// Draws in layers: body and header fills clipped to the rounded outline, then the dotted
    /// divider on the header's lower edge, then the buttons, then the title and message inside the
    /// header.
    /// </summary>
    private void DrawContent(Graphics graphics, Rectangle bounds, int lineWidth)
    {
        var padding = Scale(ContentPadding);
        var headerHeight = Scale(HeaderHeight);
        using (var clipPath = CreateRoundedPath(bounds.X, bounds.Y, bounds.Width, bounds.Height, CornerRadius))
        {
            // The clip keeps the square corners of both fills outside the rounded outline;
            // ResetClip afterwards lets the later items draw unclipped.
            graphics.SetClip(clipPath, CombineMode.Replace);
            using (var bodyBrush = new SolidBrush(BodyColor))
            {
                graphics.FillRectangle(bodyBrush, bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }
            using (var headerBrush = new SolidBrush(HeaderColor))
            {
                graphics.FillRectangle(headerBrush, bounds.X, bounds.Y, bounds.Width, headerHeight);
            }
        }

        graphics.ResetClip();
        using (var dividerPen = new Pen(DividerColor, lineWidth)
        {
            DashStyle = DashStyle.Dot
        })
        {
            graphics.DrawLine(dividerPen, bounds.X + padding, bounds.Y + headerHeight, bounds.X + bounds.Width - padding, bounds.Y + headerHeight);
        }
        // Button labels are centered both ways in their rectangles. Both button borders use a
        // vertical gradient from ButtonBorderTopColor to ButtonBorderBottomColor.
        using (var buttonFont = new Font(wr.agv.Hw(), Scale(ButtonFontSize), FontStyle.Regular, GraphicsUnit.Pixel))
        {
            var stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
            using (var centered = stringFormat)
            {
                if (!string.IsNullOrEmpty(_secondaryText))
                {
                    var secondaryRect = new Rectangle(_secondaryX, _secondaryY, _buttonWidth, _buttonHeight);
                    using (var secondaryPath = CreateRoundedPath(secondaryRect.X, secondaryRect.Y, secondaryRect.Width, secondaryRect.Height, ButtonRadius))
                    {
                        using (var secondaryFill = new SolidBrush(SecondaryButtonColor))
                        {
                            using (var secondaryGradient = new LinearGradientBrush(new Point(secondaryRect.X, secondaryRect.Y), new Point(secondaryRect.X, secondaryRect.Bottom), ButtonBorderTopColor, ButtonBorderBottomColor))
                            {
                                using (var secondaryPen = new Pen(secondaryGradient, lineWidth))
                                {
                                    graphics.FillPath(secondaryFill, secondaryPath);
                                    graphics.DrawPath(secondaryPen, secondaryPath);
                                }
                            }
                        }
                    }

                    graphics.DrawString(_secondaryText, buttonFont, new SolidBrush(SecondaryTextColor), secondaryRect, centered);
                }
                var primaryRect = new Rectangle(_primaryX, _primaryY, _buttonWidth, _buttonHeight);
                using (var primaryPath = CreateRoundedPath(primaryRect.X, primaryRect.Y, primaryRect.Width, primaryRect.Height, ButtonRadius))
                {
                    using (var primaryFill = new SolidBrush(PrimaryButtonColor))
                    {
                        using (var primaryGradient = new LinearGradientBrush(new Point(primaryRect.X, primaryRect.Y), new Point(primaryRect.X, primaryRect.Bottom), ButtonBorderTopColor, ButtonBorderBottomColor))
                        {
                            using (var primaryPen = new Pen(primaryGradient, lineWidth))
                            {
                                graphics.FillPath(primaryFill, primaryPath);
                                graphics.DrawPath(primaryPen, primaryPath);
                            }
                        }
                    }
                }

                graphics.DrawString(_primaryText, buttonFont, new SolidBrush(TextColor), primaryRect, centered);
            }
        }

        using (var titleFont = new Font(wr.agv.Hw(), Scale(TitleFontSize), FontStyle.Bold, GraphicsUnit.Pixel))
        {
            using (var messageFont = new Font(wr.agv.Hw(), Scale(FontSize), FontStyle.Regular, GraphicsUnit.Pixel))
            {
                // The title is measured at the content width to get its wrapped height, rounded
                // up. The message starts TitleSpacing below it and must end MessageBottomSpacing
                // above the header edge. At scale 1 with a 27-pixel title, it begins 24+27+12 = 63
                // below the top and gets 106-24-27-12-4 = 39 pixels of height.
                var titleSize = graphics.MeasureString(_title, titleFont, bounds.Width - 2 * padding, StringFormat.GenericDefault);
                var titleHeight = (int)Math.Ceiling(titleSize.Height);
                var titleTop = bounds.Y + padding;
                graphics.DrawString(_title, titleFont, new SolidBrush(TextColor), new RectangleF(bounds.X + padding, titleTop, bounds.Width - 2 * padding, titleHeight), StringFormat.GenericDefault);
                graphics.DrawString(_message, messageFont, new SolidBrush(TextColor), new RectangleF(bounds.X + padding, titleTop + titleHeight + Scale(TitleSpacing), bounds.Width - 2 * padding, bounds.Y + headerHeight - titleTop - titleHeight - Scale(TitleSpacing) - Scale(MessageBottomSpacing)), StringFormat.GenericDefault);
            }
        }
    }

    /// <summary>
    /// Adds the four corner arcs clockwise from the top-left; the path joins consecutive arcs with
    /// straight edges, and CloseFigure adds the left edge. A radius of zero or less gives a plain
    /// rectangle.
    /// </summary>
    private static GraphicsPath CreateRoundedPath(int x, int y, int width, int height, int radius)
    {
        var graphicsPath = new GraphicsPath();
        if (radius <= 0)
        {
            graphicsPath.AddRectangle(new Rectangle(x, y, width, height));
        }
        else
        {
            var diameter = radius * 2;
            graphicsPath.AddArc(x, y, diameter, diameter, 180f, 90f);
            graphicsPath.AddArc(x + width - diameter, y, diameter, diameter, 270f, 90f);
            graphicsPath.AddArc(x + width - diameter, y + height - diameter, diameter, diameter, 0f, 90f);
            graphicsPath.AddArc(x, y + height - diameter, diameter, diameter, 90f, 90f);
            graphicsPath.CloseFigure();
        }
        return graphicsPath;
    }

    /// <summary>
    /// A hit on the secondary button runs _onSecondary and a hit on the primary runs _onPrimary. A
    /// click on neither still closes the dialog, without running a callback.
    /// </summary>
    private void HandleMouseClick(object sender, MouseEventArgs e)
    {
        if (!string.IsNullOrEmpty(_secondaryText) && IsOverSecondary(e.Location))
        {
            _onSecondary?.Invoke();
            Close();
            return;
        }
        if (IsOverPrimary(e.Location))
        {
            _onPrimary?.Invoke();
        }
        Close();
    }

    /// <summary>
    /// Shows a hand cursor only over a button, matching the areas WndProc reports as client.
    /// </summary>
    private void HandleMouseMove(object sender, MouseEventArgs e)
    {
        if (!IsOverPrimary(e.Location) && !IsOverSecondary(e.Location))
        {
            Cursor = Cursors.Default;
            return;
        }
        Cursor = Cursors.Hand;
    }
}
