using System;
using System.IO;

namespace Common.Extensions
{
    public static partial class PathExtensions
    {
        /// <summary>
        /// <para>Support compare absolute path and relative path</para>
        /// <para>Support s1: "D:/Source/Network/WinNetPAD/Source/Main", s2: "Source\Main"</para>
        /// </summary>
        public static bool IsEndsWithPath(this string? parentPath, string childPath)
        {
            if (parentPath == null) return false;
            if (parentPath.EndsWith(childPath, StringComparison.Ordinal)) return true;
            // Only the argument is normalised from backslashes to slashes; backslashes in the
            // receiver are left as they are.
            return parentPath.EndsWith(childPath.Replace(@"\", "/"), StringComparison.Ordinal);
        }

        /// <summary>
        /// <para>Support compare absolute path and relative path</para>
        /// <para>Support s1: "D:/Source/Network/WinNetPAD/Source/Main", s2: "Source\Main"</para>
        /// </summary>
        public static bool IsStartsWithPath(this string? parentPath, string childPath)
        {
            if (parentPath == null) return false;
            if (parentPath.StartsWith(childPath, StringComparison.Ordinal)) return true;
            return parentPath.StartsWith(childPath.Replace(@"\", "/"), StringComparison.Ordinal);
        }

        /// <summary>
        /// <para>Check whether this path is root path</para>
        /// </summary>
        public static bool IsRootPath(this string? path)
        {
            if(path == null) return false;
            // For a path such as "C:\\", GetPathRoot returns the same string, so the result is
            // true; "C:\\a" gives false.
            return Path.GetPathRoot(path)!.EqualPath(path);
        }
    }
}
