/*
 * Turns a borderless form into a rounded window with an optional drop shadow, a solid or
 * vertical-gradient fill, an inset border and drag-to-move. UpdateFormRegion clips the window to
 * the rounded body united with its shifted shadow copy. It reruns on Load, on Resize and from the
 * setters that change the shape. OnPaint then draws the shadow, body and border inside that clip
 * using the same CreateRoundPath geometry, while the mouse handlers track a press point and move
 * the form by the cursor's displacement.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace JalvoRo
{
    /// <summary>
    /// 现代风格圆角窗体 - 优化版本
    /// 提供精确的圆角边框、平滑的渐变背景和可自定义的阴影效果
    /// </summary>
    public class ModernRoundedForm : Form
    {
        #region 属性
        
        /// <summary>
        /// Negative values become 0, and 0 removes the clip region, leaving the plain rectangular
        /// window; any change reshapes and repaints at once.
        /// </summary>
        [Category("Appearance")]
        [Description("圆角半径")]
        [DefaultValue(15)]
        public int CornerRadius
        {
            get => cornerRadius;
            set 
            { 
                cornerRadius = Math.Max(0, value);
                UpdateFormRegion();
                Invalidate();
            }
        }
        
        [Category("Appearance")]
        [Description("边框颜色")]
        public Color BorderColor
        {
            get => borderColor;
            set 
            { 
                borderColor = value;
                Invalidate();
            }
        }
        
        /// <summary>
        /// Clamped at 0; a width of 0 makes OnPaint skip DrawBorder.
        /// </summary>
        [Category("Appearance")]
        [Description("边框宽度")]
        [DefaultValue(1)]
        public int BorderWidth
        {
            get => borderWidth;
            set 
            { 
                borderWidth = Math.Max(0, value);
                Invalidate();
            }
        }
        
        /// <summary>
        /// Only the clip region is rebuilt here; unlike CornerRadius, this setter does not call
        /// Invalidate.
        /// </summary>
        [Category("Appearance")]
        [Description("是否显示阴影")]
        [DefaultValue(true)]
        public bool DropShadow
        {
            get => dropShadow;
            set 
            { 
                dropShadow = value;
                UpdateFormRegion();
            }
        }
        
        [Category("Appearance")]
        [Description("阴影颜色")]
        public Color ShadowColor
        {
            get => shadowColor;
            set 
            { 
                shadowColor = value;
                Invalidate();
            }
        }
        
        /// <summary>
        /// Clamped at 0. The offset both shrinks the body and shifts the shadow, and an offset of 0
        /// makes UpdateFormRegion and OnPaint treat the shadow as off.
        /// </summary>
        [Category("Appearance")]
        [Description("阴影偏移")]
        [DefaultValue(5)]
        public int ShadowOffset
        {
            get => shadowOffset;
            set 
            { 
                shadowOffset = Math.Max(0, value);
                UpdateFormRegion();
            }
        }
        
        [Category("Appearance")]
        [Description("是否使用渐变背景")]
        [DefaultValue(false)]
        public bool GradientBackground
        {
            get => gradientBackground;
            set 
            { 
                gradientBackground = value;
                Invalidate();
            }
        }
        
        /// <summary>
        /// A change to this color repaints only while GradientBackground is on, since the gradient
        /// colors are otherwise not drawn.
        /// </summary>
        [Category("Appearance")]
        [Description("渐变起始颜色")]
        public Color GradientStartColor
        {
            get => gradientStartColor;
            set 
            { 
                gradientStartColor = value;
                if (gradientBackground) Invalidate();
            }
        }
        
        [Category("Appearance")]
        [Description("渐变结束颜色")]
        public Color GradientEndColor
        {
            get => gradientEndColor;
            set 
            { 
                gradientEndColor = value;
                if (gradientBackground) Invalidate();
            }
        }
        
        #endregion
        private bool gradientBackground = false;
        /// <summary>
        /// isDragging and dragStartPoint hold the left-press position in client coordinates until
        /// any mouse button is released.
        /// </summary>
        private bool isDragging = false;
        private Point dragStartPoint;
        
        // 默认值
        private int cornerRadius = 15;
        /// <summary>
        /// These defaults match the DefaultValue attributes on CornerRadius (15), BorderWidth (1),
        /// DropShadow (true), ShadowOffset (5) and GradientBackground (false).
        /// </summary>
        private Color borderColor = Color.FromArgb(200, 200, 200);
        private int borderWidth = 1;
        private bool dropShadow = true;
        private Color shadowColor = Color.FromArgb(50, 0, 0, 0);
        private int shadowOffset = 5;
        private Color gradientStartColor = Color.White;
        private Color gradientEndColor = Color.FromArgb(240, 240, 240);
        
        public ModernRoundedForm()
        {
            InitializeModernForm();
        }
        
        /// <summary>
        /// The borderless style removes the system frame and title bar, so moving the window falls
        /// to the drag handlers and the frame's look to OnPaint.
        /// </summary>
        private void InitializeModernForm()
        {
            // 基础窗体设置
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            DoubleBuffered = true;
            
            // 启用高质量渲染
            SetStyle(ControlStyles.UserPaint |
                    ControlStyles.AllPaintingInWmPaint |
                    ControlStyles.DoubleBuffer |
                    ControlStyles.Selectable |
                    ControlStyles.SupportsTransparentBackColor, true);
            
            // 事件绑定
            Resize += OnFormResize;
            Load += OnFormLoad;
            
            // 添加拖拽功能
            AddDragFunctionality();
        }
        
        /// <summary>
        /// Rebuilding on Load makes the clip match the size the form has when it is shown; the
        /// Resize handler keeps it in step afterwards.
        /// </summary>
        private void OnFormLoad(object sender, EventArgs e)
        {
            UpdateFormRegion();
        }
        
        private void OnFormResize(object sender, EventArgs e)
        {
            UpdateFormRegion();
        }
        
        /// <summary>
        /// 更新窗体区域（圆角）
        /// </summary>
        private void UpdateFormRegion()
        {
            // A radius of 0 clears the clip, leaving the full rectangular window.
            if (cornerRadius <= 0)
            {
                Region = null;
                return;
            }
            
            // Example: a 400x300 form with offset 5 and radius 15 gets the body 0,0,395,295 united
            // with the shadow 5,5,395,295. Together they span the full 400x300 except the rounded
            // outer corners.
            var bounds = new Rectangle(0, 0, Width, Height);
            
            // 如果有阴影，调整区域以考虑阴影偏移
            if (dropShadow && shadowOffset > 0)
            {
                // The region is the body joined with the shadow shape shifted by shadowOffset,
                // so the right and bottom strips where the shadow is painted stay visible.
                bounds = new Rectangle(0, 0, Width - shadowOffset, Height - shadowOffset);
            }
            
            using var path = CreateRoundPath(bounds, cornerRadius);
            var region = new Region(path);
            if (dropShadow && shadowOffset > 0)
            {
                using var shadowPath = CreateRoundPath(new Rectangle(shadowOffset, shadowOffset,
                    Width - shadowOffset, Height - shadowOffset), cornerRadius);
                region.Union(shadowPath);
            }
            // The region built here stays the window's clip until the next rebuild.
            Region = region;
        }
        
        /// <summary>
        /// 创建圆角路径
        /// </summary>
        private GraphicsPath CreateRoundPath(Rectangle rect, int radius)
        {
            var path = new GraphicsPath();
            // When the diameter exceeds either side, the whole rectangle becomes an ellipse:
            // radius 200 on 395x295 gives diameter 400, which is more than 395. Otherwise, radius
            // 15 on 395x295 puts the 30x30 corner boxes at 0,0, 365,0, 365,265 and 0,265, joined
            // by straight edges.
            int diameter = radius * 2;
            
            if (diameter > rect.Width || diameter > rect.Height)
            {
                // 半径过大时使用椭圆
                path.AddEllipse(rect);
            }
            else
            {
                // 添加四个圆角弧线
                path.AddArc(rect.X, rect.Y, diameter, diameter, 180, 90); // 左上
                path.AddArc(rect.Right - diameter, rect.Y, diameter, diameter, 270, 90); // 右上
                path.AddArc(rect.Right - diameter, rect.Bottom - diameter, diameter, diameter, 0, 90); // 右下
                path.AddArc(rect.X, rect.Bottom - diameter, diameter, diameter, 90, 90); // 左下
                path.CloseFigure();
            }
            
            return path;
        }
        
        /// <summary>
        /// The shadow is drawn first so the body, filled over paintBounds, covers all of it except
        /// the right and bottom strips. base.OnPaint runs last, so Paint handlers draw on top of
        /// the frame.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            var graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            
            // 计算绘制区域
            var paintBounds = new Rectangle(0, 0, Width, Height);
            if (dropShadow && shadowOffset > 0)
            {
                // 绘制阴影
                DrawShadow(graphics);
                // 调整主体区域
                paintBounds = new Rectangle(0, 0, Width - shadowOffset, Height - shadowOffset);
            }
            
            // 绘制背景
            DrawBackground(graphics, paintBounds);
            
            // 绘制边框
            if (borderWidth > 0)
            {
                DrawBorder(graphics, paintBounds);
            }
            
            base.OnPaint(e);
        }
        /// <summary>
        /// 绘制阴影效果
        /// </summary>
        private void DrawShadow(Graphics graphics)
        {
            // The PathGradientBrush keeps shadowColor over the inner 80% of the shape and fades to
            // transparent toward its outline. The strips left visible beside the body therefore
            // fall in the fading band.
            var shadowBounds = new Rectangle(shadowOffset, shadowOffset, 
                Width - shadowOffset, Height - shadowOffset);
            
            using var path = CreateRoundPath(shadowBounds, cornerRadius);
            using var brush = new PathGradientBrush(path);
            brush.CenterColor = shadowColor;
            brush.SurroundColors = new[] { Color.Transparent };
            
            // 创建阴影渐变效果
            brush.FocusScales = new PointF(0.8f, 0.8f);
            
            graphics.FillPath(brush, path);
        }
        
        /// <summary>
        /// 绘制背景
        /// </summary>
        private void DrawBackground(Graphics graphics, Rectangle bounds)
        {
            // The gradient goes vertically from gradientStartColor at the top of bounds to
            // gradientEndColor at the bottom; without it, the form's BackColor fills the same
            // rounded path.
            using var path = CreateRoundPath(bounds, cornerRadius);
            
            if (gradientBackground)
            {
                using var brush = new LinearGradientBrush(bounds, 
                    gradientStartColor, gradientEndColor, LinearGradientMode.Vertical);
                graphics.FillPath(brush, path);
            }
            else
            {
                using var brush = new SolidBrush(BackColor);
                graphics.FillPath(brush, path);
            }
        }
        
        /// <summary>
        /// 绘制边框
        /// </summary>
        private void DrawBorder(Graphics graphics, Rectangle bounds)
        {
            // 调整边框绘制区域，确保边框在圆角内部显示
            var borderBounds = new Rectangle(
                bounds.X + borderWidth / 2,
                bounds.Y + borderWidth / 2, 
                bounds.Width - borderWidth,
                bounds.Height - borderWidth);
            
            // Example: width 2 on 0,0,395,295 gives 1,1,393,293. The 2 px stroke centered on that
            // path then covers 0 to 2 at the left and 393 to 395 at the right, inside the body.
            using var path = CreateRoundPath(borderBounds, cornerRadius);
            using var pen = new Pen(borderColor, borderWidth);
            graphics.DrawPath(pen, path);
        }
        
        /// <summary>
        /// 添加拖拽功能
        /// </summary>
        private void AddDragFunctionality()
        {
            // These handle the form's own mouse events, so a drag starts only on the form surface
            // and not on child controls, which receive their own mouse events.
            MouseDown += OnMouseDown;
            MouseMove += OnMouseMove;
            MouseUp += OnMouseUp;
        }
        
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isDragging = true;
                dragStartPoint = e.Location;
            }
        }
        /// <summary>
        /// Moving the form keeps the cursor at the same client point, so e minus dragStartPoint is
        /// the displacement since the last move. Pressing at 10,10 and moving to 14,12 shifts the
        /// form by 4,2.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (isDragging)
            {
                var newLocation = new Point(
                    Location.X + e.X - dragStartPoint.X,
                    Location.Y + e.Y - dragStartPoint.Y);
                Location = newLocation;
            }
        }
        
        /// <summary>
        /// A release of any button ends the drag, not only the left one.
        /// </summary>
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            isDragging = false;
        }
    }
}
