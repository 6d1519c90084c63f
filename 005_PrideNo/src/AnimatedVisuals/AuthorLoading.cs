/*
 * Builds a one-second, 276 by 80 composition animation made of a rounded card outline and fill,
 * two rounded bars and a circle, and a rotated rectangle whose pixels are kept only where a copy
 * of the bar and circle shapes is drawn. AuthorLoading implements the WinUI animated visual source
 * interfaces. Its TryCreateAnimatedVisual constructs the nested AnimatedVisual, whose constructor
 * builds the whole tree through the Make_ methods starting at Make_Root, and then calls
 * CreateAnimations. CreateAnimations binds every key-frame animation to one paused
 * AnimationController, whose progress comes from an expression referencing the root visual. The
 * Make_ methods share state through fields: each caching method stores its object before building
 * children, so later callers and CreateAnimations reach the same instances.
 */
namespace AnimatedVisuals
{
#pragma warning disable

/// <summary>
/// Reports fixed timing of 60 frames at 60 frames per second and builds a new AnimatedVisual for
/// each compositor it is given. The class keeps no state of its own, so every call to
/// TryCreateAnimatedVisual yields an independent tree with its own controller and cached objects.
/// </summary>
public sealed class AuthorLoading : global::Microsoft.UI.Xaml.Controls.IAnimatedVisualSource, global::Microsoft.UI.Xaml.Controls.IAnimatedVisualSource2
{
    /// <summary>
    /// One second in ticks: 10,000,000 divided by (60 frames / 60 frames per second), which is
    /// 10,000,000 / 1 = 10,000,000. The nested class uses this same constant as the duration of
    /// every key-frame animation it creates, so changing it changes the reported Duration and each
    /// animation's length together.
    /// </summary>
    internal const long Duration_ticks = (long)(10000000F / (60F / 60F));

    // Creates an IAnimatedVisual without returning any diagnostic information it may have generated.
    //
    // compositor: The compositor that will own the animation. This will typically be the
    // compositor returned by ElementCompositionPreview.GetElementVisual(uiElement).Compositor,
    // but careful - that property can be null under certain circumstances.
    public global::Microsoft.UI.Xaml.Controls.IAnimatedVisual TryCreateAnimatedVisual(global::Microsoft.UI.Composition.Compositor compositor)
    {
        // The diagnostics value is discarded; the two-argument overload always sets it to null in
        // any case.
        object diagnostics = null;
        return this.TryCreateAnimatedVisual(compositor, out diagnostics);
    }

    // Creates an IAnimatedVisual.
    //
    // compositor: The compositor that will own the animation. This will typically be the
    // compositor returned by ElementCompositionPreview.GetElementVisual(uiElement).Compositor,
    // but careful - that property can be null under certain circumstances.
    //
    // diagnostics: Diagnostic information about the AnimatedVisual can be reported here, or null
    // if no diagnostic information is desired.
    public global::Microsoft.UI.Xaml.Controls.IAnimatedVisual TryCreateAnimatedVisual(global::Microsoft.UI.Composition.Compositor compositor, out object diagnostics)
    {
        // No diagnostics are produced, so callers of either overload always receive null here.
        diagnostics = null;
        // The constructor stores the compositor and immediately calls CreateExpressionAnimation on
        // it, so a null compositor throws at that point, before any tree is built. On success
        // every field that CreateAnimations reads has already been filled.
        var result = new AnimatedVisual(compositor);
        // Must come after construction: CreateAnimations reads fields such as _borderBrush and
        // _shimmerContainer, which only the Make_Root build fills, and it attaches every key-frame
        // animation to the shared paused controller before the visual is handed back.
        result.CreateAnimations();
        return result;
    }

    /// <summary>
    /// 60 frames at 60 frames per second gives exactly one second, the same length as
    /// Duration_ticks and as the Duration property below.
    /// </summary>
    public double FrameCount => 60D;
    public double Framerate => 60D;
    public global::System.TimeSpan Duration => global::System.TimeSpan.FromTicks(Duration_ticks);
    /// <summary>
    /// Normalized progress is the frame divided by the frame count: frame 30 gives 0.5 and frame 60
    /// gives 1.0. The input is not clamped, so frames outside 0 to 60 map outside 0 to 1.
    /// </summary>
    public double FrameToProgress(double frameNumber) => frameNumber / 60D;
    /// <summary>
    /// Each read builds a new, empty dictionary, so the animation exposes no named markers.
    /// </summary>
    public global::System.Collections.Generic.IReadOnlyDictionary<string, double> Markers => new global::System.Collections.Generic.Dictionary<string, double>();
    public void SetColorProperty(string propertyName, Windows.UI.Color value)
    {
    }

    public void SetScalarProperty(string propertyName, double value)
    {
    }

    /// <summary>
    /// One live instance of the loading animation. Fields cache the objects that CreateAnimations
    /// and DestroyAnimations must reach after construction, plus the key-frame animations and
    /// easing functions shared between several targets. Objects needed only once are built fresh,
    /// without a field.
    /// </summary>
    sealed class AnimatedVisual : global::Microsoft.UI.Xaml.Controls.IAnimatedVisual, global::System.IDisposable, global::Microsoft.UI.Xaml.Controls.IAnimatedVisual2
    {
        const long c_durationTicks = (long)(10000000F / (60F / 60F));
        /// <summary>
        /// The compositor that creates every composition object in this tree.
        /// </summary>
        readonly global::Microsoft.UI.Composition.Compositor _c;
        /// <summary>
        /// A single expression animation reused for every StartExpressionAnimation call; see that
        /// method for why its parameters are cleared on each use.
        /// </summary>
        readonly global::Microsoft.UI.Composition.ExpressionAnimation _expressionAnimation;
        /// <summary>
        /// Created lazily by Make_ProgressController, then shared by every key-frame animation
        /// started in CreateAnimations, so all of them move from one progress value.
        /// </summary>
        global::Microsoft.UI.Composition.AnimationController _progressController;
        /// <summary>
        /// The five color brushes keep a Color entry and a TrimEnd entry in their property sets.
        /// The border, background and placeholder brushes also keep a TrimOffset entry.
        /// CreateAnimations animates these entries, and each brush's own Color is computed from
        /// them by an expression.
        /// </summary>
        global::Microsoft.UI.Composition.CompositionColorBrush _borderBrush;
        global::Microsoft.UI.Composition.CompositionColorBrush _backgroundBrush;
        global::Microsoft.UI.Composition.CompositionColorBrush _placeholderBrush;
        global::Microsoft.UI.Composition.CompositionColorBrush _shimmerBrush;
        global::Microsoft.UI.Composition.CompositionColorBrush _placeholderMaskBrush;
        /// <summary>
        /// Each of the five container shapes carries Offset and Size entries in its property set.
        /// The container's Scale and TransformMatrix are expressions over those entries, and
        /// CreateAnimations animates RotationAngle and ScaleVector on the container and Offset and
        /// Size in its property set.
        /// </summary>
        global::Microsoft.UI.Composition.CompositionContainerShape _borderContainer;
        global::Microsoft.UI.Composition.CompositionContainerShape _backgroundContainer;
        global::Microsoft.UI.Composition.CompositionContainerShape _placeholderContainer;
        global::Microsoft.UI.Composition.CompositionContainerShape _shimmerContainer;
        global::Microsoft.UI.Composition.CompositionContainerShape _placeholderMaskContainer;
        /// <summary>
        /// Paths used as key-frame values for the two path geometries below.
        /// </summary>
        global::Microsoft.UI.Composition.CompositionPath _borderPath;
        global::Microsoft.UI.Composition.CompositionPath _placeholderPath;
        /// <summary>
        /// Both geometries are created without a path. Their paths come only from the path
        /// animations started in CreateAnimations. _placeholderGeometry is shared by the visible
        /// placeholder shape and by the mask shape, so one animation shapes both.
        /// </summary>
        global::Microsoft.UI.Composition.CompositionPathGeometry _borderGeometry;
        global::Microsoft.UI.Composition.CompositionPathGeometry _placeholderGeometry;
        global::Microsoft.UI.Composition.CompositionSpriteShape _backgroundShape;
        global::Microsoft.UI.Composition.CompositionSpriteShape _shimmerShape;
        /// <summary>
        /// _maskedContainer holds the shimmer masked to the placeholders and is the upper child of
        /// _root. _maskedContentContainer sits inside it and carries the same Offset and Size
        /// values as _placeholderContainer.
        /// </summary>
        global::Microsoft.UI.Composition.ContainerVisual _maskedContainer;
        global::Microsoft.UI.Composition.ContainerVisual _maskedContentContainer;
        /// <summary>
        /// The visual exposed through RootVisual. Its property set holds the Progress scalar
        /// referenced by the controller's expression.
        /// </summary>
        global::Microsoft.UI.Composition.ContainerVisual _root;
        /// <summary>
        /// Shared easing functions: the step function is attached to every key frame at progress 0
        /// and the cubic Bézier to every key frame at progress 1.
        /// </summary>
        global::Microsoft.UI.Composition.CubicBezierEasingFunction _cubicBezierEasingFunction;
        /// <summary>
        /// Key-frame animations that hold one constant at both ends and are attached to several
        /// targets, so each is built once and cached.
        /// </summary>
        global::Microsoft.UI.Composition.ScalarKeyFrameAnimation _zeroScalarAnimation;
        global::Microsoft.UI.Composition.ScalarKeyFrameAnimation _oneScalarAnimation;
        global::Microsoft.UI.Composition.ShapeVisual _shimmerShapeVisual;
        global::Microsoft.UI.Composition.ShapeVisual _maskShapeVisual;
        global::Microsoft.UI.Composition.StepEasingFunction _stepThenHoldEasingFunction;
        global::Microsoft.UI.Composition.Vector2KeyFrameAnimation _zeroVector2Animation;
        global::Microsoft.UI.Composition.Vector2KeyFrameAnimation _placeholderSizeAnimation;
        global::Microsoft.UI.Composition.Vector2KeyFrameAnimation _unitScaleAnimation;
        global::Microsoft.UI.Composition.Vector2KeyFrameAnimation _borderOffsetAnimation;
        global::Microsoft.UI.Composition.Vector2KeyFrameAnimation _placeholderOffsetAnimation;
        global::Microsoft.UI.Composition.Vector4KeyFrameAnimation _blackColorAnimation;
        global::Microsoft.UI.Composition.Vector4KeyFrameAnimation _whiteColorAnimation;

