/*
 * Answers XAML type lookups by asking a fixed list of other metadata providers, and offers untyped
 * get/set accessors for properties of WinUI controls, Color, Thickness, two app converters and a
 * feedback view model. The OtherProviders getter builds its provider list on first use and keeps
 * it in aNQ, so later lookups reuse the same provider objects. CheckOtherMetadataProvidersForName
 * and CheckOtherMetadataProvidersForType walk that list in order and return the first
 * constructible match; if there is none, they return the last non-constructible match, or null.
 * Most accessors take the target as object, cast it to the declaring type and read or write one
 * property, boxing what they read and casting or unboxing what they write. Among these members,
 * the cached provider list is the only state shared between calls.
 */
namespace PrideNo.PrideNo_XamlTypeInfo
{
    using global::System;

    internal partial class XamlTypeInfoProvider
    {
        /// <summary>
        /// Provider list that both lookup methods walk. It is created lazily, so building the seven
        /// providers waits until a name or type first has to be looked up through other providers.
        /// </summary>
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders
        { 
            get
            {
                // Only the first access, or any access while aNQ is still null, builds the list.
                // Once aNQ holds a list, the getter returns that same instance without building
                // again.
                if (aNQ is null)
                {
                    // List order is lookup order. If two providers both returned a constructible
                    // type for the same name, the one added earlier would win, so moving an Add
                    // line changes which provider answers.
                    var providers = new global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider>();
                    // x_0 is reused to hold each new provider before it is added. Seven providers
                    // are added in all, starting with the WinUI controls provider.
                    global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider x_0 = new global::Microsoft.UI.Xaml.XamlTypeInfo.XamlControlsXamlMetaDataProvider();
                    providers.Add( x_0);
                    x_0 = new global::CommunityToolkit.WinUI.Controls.HeaderedControlsRns.CommunityToolkit_WinUI_Controls_HeaderedControls_XamlTypeInfo.XamlMetaDataProvider();
                    providers.Add( x_0);
                    x_0 = new global::CommunityToolkit.WinUI.Controls.ImageCropperRns.CommunityToolkit_WinUI_Controls_ImageCropper_XamlTypeInfo.XamlMetaDataProvider();
                    providers.Add( x_0);
                    x_0 = new global::CommunityToolkit.WinUI.Controls.SettingsControlsRns.CommunityToolkit_WinUI_Controls_SettingsControls_XamlTypeInfo.XamlMetaDataProvider();
                    providers.Add( x_0);
                    x_0 = new global::CommunityToolkit.WinUI.Controls.TokenizingTextBoxRns.CommunityToolkit_WinUI_Controls_TokenizingTextBox_XamlTypeInfo.XamlMetaDataProvider();
                    providers.Add( x_0);
                    x_0 = new global::ImageEx_WinUI.ImageEx_WinUI_XamlTypeInfo.XamlMetaDataProvider();
                    providers.Add( x_0);
                    x_0 = new global::WinUIEx.WinUIEx_XamlTypeInfo.XamlMetaDataProvider();
                    providers.Add( x_0);
                    // aNQ is assigned only after all seven providers are constructed and added. If
                    // any constructor throws, the exception leaves the getter before this line,
                    // aNQ stays null, and the next access starts building the whole list again.
                    aNQ = providers;
                }
                return aNQ;
            }
        }

