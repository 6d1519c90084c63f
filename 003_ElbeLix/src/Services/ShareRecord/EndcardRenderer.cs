/*
 * Renders a share cover image with SkiaSharp and writes it as a PNG. Render delegates to
 * RenderInternal and wraps any failure other than EndcardRenderException. RenderInternal masks a
 * transparent canvas and centers a block: its width depends on an activity image, its height grows
 * with activity text and a logo. It draws a header line, the optional image, a bordered card with
 * avatar, title, tag and author, then the optional text and logo. Text is measured and truncated
 * with the same typeface and size used to draw it. Images that fail to load are logged and
 * skipped.
 */
using System;
using System.IO;
using SkiaSharp;
using Serilog;

namespace ElbeLix.Services.ShareRecord;

/// <summary>
/// 使用 SkiaSharp 进行壁纸分享封面图渲染
/// 画布默认 1920×1080
/// </summary>
public class EndcardRenderer
{
    private const int CanvasWidth = 1920;
    private const int CanvasHeight = 1080;

    private const string FontFamily = "Microsoft YaHei UI";
    private const string FallbackFontFamily = "SimHei";

    private const int CardBorderAlphaPercent = 18;
    private const int CardCornerRadius = 12;

    /// <summary>
    /// Resolved against the app base directory. When the file is missing, the avatar is simply not
    /// drawn.
    /// </summary>
    private static readonly string ActivityAvatarPath =
        Path.Combine(AppContext.BaseDirectory, "assets", "share", "avatar.png");

    /// <summary>
    /// 渲染分享封面图到指定路径（PNG）
    /// </summary>
    /// <param name="model">图片数据模型</param>
    /// <param name="outputPath">输出文件路径</param>
    /// <param name="width">画布宽度，默认 1920</param>
    /// <param name="height">画布高度，默认 1080</param>
    public void Render(EndcardModel model, string outputPath,
        int width = CanvasWidth, int height = CanvasHeight)
    {
        try
        {
            RenderInternal(model, outputPath, width, height);
        }
        catch (EndcardRenderException)
        {
            // Rethrown unchanged so that this exception type, such as the one for a missing
            // surface or font, is not wrapped a second time.
            throw;
        }
        catch (Exception ex)
        {
            // Any other failure, such as file I/O or encoding, is wrapped with the original kept
            // as the inner exception.
            throw new EndcardRenderException("端卡渲染失败", ex);
        }
    }

