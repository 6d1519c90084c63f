namespace WallpaperRender.Models;

/// <summary>
/// Mouse and keyboard input as the message windows and hooks report it.
/// </summary>
public class RawInputMsgModel
{
    public enum RawInputMouseBtn
    {
        left,
        right,
        middle
    }

    public enum RawInputMouseType
    {
        move,
        up,
        down
    }

    /// <summary>Cursor position in screen coordinates, with the button and what it did.</summary>
    public class MouseRawArgs : EventArgs
    {
        public MouseRawArgs(long x, long y, RawInputMouseBtn button, RawInputMouseType type)
        {
            X = x;
            Y = y;
            Button = button;
            Type = type;
        }

        public long X { get; }
        public long Y { get; }
        public RawInputMouseBtn Button { get; }
        public RawInputMouseType Type { get; }
    }

    /// <summary>A keyboard window message (WM_KEYDOWN, WM_KEYUP, WM_CHAR...) to forward.</summary>
    public class KeyboardArgs : EventArgs
    {
        public KeyboardArgs(uint message, nint wParam, nint lParam)
        {
            Message = message;
            WParam = wParam;
            LParam = lParam;
        }

        public uint Message { get; }
        public nint WParam { get; }
        public nint LParam { get; }
    }
}
