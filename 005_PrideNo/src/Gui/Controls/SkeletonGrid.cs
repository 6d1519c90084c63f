/*
 * Rebuilds a loading skeleton from scratch on every size change, placing animated placeholders by
 * left and top margins inside one grid cell. The layout is a short header placeholder with a
 * divider, one row of 283-wide author placeholders, a second header and divider, and then a grid
 * of 283×235 card placeholders repeated until the height is covered. All columns share a 295 pitch
 * (283 plus a 12 gap) and are centred by one common left offset.
 */
using CommunityToolkit.WinUI.Helpers;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Shapes;

namespace PrideNo.Gui.Controls;

/// <summary>
/// Grid with no XAML content of its own; its children exist only as the size handler builds them.
/// </summary>
class SkeletonGrid : Microsoft.UI.Xaml.Controls.Grid
{
    public SkeletonGrid()
    {
        this.SizeChanged += OnSizeChanged;
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs args)
    {

        double width = args.NewSize.Width;
        double height = args.NewSize.Height;
        // Clearing first keeps each resize from stacking a new set of placeholders on the old
        // ones. Below, n is (width - 36) / 295 truncated: width 1000 gives 964 / 295, so 3
        // columns, and leftOffset = (1000 - 849 - 24) / 2 = 63.5. Widths under 331 give n = 0, so
        // no author or card placeholders are added.
        this.Children.Clear();
        // 1. 计算绘制标签的个数（每个标签宽度为 283+12，左右各48边距）
        int n = (int)((width - 48d + 12d) / 295d);
        // 水平居中：计算左边距
        double leftOffset = (width - (n * 283) - ((n - 1) * 12)) / 2d;

        // 2. 绘制"壁纸作者"Label和分割线
        var player = new AnimatedVisualPlayer()
        {
            AutoPlay = true,
            Source = new AnimatedVisuals.TitlebarLoadingView()
        };
        player.Width = 128;
        player.Height = 24;
        player.HorizontalAlignment = HorizontalAlignment.Left;
        player.VerticalAlignment = VerticalAlignment.Top;
        // 水平居中，垂直距顶部8
        player.Margin = new Microsoft.UI.Xaml.Thickness(leftOffset, 8, 0, 8);
        this.Children.Add(player);

        var rect = new Microsoft.UI.Xaml.Shapes.Rectangle();
        rect.Height = 1;
        rect.Fill = new SolidColorBrush(SkeletonColors.DividerColor.ToColor());
        rect.VerticalAlignment = VerticalAlignment.Top;
        // Margins of leftOffset on both sides make the stretched divider span exactly the width of
        // the placeholder columns. Top 39 puts it just below the 24-high header at top 8.
        rect.Margin = new Microsoft.UI.Xaml.Thickness(leftOffset, 39, leftOffset, 8);
        this.Children.Add(rect);

        // 3. 绘制一行标签（根据计算出来的n）
        for (int i = 0; i < n; i++)
        {
            // Column i starts one 295 pitch further right than column i - 1.
            double leftMargin = leftOffset + (i * 295);

            
            player = new AnimatedVisualPlayer()
            {
                AutoPlay = true,
                Source = new AnimatedVisuals.AuthorLoading()
            };
            player.Width = 283;
            player.Height = 80;
            player.HorizontalAlignment = HorizontalAlignment.Left;
            player.VerticalAlignment = VerticalAlignment.Top;
            // 垂直距顶部56（线条下方）
            player.Margin = new Microsoft.UI.Xaml.Thickness(leftMargin, 56, 0, 8);
            this.Children.Add(player);
        }
        // 标签下方的标题和分割线
        player = new AnimatedVisualPlayer()
        {
            AutoPlay = true,
            Source = new AnimatedVisuals.TitlebarLoadingView()
        };
        player.Width = 128;
        player.Height = 24;
        player.HorizontalAlignment = HorizontalAlignment.Left;
        player.VerticalAlignment = VerticalAlignment.Top;
        // 水平居中，垂直距顶部160
        player.Margin = new Microsoft.UI.Xaml.Thickness(leftOffset, 160, 0, 8);
        this.Children.Add(player);

        rect = new Microsoft.UI.Xaml.Shapes.Rectangle();
        rect.Height = 1;
        rect.Fill = new SolidColorBrush(SkeletonColors.DividerColor.ToColor());
        rect.VerticalAlignment = VerticalAlignment.Top;
        // This pair repeats the first header and divider, moved below the author row, which spans
        // tops 56 to 136.
        rect.Margin = new Microsoft.UI.Xaml.Thickness(leftOffset, 191, leftOffset, 8);
        this.Children.Add(rect);

        int contentTop = 208; // 线条下方内容起始位置
        // Card rows use a 247 pitch (235 card plus 12 gap). The next line adds a row whenever
        // rowCount * 247 + 8 is under the height. For height 800, 592 / 247 gives 2, and 502 < 800
        // gives 3 rows, and the last row extends past the bottom.
        int rowCount = (int)((height - contentTop) / 247);
        if (rowCount * 247 + 8 < height) rowCount++; 

        // 重新计算总个数
        int count = rowCount * n;

        for (int i = 0; i < count; i++)
        {
            // 计算行列索引
            int row = i / n;
            // With n = 0 the count is 0, so this body and its division by n never run.
            int col = i % n;

            double leftMargin = leftOffset + (col * 295);
            // 动态计算顶部边距：接在线条下方
            int topMargin = contentTop + (row * 247);

            
            player = new AnimatedVisualPlayer()
            {
                AutoPlay = true,
                Source = new AnimatedVisuals.CardLoading()
            };
            player.Width = 283;
            player.Height = 235;
            player.Margin = new Microsoft.UI.Xaml.Thickness(leftMargin, topMargin, 0, 0);
            player.VerticalAlignment = VerticalAlignment.Top;
            player.HorizontalAlignment = HorizontalAlignment.Left;
            this.Children.Add(player);
        }
    }
}
