/*
 * Builds a 128 by 24 Composition loading bar and ties every keyframe animation in it to one paused
 * AnimationController, whose Progress is set by an expression from the root visual's Progress
 * property. The outer class hands out a new inner visual on each TryCreateAnimatedVisual call. The
 * inner constructor builds the whole tree through lazily cached factory methods starting at
 * Root(), and CreateAnimations then attaches animations to the fields that construction filled in.
 * A large rectangle that moves across the bar goes through a DestinationIn effect against a
 * rounded-rectangle mask, and that result is drawn above a second rounded-rectangle shape.
 * DestroyAnimations stops the same properties that CreateAnimations starts.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Microsoft.Graphics.Canvas;
using Microsoft.Graphics.Canvas.Effects;
using Microsoft.Graphics.Canvas.Geometry;
using Microsoft.UI.Composition;
using Microsoft.UI.Xaml.Controls;
using Windows.Graphics.Effects;
using Windows.UI;

namespace AnimatedVisuals
{
    /// <summary>
    /// Animated visual source for the loading bar. It holds no per-visual state, so each
    /// TryCreateAnimatedVisual call returns an independent tree that shares nothing with earlier
    /// ones.
    /// </summary>
    public sealed class TitlebarLoadingView : IAnimatedVisualSource, IAnimatedVisualSource2
    {
        /// <summary>
        /// 10,000,000 ticks of 100 ns each is one second, which matches 60 frames at 60 frames per
        /// second below.
        /// </summary>
        internal const long c_durationTicks = 10000000;

        /// <summary>
        /// Convenience overload that throws away the diagnostics output.
        /// </summary>
        public IAnimatedVisual TryCreateAnimatedVisual(Compositor compositor) { object diagnostics = null; return TryCreateAnimatedVisual(compositor, out diagnostics); }
        /// <summary>
        /// Diagnostics are always null. CreateAnimations must run after the constructor because it
        /// dereferences brush, shape and visual fields that only Root(), called from the
        /// constructor, assigns.
        /// </summary>
        public IAnimatedVisual TryCreateAnimatedVisual(Compositor compositor, out object diagnostics)
        {
            diagnostics = null;
            var visual = new TitlebarLoadingViewIAnimatedVisual(compositor);
            visual.CreateAnimations();
            return visual;
        }
        /// <summary>
        /// FrameCount and Framerate are both 60, which gives the one-second Duration.
        /// </summary>
        public double FrameCount => 60;
        public double Framerate => 60;
        public TimeSpan Duration => TimeSpan.FromTicks(c_durationTicks);
        /// <summary>
        /// Converts a frame to a progress fraction without clamping: frame 30 gives 0.5, frame 60
        /// gives 1, and frame 90 gives 1.5.
        /// </summary>
        public double FrameToProgress(double frameNumber) => frameNumber / 60;
        /// <summary>
        /// Builds a new empty dictionary on each read, so the source exposes no named markers.
        /// </summary>
        public IReadOnlyDictionary<string, double> Markers => new Dictionary<string, double> { };
        /// <summary>
        /// Both setters ignore their arguments, so no color or scalar of the visual can be changed
        /// from outside.
        /// </summary>
        public void SetColorProperty(string propertyName, Color value) { }
        public void SetScalarProperty(string propertyName, double value) {  }
        /// <summary>
        /// Owns every composition object of one loading bar instance. Factory methods that check a
        /// field for null create their object once and return that same object afterwards; the
        /// methods without such a check create a fresh object on each call.
        /// </summary>
        sealed class TitlebarLoadingViewIAnimatedVisual : IAnimatedVisual, IDisposable, IAnimatedVisual2
        {
            /// <summary>
            /// Must stay equal to the outer c_durationTicks so that the animations, Duration and
            /// FrameToProgress all agree on one second.
            /// </summary>
            const long c_durationTicks = 10000000;
            readonly Compositor _c;
            /// <summary>
            /// One expression animation is reused for every expression binding. StartAnimation
            /// takes a copy of its current settings, so reconfiguring it for the next target does
            /// not change targets it was already started on.
            /// </summary>
            readonly ExpressionAnimation _ea;
            /// <summary>
            /// Created on first use by ProgressController and then shared as the driver of all
            /// keyframe animations.
            /// </summary>
            AnimationController _animationController;
            CompositionColorBrush _brush_fill_blue;
            CompositionColorBrush _brush_fill_glass;
            CompositionColorBrush _brush_fill_white;
            CompositionContainerShape _shape_blue;
            CompositionContainerShape _shape_content;
            CompositionContainerShape _shape_white;
            CompositionPathGeometry _geometry_rectangle;
            CompositionSpriteShape _shape_blue_fill;
            CompositionSpriteShape _shape_glass_fill;
            CompositionSpriteShape _shape_white_fill;
            ContainerVisual _visual_root;
            ContainerVisual _visual_surface_layer;
            ContainerVisual _visual_title_text;
            CubicBezierEasingFunction _cbezier_0_33_1_00___0_68_1_00;
            ScalarKeyFrameAnimation _scalarAnimation_0_to_0;
            ScalarKeyFrameAnimation _scalarAnimation_1_to_1;
            ShapeVisual _shape_filled_blue_path_0;
            ShapeVisual _shape_filled_content_path_0;
            ShapeVisual _shape_filled_loading_path_0;
            StepEasingFunction _holdThenStepEasing;
            Vector2KeyFrameAnimation _vector2Animation_0_0;
            Vector2KeyFrameAnimation _vector2Animation_64_13;
            Vector2KeyFrameAnimation _vector2Animation_1_1;
            Vector2KeyFrameAnimation _vector2Animation_64_10;
            Vector4KeyFrameAnimation _vector4Animation_235;
            /// <summary>
            /// Clears the parameters left over from the previous use, sets the new expression and
            /// its single reference parameter, and starts it on the target property. Because _ea is
            /// shared, the three setup steps must come before StartAnimation.
            /// </summary>
            void StartExpressionAnimation(CompositionObject target, string animatedPropertyName, string expression, string referenceParameterName, CompositionObject referenceParameter)
            {
                _ea.ClearAllParameters();
                _ea.Expression = expression;
                _ea.SetReferenceParameter(referenceParameterName, referenceParameter);
                target.StartAnimation(animatedPropertyName, _ea);
            }
            /// <summary>
            /// Each of these helpers creates a one-second animation that holds only its first
            /// keyframe. Callers then add the keyframe at offset 1 themselves.
            /// </summary>
            ScalarKeyFrameAnimation CreateScalarKeyFrameAnimation(float offset, float initialValue, CompositionEasingFunction easingFunction)
            {
                var result = _c.CreateScalarKeyFrameAnimation();
                result.Duration = TimeSpan.FromTicks(c_durationTicks);
                result.InsertKeyFrame(offset, initialValue, easingFunction);
                return result;
            }
            Vector2KeyFrameAnimation CreateVector2KeyFrameAnimation(float offset, Vector2 initialValue, CompositionEasingFunction easingFunction)
            {
                var result = _c.CreateVector2KeyFrameAnimation();
                result.Duration = TimeSpan.FromTicks(c_durationTicks);
                result.InsertKeyFrame(offset, initialValue, easingFunction);
                return result;
            }
            Vector3KeyFrameAnimation CreateVector3KeyFrameAnimation(float offset, Vector3 initialValue, CompositionEasingFunction easingFunction)
            {
                var result = _c.CreateVector3KeyFrameAnimation();
                result.Duration = TimeSpan.FromTicks(c_durationTicks);
                result.InsertKeyFrame(offset, initialValue, easingFunction);
                return result;
            }
            Vector4KeyFrameAnimation CreateVector4KeyFrameAnimation(float offset, Vector4 initialValue, CompositionEasingFunction easingFunction)
            {
                var result = _c.CreateVector4KeyFrameAnimation();
                result.Duration = TimeSpan.FromTicks(c_durationTicks);
                result.InsertKeyFrame(offset, initialValue, easingFunction);
                return result;
            }
            /// <summary>
            /// Returns the single controller that CreateAnimations passes to every StartAnimation
            /// call. Animations linked to a controller follow its Progress value instead of running
            /// on their own clocks.
            /// </summary>
            AnimationController ProgressController()
            {
                if (_animationController != null) { return _animationController; }
                var controller = _animationController = _c.CreateAnimationController();
                // Pausing stops the controller from advancing with time, so only its Progress
                // value decides the frame shown.
                controller.Pause();
                // Binds the controller's Progress to an expression clamped to the range 0 to 1,
                // with PC1 referring to the root visual that holds the Progress scalar. The root
                // must already exist at this point; the constructor's Root() call makes sure it
                // does.
                StartExpressionAnimation(_animationController, "Progress", "(Clamp((This.Target.Progress - PC0) / (PC1 - PC0), 0, 1))", "PC1", _visual_title_text);
                return controller;
            }
            /// <summary>
            /// Traces a 128 by 20 rectangle clockwise from (128, 4), with corners of radius 4. The
            /// 2.21 control-point offsets are about 0.552 times the radius, the usual cubic
            /// approximation of a quarter circle.
            /// </summary>
            CanvasGeometry RoundedRectanglePath()
            {
                using (var builder = new CanvasPathBuilder(null))
                {
                    // With the winding rule and a single non-crossing figure, the fill is simply
                    // the inside of the outline.
                    builder.SetFilledRegionDetermination(CanvasFilledRegionDetermination.Winding);
                    builder.BeginFigure(new Vector2(128, 4));
                    builder.AddLine(new Vector2(128, 16));
                    builder.AddCubicBezier(new Vector2(128, 18.21f), new Vector2(126.21f, 20), new Vector2(124, 20));
                    builder.AddLine(new Vector2(4, 20));
                    builder.AddCubicBezier(new Vector2(1.79f, 20), new Vector2(0, 18.21f), new Vector2(0, 16));
                    builder.AddLine(new Vector2(0, 4));
                    builder.AddCubicBezier(new Vector2(0, 1.79f), new Vector2(1.79f, 0), new Vector2(4, 0));
                    builder.AddLine(new Vector2(124, 0));
                    builder.AddCubicBezier(new Vector2(126.21f, 0), new Vector2(128, 1.79f), new Vector2(128, 4));
                    builder.EndFigure(CanvasFigureLoop.Closed);
                    return CanvasGeometry.CreatePath(builder);
                }
            }
            /// <summary>
            /// A plain 160 by 400 rectangle with no rounding, used as the moving content behind the
            /// mask.
            /// </summary>
            CanvasGeometry RectanglePath()
            {
                using (var builder = new CanvasPathBuilder(null))
                {
                    builder.SetFilledRegionDetermination(CanvasFilledRegionDetermination.Winding);
                    builder.BeginFigure(new Vector2(160, 0));
                    builder.AddLine(new Vector2(160, 400));
                    builder.AddLine(new Vector2(0, 400));
                    builder.AddLine(new Vector2(0, 0));
                    // The final line back to (160, 0) repeats the start point before the figure is
                    // closed, so the closing segment has zero length.
                    builder.AddLine(new Vector2(160, 0));
                    builder.EndFigure(CanvasFigureLoop.Closed);
                    return CanvasGeometry.CreatePath(builder);
                }
            }
            /// <summary>
            /// Each brush stores its base color as a Vector4 with channels from 0 to 255 and an
            /// Offset scalar in its property set. An expression then feeds the brush Color from
            /// those properties. Later, CreateAnimations animates the stored Color and Offset
            /// values.
            /// </summary>
            CompositionColorBrush BrushFillBlue()
            {
                if (_brush_fill_blue != null) { return _brush_fill_blue; }
                var brush = _brush_fill_blue = _c.CreateColorBrush();
                var colorStop = brush.Properties;
                colorStop.InsertVector4("Color", new Vector4(235, 235, 235, 255));
                colorStop.InsertScalar("Offset", 1);
                // Reuses the shared _ea and binds TC3 to this brush's own property set.
                StartExpressionAnimation(_brush_fill_blue, "Color", "ColorRGB(TC0, TC1, TC2, TC3)", "TC3", colorStop);
                return brush;
            }
            CompositionColorBrush BrushFillGlass()
            {
                if (_brush_fill_glass != null) { return _brush_fill_glass; }
                var brush = _brush_fill_glass = _c.CreateColorBrush();
                var colorStop = brush.Properties;
                colorStop.InsertVector4("Color", new Vector4(255, 255, 255, 255));
                // The glass brush starts with an Offset of 0.16, not 1, and CreateAnimations
                // animates this value from 0.16 to 0.
                colorStop.InsertScalar("Offset", 0.16f);
                StartExpressionAnimation(_brush_fill_glass, "Color", "ColorRGB(TC0, TC1, TC2, TC3)", "TC3", colorStop);
                return brush;
            }
            CompositionColorBrush BrushFillWhite()
            {
                if (_brush_fill_white != null) { return _brush_fill_white; }
                var brush = _brush_fill_white = _c.CreateColorBrush();
                var colorStop = brush.Properties;
                colorStop.InsertVector4("Color", new Vector4(235, 235, 235, 255));
                colorStop.InsertScalar("Offset", 1);
                StartExpressionAnimation(_brush_fill_white, "Color", "ColorRGB(TC0, TC1, TC2, TC3)", "TC3", colorStop);
                return brush;
            }
            /// <summary>
            /// The container keeps its Scale (64, 10) and Position (64, 13) as custom properties
            /// rather than on the shape's own transform. Expressions on Scale.X and Scale.Y
            /// reference the container itself as S1, and the sprite inside is created, or returned
            /// from the cache, by SpriteShapeBlue.
            /// </summary>
            CompositionContainerShape ContainerShapeBlue()
            {
                if (_shape_blue != null) { return _shape_blue; }
                var outerShape = _shape_blue = _c.CreateContainerShape();
                var transform = outerShape.Properties;
                transform.InsertVector2("Scale", new Vector2(64, 10));
                transform.InsertVector2("Position", new Vector2(64, 13));
                outerShape.Shapes.Add(SpriteShapeBlue());
                StartExpressionAnimation(_shape_blue, "Scale.X", "Vector2(S0, S1).X", "S1", _shape_blue);
                StartExpressionAnimation(_shape_blue, "Scale.Y", "Vector2(S0, S1).Y", "S1", _shape_blue);
                return outerShape;
            }
            CompositionContainerShape ContainerShapeContent()
            {
                if (_shape_content != null) { return _shape_content; }
                var outerShape = _shape_content = _c.CreateContainerShape();
                var transform = outerShape.Properties;
                // Stores a Scale of (80, 200) and a start Position of (-50.85, -65.01) that match
                // the first keyframes of Vector2Animation_80_200 and Vector2Animation_Sweep, so
                // the stored values and the animations begin at the same point.
                transform.InsertVector2("Scale", new Vector2(80, 200));
                transform.InsertVector2("Position", new Vector2(-50.85f, -65.01f));
                outerShape.Shapes.Add(SpriteShapeGlass());
                StartExpressionAnimation(_shape_content, "Scale.X", "Vector2(S0, S1).X", "S1", _shape_content);
                StartExpressionAnimation(_shape_content, "Scale.Y", "Vector2(S0, S1).Y", "S1", _shape_content);
                return outerShape;
            }
            CompositionContainerShape ContainerShapeWhite()
            {
                if (_shape_white != null) { return _shape_white; }
                var outerShape = _shape_white = _c.CreateContainerShape();
                var transform = outerShape.Properties;
                // The white mask container stores Position (64, 10) where the blue one stores (64,
                // 13), so the two rounded rectangles are configured 3 units apart vertically.
                transform.InsertVector2("Scale", new Vector2(64, 10));
                transform.InsertVector2("Position", new Vector2(64, 10));
                outerShape.Shapes.Add(SpriteShapeWhite());
                StartExpressionAnimation(_shape_white, "Scale.X", "Vector2(S0, S1).X", "S1", _shape_white);
                StartExpressionAnimation(_shape_white, "Scale.Y", "Vector2(S0, S1).Y", "S1", _shape_white);
                return outerShape;
            }
            /// <summary>
            /// Creates a new effect brush each time. The names "element01" and "Mask" must match
            /// the source parameter names declared in EffectFactory exactly, or the surfaces are
            /// not bound to the effect's inputs.
            /// </summary>
            CompositionEffectBrush EffectBrush()
            {
                var brush = EffectFactory().CreateBrush();
                brush.SetSourceParameter("element01", SourceSurfaceBrush());
                brush.SetSourceParameter("Mask", MaskSurfaceBrush());
                return brush;
            }
            CompositionEffectFactory EffectFactory()
            {
                // In Win2D's CompositeEffect the first source is the destination. DestinationIn
                // therefore keeps the moving glass content only where the rounded-rectangle mask
                // has coverage.
                var graphicsEffect = new CompositeEffect()
                {
                    Mode = CanvasComposite.DestinationIn,
                    Sources = { new CompositionEffectSourceParameter("element01"),new CompositionEffectSourceParameter("Mask") }
                };
                return _c.CreateEffectFactory(graphicsEffect);
            }
            /// <summary>
            /// Cached so that the blue and white sprites share one rounded-rectangle geometry.
            /// Editing that path changes both.
            /// </summary>
            CompositionPathGeometry RoundedRectangleGeometry()
            {
                if (_geometry_rectangle != null) { return _geometry_rectangle; }
                return _geometry_rectangle = _c.CreatePathGeometry(new CompositionPath(RoundedRectanglePath()));
            }
            /// <summary>
            /// Not cached; only SpriteShapeGlass calls this, and that method caches its own result.
            /// </summary>
            CompositionPathGeometry RectangleGeometry()
            {
                return _c.CreatePathGeometry(new CompositionPath(RectanglePath()));
            }
            CompositionSpriteShape SpriteShapeBlue()
            {
                if (_shape_blue_fill != null) { return _shape_blue_fill; }
                var result = _shape_blue_fill = _c.CreateSpriteShape(RoundedRectangleGeometry());
                result.FillBrush = BrushFillBlue();
                return result;
            }
            CompositionSpriteShape SpriteShapeGlass()
            {
                if (_shape_glass_fill != null) { return _shape_glass_fill; }
                var result = _shape_glass_fill = _c.CreateSpriteShape(RectangleGeometry());
                result.FillBrush = BrushFillGlass();
                return result;
            }
            CompositionSpriteShape SpriteShapeWhite()
            {
                if (_shape_white_fill != null) { return _shape_white_fill; }
                var result = _shape_white_fill = _c.CreateSpriteShape(RoundedRectangleGeometry());
                result.FillBrush = BrushFillWhite();
                return result;
            }
            CompositionSurfaceBrush SourceSurfaceBrush()
            {
                return _c.CreateSurfaceBrush(SourceVisualSurface());
            }
            CompositionSurfaceBrush MaskSurfaceBrush()
            {
                return _c.CreateSurfaceBrush(MaskVisualSurface());
            }
            /// <summary>
            /// Captures the 128 by 24 region of the source container into a surface that the effect
            /// can read. The size matches the ShapeVisual sizes, so content beyond that area is not
            /// captured.
            /// </summary>
            CompositionVisualSurface SourceVisualSurface()
            {
                var result = _c.CreateVisualSurface();
                result.SourceVisual = SourceContainer();
                result.SourceSize = new Vector2(128, 24);
                return result;
            }
            CompositionVisualSurface MaskVisualSurface()
            {
                var result = _c.CreateVisualSurface();
                result.SourceVisual = MaskContainer();
                result.SourceSize = new Vector2(128, 24);
                return result;
            }
            /// <summary>
            /// Wraps the surface layer so that the whole masked part can be scaled as one unit
            /// through its Scale.X animation.
            /// </summary>
            ContainerVisual VisualRoot()
            {
                if (_visual_root != null) { return _visual_root; }
                var outerContainer = _visual_root = _c.CreateContainerVisual();
                outerContainer.Children.InsertAtTop(SurfaceLayer());
                return outerContainer;
            }
            /// <summary>
            /// Holds the same Scale and Position values as ContainerShapeBlue and drives its own
            /// Scale.X and Scale.Y through expressions that reference itself as S1.
            /// </summary>
            ContainerVisual SurfaceLayer()
            {
                if (_visual_surface_layer != null) { return _visual_surface_layer; }
                var cont = _visual_surface_layer = _c.CreateContainerVisual();
                var transform = cont.Properties;
                transform.InsertVector2("Scale", new Vector2(64, 10));
                transform.InsertVector2("Position", new Vector2(64, 13));
                cont.Children.InsertAtTop(ClippedContainer());
                StartExpressionAnimation(_visual_surface_layer, "Scale.X", "Vector2(S0, S1).X", "S1", _visual_surface_layer);
                StartExpressionAnimation(_visual_surface_layer, "Scale.Y", "Vector2(S0, S1).Y", "S1", _visual_surface_layer);
                return cont;
            }
            /// <summary>
            /// An inset clip with default zero insets clips the effect sprite to this container's
            /// 128 by 24 bounds.
            /// </summary>
            ContainerVisual ClippedContainer()
            {
                var result = _c.CreateContainerVisual();
                result.Clip = InsetClip();
                result.Size = new Vector2(128, 24);
                result.Children.InsertAtTop(EffectSpriteVisual());
                return result;
            }
            /// <summary>
            /// Soft border mode gives antialiased edges to the shapes this visual renders into the
            /// surface.
            /// </summary>
            ContainerVisual SourceContainer()
            {
                var result = _c.CreateContainerVisual();
                result.BorderMode = CompositionBorderMode.Soft;
                result.Children.InsertAtTop(ShapeVisualContent());
                return result;
            }
            /// <summary>
            /// Wraps the white rounded rectangle so it can serve as the effect's mask surface.
            /// </summary>
            ContainerVisual MaskContainer()
            {
                var result = _c.CreateContainerVisual();
                result.BorderMode = CompositionBorderMode.Soft;
                result.Children.InsertAtTop(ShapeVisualWhite());
                return result;
            }
            /// <summary>
            /// Root of the visual tree and owner of the Progress scalar that ProgressController's
            /// expression reads. It starts at 0, and the constructor calls this first so that every
            /// cached field exists before CreateAnimations runs.
            /// </summary>
            ContainerVisual Root()
            {
                if (_visual_title_text != null) { return _visual_title_text; }
                var result = _visual_title_text = _c.CreateContainerVisual();
                result.Properties.InsertScalar("Progress", 0);
                var collection0 = result.Children;
                // Children inserted later sit above earlier ones, so the masked surface layer is
                // drawn over the blue rounded rectangle.
                collection0.InsertAtTop(ShapeVisualBlue());
                collection0.InsertAtTop(VisualRoot());
                return result;
            }
            /// <summary>
            /// Eases every keyframe at offset 1. Both control points have y = 1, so the eased value
            /// climbs early and then flattens toward the end.
            /// </summary>
            CubicBezierEasingFunction CubicBezierEasing()
            {
                if (_cbezier_0_33_1_00___0_68_1_00 != null) { return _cbezier_0_33_1_00___0_68_1_00; }
                return _cbezier_0_33_1_00___0_68_1_00 = _c.CreateCubicBezierEasingFunction(new Vector2(0.33f, 1), new Vector2(0.68f, 1));
            }
            InsetClip InsetClip()
            {
                return _c.CreateInsetClip();
            }
            /// <summary>
            /// Not cached because only the glass brush Offset uses it. It goes from 0.16 to 0.
            /// </summary>
            ScalarKeyFrameAnimation ScalarAnimation_0_16_to_0()
            {
                var result = CreateScalarKeyFrameAnimation(0, 0.16f, HoldThenStepEasing());
                result.InsertKeyFrame(1, 0, CubicBezierEasing());
                return result;
            }
            /// <summary>
            /// Cached and shared by the Rotation.Angle animations of the blue shape, the white
            /// shape and the surface layer. All three hold at 0.
            /// </summary>
            ScalarKeyFrameAnimation ScalarAnimation_0_to_0()
            {
                if (_scalarAnimation_0_to_0 != null) { return _scalarAnimation_0_to_0; }
                var result = _scalarAnimation_0_to_0 = CreateScalarKeyFrameAnimation(0, 0, HoldThenStepEasing());
                result.InsertKeyFrame(1, 0, CubicBezierEasing());
                return result;
            }
            /// <summary>
            /// Holds the content shape's Rotation.Angle at 45 for the whole second.
            /// </summary>
            ScalarKeyFrameAnimation ScalarAnimation_45_to_45()
            {
                var result = CreateScalarKeyFrameAnimation(0, 45, HoldThenStepEasing());
                result.InsertKeyFrame(1, 45, CubicBezierEasing());
                return result;
            }
            /// <summary>
            /// Cached and shared by both brush Offsets, the Scale.X of _visual_root, and the
            /// Opacity of all three shape visuals, which all hold at 1.
            /// </summary>
            ScalarKeyFrameAnimation ScalarAnimation_1_to_1()
            {
                if (_scalarAnimation_1_to_1 != null) { return _scalarAnimation_1_to_1; }
                var result = _scalarAnimation_1_to_1 = CreateScalarKeyFrameAnimation(0, 1, HoldThenStepEasing());
                result.InsertKeyFrame(1, 1, CubicBezierEasing());
                return result;
            }
            ShapeVisual ShapeVisualBlue()
            {
                if (_shape_filled_blue_path_0 != null) { return _shape_filled_blue_path_0; }
                var result = _shape_filled_blue_path_0 = _c.CreateShapeVisual();
                result.Size = new Vector2(128, 24);
                var collection0 = result.Shapes;
                collection0.Add(ContainerShapeBlue());
                return result;
            }
            ShapeVisual ShapeVisualContent()
            {
                if (_shape_filled_content_path_0 != null) { return _shape_filled_content_path_0; }
                var result = _shape_filled_content_path_0 = _c.CreateShapeVisual();
                result.Size = new Vector2(128, 24);
                var collection0 = result.Shapes;
                collection0.Add(ContainerShapeContent());
                return result;
            }
            ShapeVisual ShapeVisualWhite()
            {
                if (_shape_filled_loading_path_0 != null) { return _shape_filled_loading_path_0; }
                var result = _shape_filled_loading_path_0 = _c.CreateShapeVisual();
                result.Size = new Vector2(128, 24);
                var collection0 = result.Shapes;
                collection0.Add(ContainerShapeWhite());
                return result;
            }
            SpriteVisual EffectSpriteVisual()
            {
                var result = _c.CreateSpriteVisual();
                result.Size = new Vector2(128, 24);
                result.Brush = EffectBrush();
                return result;
            }
            /// <summary>
            /// Shared easing for the keyframes at offset 0, so each animation begins from its first
            /// value exactly. The cubic easing of the second keyframe then shapes the motion toward
            /// the end value.
            /// </summary>
            StepEasingFunction HoldThenStepEasing()
            {
                if (_holdThenStepEasing != null) { return _holdThenStepEasing; }
                var result = _holdThenStepEasing = _c.CreateStepEasingFunction();
                result.IsFinalStepSingleFrame = true;
                return result;
            }
            /// <summary>
            /// Holds the content scale at (80, 200). With the 160 by 400 rectangle this scale keeps
            /// the content far larger than the 128 by 24 bar.
            /// </summary>
            Vector2KeyFrameAnimation Vector2Animation_80_200()
            {
                var result = CreateVector2KeyFrameAnimation(0, new Vector2(80, 200), HoldThenStepEasing());
                result.InsertKeyFrame(1, new Vector2(80, 200), CubicBezierEasing());
                return result;
            }
            Vector2KeyFrameAnimation Vector2Animation_0_0()
            {
                if (_vector2Animation_0_0 != null) { return _vector2Animation_0_0; }
                var result = _vector2Animation_0_0 = CreateVector2KeyFrameAnimation(0, new Vector2(0, 0), HoldThenStepEasing());
                result.InsertKeyFrame(1, new Vector2(0, 0), CubicBezierEasing());
                return result;
            }
            Vector2KeyFrameAnimation Vector2Animation_64_13()
            {
                if (_vector2Animation_64_13 != null) { return _vector2Animation_64_13; }
                var result = _vector2Animation_64_13 = CreateVector2KeyFrameAnimation(0, new Vector2(64, 13), HoldThenStepEasing());
                result.InsertKeyFrame(1, new Vector2(64, 13), CubicBezierEasing());
                return result;
            }
            /// <summary>
            /// Moves the content position by (471, 90), from (-50.85, -65.01) to (420.15, 24.99).
            /// At a progress of 0.5 a linear move would give (184.65, -20.01); the easing puts it
            /// further along that line instead.
            /// </summary>
            Vector2KeyFrameAnimation Vector2Animation_Sweep()
            {
                var result = CreateVector2KeyFrameAnimation(0, new Vector2(-50.85f, -65.01f), HoldThenStepEasing());
                result.InsertKeyFrame(1, new Vector2(420.15f, 24.99f), CubicBezierEasing());
                return result;
            }
            Vector2KeyFrameAnimation Vector2Animation_1_1()
            {
                if (_vector2Animation_1_1 != null) { return _vector2Animation_1_1; }
                var result = _vector2Animation_1_1 = CreateVector2KeyFrameAnimation(0, new Vector2(1, 1), HoldThenStepEasing());
                result.InsertKeyFrame(1, new Vector2(1, 1), CubicBezierEasing());
                return result;
            }
            Vector2KeyFrameAnimation Vector2Animation_64_10()
            {
                if (_vector2Animation_64_10 != null) { return _vector2Animation_64_10; }
                var result = _vector2Animation_64_10 = CreateVector2KeyFrameAnimation(0, new Vector2(64, 10), HoldThenStepEasing());
                result.InsertKeyFrame(1, new Vector2(64, 10), CubicBezierEasing());
                return result;
            }
            /// <summary>
            /// A Vector3 version for the surface layer, which is a Visual rather than a shape, with
            /// zero as its third component.
            /// </summary>
            Vector3KeyFrameAnimation Vector3Animation_1_1_0()
            {
                var result = CreateVector3KeyFrameAnimation(0, new Vector3(1, 1, 0), HoldThenStepEasing());
                result.InsertKeyFrame(1, new Vector3(1, 1, 0), CubicBezierEasing());
                return result;
            }
            /// <summary>
            /// Cached and shared by the Color of the blue and white brushes, holding (235, 235,
            /// 235, 255).
            /// </summary>
            Vector4KeyFrameAnimation Vector4Animation_235()
            {
                if (_vector4Animation_235 != null) { return _vector4Animation_235; }
                var result = _vector4Animation_235 = CreateVector4KeyFrameAnimation(0, new Vector4(235, 235, 235, 255), HoldThenStepEasing());
                result.InsertKeyFrame(1, new Vector4(235, 235, 235, 255), CubicBezierEasing());
                return result;
            }
            /// <summary>
            /// Not cached; it holds the glass brush Color at opaque (255, 255, 255, 255).
            /// </summary>
            Vector4KeyFrameAnimation Vector4Animation_255()
            {
                var result = CreateVector4KeyFrameAnimation(0, new Vector4(255, 255, 255, 255), HoldThenStepEasing());
                result.InsertKeyFrame(1, new Vector4(255, 255, 255, 255), CubicBezierEasing());
                return result;
            }
            /// <summary>
            /// Creates the shared expression animation before calling Root(), because the factory
            /// methods that Root() reaches call StartExpressionAnimation, which uses _ea.
            /// </summary>
            internal TitlebarLoadingViewIAnimatedVisual(Compositor c)
            {
                _c = c;
                _ea = c.CreateExpressionAnimation();
                Root();
            }
            /// <summary>
            /// The root exposed to the host is the visual that carries the Progress property.
            /// </summary>
            public Visual RootVisual => _visual_title_text;
            public TimeSpan Duration => TimeSpan.FromTicks(c_durationTicks);
            /// <summary>
            /// Matches the 128 by 24 size used by every ShapeVisual, visual surface and clipped
            /// container in the tree.
            /// </summary>
            public Vector2 Size => new Vector2(128, 24);
            /// <summary>
            /// Disposes only the root visual object; the cached fields keep their references.
            /// </summary>
            void IDisposable.Dispose() => _visual_title_text?.Dispose();

            /// <summary>
            /// Starts one keyframe animation on each listed property, each linked to the shared
            /// paused controller, so moving the root's Progress moves all of them together. Calling
            /// this again after DestroyAnimations reuses the cached controller and the cached
            /// animations.
            /// </summary>
            public void CreateAnimations()
            {
                this._brush_fill_blue.Properties.StartAnimation("Offset", this.ScalarAnimation_1_to_1(), this.ProgressController());
                this._brush_fill_blue.Properties.StartAnimation("Color", this.Vector4Animation_235(), this.ProgressController());
                this._brush_fill_glass.Properties.StartAnimation("Offset", this.ScalarAnimation_0_16_to_0(), this.ProgressController());
                this._brush_fill_glass.Properties.StartAnimation("Color", this.Vector4Animation_255(), this.ProgressController());
                this._brush_fill_white.Properties.StartAnimation("Offset", this.ScalarAnimation_1_to_1(), this.ProgressController());
                this._brush_fill_white.Properties.StartAnimation("Color", this.Vector4Animation_235(), this.ProgressController());
                // The blue shape, the white shape and the surface layer share the same cached
                // rotation, scale and position animations, so changing one of those shared
                // animations affects all of them.
                this._shape_blue.StartAnimation("Rotation.Angle", this.ScalarAnimation_0_to_0(), this.ProgressController());
                this._shape_blue.StartAnimation("CenterPoint.X", this.Vector2Animation_1_1(), this.ProgressController());
                this._shape_blue.Properties.StartAnimation("Scale", this.Vector2Animation_64_10(), this.ProgressController());
                this._shape_blue.Properties.StartAnimation("Position", this.Vector2Animation_64_13(), this.ProgressController());
                // The content shape is the only one rotated by 45 degrees, and its scale and
                // position animations are created fresh for it.
                this._shape_content.StartAnimation("Rotation.Angle", this.ScalarAnimation_45_to_45(), this.ProgressController());
                this._shape_content.StartAnimation("CenterPoint.X", this.Vector2Animation_1_1(), this.ProgressController());
                this._shape_content.Properties.StartAnimation("Scale", this.Vector2Animation_80_200(), this.ProgressController());
                // This is the only keyframe animation in the list whose start and end values
                // differ in Position: the content moves across while the mask stays fixed.
                this._shape_content.Properties.StartAnimation("Position", this.Vector2Animation_Sweep(), this.ProgressController());
                this._shape_white.StartAnimation("Rotation.Angle", this.ScalarAnimation_0_to_0(), this.ProgressController());
                this._shape_white.StartAnimation("CenterPoint.X", this.Vector2Animation_1_1(), this.ProgressController());
                this._shape_white.Properties.StartAnimation("Scale", this.Vector2Animation_64_10(), this.ProgressController());
                this._shape_white.Properties.StartAnimation("Position", this.Vector2Animation_64_10(), this.ProgressController());
                // All three sprite shapes get the same cached Vector2 (0, 0) animation.
                this._shape_blue_fill.StartAnimation("Renderer.TransformMatrix", this.Vector2Animation_0_0(), this.ProgressController());
                this._shape_glass_fill.StartAnimation("Renderer.TransformMatrix", this.Vector2Animation_0_0(), this.ProgressController());
                this._shape_white_fill.StartAnimation("Renderer.TransformMatrix", this.Vector2Animation_0_0(), this.ProgressController());
                // Scales the whole masked layer horizontally, holding at 1.
                this._visual_root.StartAnimation("Scale.X", this.ScalarAnimation_1_to_1(), this.ProgressController());
                this._visual_surface_layer.StartAnimation("Rotation.Angle", this.ScalarAnimation_0_to_0(), this.ProgressController());
                this._visual_surface_layer.StartAnimation("CenterPoint.X", this.Vector3Animation_1_1_0(), this.ProgressController());
                this._visual_surface_layer.Properties.StartAnimation("Scale", this.Vector2Animation_64_10(), this.ProgressController());
                this._visual_surface_layer.Properties.StartAnimation("Position", this.Vector2Animation_64_13(), this.ProgressController());
                // Holds the opacity of all three shape visuals at 1.
                this._shape_filled_blue_path_0.StartAnimation("Visual.Opacity", this.ScalarAnimation_1_to_1(), this.ProgressController());
                this._shape_filled_content_path_0.StartAnimation("Visual.Opacity", this.ScalarAnimation_1_to_1(), this.ProgressController());
                this._shape_filled_loading_path_0.StartAnimation("Visual.Opacity", this.ScalarAnimation_1_to_1(), this.ProgressController());
            }

            /// <summary>
            /// Stops the same target and property pairs that CreateAnimations starts, and in the
            /// same order. If a property is added to or removed from one list, the other list must
            /// change to match.
            /// </summary>
            public void DestroyAnimations()
            {
                this._brush_fill_blue.Properties.StopAnimation("Offset");
                this._brush_fill_blue.Properties.StopAnimation("Color");
                this._brush_fill_glass.Properties.StopAnimation("Offset");
                this._brush_fill_glass.Properties.StopAnimation("Color");
                this._brush_fill_white.Properties.StopAnimation("Offset");
                this._brush_fill_white.Properties.StopAnimation("Color");
                this._shape_blue.StopAnimation("Rotation.Angle");
                this._shape_blue.StopAnimation("CenterPoint.X");
                this._shape_blue.Properties.StopAnimation("Scale");
                this._shape_blue.Properties.StopAnimation("Position");
                this._shape_content.StopAnimation("Rotation.Angle");
                this._shape_content.StopAnimation("CenterPoint.X");
                this._shape_content.Properties.StopAnimation("Scale");
                this._shape_content.Properties.StopAnimation("Position");
                this._shape_white.StopAnimation("Rotation.Angle");
                this._shape_white.StopAnimation("CenterPoint.X");
                this._shape_white.Properties.StopAnimation("Scale");
                this._shape_white.Properties.StopAnimation("Position");
                this._shape_blue_fill.StopAnimation("Renderer.TransformMatrix");
                this._shape_glass_fill.StopAnimation("Renderer.TransformMatrix");
                this._shape_white_fill.StopAnimation("Renderer.TransformMatrix");
                this._visual_root.StopAnimation("Scale.X");
                this._visual_surface_layer.StopAnimation("Rotation.Angle");
                this._visual_surface_layer.StopAnimation("CenterPoint.X");
                this._visual_surface_layer.Properties.StopAnimation("Scale");
                this._visual_surface_layer.Properties.StopAnimation("Position");
                this._shape_filled_blue_path_0.StopAnimation("Visual.Opacity");
                this._shape_filled_content_path_0.StopAnimation("Visual.Opacity");
                this._shape_filled_loading_path_0.StopAnimation("Visual.Opacity");
            }
        }
    }
}
