/*
 * Measures the wrapped message to size the popup height, then paints everything into one bitmap,
 * recording the close cross and button rectangles as it draws. The mouse handlers compare points
 * against those recorded rectangles, so nothing reacts before a render has run. Hover changes
 * trigger a fresh render that swaps the fill colors. Rendering happens when the handle is created,
 * in ShowAt, and on each hover change. In two-button mode the left button carries the primary text
 * and action; with one button, the right rectangle carries them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using Serilog;

namespace ElbeLix.Popups;

/// <summary>
/// Borderless popup with a title, a wrapping message, one or two buttons and a close cross. Every
/// size goes through DpiScaling.ScalePixels so the layout follows the screen DPI. Any click on a
/// button or on the cross raises Closed and then closes the popup.
/// </summary>
internal class NoticePopup : LayeredPopupForm
{
    /// <summary>
    /// The hover colors are lighter or more opaque versions of the normal fills; DrawPopup picks
    /// between them from _leftHovered and _rightHovered.
    /// </summary>
    private static readonly Color BackgroundColor = Color.FromArgb(255, 252, 252, 252);

    private static readonly Color BorderColor = Color.FromArgb(102, 117, 117, 117);

    private static readonly Color TextColor = Color.FromArgb(250, 0, 0, 0);

    private static readonly Color CloseIconColor = Color.FromArgb(0, 0, 0);

    /// <summary>
    /// Same value as TextColor; used for the light button's label.
    /// </summary>
    private static readonly Color SecondaryTextColor = TextColor;

    private static readonly Color LightButtonColor = Color.FromArgb(178, 255, 255, 255);

    private static readonly Color LightButtonHoverColor = Color.FromArgb(229, 255, 255, 255);

    private static readonly Color ButtonBorderTopColor = Color.FromArgb(15, 0, 0, 0);

    private static readonly Color ButtonBorderBottomColor = Color.FromArgb(41, 0, 0, 0);

    private static readonly Color AccentButtonColor = Color.FromArgb(255, 255, 141, 60);

    private static readonly Color AccentButtonHoverColor = Color.FromArgb(255, 255, 160, 90);

    private static readonly Color AccentTextColor = Color.FromArgb(255, 255, 255, 255);

    private readonly string _title;

    private readonly string _message;

    private readonly string _primaryText;

    private readonly Action _onPrimary;

    private readonly string _secondaryText;

    private readonly Action _onSecondary;

    /// <summary>
    /// Hit rectangles written during DrawPopup. They are empty until the first render, and Contains
    /// on an empty rectangle is false. In single-button mode _leftButton is set to Rectangle.Empty,
    /// which the handlers check.
    /// </summary>
    private Rectangle _closeRect;

    private Rectangle _rightButton;

    private Rectangle _leftButton;

    /// <summary>
    /// Compared in OnMouseMove, so a new render happens only when one of them changes.
    /// </summary>
    private bool _rightHovered;

    private bool _leftHovered;

    /// <summary>
    /// PopupHeight reports this value until RenderPopup computes the height from the message.
    /// </summary>
    private int _height = DpiScaling.ScalePixels(105);

    public event Action Closed;

    /// <summary>
    /// The width is the same for every popup; only the height depends on the message.
    /// </summary>
    public static int PopupWidth => ContentWidth;

    public int PopupHeight => _height;

    /// <summary>
    /// Base sizes in logical pixels, passed through DpiScaling.ScalePixels on every read rather
    /// than cached.
    /// </summary>
    private static int ContentWidth => DpiScaling.ScalePixels(362);

    /// <summary>
    /// Height of everything except the message lines; RenderPopup adds one scaled 20-pixel line per
    /// measured message line.
    /// </summary>
    private static int BaseHeight => DpiScaling.ScalePixels(85);

    /// <summary>
    /// A one-pixel inset on each side, inside which DrawPopup lays out the border and background.
    /// </summary>
    private static int Inset => DpiScaling.ScalePixels(1);

    private static int CornerRadius => DpiScaling.ScalePixels(7);

    private static int BorderWidth => DpiScaling.ScalePixels(1);

    private static int HorizontalPadding => DpiScaling.ScalePixels(16);

    private static int VerticalPadding => DpiScaling.ScalePixels(14);

    private static int ButtonWidth => DpiScaling.ScalePixels(163);

    private static int ButtonHeight => DpiScaling.ScalePixels(29);

    private static int ButtonRadius => DpiScaling.ScalePixels(3);

    private static int ButtonGap => DpiScaling.ScalePixels(8);

    public NoticePopup(string title, string message, string primaryText, Action onPrimary, string secondaryBtnText = null, Action onSecondary = null)
    {
        _title = title;
        _message = message;
        _primaryText = primaryText;
        _onPrimary = onPrimary;
        _secondaryText = secondaryBtnText;
        _onSecondary = onSecondary;
        Text = wr.agv.mx();
    }

    /// <summary>
    /// Renders once the handle exists, which also computes the height and the hit rectangles.
    /// </summary>
    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        RenderPopup();
    }

    private void RenderPopup()
    {
        // The message is measured with the same 14-pixel font DrawPopup uses, at the text width,
        // on a 1x1 bitmap that only supplies a Graphics. The line count is the measured height
        // divided by the line height, rounded up and at least 1.
        var lineHeight = DpiScaling.ScaleLength(20f);
        var textWidth = ContentWidth - HorizontalPadding * 2f;
        var lineCount = 1;
        using (var measureBitmap = new Bitmap(1, 1))
        {
            using (var graphics = Graphics.FromImage(measureBitmap))
            {
                using (var font = new Font(wr.agv.Hw(), DpiScaling.ScaleLength(14f), FontStyle.Regular, GraphicsUnit.Pixel))
                {
                    var sizeF = graphics.MeasureString(_message, font, (int)textWidth, StringFormat.GenericDefault);
                    lineCount = Math.Max(1, (int)Math.Ceiling(sizeF.Height / lineHeight));
                }
            }
        }
        // Unscaled example: text width 362-32 = 330. A message measuring 38 pixels tall gives
        // ceil(38/20) = 2 lines, so the height becomes 85+40 = 125.
        _height = BaseHeight + (int)(lineCount * lineHeight);
        var bitmap = PopupBitmaps.CreateBitmap(new Size(ContentWidth, _height), (g, r) => DrawPopup(g, r), default(int?));
        ShowBitmap(bitmap, FullOpacity);
    }

    /// <summary>
    /// Paints the border, background, title, message, close cross and buttons, and records
    /// _closeRect, _leftButton and _rightButton for the mouse handlers.
    /// </summary>
    private void DrawPopup(Graphics graphics, Rectangle bounds)
    {
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
        var x = bounds.X + Inset;
        var y = bounds.Y + Inset;
        var width = bounds.Width - Inset * 2;
        var height = bounds.Height - Inset * 2;
        var rectangle = new Rectangle(x, y, width, height);
        // The border path uses the inner rectangle grown by half a pixel on each side and
        // truncated to whole pixels. It is drawn before the background, so the fill covers the
        // inner part of the stroke.
        var borderBounds = new RectangleF(rectangle.X - 0.5f, rectangle.Y - 0.5f, rectangle.Width + 1f, rectangle.Height + 1f);
        using (var borderPath = PopupBitmaps.RoundedRectangle(new Rectangle((int)borderBounds.X, (int)borderBounds.Y, (int)borderBounds.Width, (int)borderBounds.Height), CornerRadius))
        {
            using (var pen = new Pen(BorderColor, BorderWidth))
            {
                graphics.DrawPath(pen, borderPath);
            }
        }

        using (var backgroundPath = PopupBitmaps.RoundedRectangle(rectangle, CornerRadius))
        {
            using (var backgroundBrush = new SolidBrush(BackgroundColor))
            {
                graphics.FillPath(backgroundBrush, backgroundPath);
            }
        }

        using (var titleFont = new Font(wr.agv.Hw(), DpiScaling.ScaleLength(14f), FontStyle.Bold, GraphicsUnit.Pixel))
        using (var messageFont = new Font(wr.agv.Hw(), DpiScaling.ScaleLength(14f), FontStyle.Regular, GraphicsUnit.Pixel))
        using (var buttonFont = new Font(wr.agv.Hw(), DpiScaling.ScaleLength(14f), FontStyle.Regular, GraphicsUnit.Pixel))
        using (var textBrush = new SolidBrush(TextColor))
        using (var secondaryTextBrush = new SolidBrush(SecondaryTextColor))
        {
            var lineHeight = DpiScaling.ScaleLength(20f);
            // The title box is 20 unscaled pixels narrower, leaving room for the close cross drawn
            // at the same height.
            graphics.DrawString(_title, titleFont, textBrush, new RectangleF(rectangle.X + HorizontalPadding, rectangle.Y + VerticalPadding, rectangle.Width - HorizontalPadding * 2 - 20, lineHeight));
            var messageTop = rectangle.Y + VerticalPadding + lineHeight;
            // The message gets the space between the title line and the button row, less a scaled
            // 8-pixel gap, but never less than one line height.
            var messageHeight = rectangle.Height - VerticalPadding - lineHeight - VerticalPadding - ButtonHeight - DpiScaling.ScalePixels(8);
            var messageWidth = rectangle.Width - HorizontalPadding * 2f;
            graphics.DrawString(_message, messageFont, textBrush, new RectangleF(rectangle.X + HorizontalPadding, messageTop, messageWidth, Math.Max(lineHeight, messageHeight)));
            var closeSize = DpiScaling.ScalePixels(16);
            // The cross sits in a scaled 16-pixel square against the right padding, 2 pixels above
            // the title top. Its two diagonals are inset 4 pixels from the corners.
            _closeRect = new Rectangle(rectangle.Right - HorizontalPadding - closeSize, rectangle.Y + VerticalPadding - 2, closeSize, closeSize);
            using (var closePen = new Pen(CloseIconColor, 1.4f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
            {
                graphics.DrawLine(closePen, _closeRect.X + 4, _closeRect.Y + 4, _closeRect.Right - 4, _closeRect.Bottom - 4);
                graphics.DrawLine(closePen, _closeRect.Right - 4, _closeRect.Y + 4, _closeRect.X + 4, _closeRect.Bottom - 4);
            }
            using (var stringFormat = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center
            })
            {
                // Two buttons are centered as a pair. Unscaled, the inner rectangle is 360 wide at
                // x 1 and the pair spans 163*2+8 = 334, so the left button starts at 1+(360-334)/2
                // = 14 and the right at 14+163+8 = 185. The left button gets the accent fill and
                // the primary text; the right gets the light fill and the secondary text.
                if (!string.IsNullOrEmpty(_secondaryText))
                {
                    var buttonsWidth = ButtonWidth * 2 + ButtonGap;
                    var left = rectangle.X + (rectangle.Width - buttonsWidth) / 2;
                    _leftButton = new Rectangle(left, rectangle.Bottom - VerticalPadding - ButtonHeight, ButtonWidth, ButtonHeight);
                    _rightButton = new Rectangle(left + ButtonWidth + ButtonGap, rectangle.Bottom - VerticalPadding - ButtonHeight, ButtonWidth, ButtonHeight);
                    using (var leftPath = PopupBitmaps.RoundedRectangle(_leftButton, ButtonRadius))
                    using (var leftFill = new SolidBrush(_leftHovered ? AccentButtonHoverColor : AccentButtonColor))
                    using (var leftGradient = new LinearGradientBrush(new Point(_leftButton.X, _leftButton.Y), new Point(_leftButton.X, _leftButton.Bottom), ButtonBorderTopColor, ButtonBorderBottomColor))
                    using (var leftPen = new Pen(leftGradient, 1f))
                    {
                        graphics.FillPath(leftFill, leftPath);
                        graphics.DrawPath(leftPen, leftPath);
                    }

                    using (var accentTextBrush = new SolidBrush(AccentTextColor))
                    {
                        graphics.DrawString(_primaryText, buttonFont, accentTextBrush, _leftButton, stringFormat);
                        using (var rightPath = PopupBitmaps.RoundedRectangle(_rightButton, ButtonRadius))
                        using (var rightFill = new SolidBrush(_rightHovered ? LightButtonHoverColor : LightButtonColor))
                        using (var rightGradient = new LinearGradientBrush(new Point(_rightButton.X, _rightButton.Y), new Point(_rightButton.X, _rightButton.Bottom), ButtonBorderTopColor, ButtonBorderBottomColor))
                        using (var rightPen = new Pen(rightGradient, 1f))
                        {
                            graphics.FillPath(rightFill, rightPath);
                            graphics.DrawPath(rightPen, rightPath);
                        }

                        graphics.DrawString(_secondaryText, buttonFont, secondaryTextBrush, _rightButton, stringFormat);
                    }
                }
                else
                {
                    // With one button, the left rectangle is cleared and the only button, showing
                    // the primary text, sits against the right padding.
                    _leftButton = Rectangle.Empty;
                    _rightButton = new Rectangle(rectangle.Right - HorizontalPadding - ButtonWidth, rectangle.Bottom - VerticalPadding - ButtonHeight, ButtonWidth, ButtonHeight);
                    using (var buttonPath = PopupBitmaps.RoundedRectangle(_rightButton, ButtonRadius))
                    using (var buttonFill = new SolidBrush(_rightHovered ? LightButtonHoverColor : LightButtonColor))
                    using (var buttonGradient = new LinearGradientBrush(new Point(_rightButton.X, _rightButton.Y), new Point(_rightButton.X, _rightButton.Bottom), ButtonBorderTopColor, ButtonBorderBottomColor))
                    using (var buttonPen = new Pen(buttonGradient, 1f))
                    {
                        graphics.FillPath(buttonFill, buttonPath);
                        graphics.DrawPath(buttonPen, buttonPath);
                    }

                    graphics.DrawString(_primaryText, buttonFont, secondaryTextBrush, _rightButton, stringFormat);
                }
            }
        }
    }

    /// <summary>
    /// Moves the window before showing it, then renders so the bitmap, height and hit rectangles
    /// are current for the visible popup.
    /// </summary>
    public void ShowAt(Point location)
    {
        MoveTo(location.X, location.Y);
        Show();
        RenderPopup();
    }

    /// <summary>
    /// Redraws only when a hover flag flips, not on every move. The hand cursor covers both buttons
    /// and the close cross, the same areas OnMouseDown reacts to.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        var point = new Point(e.X, e.Y);
        var overRight = _rightButton.Contains(point);
        // The Empty check keeps the cleared left rectangle out of hit testing in single-button
        // mode.
        var overLeft = _leftButton != Rectangle.Empty && _leftButton.Contains(point);
        if (overRight != _rightHovered || overLeft != _leftHovered)
        {
            _rightHovered = overRight;
            _leftHovered = overLeft;
            RenderPopup();
        }
        if (!overRight && !overLeft && !_closeRect.Contains(point))
        {
            Cursor = Cursors.Default;
            return;
        }
        Cursor = Cursors.Hand;
    }

    /// <summary>
    /// Reacts to a press of any mouse button, since e.Button is only logged. Checks run in the
    /// order close cross, left button, right button. Each hit raises Closed before Close, and a
    /// press elsewhere does nothing.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        var location = e.Location;
        // Logs with the template from wr.agv.mY(): the mouse button, the click point, the close
        // and right rectangles and the screen cursor position.
        Log.Information(wr.agv.mY(), new object[] { e.Button, location.X, location.Y, _closeRect, _rightButton, Cursor.Position });
        if (_closeRect.Contains(location))
        {
            Closed?.Invoke();
            Close();
            return;
        }
        if (_leftButton != Rectangle.Empty && _leftButton.Contains(location))
        {
            _onPrimary?.Invoke();
            Closed?.Invoke();
            Close();
            return;
        }
        // The right rectangle holds the primary button when there is no secondary text, so the
        // callback is chosen by the same test DrawPopup uses.
        if (_rightButton.Contains(location))
        {
            (string.IsNullOrEmpty(_secondaryText) ? _onPrimary : _onSecondary)?.Invoke();
            Closed?.Invoke();
            Close();
        }
    }
}
