/*
 * Paints a label as a rounded rectangle in OnPaint. It fills with BackgroundColor, strokes the
 * outline with a ForeColor pen, and then draws the text inside Padding. CreateRoundPath builds the
 * outline from four corner arcs, and ToTextFormat turns the label's TextAlign into TextRenderer
 * flags.
 */
using System.Drawing.Drawing2D;

namespace JalvoRo
{
    /// <summary>
    /// A label drawn on a rounded rectangle of BackgroundColor. The control itself is transparent,
    /// so the parent shows at the cut corners; BorderWidth above 0 outlines the shape in ForeColor.
    /// </summary>
    public class RoundedLabel : Label
    {
        public int BorderRadius { get; set; } = 8;

        public Color BackgroundColor { get; set; } = Color.Transparent;

        public int BorderWidth { get; set; } = 1;

        public RoundedLabel()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.UserPaint |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Width-1 and Height-1 keep the right and bottom edges of the stroke inside the client
            // area.
            Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
            using (GraphicsPath path = CreateRoundPath(rect, BorderRadius))
            {
                // A fully transparent BackgroundColor skips the fill, so only the border and text
                // are drawn.
                if (BackgroundColor.A > 0)
                {
                    using (SolidBrush brush = new SolidBrush(BackgroundColor))
                    {
                        g.FillPath(brush, path);
                    }
                }
                if (BorderWidth > 0)
                {
                    // The pen is centred on the path, so a BorderWidth above 1 draws half of its
                    // width outside rect, and the control edges clip that part.
                    using (Pen pen = new Pen(ForeColor, BorderWidth))
                    {
                        g.DrawPath(pen, path);
                    }
                }
            }

            // Text is laid out inside Padding. With a padding larger than the control, the width
            // or height becomes zero or negative.
            Rectangle textRect = new Rectangle(Padding.Left, Padding.Top,
                Width - Padding.Horizontal, Height - Padding.Vertical);
            TextRenderer.DrawText(g, Text, Font, textRect, ForeColor, ToTextFormat(TextAlign));
        }

        private static TextFormatFlags ToTextFormat(ContentAlignment align)
        {
            // Text stays on one line and is cut with an ellipsis when it does not fit.
            TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis;
            // Left alignments add no flag, because left is the default placement for TextRenderer.
            switch (align)
            {
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    flags |= TextFormatFlags.HorizontalCenter;
                    break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    flags |= TextFormatFlags.Right;
                    break;
            }
            // Top alignments add no flag, because top is the default placement for TextRenderer.
            switch (align)
            {
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    flags |= TextFormatFlags.VerticalCenter;
                    break;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    flags |= TextFormatFlags.Bottom;
                    break;
            }
            return flags;
        }

        private static GraphicsPath CreateRoundPath(Rectangle rect, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            // The diameter is capped at the shorter side. Example: radius 8 on a label 11 high
            // gives rect height 10 and diameter 10, so the ends become full half-circles.
            int diameter = Math.Min(radius * 2, Math.Min(rect.Width, rect.Height));
            // A radius of 0 or less, or an empty rect, draws a plain rectangle.
            if (diameter <= 0)
            {
                path.AddRectangle(rect);
                return path;
            }

            Rectangle arc = new Rectangle(rect.Location, new Size(diameter, diameter));
            // The arcs are added clockwise from the top-left corner. The path joins each arc to
            // the next with a straight edge.
            path.AddArc(arc, 180, 90);
            arc.X = rect.Right - diameter;
            path.AddArc(arc, 270, 90);
            arc.Y = rect.Bottom - diameter;
            path.AddArc(arc, 0, 90);
            arc.X = rect.Left;
            path.AddArc(arc, 90, 90);
            // Closes the shape by adding the left edge from the bottom-left arc back to the
            // top-left arc.
            path.CloseFigure();
            return path;
        }
    }
}
