/*
 * Works out which image to show from the enabled, pressed and hovered flags, and animates changes
 * between them. Each mouse or enabled event goes through ChangeState. ChangeState notes the image
 * before the flag change, starts a cross-fade if the image differs, and starts the shared timer
 * when the fade or scale is not yet done. Each tick moves _fadeProgress toward 1 and _scale toward
 * TargetScale, and stops the timer once both arrive. OnPaint draws the image or images in a
 * rectangle scaled about the control's centre.
 */
using System.Drawing.Imaging;

namespace JalvoRo
{
    /// <summary>
    /// An image button on a transparent background: it shows NormalImage, HoverImage while the
    /// pointer is over it, PressedImage while the left button is down and DisabledImage while
    /// disabled (a missing image falls back to NormalImage). EnableScaleAnimation grows the image
    /// on hover and shrinks it while pressed; EnableFadeAnimation blends from the previous image
    /// to the new one. Both run on a 16 ms timer and take about 150 ms.
    /// </summary>
    public class AnimatedTransparentImageButton : Control
    {
        private const int AnimationInterval = 16;
        private const float AnimationDuration = 150f;

        public System.Drawing.Image NormalImage { get; set; }
        public System.Drawing.Image HoverImage { get; set; }
        public System.Drawing.Image PressedImage { get; set; }
        public System.Drawing.Image DisabledImage { get; set; }
        public bool EnableScaleAnimation { get; set; } = true;
        public bool EnableFadeAnimation { get; set; } = true;

        private bool _hovered;
        private bool _pressed;
        private System.Drawing.Image _previousImage;
        /// <summary>
        /// 1 means no fade is running. 0 means the fade has just started from _previousImage.
        /// </summary>
        private float _fadeProgress = 1f;
        /// <summary>
        /// Size factor applied in OnPaint. It moves toward TargetScale one tick at a time rather
        /// than jumping.
        /// </summary>
        private float _scale = 1f;
        private readonly System.Windows.Forms.Timer _animationTimer;

        public AnimatedTransparentImageButton()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.UserPaint |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            _animationTimer = new System.Windows.Forms.Timer { Interval = AnimationInterval };
            _animationTimer.Tick += AnimationTimer_Tick;
        }

        private System.Drawing.Image CurrentImage
        {
            get
            {
                System.Drawing.Image image;
                if (!Enabled) image = DisabledImage;
                else if (_pressed) image = PressedImage;
                else if (_hovered) image = HoverImage;
                else image = NormalImage;
                // A state image left unset falls back to NormalImage. If NormalImage is unset too,
                // the result is null and DrawImage skips it.
                return image ?? NormalImage;
            }
        }

        /// <summary>
        /// Pressed wins over hovered: 0.9 while pressed, 1.1 while only hovered, otherwise 1.
        /// Turning scaling off makes the target 1, and the timer then brings _scale back to it.
        /// </summary>
        private float TargetScale => !EnableScaleAnimation ? 1f : _pressed ? 0.9f : _hovered ? 1.1f : 1f;

        /// <summary>
        /// The image is compared by reference before and after the flag change. Only a real change
        /// of image starts a fade, and a fade already running is restarted from 0 with the latest
        /// image as its source.
        /// </summary>
        private void ChangeState(Action change)
        {
            System.Drawing.Image before = CurrentImage;
            change();
            if (EnableFadeAnimation && before != CurrentImage)
            {
                _previousImage = before;
                _fadeProgress = 0f;
            }
            // Calling Start on a timer that is already running keeps it going, so repeated events
            // do not stack timers.
            if (_fadeProgress < 1f || _scale != TargetScale)
            {
                _animationTimer.Start();
            }
            Invalidate();
        }

        private void AnimationTimer_Tick(object sender, EventArgs e)
        {
            // 16/150 ≈ 0.1067 per tick. The fade reaches 1 on the 10th tick (about 160 ms), and
            // Math.Min clamps the last step.
            float step = AnimationInterval / AnimationDuration;
            _fadeProgress = Math.Min(1f, _fadeProgress + step);

            float target = TargetScale;
            // Scale moves about 0.0107 per tick. Going from 1 to 1.1 takes 10 ticks, and from 1.1
            // to 0.9 takes 19. Clamping to target makes _scale exactly equal to it, so the
            // equality test below can end the animation.
            float scaleStep = step * 0.1f;
            _scale = _scale < target ? Math.Min(target, _scale + scaleStep) : Math.Max(target, _scale - scaleStep);

            if (_fadeProgress >= 1f && _scale == target)
            {
                _previousImage = null;
                _animationTimer.Stop();
            }
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            ChangeState(() => _hovered = true);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving also clears pressed, so a drag off the button stops showing the pressed
            // look.
            ChangeState(() => { _hovered = false; _pressed = false; });
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                ChangeState(() => _pressed = true);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Any button's release clears pressed, even though only the left button sets it.
            ChangeState(() => _pressed = false);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            // Enabled has already changed when this runs, so the before and after images match and
            // no fade starts. The call mainly repaints.
            ChangeState(() => { });
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Example: on a 100x40 control at scale 1.1, rect is (-5,-2,110,44), so the hover
            // image spills past the edges and is clipped. At 0.9, rect is (5,2,90,36).
            int width = (int)(Width * _scale);
            int height = (int)(Height * _scale);
            Rectangle rect = new Rectangle((Width - width) / 2, (Height - height) / 2, width, height);

            if (_previousImage != null && _fadeProgress < 1f)
            {
                // Cross-fade: the old image fades out while the new one fades in, with opacities
                // that always add up to 1.
                DrawImage(e.Graphics, _previousImage, rect, 1f - _fadeProgress);
                DrawImage(e.Graphics, CurrentImage, rect, _fadeProgress);
            }
            else
            {
                DrawImage(e.Graphics, CurrentImage, rect, 1f);
            }
        }

        private static void DrawImage(Graphics g, System.Drawing.Image image, Rectangle rect, float opacity)
        {
            if (image == null)
            {
                return;
            }
            if (opacity >= 1f)
            {
                g.DrawImage(image, rect);
                return;
            }
            using (ImageAttributes attributes = new ImageAttributes())
            {
                // A new ColorMatrix starts as the identity, so setting Matrix33 scales only the
                // alpha channel by opacity.
                attributes.SetColorMatrix(new ColorMatrix { Matrix33 = opacity });
                g.DrawImage(image, rect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the timer is owned here. The four images are left to whoever assigned them.
                _animationTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
