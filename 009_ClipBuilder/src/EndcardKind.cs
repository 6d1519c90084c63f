using FFmpeg.AutoGen;

namespace ClipBuilder
{
    // End-card kind: JSON or image
    internal enum EndcardKind
    {
        /// <summary>
        /// The closing card is built from a data file.
        /// </summary>
        Json,
        Image,
    }
}
