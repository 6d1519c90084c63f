/*
 * Bundles the arguments for a suggestion request: a category, whether it is for the first page, an
 * optional check function, an optional end callback and a tag.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Dispatching;
using Microsoft.Windows.ApplicationModel.Resources;
using Microsoft.UI.Xaml.Media.Animation;
using Common.Models;
using Common;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Controls.Primitives;
using Common.Services;
using Newtonsoft.Json;
using PrideNo.Models;
using PrideNo.Utils;

namespace PrideNo.Gui.ViewModels
{
    public class SugguestionParam
    {
        public string Category;
        public bool IsFirstPage;
        /// <summary>
        /// Null when the constructor receives none, as is EndCallback.
        /// </summary>
        public   Func <bool> CheckFunc;
        public Action EndCallback;
        /// <summary>
        /// The constructor does not set Tag, so it stays null until assigned.
        /// </summary>
        public string Tag;

        /// <summary>
        /// Only category and isFirstPage are required; the two delegates default to null.
        /// </summary>
        public SugguestionParam(string category,bool isFirstPage ,Func<bool> checkFunc = null ,Action endCallback = null)
        {
            Category = category;
            IsFirstPage = isFirstPage;
            CheckFunc = checkFunc;
            EndCallback = endCallback;
        }
    }
}
