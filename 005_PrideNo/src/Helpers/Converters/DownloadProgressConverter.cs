/*
 * Turns a download item view model into a progress percentage string for binding. Active statuses
 * are scaled by 0.95 and status 2 is pinned at 95, so only status 100 reaches 100; converting back
 * is not supported.
 */
using PrideNo.Gui.ViewModels;
using Microsoft.UI.Xaml.Data;
using System;

namespace PrideNo.Helpers.Converters
{
    /// <summary>
    /// 下载状态和进度的转换器
    /// </summary>
    public class DownloadProgressConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is DownloadItemViewModel viewModel)
            {
                // Statuses 0 and 1 scale the raw progress by 0.95: progress 60 gives "57", and
                // progress 100 gives "95", matching status 2.
                if (viewModel.Status == 0)
                {
                    return (viewModel.Progress * 0.95f).ToString(); // 用于降低进度
                }
                else if (viewModel.Status == 1)
                {
                    return (viewModel.Progress * 0.95f).ToString(); // 用于降低进度
                }
                else if (viewModel.Status == 2)
                {
                    // Status 2 ignores Progress and always shows 95.
                    return (95).ToString();
                }
                else if (viewModel.Status == 100)
                {
                    return (100).ToString();
                }
                else
                {
                    // Any other status code shows 0.
                    return (0).ToString();
                }
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
