// Written by hand in place of what the XAML compiler generates from App.xaml (the compiler runs
// only on Windows): the program's Main, App.InitializeComponent and App's XAML metadata provider (the
// controls' provider, which knows App.xaml's XamlControlsResources).
using System;
using System.Runtime.InteropServices;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Markup;
using Microsoft.Windows.ApplicationModel.DynamicDependency;

namespace VelraNo;

public partial class App : IXamlMetadataProvider
{
    private bool _contentLoaded;
    private IXamlMetadataProvider _controls;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/VelraNo/App.xaml"));
    }

    private IXamlMetadataProvider Controls => _controls ??= new Microsoft.UI.Xaml.XamlTypeInfo.XamlControlsXamlMetaDataProvider();

    public IXamlType GetXamlType(Type type) => Controls.GetXamlType(type);

    public IXamlType GetXamlType(string fullName) => Controls.GetXamlType(fullName);

    public XmlnsDefinition[] GetXmlnsDefinitions() => Controls.GetXmlnsDefinitions();
}

public static class Program
{
    [DllImport("Microsoft.ui.xaml.dll")]
    private static extern void XamlCheckProcessRequirements();

    [STAThread]
    static void Main(string[] args)
    {
        // The Windows App SDK's own bootstrap initializer is turned off in the project (it would run
        // whenever the assembly loads); the framework package is bound here instead.
        if (!Bootstrap.TryInitialize(Microsoft.WindowsAppSDK.Release.MajorMinor, Microsoft.WindowsAppSDK.Release.VersionTag,
                new PackageVersion(Microsoft.WindowsAppSDK.Runtime.Version.UInt64), Bootstrap.InitializeOptions.OnNoMatch_ShowUI, out var hr))
        {
            Environment.Exit(hr);
        }
        XamlCheckProcessRequirements();
        WinRT.ComWrappersSupport.InitializeComWrappers();
        Application.Start(_ =>
        {
            var context = new DispatcherQueueSynchronizationContext(DispatcherQueue.GetForCurrentThread());
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            new App();
        });
    }
}
