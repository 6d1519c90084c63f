/*
 * Presets CustomButton colors from one of five named palettes. Both the constructor and the Style
 * setter run ApplyStyle, which overwrites the normal back and fore colors and the hover and
 * pressed back colors; the setter then repaints.
 */
using System.Drawing;
using System.Windows.Forms;

namespace JalvoRo
{
    /// <summary>
    /// 现代风格按钮控件，提供预设样式
    /// </summary>
    public class ModernButton : CustomButton
    {
        /// <summary>
        /// Defaults to Primary, so a new button gets the Primary palette from the constructor.
        /// </summary>
        private ButtonStyle _style = ButtonStyle.Primary;

        [System.ComponentModel.Category("外观")]
        public ButtonStyle Style
        {
            get => _style;
            // Setting Style replaces any earlier values of those four colors, so custom values for
            // them last only if they are set after Style.
            set
            {
                _style = value;
                ApplyStyle();
                Invalidate();
            }
        }

        public ModernButton()
        {
            ApplyStyle();
        }

        /// <summary>
        /// Border colors, the hover and pressed fore colors and all disabled colors are left
        /// untouched and keep their current values; by default that gives black text on hover and
        /// press.
        /// </summary>
        private void ApplyStyle()
        {
            switch (_style)
            {
                case ButtonStyle.Primary:
                    NormalBackColor = Color.FromArgb(0, 123, 255);
                    NormalForeColor = Color.White;
                    HoverBackColor = Color.FromArgb(0, 105, 217);
                    PressedBackColor = Color.FromArgb(0, 86, 179);
                    break;

                case ButtonStyle.Secondary:
                    NormalBackColor = Color.FromArgb(108, 117, 125);
                    NormalForeColor = Color.White;
                    HoverBackColor = Color.FromArgb(90, 98, 104);
                    PressedBackColor = Color.FromArgb(73, 80, 87);
                    break;

                case ButtonStyle.Success:
                    NormalBackColor = Color.FromArgb(40, 167, 69);
                    NormalForeColor = Color.White;
                    HoverBackColor = Color.FromArgb(34, 142, 58);
                    PressedBackColor = Color.FromArgb(28, 117, 48);
                    break;

                case ButtonStyle.Warning:
                    NormalBackColor = Color.FromArgb(255, 193, 7);
                    NormalForeColor = Color.FromArgb(33, 37, 41);
                    HoverBackColor = Color.FromArgb(217, 164, 6);
                    PressedBackColor = Color.FromArgb(180, 136, 5);
                    break;

                case ButtonStyle.Danger:
                    NormalBackColor = Color.FromArgb(220, 53, 69);
                    NormalForeColor = Color.White;
                    HoverBackColor = Color.FromArgb(187, 45, 59);
                    PressedBackColor = Color.FromArgb(154, 37, 48);
                    break;
            }
        }

        /// <summary>
        /// Nested type, so outside code names it ModernButton.ButtonStyle; each member has a case
        /// in ApplyStyle.
        /// </summary>
        public enum ButtonStyle
        {
            Primary,
            Secondary,
            Success,
            Warning,
            Danger
        }
    }
}
