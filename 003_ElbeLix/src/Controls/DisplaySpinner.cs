/*
 * Draws an animated loading ring that fills its parent. A 16 ms WinForms timer advances _angle and
 * invalidates the control, and each paint draws a 270-degree arc starting at that angle. The timer
 * runs only while the control is visible, and disposing the control detaches and frees the timer.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ElbeLix.Controls;

/// <summary>
/// 自绘旋转加载圈，避免额外引用图片资源。
/// </summary>
internal sealed class DisplaySpinner : Control
{
    /// <summary>
    /// 视觉参数：48px 基准 + 5px 描边 + 270° 弧长 + 6°/帧（16ms）。
    /// </summary>
    private const int BaseSize = 48;
    private const int StrokeWidth = 5;
    private const float ArcSweepDegrees = 270f;
    private const float RotationStepDegrees = 6f;

    private readonly System.Windows.Forms.Timer _timer;
    private float _angle;

    /// <summary>
    /// 启用双缓冲自绘，避免绘制时闪烁。
    /// </summary>
    public DisplaySpinner()
    {
        // ResizeRedraw repaints on every resize, so the ring stays centred as the parent changes
        // size.
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);

        // 大背景底色
        BackColor = Color.FromArgb(218, 225, 231);

        Dock = DockStyle.Fill;

        // At 6 degrees per 16 ms tick, a full turn takes 60 ticks, about 960 ms. The WinForms
        // timer raises Tick on the UI thread, so _angle needs no locking.
        _timer = new System.Windows.Forms.Timer { Interval = 16 };

        // OnTick
        _timer.Tick += OnTimerTick;
    }

    private void OnTimerTick(object? sender, EventArgs e)
    {
        // 加入平滑变动角度
        _angle = (_angle + RotationStepDegrees) % 360f;
        Invalidate();
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        // The timer is started only after the base handler runs and only while the control is
        // shown, so a hidden spinner causes no repaints.
        base.OnVisibleChanged(e);

        // 不可见时暂停计时器
        if (Visible) _timer.Start();
        else _timer.Stop();
    }

    /// <summary>
    /// 按 DPI 缩放圆环尺寸和描边宽度。
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics graphics = e.Graphics;
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        // Example: at 144 DPI the scale is 1.5, so the 48 px ring becomes 72 px and the stroke
        // becomes 7.5 px. The ring is centred by halving the leftover width and height.
        var scale = DeviceDpi / 96f;
        var scaledBaseSize = (int)Math.Round(BaseSize * scale);
        var scaledStrokeWidth = StrokeWidth * scale;
        var x = (Width - scaledBaseSize) / 2;
        var y = (Height - scaledBaseSize) / 2;

        var ellipse = new RectangleF(x, y, scaledBaseSize, scaledBaseSize);
        using var pen = new Pen(SpinnerColor, scaledStrokeWidth) { StartCap = LineCap.Round, EndCap = LineCap.Round };
        graphics.DrawArc(pen, ellipse, _angle, ArcSweepDegrees);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Unhooking Tick before disposing drops the timer's reference to this control.
            _timer.Tick -= OnTimerTick;
            _timer.Dispose();
        }
        base.Dispose(disposing);
    }

    private static readonly Color SpinnerColor = Color.FromArgb(0xFF, 0xFF, 0x8D, 0x3C); // #FFFF8D3C
}
