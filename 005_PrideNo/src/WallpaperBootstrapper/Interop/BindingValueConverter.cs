/*
 * Helpers that read a binding value as a boolean or convert it to a requested type through the
 * XAML binding helper.
 */
using System;
using Microsoft.UI.Xaml.Data;

namespace WallpaperBootstrapper.Interop;

internal static class BindingValueConverter
{
    /// <summary>
    /// Boolean 转换方法
    /// </summary>
    internal static bool ToBoolean(object value)
    {
        var f = false;
        if (value != null)
        {
            // On text that does not parse, TryParse sets f to false, so "True" gives true but
            // "yes" gives false.
            bool.TryParse(value.ToString(), out f);
        }

        return f;
    }

    ///<summary>
    /// 自定义转换实现
    /// </summary>
    internal static object ConvertTo(object value, Type targetType)
    {
        // A null value fails this check and is passed to ConvertValue.
        if (targetType.IsInstanceOfType(value))
        {
            return value;
        }

        return Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(targetType, value);
    }
}