    /// <summary>
    /// 渲染内部实现
    /// </summary>
    private void RenderInternal(EndcardModel model, string outputPath,
        int width, int height)
    {
        // 创建 SKSurface: Rgba8888 + Premul
        using var surface = SKSurface.Create(new SKImageInfo(
            width, height,
            SKColorType.Rgba8888,
            SKAlphaType.Premul));

        if (surface == null)
        {
            throw new EndcardRenderException("无法创建 SKSurface", null);
        }

        var canvas = surface.Canvas;
        // Starting from transparent keeps an alpha channel in the PNG, so coverage comes only from
        // the mask and the drawn elements.
        canvas.Clear(SKColors.Transparent);

        {
            // 绘制遮罩
            using var maskPaint = new SKPaint { Color = new SKColor(0, 0, 0, 0xB2) };
            // Alpha 0xB2 is 178 of 255, roughly 70% black over the whole canvas.
            canvas.DrawRect(0, 0, width, height, maskPaint);
        }

        // Both typefaces are disposed when this method returns. CreateTypeface throws if no font
        // can be found.
        using var regularTypeface = CreateTypeface();
        using var boldTypeface = CreateTypeface(bold: true);

        // The file must exist at render time. A path that points nowhere is treated as no image,
        // which also narrows the layout below.
        bool hasActivityImage = !string.IsNullOrEmpty(model.ActivityImagePath)
            && File.Exists(model.ActivityImagePath);

        // 计算总高度
        bool hasActivityText = !string.IsNullOrEmpty(model.ActivityText);
        bool hasLogoImage = !string.IsNullOrEmpty(model.LogoImagePath)
            && File.Exists(model.LogoImagePath);

        // 背景整体宽度：有活动图片时 = 图片宽 + 间距 + 壁纸卡片宽
        var deskBgW = hasActivityImage ? (396f + 84f + 755f) : (755f);
        var deskBgX = (width - deskBgW) / 2f;

        // This is the card's left edge: 342.5 + 480 = 822.5 with an image, otherwise the block's
        // own x.
        var activityTitleX = hasActivityImage ? deskBgX + 396f + 84f : deskBgX;

        // 背景高度 = 壁纸模块高度 + 活动文字高度 + Logo高度
        var deskBgH = 220f;
        if (hasActivityText) deskBgH += 92f;
        if (hasLogoImage) deskBgH += 241f;
        // At height 1080: with both text and logo the height is 220+92+241 = 553 and y = 263.5.
        // With neither it is 220 and y = 430.
        var deskBgY = (height - deskBgH) / 2f;

        // Text y values are baselines. The header baseline sits 24 px below the block top, and the
        // card starts 70 px below it.
        var headerTop = deskBgY + 24f;
        var headerTextY = deskBgY + 30f + 40f;
        // Places the activity image 3 px above the block top, because headerTextY − 73 = deskBgY −
        // 3.
        var imageY = headerTextY + -73f;

        // ==================== 顶部显示昵称和「壁纸」 ====================
        var headerTopW = hasActivityImage ? 343f : 362f;

        var nick = string.IsNullOrEmpty(model.UserNickname) ? "（未知）" : model.UserNickname;
        var headerFirstRunText = $"欢迎{nick}";
        var wallpaperName = "壁纸";
        // Only the greeting run is limited. "壁纸" is then drawn directly after it, at the
        // greeting's measured width.
        headerFirstRunText = TruncateText(
            regularTypeface, headerFirstRunText, headerTopW, 24f
        );
        var headerFirstRunWidth = MeasureTextWidth(regularTypeface, headerFirstRunText, 24f);

        float headerX;
        if (hasActivityImage)
        {
            headerX = activityTitleX;
        }
        else
        {
            var headerLastRunWidth = MeasureTextWidth(regularTypeface, wallpaperName, 24f);
            var totalWidth = headerFirstRunWidth + headerLastRunWidth;
            // Without an image both runs are centered together on the canvas. With one, they start
            // at the card's left edge.
            headerX = (width - totalWidth) / 2f;
        }

        DrawText(canvas, regularTypeface, headerFirstRunText, headerX, headerTop, new SKColor(255, 193, 76), 24f);

        // The alpha works out to (byte)(255 × 0.8) = 204.
        DrawText(canvas, regularTypeface, wallpaperName, headerX + headerFirstRunWidth, headerTop, new SKColor(255, 255, 255, (byte)(255 * 0.8f)), 24f);

        // 1. 活动图片 (396×223)，圆角 9
        if (hasActivityImage)
        {
            DrawImage(
                canvas,
                model.ActivityImagePath,
                deskBgX,
                imageY,
                396f,
                223f,
                9f
            );
        }

        // 2. 壁纸卡片边框 (755×150, cornerRadius=12)
        DrawRoundedRectWithShadow(
            canvas,
            activityTitleX,
            headerTextY,
            755f,
            150f,
            12f
        );

        // 3. 头像 (宽高 108×97)
        var avatarX = activityTitleX + 16f;
        // 26.5 + 97 + 26.5 = 150, so the avatar is vertically centered in the 150-px card.
        var avatarY = headerTextY + 26.5f;

        if (File.Exists(ActivityAvatarPath))
        {
            DrawImage(
                canvas,
                ActivityAvatarPath,
                avatarX,
                avatarY,
                108f,
                97f
            );
        }

        // 4. 壁纸名称 (MaxWidth=582, 截断)
        var wallpaperNameX = avatarX + 108f + 16f;
        // The title starts 140 px into the card, with its baseline 60 px below the card top.
        var wallpaperNameY = headerTextY + 60f;
        var wallpaperTitle = TruncateText(
            boldTypeface,
            model.WallpaperTitle ?? "",
            582f,
            32f
        );

        DrawText(
            canvas,
            boldTypeface,
            wallpaperTitle,
            wallpaperNameX,
            wallpaperNameY,
            SKColors.White,
            32f
        );

        // 5. 标签 (宽 46, 高 26)
        var watermarkY = headerTextY + 112.5f;

        // 标签文字 "喜欢"
        var watermarkText = "喜欢";
        var watermarkTextY = watermarkY - 19.5f + 18.6f;
        // The tag box spans headerTextY+93 to +119. Its text baseline at +111.6 sits 18.6 px below
        // the box top.
        var watermarkRect = new SKRect(wallpaperNameX, watermarkY - 19.5f, wallpaperNameX + 46f, watermarkY - 19.5f + 26f);

        // This paint strokes a 2-px outline at alpha 102 (40%) instead of filling the box.
        using var watermarkBgPaint = new SKPaint
        {
            Color = new SKColor(235, 235, 245, 102),
            IsAntialias = true,
            IsStroke = true,
            StrokeWidth = 2f
        };
        canvas.DrawRoundRect(new SKRoundRect(watermarkRect, 4f), watermarkBgPaint);

        // Centers the 16-px label inside the 46-px box by splitting the leftover width evenly on
        // both sides.
        var watermarkTextX = wallpaperNameX + (46f - MeasureTextWidth(regularTypeface, watermarkText, 16f)) / 2f;
        DrawText(
            canvas,
            regularTypeface,
            watermarkText,
            watermarkTextX,
            watermarkTextY,
            new SKColor(255, 255, 255, 153), // white with 0.6 opacity
            16f
        );

        // 6. 作者名称
        var authorY = headerTextY + 112.5f;
        // The author text starts 56 px right of the title (the 46-px tag plus a 10-px gap) and
        // shares the tag's baseline.
        var authorText = TruncateText(
            regularTypeface,
            model.WallpaperAuthor ?? "",
            530f,
            20f
        );

        DrawText(
            canvas,
            regularTypeface,
            authorText,
            wallpaperNameX + 46f + 10f,
            authorY,
            new SKColor(255, 255, 255, 153),
            20f
        );

        // 7. 活动文字（在壁纸模块下方，居中）
        var contentY = headerTextY + 150f;

        if (hasActivityText)
        {
            // With centerAlign and maxWidth 800, DrawText centers the text within 560..1360, which
            // is the canvas center at width 1920.
            var activityTextX = (width - 800f) / 2f;
            var activityTextY = contentY + 57f + 20.8f;
            var activityText = TruncateText(regularTypeface, model.ActivityText, 800f, 26f);
            DrawText(
                canvas,
                regularTypeface,
                activityText,
                activityTextX,
                activityTextY,
                SKColors.White,
                26f,
                800f,
                true
            );
            // With text present, the logo anchor becomes card bottom + 83. Without text, contentY
            // stays at the card's bottom edge.
            contentY = activityTextY + 5.2f;
        }

        // 8. 活动文字下方（Logo）
        if (hasLogoImage)
        {
            // The logo is stretched into 800×116, centered horizontally and 125 px below contentY.
            var logoY = contentY + 125f;
            var logoWidth = 800f;
            var logoHeight = 116f;
            DrawImage(
                canvas,
                model.LogoImagePath,
                (width - 800f) / 2f,
                logoY,
                logoWidth,
                logoHeight
            );
        }

        // 导出 PNG 文件
        Directory.CreateDirectory(Path.GetDirectoryName(outputPath)!);

        // The file is opened with Create, which truncates, so an existing larger file keeps no
        // trailing bytes beyond the new PNG.
        using (var image = surface.Snapshot())
        using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
        using (var stream = File.Create(outputPath))
        {
            data.SaveTo(stream);
        }

        Log.Information("EndcardRenderer: 封面图已生成 → {Path}, {Width}×{Height}", outputPath, width, height);
    }

