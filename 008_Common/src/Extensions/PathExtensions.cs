using System;
using System.IO;

namespace Common.Extensions
{
    public static class PathExtensions
    {
        /// <summary>
        /// <para> folder1 = "D:/Source/Network/" </para>
        /// <para> folder2="D:/Source/Network/WinNetPAD" </para>
        /// <para> Result: true </para>
        /// </summary>
        public static bool IsParentPath(this string parentPath, string subPath)
        {
            // Compares FullName exactly, so results depend on case and on trailing separators. For
            // example, a parent of "D:/a/" gives a FullName ending in a separator and will not
            // match the parent of "D:/a/b".
            var parentFolder = new DirectoryInfo(parentPath);
            var subFolder = new DirectoryInfo(subPath);
            // Walks up every ancestor, so any depth below the parent matches, but the path itself
            // is never compared to the parent.
            while (subFolder.Parent != null)
            {
                if (subFolder.Parent.FullName == parentFolder.FullName)
                {
                    return true;
                }
                subFolder = subFolder.Parent;
            }
            return false;
        }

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
        /// <para>Support compare absolute path and relative path</para>
        /// <para>Support s1: "D:/Source/Network/WinNetPAD/Source/Main", s2: "Source\Main"</para>
        /// </summary>
        public static bool EqualPath(this string? parentPath, string childPath)
        {
            if (parentPath == null) return false;
            // Comparison is case-sensitive and does not normalise the receiver; "C:\\x" and "C:/x"
            // match only when the receiver uses slashes.
            if (string.Equals(parentPath, childPath, StringComparison.Ordinal)) return true;
            return string.Equals(parentPath, childPath.Replace(@"\", "/"), StringComparison.Ordinal);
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
