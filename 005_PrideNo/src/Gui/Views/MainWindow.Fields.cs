using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Common.UI.Models;
using Windows.Graphics;
using WinUIEx;

namespace PrideNo.Gui.Views;

/// <summary>
/// What the main window's other parts (and App) use and none declares: the child windows and
/// dialogs it keeps one of, the page shown, the closing flags, its size and its page stack.
/// </summary>
public sealed partial class MainWindow
{
    private PropertiesConfigWindow _propertiesConfigWindow;
    private PropertiesConfigWindow _applyWindow;
    private UpgradeWindow _upgradeWindow;
    private PreviewWindow previewWindow;
    private PreviewWindow _previewWindow;
    private Window _guideWindow;
    private LogWindow _logWindow;
    private ContentDialog _chooseScreenDialog;
    private ContentDialog _uploadDialog;
    private readonly SemaphoreSlim _buildPreviewWindowSemaphoreSlim = new(1, 1);

    private Type _currentPageType;
    private object _currentPageParameter;
    private readonly HashSet<Type> _singletonPageTypes = new();
    private int _backRequestCount;
    private bool _isClosing;
    private bool _isExiting;
    private int clearDataViewIdx;

    private void PropertiesConfigWindow_OnClosed(object sender, WindowEventArgs args)
    {
        _propertiesConfigWindow = null;
    }

    private void UpgradeWindow_Closed(object sender, WindowEventArgs args)
    {
        _upgradeWindow = null;
    }

    private void PreviewWindow_Closed(object sender, WindowEventArgs args)
    {
        previewWindow = null;
    }

    /// <summary>
    /// The size the window opens with: the width below which the side panel is hidden.
    /// </summary>
    public void SetDefaultSize()
    {
        this.SetWindowSize(1280, 800);
    }

    /// <summary>
    /// The pages of the main frame: the one shown, then those behind and ahead of it.
    /// </summary>
    public PageStack DumpPage()
    {
        var stack = new PageStack();
        stack.CurrentPage = AbkframeNav.CurrentSourcePageType?.Name ?? "";
        foreach (var entry in AbkframeNav.BackStack)
        {
            stack.BackPages.Add(entry.SourcePageType.Name);
        }
        foreach (var entry in AbkframeNav.ForwardStack)
        {
            stack.ForwardPages.Add(entry.SourcePageType.Name);
        }
        return stack;
    }

    private Task<PageStack> BuildCasualPageStack()
    {
        return Task.FromResult(DumpPage());
    }
    /// <summary>The type of the page the main frame shows.</summary>
    public Type CurrentPageType => AbkframeNav.CurrentSourcePageType;

    /// <summary>
    /// Shows the login page in a dialog with the given tip; the answer is whether the user is
    /// signed in once the dialog closes.
    /// </summary>
    public async Task<bool> ShowLoginDialogAsync(string tipsText)
    {
        var frame = new Frame();
        frame.Navigate(typeof(PrideNo.Gui.Views.Pages.LoginPage), tipsText);
        var dialog = new ContentDialog
        {
            XamlRoot = Content.XamlRoot,
            Content = frame,
            CloseButtonText = Common.UI.Lang.MainWindow_TextOk,
        };
        await dialog.ShowAsync();
        return PrideNo.Helpers.LoginHelper.IsLogin();
    }

    private Task EnsureWindowIsVisible()
    {
        AppWindow.Show();
        return Task.CompletedTask;
    }

    private Task EnsureWindowIsInFrontGround()
    {
        PrideNo.Utils.UIExtensions.ActivateAndShowForeground(this);
        return Task.CompletedTask;
    }
    /// <summary>A rectangle in view units turned into physical pixels at the given scale.</summary>
    private static RectInt32 InitRectInt32(Windows.Foundation.Rect rect, double scaling)
    {
        return new RectInt32(
            (int)Math.Round(rect.X * scaling),
            (int)Math.Round(rect.Y * scaling),
            (int)Math.Round(rect.Width * scaling),
            (int)Math.Round(rect.Height * scaling));
    }

    /// <summary>Set once the launcher has finished its start (OnEvent(LauncherInitStatus)); StartCompletedAsync waits for it.</summary>
    private readonly TaskCompletionSource<bool> _launcherInitTcs = new();

    /// <summary>The main window's toast host: the App's main toast view model.</summary>
    private PrideNo.Gui.ViewModels.ToastViewModel ToastHost => App.MainToastViewModel;

    /// <summary>Shows or hides the title bar's back button.</summary>
    private void ShowBackBtn(bool show)
    {
        AbkBackBtn.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
    }
}
