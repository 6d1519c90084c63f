/*
 * Classifies URL strings by fixed prefixes and a regular expression, turns wallpaper-detail URLs
 * into deeplinks, appends encoded query parameters, and checks a URL's host against a fixed
 * allowlist. All methods are static and share no state beyond AllowedDomains, which is built once
 * from the string table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.Json;

using Common.Config;
using Common.Extensions;
using Newtonsoft.Json;
using Resources;

namespace Common.Helpers
{
    public class UriHelper
    {
        /// <summary>
        /// IsAllowed matches these entries either by exact host or by a dot-prefixed suffix.
        /// </summary>
        static string[] AllowedDomains = new string[] { StringTable.StringAt502(), StringTable.StringAt503(), StringTable.StringAt504(), StringTable.StringAt505(), StringTable.StringAt506() };

        public static bool IsVirtualHost(string url)
        {
            if (url.IsNullOrEmpty()) return false;

            // StartsWith without a comparison argument is case-sensitive, so a scheme or host
            // written in another case does not match.
            return url.StartsWith(StringTable.StringAt495() + Constants.WebviewVirtualHost) ||
                   url.StartsWith(AppConstants.k_Schema_HTTP + Constants.WebviewVirtualHost);
        }

        public static bool IsDeeplink(string url)
        {
            if (url.IsNullOrEmpty()) return false;

            return url.StartsWith(StringTable.StringAt496());
        }

        public static bool isNetworkUrl(string url)
        {
            if (url.IsNullOrEmpty()) return false;

            return url.StartsWith(StringTable.StringAt495()) || url.StartsWith(AppConstants.k_Schema_HTTP);
        }

        public static string ConstructUrlGetParams(string url, Dictionary<string, object> dic)
        {
            if (dic != null && dic.Count > 0)
            {
                // Values pass through SafeString and are encoded, but keys go in as they are. For
                // example, {a: 1, b: x} gives a=1 and b=x joined by the separator.
                string paramStr = string.Join(StringTable.StringAt497(), dic.Select(a => a.Key + "=" + (a.Value.SafeString(string.Empty)).UrlEncode()));
                url = url + StringTable.StringAt498() + paramStr;
            }
            return url;
        }

        public static bool IsWallpaperDetail(string url)
        {
            if (url.IsNullOrEmpty()) return false;

            var match = Regex.Match(url, StringTable.StringAt499());
            return match.Success;
        }
        public static string ConvertDeeplink(string url)
        {
            string wpId = null;
            var match = Regex.Match(url, StringTable.StringAt499());
            if (match.Success)
            {
                // Group 1 of the detail pattern is the wallpaper id. With no match or an empty
                // group, the whole url is encoded behind the other prefix instead.
                wpId = match.Groups[1].Value;
            }

            if (wpId.IsNullOrEmpty())
            {
                return StringTable.StringAt501() + url.UrlEncode();
            }
            else
            {
                return StringTable.StringAt500() + wpId;
            }


        }

        public static bool IsAllowed(string url)
        {
            var scheme = url.UriHost();
            if (scheme.IsNullOrEmpty())
                return false;

            foreach (var host in AllowedDomains)
            {
                // The dot requirement keeps look-alike hosts out. For the entry site.test,
                // img.site.test passes but badsite.test fails.
                if (scheme == host || scheme.EndsWith(host.StartsWith(".") ? host : "." + host))
                    return true;
            }
            return false;
        }

        public static string GetSchemeAndHost(string url)
        {
            if (url.IsNullOrEmpty())
            {
                return null;
            }

            var schemaIndex = url.IndexOf(StringTable.StringAt393());
            if (schemaIndex == -1)
            {
                return null;
            }

            // The search for the first slash starts two characters past the marker. With no such
            // slash the url is returned whole; otherwise the part before the slash is returned.
            var hostIndex = url.IndexOf(AppConstants.k_Slash, schemaIndex + 2);
            if (hostIndex == -1)
            {
                return url;
            }

            return url.Substring(0, hostIndex);
        }

        public static string AddParamsToUri(string url, Dictionary<string, string> dict)
        {
            var paramList = new List<string>();
            // A null or empty dictionary leaves the url unchanged, since no separator is appended
            // for an empty parameter string.
            if (dict != null)
            {
                foreach (var param in dict)
                {
                    paramList.Add($"{param.Key}={param.Value.UrlEncode()}");
                }
            }
            var paramStr = string.Join(StringTable.StringAt497(), paramList);
            if (!paramStr.IsNullOrEmpty())
            {
                url = url + StringTable.StringAt498() + paramStr;
            }

            return url;
        }
    }
}
