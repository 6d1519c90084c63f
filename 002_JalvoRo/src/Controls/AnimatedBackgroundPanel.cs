/*
 * Draws a background image under the panel's children and, for a multi-frame image, keeps it
 * moving by hooking ImageAnimator. Setting BackgroundGif unhooks the old image first, then hooks
 * the new one if it can animate. The animator's frame callback only queues a repaint on the UI
 * thread. OnPaintBackground then advances to the current frame and draws it into a rectangle that
 * GetImageRectangle works out from BackgroundImageLayout. Disposal unhooks the animator.
 */
namespace JalvoRo
{
    /// <summary>
    /// A panel that draws BackgroundGif, laid out by BackgroundImageLayout, under its children.
    /// An animated GIF plays through its frames; a still image is simply drawn.
    /// </summary>
    public class AnimatedBackgroundPanel : Panel
    {
        private System.Drawing.Image _backgroundGif;
        private bool _animating;

        public System.Drawing.Image BackgroundGif
        {
            get => _backgroundGif;
            set
            {
                // Runs before the field is replaced, so StopAnimate gets the same image reference
                // that Animate was given.
                StopAnimation();
                _backgroundGif = value;
                // CanAnimate is true only for images with more than one time-based frame. A still
                // image stays with _animating false and is drawn as it is.
                if (_backgroundGif != null && ImageAnimator.CanAnimate(_backgroundGif))
                {
                    ImageAnimator.Animate(_backgroundGif, OnFrameChanged);
                    _animating = true;
                }
                Invalidate();
            }
        }

        public AnimatedBackgroundPanel()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.UserPaint |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// The animator calls this off the UI thread. The handle check lets frame ticks that arrive
        /// before creation or after disposal do nothing.
        /// </summary>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            // The animator calls from its own thread.
            if (IsHandleCreated && !IsDisposed)
            {
                // BeginInvoke needs a created handle, and it posts Invalidate to the UI thread
                // without waiting.
                BeginInvoke(new Action(Invalidate));
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (_backgroundGif == null)
            {
                return;
            }

            if (_animating)
            {
                // Without this call DrawImage would keep showing the frame that was selected the
                // last time.
                ImageAnimator.UpdateFrames(_backgroundGif);
            }
            e.Graphics.DrawImage(_backgroundGif, GetImageRectangle(_backgroundGif.Size));
        }

        private Rectangle GetImageRectangle(Size image)
        {
            Rectangle client = ClientRectangle;
            switch (BackgroundImageLayout)
            {
                case ImageLayout.None:
                    return new Rectangle(Point.Empty, image);
                case ImageLayout.Center:
                    // Example: a 200x100 client with a 100x50 image gives (50,25,100,50). A larger
                    // image gives negative offsets, so it is cropped equally on both sides.
                    return new Rectangle((client.Width - image.Width) / 2, (client.Height - image.Height) / 2, image.Width, image.Height);
                case ImageLayout.Zoom:
                    // The smaller ratio keeps the aspect ratio. Example: a 200x100 client with a
                    // 400x100 image gives a scale of min(0.5,1)=0.5, so the image is drawn at
                    // 200x50 at (0,25).
                    float scale = Math.Min((float)client.Width / image.Width, (float)client.Height / image.Height);
                    int width = (int)(image.Width * scale);
                    int height = (int)(image.Height * scale);
                    return new Rectangle((client.Width - width) / 2, (client.Height - height) / 2, width, height);
                // Stretch and Tile both land here, so the image is stretched once over the whole
                // client area.
                default:
                    return client;
            }
        }

        private void StopAnimation()
        {
            if (_animating)
            {
                ImageAnimator.StopAnimate(_backgroundGif, OnFrameChanged);
                _animating = false;
            }
        }

        /// <summary>
        /// Only the animator hook is released. The image stays with whoever assigned it and is not
        /// disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopAnimation();
            }
            base.Dispose(disposing);
        }
    }
}
