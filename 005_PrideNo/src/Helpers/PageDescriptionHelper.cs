/*
 * Builds a short text describing a page from its type and navigation parameter. Known pages map to
 * localized strings, some joined with state read from VisitedPageViewModel. Web view pages are
 * matched by URL prefix or reduced to the part after the host. Any other type gives its class name
 * cut before the last "Page", e.g. "SettingsPage" becomes "Settings".
 */
using PrideNo.Gui.Views.Pages;
using PrideNo.Gui.Views.Pages.Web;
using System;

namespace PrideNo.Helpers;

public static class PageDescriptionHelper
{
    /// <summary>
    /// 获取页面描述
    /// 每次进出页面时都会触发，尽量少用类型实例化
    /// </summary>
    public static string GetPageDescription(Type type, object parameter)
    {
        if (type == typeof(WallpaperDetailPage))
        {
            return Strings.PageDescriptionWallpaperDetailPage;
        }
        if (type == typeof(IndexPage))
        {
            return Strings.PageDescriptionIndexPage + App.GetService<Gui.ViewModels.VisitedPageViewModel>().IndexPageCategoryName;
        }
        if (type == typeof(MinePage))
        {
            return App.GetService<Gui.ViewModels.VisitedPageViewModel>().MinePageTabTitle;
        }
        if (type == typeof(Gui.Views.Pages.SearchResult.SearchResultPage1))
        {
            return Strings.PageDescriptionSearchResultPagePrefix + App.GetService<Gui.ViewModels.VisitedPageViewModel>().SearchTabTitle + Strings.PageDescriptionSearchResultPageSuffix + App.GetService<Gui.ViewModels.VisitedPageViewModel>().SearchKey;
        }
        if (type == typeof(WebViewPage))
        {
            // A parameter that is not a string gives null, which is returned as is at the end.
            var webPageUri = parameter as string;
            if (webPageUri != null)
            {
                try
                {
                    // bili版
                    if (webPageUri.Contains("https://www.bilibili.com/video"))
                    {
                        return Strings.PageDescriptionWallpaperWebViewPageBili;
                    }
                    // fty版
                    if (webPageUri.Contains("https://www.wallpapereal.com/game/"))
                    {
                        return Strings.PageDescriptionWallpaperWebViewPageFty;
                    }
                    if (webPageUri.Contains("https://nodewave.moe/creations/game/"))
                    {
                        return Strings.PageDescriptionWallpaperWebViewPageNw;
                    }

                    // A string that is not an absolute URI makes the Uri constructor throw, and
                    // then the whole string is returned.
                    var uri = new Uri(webPageUri);
                    var host = uri.Host;
                    var index = webPageUri.IndexOf(host);
                    if (index != -1)
                    {
                        return webPageUri.Substring(index + host.Length);
                    }
                }
                catch
                {
                }
            }
            return webPageUri;
        }

        var name = type.Name;
        // The cut uses the last match, so "FooPageView" gives "Foo", and a name starting with
        // "Page" gives an empty string.
        var lastIndex = name.LastIndexOf("Page");
        if (lastIndex != -1)
        {
            return name.Substring(0, lastIndex);
        }

        return name;
    }
}
