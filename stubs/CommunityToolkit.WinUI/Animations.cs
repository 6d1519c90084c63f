// Stand-in for CommunityToolkit.WinUI 8.x (Animations, Behaviors, Media, Controls), which NuGet does
// not serve here: the types and members PrideNo's XAML type information sets and reads. Animations
// are descriptions only (no composition animation is started); the brush and the card are plain
// WinUI objects with their properties.
using System;
using System.Collections.Generic;
using Microsoft.UI.Composition;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;

namespace CommunityToolkit.WinUI.Animations
{
    public enum EasingType { Default, Linear, Cubic, Back, Bounce, Elastic, Circle, Quadratic, Quartic, Quintic, Sine }

    /// <summary>How often an animation repeats: a count, or forever.</summary>
    public readonly struct RepeatOption
    {
        public int Count { get; }
        public bool IsForever => Count < 0;
        private RepeatOption(int count) => Count = count;
        public static RepeatOption Once => new(1);
        public static RepeatOption Forever => new(-1);
    }

    public interface IKeyFrame<TKeyFrame> { }

    /// <summary>A timed animation of one property.</summary>
    public abstract class Animation : DependencyObject
    {
        public TimeSpan? Delay { get; set; }
        public TimeSpan? Duration { get; set; }
        public EasingType? EasingType { get; set; }
        public EasingMode? EasingMode { get; set; }
        public RepeatOption Repeat { get; set; } = RepeatOption.Once;
        public AnimationDelayBehavior DelayBehavior { get; set; } = AnimationDelayBehavior.SetInitialValueBeforeDelay;
    }

    public abstract class Animation<TValue, TKeyFrame> : Animation
    {
        public TValue From { get; set; }
        public TValue To { get; set; }
        public IList<IKeyFrame<TKeyFrame>> KeyFrames { get; set; } = new List<IKeyFrame<TKeyFrame>>();
    }

    public abstract class ImplicitAnimation<TValue, TKeyFrame> : Animation<TValue, TKeyFrame>
    {
        public string ImplicitTarget { get; set; }
    }

    /// <summary>A named set of animations, run one after another when IsSequential.</summary>
    public sealed class AnimationSet : List<DependencyObject>
    {
        public bool IsSequential { get; set; }
    }

    public sealed class AnimationDictionary : List<AnimationSet> { }

    /// <summary>The Explicit.Animations attached property.</summary>
    public static class Explicit
    {
        public static readonly DependencyProperty AnimationsProperty = DependencyProperty.RegisterAttached(
            "Animations", typeof(AnimationDictionary), typeof(Explicit), new PropertyMetadata(null));

        public static AnimationDictionary GetAnimations(UIElement element)
        {
            if (element.GetValue(AnimationsProperty) is not AnimationDictionary animations)
            {
                animations = new AnimationDictionary();
                element.SetValue(AnimationsProperty, animations);
            }
            return animations;
        }

        public static void SetAnimations(UIElement element, AnimationDictionary value) => element.SetValue(AnimationsProperty, value);
    }
}

namespace CommunityToolkit.WinUI.Behaviors
{
    using CommunityToolkit.WinUI.Animations;

    /// <summary>An action that starts an animation set on a target element.</summary>
    public sealed class StartAnimationAction : DependencyObject
    {
        public AnimationSet Animation { get; set; }
        public UIElement TargetObject { get; set; }
    }
}

namespace CommunityToolkit.WinUI.Media
{
    public abstract class XamlCompositionEffectBrushBase : XamlCompositionBrushBase
    {
        public bool IsEnabled { get; set; } = true;
    }

    /// <summary>A brush that blurs what lies behind it by Amount.</summary>
    public sealed class BackdropBlurBrush : XamlCompositionEffectBrushBase
    {
        public double Amount { get; set; }
    }
}

namespace CommunityToolkit.WinUI.Controls
{
    public enum ContentAlignment { Right, Left, Vertical }

    /// <summary>A settings row: header, description, icons and its content on the right.</summary>
    public class SettingsCard : ContentControl
    {
        public object Header { get; set; }
        public object Description { get; set; }
        public IconElement HeaderIcon { get; set; }
        public IconElement ActionIcon { get; set; }
        public string ActionIconToolTip { get; set; }
        public bool IsClickEnabled { get; set; }
        public ContentAlignment ContentAlignment { get; set; }
        public bool IsActionIconVisible { get; set; } = true;
    }
}
