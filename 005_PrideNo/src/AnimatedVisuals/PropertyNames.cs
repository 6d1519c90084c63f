/*
 * Hands out each composition property name through a lazily filled cache of 23 slots. An accessor
 * returns its slot when it is set; otherwise it calls Load, which stores the accessor's own name
 * (taken with nameof) in that slot and returns it. Every accessor owns one fixed index from 0 to
 * 22.
 */
namespace AnimatedVisuals
{
    /// <summary>
    /// The hidden table of composition property names the animated visuals (AuthorLoading) name.
    /// The table's data is not in the repository: each accessor reads its cache slot and otherwise
    /// loads its entry, which, with no data present, is a placeholder made from the accessor's own
    /// name (distinct and stable).
    /// </summary>
    internal static class PropertyNames
    {
        /// <summary>
        /// One slot per accessor. A null slot means not yet loaded. A new accessor needs a larger
        /// array and an index no other accessor uses, or two names would overwrite each other.
        /// </summary>
        private static readonly string[] cell = new string[23];

        /// <summary>
        /// Stores key at index and returns it, so later calls find the slot filled. An index
        /// outside 0..22 makes the array write throw IndexOutOfRangeException.
        /// </summary>
        private static string Load(int index, string key)
        {
            string value = key;
            cell[index] = value;
            return value;
        }

        /// <summary>
        /// Example: the first call finds cell[0] null, so Load(0, "BackdropLayer") fills it. Every
        /// later call returns cell[0] without calling Load.
        /// </summary>
        public static string BackdropLayer() => cell[0] ?? Load(0, nameof(BackdropLayer));
        public static string Color() => cell[1] ?? Load(1, nameof(Color));
        public static string ColorExpression() => cell[2] ?? Load(2, nameof(ColorExpression));
        public static string Layer() => cell[3] ?? Load(3, nameof(Layer));
        public static string MaskColorExpression() => cell[4] ?? Load(4, nameof(MaskColorExpression));
        public static string Offset() => cell[5] ?? Load(5, nameof(Offset));
        public static string Opacity() => cell[6] ?? Load(6, nameof(Opacity));
        public static string Path() => cell[7] ?? Load(7, nameof(Path));
        public static string Progress() => cell[8] ?? Load(8, nameof(Progress));
        public static string ProgressExpression() => cell[9] ?? Load(9, nameof(ProgressExpression));
        public static string ProgressReference() => cell[10] ?? Load(10, nameof(ProgressReference));
        public static string ReferenceName() => cell[11] ?? Load(11, nameof(ReferenceName));
        public static string RotationAngle() => cell[12] ?? Load(12, nameof(RotationAngle));
        public static string Scale() => cell[13] ?? Load(13, nameof(Scale));
        public static string ScaleExpression() => cell[14] ?? Load(14, nameof(ScaleExpression));
        public static string ScaleVector() => cell[15] ?? Load(15, nameof(ScaleVector));
        public static string Size() => cell[16] ?? Load(16, nameof(Size));
        public static string TransformMatrix() => cell[17] ?? Load(17, nameof(TransformMatrix));
        public static string TransformMatrixExpression() => cell[18] ?? Load(18, nameof(TransformMatrixExpression));
        public static string TrimEnd() => cell[19] ?? Load(19, nameof(TrimEnd));
        public static string TrimOffset() => cell[20] ?? Load(20, nameof(TrimOffset));
        public static string VisualScaleExpression() => cell[21] ?? Load(21, nameof(VisualScaleExpression));
        /// <summary>
        /// Index 22 is the last slot of the 23-element array.
        /// </summary>
        public static string VisualTransformMatrixExpression() => cell[22] ?? Load(22, nameof(VisualTransformMatrixExpression));
    }
}
