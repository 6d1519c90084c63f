/*
 * Holds game and wallpaper identifiers plus a preview flag. All are init-only, so they are fixed
 * once the object initializer finishes.
 */
namespace Common.UI.Events
{
    public class GameAccountBindTipsEvent
    {
        public string GameId { get; init; }
        public string GameName { get; init; }
        public string WallpaperId { get; init; }
        public bool IsPreview { get; init; }
    }
}
