#pragma warning disable 1591

namespace PrideNo.PrideNo_XamlTypeInfo
{
    /// <summary>
    /// XamlTypeInfoProvider
    /// </summary>
    internal partial class XamlTypeInfoProvider
    {
		// Get/Set Member

		private object get_TreeViewItem_CollapsedGlyph(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).CollapsedGlyph;
		}

		private void set_TreeViewItem_CollapsedGlyph(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).CollapsedGlyph = (global::System.String) value;
		}

		private object get_TreeViewItem_ExpandedGlyph(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).ExpandedGlyph;
		}

		private void set_TreeViewItem_ExpandedGlyph(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).ExpandedGlyph = (global::System.String) value;
		}

		private object get_TreeViewItem_GlyphOpacity(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).GlyphOpacity;
		}

		private void set_TreeViewItem_GlyphOpacity(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).GlyphOpacity = (global::System.Double) value;
		}

		private object get_TreeViewItem_HasUnrealizedChildren(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).HasUnrealizedChildren;
		}

		private void set_TreeViewItem_HasUnrealizedChildren(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).HasUnrealizedChildren = (global::System.Boolean) value;
		}

		private object get_TreeViewItem_IsExpanded(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).IsExpanded;
		}

		private void set_TreeViewItem_IsExpanded(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).IsExpanded = (global::System.Boolean) value;
		}

		private object get_TreeViewItem_ItemsSource(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).ItemsSource;
		}

		private void set_TreeViewItem_ItemsSource(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).ItemsSource = (global::System.Object) value;
		}

		private object get_TreeViewItem_TreeViewItemTemplateSettings(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).TreeViewItemTemplateSettings;
		}

		private object get_AnimatedChevronUpDownSmallVisualSource_Markers(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.AnimatedVisuals.AnimatedChevronUpDownSmallVisualSource)instance).Markers;
		}

		private object get_AnimatedChevronDownSmallVisualSource_Markers(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.AnimatedVisuals.AnimatedChevronDownSmallVisualSource)instance).Markers;
		}

		private object get_FixImage_DefaultSource(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.FixImage)instance).DefaultSource;
		}

		private void set_FixImage_DefaultSource(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.FixImage)instance).DefaultSource = (global::System.String) value;
		}

		private object get_FixImage_Source(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.FixImage)instance).Source;
		}

		private void set_FixImage_Source(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.FixImage)instance).Source = (global::System.String) value;
		}

		private object get_FixImage_OriginalSource(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.FixImage)instance).OriginalSource;
		}

		private void set_FixImage_OriginalSource(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.FixImage)instance).OriginalSource = (global::System.String) value;
		}

		private object get_AvatarImage_Source(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.AvatarImage)instance).Source;
		}

		private void set_AvatarImage_Source(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.AvatarImage)instance).Source = (global::System.String) value;
		}

		private object get_Explicit_Animations(object instance)
		{
			return global::CommunityToolkit.WinUI.Animations.Explicit.GetAnimations((global::Microsoft.UI.Xaml.UIElement)instance);
		}

		private void set_Explicit_Animations(object instance, object value)
		{
			global::CommunityToolkit.WinUI.Animations.Explicit.SetAnimations((global::Microsoft.UI.Xaml.UIElement)instance, (global::CommunityToolkit.WinUI.Animations.AnimationDictionary) value);
		}

		private object get_AnimationSet_IsSequential(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Animations.AnimationSet)instance).IsSequential;
		}

		private void set_AnimationSet_IsSequential(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Animations.AnimationSet)instance).IsSequential = (global::System.Boolean) value;
		}

		private object get_Interaction_Behaviors(object instance)
		{
			return global::Microsoft.Xaml.Interactivity.Interaction.GetBehaviors((global::Microsoft.UI.Xaml.DependencyObject)instance);
		}

		private void set_Interaction_Behaviors(object instance, object value)
		{
			global::Microsoft.Xaml.Interactivity.Interaction.SetBehaviors((global::Microsoft.UI.Xaml.DependencyObject)instance, (global::Microsoft.Xaml.Interactivity.BehaviorCollection) value);
		}

		private object get_Animation_KeyFrames(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Animations.Animation<global::System.String, global::System.Numerics.Vector3>)instance).KeyFrames;
		}

		private void set_Animation_KeyFrames(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Animations.Animation<global::System.String, global::System.Numerics.Vector3>)instance).KeyFrames = (global::System.Collections.Generic.IList<global::CommunityToolkit.WinUI.Animations.IKeyFrame<global::System.Numerics.Vector3>>) value;
		}

		private object get_Animation_From(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Animations.Animation<global::System.String, global::System.Numerics.Vector3>)instance).From;
		}

		private void set_Animation_From(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Animations.Animation<global::System.String, global::System.Numerics.Vector3>)instance).From = (global::System.String) value;
		}

		private object get_Animation_To(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Animations.Animation<global::System.String, global::System.Numerics.Vector3>)instance).To;
		}

		private void set_Animation_To(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Animations.Animation<global::System.String, global::System.Numerics.Vector3>)instance).To = (global::System.String) value;
		}

		private object get_Animation_Duration(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Animations.Animation)instance).Duration;
		}

		private void set_Animation_Duration(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Animations.Animation)instance).Duration = (global::System.Nullable<global::System.TimeSpan>) value;
		}

		private object get_ImplicitAnimation_ImplicitTarget(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Animations.ImplicitAnimation<global::System.String, global::System.Numerics.Vector3>)instance).ImplicitTarget;
		}

		private void set_ImplicitAnimation_ImplicitTarget(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Animations.ImplicitAnimation<global::System.String, global::System.Numerics.Vector3>)instance).ImplicitTarget = (global::System.String) value;
		}

		private object get_Animation_Delay(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Animations.Animation)instance).Delay;
		}

		private void set_Animation_Delay(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Animations.Animation)instance).Delay = (global::System.Nullable<global::System.TimeSpan>) value;
		}

		private object get_Animation_EasingType(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Animations.Animation)instance).EasingType;
		}

		private void set_Animation_EasingType(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Animations.Animation)instance).EasingType = (global::System.Nullable<global::CommunityToolkit.WinUI.Animations.EasingType>) value;
		}

		private object get_Animation_EasingMode(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Animations.Animation)instance).EasingMode;
		}

		private void set_Animation_EasingMode(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Animations.Animation)instance).EasingMode = (global::System.Nullable<global::Microsoft.UI.Xaml.Media.Animation.EasingMode>) value;
		}

		private object get_Animation_Repeat(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Animations.Animation)instance).Repeat;
		}

		private void set_Animation_Repeat(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Animations.Animation)instance).Repeat = (global::CommunityToolkit.WinUI.Animations.RepeatOption) value;
		}

		private object get_Animation_DelayBehavior(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Animations.Animation)instance).DelayBehavior;
		}

		private void set_Animation_DelayBehavior(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Animations.Animation)instance).DelayBehavior = (global::Microsoft.UI.Composition.AnimationDelayBehavior) value;
		}

		private object get_Trigger_Actions(object instance)
		{
			return ((global::Microsoft.Xaml.Interactivity.Trigger)instance).Actions;
		}

		private object get_EventTriggerBehavior_EventName(object instance)
		{
			return ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).EventName;
		}

		private void set_EventTriggerBehavior_EventName(object instance, object value)
		{
			((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).EventName = (global::System.String) value;
		}

		private object get_EventTriggerBehavior_SourceObject(object instance)
		{
			return ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).SourceObject;
		}

		private void set_EventTriggerBehavior_SourceObject(object instance, object value)
		{
			((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).SourceObject = (global::System.Object) value;
		}

		private object get_Behavior_AssociatedObject(object instance)
		{
			return ((global::Microsoft.Xaml.Interactivity.Behavior)instance).AssociatedObject;
		}

		private object get_StartAnimationAction_Animation(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Behaviors.StartAnimationAction)instance).Animation;
		}

		private void set_StartAnimationAction_Animation(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Behaviors.StartAnimationAction)instance).Animation = (global::CommunityToolkit.WinUI.Animations.AnimationSet) value;
		}

		private object get_StartAnimationAction_TargetObject(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Behaviors.StartAnimationAction)instance).TargetObject;
		}

		private void set_StartAnimationAction_TargetObject(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Behaviors.StartAnimationAction)instance).TargetObject = (global::Microsoft.UI.Xaml.UIElement) value;
		}

		private object get_BannerItem_ItemSource(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.BannerItem)instance).ItemSource;
		}

		private void set_BannerItem_ItemSource(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.BannerItem)instance).ItemSource = (global::PrideNo.Gui.ViewModels.BannerViewModel) value;
		}

		private object get_BorderAvatarImage_Source(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.BorderAvatarImage)instance).Source;
		}

		private void set_BorderAvatarImage_Source(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.BorderAvatarImage)instance).Source = (global::System.String) value;
		}

		private object get_BorderAvatarImage_BorderType(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.BorderAvatarImage)instance).BorderType;
		}

		private void set_BorderAvatarImage_BorderType(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.BorderAvatarImage)instance).BorderType = (global::PrideNo.Gui.UserControls.BorderType) value;
		}

		private object get_IsPressedColorConverter_NormalColor(object instance)
		{
			return ((global::PrideNo.Helpers.Converters.IsPressedColorConverter)instance).NormalColor;
		}

		private void set_IsPressedColorConverter_NormalColor(object instance, object value)
		{
			((global::PrideNo.Helpers.Converters.IsPressedColorConverter)instance).NormalColor = (global::Windows.UI.Color) value;
		}

		private object get_IsPressedColorConverter_PressedColor(object instance)
		{
			return ((global::PrideNo.Helpers.Converters.IsPressedColorConverter)instance).PressedColor;
		}

		private void set_IsPressedColorConverter_PressedColor(object instance, object value)
		{
			((global::PrideNo.Helpers.Converters.IsPressedColorConverter)instance).PressedColor = (global::Windows.UI.Color) value;
		}

		private object get_BoolToIconConverter_Down(object instance)
		{
			return ((global::PrideNo.Helpers.Converters.BoolToIconConverter)instance).Down;
		}

		private void set_BoolToIconConverter_Down(object instance, object value)
		{
			((global::PrideNo.Helpers.Converters.BoolToIconConverter)instance).Down = (global::System.String) value;
		}

		private object get_BoolToIconConverter_Up(object instance)
		{
			return ((global::PrideNo.Helpers.Converters.BoolToIconConverter)instance).Up;
		}

		private void set_BoolToIconConverter_Up(object instance, object value)
		{
			((global::PrideNo.Helpers.Converters.BoolToIconConverter)instance).Up = (global::System.String) value;
		}

		private object get_BackdropBlurBrush_Amount(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Media.BackdropBlurBrush)instance).Amount;
		}

		private void set_BackdropBlurBrush_Amount(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Media.BackdropBlurBrush)instance).Amount = (global::System.Double) value;
		}

		private object get_XamlCompositionEffectBrushBase_IsEnabled(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Media.XamlCompositionEffectBrushBase)instance).IsEnabled;
		}

		private void set_XamlCompositionEffectBrushBase_IsEnabled(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Media.XamlCompositionEffectBrushBase)instance).IsEnabled = (global::System.Boolean) value;
		}

		private object get_CarouselComboBox_DisplayText(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.CarouselComboBox)instance).DisplayText;
		}

		private void set_CarouselComboBox_DisplayText(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.CarouselComboBox)instance).DisplayText = (global::System.String) value;
		}

		private object get_CarouselToggleButton_IsChecked(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.CarouselToggleButton)instance).IsChecked;
		}

		private void set_CarouselToggleButton_IsChecked(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.CarouselToggleButton)instance).IsChecked = (global::System.Boolean) value;
		}

		private object get_BoolToVisibilityConverter_Inverse(object instance)
		{
			return ((global::PrideNo.Helpers.Converters.BoolToVisibilityConverter)instance).Inverse;
		}

		private void set_BoolToVisibilityConverter_Inverse(object instance, object value)
		{
			((global::PrideNo.Helpers.Converters.BoolToVisibilityConverter)instance).Inverse = (global::System.Boolean) value;
		}

		private object get_IntsToVisibilityConverter_Inverse(object instance)
		{
			return ((global::PrideNo.Helpers.Converters.IntsToVisibilityConverter)instance).Inverse;
		}

		private void set_IntsToVisibilityConverter_Inverse(object instance, object value)
		{
			((global::PrideNo.Helpers.Converters.IntsToVisibilityConverter)instance).Inverse = (global::System.Boolean) value;
		}

		private object get_CarouselViewItem_ItemData(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.CarouselViewItem)instance).ItemData;
		}

		private void set_CarouselViewItem_ItemData(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.CarouselViewItem)instance).ItemData = (global::PrideNo.Gui.ViewModels.CarouselItem) value;
		}

		private object get_CarouselView_CarouselCount(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.CarouselView)instance).CarouselCount;
		}

		private void set_CarouselView_CarouselCount(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.CarouselView)instance).CarouselCount = (global::System.Int32) value;
		}

		private object get_CarouselView_CarouselMaxCount(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.CarouselView)instance).CarouselMaxCount;
		}

		private void set_CarouselView_CarouselMaxCount(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.CarouselView)instance).CarouselMaxCount = (global::System.Int32) value;
		}

		private object get_CarouselView_DisplayCarouselCount(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.CarouselView)instance).DisplayCarouselCount;
		}

		private void set_CarouselView_DisplayCarouselCount(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.CarouselView)instance).DisplayCarouselCount = (global::System.Int32) value;
		}

		private object get_CarouselView_IsLogin(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.CarouselView)instance).IsLogin;
		}

		private void set_CarouselView_IsLogin(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.CarouselView)instance).IsLogin = (global::System.Boolean) value;
		}

		private object get_CarouselStatusToVisibility_Threshold(object instance)
		{
			return ((global::PrideNo.Helpers.Converters.CarouselStatusToVisibility)instance).Threshold;
		}

		private void set_CarouselStatusToVisibility_Threshold(object instance, object value)
		{
			((global::PrideNo.Helpers.Converters.CarouselStatusToVisibility)instance).Threshold = (global::System.Int32) value;
		}

		private object get_CarouselStatusToVisibility_Reverse(object instance)
		{
			return ((global::PrideNo.Helpers.Converters.CarouselStatusToVisibility)instance).Reverse;
		}

		private void set_CarouselStatusToVisibility_Reverse(object instance, object value)
		{
			((global::PrideNo.Helpers.Converters.CarouselStatusToVisibility)instance).Reverse = (global::System.Boolean) value;
		}

		private object get_ImageExBase_DecodePixelHeight(object instance)
		{
			return ((global::ImageEx.ImageExBase)instance).DecodePixelHeight;
		}

		private void set_ImageExBase_DecodePixelHeight(object instance, object value)
		{
			((global::ImageEx.ImageExBase)instance).DecodePixelHeight = (global::System.Int32) value;
		}

		private object get_ImageExBase_DecodePixelType(object instance)
		{
			return ((global::ImageEx.ImageExBase)instance).DecodePixelType;
		}

		private void set_ImageExBase_DecodePixelType(object instance, object value)
		{
			((global::ImageEx.ImageExBase)instance).DecodePixelType = (global::Microsoft.UI.Xaml.Media.Imaging.DecodePixelType) value;
		}

		private object get_ImageExBase_DecodePixelWidth(object instance)
		{
			return ((global::ImageEx.ImageExBase)instance).DecodePixelWidth;
		}

		private void set_ImageExBase_DecodePixelWidth(object instance, object value)
		{
			((global::ImageEx.ImageExBase)instance).DecodePixelWidth = (global::System.Int32) value;
		}

		private object get_ImageExBase_EnableLazyLoading(object instance)
		{
			return ((global::ImageEx.ImageExBase)instance).EnableLazyLoading;
		}

		private void set_ImageExBase_EnableLazyLoading(object instance, object value)
		{
			((global::ImageEx.ImageExBase)instance).EnableLazyLoading = (global::System.Boolean) value;
		}

		private object get_ImageExBase_IsCacheEnabled(object instance)
		{
			return ((global::ImageEx.ImageExBase)instance).IsCacheEnabled;
		}

		private void set_ImageExBase_IsCacheEnabled(object instance, object value)
		{
			((global::ImageEx.ImageExBase)instance).IsCacheEnabled = (global::System.Boolean) value;
		}

		private object get_ImageExBase_LazyLoadingThreshold(object instance)
		{
			return ((global::ImageEx.ImageExBase)instance).LazyLoadingThreshold;
		}

		private void set_ImageExBase_LazyLoadingThreshold(object instance, object value)
		{
			((global::ImageEx.ImageExBase)instance).LazyLoadingThreshold = (global::System.Double) value;
		}

		private object get_ImageExBase_PlaceholderSource(object instance)
		{
			return ((global::ImageEx.ImageExBase)instance).PlaceholderSource;
		}

		private void set_ImageExBase_PlaceholderSource(object instance, object value)
		{
			((global::ImageEx.ImageExBase)instance).PlaceholderSource = (global::Microsoft.UI.Xaml.Media.ImageSource) value;
		}

		private object get_ImageExBase_PlaceholderStretch(object instance)
		{
			return ((global::ImageEx.ImageExBase)instance).PlaceholderStretch;
		}

		private void set_ImageExBase_PlaceholderStretch(object instance, object value)
		{
			((global::ImageEx.ImageExBase)instance).PlaceholderStretch = (global::Microsoft.UI.Xaml.Media.Stretch) value;
		}

		private object get_ImageExBase_Source(object instance)
		{
			return ((global::ImageEx.ImageExBase)instance).Source;
		}

		private void set_ImageExBase_Source(object instance, object value)
		{
			((global::ImageEx.ImageExBase)instance).Source = (global::System.Object) value;
		}

		private object get_ImageExBase_Stretch(object instance)
		{
			return ((global::ImageEx.ImageExBase)instance).Stretch;
		}

		private void set_ImageExBase_Stretch(object instance, object value)
		{
			((global::ImageEx.ImageExBase)instance).Stretch = (global::Microsoft.UI.Xaml.Media.Stretch) value;
		}

		private object get_ImageEx_NineGrid(object instance)
		{
			return ((global::ImageEx.ImageEx)instance).NineGrid;
		}

		private void set_ImageEx_NineGrid(object instance, object value)
		{
			((global::ImageEx.ImageEx)instance).NineGrid = (global::Microsoft.UI.Xaml.Thickness) value;
		}

		private object get_ImageExBase_IsInitialized(object instance)
		{
			return ((global::ImageEx.ImageExBase)instance).IsInitialized;
		}

		private object get_VisibilityToColorConverter_VisibleColor(object instance)
		{
			return ((global::PrideNo.Helpers.Converters.VisibilityToColorConverter)instance).VisibleColor;
		}

		private void set_VisibilityToColorConverter_VisibleColor(object instance, object value)
		{
			((global::PrideNo.Helpers.Converters.VisibilityToColorConverter)instance).VisibleColor = (global::Windows.UI.Color) value;
		}

		private object get_VisibilityToColorConverter_CollapsedColor(object instance)
		{
			return ((global::PrideNo.Helpers.Converters.VisibilityToColorConverter)instance).CollapsedColor;
		}

		private void set_VisibilityToColorConverter_CollapsedColor(object instance, object value)
		{
			((global::PrideNo.Helpers.Converters.VisibilityToColorConverter)instance).CollapsedColor = (global::Windows.UI.Color) value;
		}

		private object get_VisibilityToIconConverter_Down(object instance)
		{
			return ((global::PrideNo.Helpers.Converters.VisibilityToIconConverter)instance).Down;
		}

		private void set_VisibilityToIconConverter_Down(object instance, object value)
		{
			((global::PrideNo.Helpers.Converters.VisibilityToIconConverter)instance).Down = (global::System.String) value;
		}

		private object get_VisibilityToIconConverter_Up(object instance)
		{
			return ((global::PrideNo.Helpers.Converters.VisibilityToIconConverter)instance).Up;
		}

		private void set_VisibilityToIconConverter_Up(object instance, object value)
		{
			((global::PrideNo.Helpers.Converters.VisibilityToIconConverter)instance).Up = (global::System.String) value;
		}

		private object get_IconButton_HoverIcon(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.IconButton)instance).HoverIcon;
		}

		private void set_IconButton_HoverIcon(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.IconButton)instance).HoverIcon = (global::System.String) value;
		}

		private object get_IconButton_Icon(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.IconButton)instance).Icon;
		}

		private void set_IconButton_Icon(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.IconButton)instance).Icon = (global::System.String) value;
		}

		private object get_IconButton_IsClosable(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.IconButton)instance).IsClosable;
		}

		private void set_IconButton_IsClosable(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.IconButton)instance).IsClosable = (global::System.Boolean) value;
		}

		private object get_IconButton_IsLightGrey(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.IconButton)instance).IsLightGrey;
		}

		private void set_IconButton_IsLightGrey(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.IconButton)instance).IsLightGrey = (global::System.Boolean) value;
		}

		private object get_IconButton_Text(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.IconButton)instance).Text;
		}

		private void set_IconButton_Text(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.IconButton)instance).Text = (global::System.String) value;
		}

		private object get_ProgressBar_IsIndeterminate(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.ProgressBar)instance).IsIndeterminate;
		}

		private void set_ProgressBar_IsIndeterminate(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.ProgressBar)instance).IsIndeterminate = (global::System.Boolean) value;
		}

		private object get_ProgressBar_ShowError(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.ProgressBar)instance).ShowError;
		}

		private void set_ProgressBar_ShowError(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.ProgressBar)instance).ShowError = (global::System.Boolean) value;
		}

		private object get_ProgressBar_ShowPaused(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.ProgressBar)instance).ShowPaused;
		}

		private void set_ProgressBar_ShowPaused(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.ProgressBar)instance).ShowPaused = (global::System.Boolean) value;
		}

		private object get_ProgressBar_TemplateSettings(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.ProgressBar)instance).TemplateSettings;
		}

		private object get_ProgressRing_IsActive(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsActive;
		}

		private void set_ProgressRing_IsActive(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsActive = (global::System.Boolean) value;
		}

		private object get_ProgressRing_IsIndeterminate(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsIndeterminate;
		}

		private void set_ProgressRing_IsIndeterminate(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsIndeterminate = (global::System.Boolean) value;
		}

		private object get_ProgressRing_Maximum(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Maximum;
		}

		private void set_ProgressRing_Maximum(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Maximum = (global::System.Double) value;
		}

		private object get_ProgressRing_Minimum(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Minimum;
		}

		private void set_ProgressRing_Minimum(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Minimum = (global::System.Double) value;
		}

		private object get_ProgressRing_TemplateSettings(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).TemplateSettings;
		}

		private object get_ProgressRing_Value(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Value;
		}

		private void set_ProgressRing_Value(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Value = (global::System.Double) value;
		}

		private object get_SettingsCard_Header(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Header;
		}

		private void set_SettingsCard_Header(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Header = (global::System.Object) value;
		}

		private object get_SettingsCard_Description(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Description;
		}

		private void set_SettingsCard_Description(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Description = (global::System.Object) value;
		}

		private object get_SettingsCard_HeaderIcon(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).HeaderIcon;
		}

		private void set_SettingsCard_HeaderIcon(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).HeaderIcon = (global::Microsoft.UI.Xaml.Controls.IconElement) value;
		}

		private object get_SettingsCard_ActionIcon(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIcon;
		}

		private void set_SettingsCard_ActionIcon(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIcon = (global::Microsoft.UI.Xaml.Controls.IconElement) value;
		}

		private object get_SettingsCard_ActionIconToolTip(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIconToolTip;
		}

		private void set_SettingsCard_ActionIconToolTip(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIconToolTip = (global::System.String) value;
		}

		private object get_SettingsCard_IsClickEnabled(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsClickEnabled;
		}

		private void set_SettingsCard_IsClickEnabled(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsClickEnabled = (global::System.Boolean) value;
		}

		private object get_SettingsCard_ContentAlignment(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ContentAlignment;
		}

		private void set_SettingsCard_ContentAlignment(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ContentAlignment = (global::CommunityToolkit.WinUI.Controls.ContentAlignment) value;
		}

		private object get_SettingsCard_IsActionIconVisible(object instance)
		{
			return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsActionIconVisible;
		}

		private void set_SettingsCard_IsActionIconVisible(object instance, object value)
		{
			((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsActionIconVisible = (global::System.Boolean) value;
		}

		private object get_UniformGridLayout_ItemsStretch(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).ItemsStretch;
		}

		private void set_UniformGridLayout_ItemsStretch(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).ItemsStretch = (global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsStretch) value;
		}

		private object get_UniformGridLayout_MinColumnSpacing(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinColumnSpacing;
		}

		private void set_UniformGridLayout_MinColumnSpacing(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinColumnSpacing = (global::System.Double) value;
		}

		private object get_UniformGridLayout_MinItemHeight(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinItemHeight;
		}

		private void set_UniformGridLayout_MinItemHeight(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinItemHeight = (global::System.Double) value;
		}

		private object get_UniformGridLayout_MinItemWidth(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinItemWidth;
		}

		private void set_UniformGridLayout_MinItemWidth(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinItemWidth = (global::System.Double) value;
		}

		private object get_UniformGridLayout_MinRowSpacing(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinRowSpacing;
		}

		private void set_UniformGridLayout_MinRowSpacing(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinRowSpacing = (global::System.Double) value;
		}

		private object get_UniformGridLayout_ItemsJustification(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).ItemsJustification;
		}

		private void set_UniformGridLayout_ItemsJustification(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).ItemsJustification = (global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification) value;
		}

		private object get_UniformGridLayout_MaximumRowsOrColumns(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MaximumRowsOrColumns;
		}

		private void set_UniformGridLayout_MaximumRowsOrColumns(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MaximumRowsOrColumns = (global::System.Int32) value;
		}

		private object get_UniformGridLayout_Orientation(object instance)
		{
			return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).Orientation;
		}

		private void set_UniformGridLayout_Orientation(object instance, object value)
		{
			((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).Orientation = (global::Microsoft.UI.Xaml.Controls.Orientation) value;
		}

		private object get_MultiSelectDropDown_ItemSource(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.MultiSelectDropDown)instance).ItemSource;
		}

		private void set_MultiSelectDropDown_ItemSource(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.MultiSelectDropDown)instance).ItemSource = (global::PrideNo.Gui.ViewModels.WallpaperFilterItemViewModel) value;
		}

		private object get_MultiSelectDropDown_ViewModel(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.MultiSelectDropDown)instance).ViewModel;
		}

		private object get_ImageButton_HoverImage(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.ImageButton)instance).HoverImage;
		}

		private void set_ImageButton_HoverImage(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.ImageButton)instance).HoverImage = (global::Microsoft.UI.Xaml.Media.ImageSource) value;
		}

		private object get_ImageButton_NormalImage(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.ImageButton)instance).NormalImage;
		}

		private void set_ImageButton_NormalImage(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.ImageButton)instance).NormalImage = (global::Microsoft.UI.Xaml.Media.ImageSource) value;
		}

		private object get_ImageButton_PressedImage(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.ImageButton)instance).PressedImage;
		}

		private void set_ImageButton_PressedImage(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.ImageButton)instance).PressedImage = (global::Microsoft.UI.Xaml.Media.ImageSource) value;
		}

		private object get_ImageButton_DisabledImage(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.ImageButton)instance).DisabledImage;
		}

		private void set_ImageButton_DisabledImage(object instance, object value)
		{
			((global::PrideNo.Gui.UserControls.ImageButton)instance).DisabledImage = (global::Microsoft.UI.Xaml.Media.ImageSource) value;
		}

		private object get_ImageButton_ImageStretch(object instance)
		{
			return ((global::PrideNo.Gui.UserControls.ImageButton)instance).ImageStretch;
		}
    }
}

#pragma warning disable 1591
