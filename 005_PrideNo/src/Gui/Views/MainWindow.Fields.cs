using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views;

/// <summary>
/// The main window's state that its other parts use and none declares: the child windows and
/// dialogs it keeps one of, the page shown, and the closing flags.
/// </summary>
public sealed partial class MainWindow
{
    private PropertiesConfigWindow apc;
    private PropertiesConfigWindow _applyWindow;
    private UpgradeWindow apD;
    private PreviewWindow previewWindow;
    private PreviewWindow _previewWindow;
    private Window _guideWindow;
    private LogWindow _logWindow;
    private ContentDialog apE;
    private ContentDialog ape;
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
        apc = null;
    }

    private void UpgradeWindow_Closed(object sender, WindowEventArgs args)
    {
        apD = null;
    }

    private void PreviewWindow_Closed(object sender, WindowEventArgs args)
    {
        previewWindow = null;
    }
}
