/*
 * Describes a type of this assembly to XAML by reflection. XamlUserType answers type questions
 * from the Type itself and hands out a XamlUserMember for each public instance property asked for.
 * Both resolve other types, such as a base type or a property's type, through the lookup function
 * the provider passes in (its GetXamlTypeByType), so own-assembly types come from the provider's
 * cache and all others come from the other metadata providers.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml.Markup;

namespace PrideNo.PrideNo_XamlTypeInfo
{
    /// <summary>
    /// XAML type information for a type of this assembly (its pages, windows and controls), read from
    /// the type itself: what the XAML compiler's type table would hold for it. Members the type does
    /// not declare, and its content property, come from its base type.
    /// </summary>
    internal sealed class XamlUserType : IXamlType
    {
        private readonly Type _type;
        private readonly Func<Type, IXamlType> _lookup;

        public XamlUserType(Type type, Func<Type, IXamlType> lookup)
        {
            _type = type;
            _lookup = lookup;
        }

        /// <summary>
        /// Not cached: each read calls the lookup again. For Object, whose BaseType is null, the
        /// chain ends with null.
        /// </summary>
        public IXamlType BaseType => _type.BaseType is null ? null : _lookup(_type.BaseType);

        public IXamlType BoxedType => null;

        /// <summary>
        /// Always taken from the base, so a type whose bases all answer null has no content
        /// property.
        /// </summary>
        public IXamlMember ContentProperty => BaseType?.ContentProperty;

        public string FullName => _type.FullName;

        public bool IsArray => false;

        public bool IsBindable => false;

        public bool IsCollection => false;

        /// <summary>
        /// GetConstructor with EmptyTypes finds only a public parameterless constructor, which is
        /// the one ActivateInstance calls.
        /// </summary>
        public bool IsConstructible => !_type.IsAbstract && _type.GetConstructor(Type.EmptyTypes) != null;

        public bool IsDictionary => false;

        public bool IsMarkupExtension => false;

        public IXamlType ItemType => null;

        public IXamlType KeyType => null;

        public Type UnderlyingType => _type;

        public object ActivateInstance() => Activator.CreateInstance(_type);

        public void AddToMap(object instance, object key, object value) => throw new NotSupportedException(FullName);

        public void AddToVector(object instance, object value) => throw new NotSupportedException(FullName);

        /// <summary>
        /// Enum.Parse accepts a member name or a number, case-sensitively, and throws
        /// ArgumentException for an unknown name. Every non-enum type refuses with its full name.
        /// </summary>
        public object CreateFromString(string value) =>
            _type.IsEnum ? Enum.Parse(_type, value) : throw new NotSupportedException(FullName);

        public IXamlMember GetMember(string name)
        {
            var property = _type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            // Only properties declared on this type are searched, so an inherited one is found by
            // asking the base, and so on up the chain until some type declares it or the base is
            // null. A new member object is built on each call.
            return property is null ? BaseType?.GetMember(name) : new XamlUserMember(this, property, _lookup);
        }

        /// <summary>
        /// RunClassConstructor does not rerun a static constructor that has already run, so
        /// repeated calls have no further effect.
        /// </summary>
        public void RunInitializer() => RuntimeHelpers.RunClassConstructor(_type.TypeHandle);
    }

    /// <summary>
    /// A settable (or read-only) property of a <see cref="XamlUserType"/>.
    /// </summary>
    internal sealed class XamlUserMember : IXamlMember
    {
        private readonly PropertyInfo _property;
        private readonly Func<Type, IXamlType> _lookup;

        public XamlUserMember(IXamlType targetType, PropertyInfo property, Func<Type, IXamlType> lookup)
        {
            TargetType = targetType;
            _property = property;
            _lookup = lookup;
        }

        public bool IsAttachable => false;

        public bool IsDependencyProperty => false;

        /// <summary>
        /// CanWrite is true when any setter exists, whatever its access, so a property with a
        /// private setter is not reported as read-only.
        /// </summary>
        public bool IsReadOnly => !_property.CanWrite;

        public string Name => _property.Name;

        public IXamlType TargetType { get; }

        public IXamlType Type => _lookup(_property.PropertyType);

        public object GetValue(object instance) => _property.GetValue(instance);

        public void SetValue(object instance, object value) => _property.SetValue(instance, value);
    }
}