    private static void DrawRoundedRectWithShadow(SKCanvas canvas, float x, float y,
        float w, float h, float cornerRadius)
    {
        var rect = new SKRect(x, y, x + w, y + h);

        using var paint = new SKPaint
        {
            Color = new SKColor(235, 235, 245, 46), // 18% opacity
            IsAntialias = true,
            Style = SKPaintStyle.Stroke,
            StrokeWidth = 2f
        };

        // Skia centers strokes on the path, so the 2-px border extends 1 px inside and 1 px
        // outside the card. Only this outline is drawn; there is no shadow.
        canvas.DrawRoundRect(new SKRoundRect(rect, cornerRadius), paint);
    }

    private static void DrawText(SKCanvas canvas, SKTypeface typeface, string text, float x, float y,
        SKColor color, float fontSize, float maxWidth = 0f, bool centerAlign = false)
    {
        // Null or empty text draws nothing, so callers can pass empty model fields directly.
        if (string.IsNullOrEmpty(text)) return;

        using var paint = new SKPaint
        {
            Typeface = typeface,
            TextSize = fontSize,
            IsAntialias = true,
            Color = color
        };

        if (centerAlign && maxWidth > 0)
        {
            // Skia DrawText 默认锚点是左下角，需手动计算水平居中 x
            var textWidth = paint.MeasureText(text);
            // Example: x 560, maxWidth 800 and a text 400 px wide give x = 760. Text wider than
            // maxWidth would start left of x.
            x = x + (maxWidth - textWidth) / 2;
        }

        canvas.DrawText(text, x, y, paint);
    }

