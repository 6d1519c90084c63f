// Completes the XAML compiler's type-info fragments as App's metadata provider: this assembly's own
// types (pages, windows, controls) are described from the type itself, every other type is answered
// by the controls' providers.
namespace PrideNo.PrideNo_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> aNQ;

        private readonly global::System.Collections.Generic.Dictionary<global::System.Type, global::Microsoft.UI.Xaml.Markup.IXamlType> userTypes = new();

        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlTypeByType(global::System.Type type)
        {
            if (type is null)
            {
                return null;
            }
            if (type.Assembly == typeof(XamlTypeInfoProvider).Assembly)
            {
                lock (userTypes)
                {
                    if (!userTypes.TryGetValue(type, out var userType))
                    {
                        userType = new XamlUserType(type, GetXamlTypeByType);
                        userTypes[type] = userType;
                    }
                    return userType;
                }
            }
            return CheckOtherMetadataProvidersForType(type);
        }

        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlTypeByName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            var ownType = typeof(XamlTypeInfoProvider).Assembly.GetType(typeName);
            return ownType is null ? CheckOtherMetadataProvidersForName(typeName) : GetXamlTypeByType(ownType);
        }
    }
}
