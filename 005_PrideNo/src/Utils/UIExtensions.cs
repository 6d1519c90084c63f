using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Serilog;

namespace PrideNo.Utils;

/// <summary>
/// Dialogs shown over a window (a ContentDialog in the window's XamlRoot, one at a time) and small
/// window and element helpers.
/// </summary>
public static class UIExtensions
{
    /// <summary>
    /// A text dialog. closeText is the primary button, cancelText the secondary one and confirmText
    /// the close button (hidden when hideConfirmBtn); a null text leaves its button out, an empty one
    /// shows it under the common text of its role (<see cref="ButtonText"/>).
    /// </summary>
    public static Task<ContentDialogResult> ShowMessageDialogAsync(this Window window, string title, string content,
        bool hideCloseBtn, string cancelText, bool hideConfirmBtn, string confirmText, string closeText, int width = 0)
    {
        var dialog = NewDialog(window, title, width);
        dialog.Content = new TextBlock { Text = content ?? string.Empty, TextWrapping = TextWrapping.Wrap };
        if (closeText != null) dialog.PrimaryButtonText = ButtonText(closeText, true);
        if (cancelText != null) dialog.SecondaryButtonText = ButtonText(cancelText, false);
        if (!hideConfirmBtn && confirmText != null) dialog.CloseButtonText = ButtonText(confirmText, false);
        if (hideCloseBtn && dialog.CloseButtonText == null && dialog.SecondaryButtonText == null && dialog.PrimaryButtonText == null)
            dialog.CloseButtonText = title;
        return dialog.SafeShowAsync();
    }

    /// <summary>
    /// A text dialog with a "know" button (primary, shown when showKnow) and a cancel button
    /// (secondary); a null text leaves its button out.
    /// </summary>
    public static Task<ContentDialogResult> ShowMessageDialogAsync(this Window window, string title, string content,
        bool showKnow, string primaryButtonText = null, string cancelText = null)
    {
        var dialog = NewDialog(window, title, 0);
        dialog.Content = new TextBlock { Text = content ?? string.Empty, TextWrapping = TextWrapping.Wrap };
        if (showKnow && primaryButtonText != null) dialog.PrimaryButtonText = ButtonText(primaryButtonText, true);
        if (cancelText != null) dialog.SecondaryButtonText = ButtonText(cancelText, false);
        return dialog.SafeShowAsync();
    }

    /// <summary>A text dialog with three buttons: primary, secondary and close.</summary>
    public static Task<ContentDialogResult> ShowTripleMessageDialogAsync(this Window window, string content,
        string primaryText, string secondaryText, string closeText, int height, int width)
    {
        var dialog = NewDialog(window, null, width);
        dialog.Content = new TextBlock { Text = content ?? string.Empty, TextWrapping = TextWrapping.Wrap, MinHeight = height };
        dialog.PrimaryButtonText = ButtonText(primaryText, true);
        dialog.SecondaryButtonText = ButtonText(secondaryText, false);
        dialog.CloseButtonText = ButtonText(closeText, false);
        return dialog.SafeShowAsync();
    }

    /// <summary>A dialog whose body is web content (HTML) shown in a WebView2.</summary>
    public static Task<ContentDialogResult> ShowWebConfirmDialogAsync(this Window window, string title, string webContent,
        string primaryText, string closeText, string dialogType, int width, int height)
    {
        Log.Information("[Dialog] web confirm dialog {0}", dialogType);
        var dialog = NewDialog(window, title, width);
        var webView = new WebView2 { Width = width, Height = height };
        webView.Loaded += async (_, _) =>
        {
            await webView.EnsureCoreWebView2Async();
            webView.NavigateToString(webContent ?? string.Empty);
        };
        dialog.Content = webView;
        if (primaryText != null) dialog.PrimaryButtonText = ButtonText(primaryText, true);
        if (closeText != null) dialog.CloseButtonText = ButtonText(closeText, false);
        return dialog.SafeShowAsync();
    }

    /// <summary>A page shown as the body of a dialog with a close button.</summary>
    public static Task<ContentDialogResult> ShowPageDialogAsync(this Window window, Page page, int width, int height)
    {
        var dialog = NewDialog(window, null, width);
        page.Width = width;
        page.Height = height;
        dialog.Content = page;
        dialog.CloseButtonText = "×";
        return dialog.SafeShowAsync();
    }

    /// <summary>Shows the dialog unless another one is open; a dialog that cannot show yields None.</summary>
    public static async Task<ContentDialogResult> SafeShowAsync(this ContentDialog dialog)
    {
        try
        {
            if (dialog.XamlRoot != null && Microsoft.UI.Xaml.Media.VisualTreeHelper.GetOpenPopupsForXamlRoot(dialog.XamlRoot).Count > 0)
            {
                Log.Warning("[Dialog] another dialog is open; {0} not shown", dialog.Title);
                return ContentDialogResult.None;
            }
            return await dialog.ShowAsync();
        }
        catch (Exception e)
        {
            Log.Error(e, "[Dialog] show failed");
            return ContentDialogResult.None;
        }
    }

    /// <summary>Activates the window and brings it in front of other applications' windows.</summary>
    public static Task ActivateAndShowForeground(this Window window)
    {
        window.Activate();
        var hwnd = WinRT.Interop.WindowNative.GetWindowHandle(window);
        ShowWindow(hwnd, SW_RESTORE);
        SetForegroundWindow(hwnd);
        return Task.CompletedTask;
    }

    /// <summary>Whether the element has focus; with a state given, whether it has focus in that state.</summary>
    public static bool IsFocused(this UIElement element, FocusState? state = null)
    {
        return element.FocusState != FocusState.Unfocused && (state is null || element.FocusState == state);
    }

    public static void Collapse(this UIElement element)
    {
        element.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// A button's text as a caller gave it. An empty text (a caller that names the button but not its
    /// text) is the common text of the button's role, confirm for the primary button and cancel for
    /// the others: a ContentDialog shows no button whose text is empty.
    /// </summary>
    private static string ButtonText(string text, bool primary)
    {
        return text == string.Empty ? (primary ? GeneralConst.BTN_TEXT_CONFIRM : GeneralConst.BTN_TEXT_CANCEL) : text;
    }

    private static ContentDialog NewDialog(Window window, string title, int width)
    {
        var dialog = new ContentDialog
        {
            XamlRoot = window.Content?.XamlRoot,
            Title = title,
            DefaultButton = ContentDialogButton.Primary,
        };
        if (width > 0)
            dialog.Resources["ContentDialogMaxWidth"] = (double)width;
        return dialog;
    }

    private const int SW_RESTORE = 9;

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);
}