        // Animates the property with an expression.
        void StartExpressionAnimation(global::Microsoft.UI.Composition.CompositionObject target, string animatedPropertyName, string expression, string referenceParameterName, global::Microsoft.UI.Composition.CompositionObject referencedObject)
        {
            // The same expression animation object serves every target in this class, so clearing
            // first stops a reference parameter bound by an earlier call from staying bound into
            // this one.
            _expressionAnimation.ClearAllParameters();
            _expressionAnimation.Expression = expression;
            // The parameter name has to match the name used inside the expression string, or the
            // expression cannot resolve the referenced object.
            _expressionAnimation.SetReferenceParameter(referenceParameterName, referencedObject);
            // Every caller except Make_ProgressController passes the target itself, or the
            // target's own property set, as the referenced object, so those expressions read
            // values stored on the same object they drive.
            target.StartAnimation(animatedPropertyName, _expressionAnimation);
        }

        // Creates a PathKeyFrameAnimation
        global::Microsoft.UI.Composition.PathKeyFrameAnimation CreateAnimatedPath(float initialProgress, global::Microsoft.UI.Composition.CompositionPath pathKeyframe1, global::Microsoft.UI.Composition.CompositionEasingFunction easingFunction)
        {
            // Each Create helper in this group sets the one-second duration and the first key
            // frame. Callers then insert the key frame at progress 1. Progress here is the
            // normalized 0 to 1 position on the animation's timeline, not seconds.
            var result = _c.CreatePathKeyFrameAnimation();
            // Duration_ticks is the outer class's constant, so every key-frame animation is
            // exactly as long as the Duration reported by the source.
            result.Duration = global::System.TimeSpan.FromTicks(Duration_ticks);
            result.InsertKeyFrame(initialProgress, pathKeyframe1, easingFunction);
            return result;
        }

        // Creates a ScalarKeyFrameAnimation
        global::Microsoft.UI.Composition.ScalarKeyFrameAnimation CreateAnimatedScalar(float initialProgress, float initialValue, global::Microsoft.UI.Composition.CompositionEasingFunction easingFunction)
        {
            // Scalar version of the same pattern; used for TrimEnd, TrimOffset, RotationAngle and
            // Opacity targets in CreateAnimations.
            var result = _c.CreateScalarKeyFrameAnimation();
            result.Duration = global::System.TimeSpan.FromTicks(Duration_ticks);
            result.InsertKeyFrame(initialProgress, initialValue, easingFunction);
            return result;
        }

        // Creates a Vector2KeyFrameAnimation
        global::Microsoft.UI.Composition.Vector2KeyFrameAnimation CreateAnimatedVector2(float initialProgress, global::System.Numerics.Vector2 initialValue, global::Microsoft.UI.Composition.CompositionEasingFunction easingFunction)
        {
            // Vector2 version, used for the Offset, Size and ScaleVector values on container
            // shapes and for the masked content container's Offset and Size.
            var result = _c.CreateVector2KeyFrameAnimation();
            result.Duration = global::System.TimeSpan.FromTicks(Duration_ticks);
            result.InsertKeyFrame(initialProgress, initialValue, easingFunction);
            return result;
        }

        // Creates a Vector3KeyFrameAnimation
        global::Microsoft.UI.Composition.Vector3KeyFrameAnimation CreateAnimatedVector3(float initialProgress, global::System.Numerics.Vector3 initialValue, global::Microsoft.UI.Composition.CompositionEasingFunction easingFunction)
        {
            // Vector3 version, used only by Make_VisualScaleAnimation for the scale of a
            // ContainerVisual.
            var result = _c.CreateVector3KeyFrameAnimation();
            result.Duration = global::System.TimeSpan.FromTicks(Duration_ticks);
            result.InsertKeyFrame(initialProgress, initialValue, easingFunction);
            return result;
        }

        // Creates a Vector4KeyFrameAnimation
        global::Microsoft.UI.Composition.Vector4KeyFrameAnimation CreateAnimatedVector4(float initialProgress, global::System.Numerics.Vector4 initialValue, global::Microsoft.UI.Composition.CompositionEasingFunction easingFunction)
        {
            // Vector4 version, used for the colors, whose channels are stored on a 0 to 255 scale.
            var result = _c.CreateVector4KeyFrameAnimation();
            result.Duration = global::System.TimeSpan.FromTicks(Duration_ticks);
            result.InsertKeyFrame(initialProgress, initialValue, easingFunction);
            return result;
        }

        // Creates the controller that drives all animations by progress.
        global::Microsoft.UI.Composition.AnimationController Make_ProgressController()
        {
            // Cached: CreateAnimations calls this once for each animation it starts, and every
            // call must return the same controller so that all animations share one progress.
            if (_progressController is object)
            {
                return _progressController;
            }

            // The field is set before the expression starts, so the StartExpressionAnimation call
            // below binds to this new controller.
            var animationController = _progressController = _c.CreateAnimationController();
            // Paused so the controller does not move on its own clock; its Progress is then set
            // only by the expression started on the next line.
            animationController.Pause();
            // Binds the controller's Progress to an expression that references _root. _root
            // already exists here because the constructor runs Make_Root before
            // TryCreateAnimatedVisual calls CreateAnimations.
            StartExpressionAnimation(_progressController, PropertyNames.Progress(), PropertyNames.ProgressExpression(), PropertyNames.ProgressReference(), _root);
            return animationController;
        }

        // Border ring.
        global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_Border()
        {
            // Groups the inner and outer outlines with the Alternate rule, so points inside both
            // figures are unfilled. Only the 1-unit ring between the 276 by 80 outer edge and the
            // 274 by 78 inner edge is painted.
            var result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreateGroup(null, new global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry[]{Geometry_BorderInner(), Geometry_BorderOuter()}, global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Alternate);
            return result;
        }

