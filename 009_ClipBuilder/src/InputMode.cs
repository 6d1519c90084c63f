/*
 * Enumerates four content source kinds, valued 0 through 3 by default.
 */
namespace ClipBuilder
{
    /// <summary>Content source type</summary>
    internal enum InputMode
    {
        Shm,
        Input,
        Image,
        Hwnd,
    }
}
