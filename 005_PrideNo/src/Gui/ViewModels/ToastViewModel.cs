/*
 * Each Show stamps a new version and then sets the level, message and open flag. An auto-dismiss
 * task waits DismissDelay and closes the toast only if its stamp is still the latest, so an older
 * timer never closes a newer message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// The toast shown over the main window (App.MainToastViewModel). A new message replaces the one
/// shown; an auto-dismissed toast closes after DismissDelay unless another message came since.
/// </summary>
public partial class ToastViewModel : ObservableObject
{
    public enum ToastLevel
    {
        Info,
        Success,
        Error
    }

    /// <summary>
    /// Static, so a change applies to every instance; each wait reads it when that wait starts.
    /// </summary>
    public static TimeSpan DismissDelay { get; set; } = TimeSpan.FromSeconds(3);

    [ObservableProperty]
    private string _message;

    [ObservableProperty]
    private ToastLevel _level;

    [ObservableProperty]
    private bool _isOpen;

    /// <summary>
    /// Incremented once per Show; the value identifies which message is currently shown.
    /// </summary>
    private int _version;

    public void ShowInfo(string message, bool autoDismiss = true) => Show(ToastLevel.Info, message, autoDismiss);

    public void ShowSuccess(string message, bool autoDismiss = true) => Show(ToastLevel.Success, message, autoDismiss);

    public void ShowError(string message, bool autoDismiss = true) => Show(ToastLevel.Error, message, autoDismiss);

    private void Show(ToastLevel level, string message, bool autoDismiss)
    {
        var version = Interlocked.Increment(ref _version);
        Level = level;
        Message = message;
        IsOpen = true;
        if (autoDismiss)
        {
            // Not awaited, so Show returns at once while the delay runs.
            _ = DismissLaterAsync(version);
        }
    }

    private async Task DismissLaterAsync(int version)
    {
        await Task.Delay(DismissDelay);
        // Example: toast 1 shown at 0 s and toast 2 at 1 s. At 3 s the version is 2, so timer 1
        // does nothing, and timer 2 closes the toast at 4 s.
        if (version == Volatile.Read(ref _version))
        {
            IsOpen = false;
        }
    }
}
