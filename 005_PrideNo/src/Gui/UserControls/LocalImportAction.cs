/*
 * Local import kinds; None is zero, so it is the default value.
 */
namespace PrideNo.Gui.UserControls
{
    public enum LocalImportAction
    {
        None,
        ImageVideo,
        Html,
        Editor
    }
}
