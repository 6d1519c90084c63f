using System.Threading.Tasks;
using Common.Models;
using Microsoft.UI.Xaml.Controls;
using PrideNo.Utils;
using Serilog;

namespace PrideNo.Gui.Views;

/// <summary>
/// The message dialogs the view models show over the main window.
/// </summary>
public sealed partial class MainWindow
{
    /// <summary>
    /// Shows an operation's result message under the given title; status is the result's code
    /// (null for plain information) and is logged with it. With async the dialog is queued on the
    /// window's UI thread and the call returns at once; otherwise it returns when the dialog closes.
    /// </summary>
    public Task ShowResultMessageDialog(string message, ErrorCode? status, string title, bool async = true)
    {
        Log.Information("[Dialog] result {0}: {1}", status?.ToString() ?? "-", message);
        if (async)
        {
            DispatcherQueue.TryEnqueue(() => _ = ShowResultMessage(message, title));
            return Task.CompletedTask;
        }
        return ShowResultMessage(message, title);
    }

    private Task<ContentDialogResult> ShowResultMessage(string message, string title) =>
        this.ShowMessageDialogAsync(title, message, false, null, false, MainWindowText.DialogKnow, null, 540);

    /// <summary>
    /// Tells the user that the wallpaper in use runs in image mode, where its properties cannot be
    /// configured.
    /// </summary>
    public async Task ShowPropertyConfigWarnings()
    {
        await this.ShowMessageDialogAsync(MainWindowText.PropertyConfigWarningTitle,
            MainWindowText.PropertyConfigWarningImageMode, false, null, false, MainWindowText.DialogKnow, null, 540);
    }

    /// <summary>
    /// A dialog with a title whose body is web content (HTML), at least minWidth × minHeight.
    /// </summary>
    public async Task ShowWebContentMessageDialogAsync(string title, string webContent, int minWidth, int minHeight)
    {
        await this.ShowWebConfirmDialogAsync(title, webContent, null, MainWindowText.DialogKnow, "WebContent", minWidth, minHeight);
    }
}
