/*
 * Resolves XAML type and member metadata by CLR type, by full type name and by long member name,
 * and caches each non-null result. A type lookup checks the cache, then the index lookup, then a
 * fallback resolver. Whatever it settles on is stored in both the by-name and by-type maps under
 * one lock on typesByType, so a type resolved through one overload is found by the other. Member
 * lookups take their own lock on membersByName.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Interop;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
namespace App.XamlBindings
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2504")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal partial class XamlMemberResolver
    {
        private string[] knownTypeNames;
        private global::System.Type[] knownTypes;
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> metadataProviders;

        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlType(global::System.Type type)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType;
            // Both type overloads lock this same object, so the two maps are always read and
            // written together.
            lock (typesByType)
            {
                if (typesByType.TryGetValue(type, out xamlType))
                {
                    return xamlType;
                }
                // An index of -1 means the type was not found, which leaves xamlType null and
                // sends it to the fallback.
                int typeIndex = LookupTypeIndexByType(type);
                if (typeIndex != -1)
                {
                    xamlType = GetXamlTypeByIndex(typeIndex);
                }

                // If the type is unmapped, use a fallback method
                if (xamlType is null || (xamlType is XamlTypeResult typeResult && typeResult.IsNullable() && !typeResult.IsEnum()))
                {
                    // The fallback is tried when nothing was indexed, or when the indexed result
                    // is a XamlTypeResult whose IsNullable() is true and IsEnum() is false.
                    global::Microsoft.UI.Xaml.Markup.IXamlType fallbackType = GetFallbackXamlType(type);
                    // An indexed result is replaced only by a constructible fallback; with no
                    // indexed result, any non-null fallback is taken. For example, an indexed
                    // nullable non-enum result is kept when the fallback reports IsConstructible
                    // as false.
                    if (fallbackType != null && (fallbackType.IsConstructible || xamlType is null))
                    {
                        xamlType = fallbackType;
                    }
                }
                if (xamlType != null)
                {
                    // The keys come from the resolved type's FullName and UnderlyingType rather
                    // than from the requested key, so a later lookup by either form hits the
                    // cache.
                    typesByName.Add(xamlType.FullName, xamlType);
                    typesByType.Add(xamlType.UnderlyingType, xamlType);
                }
            }
            // Returns null when neither the index nor the fallback yields a type; nothing is
            // cached in that case, so the next call repeats the whole search.
            return xamlType;
        }

        /// <summary>
        /// Follows the same resolution order as the Type overload but is keyed by name; a null or
        /// empty name returns null before any lock is taken.
        /// </summary>
        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlType(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
            {
                return null;
            }
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType;
            lock (typesByType)
            {
                if (typesByName.TryGetValue(fullName, out xamlType))
                {
                    return xamlType;
                }
                int typeIndex = LookupTypeIndexByName(fullName);
                if (typeIndex != -1)
                {
                    xamlType = GetXamlTypeByIndex(typeIndex);
                }

                // If the type is unmapped, use a fallback method
                if (xamlType is null || (xamlType is XamlTypeResult typeResult && typeResult.IsNullable() && !typeResult.IsEnum()))
                {
                    global::Microsoft.UI.Xaml.Markup.IXamlType fallbackType = GetFallbackXamlType(fullName);
                    if (fallbackType != null && (fallbackType.IsConstructible || xamlType is null))
                    {
                        xamlType = fallbackType;
                    }
                }
                if (xamlType != null)
                {
                    typesByName.Add(xamlType.FullName, xamlType);
                    typesByType.Add(xamlType.UnderlyingType, xamlType);
                }
            }
            return xamlType;
        }
        public global::Microsoft.UI.Xaml.Markup.IXamlMember GetXamlMember(string longMemberName)
        {
            if (string.IsNullOrEmpty(longMemberName))
            {
                return null;
            }
            global::Microsoft.UI.Xaml.Markup.IXamlMember xamlMember;
            lock (membersByName)
            {
                if (membersByName.TryGetValue(longMemberName, out xamlMember))
                {
                    return xamlMember;
                }
                xamlMember = ResolveMember(longMemberName);

                // Update the cached value
                if (xamlMember != null)
                {
                    // Keyed by the requested name, unlike the type maps, which use the resolved
                    // type's own keys; null results are not stored, so a failed name is resolved
                    // again on every call.
                    membersByName.Add(longMemberName, xamlMember);
                }
            }
            return xamlMember;
        }
    }
}
