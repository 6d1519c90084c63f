/*
 * Supplies an animated loading card: a 276 by 232 rounded card with placeholder shapes, over which
 * a translucent band sweeps once per one-second run. TryCreateAnimatedVisual builds an
 * AnimatedVisual, whose constructor calls Root to build the whole tree of visuals, shapes and
 * brushes, caching shared nodes in fields; CreateAnimations then starts keyframe animations on
 * those cached nodes, so it must follow construction. Every animation is attached to one paused
 * AnimationController, so they all advance together. The band is rendered to one visual surface
 * and masked by another holding the placeholder shapes, so the shimmer appears only over those
 * shapes.
 */
#pragma warning disable 0108
namespace AnimatedVisuals
{
    /// <summary>
    /// The source side of the animation: it reports timing (60 frames at 60 per second, one second
    /// in all) and hands out new AnimatedVisual instances, each with its own tree and animations
    /// built on the compositor passed in.
    /// </summary>
    internal sealed class CardLoading : global::Microsoft.UI.Xaml.Controls.IAnimatedVisualSource, global::Microsoft.UI.Xaml.Controls.IAnimatedVisualSource2
    {
        /// <summary>
        /// 10,000,000 ticks of 100 nanoseconds each is one second, the same length that FrameCount
        /// over Framerate gives (60 / 60).
        /// </summary>
        internal const long DurationTicks = 10000000;

        /// <summary>
        /// Convenience overload for callers that do not want diagnostics; it forwards to the
        /// two-argument form and drops the diagnostics value, which that form always sets to null.
        /// </summary>
        public global::Microsoft.UI.Xaml.Controls.IAnimatedVisual TryCreateAnimatedVisual(global::Microsoft.UI.Composition.Compositor compositor)
        {
            object diagnostics = null;
            return TryCreateAnimatedVisual(compositor, out diagnostics);
        }

        /// <summary>
        /// Builds a fresh visual per call, so two callers never share composition objects;
        /// diagnostics is always null here.
        /// </summary>
        public global::Microsoft.UI.Xaml.Controls.IAnimatedVisual TryCreateAnimatedVisual(global::Microsoft.UI.Composition.Compositor compositor, out object diagnostics)
        {
            diagnostics = null;

            // The constructor already builds the full tree through Root, so every cached field
            // that CreateAnimations dereferences is set by the time the next line runs.
            AnimatedVisual instance = new AnimatedVisual(compositor);
            // Starting the animations right away means the returned visual is never handed out
            // with the placeholder path geometry still empty, since that geometry only gets its
            // path from its animation.
            instance.CreateAnimations();
            return instance;
        }

        /// <summary>
        /// Sixty frames at sixty per second: frame numbers run from 0 to 60 over the one-second
        /// duration.
        /// </summary>
        public double FrameCount => 60;

        public double Framerate => 60;

        public global::System.TimeSpan Duration => global::System.TimeSpan.FromTicks(DurationTicks);

        /// <summary>
        /// Divides by the frame count with no clamping: frame 30 gives 0.5, frame 60 gives 1.0, and
        /// frame 90 would give 1.5.
        /// </summary>
        public double FrameToProgress(double frameNumber)
        {
            return frameNumber / (double)(60);
        }

        /// <summary>
        /// Returns a new, empty dictionary on each read, so the animation offers no named markers
        /// and callers can change the returned copy without affecting later reads.
        /// </summary>
        public global::System.Collections.Generic.IReadOnlyDictionary<string, double> Markers => new global::System.Collections.Generic.Dictionary<string, double>();

        /// <summary>
        /// No colour is exposed for theming, so this accepts any name and value and changes
        /// nothing.
        /// </summary>
        public void SetColorProperty(string propertyName, global::Windows.UI.Color value)
        {
        }

        /// <summary>
        /// Likewise accepts any scalar name and value without effect; the visual's look depends
        /// only on the constants built into the tree.
        /// </summary>
        public void SetScalarProperty(string propertyName, double value)
        {
        }

        /// <summary>
        /// One instance of the card animation: it owns every composition object it creates through
        /// _c, keeps shared ones in fields so each is built once, and exposes the tree through
        /// RootVisual for the host to place and time.
        /// </summary>
        private sealed class AnimatedVisual : global::Microsoft.UI.Xaml.Controls.IAnimatedVisual, global::System.IDisposable, global::Microsoft.UI.Xaml.Controls.IAnimatedVisual2
        {
            /// <summary>
            /// Same one second as the outer class; every keyframe animation built by the Create
            /// helpers below takes this duration.
            /// </summary>
            private const long DurationTicks = 10000000;
            /// <summary>
            /// The compositor every object in this tree is made with; objects from different
            /// compositors cannot be mixed in one tree.
            /// </summary>
            private readonly global::Microsoft.UI.Composition.Compositor _c;
            /// <summary>
            /// A single expression animation reused by every BindProperty call rather than one per
            /// binding.
            /// </summary>
            private readonly global::Microsoft.UI.Composition.ExpressionAnimation _reusableExpressionAnimation;
            /// <summary>
            /// Built lazily by GetAnimationController and shared by every animation started in
            /// CreateAnimations.
            /// </summary>
            private global::Microsoft.UI.Composition.AnimationController _animationController;
            /// <summary>
            /// The five brushes are cached because CreateAnimations animates their property sets
            /// after Root has built them; a second brush object would not be the one drawn.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionColorBrush _cardBorderBrush;
            private global::Microsoft.UI.Composition.CompositionColorBrush _cardFillBrush;
            private global::Microsoft.UI.Composition.CompositionColorBrush _placeholderBrush;
            private global::Microsoft.UI.Composition.CompositionColorBrush _shimmerBrush;
            private global::Microsoft.UI.Composition.CompositionColorBrush _maskBrush;
            /// <summary>
            /// Container shapes cached for the same reason: CreateAnimations starts animations on
            /// these exact instances.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionContainerShape _borderContainerShape;
            private global::Microsoft.UI.Composition.CompositionContainerShape _fillContainerShape;
            private global::Microsoft.UI.Composition.CompositionContainerShape _placeholderContainerShape;
            private global::Microsoft.UI.Composition.CompositionContainerShape _shimmerContainerShape;
            private global::Microsoft.UI.Composition.CompositionContainerShape _maskContainerShape;
            /// <summary>
            /// The grouped placeholder path, built once and used for both keyframes of the
            /// placeholder path animation.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionPath _placeholderPath;
            /// <summary>
            /// One geometry object is given to both the placeholder sprite and the mask sprite, so
            /// the single path animation started on it shapes both.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionPathGeometry _placeholderPathGeometry;
            /// <summary>
            /// Sprite shapes whose property under caa.cup.xQ() is animated in CreateAnimations,
            /// hence kept.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionSpriteShape _cardBorderSpriteShape;
            private global::Microsoft.UI.Composition.CompositionSpriteShape _cardFillSpriteShape;
            private global::Microsoft.UI.Composition.CompositionSpriteShape _shimmerSpriteShape;
            /// <summary>
            /// The masked shimmer layer and its transform visual, both animated later and so kept
            /// in fields.
            /// </summary>
            private global::Microsoft.UI.Composition.ContainerVisual _maskedShimmerLayer;
            private global::Microsoft.UI.Composition.ContainerVisual _maskedShimmerTransform;
            private global::Microsoft.UI.Composition.ContainerVisual _root;
            /// <summary>
            /// Easing functions shared by every keyframe animation rather than rebuilt per use.
            /// </summary>
            private global::Microsoft.UI.Composition.CubicBezierEasingFunction _cubicBezierEasing;
            /// <summary>
            /// Animation objects that CreateAnimations starts on several properties are cached;
            /// ones used once are built anew by their methods.
            /// </summary>
            private global::Microsoft.UI.Composition.ScalarKeyFrameAnimation _scalarAnimation_0;
            private global::Microsoft.UI.Composition.ScalarKeyFrameAnimation _scalarAnimation_1;
            private global::Microsoft.UI.Composition.ShapeVisual _shimmerShapeVisual;
            private global::Microsoft.UI.Composition.ShapeVisual _maskShapeVisual;
            private global::Microsoft.UI.Composition.StepEasingFunction _holdThenStepEasing;
            private global::Microsoft.UI.Composition.Vector2KeyFrameAnimation _vector2Animation_0_0;
            private global::Microsoft.UI.Composition.Vector2KeyFrameAnimation _vector2Animation_138_111;
            private global::Microsoft.UI.Composition.Vector2KeyFrameAnimation _vector2Animation_1_1;
            private global::Microsoft.UI.Composition.Vector2KeyFrameAnimation _vector2Animation_138_116;
            private global::Microsoft.UI.Composition.Vector2KeyFrameAnimation _vector2Animation_137_110;
            private global::Microsoft.UI.Composition.Vector4KeyFrameAnimation _colorAnimation_Black;
            private global::Microsoft.UI.Composition.Vector4KeyFrameAnimation _colorAnimation_White;

