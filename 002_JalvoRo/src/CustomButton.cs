/*
 * Draws a button-like control entirely by hand. Each paint fills a rounded path with the colors of
 * the current visual state, optionally as a gradient over an offset shadow, then centers the text
 * inside padded bounds. Mouse and enable events call SetState, which either switches state at once
 * or starts a 16 ms timer. Each tick advances _animationProgress and repaints, and
 * GetCurrentStateColors blends from _currentState toward _targetState by that fraction; the tick
 * that reaches 1 commits the target. StateColors carries one resolved set of colors from that
 * lookup to the draw methods.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace JalvoRo
{
    /// <summary>
    /// 自定义按钮控件，支持完整的外观定制
    /// 相比原生WinForms按钮，提供更灵活的样式控制和悬停效果
    /// </summary>
    public class CustomButton : Control
    {
        #region 外观属性

        /// <summary>
        /// Passed straight to CreateRoundedRectangle for the body, shadow and border; 0 or less
        /// gives square corners.
        /// </summary>
        [Category("外观")]
        public int BorderRadius { get; set; } = 4;

        /// <summary>
        /// Pen width for the border drawn over the body; at 0 or less DrawButton skips the border.
        /// </summary>
        [Category("外观")]
        public int BorderWidth { get; set; } = 1;

        [Category("外观")]
        public float ButtonOpacity { get; set; } = 1.0f;

        /// <summary>
        /// Inset of the text area inside the button body. With the defaults the text area loses 24
        /// px of width and 12 px of height; see GetContentRectangle for the extra 1 px shift.
        /// </summary>
        [Category("外观")]
        public Padding ContentPadding { get; set; } = new Padding(12, 5, 12, 7);

        #endregion

        #region 颜色定义

        // 正常状态颜色
        [Category("样式-正常")]
        public Color NormalBackColor { get; set; } = Color.White;

        /// <summary>
        /// Each of the four state color groups is read twice by GetCurrentStateColors: once when
        /// that state is current and once when it is the animation target.
        /// </summary>
        [Category("样式-正常")]
        public Color NormalForeColor { get; set; } = Color.Black;

        [Category("样式-正常")]
        public Color NormalBorderColor { get; set; } = Color.Gray;

        // 悬停状态颜色
        [Category("样式-悬停")]
        public Color HoverBackColor { get; set; } = Color.FromArgb(240, 240, 240);

        [Category("样式-悬停")]
        public Color HoverForeColor { get; set; } = Color.Black;

        [Category("样式-悬停")]
        public Color HoverBorderColor { get; set; } = Color.FromArgb(100, 100, 100);

        // 按下状态颜色
        [Category("样式-按下")]
        public Color PressedBackColor { get; set; } = Color.FromArgb(220, 220, 220);

        [Category("样式-按下")]
        public Color PressedForeColor { get; set; } = Color.Black;

        [Category("样式-按下")]
        public Color PressedBorderColor { get; set; } = Color.FromArgb(80, 80, 80);

        // 禁用状态颜色
        [Category("样式-禁用")]
        public Color DisabledBackColor { get; set; } = Color.FromArgb(245, 245, 245);

        [Category("样式-禁用")]
        public Color DisabledForeColor { get; set; } = Color.FromArgb(160, 160, 160);

        [Category("样式-禁用")]
        public Color DisabledBorderColor { get; set; } = Color.FromArgb(200, 200, 200);

        #endregion

        #region 渐变和特效

        [Category("高级")]
        public bool UseGradient { get; set; } = false;

        [Category("高级")]
        public Color GradientStartColor { get; set; } = Color.White;

        /// <summary>
        /// Used only as the gradient end for the Normal state; the other states derive their end
        /// color by darkening their own back color.
        /// </summary>
        [Category("高级")]
        public Color GradientEndColor { get; set; } = Color.FromArgb(240, 240, 240);

        [Category("高级")]
        public LinearGradientMode GradientDirection { get; set; } = LinearGradientMode.Vertical;

        /// <summary>
        /// Besides drawing the shadow, this flag shrinks the button body and text area by
        /// ShadowOffset. That shrink still applies while the control is disabled, even though
        /// OnPaint then skips the shadow itself.
        /// </summary>
        [Category("高级")]
        public bool ShowShadow { get; set; } = false;

        [Category("高级")]
        public Color ShadowColor { get; set; } = Color.FromArgb(50, 0, 0, 0);

        /// <summary>
        /// The shadow is the body shape moved down and right by this size, and the same amounts are
        /// cut from the right and bottom of the body.
        /// </summary>
        [Category("高级")]
        public Size ShadowOffset { get; set; } = new Size(2, 2);

        [Category("高级")]
        public int ShadowBlur { get; set; } = 4;

        #endregion

        #region 动画属性

        [Category("动画")]
        public bool EnableAnimation { get; set; } = true;

        /// <summary>
        /// Milliseconds per transition, turned into a per-tick step of 16 / AnimationDuration. With
        /// 150, each tick adds about 0.107: nine ticks reach 0.96, and the tenth passes 1 and ends
        /// the transition.
        /// </summary>
        [Category("动画")]
        public int AnimationDuration { get; set; } = 150;

        #endregion

        #region 私有字段

        /// <summary>
        /// The state whose colors are drawn at full strength; during a transition it still holds
        /// the state being left.
        /// </summary>
        private ButtonState _currentState = ButtonState.Normal;
        private bool _isPressed = false;
        /// <summary>
        /// Decides whether releasing the mouse returns to Hover or to Normal.
        /// </summary>
        private bool _isHovered = false;
        /// <summary>
        /// Created in InitializeComponent, started by SetState and stopped only by its own tick
        /// handler once the progress reaches 1.
        /// </summary>
        private Timer _animationTimer;
        /// <summary>
        /// Fraction from 0 to 1 of the running transition; at 1 no blending is drawn.
        /// </summary>
        private float _animationProgress = 1.0f;
        /// <summary>
        /// Differs from _currentState only while a transition is running.
        /// </summary>
        private ButtonState _targetState = ButtonState.Normal;

        #endregion

        #region 构造函数

        public CustomButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// UserPaint with AllPaintingInWmPaint hands all drawing to OnPaint, and double buffering
        /// avoids flicker from the repaint on every animation tick. SupportsTransparentBackColor
        /// lets the Transparent BackColor below be accepted, so the parent shows through outside
        /// the rounded path.
        /// </summary>
        private void InitializeComponent()
        {
            // 设置控件样式
            SetStyle(ControlStyles.AllPaintingInWmPaint |
                    ControlStyles.UserPaint |
                    ControlStyles.DoubleBuffer |
                    ControlStyles.Selectable |
                    ControlStyles.SupportsTransparentBackColor, true);

            // 初始化动画计时器
            _animationTimer = new Timer { Interval = 16 }; // 约60fps
            _animationTimer.Tick += AnimationTimer_Tick;

            // 透明背景
            BackColor = Color.Transparent;
        }

        #endregion

        #region 事件处理

        /// <summary>
        /// Hover is entered only while enabled, so a disabled button keeps its Disabled look under
        /// the pointer.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            if (Enabled)
            {
                _isHovered = true;
                SetState(ButtonState.Hover);
            }
        }

        /// <summary>
        /// Both flags are cleared even while disabled, so the control has no leftover hover or
        /// press when it is enabled again. Leaving while pressed drops straight back to Normal.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _isHovered = false;
            _isPressed = false;
            if (Enabled)
            {
                SetState(ButtonState.Normal);
            }
        }

        /// <summary>
        /// Only the left button presses the control, and a press also moves keyboard focus to it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (Enabled && e.Button == MouseButtons.Left)
            {
                _isPressed = true;
                SetState(ButtonState.Pressed);
                Focus();
            }
        }

        /// <summary>
        /// A release of any button ends the press; whether the pointer is still over the control
        /// picks Hover or Normal.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (Enabled)
            {
                _isPressed = false;
                SetState(_isHovered ? ButtonState.Hover : ButtonState.Normal);
            }
        }

        /// <summary>
        /// Enabling targets Normal even when the pointer is over the control; Hover returns only
        /// with the next mouse enter.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            SetState(Enabled ? ButtonState.Normal : ButtonState.Disabled);
        }

        #endregion

        #region 状态管理和动画

        /// <summary>
        /// With animation off, a repeat of the current state is ignored and any other state is
        /// committed at once with progress 1. With animation on and a different state, progress
        /// restarts at 0 and the timer runs, blending from _currentState.
        /// </summary>
        private void SetState(ButtonState newState)
        {
            if (_currentState == newState && !EnableAnimation)
                return;

            _targetState = newState;
            
            // Example: halfway from Normal to Hover, a press sets the target to Pressed and
            // progress to 0, so the blend starts over from Normal. A leave at that point asks for
            // Normal, which equals _currentState, so the else branch snaps back with no blend, and
            // the still-running timer re-commits Normal on its next tick.
            if (EnableAnimation && _currentState != newState)
            {
                _animationProgress = 0.0f;
                _animationTimer.Start();
            }
            else
            {
                _currentState = newState;
                _animationProgress = 1.0f;
            }
            
            Invalidate();
        }

        /// <summary>
        /// Advances by a fixed 16 ms per tick to match the timer interval rather than by measured
        /// elapsed time. An AnimationDuration of 0 makes the float division give positive infinity,
        /// so the first tick finishes the transition.
        /// </summary>
        private void AnimationTimer_Tick(object sender, EventArgs e)
        {
            _animationProgress += 16.0f / AnimationDuration;
            if (_animationProgress >= 1.0f)
            {
                _animationProgress = 1.0f;
                // Committing the target here is what ends the blend, because GetCurrentStateColors
                // interpolates only while the two states differ.
                _currentState = _targetState;
                _animationTimer.Stop();
            }
            Invalidate();
        }

        #endregion

        #region 绘制方法

        /// <summary>
        /// Drawing order matters: the shadow goes first so the body covers all of it except the
        /// offset strip, and the text goes last, on top of the body.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            // 绘制阴影
            if (ShowShadow && Enabled)
            {
                DrawShadow(g);
            }

            // 绘制按钮背景
            DrawButton(g);

            // 绘制文本
            DrawText(g);
        }

        /// <summary>
        /// The shadow has the same size as the button body, shifted by ShadowOffset. With offset
        /// 2,2 on a 100x30 control, the body is 0,0,98,28 and the shadow 2,2,98,28, so only the
        /// strip right of and below the body stays visible.
        /// </summary>
        private void DrawShadow(Graphics g)
        {
            // 简化的阴影实现
            var shadowRect = new Rectangle(ShadowOffset.Width, ShadowOffset.Height, 
                Width - ShadowOffset.Width, Height - ShadowOffset.Height);
            
            using (GraphicsPath shadowPath = CreateRoundedRectangle(shadowRect, BorderRadius))
            {
                using (SolidBrush shadowBrush = new SolidBrush(ShadowColor))
                {
                    g.FillPath(shadowBrush, shadowPath);
                }
            }
        }

        /// <summary>
        /// Width and height shrink by the shadow offset whenever ShowShadow is set, matching the
        /// rectangles used by DrawShadow and GetContentRectangle.
        /// </summary>
        private void DrawButton(Graphics g)
        {
            Rectangle buttonRect = new Rectangle(0, 0, Width - (ShowShadow ? ShadowOffset.Width : 0), 
                Height - (ShowShadow ? ShadowOffset.Height : 0));

            using (GraphicsPath buttonPath = CreateRoundedRectangle(buttonRect, BorderRadius))
            {
                StateColors colors = GetCurrentStateColors();

                // The gradient runs across buttonRect in GradientDirection, from the state's back
                // color to its GradientEnd.
                if (UseGradient)
                {
                    using (LinearGradientBrush gradientBrush = new LinearGradientBrush(
                        buttonRect, colors.BackColor, colors.GradientEnd, GradientDirection))
                    {
                        g.FillPath(gradientBrush, buttonPath);
                    }
                }
                else
                {
                    using (SolidBrush backBrush = new SolidBrush(colors.BackColor))
                    {
                        g.FillPath(backBrush, buttonPath);
                    }
                }

                // 绘制边框
                if (BorderWidth > 0)
                {
                    // The pen is centered on the path, so half of the border width lies outside
                    // buttonRect.
                    using (Pen borderPen = new Pen(colors.BorderColor, BorderWidth))
                    {
                        g.DrawPath(borderPen, buttonPath);
                    }
                }
            }
        }

        /// <summary>
        /// Null or empty text draws nothing. Otherwise the state colors are resolved again, which
        /// gives the same blended fore color the body used, and the text is centered in
        /// GetContentRectangle with an ellipsis when it does not fit.
        /// </summary>
        private void DrawText(Graphics g)
        {
            if (string.IsNullOrEmpty(Text))
                return;

            var colors = GetCurrentStateColors();
            var contentRect = GetContentRectangle();
            
            using (SolidBrush textBrush = new SolidBrush(colors.ForeColor))
            {
                StringFormat stringFormat = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center,
                    Trimming = StringTrimming.EllipsisCharacter
                };

                g.DrawString(Text, Font, textBrush, contentRect, stringFormat);
            }
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// With the default padding 12,5,12,7 on a 100x30 control without a shadow, this returns
        /// 12,6,76,18. The extra 1 px moves the box down, so the text sits one pixel lower than the
        /// padding alone would place it.
        /// </summary>
        private Rectangle GetContentRectangle()
        {
            Rectangle rect = ClientRectangle;
            
            // 考虑阴影偏移
            if (ShowShadow)
            {
                rect.Width -= ShadowOffset.Width;
                rect.Height -= ShadowOffset.Height;
            }
            
            // 应用内容内边距
            return new Rectangle(
                rect.X + ContentPadding.Left,
                rect.Y + ContentPadding.Top + 1,
                rect.Width - ContentPadding.Horizontal,
                rect.Height - ContentPadding.Vertical);
        }

        /// <summary>
        /// Builds the colors for _currentState and then, only while a transition runs, blends the
        /// back, fore and border colors toward _targetState by _animationProgress. GradientEnd
        /// comes from the current state and is not blended, so a gradient's end color switches only
        /// when the target is committed.
        /// </summary>
        private StateColors GetCurrentStateColors()
        {
            StateColors current;
            StateColors target = null;
            
            // 获取当前状态的颜色
            switch (_currentState)
            {
                case ButtonState.Hover:
                    // The gradient end darkens each RGB channel by 20, floored at 0, and comes out
                    // opaque because the three-argument FromArgb is used: 240,240,240 gives
                    // 220,220,220.
                    current = new StateColors
                    {
                        BackColor = HoverBackColor,
                        ForeColor = HoverForeColor,
                        BorderColor = HoverBorderColor,
                        GradientEnd = UseGradient ? Color.FromArgb(
                            Math.Max(0, HoverBackColor.R - 20),
                            Math.Max(0, HoverBackColor.G - 20),
                            Math.Max(0, HoverBackColor.B - 20)) : HoverBackColor
                    };
                    break;
                case ButtonState.Pressed:
                    // Pressed darkens by 30 per channel, so the default 220,220,220 gives
                    // 190,190,190.
                    current = new StateColors
                    {
                        BackColor = PressedBackColor,
                        ForeColor = PressedForeColor,
                        BorderColor = PressedBorderColor,
                        GradientEnd = UseGradient ? Color.FromArgb(
                            Math.Max(0, PressedBackColor.R - 30),
                            Math.Max(0, PressedBackColor.G - 30),
                            Math.Max(0, PressedBackColor.B - 30)) : PressedBackColor
                    };
                    break;
                case ButtonState.Disabled:
                    // Disabled darkens by only 10 per channel, so the default 245,245,245 gives
                    // 235,235,235.
                    current = new StateColors
                    {
                        BackColor = DisabledBackColor,
                        ForeColor = DisabledForeColor,
                        BorderColor = DisabledBorderColor,
                        GradientEnd = UseGradient ? Color.FromArgb(
                            Math.Max(0, DisabledBackColor.R - 10),
                            Math.Max(0, DisabledBackColor.G - 10),
                            Math.Max(0, DisabledBackColor.B - 10)) : DisabledBackColor
                    };
                    break;
                default: // Normal
                    // Normal takes GradientEndColor directly instead of a darkened back color.
                    current = new StateColors
                    {
                        BackColor = NormalBackColor,
                        ForeColor = NormalForeColor,
                        BorderColor = NormalBorderColor,
                        GradientEnd = UseGradient ? GradientEndColor : NormalBackColor
                    };
                    break;
            }
            
            // 如果正在动画，计算插值
            if (EnableAnimation && _animationProgress < 1.0f && _currentState != _targetState)
            {
                // Target sets leave GradientEnd unset because only the three blended colors are
                // read from them.
                switch (_targetState)
                {
                    case ButtonState.Hover:
                        target = new StateColors
                        {
                            BackColor = HoverBackColor,
                            ForeColor = HoverForeColor,
                            BorderColor = HoverBorderColor
                        };
                        break;
                    case ButtonState.Pressed:
                        target = new StateColors
                        {
                            BackColor = PressedBackColor,
                            ForeColor = PressedForeColor,
                            BorderColor = PressedBorderColor
                        };
                        break;
                    case ButtonState.Disabled:
                        target = new StateColors
                        {
                            BackColor = DisabledBackColor,
                            ForeColor = DisabledForeColor,
                            BorderColor = DisabledBorderColor
                        };
                        break;
                    default:
                        target = new StateColors
                        {
                            BackColor = NormalBackColor,
                            ForeColor = NormalForeColor,
                            BorderColor = NormalBorderColor
                        };
                        break;
                }
                
                // 插值计算
                current.BackColor = InterpolateColor(current.BackColor, target.BackColor, _animationProgress);
                current.ForeColor = InterpolateColor(current.ForeColor, target.ForeColor, _animationProgress);
                current.BorderColor = InterpolateColor(current.BorderColor, target.BorderColor, _animationProgress);
            }
            
            return current;
        }

        /// <summary>
        /// Clamps factor to the range 0 to 1 and moves each of A, R, G and B linearly, truncating
        /// toward zero. White to 240,240,240 at 0.5 gives 255 + (240 - 255) * 0.5 = 247.5, so 247
        /// per channel.
        /// </summary>
        private Color InterpolateColor(Color color1, Color color2, float factor)
        {
            factor = Math.Max(0, Math.Min(1, factor));
            return Color.FromArgb(
                (int)(color1.A + (color2.A - color1.A) * factor),
                (int)(color1.R + (color2.R - color1.R) * factor),
                (int)(color1.G + (color2.G - color1.G) * factor),
                (int)(color1.B + (color2.B - color1.B) * factor));
        }

        /// <summary>
        /// A radius of 0 or less yields the plain rectangle. Otherwise one diameter-sized box is
        /// moved from corner to corner (top-left, top-right, bottom-right, bottom-left), each
        /// adding a clockwise quarter arc. The joins between arcs and CloseFigure supply the
        /// straight edges. For 0,0,98,28 with radius 4, the boxes sit at 0,0, 90,0, 90,20 and 0,20.
        /// </summary>
        private GraphicsPath CreateRoundedRectangle(Rectangle rect, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            
            if (radius <= 0)
            {
                path.AddRectangle(rect);
                return path;
            }

            int diameter = radius * 2;
            Rectangle arc = new Rectangle(rect.Location, new Size(diameter, diameter));

            path.AddArc(arc, 180, 90); // 左上角
            arc.X = rect.Right - diameter;
            path.AddArc(arc, 270, 90); // 右上角
            arc.Y = rect.Bottom - diameter;
            path.AddArc(arc, 0, 90);   // 右下角
            arc.X = rect.Left;
            path.AddArc(arc, 90, 90);  // 左下角

            path.CloseFigure();
            return path;
        }

        #endregion

        /// <summary>
        /// The timer is released only on explicit disposal, before the base control is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _animationTimer?.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// One resolved set of colors handed from GetCurrentStateColors to the draw methods;
    /// GradientEnd is meaningful only on the set built for the current state.
    /// </summary>
    public class StateColors
    {
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Color BorderColor { get; set; }
        public Color GradientEnd { get; set; }
    }
}
