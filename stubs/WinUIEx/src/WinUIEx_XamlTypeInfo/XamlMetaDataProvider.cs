// Stand-in for the "WinUIEx" package (not served by NuGet here): only the members the client calls.
using System;
using Microsoft.UI.Xaml.Markup;

namespace WinUIEx.WinUIEx_XamlTypeInfo
{
    /// <summary>
    /// The package's XAML type provider, which the app's generated type info chains to. The
    /// stand-in has no XAML types of its own, so it knows none.
    /// </summary>
    public sealed class XamlMetaDataProvider : IXamlMetadataProvider
    {
        public IXamlType GetXamlType(Type type) => null;

        public IXamlType GetXamlType(string fullName) => null;

        public XmlnsDefinition[] GetXmlnsDefinitions() => Array.Empty<XmlnsDefinition>();
    }
}
