// Completes the XAML compiler's type-info fragments as App's metadata provider: a type the
// controls' providers know is answered by them (the project's own XAML uses only WinUI's controls).
namespace PrideNo.PrideNo_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> aNQ;

        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlTypeByType(global::System.Type type)
        {
            return type is null ? null : CheckOtherMetadataProvidersForType(type);
        }

        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlTypeByName(string typeName)
        {
            return string.IsNullOrEmpty(typeName) ? null : CheckOtherMetadataProvidersForName(typeName);
        }
    }
}
