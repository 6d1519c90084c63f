// Stand-in for the XAML type providers of CommunityToolkit.WinUI.Controls.HeaderedControls, .ImageCropper,
// .SettingsControls and .TokenizingTextBox 8.x, which NuGet does not serve here. The app's generated type
// info chains to them; the stand-ins carry no controls, so they know no types.
using System;
using Microsoft.UI.Xaml.Markup;

namespace CommunityToolkit.WinUI.Controls.HeaderedControlsRns.CommunityToolkit_WinUI_Controls_HeaderedControls_XamlTypeInfo
{
    public sealed class XamlMetaDataProvider : IXamlMetadataProvider
    {
        public IXamlType GetXamlType(Type type) => null;

        public IXamlType GetXamlType(string fullName) => null;

        public XmlnsDefinition[] GetXmlnsDefinitions() => Array.Empty<XmlnsDefinition>();
    }
}

namespace CommunityToolkit.WinUI.Controls.ImageCropperRns.CommunityToolkit_WinUI_Controls_ImageCropper_XamlTypeInfo
{
    public sealed class XamlMetaDataProvider : IXamlMetadataProvider
    {
        public IXamlType GetXamlType(Type type) => null;

        public IXamlType GetXamlType(string fullName) => null;

        public XmlnsDefinition[] GetXmlnsDefinitions() => Array.Empty<XmlnsDefinition>();
    }
}

namespace CommunityToolkit.WinUI.Controls.SettingsControlsRns.CommunityToolkit_WinUI_Controls_SettingsControls_XamlTypeInfo
{
    public sealed class XamlMetaDataProvider : IXamlMetadataProvider
    {
        public IXamlType GetXamlType(Type type) => null;

        public IXamlType GetXamlType(string fullName) => null;

        public XmlnsDefinition[] GetXmlnsDefinitions() => Array.Empty<XmlnsDefinition>();
    }
}

namespace CommunityToolkit.WinUI.Controls.TokenizingTextBoxRns.CommunityToolkit_WinUI_Controls_TokenizingTextBox_XamlTypeInfo
{
    public sealed class XamlMetaDataProvider : IXamlMetadataProvider
    {
        public IXamlType GetXamlType(Type type) => null;

        public IXamlType GetXamlType(string fullName) => null;

        public XmlnsDefinition[] GetXmlnsDefinitions() => Array.Empty<XmlnsDefinition>();
    }
}
