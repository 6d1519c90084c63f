/*
 * Routes toast messages to a ToastViewModel. The Main helpers and ShowApplyError always target
 * App.MainToastViewModel, while the general helpers take any view model and forward the message
 * and auto-dismiss flag unchanged.
 */
using Common.Models;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Helpers;

public static class ToastsHelper
{
    public static void ShowApplyError(string message, ApplyErrorLevel level)
    {
        // Warn is shown as info, not as an error, and a level other than Success, Warn or Error
        // shows nothing.
        if (level == Common.Models.ApplyErrorLevel.Success)
            ShowSuccess(App.MainToastViewModel, message);
        else if (level == Common.Models.ApplyErrorLevel.Warn)
            ShowInfo(App.MainToastViewModel, message);
        else if (level == Common.Models.ApplyErrorLevel.Error) ShowError(App.MainToastViewModel, message);
    }

    public static void ShowMainInfo(string message)
    {
        ShowInfo(App.MainToastViewModel, message);
    }

    public static void ShowMainError(string message)
    {
        ShowError(App.MainToastViewModel, message);
    }

    public static void ShowMainSuccess(string message)
    {
        ShowSuccess(App.MainToastViewModel, message);
    }

    /// <summary>
    /// autoDismiss defaults to true in all three general helpers, so callers wanting a toast that
    /// stays must pass false.
    /// </summary>
    public static void ShowInfo(ToastViewModel viewModel, string message, bool autoDismiss = true)
    {
        viewModel.ShowInfo(message, autoDismiss);
    }

    public static void ShowSuccess(ToastViewModel viewModel, string message, bool autoDismiss = true)
    {
        viewModel.ShowSuccess(message, autoDismiss);
    }

    public static void ShowError(ToastViewModel viewModel, string message, bool autoDismiss = true)
    {
        viewModel.ShowError(message, autoDismiss);
    }
}
