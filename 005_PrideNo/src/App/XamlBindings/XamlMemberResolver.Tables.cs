/*
 * Gives XamlMemberResolver its lookup helpers. Index searches find a type in the knownTypes and
 * knownTypeNames arrays, and a known type's index is turned into a XamlTypeResult. A type not
 * found there is looked up in metadataProviders. A dotted member name is split into its type and
 * member parts. XamlTypeResult wraps a XamlUserType built for the Type and forwards most members
 * to it, but answers IsNullable and IsEnum from the Type directly.
 */
using System;
using System.Collections.Generic;
using Microsoft.UI.Xaml.Markup;

// The caches, the known-type index and the fallbacks XamlTypeInfo.Impl.cs's lookups use (the XAML
// compiler's table part is not in the repository). knownTypes/knownTypeNames are the types the
// resolver was given; anything else is asked of metadataProviders.
namespace App.XamlBindings
{
    internal partial class XamlMemberResolver
    {
        /// <summary>
        /// Per-instance caches keyed by full type name, by Type and by member name.
        /// </summary>
        private readonly Dictionary<string, IXamlType> typesByName = new();
        private readonly Dictionary<Type, IXamlType> typesByType = new();
        private readonly Dictionary<string, IXamlMember> membersByName = new();

        /// <summary>
        /// Returns the position of type in knownTypes, or -1 when the array is null or lacks it.
        /// Array.IndexOf returns the first match, so a duplicated type resolves to its earlier
        /// index.
        /// </summary>
        private int LookupTypeIndexByType(Type type) => knownTypes is null ? -1 : Array.IndexOf(knownTypes, type);

        /// <summary>
        /// Names are compared with ordinal string equality, so case and namespace must match
        /// exactly.
        /// </summary>
        private int LookupTypeIndexByName(string typeName) => knownTypeNames is null ? -1 : Array.IndexOf(knownTypeNames, typeName);

        private IXamlType GetXamlTypeByIndex(int typeIndex)
        {
            // An index past the end, or a null knownTypes, yields null instead of a
            // XamlTypeResult.
            var type = knownTypes is not null && typeIndex < knownTypes.Length ? knownTypes[typeIndex] : null;
            // Each call builds a new wrapper and hands it GetXamlType as the lookup for its inner
            // XamlUserType.
            return type is null ? null : new XamlTypeResult(type, GetXamlType);
        }

        private IXamlType GetFallbackXamlType(Type type)
        {
            // Providers are asked in list order, and the first non-null answer wins. A null list
            // counts as empty, so the result is null.
            foreach (var provider in metadataProviders ?? new List<IXamlMetadataProvider>())
            {
                var xamlType = provider.GetXamlType(type);
                if (xamlType != null)
                {
                    return xamlType;
                }
            }
            return null;
        }

        private IXamlType GetFallbackXamlType(string typeName)
        {
            // Same order and first-match rule as the Type overload, but keyed by name.
            foreach (var provider in metadataProviders ?? new List<IXamlMetadataProvider>())
            {
                var xamlType = provider.GetXamlType(typeName);
                if (xamlType != null)
                {
                    return xamlType;
                }
            }
            return null;
        }

        /// <summary>A member named "Namespace.Type.Member": the member of its type.</summary>
        private IXamlMember ResolveMember(string longMemberName)
        {
            // Splits at the last dot, so the type part may contain dots. Example: "A.B.C.Width"
            // gives type "A.B.C" and member "Width".
            int dot = longMemberName.LastIndexOf('.');
            // A dot at -1 (none) or 0 (leading) leaves no type name.
            if (dot <= 0)
            {
                return null;
            }
            // A type that GetXamlType cannot find makes the result null through the ?. operator.
            return GetXamlType(longMemberName.Substring(0, dot))?.GetMember(longMemberName.Substring(dot + 1));
        }
    }

    /// <summary>The XAML type of a known type, described from the type itself.</summary>
    internal sealed class XamlTypeResult : IXamlType
    {
        private readonly IXamlType _inner;
        private readonly Type _type;

        public XamlTypeResult(Type type, Func<Type, IXamlType> lookup)
        {
            _type = type;
            // One XamlUserType per wrapper serves all forwarded members below.
            _inner = new PrideNo.PrideNo_XamlTypeInfo.XamlUserType(type, lookup);
        }

        /// <summary>
        /// True only for a closed Nullable&lt;T&gt;, so reference types report false.
        /// </summary>
        public bool IsNullable() => Nullable.GetUnderlyingType(_type) != null;

        public bool IsEnum() => _type.IsEnum;

        public IXamlType BaseType => _inner.BaseType;
        public IXamlType BoxedType => _inner.BoxedType;
        public IXamlMember ContentProperty => _inner.ContentProperty;
        public string FullName => _inner.FullName;
        public bool IsArray => _inner.IsArray;
        public bool IsBindable => _inner.IsBindable;
        public bool IsCollection => _inner.IsCollection;
        public bool IsConstructible => _inner.IsConstructible;
        public bool IsDictionary => _inner.IsDictionary;
        public bool IsMarkupExtension => _inner.IsMarkupExtension;
        public IXamlType ItemType => _inner.ItemType;
        public IXamlType KeyType => _inner.KeyType;
        public Type UnderlyingType => _inner.UnderlyingType;
        public object ActivateInstance() => _inner.ActivateInstance();
        public void AddToMap(object instance, object key, object value) => _inner.AddToMap(instance, key, value);
        public void AddToVector(object instance, object value) => _inner.AddToVector(instance, value);
        public object CreateFromString(string value) => _inner.CreateFromString(value);
        public IXamlMember GetMember(string name) => _inner.GetMember(name);
        public void RunInitializer() => _inner.RunInitializer();
    }
}
