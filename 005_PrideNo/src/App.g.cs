// Written by hand in place of what the XAML compiler generates from App.xaml (the compiler runs only
// on Windows): App.InitializeComponent and App's XAML metadata provider. Program.Main is the
// project's own (DisableXamlGeneratedMain).
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Markup;

namespace PrideNo
{
    public partial class App : IXamlMetadataProvider
    {
        private bool _contentLoaded;
        private PrideNo_XamlTypeInfo.XamlTypeInfoProvider _provider;

        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("ms-appx:///src/App.xaml"));
        }

        private PrideNo_XamlTypeInfo.XamlTypeInfoProvider Provider => _provider ??= new PrideNo_XamlTypeInfo.XamlTypeInfoProvider();

        public IXamlType GetXamlType(Type type) => Provider.GetXamlTypeByType(type);

        public IXamlType GetXamlType(string fullName) => Provider.GetXamlTypeByName(fullName);

        public XmlnsDefinition[] GetXmlnsDefinitions() => Array.Empty<XmlnsDefinition>();
    }
}