    /// <summary>
    /// 测量文本宽度（像素）
    /// </summary>
    private static float MeasureTextWidth(SKTypeface typeface, string text, float fontSize)
    {
        using var paint = new SKPaint { Typeface = typeface, TextSize = fontSize };
        return paint.MeasureText(text);
    }

    /// <summary>
    /// 截断过宽文本并追加省略号
    /// </summary>
    private static string TruncateText(SKTypeface typeface, string text, float maxWidth, float fontSize)
    {
        using var paint = new SKPaint { Typeface = typeface, TextSize = fontSize };

        // Measures with the same typeface and size used for drawing, so the fit check matches the
        // rendered width.
        if (paint.MeasureText(text) <= maxWidth)
            return text;

        // Removes one UTF-16 character from the end per pass and re-measures with the ellipsis
        // added. With 24-px glyphs and maxWidth 362, a 22-character line ends as 14 characters
        // plus "…" (15 × 24 = 360).
        for (var i = text.Length - 1; i > 0; i--)
        {
            var truncated = text.Substring(0, i) + "…";
            if (paint.MeasureText(truncated) <= maxWidth)
                return truncated;
        }

        // Reached when even one character plus the ellipsis is too wide, or when a
        // single-character text does not fit.
        return "…";
    }

    private static void DrawImage(SKCanvas canvas, string imagePath, float x, float y,
        float w, float h, float cornerRadius = 0f)
    {
        try
        {
            using var bitmap = SKBitmap.Decode(imagePath);
            // A decode that returns null is skipped silently. Exceptions are logged below, so one
            // bad image never aborts the render.
            if (bitmap == null) return;

            using var paint = new SKPaint
            {
                IsAntialias = true,
                FilterQuality = SKFilterQuality.High
            };
            // The bitmap is scaled to fill this rectangle without keeping its aspect ratio.
            var destRect = new SKRect(x, y, x + w, y + h);

            if (cornerRadius > 0)
            {
                // Save and Restore confine the rounded clip to this one image.
                canvas.Save();
                using var path = new SKPath();
                path.AddRoundRect(new SKRoundRect(destRect, cornerRadius));
                // The final true makes the clip edge antialiased.
                canvas.ClipPath(path, SKClipOperation.Intersect, true);
                canvas.DrawBitmap(bitmap, destRect, paint);
                canvas.Restore();
            }
            else
            {
                canvas.DrawBitmap(bitmap, destRect, paint);
            }
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "EndcardRenderer: 加载图片失败 {Path}，跳过该图片", imagePath);
        }
    }

    // ==================== 字体解析（主字体 → Normal 样式 → SimHei）====================

    private static SKTypeface CreateTypeface(bool bold = false)
    {
        var weight = bold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal;

        // 主字体：显式样式构造
        var primary = SKTypeface.FromFamilyName(
            FontFamily, weight, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright);
        // Comparing FamilyName rejects any typeface that reports a family other than the one
        // requested, treating it as a miss.
        if (primary is not null && primary.FamilyName == FontFamily)
            return primary;
        primary?.Dispose();

        // 字体兜底：回落到默认样式
        var normal = SKTypeface.FromFamilyName(FontFamily);
        if (normal is not null && normal.FamilyName == FontFamily)
        {
            return normal;
        }
        normal?.Dispose();

        // The SimHei result is accepted without a family-name check. The exception below is thrown
        // only if this also returns null.
        var fallback = SKTypeface.FromFamilyName(FallbackFontFamily);
        if (fallback is not null)
        {
            return fallback;
        }
        fallback?.Dispose();

        throw new EndcardRenderException(
            "端卡渲染失败：未找到任何可用中文字体（YaHei / SimHei）", null);
    }

    /// <summary>
    /// 按字符数截断文本并追加省略号
    /// </summary>
    private static string TruncateText(string text, int maxLength)
    {
        // Character-count overload: null or empty input gives an empty string. "abcdef" with
        // maxLength 3 gives "abc…", so the result can exceed maxLength by one.
        if (string.IsNullOrEmpty(text)) return string.Empty;
        if (text.Length > maxLength)
            return text.Substring(0, maxLength) + "…";
        return text;
    }
}