        /// <summary>
        /// Resolves a full type name by asking each provider in OtherProviders in list order. The
        /// first constructible result wins and ends the search. A provider that knows the name but
        /// gives a non-constructible type is only kept as a fallback. Example: if providers at
        /// index 1 and 3 give non-constructible types and index 5 gives a constructible one, index
        /// 5's type is returned; without index 5, index 3's type is returned.
        /// </summary>
        private global::Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForName(string fullName)
        {
            // Holds only the current provider's answer. It is overwritten on each pass, so it
            // never carries a result from one provider into the next provider's check.
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            // Fallback for names that are known only as non-constructible types. It stays null
            // unless at least one provider returns a non-null type.
            global::Microsoft.UI.Xaml.Markup.IXamlType notConstructibleXamlType = null;
            foreach(global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider xmp in OtherProviders)
            {
                // Each provider gets the same full name. An exception thrown by a provider is not
                // caught here, so it ends the search and passes to the caller, even if a later
                // provider could have answered.
                xamlType = xmp.GetXamlType(fullName);
                if (xamlType is not null)
                {
                    // A constructible type returns at once, so providers later in the list are not
                    // queried at all.
                    if (xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    // Each later non-constructible match replaces the earlier one. When no
                    // provider gives a constructible type, the caller gets the match from the
                    // provider nearest the end of the list.
                    notConstructibleXamlType = xamlType;
                }
            }
            // This is null when every provider returned null, which tells the caller that no other
            // provider knows the name.
            return notConstructibleXamlType;
        }

        /// <summary>
        /// Same lookup policy as the name-based method, keyed by a System.Type: the first
        /// constructible answer wins; otherwise the last non-null, non-constructible answer is
        /// returned, or null if none.
        /// </summary>
        private global::Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForType(global::System.Type type)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            global::Microsoft.UI.Xaml.Markup.IXamlType notConstructibleXamlType = null;
            foreach(global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider xmp in OtherProviders)
            {
                // Providers are asked in the same list order as the name lookup, so a type and its
                // full name resolve against providers in the same order.
                xamlType = xmp.GetXamlType(type);
                if (xamlType is not null)
                {
                    if (xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    notConstructibleXamlType = xamlType;
                }
            }
            return notConstructibleXamlType;
        }

        /// <summary>
        /// Each accessor pair follows one shape. The getter casts the target object to the
        /// declaring type, and a wrong type throws InvalidCastException. The property value comes
        /// back boxed as object, so value-type results such as bool are boxed on every read.
        /// </summary>
        private object get_XamlControlsResources_UseCompactResources(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance).UseCompactResources;
        }
        /// <summary>
        /// The value is unboxed with (bool). A null value throws NullReferenceException, and a
        /// boxed value of another type, such as an int, throws InvalidCastException before anything
        /// is assigned.
        /// </summary>
        private void set_XamlControlsResources_UseCompactResources(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance).UseCompactResources = (bool)value;
        }
        /// <summary>
        /// Windows.UI.Color is a struct, so the cast unboxes a copy of the colour. The byte channel
        /// A is read from that copy and boxed again as a byte, not an int.
        /// </summary>
        private object get_Color_A(object instance)
        {
            return ((global::Windows.UI.Color)instance).A;
        }
        private void set_Color_A(object instance, object value)
        {
            var valueCasted = (global::Windows.UI.Color)instance;
            valueCasted.A = (byte)value;
        }
        /// <summary>
        /// Reads the red channel in the same way as A, from an unboxed copy. The result is a boxed
        /// byte in the range 0 to 255.
        /// </summary>
        private object get_Color_R(object instance)
        {
            return ((global::Windows.UI.Color)instance).R;
        }
        private void set_Color_R(object instance, object value)
        {
            var valueCasted = (global::Windows.UI.Color)instance;
            valueCasted.R = (byte)value;
        }
        /// <summary>
        /// Reads the green channel from an unboxed Color copy, boxed as a byte.
        /// </summary>
        private object get_Color_G(object instance)
        {
            return ((global::Windows.UI.Color)instance).G;
        }
        private void set_Color_G(object instance, object value)
        {
            var valueCasted = (global::Windows.UI.Color)instance;
            valueCasted.G = (byte)value;
        }
        /// <summary>
        /// Reads the blue channel from an unboxed Color copy, boxed as a byte.
        /// </summary>
        private object get_Color_B(object instance)
        {
            return ((global::Windows.UI.Color)instance).B;
        }
        private void set_Color_B(object instance, object value)
        {
            var valueCasted = (global::Windows.UI.Color)instance;
            valueCasted.B = (byte)value;
        }
        /// <summary>
        /// Accessor pair for the app's own converter. Reverse is read as a plain property and
        /// written by unboxing a bool, so markup must supply a real boolean.
        /// </summary>
        private object get_StringToVisibilityConverter_Reverse(object instance)
        {
            return ((global::PrideNo.Helpers.Converters.StringToVisibilityConverter)instance).Reverse;
        }
        private void set_StringToVisibilityConverter_Reverse(object instance, object value)
        {
            ((global::PrideNo.Helpers.Converters.StringToVisibilityConverter)instance).Reverse = (bool)value;
        }
        /// <summary>
        /// StatusConverter has six bool flags, each with its own accessor pair. Every pair reads or
        /// writes exactly one flag and leaves the other five untouched. Each setter unboxes with
        /// (bool), so a null value throws.
        /// </summary>
        private object get_StatusConverter_ForForeGround(object instance)
        {
            return ((global::PrideNo.Helpers.Converters.StatusConverter)instance).ForForeGround;
        }
        private void set_StatusConverter_ForForeGround(object instance, object value)
        {
            ((global::PrideNo.Helpers.Converters.StatusConverter)instance).ForForeGround = (bool)value;
        }
        /// <summary>
        /// Same cast-and-unbox shape as ForForeGround, for the ForFontIcon flag.
        /// </summary>
        private object get_StatusConverter_ForFontIcon(object instance)
        {
            return ((global::PrideNo.Helpers.Converters.StatusConverter)instance).ForFontIcon;
        }
        private void set_StatusConverter_ForFontIcon(object instance, object value)
        {
            ((global::PrideNo.Helpers.Converters.StatusConverter)instance).ForFontIcon = (bool)value;
        }
        private object get_StatusConverter_ForFontIconVisibility(object instance)
        {
            return ((global::PrideNo.Helpers.Converters.StatusConverter)instance).ForFontIconVisibility;
        }
        private void set_StatusConverter_ForFontIconVisibility(object instance, object value)
        {
            ((global::PrideNo.Helpers.Converters.StatusConverter)instance).ForFontIconVisibility = (bool)value;
        }
        /// <summary>
        /// Accessor for the ForTakeDownEnabled flag. Writing it changes only this flag on the
        /// converter instance passed in.
        /// </summary>
        private object get_StatusConverter_ForTakeDownEnabled(object instance)
        {
            return ((global::PrideNo.Helpers.Converters.StatusConverter)instance).ForTakeDownEnabled;
        }
        private void set_StatusConverter_ForTakeDownEnabled(object instance, object value)
        {
            ((global::PrideNo.Helpers.Converters.StatusConverter)instance).ForTakeDownEnabled = (bool)value;
        }
        private object get_StatusConverter_ForTakeDownText(object instance)
        {
            return ((global::PrideNo.Helpers.Converters.StatusConverter)instance).ForTakeDownText;
        }
        private void set_StatusConverter_ForTakeDownText(object instance, object value)
        {
            ((global::PrideNo.Helpers.Converters.StatusConverter)instance).ForTakeDownText = (bool)value;
        }
        /// <summary>
        /// Last of the six StatusConverter flags. Its setter, like the others, assigns directly
        /// after the bool unbox.
        /// </summary>
        private object get_StatusConverter_ForSetWallpaperVisibility(object instance)
        {
            return ((global::PrideNo.Helpers.Converters.StatusConverter)instance).ForSetWallpaperVisibility;
        }
        private void set_StatusConverter_ForSetWallpaperVisibility(object instance, object value)
        {
            ((global::PrideNo.Helpers.Converters.StatusConverter)instance).ForSetWallpaperVisibility = (bool)value;
        }
        /// <summary>
        /// Unlike the property accessors around it, this pair reaches the view model through method
        /// calls. The getter calls the parameterless WasSentAsFeedback and boxes whatever it
        /// returns.
        /// </summary>
        private object get_FeedbackDialogViewModel_WasSentAsFeedback(object instance)
        {
            return ((global::PrideNo.ViewModels.FeedbackDialogViewModel)instance).WasSentAsFeedback();
        }
        /// <summary>
        /// Writing goes through the overload of WasSentAsFeedback that takes a bool. Whatever that
        /// method does with the value happens here, so the setter has no effect of its own beyond
        /// that call.
        /// </summary>
        private void set_FeedbackDialogViewModel_WasSentAsFeedback(object instance, object value)
        {
            ((global::PrideNo.ViewModels.FeedbackDialogViewModel)instance).WasSentAsFeedback((bool)value);
        }
        /// <summary>
        /// Thickness is a struct, so the cast unboxes a copy. Left is returned boxed as a double.
        /// </summary>
        private object get_Thickness_Left(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Left;
        }
        private void set_Thickness_Left(object instance, object value)
        {
            var valueCasted = (global::Microsoft.UI.Xaml.Thickness)instance;
            valueCasted.Left = (double)value;
        }
        /// <summary>
        /// Reads Top from an unboxed Thickness copy, boxed as a double.
        /// </summary>
        private object get_Thickness_Top(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Top;
        }
        private void set_Thickness_Top(object instance, object value)
        {
            var valueCasted = (global::Microsoft.UI.Xaml.Thickness)instance;
            valueCasted.Top = (double)value;
        }
        /// <summary>
        /// Reads Right from an unboxed Thickness copy, boxed as a double.
        /// </summary>
        private object get_Thickness_Right(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Right;
        }
        private void set_Thickness_Right(object instance, object value)
        {
            var valueCasted = (global::Microsoft.UI.Xaml.Thickness)instance;
            valueCasted.Right = (double)value;
        }
        /// <summary>
        /// Reads Bottom from an unboxed Thickness copy, boxed as a double.
        /// </summary>
        private object get_Thickness_Bottom(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Bottom;
        }
        private void set_Thickness_Bottom(object instance, object value)
        {
            var valueCasted = (global::Microsoft.UI.Xaml.Thickness)instance;
            valueCasted.Bottom = (double)value;
        }
        /// <summary>
        /// Only a reader is paired with CompactPaneLength among these members. It returns the
        /// item's current value boxed.
        /// </summary>
        private object get_NavigationViewItem_CompactPaneLength(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).CompactPaneLength;
        }
        /// <summary>
        /// HasUnrealizedChildren is read and written as a plain bool, with the usual unbox on
        /// write.
        /// </summary>
        private object get_NavigationViewItem_HasUnrealizedChildren(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).HasUnrealizedChildren;
        }
        private void set_NavigationViewItem_HasUnrealizedChildren(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).HasUnrealizedChildren = (bool)value;
        }
        /// <summary>
        /// Icon is cast to IconElement on write. Because that is a reference cast, null passes
        /// through and clears the icon, but a value of any other type throws InvalidCastException.
        /// </summary>
        private object get_NavigationViewItem_Icon(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).Icon;
        }
        private void set_NavigationViewItem_Icon(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).Icon = (global::Microsoft.UI.Xaml.Controls.IconElement)value;
        }
        /// <summary>
        /// InfoBadge is cast to the InfoBadge class on write; null is accepted and any other type
        /// throws.
        /// </summary>
        private object get_NavigationViewItem_InfoBadge(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).InfoBadge;
        }
        private void set_NavigationViewItem_InfoBadge(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).InfoBadge = (global::Microsoft.UI.Xaml.Controls.InfoBadge)value;
        }
        private object get_NavigationViewItem_IsChildSelected(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).IsChildSelected;
        }
        private void set_NavigationViewItem_IsChildSelected(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).IsChildSelected = (bool)value;
        }
        private object get_NavigationViewItem_IsExpanded(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).IsExpanded;
        }
        private void set_NavigationViewItem_IsExpanded(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).IsExpanded = (bool)value;
        }
        /// <summary>
        /// Returns the item's MenuItems collection object itself, not a copy. Changes a caller
        /// makes to it are made to the item's own children.
        /// </summary>
        private object get_NavigationViewItem_MenuItems(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).MenuItems;
        }
        private object get_NavigationViewItem_MenuItemsSource(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).MenuItemsSource;
        }
        /// <summary>
        /// The (object) cast changes nothing, so any value, including null, is handed straight to
        /// MenuItemsSource.
        /// </summary>
        private void set_NavigationViewItem_MenuItemsSource(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).MenuItemsSource = (object)value;
        }
        private object get_NavigationViewItem_SelectsOnInvoked(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).SelectsOnInvoked;
        }
        private void set_NavigationViewItem_SelectsOnInvoked(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).SelectsOnInvoked = (bool)value;
        }
        /// <summary>
        /// Casting to NavigationViewItemBase lets this pair serve any instance of that type or a
        /// derived one, not only NavigationViewItem.
        /// </summary>
        private object get_NavigationViewItemBase_IsSelected(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItemBase)instance).IsSelected;
        }
        private void set_NavigationViewItemBase_IsSelected(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItemBase)instance).IsSelected = (bool)value;
        }
        /// <summary>
        /// Presenter accessors cast to the Primitives NavigationViewItemPresenter type. An Icon or
        /// InfoBadge written here lands on the presenter, not on the NavigationViewItem.
        /// </summary>
        private object get_NavigationViewItemPresenter_Icon(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.Primitives.NavigationViewItemPresenter)instance).Icon;
        }
        private void set_NavigationViewItemPresenter_Icon(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.Primitives.NavigationViewItemPresenter)instance).Icon = (global::Microsoft.UI.Xaml.Controls.IconElement)value;
        }
        private object get_NavigationViewItemPresenter_InfoBadge(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.Primitives.NavigationViewItemPresenter)instance).InfoBadge;
        }
        private void set_NavigationViewItemPresenter_InfoBadge(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.Primitives.NavigationViewItemPresenter)instance).InfoBadge = (global::Microsoft.UI.Xaml.Controls.InfoBadge)value;
        }
        /// <summary>
        /// TemplateSettings is exposed through a getter only, returning the presenter's settings
        /// object.
        /// </summary>
        private object get_NavigationViewItemPresenter_TemplateSettings(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.Primitives.NavigationViewItemPresenter)instance).TemplateSettings;
        }
        /// <summary>
        /// The four PipsPager style accessors cast the written value to Style. Null is accepted and
        /// clears the style, and any other type throws InvalidCastException.
        /// </summary>
        private object get_PipsPager_PreviousButtonStyle(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).PreviousButtonStyle;
        }
        private void set_PipsPager_PreviousButtonStyle(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).PreviousButtonStyle = (global::Microsoft.UI.Xaml.Style)value;
        }
        private object get_PipsPager_NextButtonStyle(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NextButtonStyle;
        }
        private void set_PipsPager_NextButtonStyle(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NextButtonStyle = (global::Microsoft.UI.Xaml.Style)value;
        }
        private object get_PipsPager_SelectedPipStyle(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).SelectedPipStyle;
        }
        private void set_PipsPager_SelectedPipStyle(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).SelectedPipStyle = (global::Microsoft.UI.Xaml.Style)value;
        }
        private object get_PipsPager_NormalPipStyle(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NormalPipStyle;
        }
        private void set_PipsPager_NormalPipStyle(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NormalPipStyle = (global::Microsoft.UI.Xaml.Style)value;
        }
        /// <summary>
        /// MaxVisiblePips is unboxed with (int). A boxed double or long, such as 5.0, throws
        /// InvalidCastException instead of being converted.
        /// </summary>
        private object get_PipsPager_MaxVisiblePips(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).MaxVisiblePips;
        }
        private void set_PipsPager_MaxVisiblePips(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).MaxVisiblePips = (int)value;
        }
        /// <summary>
        /// Visibility values are unboxed to the PipsPagerButtonVisibility enum. A null value throws
        /// on write.
        /// </summary>
        private object get_PipsPager_NextButtonVisibility(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NextButtonVisibility;
        }
        private void set_PipsPager_NextButtonVisibility(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NextButtonVisibility = (global::Microsoft.UI.Xaml.Controls.PipsPagerButtonVisibility)value;
        }
        /// <summary>
        /// NumberOfPages is unboxed as int. Its range is left to the control; no check is made
        /// here.
        /// </summary>
        private object get_PipsPager_NumberOfPages(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NumberOfPages;
        }
        private void set_PipsPager_NumberOfPages(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).NumberOfPages = (int)value;
        }
        private object get_PipsPager_Orientation(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).Orientation;
        }
        private void set_PipsPager_Orientation(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).Orientation = (global::Microsoft.UI.Xaml.Controls.Orientation)value;
        }
        private object get_PipsPager_PreviousButtonVisibility(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).PreviousButtonVisibility;
        }
        private void set_PipsPager_PreviousButtonVisibility(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).PreviousButtonVisibility = (global::Microsoft.UI.Xaml.Controls.PipsPagerButtonVisibility)value;
        }
        /// <summary>
        /// SelectedPageIndex is read and written as int with no bounds check here. A value such as
        /// 7 on a three-page pager goes to the control unchanged.
        /// </summary>
        private object get_PipsPager_SelectedPageIndex(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).SelectedPageIndex;
        }
        private void set_PipsPager_SelectedPageIndex(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).SelectedPageIndex = (int)value;
        }
        /// <summary>
        /// TemplateSettings on PipsPager has only a reader here, returning the control's settings
        /// object.
        /// </summary>
        private object get_PipsPager_TemplateSettings(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).TemplateSettings;
        }
        private object get_PipsPager_WrapMode(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).WrapMode;
        }
        private void set_PipsPager_WrapMode(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.PipsPager)instance).WrapMode = (global::Microsoft.UI.Xaml.Controls.PipsPagerWrapMode)value;
        }
        /// <summary>
        /// ItemsRepeater's ItemTemplate is passed as object, so any value or null goes through
        /// unchanged. This differs from ItemsView's ItemTemplate further down, which casts to
        /// IElementFactory.
        /// </summary>
        private object get_ItemsRepeater_ItemTemplate(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemTemplate;
        }
        private void set_ItemsRepeater_ItemTemplate(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemTemplate = (object)value;
        }
        private object get_ItemsRepeater_ItemsSource(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemsSource;
        }
        private void set_ItemsRepeater_ItemsSource(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemsSource = (object)value;
        }
        /// <summary>
        /// Layout is cast to the Layout class on write, so null is accepted and a non-layout object
        /// throws.
        /// </summary>
        private object get_ItemsRepeater_Layout(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).Layout;
        }
        private void set_ItemsRepeater_Layout(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).Layout = (global::Microsoft.UI.Xaml.Controls.Layout)value;
        }
        private object get_ItemsRepeater_Background(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).Background;
        }
        private void set_ItemsRepeater_Background(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).Background = (global::Microsoft.UI.Xaml.Media.Brush)value;
        }
        /// <summary>
        /// Cache lengths are unboxed as double. A boxed int such as 2 throws InvalidCastException;
        /// the value must already be a double such as 2.0.
        /// </summary>
        private object get_ItemsRepeater_HorizontalCacheLength(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).HorizontalCacheLength;
        }
        private void set_ItemsRepeater_HorizontalCacheLength(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).HorizontalCacheLength = (double)value;
        }
        private object get_ItemsRepeater_ItemTransitionProvider(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemTransitionProvider;
        }
        private void set_ItemsRepeater_ItemTransitionProvider(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemTransitionProvider = (global::Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider)value;
        }
        /// <summary>
        /// ItemsSourceView is read-only here and returns the repeater's current view of its source.
        /// </summary>
        private object get_ItemsRepeater_ItemsSourceView(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemsSourceView;
        }
        private object get_ItemsRepeater_VerticalCacheLength(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).VerticalCacheLength;
        }
        private void set_ItemsRepeater_VerticalCacheLength(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).VerticalCacheLength = (double)value;
        }
        /// <summary>
        /// StackLayout orientation uses the same Orientation enum unbox as PipsPager_Orientation.
        /// </summary>
        private object get_StackLayout_Orientation(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.StackLayout)instance).Orientation;
        }
        private void set_StackLayout_Orientation(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.StackLayout)instance).Orientation = (global::Microsoft.UI.Xaml.Controls.Orientation)value;
        }
        /// <summary>
        /// Spacing is unboxed as double, so an integer-typed boxed value is rejected.
        /// </summary>
        private object get_StackLayout_Spacing(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.StackLayout)instance).Spacing;
        }
        private void set_StackLayout_Spacing(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.StackLayout)instance).Spacing = (double)value;
        }
        /// <summary>
        /// IndexBasedLayoutOrientation is read from the Layout base class, so any instance of
        /// Layout or a derived type works as the target.
        /// </summary>
        private object get_Layout_IndexBasedLayoutOrientation(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.Layout)instance).IndexBasedLayoutOrientation;
        }
        /// <summary>
        /// Returns the SelectorBar's Items collection object itself, so a caller can fill it by
        /// adding to it.
        /// </summary>
        private object get_SelectorBar_Items(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.SelectorBar)instance).Items;
        }
        /// <summary>
        /// Child is written as a UIElement; null is accepted and clears the container's child.
        /// </summary>
        private object get_ItemContainer_Child(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemContainer)instance).Child;
        }
        private void set_ItemContainer_Child(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemContainer)instance).Child = (global::Microsoft.UI.Xaml.UIElement)value;
        }
        private object get_SelectorBarItem_Icon(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.SelectorBarItem)instance).Icon;
        }
        private void set_SelectorBarItem_Icon(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.SelectorBarItem)instance).Icon = (global::Microsoft.UI.Xaml.Controls.IconElement)value;
        }
        private object get_SelectorBarItem_Text(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.SelectorBarItem)instance).Text;
        }
        private void set_SelectorBarItem_Text(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.SelectorBarItem)instance).Text = (string)value;
        }
        /// <summary>
        /// Selection flag on ItemContainer, kept apart from the NavigationViewItemBase IsSelected
        /// pair because the cast targets a different type.
        /// </summary>
        private object get_ItemContainer_IsSelected(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemContainer)instance).IsSelected;
        }
        private void set_ItemContainer_IsSelected(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemContainer)instance).IsSelected = (bool)value;
        }
        private object get_SelectorBar_SelectedItem(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.SelectorBar)instance).SelectedItem;
        }
        /// <summary>
        /// SelectedItem is cast to SelectorBarItem, so only a SelectorBarItem or null can be
        /// written; any other item type throws InvalidCastException.
        /// </summary>
        private void set_SelectorBar_SelectedItem(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.SelectorBar)instance).SelectedItem = (global::Microsoft.UI.Xaml.Controls.SelectorBarItem)value;
        }
        /// <summary>
        /// ItemsView's source is passed as object, so any value or null goes through unchanged.
        /// </summary>
        private object get_ItemsView_ItemsSource(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).ItemsSource;
        }
        private void set_ItemsView_ItemsSource(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).ItemsSource = (object)value;
        }
        private object get_ItemsView_Layout(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).Layout;
        }
        private void set_ItemsView_Layout(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).Layout = (global::Microsoft.UI.Xaml.Controls.Layout)value;
        }
        /// <summary>
        /// CurrentItemIndex has only a reader here; it returns the boxed int the control reports.
        /// </summary>
        private object get_ItemsView_CurrentItemIndex(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).CurrentItemIndex;
        }
        private object get_ItemsView_IsItemInvokedEnabled(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).IsItemInvokedEnabled;
        }
        private void set_ItemsView_IsItemInvokedEnabled(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).IsItemInvokedEnabled = (bool)value;
        }
        private object get_ItemsView_ItemTemplate(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).ItemTemplate;
        }
        /// <summary>
        /// ItemsView's ItemTemplate is cast to IElementFactory, so a value that does not implement
        /// that interface throws on write, while null is accepted.
        /// </summary>
        private void set_ItemsView_ItemTemplate(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).ItemTemplate = (global::Microsoft.UI.Xaml.IElementFactory)value;
        }
        private object get_ItemsView_ItemTransitionProvider(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).ItemTransitionProvider;
        }
        private void set_ItemsView_ItemTransitionProvider(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).ItemTransitionProvider = (global::Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider)value;
        }
        /// <summary>
        /// Returns the ScrollView the ItemsView uses. The ScrollView_Content pair below then
        /// reaches that view's content.
        /// </summary>
        private object get_ItemsView_ScrollView(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).ScrollView;
        }
        /// <summary>
        /// ScrollView Content is written as a UIElement; null is accepted and clears the content.
        /// </summary>
        private object get_ScrollView_Content(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ScrollView)instance).Content;
        }
        private void set_ScrollView_Content(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ScrollView)instance).Content = (global::Microsoft.UI.Xaml.UIElement)value;
        }
        /// <summary>
        /// SelectedItem and SelectedItems are exposed here through getters only, as the current
        /// selection and the selected-items collection object.
        /// </summary>
        private object get_ItemsView_SelectedItem(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).SelectedItem;
        }
        private object get_ItemsView_SelectedItems(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).SelectedItems;
        }
        /// <summary>
        /// SelectionMode is unboxed to ItemsViewSelectionMode, so the boxed value must be that
        /// enum.
        /// </summary>
        private object get_ItemsView_SelectionMode(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).SelectionMode;
        }
        private void set_ItemsView_SelectionMode(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).SelectionMode = (global::Microsoft.UI.Xaml.Controls.ItemsViewSelectionMode)value;
        }
        private object get_ItemsView_VerticalScrollController(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).VerticalScrollController;
        }
        /// <summary>
        /// The written value is cast to the IScrollController interface. Null passes through, and
        /// an object that does not implement the interface throws.
        /// </summary>
        private void set_ItemsView_VerticalScrollController(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsView)instance).VerticalScrollController = (global::Microsoft.UI.Xaml.Controls.Primitives.IScrollController)value;
        }
        /// <summary>
        /// The TeachingTip accessors from here on follow the same pattern. Style, command, content
        /// and element values use reference casts that allow null. Enum, bool and Thickness values
        /// are unboxed and throw on null.
        /// </summary>
        private object get_TeachingTip_ActionButtonStyle(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).ActionButtonStyle;
        }
        private void set_TeachingTip_ActionButtonStyle(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).ActionButtonStyle = (global::Microsoft.UI.Xaml.Style)value;
        }
        private object get_TeachingTip_CloseButtonStyle(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).CloseButtonStyle;
        }
        private void set_TeachingTip_CloseButtonStyle(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).CloseButtonStyle = (global::Microsoft.UI.Xaml.Style)value;
        }
        private object get_TeachingTip_ActionButtonCommand(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).ActionButtonCommand;
        }
        /// <summary>
        /// ActionButtonCommand is cast to System.Windows.Input.ICommand, so any object implementing
        /// that interface, or null, can be written.
        /// </summary>
        private void set_TeachingTip_ActionButtonCommand(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).ActionButtonCommand = (global::System.Windows.Input.ICommand)value;
        }
        private object get_TeachingTip_ActionButtonCommandParameter(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).ActionButtonCommandParameter;
        }
        private void set_TeachingTip_ActionButtonCommandParameter(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).ActionButtonCommandParameter = (object)value;
        }
        private object get_TeachingTip_ActionButtonContent(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).ActionButtonContent;
        }
        private void set_TeachingTip_ActionButtonContent(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).ActionButtonContent = (object)value;
        }
        private object get_TeachingTip_CloseButtonCommand(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).CloseButtonCommand;
        }
        private void set_TeachingTip_CloseButtonCommand(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).CloseButtonCommand = (global::System.Windows.Input.ICommand)value;
        }
        private object get_TeachingTip_CloseButtonCommandParameter(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).CloseButtonCommandParameter;
        }
        private void set_TeachingTip_CloseButtonCommandParameter(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).CloseButtonCommandParameter = (object)value;
        }
        private object get_TeachingTip_CloseButtonContent(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).CloseButtonContent;
        }
        private void set_TeachingTip_CloseButtonContent(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).CloseButtonContent = (object)value;
        }
        private object get_TeachingTip_HeroContent(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).HeroContent;
        }
        private void set_TeachingTip_HeroContent(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).HeroContent = (global::Microsoft.UI.Xaml.UIElement)value;
        }
        /// <summary>
        /// HeroContentPlacement is unboxed to TeachingTipHeroContentPlacementMode, so the boxed
        /// value must be that enum.
        /// </summary>
        private object get_TeachingTip_HeroContentPlacement(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).HeroContentPlacement;
        }
        private void set_TeachingTip_HeroContentPlacement(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).HeroContentPlacement = (global::Microsoft.UI.Xaml.Controls.TeachingTipHeroContentPlacementMode)value;
        }
        private object get_TeachingTip_IconSource(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).IconSource;
        }
        private void set_TeachingTip_IconSource(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).IconSource = (global::Microsoft.UI.Xaml.Controls.IconSource)value;
        }
        private object get_TeachingTip_IsLightDismissEnabled(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).IsLightDismissEnabled;
        }
        private void set_TeachingTip_IsLightDismissEnabled(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).IsLightDismissEnabled = (bool)value;
        }
        /// <summary>
        /// IsOpen is written by unboxing a bool and assigning it directly to the tip's IsOpen
        /// property.
        /// </summary>
        private object get_TeachingTip_IsOpen(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).IsOpen;
        }
        private void set_TeachingTip_IsOpen(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).IsOpen = (bool)value;
        }
        private object get_TeachingTip_PlacementMargin(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).PlacementMargin;
        }
        /// <summary>
        /// PlacementMargin unboxes a whole Thickness and assigns it in one step. A null value
        /// throws NullReferenceException.
        /// </summary>
        private void set_TeachingTip_PlacementMargin(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).PlacementMargin = (global::Microsoft.UI.Xaml.Thickness)value;
        }
        private object get_TeachingTip_PreferredPlacement(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).PreferredPlacement;
        }
        private void set_TeachingTip_PreferredPlacement(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).PreferredPlacement = (global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode)value;
        }
        private object get_TeachingTip_ShouldConstrainToRootBounds(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).ShouldConstrainToRootBounds;
        }
        private void set_TeachingTip_ShouldConstrainToRootBounds(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).ShouldConstrainToRootBounds = (bool)value;
        }
        private object get_TeachingTip_Subtitle(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).Subtitle;
        }
        private void set_TeachingTip_Subtitle(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).Subtitle = (string)value;
        }
        private object get_TeachingTip_TailVisibility(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).TailVisibility;
        }
        private void set_TeachingTip_TailVisibility(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).TailVisibility = (global::Microsoft.UI.Xaml.Controls.TeachingTipTailVisibility)value;
        }
        /// <summary>
        /// Target must be a FrameworkElement or null; null is passed through unchanged.
        /// </summary>
        private object get_TeachingTip_Target(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).Target;
        }
        private void set_TeachingTip_Target(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).Target = (global::Microsoft.UI.Xaml.FrameworkElement)value;
        }
        private object get_TeachingTip_TemplateSettings(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).TemplateSettings;
        }
        private object get_TeachingTip_Title(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).Title;
        }
        private void set_TeachingTip_Title(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TeachingTip)instance).Title = (string)value;
        }
        /// <summary>
        /// Source is cast to the IAnimatedVisualSource2 interface, so a value that does not
        /// implement it throws on write.
        /// </summary>
        private object get_AnimatedIcon_Source(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.AnimatedIcon)instance).Source;
        }
        private void set_AnimatedIcon_Source(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.AnimatedIcon)instance).Source = (global::Microsoft.UI.Xaml.Controls.IAnimatedVisualSource2)value;
        }
        private object get_AnimatedIcon_FallbackIconSource(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.AnimatedIcon)instance).FallbackIconSource;
        }
        private void set_AnimatedIcon_FallbackIconSource(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.AnimatedIcon)instance).FallbackIconSource = (global::Microsoft.UI.Xaml.Controls.IconSource)value;
        }
        private object get_AnimatedIcon_MirroredWhenRightToLeft(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.AnimatedIcon)instance).MirroredWhenRightToLeft;
        }
        private void set_AnimatedIcon_MirroredWhenRightToLeft(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.AnimatedIcon)instance).MirroredWhenRightToLeft = (bool)value;
        }
        /// <summary>
        /// State is an attached value. It is read through the static AnimatedIcon.GetState with the
        /// target cast only to DependencyObject, so this works on any DependencyObject, not just an
        /// AnimatedIcon.
        /// </summary>
        private object get_AnimatedIcon_State(object instance)
        {
            return global::Microsoft.UI.Xaml.Controls.AnimatedIcon.GetState((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_AnimatedIcon_State(object instance, object value)
        {
            // Written through the static SetState. The (string) cast lets null through, and any
            // non-string value throws InvalidCastException.
            global::Microsoft.UI.Xaml.Controls.AnimatedIcon.SetState((global::Microsoft.UI.Xaml.DependencyObject)instance, (string)value);
        }
        /// <summary>
        /// GlyphBrush is written as a Brush; null is accepted.
        /// </summary>
        private object get_TreeViewItem_GlyphBrush(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).GlyphBrush;
        }
        private void set_TreeViewItem_GlyphBrush(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).GlyphBrush = (global::Microsoft.UI.Xaml.Media.Brush)value;
        }
        private object get_TreeViewItem_GlyphSize(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).GlyphSize;
        }
        /// <summary>
        /// GlyphSize is unboxed as double, like the other length values here, so a boxed int is
        /// rejected.
        /// </summary>
        private void set_TreeViewItem_GlyphSize(object instance, object value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewItem)instance).GlyphSize = (double)value;
        }
    }
}