        // Inner edge of the border.
        global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_BorderInner()
        {
            using (var canvasPathBuilder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null))
            {
                // The inner outline spans x 1 to 275 and y 1 to 79 with corner radius 7. Each
                // corner's control points sit 3.87 from the arc ends, since 7 × 0.5523 ≈ 3.87, the
                // usual cubic approximation of a quarter circle.
                canvasPathBuilder.BeginFigure(new global::System.Numerics.Vector2(8F, 1F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(4.13F, 1F), new global::System.Numerics.Vector2(1F, 4.13F), new global::System.Numerics.Vector2(1F, 8F));
                // Straight sides are written as cubic curves whose control points lie on their
                // endpoints, which traces a straight line.
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(1F, 8F), new global::System.Numerics.Vector2(1F, 72F), new global::System.Numerics.Vector2(1F, 72F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(1F, 75.87F), new global::System.Numerics.Vector2(4.13F, 79F), new global::System.Numerics.Vector2(8F, 79F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(8F, 79F), new global::System.Numerics.Vector2(268F, 79F), new global::System.Numerics.Vector2(268F, 79F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(271.87F, 79F), new global::System.Numerics.Vector2(275F, 75.87F), new global::System.Numerics.Vector2(275F, 72F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(275F, 72F), new global::System.Numerics.Vector2(275F, 8F), new global::System.Numerics.Vector2(275F, 8F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(275F, 4.13F), new global::System.Numerics.Vector2(271.87F, 1F), new global::System.Numerics.Vector2(268F, 1F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(268F, 1F), new global::System.Numerics.Vector2(8F, 1F), new global::System.Numerics.Vector2(8F, 1F));
                // A zero-length segment: every point equals the start (8, 1), so it adds nothing
                // to the outline before the figure is closed.
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(8F, 1F), new global::System.Numerics.Vector2(8F, 1F), new global::System.Numerics.Vector2(8F, 1F));
                canvasPathBuilder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                // CreatePath reads the finished figure from the builder; the using block then
                // disposes the builder, while the returned geometry stays valid.
                var result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(canvasPathBuilder);
                return result;
            }
        }

        // Outer edge of the border.
        global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_BorderOuter()
        {
            using (var canvasPathBuilder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null))
            {
                // The outer outline spans x 0 to 276 and y 0 to 80 with corner radius 8. Its
                // control offset is 4.42, which is 8 × 0.5523.
                canvasPathBuilder.BeginFigure(new global::System.Numerics.Vector2(8F, 0F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(3.58F, 0F), new global::System.Numerics.Vector2(0F, 3.58F), new global::System.Numerics.Vector2(0F, 8F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(0F, 8F), new global::System.Numerics.Vector2(0F, 72F), new global::System.Numerics.Vector2(0F, 72F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(0F, 76.42F), new global::System.Numerics.Vector2(3.58F, 80F), new global::System.Numerics.Vector2(8F, 80F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(8F, 80F), new global::System.Numerics.Vector2(268F, 80F), new global::System.Numerics.Vector2(268F, 80F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(272.42F, 80F), new global::System.Numerics.Vector2(276F, 76.42F), new global::System.Numerics.Vector2(276F, 72F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(276F, 72F), new global::System.Numerics.Vector2(276F, 8F), new global::System.Numerics.Vector2(276F, 8F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(276F, 3.58F), new global::System.Numerics.Vector2(272.42F, 0F), new global::System.Numerics.Vector2(268F, 0F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(268F, 0F), new global::System.Numerics.Vector2(8F, 0F), new global::System.Numerics.Vector2(8F, 0F));
                // Zero-length closing segment at the start point (8, 0), matching the one on the
                // inner outline.
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(8F, 0F), new global::System.Numerics.Vector2(8F, 0F), new global::System.Numerics.Vector2(8F, 0F));
                canvasPathBuilder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                var result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(canvasPathBuilder);
                return result;
            }
        }

        // Card background.
        global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_Background()
        {
            using (var canvasPathBuilder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null))
            {
                // The background uses plain lines for its straight edges. It spans x 0 to 274 and
                // y 0 to 78 with corner radius 7; 7 − 3.14 = 3.86 ≈ 7 × 0.5523. That is the same
                // size and radius as the border's inner outline.
                canvasPathBuilder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                canvasPathBuilder.BeginFigure(new global::System.Numerics.Vector2(274F, 7F));
                canvasPathBuilder.AddLine(new global::System.Numerics.Vector2(274F, 71F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(274F, 74.86F), new global::System.Numerics.Vector2(270.86F, 78F), new global::System.Numerics.Vector2(267F, 78F));
                canvasPathBuilder.AddLine(new global::System.Numerics.Vector2(7F, 78F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(3.14F, 78F), new global::System.Numerics.Vector2(0F, 74.86F), new global::System.Numerics.Vector2(0F, 71F));
                canvasPathBuilder.AddLine(new global::System.Numerics.Vector2(0F, 7F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(0F, 3.14F), new global::System.Numerics.Vector2(3.14F, 0F), new global::System.Numerics.Vector2(7F, 0F));
                canvasPathBuilder.AddLine(new global::System.Numerics.Vector2(267F, 0F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(270.86F, 0F), new global::System.Numerics.Vector2(274F, 3.14F), new global::System.Numerics.Vector2(274F, 7F));
                canvasPathBuilder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                // The figure starts and ends at (274, 7), so Closed adds no extra edge.
                var result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(canvasPathBuilder);
                return result;
            }
        }

        // Placeholder bars and circle.
        global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_Placeholders()
        {
            // The bars and the circle do not overlap: the circle covers x 0 to 56, and both bars
            // start at x 64. The Winding rule therefore changes nothing visible here. Together the
            // three shapes span x 0 to 192 and y 0 to 56.
            var result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreateGroup(null, new global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry[]{Geometry_ShortBar(), Geometry_LongBar(), Geometry_Circle()}, global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
            return result;
        }

        // Short bar.
        global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_ShortBar()
        {
            using (var canvasPathBuilder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null))
            {
                canvasPathBuilder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                // Short bar: x 64 to 128 and y 37 to 53, a 64 by 16 rectangle with corner radius
                // 4. Its control offset 2.21 ≈ 4 × 0.5523.
                canvasPathBuilder.BeginFigure(new global::System.Numerics.Vector2(64F, 41F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(64F, 38.79F), new global::System.Numerics.Vector2(65.79F, 37F), new global::System.Numerics.Vector2(68F, 37F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(68F, 37F), new global::System.Numerics.Vector2(124F, 37F), new global::System.Numerics.Vector2(124F, 37F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(126.21F, 37F), new global::System.Numerics.Vector2(128F, 38.79F), new global::System.Numerics.Vector2(128F, 41F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(128F, 41F), new global::System.Numerics.Vector2(128F, 49F), new global::System.Numerics.Vector2(128F, 49F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(128F, 51.21F), new global::System.Numerics.Vector2(126.21F, 53F), new global::System.Numerics.Vector2(124F, 53F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(124F, 53F), new global::System.Numerics.Vector2(68F, 53F), new global::System.Numerics.Vector2(68F, 53F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(65.79F, 53F), new global::System.Numerics.Vector2(64F, 51.21F), new global::System.Numerics.Vector2(64F, 49F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(64F, 49F), new global::System.Numerics.Vector2(64F, 41F), new global::System.Numerics.Vector2(64F, 41F));
                // Zero-length segment back at the start point (64, 41) before closing.
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(64F, 41F), new global::System.Numerics.Vector2(64F, 41F), new global::System.Numerics.Vector2(64F, 41F));
                canvasPathBuilder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                var result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(canvasPathBuilder);
                return result;
            }
        }

        // Long bar.
        global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_LongBar()
        {
            using (var canvasPathBuilder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null))
            {
                canvasPathBuilder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                // Long bar: x 64 to 192 and y 8 to 24, so 128 by 16, twice the short bar's width,
                // with the same radius 4.
                canvasPathBuilder.BeginFigure(new global::System.Numerics.Vector2(64F, 12F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(64F, 9.79F), new global::System.Numerics.Vector2(65.79F, 8F), new global::System.Numerics.Vector2(68F, 8F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(68F, 8F), new global::System.Numerics.Vector2(188F, 8F), new global::System.Numerics.Vector2(188F, 8F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(190.21F, 8F), new global::System.Numerics.Vector2(192F, 9.79F), new global::System.Numerics.Vector2(192F, 12F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(192F, 12F), new global::System.Numerics.Vector2(192F, 20F), new global::System.Numerics.Vector2(192F, 20F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(192F, 22.21F), new global::System.Numerics.Vector2(190.21F, 24F), new global::System.Numerics.Vector2(188F, 24F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(188F, 24F), new global::System.Numerics.Vector2(68F, 24F), new global::System.Numerics.Vector2(68F, 24F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(65.79F, 24F), new global::System.Numerics.Vector2(64F, 22.21F), new global::System.Numerics.Vector2(64F, 20F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(64F, 20F), new global::System.Numerics.Vector2(64F, 12F), new global::System.Numerics.Vector2(64F, 12F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(64F, 12F), new global::System.Numerics.Vector2(64F, 12F), new global::System.Numerics.Vector2(64F, 12F));
                canvasPathBuilder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                var result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(canvasPathBuilder);
                return result;
            }
        }

        // Circle.
        global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_Circle()
        {
            using (var canvasPathBuilder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null))
            {
                canvasPathBuilder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                // Circle of diameter 56 centred on (28, 28), drawn as four quarter arcs. Each
                // arc's control offset is 15.46 ≈ 28 × 0.5523.
                canvasPathBuilder.BeginFigure(new global::System.Numerics.Vector2(0F, 28F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(0F, 12.54F), new global::System.Numerics.Vector2(12.54F, 0F), new global::System.Numerics.Vector2(28F, 0F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(43.46F, 0F), new global::System.Numerics.Vector2(56F, 12.54F), new global::System.Numerics.Vector2(56F, 28F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(56F, 43.46F), new global::System.Numerics.Vector2(43.46F, 56F), new global::System.Numerics.Vector2(28F, 56F));
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(12.54F, 56F), new global::System.Numerics.Vector2(0F, 43.46F), new global::System.Numerics.Vector2(0F, 28F));
                // Zero-length segment at the start point (0, 28), as in the other figures.
                canvasPathBuilder.AddCubicBezier(new global::System.Numerics.Vector2(0F, 28F), new global::System.Numerics.Vector2(0F, 28F), new global::System.Numerics.Vector2(0F, 28F));
                canvasPathBuilder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                var result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(canvasPathBuilder);
                return result;
            }
        }

        // Shimmer band.
        global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_Shimmer()
        {
            using (var canvasPathBuilder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null))
            {
                canvasPathBuilder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                // An axis-aligned 160 by 400 rectangle. The shimmer container rotates it and
                // drives its Offset and Size entries over the 276 by 80 area.
                canvasPathBuilder.BeginFigure(new global::System.Numerics.Vector2(160F, 0F));
                canvasPathBuilder.AddLine(new global::System.Numerics.Vector2(160F, 400F));
                canvasPathBuilder.AddLine(new global::System.Numerics.Vector2(0F, 400F));
                canvasPathBuilder.AddLine(new global::System.Numerics.Vector2(0F, 0F));
                canvasPathBuilder.AddLine(new global::System.Numerics.Vector2(160F, 0F));
                canvasPathBuilder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                var result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(canvasPathBuilder);
                return result;
            }
        }

        // Creates the _borderBrush.
        global::Microsoft.UI.Composition.CompositionColorBrush Make_BorderBrush()
        {
            // Every Make_ method with a backing field checks that field first and returns the
            // stored object. This lets repeated calls from other builders and from
            // CreateAnimations share one instance instead of creating duplicates that no animation
            // would reach.
            if (_borderBrush is object)
            {
                return _borderBrush;
            }

            // The field is set first, then the entries are inserted into the brush's own property
            // set. The expression on Color reads those entries.
            var result = _borderBrush = _c.CreateColorBrush();
            var resultProperties = result.Properties;
            // Channels use a 0 to 255 scale, so (0, 0, 0, 255) here. _blackColorAnimation holds
            // this entry at the same value once CreateAnimations runs.
            resultProperties.InsertVector4(PropertyNames.Color(), new global::System.Numerics.Vector4(0F, 0F, 0F, 255F));
            // The starting TrimEnd of 0.06 equals both key frames of Make_BorderOpacityAnimation,
            // so attaching that animation does not change the value.
            resultProperties.InsertScalar(PropertyNames.TrimEnd(), 0.06F);
            resultProperties.InsertScalar(PropertyNames.TrimOffset(), 1F);
            // The brush's painted Color comes from ColorExpression over this property set. To
            // change the color, change the stored Color entry or its animation; a value written to
            // the brush's Color would be overridden by the running expression.
            StartExpressionAnimation(result, PropertyNames.Color(), PropertyNames.ColorExpression(), PropertyNames.ReferenceName(), resultProperties);
            return result;
        }

        // Creates the _backgroundBrush.
        global::Microsoft.UI.Composition.CompositionColorBrush Make_BackgroundBrush()
        {
            if (_backgroundBrush is object)
            {
                return _backgroundBrush;
            }

            var result = _backgroundBrush = _c.CreateColorBrush();
            var resultProperties = result.Properties;
            // White, 255 on every channel, with TrimEnd and TrimOffset at 1. These match
            // _whiteColorAnimation and _oneScalarAnimation, which CreateAnimations attaches to
            // these entries.
            resultProperties.InsertVector4(PropertyNames.Color(), new global::System.Numerics.Vector4(255F, 255F, 255F, 255F));
            resultProperties.InsertScalar(PropertyNames.TrimEnd(), 1F);
            resultProperties.InsertScalar(PropertyNames.TrimOffset(), 1F);
            StartExpressionAnimation(result, PropertyNames.Color(), PropertyNames.ColorExpression(), PropertyNames.ReferenceName(), resultProperties);
            return result;
        }

        // Creates the _placeholderBrush.
        global::Microsoft.UI.Composition.CompositionColorBrush Make_PlaceholderBrush()
        {
            if (_placeholderBrush is object)
            {
                return _placeholderBrush;
            }

            var result = _placeholderBrush = _c.CreateColorBrush();
            var resultProperties = result.Properties;
            resultProperties.InsertVector4(PropertyNames.Color(), new global::System.Numerics.Vector4(0F, 0F, 0F, 255F));
            // The starting TrimEnd of 0.08 equals both key frames of
            // Make_PlaceholderOpacityAnimation.
            resultProperties.InsertScalar(PropertyNames.TrimEnd(), 0.08F);
            resultProperties.InsertScalar(PropertyNames.TrimOffset(), 1F);
            StartExpressionAnimation(result, PropertyNames.Color(), PropertyNames.ColorExpression(), PropertyNames.ReferenceName(), resultProperties);
            return result;
        }

        // Creates the _shimmerBrush.
        global::Microsoft.UI.Composition.CompositionColorBrush Make_ShimmerBrush()
        {
            if (_shimmerBrush is object)
            {
                return _shimmerBrush;
            }

            var result = _shimmerBrush = _c.CreateColorBrush();
            var resultProperties = result.Properties;
            resultProperties.InsertVector4(PropertyNames.Color(), new global::System.Numerics.Vector4(255F, 255F, 255F, 255F));
            // TrimEnd starts at 0.16, the first key frame of Make_ShimmerOpacityAnimation, which
            // carries it toward 0.04.
            resultProperties.InsertScalar(PropertyNames.TrimEnd(), 0.16F);
            // Unlike the three brushes above, this brush and the mask brush insert no TrimOffset
            // and use MaskColorExpression. CreateAnimations likewise animates no TrimOffset on
            // either of them.
            StartExpressionAnimation(result, PropertyNames.Color(), PropertyNames.MaskColorExpression(), PropertyNames.ReferenceName(), resultProperties);
            return result;
        }

        // Creates the _placeholderMaskBrush.
        global::Microsoft.UI.Composition.CompositionColorBrush Make_PlaceholderMaskBrush()
        {
            if (_placeholderMaskBrush is object)
            {
                return _placeholderMaskBrush;
            }

            var result = _placeholderMaskBrush = _c.CreateColorBrush();
            var resultProperties = result.Properties;
            // Black with TrimEnd 1. This brush paints the copy of the placeholder shapes that is
            // captured as the mask, so the alpha of its resulting color decides where the shimmer
            // survives the composite effect.
            resultProperties.InsertVector4(PropertyNames.Color(), new global::System.Numerics.Vector4(0F, 0F, 0F, 255F));
            resultProperties.InsertScalar(PropertyNames.TrimEnd(), 1F);
            StartExpressionAnimation(result, PropertyNames.Color(), PropertyNames.MaskColorExpression(), PropertyNames.ReferenceName(), resultProperties);
            return result;
        }

        // Creates the _borderContainer.
        global::Microsoft.UI.Composition.CompositionContainerShape Make_BorderContainer()
        {
            if (_borderContainer is object)
            {
                return _borderContainer;
            }

            // The field is assigned before the shape is added and before the expressions start.
            // The StartExpressionAnimation calls below therefore pass this container, not null.
            var result = _borderContainer = _c.CreateContainerShape();
            var resultProperties = result.Properties;
            // Offset and Size live in the property set rather than on the shape itself. The Scale
            // and TransformMatrix expressions below read them, and CreateAnimations holds both at
            // (138, 40) with _borderOffsetAnimation.
            resultProperties.InsertVector2(PropertyNames.Offset(), new global::System.Numerics.Vector2(138F, 40F));
            resultProperties.InsertVector2(PropertyNames.Size(), new global::System.Numerics.Vector2(138F, 40F));
            // Building the border sprite here also fills the _borderGeometry and _borderBrush
            // fields that CreateAnimations uses.
            result.Shapes.Add(Make_BorderShape());
            StartExpressionAnimation(result, PropertyNames.Scale(), PropertyNames.ScaleExpression(), PropertyNames.ReferenceName(), _borderContainer);
            StartExpressionAnimation(result, PropertyNames.TransformMatrix(), PropertyNames.TransformMatrixExpression(), PropertyNames.ReferenceName(), _borderContainer);
            return result;
        }

        // Creates the _backgroundContainer.
        global::Microsoft.UI.Composition.CompositionContainerShape Make_BackgroundContainer()
        {
            if (_backgroundContainer is object)
            {
                return _backgroundContainer;
            }

            var result = _backgroundContainer = _c.CreateContainerShape();
            var resultProperties = result.Properties;
            // Offset is (137, 39), one less on each axis than the border's (138, 40), while Size
            // equals the border's. CreateAnimations holds Offset with
            // Make_BackgroundOffsetAnimation and Size with _borderOffsetAnimation.
            resultProperties.InsertVector2(PropertyNames.Offset(), new global::System.Numerics.Vector2(137F, 39F));
            resultProperties.InsertVector2(PropertyNames.Size(), new global::System.Numerics.Vector2(138F, 40F));
            // Building the background shape fills _backgroundShape and _backgroundBrush.
            result.Shapes.Add(Make_BackgroundShape());
            StartExpressionAnimation(result, PropertyNames.Scale(), PropertyNames.ScaleExpression(), PropertyNames.ReferenceName(), _backgroundContainer);
            StartExpressionAnimation(result, PropertyNames.TransformMatrix(), PropertyNames.TransformMatrixExpression(), PropertyNames.ReferenceName(), _backgroundContainer);
            return result;
        }

        // Creates the _placeholderContainer.
        global::Microsoft.UI.Composition.CompositionContainerShape Make_PlaceholderContainer()
        {
            if (_placeholderContainer is object)
            {
                return _placeholderContainer;
            }

            var result = _placeholderContainer = _c.CreateContainerShape();
            var resultProperties = result.Properties;
            // These values equal those given to _maskedContentContainer. CreateAnimations drives
            // both containers from the same two cached animations, so the two share values unless
            // one is changed separately.
            resultProperties.InsertVector2(PropertyNames.Offset(), new global::System.Numerics.Vector2(96F, 28F));
            resultProperties.InsertVector2(PropertyNames.Size(), new global::System.Numerics.Vector2(104F, 40F));
            // Building the placeholder shape fills _placeholderGeometry and _placeholderBrush; the
            // mask shape later reuses that geometry.
            result.Shapes.Add(Make_PlaceholderShape());
            StartExpressionAnimation(result, PropertyNames.Scale(), PropertyNames.ScaleExpression(), PropertyNames.ReferenceName(), _placeholderContainer);
            StartExpressionAnimation(result, PropertyNames.TransformMatrix(), PropertyNames.TransformMatrixExpression(), PropertyNames.ReferenceName(), _placeholderContainer);
            return result;
        }

        // Creates the _shimmerContainer.
        global::Microsoft.UI.Composition.CompositionContainerShape Make_ShimmerContainer()
        {
            if (_shimmerContainer is object)
            {
                return _shimmerContainer;
            }

            var result = _shimmerContainer = _c.CreateContainerShape();
            var resultProperties = result.Properties;
            // Offset (80, 200) is held fixed by Make_ShimmerOffsetAnimation. The Size entry starts
            // at (-53.85, -75.01), the first key frame of Make_ShimmerSweepAnimation, which
            // carries it to (332.15, 114.99) over the timeline.
            resultProperties.InsertVector2(PropertyNames.Offset(), new global::System.Numerics.Vector2(80F, 200F));
            resultProperties.InsertVector2(PropertyNames.Size(), new global::System.Numerics.Vector2(-53.85F, -75.01F));
            // Building the shimmer shape fills _shimmerShape and _shimmerBrush.
            result.Shapes.Add(Make_ShimmerShape());
            StartExpressionAnimation(result, PropertyNames.Scale(), PropertyNames.ScaleExpression(), PropertyNames.ReferenceName(), _shimmerContainer);
            StartExpressionAnimation(result, PropertyNames.TransformMatrix(), PropertyNames.TransformMatrixExpression(), PropertyNames.ReferenceName(), _shimmerContainer);
            return result;
        }

        // Creates the _placeholderMaskContainer.
        global::Microsoft.UI.Composition.CompositionContainerShape Make_PlaceholderMaskContainer()
        {
            if (_placeholderMaskContainer is object)
            {
                return _placeholderMaskContainer;
            }

            var result = _placeholderMaskContainer = _c.CreateContainerShape();
            var resultProperties = result.Properties;
            // Offset and Size both start at (96, 28), and CreateAnimations drives both entries
            // with _placeholderOffsetAnimation.
            resultProperties.InsertVector2(PropertyNames.Offset(), new global::System.Numerics.Vector2(96F, 28F));
            resultProperties.InsertVector2(PropertyNames.Size(), new global::System.Numerics.Vector2(96F, 28F));
            // The mask shape reuses the cached _placeholderGeometry, so the mask has the same
            // outline that the visible placeholder shape draws.
            result.Shapes.Add(Make_PlaceholderMaskShape());
            StartExpressionAnimation(result, PropertyNames.Scale(), PropertyNames.ScaleExpression(), PropertyNames.ReferenceName(), _placeholderMaskContainer);
            StartExpressionAnimation(result, PropertyNames.TransformMatrix(), PropertyNames.TransformMatrixExpression(), PropertyNames.ReferenceName(), _placeholderMaskContainer);
            return result;
        }

        // Creates the brush that shows the shimmer only where the placeholders are.
        global::Microsoft.UI.Composition.CompositionEffectBrush Make_MaskedBrush()
        {
            // The two parameter names set here must equal the names given to
            // CompositionEffectSourceParameter in Make_MaskEffectFactory, because the effect finds
            // its inputs by those names.
            var result = Make_MaskEffectFactory().CreateBrush();
            // Layer receives the captured shimmer and BackdropLayer the captured placeholder mask.
            // Both surfaces are 276 by 80.
            result.SetSourceParameter(PropertyNames.Layer(), Make_LayerSurfaceBrush());
            result.SetSourceParameter(PropertyNames.BackdropLayer(), Make_BackdropSurfaceBrush());
            return result;
        }

        // Creates the mask effect factory.
        global::Microsoft.UI.Composition.CompositionEffectFactory Make_MaskEffectFactory()
        {
            var compositeEffect = new global::Microsoft.Graphics.Canvas.Effects.CompositeEffect();
            // DestinationIn keeps the destination's pixels only where the source has alpha. The
            // first source added is the destination and the second is the source. Layer (the
            // shimmer) is therefore kept where BackdropLayer (the placeholder mask) is opaque.
            // Swapping the two Add calls would instead show the mask cut to the shimmer's shape.
            compositeEffect.Mode = global::Microsoft.Graphics.Canvas.CanvasComposite.DestinationIn;
            compositeEffect.Sources.Add(new global::Microsoft.UI.Composition.CompositionEffectSourceParameter(PropertyNames.Layer()));
            compositeEffect.Sources.Add(new global::Microsoft.UI.Composition.CompositionEffectSourceParameter(PropertyNames.BackdropLayer()));
            // A new effect description and factory are built on every call; Make_MaskedBrush is
            // the only caller.
            return _c.CreateEffectFactory(compositeEffect);
        }

        // Creates the _borderPath.
        global::Microsoft.UI.Composition.CompositionPath Make_BorderPath()
        {
            if (_borderPath is object)
            {
                return _borderPath;
            }

            // The same cached path object serves as both key frames of Make_BorderPathAnimation.
            return _borderPath = new global::Microsoft.UI.Composition.CompositionPath(Geometry_Border());
        }

        // Creates the _placeholderPath.
        global::Microsoft.UI.Composition.CompositionPath Make_PlaceholderPath()
        {
            if (_placeholderPath is object)
            {
                return _placeholderPath;
            }

            // Wraps the grouped bars and circle. Both key frames of Make_PlaceholderPathAnimation
            // use it.
            return _placeholderPath = new global::Microsoft.UI.Composition.CompositionPath(Geometry_Placeholders());
        }

        // Creates the _borderGeometry.
        global::Microsoft.UI.Composition.CompositionPathGeometry Make_BorderGeometry()
        {
            if (_borderGeometry is object)
            {
                return _borderGeometry;
            }

            // Created without a path. Make_BorderPathAnimation supplies the path once
            // CreateAnimations runs.
            return _borderGeometry = _c.CreatePathGeometry();
        }

        // Creates the background geometry.
        global::Microsoft.UI.Composition.CompositionPathGeometry Make_BackgroundGeometry()
        {
            // Not cached: its only caller, Make_BackgroundShape, is cached itself, so this runs
            // once per AnimatedVisual. Unlike the border and placeholder geometries, this one gets
            // its path directly and no path animation.
            return _c.CreatePathGeometry(new global::Microsoft.UI.Composition.CompositionPath(Geometry_Background()));
        }

        // Creates the _placeholderGeometry.
        global::Microsoft.UI.Composition.CompositionPathGeometry Make_PlaceholderGeometry()
        {
            if (_placeholderGeometry is object)
            {
                return _placeholderGeometry;
            }

            // Shared by Make_PlaceholderShape and Make_PlaceholderMaskShape. No path is set here;
            // the path animation started in CreateAnimations supplies it for both.
            return _placeholderGeometry = _c.CreatePathGeometry();
        }

        // Creates the shimmer geometry.
        global::Microsoft.UI.Composition.CompositionPathGeometry Make_ShimmerGeometry()
        {
            // Not cached, for the same reason as the background geometry: Make_ShimmerShape, its
            // only caller, is cached.
            return _c.CreatePathGeometry(new global::Microsoft.UI.Composition.CompositionPath(Geometry_Shimmer()));
        }

        // Creates the border shape.
        global::Microsoft.UI.Composition.CompositionSpriteShape Make_BorderShape()
        {
            // Not cached, but its only caller, Make_BorderContainer, is. One border sprite
            // therefore exists per tree, and it takes the cached _borderGeometry and _borderBrush.
            var result = _c.CreateSpriteShape(Make_BorderGeometry());
            result.FillBrush = Make_BorderBrush();
            return result;
        }

        // Creates the _backgroundShape.
        global::Microsoft.UI.Composition.CompositionSpriteShape Make_BackgroundShape()
        {
            if (_backgroundShape is object)
            {
                return _backgroundShape;
            }

            var result = _backgroundShape = _c.CreateSpriteShape(Make_BackgroundGeometry());
            result.FillBrush = Make_BackgroundBrush();
            return result;
        }

        // Creates the placeholder shape.
        global::Microsoft.UI.Composition.CompositionSpriteShape Make_PlaceholderShape()
        {
            // Uses the same geometry object as the mask shape but a different brush.
            var result = _c.CreateSpriteShape(Make_PlaceholderGeometry());
            result.FillBrush = Make_PlaceholderBrush();
            return result;
        }

        // Creates the _shimmerShape.
        global::Microsoft.UI.Composition.CompositionSpriteShape Make_ShimmerShape()
        {
            if (_shimmerShape is object)
            {
                return _shimmerShape;
            }

            var result = _shimmerShape = _c.CreateSpriteShape(Make_ShimmerGeometry());
            result.FillBrush = Make_ShimmerBrush();
            return result;
        }

        // Creates the placeholder mask shape.
        global::Microsoft.UI.Composition.CompositionSpriteShape Make_PlaceholderMaskShape()
        {
            // Same geometry as the visible placeholder shape, painted with _placeholderMaskBrush.
            // It sits below the backdrop surface's source visual, which is not a child of _root,
            // so it is drawn only into that surface.
            var result = _c.CreateSpriteShape(Make_PlaceholderGeometry());
            result.FillBrush = Make_PlaceholderMaskBrush();
            return result;
        }

        // Creates the layer surface brush.
        global::Microsoft.UI.Composition.CompositionSurfaceBrush Make_LayerSurfaceBrush()
        {
            // A new surface brush on each call; Make_MaskedBrush calls this once.
            var result = _c.CreateSurfaceBrush(Make_LayerSurface());
            return result;
        }

        // Creates the backdrop surface brush.
        global::Microsoft.UI.Composition.CompositionSurfaceBrush Make_BackdropSurfaceBrush()
        {
            // A new surface brush on each call; Make_MaskedBrush calls this once.
            var result = _c.CreateSurfaceBrush(Make_BackdropSurface());
            return result;
        }

        // Creates the layer surface.
        global::Microsoft.UI.Composition.CompositionVisualSurface Make_LayerSurface()
        {
            var result = _c.CreateVisualSurface();
            // The soft container is used only as this SourceVisual and is never a child of _root.
            // The shimmer is therefore drawn only through this surface.
            result.SourceVisual = Make_ShimmerSoftContainer();
            // 276 by 80 matches the animation's Size and the sprite that shows the result, so the
            // captured area lines up with the area it is painted onto.
            result.SourceSize = new global::System.Numerics.Vector2(276F, 80F);
            return result;
        }

        // Creates the backdrop surface.
        global::Microsoft.UI.Composition.CompositionVisualSurface Make_BackdropSurface()
        {
            var result = _c.CreateVisualSurface();
            // As with the layer surface, the mask's soft container is reachable only through this
            // surface, never as a child of _root.
            result.SourceVisual = Make_MaskSoftContainer();
            result.SourceSize = new global::System.Numerics.Vector2(276F, 80F);
            return result;
        }

        // Creates the _maskedContainer.
        global::Microsoft.UI.Composition.ContainerVisual Make_MaskedContainer()
        {
            if (_maskedContainer is object)
            {
                return _maskedContainer;
            }

            // The field is set before the child is built, so later Make_MaskedContainer calls
            // return this container.
            var result = _maskedContainer = _c.CreateContainerVisual();
            result.Children.InsertAtTop(Make_MaskedContentContainer());
            return result;
        }

        // Creates the _maskedContentContainer.
        global::Microsoft.UI.Composition.ContainerVisual Make_MaskedContentContainer()
        {
            if (_maskedContentContainer is object)
            {
                return _maskedContentContainer;
            }

            var result = _maskedContentContainer = _c.CreateContainerVisual();
            var resultProperties = result.Properties;
            // Same Offset and Size as _placeholderContainer. Because this is a ContainerVisual, it
            // uses the Visual variants of the scale and transform expressions, not the ones used
            // on container shapes.
            resultProperties.InsertVector2(PropertyNames.Offset(), new global::System.Numerics.Vector2(96F, 28F));
            resultProperties.InsertVector2(PropertyNames.Size(), new global::System.Numerics.Vector2(104F, 40F));
            // The clipped container is placed inside, so the masked sprite is cut to a 276 by 80
            // area after this container's transform.
            result.Children.InsertAtTop(Make_ClippedContainer());
            StartExpressionAnimation(result, PropertyNames.Scale(), PropertyNames.VisualScaleExpression(), PropertyNames.ReferenceName(), _maskedContentContainer);
            StartExpressionAnimation(result, PropertyNames.TransformMatrix(), PropertyNames.VisualTransformMatrixExpression(), PropertyNames.ReferenceName(), _maskedContentContainer);
            return result;
        }

        // Creates the clipped container.
        global::Microsoft.UI.Composition.ContainerVisual Make_ClippedContainer()
        {
            var result = _c.CreateContainerVisual();
            // An inset clip created with no insets clips to the visual's own bounds, here the 276
            // by 80 set on the next line.
            result.Clip = Make_InsetClip();
            result.Size = new global::System.Numerics.Vector2(276F, 80F);
            // The sprite painted with the masked effect brush is this container's only child.
            result.Children.InsertAtTop(Make_MaskedSpriteVisual());
            return result;
        }

        // Creates the soft-bordered container of the shimmer.
        global::Microsoft.UI.Composition.ContainerVisual Make_ShimmerSoftContainer()
        {
            var result = _c.CreateContainerVisual();
            // Soft border mode antialiases edges of the content that is drawn into the visual
            // surface.
            result.BorderMode = global::Microsoft.UI.Composition.CompositionBorderMode.Soft;
            result.Children.InsertAtTop(Make_ShimmerShapeVisual());
            return result;
        }

        // Creates the soft-bordered container of the mask.
        global::Microsoft.UI.Composition.ContainerVisual Make_MaskSoftContainer()
        {
            var result = _c.CreateContainerVisual();
            // Soft border mode antialiases edges of the mask content, matching the shimmer
            // container, so both effect inputs are rendered the same way.
            result.BorderMode = global::Microsoft.UI.Composition.CompositionBorderMode.Soft;
            result.Children.InsertAtTop(Make_MaskShapeVisual());
            return result;
        }

        // Creates the _root.
        global::Microsoft.UI.Composition.ContainerVisual Make_Root()
        {
            // Cached: the constructor builds the root here, and RootVisual and
            // Make_ProgressController both read the field afterwards.
            if (_root is object)
            {
                return _root;
            }

            var result = _root = _c.CreateContainerVisual();
            // Progress is seeded at 0 before any animation or controller exists; the controller's
            // expression later references this root.
            result.Properties.InsertScalar(PropertyNames.Progress(), 0F);
            var visuals = result.Children;
            // InsertAtTop puts each new child above the one before it. The masked shimmer, added
            // second, is therefore drawn over the card content.
            visuals.InsertAtTop(Make_ContentShapeVisual());
            visuals.InsertAtTop(Make_MaskedContainer());
            return result;
        }

        // Creates the _cubicBezierEasingFunction.
        global::Microsoft.UI.Composition.CubicBezierEasingFunction Make_cubicBezierEasingFunction()
        {
            if (_cubicBezierEasingFunction is object)
            {
                return _cubicBezierEasingFunction;
            }

            // Both control points, (0.33, 1) and (0.68, 1), sit at full output. The curve rises
            // steeply and then flattens, so most of each change happens early in the timeline.
            return _cubicBezierEasingFunction = _c.CreateCubicBezierEasingFunction(new global::System.Numerics.Vector2(0.33F, 1F), new global::System.Numerics.Vector2(0.68F, 1F));
        }

        // Creates the inset clip.
        global::Microsoft.UI.Composition.InsetClip Make_InsetClip()
        {
            // Default insets are zero, so the clip follows the owning visual's bounds.
            return _c.CreateInsetClip();
        }

        // Creates the border path animation.
        global::Microsoft.UI.Composition.PathKeyFrameAnimation Make_BorderPathAnimation()
        {
            // Both key frames use the same cached path, so the geometry gets its path without it
            // changing over progress.
            var result = CreateAnimatedPath(0F, Make_BorderPath(), Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, Make_BorderPath(), Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates the placeholder path animation.
        global::Microsoft.UI.Composition.PathKeyFrameAnimation Make_PlaceholderPathAnimation()
        {
            // Like the border path animation, this one sets the shared placeholder geometry's path
            // and holds it constant.
            var result = CreateAnimatedPath(0F, Make_PlaceholderPath(), Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, Make_PlaceholderPath(), Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates a scalar animation holding 0.06.
        global::Microsoft.UI.Composition.ScalarKeyFrameAnimation Make_BorderOpacityAnimation()
        {
            // Attached to the border brush's TrimEnd entry in CreateAnimations, holding 0.06 at
            // both ends.
            var result = CreateAnimatedScalar(0F, 0.06F, Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, 0.06F, Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates a scalar animation holding 0.08.
        global::Microsoft.UI.Composition.ScalarKeyFrameAnimation Make_PlaceholderOpacityAnimation()
        {
            // Attached to the placeholder brush's TrimEnd entry, holding 0.08 at both ends.
            var result = CreateAnimatedScalar(0F, 0.08F, Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, 0.08F, Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates a scalar animation from 0.16 to 0.04.
        global::Microsoft.UI.Composition.ScalarKeyFrameAnimation Make_ShimmerOpacityAnimation()
        {
            // Goes from 0.16 to 0.04 along the cubic Bézier. When the eased value reaches 0.5, the
            // output is 0.16 + 0.5 × (0.04 − 0.16) = 0.10.
            var result = CreateAnimatedScalar(0F, 0.16F, Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, 0.04F, Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates the _zeroScalarAnimation.
        global::Microsoft.UI.Composition.ScalarKeyFrameAnimation Make_ZeroScalarAnimation()
        {
            if (_zeroScalarAnimation is object)
            {
                return _zeroScalarAnimation;
            }

            // Cached because CreateAnimations attaches it to five RotationAngle targets: four
            // container shapes and _maskedContentContainer.
            var result = _zeroScalarAnimation = CreateAnimatedScalar(0F, 0F, Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, 0F, Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates a scalar animation holding 45.
        global::Microsoft.UI.Composition.ScalarKeyFrameAnimation Make_ShimmerRotationAnimation()
        {
            // Holds the shimmer container's RotationAngle at 45 at both ends, so the rectangle
            // stays tilted and does not turn.
            var result = CreateAnimatedScalar(0F, 45F, Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, 45F, Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates the _oneScalarAnimation.
        global::Microsoft.UI.Composition.ScalarKeyFrameAnimation Make_OneScalarAnimation()
        {
            if (_oneScalarAnimation is object)
            {
                return _oneScalarAnimation;
            }

            // Cached because CreateAnimations attaches it to eight targets: TrimOffset and TrimEnd
            // entries on the brushes, and three Opacity properties.
            var result = _oneScalarAnimation = CreateAnimatedScalar(0F, 1F, Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, 1F, Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates the shape visual with the border, background and placeholders.
        global::Microsoft.UI.Composition.ShapeVisual Make_ContentShapeVisual()
        {
            // Shapes draw in the order they are added. The background therefore draws over the
            // border sprite, and the placeholders draw over both.
            var result = _c.CreateShapeVisual();
            result.Size = new global::System.Numerics.Vector2(276F, 80F);
            var shapes = result.Shapes;
            shapes.Add(Make_BorderContainer());
            shapes.Add(Make_BackgroundContainer());
            shapes.Add(Make_PlaceholderContainer());
            return result;
        }

        // Creates the _shimmerShapeVisual.
        global::Microsoft.UI.Composition.ShapeVisual Make_ShimmerShapeVisual()
        {
            if (_shimmerShapeVisual is object)
            {
                return _shimmerShapeVisual;
            }

            var result = _shimmerShapeVisual = _c.CreateShapeVisual();
            result.Size = new global::System.Numerics.Vector2(276F, 80F);
            // Building the shimmer container here fills _shimmerContainer, _shimmerShape and
            // _shimmerBrush.
            result.Shapes.Add(Make_ShimmerContainer());
            return result;
        }

        // Creates the _maskShapeVisual.
        global::Microsoft.UI.Composition.ShapeVisual Make_MaskShapeVisual()
        {
            if (_maskShapeVisual is object)
            {
                return _maskShapeVisual;
            }

            var result = _maskShapeVisual = _c.CreateShapeVisual();
            result.Size = new global::System.Numerics.Vector2(276F, 80F);
            // Building the mask container here fills _placeholderMaskContainer and
            // _placeholderMaskBrush.
            result.Shapes.Add(Make_PlaceholderMaskContainer());
            return result;
        }

        // Creates the sprite visual painted with the masked brush.
        global::Microsoft.UI.Composition.SpriteVisual Make_MaskedSpriteVisual()
        {
            var spriteVisual = _c.CreateSpriteVisual();
            // Sized to the full 276 by 80, so the whole captured area is painted. DestinationIn
            // leaves transparent every pixel where the mask has no alpha.
            spriteVisual.Size = new global::System.Numerics.Vector2(276F, 80F);
            spriteVisual.Brush = Make_MaskedBrush();
            return spriteVisual;
        }

        // Creates the _stepThenHoldEasingFunction.
        global::Microsoft.UI.Composition.StepEasingFunction Make_stepThenHoldEasingFunction()
        {
            if (_stepThenHoldEasingFunction is object)
            {
                return _stepThenHoldEasingFunction;
            }

            // The field is set before IsFinalStepSingleFrame is configured; every key frame at
            // progress 0 in this class receives this same object.
            var result = _stepThenHoldEasingFunction = _c.CreateStepEasingFunction();
            result.IsFinalStepSingleFrame = true;
            return result;
        }

        // Creates the background offset animation.
        global::Microsoft.UI.Composition.Vector2KeyFrameAnimation Make_BackgroundOffsetAnimation()
        {
            // Holds (137, 39), the background container's starting Offset, at both ends.
            var result = CreateAnimatedVector2(0F, new global::System.Numerics.Vector2(137F, 39F), Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, new global::System.Numerics.Vector2(137F, 39F), Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates the shimmer offset animation.
        global::Microsoft.UI.Composition.Vector2KeyFrameAnimation Make_ShimmerOffsetAnimation()
        {
            // Holds (80, 200) at both ends, so the shimmer container's Offset entry stays fixed.
            // Its only changing vector entry is Size, driven by Make_ShimmerSweepAnimation.
            var result = CreateAnimatedVector2(0F, new global::System.Numerics.Vector2(80F, 200F), Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, new global::System.Numerics.Vector2(80F, 200F), Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates the _zeroVector2Animation.
        global::Microsoft.UI.Composition.Vector2KeyFrameAnimation Make_ZeroVector2Animation()
        {
            if (_zeroVector2Animation is object)
            {
                return _zeroVector2Animation;
            }

            var result = _zeroVector2Animation = CreateAnimatedVector2(0F, new global::System.Numerics.Vector2(0F, 0F), Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, new global::System.Numerics.Vector2(0F, 0F), Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates the _placeholderSizeAnimation.
        global::Microsoft.UI.Composition.Vector2KeyFrameAnimation Make_PlaceholderSizeAnimation()
        {
            if (_placeholderSizeAnimation is object)
            {
                return _placeholderSizeAnimation;
            }

            // Cached because _placeholderContainer and _maskedContentContainer both use it for
            // their Size entries. It holds (104, 40) at both ends.
            var result = _placeholderSizeAnimation = CreateAnimatedVector2(0F, new global::System.Numerics.Vector2(104F, 40F), Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, new global::System.Numerics.Vector2(104F, 40F), Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates the shimmer sweep animation.
        global::Microsoft.UI.Composition.Vector2KeyFrameAnimation Make_ShimmerSweepAnimation()
        {
            // Moves the shimmer container's Size entry from (-53.85, -75.01) to (332.15, 114.99),
            // a change of (386, 190). Where the eased value is 0.5, the entry is (-53.85 + 193,
            // -75.01 + 95) = (139.15, 19.99).
            var result = CreateAnimatedVector2(0F, new global::System.Numerics.Vector2(-53.85F, -75.01F), Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, new global::System.Numerics.Vector2(332.15F, 114.99F), Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates the _unitScaleAnimation.
        global::Microsoft.UI.Composition.Vector2KeyFrameAnimation Make_UnitScaleAnimation()
        {
            if (_unitScaleAnimation is object)
            {
                return _unitScaleAnimation;
            }

            // Holds (1, 1) and is attached to the ScaleVector of each of the five container
            // shapes.
            var result = _unitScaleAnimation = CreateAnimatedVector2(0F, new global::System.Numerics.Vector2(1F, 1F), Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, new global::System.Numerics.Vector2(1F, 1F), Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates the _borderOffsetAnimation.
        global::Microsoft.UI.Composition.Vector2KeyFrameAnimation Make_BorderOffsetAnimation()
        {
            if (_borderOffsetAnimation is object)
            {
                return _borderOffsetAnimation;
            }

            // Cached because it drives three entries: Offset and Size of _borderContainer, and
            // Size of _backgroundContainer. All of them start at (138, 40).
            var result = _borderOffsetAnimation = CreateAnimatedVector2(0F, new global::System.Numerics.Vector2(138F, 40F), Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, new global::System.Numerics.Vector2(138F, 40F), Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates the _placeholderOffsetAnimation.
        global::Microsoft.UI.Composition.Vector2KeyFrameAnimation Make_PlaceholderOffsetAnimation()
        {
            if (_placeholderOffsetAnimation is object)
            {
                return _placeholderOffsetAnimation;
            }

            // Cached because it drives four entries, all at (96, 28): Offset of
            // _placeholderContainer, Offset and Size of _placeholderMaskContainer, and Offset of
            // _maskedContentContainer.
            var result = _placeholderOffsetAnimation = CreateAnimatedVector2(0F, new global::System.Numerics.Vector2(96F, 28F), Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, new global::System.Numerics.Vector2(96F, 28F), Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates the visual scale animation.
        global::Microsoft.UI.Composition.Vector3KeyFrameAnimation Make_VisualScaleAnimation()
        {
            // Three components because it is attached to _maskedContentContainer, a
            // ContainerVisual, whereas the container shapes use the two-component
            // _unitScaleAnimation.
            var result = CreateAnimatedVector3(0F, new global::System.Numerics.Vector3(1F, 1F, 0F), Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, new global::System.Numerics.Vector3(1F, 1F, 0F), Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates the _blackColorAnimation.
        global::Microsoft.UI.Composition.Vector4KeyFrameAnimation Make_BlackColorAnimation()
        {
            if (_blackColorAnimation is object)
            {
                return _blackColorAnimation;
            }

            // Cached because it is attached to the Color entries of three brushes: border,
            // placeholder and placeholder mask.
            var result = _blackColorAnimation = CreateAnimatedVector4(0F, new global::System.Numerics.Vector4(0F, 0F, 0F, 255F), Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, new global::System.Numerics.Vector4(0F, 0F, 0F, 255F), Make_cubicBezierEasingFunction());
            return result;
        }

        // Creates the _whiteColorAnimation.
        global::Microsoft.UI.Composition.Vector4KeyFrameAnimation Make_WhiteColorAnimation()
        {
            if (_whiteColorAnimation is object)
            {
                return _whiteColorAnimation;
            }

            // Cached because it is attached to the Color entries of the background and shimmer
            // brushes.
            var result = _whiteColorAnimation = CreateAnimatedVector4(0F, new global::System.Numerics.Vector4(255F, 255F, 255F, 255F), Make_stepThenHoldEasingFunction());
            result.InsertKeyFrame(1F, new global::System.Numerics.Vector4(255F, 255F, 255F, 255F), Make_cubicBezierEasingFunction());
            return result;
        }

        internal AnimatedVisual(global::Microsoft.UI.Composition.Compositor c)
        {
            // The compositor is stored before any Make_ call, because every builder creates its
            // objects through _c.
            _c = c;
            // Created here, before Make_Root, because the builders call StartExpressionAnimation
            // while they build the tree.
            _expressionAnimation = c.CreateExpressionAnimation();
            // Builds the full tree and fills every field CreateAnimations needs.
            // Make_ProgressController is not called here, so the controller exists only after
            // CreateAnimations runs.
            Make_Root();
        }

        /// <summary>
        /// Never null after construction, because the constructor always runs Make_Root.
        /// </summary>
        public global::Microsoft.UI.Composition.Visual RootVisual => _root;
        public global::System.TimeSpan Duration => global::System.TimeSpan.FromTicks(Duration_ticks);
        /// <summary>
        /// Matches the 276 by 80 used for every shape visual, surface, clip container and sprite in
        /// the tree.
        /// </summary>
        public global::System.Numerics.Vector2 Size => new global::System.Numerics.Vector2(276F, 80F);
        /// <summary>
        /// Disposes only the root visual; the cached brushes, animations, controller and surfaces
        /// are not disposed here.
        /// </summary>
        void global::System.IDisposable.Dispose() => _root?.Dispose();
        /// <summary>
        /// Starts every key-frame animation under the one controller returned by
        /// Make_ProgressController. On the first call that controller is created and bound to
        /// _root. On a later call, after DestroyAnimations, the cached controller and cached
        /// animations are reused and the uncached ones are rebuilt.
        /// </summary>
        public void CreateAnimations()
        {
            // The brushes' property-set entries are animated rather than the brushes' Color. The
            // Color expressions started in the Make_ methods turn these entries into the painted
            // color.
            _borderBrush.Properties.StartAnimation(PropertyNames.TrimEnd(), Make_BorderOpacityAnimation(), Make_ProgressController());
            _borderBrush.Properties.StartAnimation(PropertyNames.TrimOffset(), Make_OneScalarAnimation(), Make_ProgressController());
            _borderBrush.Properties.StartAnimation(PropertyNames.Color(), Make_BlackColorAnimation(), Make_ProgressController());
            _backgroundBrush.Properties.StartAnimation(PropertyNames.TrimEnd(), Make_OneScalarAnimation(), Make_ProgressController());
            _backgroundBrush.Properties.StartAnimation(PropertyNames.TrimOffset(), Make_OneScalarAnimation(), Make_ProgressController());
            _backgroundBrush.Properties.StartAnimation(PropertyNames.Color(), Make_WhiteColorAnimation(), Make_ProgressController());
            _placeholderBrush.Properties.StartAnimation(PropertyNames.TrimEnd(), Make_PlaceholderOpacityAnimation(), Make_ProgressController());
            _placeholderBrush.Properties.StartAnimation(PropertyNames.TrimOffset(), Make_OneScalarAnimation(), Make_ProgressController());
            _placeholderBrush.Properties.StartAnimation(PropertyNames.Color(), Make_BlackColorAnimation(), Make_ProgressController());
            // The shimmer brush's TrimEnd is the only brush entry whose two key frames differ,
            // 0.16 then 0.04.
            _shimmerBrush.Properties.StartAnimation(PropertyNames.TrimEnd(), Make_ShimmerOpacityAnimation(), Make_ProgressController());
            _shimmerBrush.Properties.StartAnimation(PropertyNames.Color(), Make_WhiteColorAnimation(), Make_ProgressController());
            _placeholderMaskBrush.Properties.StartAnimation(PropertyNames.TrimEnd(), Make_OneScalarAnimation(), Make_ProgressController());
            _placeholderMaskBrush.Properties.StartAnimation(PropertyNames.Color(), Make_BlackColorAnimation(), Make_ProgressController());
            // Container shapes take RotationAngle and ScaleVector on the shape itself, and Offset
            // and Size in their property set, where the Scale and TransformMatrix expressions read
            // them.
            _borderContainer.StartAnimation(PropertyNames.RotationAngle(), Make_ZeroScalarAnimation(), Make_ProgressController());
            _borderContainer.StartAnimation(PropertyNames.ScaleVector(), Make_UnitScaleAnimation(), Make_ProgressController());
            _borderContainer.Properties.StartAnimation(PropertyNames.Offset(), Make_BorderOffsetAnimation(), Make_ProgressController());
            _borderContainer.Properties.StartAnimation(PropertyNames.Size(), Make_BorderOffsetAnimation(), Make_ProgressController());
            _backgroundContainer.StartAnimation(PropertyNames.RotationAngle(), Make_ZeroScalarAnimation(), Make_ProgressController());
            _backgroundContainer.StartAnimation(PropertyNames.ScaleVector(), Make_UnitScaleAnimation(), Make_ProgressController());
            _backgroundContainer.Properties.StartAnimation(PropertyNames.Offset(), Make_BackgroundOffsetAnimation(), Make_ProgressController());
            _backgroundContainer.Properties.StartAnimation(PropertyNames.Size(), Make_BorderOffsetAnimation(), Make_ProgressController());
            _placeholderContainer.StartAnimation(PropertyNames.RotationAngle(), Make_ZeroScalarAnimation(), Make_ProgressController());
            _placeholderContainer.StartAnimation(PropertyNames.ScaleVector(), Make_UnitScaleAnimation(), Make_ProgressController());
            _placeholderContainer.Properties.StartAnimation(PropertyNames.Offset(), Make_PlaceholderOffsetAnimation(), Make_ProgressController());
            _placeholderContainer.Properties.StartAnimation(PropertyNames.Size(), Make_PlaceholderSizeAnimation(), Make_ProgressController());
            _shimmerContainer.StartAnimation(PropertyNames.RotationAngle(), Make_ShimmerRotationAnimation(), Make_ProgressController());
            _shimmerContainer.StartAnimation(PropertyNames.ScaleVector(), Make_UnitScaleAnimation(), Make_ProgressController());
            _shimmerContainer.Properties.StartAnimation(PropertyNames.Offset(), Make_ShimmerOffsetAnimation(), Make_ProgressController());
            // The shimmer container's Size entry is the only container entry whose key frames
            // differ; its Offset is held at (80, 200).
            _shimmerContainer.Properties.StartAnimation(PropertyNames.Size(), Make_ShimmerSweepAnimation(), Make_ProgressController());
            _placeholderMaskContainer.StartAnimation(PropertyNames.RotationAngle(), Make_ZeroScalarAnimation(), Make_ProgressController());
            _placeholderMaskContainer.StartAnimation(PropertyNames.ScaleVector(), Make_UnitScaleAnimation(), Make_ProgressController());
            _placeholderMaskContainer.Properties.StartAnimation(PropertyNames.Offset(), Make_PlaceholderOffsetAnimation(), Make_ProgressController());
            _placeholderMaskContainer.Properties.StartAnimation(PropertyNames.Size(), Make_PlaceholderOffsetAnimation(), Make_ProgressController());
            // These give the two pathless geometries their paths. _placeholderGeometry is shared,
            // so this one animation shapes both the placeholders and the mask.
            _borderGeometry.StartAnimation(PropertyNames.Path(), Make_BorderPathAnimation(), Make_ProgressController());
            _placeholderGeometry.StartAnimation(PropertyNames.Path(), Make_PlaceholderPathAnimation(), Make_ProgressController());
            _backgroundShape.StartAnimation(PropertyNames.TransformMatrix(), Make_ZeroVector2Animation(), Make_ProgressController());
            _shimmerShape.StartAnimation(PropertyNames.TransformMatrix(), Make_ZeroVector2Animation(), Make_ProgressController());
            // Opacity is held at 1 on the masked container and, below, on the two captured shape
            // visuals.
            _maskedContainer.StartAnimation(PropertyNames.Opacity(), Make_OneScalarAnimation(), Make_ProgressController());
            _maskedContentContainer.StartAnimation(PropertyNames.RotationAngle(), Make_ZeroScalarAnimation(), Make_ProgressController());
            // The three-component scale is used here because the target is a ContainerVisual, not
            // a container shape.
            _maskedContentContainer.StartAnimation(PropertyNames.ScaleVector(), Make_VisualScaleAnimation(), Make_ProgressController());
            _maskedContentContainer.Properties.StartAnimation(PropertyNames.Offset(), Make_PlaceholderOffsetAnimation(), Make_ProgressController());
            _maskedContentContainer.Properties.StartAnimation(PropertyNames.Size(), Make_PlaceholderSizeAnimation(), Make_ProgressController());
            _shimmerShapeVisual.StartAnimation(PropertyNames.Opacity(), Make_OneScalarAnimation(), Make_ProgressController());
            _maskShapeVisual.StartAnimation(PropertyNames.Opacity(), Make_OneScalarAnimation(), Make_ProgressController());
        }

        /// <summary>
        /// Stops each property that CreateAnimations started, in the same order. The expression
        /// animations started while the tree was built, such as the controller's Progress and each
        /// brush's Color, are not stopped here.
        /// </summary>
        public void DestroyAnimations()
        {
            _borderBrush.Properties.StopAnimation(PropertyNames.TrimEnd());
            _borderBrush.Properties.StopAnimation(PropertyNames.TrimOffset());
            _borderBrush.Properties.StopAnimation(PropertyNames.Color());
            _backgroundBrush.Properties.StopAnimation(PropertyNames.TrimEnd());
            _backgroundBrush.Properties.StopAnimation(PropertyNames.TrimOffset());
            _backgroundBrush.Properties.StopAnimation(PropertyNames.Color());
            _placeholderBrush.Properties.StopAnimation(PropertyNames.TrimEnd());
            _placeholderBrush.Properties.StopAnimation(PropertyNames.TrimOffset());
            _placeholderBrush.Properties.StopAnimation(PropertyNames.Color());
            _shimmerBrush.Properties.StopAnimation(PropertyNames.TrimEnd());
            _shimmerBrush.Properties.StopAnimation(PropertyNames.Color());
            _placeholderMaskBrush.Properties.StopAnimation(PropertyNames.TrimEnd());
            _placeholderMaskBrush.Properties.StopAnimation(PropertyNames.Color());
            _borderContainer.StopAnimation(PropertyNames.RotationAngle());
            _borderContainer.StopAnimation(PropertyNames.ScaleVector());
            _borderContainer.Properties.StopAnimation(PropertyNames.Offset());
            _borderContainer.Properties.StopAnimation(PropertyNames.Size());
            _backgroundContainer.StopAnimation(PropertyNames.RotationAngle());
            _backgroundContainer.StopAnimation(PropertyNames.ScaleVector());
            _backgroundContainer.Properties.StopAnimation(PropertyNames.Offset());
            _backgroundContainer.Properties.StopAnimation(PropertyNames.Size());
            _placeholderContainer.StopAnimation(PropertyNames.RotationAngle());
            _placeholderContainer.StopAnimation(PropertyNames.ScaleVector());
            _placeholderContainer.Properties.StopAnimation(PropertyNames.Offset());
            _placeholderContainer.Properties.StopAnimation(PropertyNames.Size());
            _shimmerContainer.StopAnimation(PropertyNames.RotationAngle());
            _shimmerContainer.StopAnimation(PropertyNames.ScaleVector());
            _shimmerContainer.Properties.StopAnimation(PropertyNames.Offset());
            _shimmerContainer.Properties.StopAnimation(PropertyNames.Size());
            _placeholderMaskContainer.StopAnimation(PropertyNames.RotationAngle());
            _placeholderMaskContainer.StopAnimation(PropertyNames.ScaleVector());
            _placeholderMaskContainer.Properties.StopAnimation(PropertyNames.Offset());
            _placeholderMaskContainer.Properties.StopAnimation(PropertyNames.Size());
            _borderGeometry.StopAnimation(PropertyNames.Path());
            _placeholderGeometry.StopAnimation(PropertyNames.Path());
            _backgroundShape.StopAnimation(PropertyNames.TransformMatrix());
            _shimmerShape.StopAnimation(PropertyNames.TransformMatrix());
            _maskedContainer.StopAnimation(PropertyNames.Opacity());
            _maskedContentContainer.StopAnimation(PropertyNames.RotationAngle());
            _maskedContentContainer.StopAnimation(PropertyNames.ScaleVector());
            _maskedContentContainer.Properties.StopAnimation(PropertyNames.Offset());
            _maskedContentContainer.Properties.StopAnimation(PropertyNames.Size());
            _shimmerShapeVisual.StopAnimation(PropertyNames.Opacity());
            _maskShapeVisual.StopAnimation(PropertyNames.Opacity());
        }
    }
}
#pragma warning restore
}