            /// <summary>
            /// Points one property of target at an expression, with referencedObject available
            /// under referenceParameterName. Clearing all parameters first keeps a reference left
            /// over from an earlier binding out of this one, since the same expression object
            /// serves every call.
            /// </summary>
            private void BindProperty(global::Microsoft.UI.Composition.CompositionObject target, string animatedPropertyName, string expression, string referenceParameterName, global::Microsoft.UI.Composition.CompositionObject referencedObject)
            {
                ((global::Microsoft.UI.Composition.CompositionAnimation)_reusableExpressionAnimation).ClearAllParameters();
                // The expression text is replaced on each call; the previous binding keeps running
                // because it was already started on its own target.
                _reusableExpressionAnimation.Expression = expression;
                ((global::Microsoft.UI.Composition.CompositionAnimation)_reusableExpressionAnimation).SetReferenceParameter(referenceParameterName, referencedObject);
                // The animation is started here, before the shared object is reconfigured by the
                // next BindProperty call.
                target.StartAnimation(animatedPropertyName, (global::Microsoft.UI.Composition.CompositionAnimation)_reusableExpressionAnimation);
            }

            /// <summary>
            /// Each Create helper builds a keyframe animation of one value type, gives it the
            /// one-second duration, and inserts the keyframe at initialProgress; callers then add
            /// the keyframe at progress 1.
            /// </summary>
            private global::Microsoft.UI.Composition.PathKeyFrameAnimation CreatePathKeyFrameAnimation(float initialProgress, global::Microsoft.UI.Composition.CompositionPath initialValue, global::Microsoft.UI.Composition.CompositionEasingFunction initialEasingFunction)
            {
                // A new animation object per call; caching, where wanted, is done by the callers.
                global::Microsoft.UI.Composition.PathKeyFrameAnimation result = _c.CreatePathKeyFrameAnimation();
                ((global::Microsoft.UI.Composition.KeyFrameAnimation)result).Duration = global::System.TimeSpan.FromTicks(DurationTicks);
                // Callers pass 0 with HoldThenStepEasing; keyframe 0 has no span before it, so its
                // value is exactly the value at the start.
                result.InsertKeyFrame(initialProgress, initialValue, initialEasingFunction);
                return result;
            }

            /// <summary>
            /// Scalar form of the helper, used for the opacity-like and angle-like keys in
            /// CreateAnimations.
            /// </summary>
            private global::Microsoft.UI.Composition.ScalarKeyFrameAnimation CreateScalarKeyFrameAnimation(float initialProgress, float initialValue, global::Microsoft.UI.Composition.CompositionEasingFunction initialEasingFunction)
            {
                global::Microsoft.UI.Composition.ScalarKeyFrameAnimation result = _c.CreateScalarKeyFrameAnimation();
                ((global::Microsoft.UI.Composition.KeyFrameAnimation)result).Duration = global::System.TimeSpan.FromTicks(DurationTicks);
                result.InsertKeyFrame(initialProgress, initialValue, initialEasingFunction);
                return result;
            }

            /// <summary>
            /// Vector2 form, used for the container shapes' two-component properties and the sprite
            /// shapes.
            /// </summary>
            private global::Microsoft.UI.Composition.Vector2KeyFrameAnimation CreateVector2KeyFrameAnimation(float initialProgress, global::System.Numerics.Vector2 initialValue, global::Microsoft.UI.Composition.CompositionEasingFunction initialEasingFunction)
            {
                global::Microsoft.UI.Composition.Vector2KeyFrameAnimation result = _c.CreateVector2KeyFrameAnimation();
                ((global::Microsoft.UI.Composition.KeyFrameAnimation)result).Duration = global::System.TimeSpan.FromTicks(DurationTicks);
                result.InsertKeyFrame(initialProgress, initialValue, initialEasingFunction);
                return result;
            }

            /// <summary>
            /// Vector3 form, used once, for the transform visual whose key takes three components.
            /// </summary>
            private global::Microsoft.UI.Composition.Vector3KeyFrameAnimation CreateVector3KeyFrameAnimation(float initialProgress, global::System.Numerics.Vector3 initialValue, global::Microsoft.UI.Composition.CompositionEasingFunction initialEasingFunction)
            {
                global::Microsoft.UI.Composition.Vector3KeyFrameAnimation result = _c.CreateVector3KeyFrameAnimation();
                ((global::Microsoft.UI.Composition.KeyFrameAnimation)result).Duration = global::System.TimeSpan.FromTicks(DurationTicks);
                result.InsertKeyFrame(initialProgress, initialValue, initialEasingFunction);
                return result;
            }

            /// <summary>
            /// Vector4 form, used for the brush values stored as four components such as (0, 0, 0,
            /// 255).
            /// </summary>
            private global::Microsoft.UI.Composition.Vector4KeyFrameAnimation CreateVector4KeyFrameAnimation(float initialProgress, global::System.Numerics.Vector4 initialValue, global::Microsoft.UI.Composition.CompositionEasingFunction initialEasingFunction)
            {
                global::Microsoft.UI.Composition.Vector4KeyFrameAnimation result = _c.CreateVector4KeyFrameAnimation();
                ((global::Microsoft.UI.Composition.KeyFrameAnimation)result).Duration = global::System.TimeSpan.FromTicks(DurationTicks);
                result.InsertKeyFrame(initialProgress, initialValue, initialEasingFunction);
                return result;
            }

            /// <summary>
            /// Returns the one controller for all animations, creating it on first use. It relies
            /// on Root having set _root, which the constructor ensures before CreateAnimations
            /// runs.
            /// </summary>
            private global::Microsoft.UI.Composition.AnimationController GetAnimationController()
            {
                if(_animationController!= null)
                {
                    return _animationController;
                }
                global::Microsoft.UI.Composition.AnimationController result = _animationController = _c.CreateAnimationController();
                // Paused at creation, so the animations do not run on their own clock; how far
                // they are moved depends on the property bound on the next line.
                result.Pause();
                // Binds the controller's property named by caa.cup.h() to an expression
                // referencing _root, whose property set got a scalar 0 under that same key in
                // Root.
                BindProperty(_animationController, caa.cup.h(), caa.cup.xl(), caa.cup.qq(), _root);
                return result;
            }

            /// <summary>
            /// The card outline: a 276 by 232 rectangle with corners of radius 8, traced clockwise
            /// from the top of the right edge.
            /// </summary>
            private global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_CardOuter()
            {
                global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry result;
                using(global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder builder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null))
                {
                    // Winding fill; with a single closed figure the result is the same as with
                    // alternate fill.
                    builder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                    builder.BeginFigure(new global::System.Numerics.Vector2(276, 8));
                    builder.AddLine(new global::System.Numerics.Vector2(276, 224));
                    // Each corner is a cubic approximating a quarter circle: the control points
                    // sit 4.42 (0.5525 times the radius 8) along the tangents, so from (276, 224)
                    // the first control point is at y 228.42 and the curve ends at (268, 232).
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(276, 228.42f), new global::System.Numerics.Vector2(272.42f, 232), new global::System.Numerics.Vector2(268, 232));
                    builder.AddLine(new global::System.Numerics.Vector2(8, 232));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(3.58f, 232), new global::System.Numerics.Vector2(0, 228.42f), new global::System.Numerics.Vector2(0, 224));
                    builder.AddLine(new global::System.Numerics.Vector2(0, 8));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(0, 3.58f), new global::System.Numerics.Vector2(3.58f, 0), new global::System.Numerics.Vector2(8, 0));
                    builder.AddLine(new global::System.Numerics.Vector2(268, 0));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(272.42f, 0), new global::System.Numerics.Vector2(276, 3.58f), new global::System.Numerics.Vector2(276, 8));
                    // Closed adds the final edge back to the starting point, so the last corner
                    // meets (276, 8) without a gap.
                    builder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                    result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(builder);
                }
                return result;
            }

            /// <summary>
            /// The inner card: 274 by 230 with corners of radius 7, two units smaller each way than
            /// the outline; the control points sit 3.86 along the tangents, 0.55 times 7.
            /// </summary>
            private global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_CardInner()
            {
                global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry result;
                using(global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder builder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null))
                {
                    builder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                    builder.BeginFigure(new global::System.Numerics.Vector2(274, 7));
                    builder.AddLine(new global::System.Numerics.Vector2(274, 223));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(274, 226.86f), new global::System.Numerics.Vector2(270.86f, 230), new global::System.Numerics.Vector2(267, 230));
                    builder.AddLine(new global::System.Numerics.Vector2(7, 230));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(3.14f, 230), new global::System.Numerics.Vector2(0, 226.86f), new global::System.Numerics.Vector2(0, 223));
                    builder.AddLine(new global::System.Numerics.Vector2(0, 7));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(0, 3.14f), new global::System.Numerics.Vector2(3.14f, 0), new global::System.Numerics.Vector2(7, 0));
                    builder.AddLine(new global::System.Numerics.Vector2(267, 0));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(270.86f, 0), new global::System.Numerics.Vector2(274, 3.14f), new global::System.Numerics.Vector2(274, 7));
                    builder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                    result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(builder);
                }
                return result;
            }

            /// <summary>
            /// Combines the five placeholder figures into one geometry, so a single path and a
            /// single path geometry carry them all.
            /// </summary>
            private global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_PlaceholderGroup()
            {
                return global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreateGroup(null, new global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry[] { Geometry_ShortBar(), Geometry_RightBar(), Geometry_Divider(), Geometry_LongBar(), Geometry_ImageArea() }, global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
            }

            /// <summary>
            /// A short bar 64 wide and 16 tall at x 8 to 72, y 191 to 207, with corners of radius
            /// 4; the control offset is 2.21.
            /// </summary>
            private global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_ShortBar()
            {
                global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry result;
                using(global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder builder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null))
                {
                    builder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                    builder.BeginFigure(new global::System.Numerics.Vector2(8, 195));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(8, 192.79f), new global::System.Numerics.Vector2(9.79f, 191), new global::System.Numerics.Vector2(12, 191));
                    // A cubic whose control points equal its end points draws a straight line,
                    // here the top edge from x 12 to 68.
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(12, 191), new global::System.Numerics.Vector2(68, 191), new global::System.Numerics.Vector2(68, 191));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(70.21f, 191), new global::System.Numerics.Vector2(72, 192.79f), new global::System.Numerics.Vector2(72, 195));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(72, 195), new global::System.Numerics.Vector2(72, 203), new global::System.Numerics.Vector2(72, 203));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(72, 205.21f), new global::System.Numerics.Vector2(70.21f, 207), new global::System.Numerics.Vector2(68, 207));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(68, 207), new global::System.Numerics.Vector2(12, 207), new global::System.Numerics.Vector2(12, 207));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(9.79f, 207), new global::System.Numerics.Vector2(8, 205.21f), new global::System.Numerics.Vector2(8, 203));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(8, 203), new global::System.Numerics.Vector2(8, 195), new global::System.Numerics.Vector2(8, 195));
                    // Start, control and end points are all (8, 195), so this segment adds no
                    // length; the figure is closed by EndFigure.
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(8, 195), new global::System.Numerics.Vector2(8, 195), new global::System.Numerics.Vector2(8, 195));
                    builder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                    result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(builder);
                }
                return result;
            }

            /// <summary>
            /// A bar 32 wide and 16 tall at x 234 to 266, y 167 to 183, radius 4, traced
            /// counter-clockwise from its top edge.
            /// </summary>
            private global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_RightBar()
            {
                global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry result;
                using(global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder builder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null))
                {
                    builder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                    builder.BeginFigure(new global::System.Numerics.Vector2(238, 167));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(235.79f, 167), new global::System.Numerics.Vector2(234, 168.79f), new global::System.Numerics.Vector2(234, 171));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(234, 171), new global::System.Numerics.Vector2(234, 179), new global::System.Numerics.Vector2(234, 179));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(234, 181.21f), new global::System.Numerics.Vector2(235.79f, 183), new global::System.Numerics.Vector2(238, 183));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(238, 183), new global::System.Numerics.Vector2(262, 183), new global::System.Numerics.Vector2(262, 183));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(264.21f, 183), new global::System.Numerics.Vector2(266, 181.21f), new global::System.Numerics.Vector2(266, 179));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(266, 179), new global::System.Numerics.Vector2(266, 171), new global::System.Numerics.Vector2(266, 171));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(266, 168.79f), new global::System.Numerics.Vector2(264.21f, 167), new global::System.Numerics.Vector2(262, 167));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(262, 167), new global::System.Numerics.Vector2(238, 167), new global::System.Numerics.Vector2(238, 167));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(238, 167), new global::System.Numerics.Vector2(238, 167), new global::System.Numerics.Vector2(238, 167));
                    builder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                    result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(builder);
                }
                return result;
            }

            /// <summary>
            /// A thin rectangle one unit tall spanning x 8 to 266 between y 219 and 220, built from
            /// straight cubics.
            /// </summary>
            private global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_Divider()
            {
                global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry result;
                using(global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder builder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null))
                {
                    builder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                    builder.BeginFigure(new global::System.Numerics.Vector2(266, 220));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(266, 220), new global::System.Numerics.Vector2(8, 220), new global::System.Numerics.Vector2(8, 220));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(8, 220), new global::System.Numerics.Vector2(8, 219), new global::System.Numerics.Vector2(8, 219));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(8, 219), new global::System.Numerics.Vector2(266, 219), new global::System.Numerics.Vector2(266, 219));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(266, 219), new global::System.Numerics.Vector2(266, 220), new global::System.Numerics.Vector2(266, 220));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(266, 220), new global::System.Numerics.Vector2(266, 220), new global::System.Numerics.Vector2(266, 220));
                    builder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                    result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(builder);
                }
                return result;
            }

            /// <summary>
            /// A bar 128 wide and 16 tall at x 8 to 136, y 167 to 183, radius 4, level with the
            /// right bar.
            /// </summary>
            private global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_LongBar()
            {
                global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry result;
                using(global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder builder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null))
                {
                    builder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                    builder.BeginFigure(new global::System.Numerics.Vector2(8, 171));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(8, 168.79f), new global::System.Numerics.Vector2(9.79f, 167), new global::System.Numerics.Vector2(12, 167));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(12, 167), new global::System.Numerics.Vector2(132, 167), new global::System.Numerics.Vector2(132, 167));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(134.21f, 167), new global::System.Numerics.Vector2(136, 168.79f), new global::System.Numerics.Vector2(136, 171));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(136, 171), new global::System.Numerics.Vector2(136, 179), new global::System.Numerics.Vector2(136, 179));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(136, 181.21f), new global::System.Numerics.Vector2(134.21f, 183), new global::System.Numerics.Vector2(132, 183));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(132, 183), new global::System.Numerics.Vector2(12, 183), new global::System.Numerics.Vector2(12, 183));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(9.79f, 183), new global::System.Numerics.Vector2(8, 181.21f), new global::System.Numerics.Vector2(8, 179));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(8, 179), new global::System.Numerics.Vector2(8, 171), new global::System.Numerics.Vector2(8, 171));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(8, 171), new global::System.Numerics.Vector2(8, 171), new global::System.Numerics.Vector2(8, 171));
                    builder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                    result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(builder);
                }
                return result;
            }

            /// <summary>
            /// The top area from y 0 to 155 across the full 274 width: only the two top corners are
            /// rounded, with radius 7, while the bottom corners are square.
            /// </summary>
            private global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_ImageArea()
            {
                global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry result;
                using(global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder builder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null))
                {
                    builder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                    builder.BeginFigure(new global::System.Numerics.Vector2(7, 0));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(3.13f, 0), new global::System.Numerics.Vector2(0, 3.13f), new global::System.Numerics.Vector2(0, 7));
                    // Straight run down the left side to y 155; the bottom edge follows at that
                    // height with no curve.
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(0, 7), new global::System.Numerics.Vector2(0, 155), new global::System.Numerics.Vector2(0, 155));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(0, 155), new global::System.Numerics.Vector2(274, 155), new global::System.Numerics.Vector2(274, 155));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(274, 155), new global::System.Numerics.Vector2(274, 7), new global::System.Numerics.Vector2(274, 7));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(274, 3.13f), new global::System.Numerics.Vector2(270.87f, 0), new global::System.Numerics.Vector2(267, 0));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(267, 0), new global::System.Numerics.Vector2(7, 0), new global::System.Numerics.Vector2(7, 0));
                    builder.AddCubicBezier(new global::System.Numerics.Vector2(7, 0), new global::System.Numerics.Vector2(7, 0), new global::System.Numerics.Vector2(7, 0));
                    builder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                    result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(builder);
                }
                return result;
            }

            /// <summary>
            /// A plain 160 by 400 rectangle for the shimmer band; its half size (80, 200) is the
            /// value stored on the shimmer container shape.
            /// </summary>
            private global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_ShimmerBand()
            {
                global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry result;
                using(global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder builder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null))
                {
                    builder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                    builder.BeginFigure(new global::System.Numerics.Vector2(160, 0));
                    builder.AddLine(new global::System.Numerics.Vector2(160, 400));
                    builder.AddLine(new global::System.Numerics.Vector2(0, 400));
                    builder.AddLine(new global::System.Numerics.Vector2(0, 0));
                    builder.AddLine(new global::System.Numerics.Vector2(160, 0));
                    builder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                    result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(builder);
                }
                return result;
            }

            /// <summary>
            /// Creates the border brush once and stores (0, 0, 0, 255), 0.06 and 1 under the keys
            /// caa.cup.aH(), xM() and xm() of its property set; the expression bound at the end
            /// reads that set.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionColorBrush CardBorderBrush()
            {
                if(_cardBorderBrush!= null)
                {
                    return _cardBorderBrush;
                }
                global::Microsoft.UI.Composition.CompositionColorBrush result = _cardBorderBrush = _c.CreateColorBrush();
                global::Microsoft.UI.Composition.CompositionPropertySet propertySet = ((global::Microsoft.UI.Composition.CompositionObject)result).Properties;
                // Four components, each at 0 or 255 in this file; CreateAnimations animates this
                // same key with the same value.
                propertySet.InsertVector4(caa.cup.aH(), new global::System.Numerics.Vector4(0, 0, 0, 255));
                propertySet.InsertScalar(caa.cup.xM(), 0.06f);
                propertySet.InsertScalar(caa.cup.xm(), 1);
                // The brush's property named by caa.cup.aH() is driven by expression caa.cup.xN()
                // over its own property set, so later animations of the set's keys reach the brush
                // through this binding.
                BindProperty(_cardBorderBrush, caa.cup.aH(), caa.cup.xN(), caa.cup.xn(), propertySet);
                return result;
            }

            /// <summary>
            /// Same pattern as the border brush with (255, 255, 255, 255) and 1 for both scalar
            /// keys.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionColorBrush CardFillBrush()
            {
                if(_cardFillBrush!= null)
                {
                    return _cardFillBrush;
                }
                global::Microsoft.UI.Composition.CompositionColorBrush result = _cardFillBrush = _c.CreateColorBrush();
                global::Microsoft.UI.Composition.CompositionPropertySet propertySet = ((global::Microsoft.UI.Composition.CompositionObject)result).Properties;
                propertySet.InsertVector4(caa.cup.aH(), new global::System.Numerics.Vector4(255, 255, 255, 255));
                propertySet.InsertScalar(caa.cup.xM(), 1);
                propertySet.InsertScalar(caa.cup.xm(), 1);
                BindProperty(_cardFillBrush, caa.cup.aH(), caa.cup.xN(), caa.cup.xn(), propertySet);
                return result;
            }

            /// <summary>
            /// Same pattern again, with (0, 0, 0, 255) and 0.08 for the key caa.cup.xM().
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionColorBrush PlaceholderBrush()
            {
                if(_placeholderBrush!= null)
                {
                    return _placeholderBrush;
                }
                global::Microsoft.UI.Composition.CompositionColorBrush result = _placeholderBrush = _c.CreateColorBrush();
                global::Microsoft.UI.Composition.CompositionPropertySet propertySet = ((global::Microsoft.UI.Composition.CompositionObject)result).Properties;
                propertySet.InsertVector4(caa.cup.aH(), new global::System.Numerics.Vector4(0, 0, 0, 255));
                propertySet.InsertScalar(caa.cup.xM(), 0.08f);
                propertySet.InsertScalar(caa.cup.xm(), 1);
                BindProperty(_placeholderBrush, caa.cup.aH(), caa.cup.xN(), caa.cup.xn(), propertySet);
                return result;
            }

            /// <summary>
            /// Unlike the three above, this brush stores no value under caa.cup.xm() and binds with
            /// expression caa.cup.xO(); its caa.cup.xM() value starts at 0.16 and is the one brush
            /// value CreateAnimations changes over time.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionColorBrush ShimmerBrush()
            {
                if(_shimmerBrush!= null)
                {
                    return _shimmerBrush;
                }
                global::Microsoft.UI.Composition.CompositionColorBrush result = _shimmerBrush = _c.CreateColorBrush();
                global::Microsoft.UI.Composition.CompositionPropertySet propertySet = ((global::Microsoft.UI.Composition.CompositionObject)result).Properties;
                propertySet.InsertVector4(caa.cup.aH(), new global::System.Numerics.Vector4(255, 255, 255, 255));
                propertySet.InsertScalar(caa.cup.xM(), 0.16f);
                BindProperty(_shimmerBrush, caa.cup.aH(), caa.cup.xO(), caa.cup.xn(), propertySet);
                return result;
            }

            /// <summary>
            /// Same shape as the shimmer brush with (0, 0, 0, 255) and 1; the alpha of what it
            /// paints is what the mask composite keeps.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionColorBrush MaskBrush()
            {
                if(_maskBrush!= null)
                {
                    return _maskBrush;
                }
                global::Microsoft.UI.Composition.CompositionColorBrush result = _maskBrush = _c.CreateColorBrush();
                global::Microsoft.UI.Composition.CompositionPropertySet propertySet = ((global::Microsoft.UI.Composition.CompositionObject)result).Properties;
                propertySet.InsertVector4(caa.cup.aH(), new global::System.Numerics.Vector4(0, 0, 0, 255));
                propertySet.InsertScalar(caa.cup.xM(), 1);
                BindProperty(_maskBrush, caa.cup.aH(), caa.cup.xO(), caa.cup.xn(), propertySet);
                return result;
            }

            /// <summary>
            /// Holds the border sprite. Both stored values are (138, 116), half of the card's 276
            /// by 232; two expressions bind the shape's properties named by caa.cup.xP() and xQ()
            /// to these stored values.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionContainerShape BorderContainerShape()
            {
                if(_borderContainerShape!= null)
                {
                    return _borderContainerShape;
                }
                global::Microsoft.UI.Composition.CompositionContainerShape result;
                _borderContainerShape = result = _c.CreateContainerShape();
                global::Microsoft.UI.Composition.CompositionPropertySet propertySet = ((global::Microsoft.UI.Composition.CompositionObject)result).Properties;
                propertySet.InsertVector2(caa.cup.xo(), new global::System.Numerics.Vector2(138, 116));
                propertySet.InsertVector2(caa.cup.Bw(), new global::System.Numerics.Vector2(138, 116));
                result.Shapes.Add(CardBorderSpriteShape());
                BindProperty(_borderContainerShape, caa.cup.xP(), caa.cup.xp(), caa.cup.xn(), _borderContainerShape);
                BindProperty(_borderContainerShape, caa.cup.xQ(), caa.cup.xq(), caa.cup.xn(), _borderContainerShape);
                return result;
            }

            /// <summary>
            /// Stores (137, 115), half of the inner card's 274 by 230, under caa.cup.xo(), and the
            /// card's half size (138, 116) under caa.cup.Bw(); the one-unit difference each way
            /// matches the inner card being two units smaller.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionContainerShape FillContainerShape()
            {
                if(_fillContainerShape!= null)
                {
                    return _fillContainerShape;
                }
                global::Microsoft.UI.Composition.CompositionContainerShape result;
                _fillContainerShape = result = _c.CreateContainerShape();
                global::Microsoft.UI.Composition.CompositionPropertySet propertySet = ((global::Microsoft.UI.Composition.CompositionObject)result).Properties;
                propertySet.InsertVector2(caa.cup.xo(), new global::System.Numerics.Vector2(137, 115));
                propertySet.InsertVector2(caa.cup.Bw(), new global::System.Numerics.Vector2(138, 116));
                result.Shapes.Add(CardFillSpriteShape());
                BindProperty(_fillContainerShape, caa.cup.xP(), caa.cup.xp(), caa.cup.xn(), _fillContainerShape);
                BindProperty(_fillContainerShape, caa.cup.xQ(), caa.cup.xq(), caa.cup.xn(), _fillContainerShape);
                return result;
            }

            /// <summary>
            /// Stores (137, 110), half of the placeholder group's extent of 274 by 220, and (138,
            /// 111), the same pair plus one.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionContainerShape PlaceholderContainerShape()
            {
                if(_placeholderContainerShape!= null)
                {
                    return _placeholderContainerShape;
                }
                global::Microsoft.UI.Composition.CompositionContainerShape result;
                _placeholderContainerShape = result = _c.CreateContainerShape();
                global::Microsoft.UI.Composition.CompositionPropertySet propertySet = ((global::Microsoft.UI.Composition.CompositionObject)result).Properties;
                propertySet.InsertVector2(caa.cup.xo(), new global::System.Numerics.Vector2(137, 110));
                propertySet.InsertVector2(caa.cup.Bw(), new global::System.Numerics.Vector2(138, 111));
                result.Shapes.Add(PlaceholderSpriteShape());
                BindProperty(_placeholderContainerShape, caa.cup.xP(), caa.cup.xp(), caa.cup.xn(), _placeholderContainerShape);
                BindProperty(_placeholderContainerShape, caa.cup.xQ(), caa.cup.xq(), caa.cup.xn(), _placeholderContainerShape);
                return result;
            }

            /// <summary>
            /// Stores the band's half size (80, 200) and a start value of (-53.85, -75.01) under
            /// caa.cup.Bw(), the key that ShimmerSweepAnimation moves.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionContainerShape ShimmerContainerShape()
            {
                if(_shimmerContainerShape!= null)
                {
                    return _shimmerContainerShape;
                }
                global::Microsoft.UI.Composition.CompositionContainerShape result;
                _shimmerContainerShape = result = _c.CreateContainerShape();
                global::Microsoft.UI.Composition.CompositionPropertySet propertySet = ((global::Microsoft.UI.Composition.CompositionObject)result).Properties;
                propertySet.InsertVector2(caa.cup.xo(), new global::System.Numerics.Vector2(80, 200));
                propertySet.InsertVector2(caa.cup.Bw(), new global::System.Numerics.Vector2(-53.85f, -75.01f));
                result.Shapes.Add(ShimmerSpriteShape());
                BindProperty(_shimmerContainerShape, caa.cup.xP(), caa.cup.xp(), caa.cup.xn(), _shimmerContainerShape);
                BindProperty(_shimmerContainerShape, caa.cup.xQ(), caa.cup.xq(), caa.cup.xn(), _shimmerContainerShape);
                return result;
            }

            /// <summary>
            /// Both stored values are (137, 110), the placeholder group's half size.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionContainerShape MaskContainerShape()
            {
                if(_maskContainerShape!= null)
                {
                    return _maskContainerShape;
                }
                global::Microsoft.UI.Composition.CompositionContainerShape result;
                _maskContainerShape = result = _c.CreateContainerShape();
                global::Microsoft.UI.Composition.CompositionPropertySet propertySet = ((global::Microsoft.UI.Composition.CompositionObject)result).Properties;
                propertySet.InsertVector2(caa.cup.xo(), new global::System.Numerics.Vector2(137, 110));
                propertySet.InsertVector2(caa.cup.Bw(), new global::System.Numerics.Vector2(137, 110));
                result.Shapes.Add(MaskSpriteShape());
                BindProperty(_maskContainerShape, caa.cup.xP(), caa.cup.xp(), caa.cup.xn(), _maskContainerShape);
                BindProperty(_maskContainerShape, caa.cup.xQ(), caa.cup.xq(), caa.cup.xn(), _maskContainerShape);
                return result;
            }

            /// <summary>
            /// Builds the brush that shows the shimmer surface under the first source name and the
            /// mask surface under the second; a new brush and new surfaces are made per call, and
            /// it is called once while Root builds the tree.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionEffectBrush MaskedShimmerEffectBrush()
            {
                global::Microsoft.UI.Composition.CompositionEffectBrush result = DestinationInEffectFactory().CreateBrush();
                result.SetSourceParameter(caa.cup.xR(), ShimmerSurfaceBrush());
                result.SetSourceParameter(caa.cup.qM(), MaskSurfaceBrush());
                return result;
            }

            /// <summary>
            /// With DestinationIn, the first source is kept only where the second has alpha, so the
            /// band appears only inside the placeholder shapes painted on the mask surface.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionEffectFactory DestinationInEffectFactory()
            {
                global::Microsoft.Graphics.Canvas.Effects.CompositeEffect compositeEffect = new global::Microsoft.Graphics.Canvas.Effects.CompositeEffect();
                compositeEffect.Mode = global::Microsoft.Graphics.Canvas.CanvasComposite.DestinationIn;
                compositeEffect.Sources.Add(new global::Microsoft.UI.Composition.CompositionEffectSourceParameter(caa.cup.xR()));
                compositeEffect.Sources.Add(new global::Microsoft.UI.Composition.CompositionEffectSourceParameter(caa.cup.qM()));
                return _c.CreateEffectFactory(compositeEffect);
            }

            /// <summary>
            /// Built once from the grouped geometry; both keyframes of the path animation reuse
            /// this same path.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionPath PlaceholderPath()
            {
                if(_placeholderPath!= null)
                {
                    return _placeholderPath;
                }
                return _placeholderPath = new global::Microsoft.UI.Composition.CompositionPath(Geometry_PlaceholderGroup());
            }

            /// <summary>
            /// Not cached, because its only caller, CardBorderSpriteShape, is cached and so calls
            /// it once.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionPathGeometry CardBorderPathGeometry()
            {
                return _c.CreatePathGeometry(new global::Microsoft.UI.Composition.CompositionPath(Geometry_CardOuter()));
            }

            private global::Microsoft.UI.Composition.CompositionPathGeometry CardFillPathGeometry()
            {
                return _c.CreatePathGeometry(new global::Microsoft.UI.Composition.CompositionPath(Geometry_CardInner()));
            }

            /// <summary>
            /// Cached so the placeholder and mask sprites receive the very same geometry object.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionPathGeometry PlaceholderPathGeometry()
            {
                if(_placeholderPathGeometry!= null)
                {
                    return _placeholderPathGeometry;
                }
                // Created with no path: it takes its path only from PlaceholderPathAnimation,
                // started in CreateAnimations.
                return _placeholderPathGeometry = _c.CreatePathGeometry();
            }

            /// <summary>
            /// Called once, through the cached ShimmerSpriteShape.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionPathGeometry ShimmerPathGeometry()
            {
                return _c.CreatePathGeometry(new global::Microsoft.UI.Composition.CompositionPath(Geometry_ShimmerBand()));
            }

            /// <summary>
            /// Cached sprite for the card outline; CreateAnimations animates its property under
            /// caa.cup.xQ().
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionSpriteShape CardBorderSpriteShape()
            {
                if(_cardBorderSpriteShape!= null)
                {
                    return _cardBorderSpriteShape;
                }
                global::Microsoft.UI.Composition.CompositionSpriteShape result;
                _cardBorderSpriteShape = result = _c.CreateSpriteShape(CardBorderPathGeometry());
                result.FillBrush = CardBorderBrush();
                return result;
            }

            private global::Microsoft.UI.Composition.CompositionSpriteShape CardFillSpriteShape()
            {
                if(_cardFillSpriteShape!= null)
                {
                    return _cardFillSpriteShape;
                }
                global::Microsoft.UI.Composition.CompositionSpriteShape result;
                _cardFillSpriteShape = result = _c.CreateSpriteShape(CardFillPathGeometry());
                result.FillBrush = CardFillBrush();
                return result;
            }

            /// <summary>
            /// A new sprite per call, but built on the shared path geometry; it is called once,
            /// from the placeholder container shape.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionSpriteShape PlaceholderSpriteShape()
            {
                global::Microsoft.UI.Composition.CompositionSpriteShape result = _c.CreateSpriteShape(PlaceholderPathGeometry());
                result.FillBrush = PlaceholderBrush();
                return result;
            }

            private global::Microsoft.UI.Composition.CompositionSpriteShape ShimmerSpriteShape()
            {
                if(_shimmerSpriteShape!= null)
                {
                    return _shimmerSpriteShape;
                }
                global::Microsoft.UI.Composition.CompositionSpriteShape result;
                _shimmerSpriteShape = result = _c.CreateSpriteShape(ShimmerPathGeometry());
                result.FillBrush = ShimmerBrush();
                return result;
            }

            /// <summary>
            /// The mask's sprite, on the same shared geometry as the placeholder sprite and painted
            /// by the opaque mask brush.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionSpriteShape MaskSpriteShape()
            {
                global::Microsoft.UI.Composition.CompositionSpriteShape result = _c.CreateSpriteShape(PlaceholderPathGeometry());
                result.FillBrush = MaskBrush();
                return result;
            }

            /// <summary>
            /// Wraps the shimmer visual surface so the effect brush can take it as a source.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionSurfaceBrush ShimmerSurfaceBrush()
            {
                return _c.CreateSurfaceBrush(ShimmerVisualSurface());
            }

            /// <summary>
            /// Wraps the mask visual surface in the same way.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionSurfaceBrush MaskSurfaceBrush()
            {
                return _c.CreateSurfaceBrush(MaskVisualSurface());
            }

            /// <summary>
            /// Renders ShimmerSourceVisual to a 276 by 232 surface, the card's size, so both effect
            /// sources line up.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionVisualSurface ShimmerVisualSurface()
            {
                global::Microsoft.UI.Composition.CompositionVisualSurface result = _c.CreateVisualSurface();
                result.SourceVisual = ShimmerSourceVisual();
                result.SourceSize = new global::System.Numerics.Vector2(276, 232);
                return result;
            }

            /// <summary>
            /// Same size as the shimmer surface; a different size would misalign the mask against
            /// the band.
            /// </summary>
            private global::Microsoft.UI.Composition.CompositionVisualSurface MaskVisualSurface()
            {
                global::Microsoft.UI.Composition.CompositionVisualSurface result = _c.CreateVisualSurface();
                result.SourceVisual = MaskSourceVisual();
                result.SourceSize = new global::System.Numerics.Vector2(276, 232);
                return result;
            }

            /// <summary>
            /// Outermost node of the masked shimmer, placed above the card in Root; its property
            /// under caa.cup.xt() is animated to a constant 1.
            /// </summary>
            private global::Microsoft.UI.Composition.ContainerVisual MaskedShimmerLayer()
            {
                if(_maskedShimmerLayer!= null)
                {
                    return _maskedShimmerLayer;
                }
                global::Microsoft.UI.Composition.ContainerVisual result = _maskedShimmerLayer = _c.CreateContainerVisual();
                result.Children.InsertAtTop(MaskedShimmerTransform());
                return result;
            }

            /// <summary>
            /// Stores (137, 110) and (138, 111) under caa.cup.xo() and Bw(), the same pair as the
            /// placeholder container, and binds the visual's caa.cup.xP() and xQ() with the
            /// visual-specific expressions caa.cup.xr() and xS().
            /// </summary>
            private global::Microsoft.UI.Composition.ContainerVisual MaskedShimmerTransform()
            {
                if(_maskedShimmerTransform!= null)
                {
                    return _maskedShimmerTransform;
                }
                global::Microsoft.UI.Composition.ContainerVisual result;
                _maskedShimmerTransform = result = _c.CreateContainerVisual();
                global::Microsoft.UI.Composition.CompositionPropertySet propertySet = ((global::Microsoft.UI.Composition.CompositionObject)result).Properties;
                propertySet.InsertVector2(caa.cup.xo(), new global::System.Numerics.Vector2(137, 110));
                propertySet.InsertVector2(caa.cup.Bw(), new global::System.Numerics.Vector2(138, 111));
                result.Children.InsertAtTop(MaskedShimmerClipVisual());
                BindProperty(_maskedShimmerTransform, caa.cup.xP(), caa.cup.xr(), caa.cup.xn(), _maskedShimmerTransform);
                BindProperty(_maskedShimmerTransform, caa.cup.xQ(), caa.cup.xS(), caa.cup.xn(), _maskedShimmerTransform);
                return result;
            }

            /// <summary>
            /// Sized to the card and clipped with an inset clip, so the masked sprite is cut to the
            /// 276 by 232 area.
            /// </summary>
            private global::Microsoft.UI.Composition.ContainerVisual MaskedShimmerClipVisual()
            {
                global::Microsoft.UI.Composition.ContainerVisual result = _c.CreateContainerVisual();
                // A new inset clip with default insets of zero clips to the visual's own bounds.
                result.Clip = InsetClip();
                result.Size = new global::System.Numerics.Vector2(276, 232);
                result.Children.InsertAtTop(MaskedShimmerSpriteVisual());
                return result;
            }

            /// <summary>
            /// Source for the shimmer surface; soft border mode applies antialiasing to the edges
            /// of its content.
            /// </summary>
            private global::Microsoft.UI.Composition.ContainerVisual ShimmerSourceVisual()
            {
                global::Microsoft.UI.Composition.ContainerVisual result = _c.CreateContainerVisual();
                result.BorderMode = global::Microsoft.UI.Composition.CompositionBorderMode.Soft;
                result.Children.InsertAtTop(ShimmerShapeVisual());
                return result;
            }

            /// <summary>
            /// Source for the mask surface, set up like the shimmer source.
            /// </summary>
            private global::Microsoft.UI.Composition.ContainerVisual MaskSourceVisual()
            {
                global::Microsoft.UI.Composition.ContainerVisual result = _c.CreateContainerVisual();
                result.BorderMode = global::Microsoft.UI.Composition.CompositionBorderMode.Soft;
                result.Children.InsertAtTop(MaskShapeVisual());
                return result;
            }

            /// <summary>
            /// Builds the whole tree on first call and returns the cached root afterwards. It
            /// inserts scalar 0 under caa.cup.h(), the key GetAnimationController binds to, then
            /// adds the card and the masked shimmer layer.
            /// </summary>
            private global::Microsoft.UI.Composition.ContainerVisual Root()
            {
                if(_root!= null)
                {
                    return _root;
                }
                global::Microsoft.UI.Composition.ContainerVisual result = _root = _c.CreateContainerVisual();
                ((global::Microsoft.UI.Composition.CompositionObject)result).Properties.InsertScalar(caa.cup.h(), 0);
                global::Microsoft.UI.Composition.VisualCollection children = result.Children;
                // InsertAtTop puts each new child above the earlier ones, so the card is drawn
                // first and the shimmer layer over it.
                children.InsertAtTop(CardShapeVisual());
                children.InsertAtTop(MaskedShimmerLayer());
                return result;
            }

            /// <summary>
            /// Control points (0.33, 1) and (0.68, 1) make the curve rise steeply and flatten, so
            /// most of a change happens early in the second.
            /// </summary>
            private global::Microsoft.UI.Composition.CubicBezierEasingFunction CubicBezierEasing()
            {
                if(_cubicBezierEasing!= null)
                {
                    return _cubicBezierEasing;
                }
                return _cubicBezierEasing = _c.CreateCubicBezierEasingFunction(new global::System.Numerics.Vector2(0.33f, 1), new global::System.Numerics.Vector2(0.68f, 1));
            }

            /// <summary>
            /// Called once, from MaskedShimmerClipVisual.
            /// </summary>
            private global::Microsoft.UI.Composition.InsetClip InsetClip()
            {
                return _c.CreateInsetClip();
            }

            /// <summary>
            /// Both keyframes hold the same placeholder path, so the geometry keeps one fixed shape
            /// for the whole second; the animation is what gives the empty geometry its path.
            /// </summary>
            private global::Microsoft.UI.Composition.PathKeyFrameAnimation PlaceholderPathAnimation()
            {
                global::Microsoft.UI.Composition.PathKeyFrameAnimation result = CreatePathKeyFrameAnimation(0, PlaceholderPath(), HoldThenStepEasing());
                result.InsertKeyFrame(1, PlaceholderPath(), CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Start and end values are equal, so this holds 0.06 throughout; a new object per
            /// call, as it is started once.
            /// </summary>
            private global::Microsoft.UI.Composition.ScalarKeyFrameAnimation ScalarAnimation_0p06()
            {
                global::Microsoft.UI.Composition.ScalarKeyFrameAnimation result = CreateScalarKeyFrameAnimation(0, 0.06f, HoldThenStepEasing());
                result.InsertKeyFrame(1, 0.06f, CubicBezierEasing());
                return result;
            }

            private global::Microsoft.UI.Composition.ScalarKeyFrameAnimation ScalarAnimation_0p08()
            {
                global::Microsoft.UI.Composition.ScalarKeyFrameAnimation result = CreateScalarKeyFrameAnimation(0, 0.08f, HoldThenStepEasing());
                result.InsertKeyFrame(1, 0.08f, CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Moves from 0.16 to 0.04 under the cubic easing: the band fades by 0.12 over the
            /// second, most of it early.
            /// </summary>
            private global::Microsoft.UI.Composition.ScalarKeyFrameAnimation ShimmerOpacityAnimation()
            {
                global::Microsoft.UI.Composition.ScalarKeyFrameAnimation result = CreateScalarKeyFrameAnimation(0, 0.16f, HoldThenStepEasing());
                result.InsertKeyFrame(1, 0.04f, CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Cached because it is started on the caa.cup.xs() key of four container shapes and of
            /// the transform visual.
            /// </summary>
            private global::Microsoft.UI.Composition.ScalarKeyFrameAnimation ScalarAnimation_0()
            {
                if(_scalarAnimation_0!= null)
                {
                    return _scalarAnimation_0;
                }
                global::Microsoft.UI.Composition.ScalarKeyFrameAnimation result;
                _scalarAnimation_0 = result = CreateScalarKeyFrameAnimation(0, 0, HoldThenStepEasing());
                result.InsertKeyFrame(1, 0, CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Holds 45 on the shimmer container's caa.cup.xs() key, where every other container
            /// holds 0.
            /// </summary>
            private global::Microsoft.UI.Composition.ScalarKeyFrameAnimation ScalarAnimation_45()
            {
                global::Microsoft.UI.Composition.ScalarKeyFrameAnimation result = CreateScalarKeyFrameAnimation(0, 45, HoldThenStepEasing());
                result.InsertKeyFrame(1, 45, CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Cached: started on many keys of the brushes, the shimmer layer and the two shape
            /// visuals, always as a constant 1.
            /// </summary>
            private global::Microsoft.UI.Composition.ScalarKeyFrameAnimation ScalarAnimation_1()
            {
                if(_scalarAnimation_1!= null)
                {
                    return _scalarAnimation_1;
                }
                global::Microsoft.UI.Composition.ScalarKeyFrameAnimation result;
                _scalarAnimation_1 = result = CreateScalarKeyFrameAnimation(0, 1, HoldThenStepEasing());
                result.InsertKeyFrame(1, 1, CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Shapes are drawn in the order added: border, then fill, then placeholder, so only
            /// the part of the outline not covered by the fill stays visible, and the placeholders
            /// lie on top.
            /// </summary>
            private global::Microsoft.UI.Composition.ShapeVisual CardShapeVisual()
            {
                global::Microsoft.UI.Composition.ShapeVisual result = _c.CreateShapeVisual();
                result.Size = new global::System.Numerics.Vector2(276, 232);
                global::Microsoft.UI.Composition.CompositionShapeCollection shapes = result.Shapes;
                shapes.Add(BorderContainerShape());
                shapes.Add(FillContainerShape());
                shapes.Add(PlaceholderContainerShape());
                return result;
            }

            /// <summary>
            /// The band's shape visual, cached because CreateAnimations animates its caa.cup.xt()
            /// key.
            /// </summary>
            private global::Microsoft.UI.Composition.ShapeVisual ShimmerShapeVisual()
            {
                if(_shimmerShapeVisual!= null)
                {
                    return _shimmerShapeVisual;
                }
                global::Microsoft.UI.Composition.ShapeVisual result;
                _shimmerShapeVisual = result = _c.CreateShapeVisual();
                result.Size = new global::System.Numerics.Vector2(276, 232);
                result.Shapes.Add(ShimmerContainerShape());
                return result;
            }

            /// <summary>
            /// The mask's shape visual, cached for the same reason.
            /// </summary>
            private global::Microsoft.UI.Composition.ShapeVisual MaskShapeVisual()
            {
                if(_maskShapeVisual!= null)
                {
                    return _maskShapeVisual;
                }
                global::Microsoft.UI.Composition.ShapeVisual result;
                _maskShapeVisual = result = _c.CreateShapeVisual();
                result.Size = new global::System.Numerics.Vector2(276, 232);
                result.Shapes.Add(MaskContainerShape());
                return result;
            }

            /// <summary>
            /// The visible shimmer: a card-sized sprite painted by the masked effect brush.
            /// </summary>
            private global::Microsoft.UI.Composition.SpriteVisual MaskedShimmerSpriteVisual()
            {
                global::Microsoft.UI.Composition.SpriteVisual result = _c.CreateSpriteVisual();
                result.Size = new global::System.Numerics.Vector2(276, 232);
                result.Brush = MaskedShimmerEffectBrush();
                return result;
            }

            /// <summary>
            /// IsFinalStepSingleFrame set on a step easing; it is given to every keyframe at
            /// progress 0, where no span precedes it.
            /// </summary>
            private global::Microsoft.UI.Composition.StepEasingFunction HoldThenStepEasing()
            {
                if(_holdThenStepEasing!= null)
                {
                    return _holdThenStepEasing;
                }
                global::Microsoft.UI.Composition.StepEasingFunction result;
                _holdThenStepEasing = result = _c.CreateStepEasingFunction();
                result.IsFinalStepSingleFrame = true;
                return result;
            }

            /// <summary>
            /// Holds (137, 115), the fill container's stored value, and is built anew for its
            /// single use.
            /// </summary>
            private global::Microsoft.UI.Composition.Vector2KeyFrameAnimation Vector2Animation_137_115()
            {
                global::Microsoft.UI.Composition.Vector2KeyFrameAnimation result = CreateVector2KeyFrameAnimation(0, new global::System.Numerics.Vector2(137, 115), HoldThenStepEasing());
                result.InsertKeyFrame(1, new global::System.Numerics.Vector2(137, 115), CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Holds (80, 200), the band's half size, for the shimmer container.
            /// </summary>
            private global::Microsoft.UI.Composition.Vector2KeyFrameAnimation Vector2Animation_80_200()
            {
                global::Microsoft.UI.Composition.Vector2KeyFrameAnimation result = CreateVector2KeyFrameAnimation(0, new global::System.Numerics.Vector2(80, 200), HoldThenStepEasing());
                result.InsertKeyFrame(1, new global::System.Numerics.Vector2(80, 200), CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Cached: held at (0, 0) on the caa.cup.xQ() key of each of the three cached sprite
            /// shapes.
            /// </summary>
            private global::Microsoft.UI.Composition.Vector2KeyFrameAnimation Vector2Animation_0_0()
            {
                if(_vector2Animation_0_0!= null)
                {
                    return _vector2Animation_0_0;
                }
                global::Microsoft.UI.Composition.Vector2KeyFrameAnimation result;
                _vector2Animation_0_0 = result = CreateVector2KeyFrameAnimation(0, new global::System.Numerics.Vector2(0, 0), HoldThenStepEasing());
                result.InsertKeyFrame(1, new global::System.Numerics.Vector2(0, 0), CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Cached: used on the placeholder container and on the transform visual.
            /// </summary>
            private global::Microsoft.UI.Composition.Vector2KeyFrameAnimation Vector2Animation_138_111()
            {
                if(_vector2Animation_138_111!= null)
                {
                    return _vector2Animation_138_111;
                }
                global::Microsoft.UI.Composition.Vector2KeyFrameAnimation result;
                _vector2Animation_138_111 = result = CreateVector2KeyFrameAnimation(0, new global::System.Numerics.Vector2(138, 111), HoldThenStepEasing());
                result.InsertKeyFrame(1, new global::System.Numerics.Vector2(138, 111), CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// The one moving value of the tree: from (-53.85, -75.01) to (316.15, 314.99), a
            /// change of (370, 390), eased so the band covers most of that distance early in the
            /// second.
            /// </summary>
            private global::Microsoft.UI.Composition.Vector2KeyFrameAnimation ShimmerSweepAnimation()
            {
                global::Microsoft.UI.Composition.Vector2KeyFrameAnimation result = CreateVector2KeyFrameAnimation(0, new global::System.Numerics.Vector2(-53.85f, -75.01f), HoldThenStepEasing());
                result.InsertKeyFrame(1, new global::System.Numerics.Vector2(316.15f, 314.99f), CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Cached constant (1, 1) for the caa.cup.ju() key of each container shape.
            /// </summary>
            private global::Microsoft.UI.Composition.Vector2KeyFrameAnimation Vector2Animation_1_1()
            {
                if(_vector2Animation_1_1!= null)
                {
                    return _vector2Animation_1_1;
                }
                global::Microsoft.UI.Composition.Vector2KeyFrameAnimation result;
                _vector2Animation_1_1 = result = CreateVector2KeyFrameAnimation(0, new global::System.Numerics.Vector2(1, 1), HoldThenStepEasing());
                result.InsertKeyFrame(1, new global::System.Numerics.Vector2(1, 1), CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Cached constant (138, 116), started twice on the border container.
            /// </summary>
            private global::Microsoft.UI.Composition.Vector2KeyFrameAnimation Vector2Animation_138_116()
            {
                if(_vector2Animation_138_116!= null)
                {
                    return _vector2Animation_138_116;
                }
                global::Microsoft.UI.Composition.Vector2KeyFrameAnimation result;
                _vector2Animation_138_116 = result = CreateVector2KeyFrameAnimation(0, new global::System.Numerics.Vector2(138, 116), HoldThenStepEasing());
                result.InsertKeyFrame(1, new global::System.Numerics.Vector2(138, 116), CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Cached constant (137, 110), used by the placeholder, mask and transform nodes.
            /// </summary>
            private global::Microsoft.UI.Composition.Vector2KeyFrameAnimation Vector2Animation_137_110()
            {
                if(_vector2Animation_137_110!= null)
                {
                    return _vector2Animation_137_110;
                }
                global::Microsoft.UI.Composition.Vector2KeyFrameAnimation result;
                _vector2Animation_137_110 = result = CreateVector2KeyFrameAnimation(0, new global::System.Numerics.Vector2(137, 110), HoldThenStepEasing());
                result.InsertKeyFrame(1, new global::System.Numerics.Vector2(137, 110), CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Three-component (1, 1, 0) for the transform visual's caa.cup.ju() key, where the
            /// container shapes get the two-component Vector2Animation_1_1.
            /// </summary>
            private global::Microsoft.UI.Composition.Vector3KeyFrameAnimation Vector3Animation_1_1_0()
            {
                global::Microsoft.UI.Composition.Vector3KeyFrameAnimation result = CreateVector3KeyFrameAnimation(0, new global::System.Numerics.Vector3(1, 1, 0), HoldThenStepEasing());
                result.InsertKeyFrame(1, new global::System.Numerics.Vector3(1, 1, 0), CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Cached constant (0, 0, 0, 255) for the border, placeholder and mask brushes.
            /// </summary>
            private global::Microsoft.UI.Composition.Vector4KeyFrameAnimation ColorAnimation_Black()
            {
                if(_colorAnimation_Black!= null)
                {
                    return _colorAnimation_Black;
                }
                global::Microsoft.UI.Composition.Vector4KeyFrameAnimation result;
                _colorAnimation_Black = result = CreateVector4KeyFrameAnimation(0, new global::System.Numerics.Vector4(0, 0, 0, 255), HoldThenStepEasing());
                result.InsertKeyFrame(1, new global::System.Numerics.Vector4(0, 0, 0, 255), CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Cached constant (255, 255, 255, 255) for the fill and shimmer brushes.
            /// </summary>
            private global::Microsoft.UI.Composition.Vector4KeyFrameAnimation ColorAnimation_White()
            {
                if(_colorAnimation_White!= null)
                {
                    return _colorAnimation_White;
                }
                global::Microsoft.UI.Composition.Vector4KeyFrameAnimation result;
                _colorAnimation_White = result = CreateVector4KeyFrameAnimation(0, new global::System.Numerics.Vector4(255, 255, 255, 255), HoldThenStepEasing());
                result.InsertKeyFrame(1, new global::System.Numerics.Vector4(255, 255, 255, 255), CubicBezierEasing());
                return result;
            }

            /// <summary>
            /// Builds the complete tree at once; animations are not started here, so the caller
            /// must call CreateAnimations afterwards, as TryCreateAnimatedVisual does.
            /// </summary>
            internal AnimatedVisual(global::Microsoft.UI.Composition.Compositor compositor)
            {
                _c = compositor;
                // Created before Root so every BindProperty call made while building the tree has
                // the shared expression to use.
                _reusableExpressionAnimation = compositor.CreateExpressionAnimation();
                // Fills _root and every cached field that CreateAnimations and DestroyAnimations
                // dereference.
                Root();
            }

            /// <summary>
            /// The root built in the constructor.
            /// </summary>
            public global::Microsoft.UI.Composition.Visual RootVisual => _root;

            public global::System.TimeSpan Duration => global::System.TimeSpan.FromTicks(DurationTicks);

            /// <summary>
            /// The card's 276 by 232 size, matching the surfaces, the shape visuals and the clip
            /// visual.
            /// </summary>
            public global::System.Numerics.Vector2 Size => new global::System.Numerics.Vector2(276, 232);

            /// <summary>
            /// Disposes only the root visual; the other composition objects are not disposed here.
            /// </summary>
            void global::System.IDisposable.Dispose()
            {
                _root?.Dispose();
            }

            /// <summary>
            /// Starts every keyframe animation on the cached nodes, each through the shared
            /// controller. Nearly all hold constant values; only the shimmer opacity and sweep
            /// change over time. Running it twice restarts the same keys.
            /// </summary>
            public void CreateAnimations()
            {
                // Each brush's property-set keys get animations matching the values stored by its
                // brush method.
                _cardBorderBrush.Properties.StartAnimation(caa.cup.xM(), ScalarAnimation_0p06(), GetAnimationController());
                _cardBorderBrush.Properties.StartAnimation(caa.cup.xm(), ScalarAnimation_1(), GetAnimationController());
                _cardBorderBrush.Properties.StartAnimation(caa.cup.aH(), ColorAnimation_Black(), GetAnimationController());
                _cardFillBrush.Properties.StartAnimation(caa.cup.xM(), ScalarAnimation_1(), GetAnimationController());
                _cardFillBrush.Properties.StartAnimation(caa.cup.xm(), ScalarAnimation_1(), GetAnimationController());
                _cardFillBrush.Properties.StartAnimation(caa.cup.aH(), ColorAnimation_White(), GetAnimationController());
                _placeholderBrush.Properties.StartAnimation(caa.cup.xM(), ScalarAnimation_0p08(), GetAnimationController());
                _placeholderBrush.Properties.StartAnimation(caa.cup.xm(), ScalarAnimation_1(), GetAnimationController());
                _placeholderBrush.Properties.StartAnimation(caa.cup.aH(), ColorAnimation_Black(), GetAnimationController());
                _shimmerBrush.Properties.StartAnimation(caa.cup.xM(), ShimmerOpacityAnimation(), GetAnimationController());
                _shimmerBrush.Properties.StartAnimation(caa.cup.aH(), ColorAnimation_White(), GetAnimationController());
                _maskBrush.Properties.StartAnimation(caa.cup.xM(), ScalarAnimation_1(), GetAnimationController());
                _maskBrush.Properties.StartAnimation(caa.cup.aH(), ColorAnimation_Black(), GetAnimationController());
                // Each container shape gets its caa.cup.xs() and caa.cup.ju() keys on the shape
                // itself and its caa.cup.xo() and Bw() keys on its property set, which the bound
                // expressions read.
                _borderContainerShape.StartAnimation(caa.cup.xs(), ScalarAnimation_0(), GetAnimationController());
                _borderContainerShape.StartAnimation(caa.cup.ju(), Vector2Animation_1_1(), GetAnimationController());
                _borderContainerShape.Properties.StartAnimation(caa.cup.xo(), Vector2Animation_138_116(), GetAnimationController());
                _borderContainerShape.Properties.StartAnimation(caa.cup.Bw(), Vector2Animation_138_116(), GetAnimationController());
                _fillContainerShape.StartAnimation(caa.cup.xs(), ScalarAnimation_0(), GetAnimationController());
                _fillContainerShape.StartAnimation(caa.cup.ju(), Vector2Animation_1_1(), GetAnimationController());
                _fillContainerShape.Properties.StartAnimation(caa.cup.xo(), Vector2Animation_137_115(), GetAnimationController());
                _fillContainerShape.Properties.StartAnimation(caa.cup.Bw(), Vector2Animation_138_116(), GetAnimationController());
                _placeholderContainerShape.StartAnimation(caa.cup.xs(), ScalarAnimation_0(), GetAnimationController());
                _placeholderContainerShape.StartAnimation(caa.cup.ju(), Vector2Animation_1_1(), GetAnimationController());
                _placeholderContainerShape.Properties.StartAnimation(caa.cup.xo(), Vector2Animation_137_110(), GetAnimationController());
                _placeholderContainerShape.Properties.StartAnimation(caa.cup.Bw(), Vector2Animation_138_111(), GetAnimationController());
                _shimmerContainerShape.StartAnimation(caa.cup.xs(), ScalarAnimation_45(), GetAnimationController());
                _shimmerContainerShape.StartAnimation(caa.cup.ju(), Vector2Animation_1_1(), GetAnimationController());
                _shimmerContainerShape.Properties.StartAnimation(caa.cup.xo(), Vector2Animation_80_200(), GetAnimationController());
                _shimmerContainerShape.Properties.StartAnimation(caa.cup.Bw(), ShimmerSweepAnimation(), GetAnimationController());
                _maskContainerShape.StartAnimation(caa.cup.xs(), ScalarAnimation_0(), GetAnimationController());
                _maskContainerShape.StartAnimation(caa.cup.ju(), Vector2Animation_1_1(), GetAnimationController());
                _maskContainerShape.Properties.StartAnimation(caa.cup.xo(), Vector2Animation_137_110(), GetAnimationController());
                _maskContainerShape.Properties.StartAnimation(caa.cup.Bw(), Vector2Animation_137_110(), GetAnimationController());
                // Gives the shared path geometry its path, shaping both the placeholder and the
                // mask sprites.
                _placeholderPathGeometry.StartAnimation(caa.cup.xT(), PlaceholderPathAnimation(), GetAnimationController());
                // Each of the three cached sprites holds (0, 0) on its caa.cup.xQ() key.
                _cardBorderSpriteShape.StartAnimation(caa.cup.xQ(), Vector2Animation_0_0(), GetAnimationController());
                _cardFillSpriteShape.StartAnimation(caa.cup.xQ(), Vector2Animation_0_0(), GetAnimationController());
                _shimmerSpriteShape.StartAnimation(caa.cup.xQ(), Vector2Animation_0_0(), GetAnimationController());
                // The shimmer layer and the two shape visuals hold a constant 1 on their
                // caa.cup.xt() key.
                _maskedShimmerLayer.StartAnimation(caa.cup.xt(), ScalarAnimation_1(), GetAnimationController());
                _maskedShimmerTransform.StartAnimation(caa.cup.xs(), ScalarAnimation_0(), GetAnimationController());
                _maskedShimmerTransform.StartAnimation(caa.cup.ju(), Vector3Animation_1_1_0(), GetAnimationController());
                _maskedShimmerTransform.Properties.StartAnimation(caa.cup.xo(), Vector2Animation_137_110(), GetAnimationController());
                _maskedShimmerTransform.Properties.StartAnimation(caa.cup.Bw(), Vector2Animation_138_111(), GetAnimationController());
                _shimmerShapeVisual.StartAnimation(caa.cup.xt(), ScalarAnimation_1(), GetAnimationController());
                _maskShapeVisual.StartAnimation(caa.cup.xt(), ScalarAnimation_1(), GetAnimationController());
            }

            /// <summary>
            /// Stops each key that CreateAnimations started, node by node in the same order; the
            /// tree itself stays built and can be animated again.
            /// </summary>
            public void DestroyAnimations()
            {
                // Stopping a key leaves it at the value the property then holds rather than
                // removing it from the tree.
                _cardBorderBrush.Properties.StopAnimation(caa.cup.xM());
                _cardBorderBrush.Properties.StopAnimation(caa.cup.xm());
                _cardBorderBrush.Properties.StopAnimation(caa.cup.aH());
                _cardFillBrush.Properties.StopAnimation(caa.cup.xM());
                _cardFillBrush.Properties.StopAnimation(caa.cup.xm());
                _cardFillBrush.Properties.StopAnimation(caa.cup.aH());
                _placeholderBrush.Properties.StopAnimation(caa.cup.xM());
                _placeholderBrush.Properties.StopAnimation(caa.cup.xm());
                _placeholderBrush.Properties.StopAnimation(caa.cup.aH());
                _shimmerBrush.Properties.StopAnimation(caa.cup.xM());
                _shimmerBrush.Properties.StopAnimation(caa.cup.aH());
                _maskBrush.Properties.StopAnimation(caa.cup.xM());
                _maskBrush.Properties.StopAnimation(caa.cup.aH());
                _borderContainerShape.StopAnimation(caa.cup.xs());
                _borderContainerShape.StopAnimation(caa.cup.ju());
                _borderContainerShape.Properties.StopAnimation(caa.cup.xo());
                _borderContainerShape.Properties.StopAnimation(caa.cup.Bw());
                _fillContainerShape.StopAnimation(caa.cup.xs());
                _fillContainerShape.StopAnimation(caa.cup.ju());
                _fillContainerShape.Properties.StopAnimation(caa.cup.xo());
                _fillContainerShape.Properties.StopAnimation(caa.cup.Bw());
                _placeholderContainerShape.StopAnimation(caa.cup.xs());
                _placeholderContainerShape.StopAnimation(caa.cup.ju());
                _placeholderContainerShape.Properties.StopAnimation(caa.cup.xo());
                _placeholderContainerShape.Properties.StopAnimation(caa.cup.Bw());
                _shimmerContainerShape.StopAnimation(caa.cup.xs());
                _shimmerContainerShape.StopAnimation(caa.cup.ju());
                _shimmerContainerShape.Properties.StopAnimation(caa.cup.xo());
                _shimmerContainerShape.Properties.StopAnimation(caa.cup.Bw());
                _maskContainerShape.StopAnimation(caa.cup.xs());
                _maskContainerShape.StopAnimation(caa.cup.ju());
                _maskContainerShape.Properties.StopAnimation(caa.cup.xo());
                _maskContainerShape.Properties.StopAnimation(caa.cup.Bw());
                _placeholderPathGeometry.StopAnimation(caa.cup.xT());
                _cardBorderSpriteShape.StopAnimation(caa.cup.xQ());
                _cardFillSpriteShape.StopAnimation(caa.cup.xQ());
                _shimmerSpriteShape.StopAnimation(caa.cup.xQ());
                _maskedShimmerLayer.StopAnimation(caa.cup.xt());
                _maskedShimmerTransform.StopAnimation(caa.cup.xs());
                _maskedShimmerTransform.StopAnimation(caa.cup.ju());
                _maskedShimmerTransform.Properties.StopAnimation(caa.cup.xo());
                _maskedShimmerTransform.Properties.StopAnimation(caa.cup.Bw());
                _shimmerShapeVisual.StopAnimation(caa.cup.xt());
                _maskShapeVisual.StopAnimation(caa.cup.xt());
            }
        }
    }
}
#pragma warning restore 0108
