/*
 * Reads an endcard description from JSON into EndcardConfig and EndcardLayer objects, and
 * rasterizes it with System.Drawing into a PNG file in the temp directory. Render fills the canvas
 * with the background colour, then draws the layers in list order. Text layers are placed by
 * anchor and measured size, and image layers by X, Y and an optional size. Bad colours and missing
 * fonts fall back to defaults, and missing or unreadable images are logged and skipped, so these
 * cases do not stop the render.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Versioning;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ClipBuilder;

/// <summary>endcard 配置（JSON）。</summary>
internal sealed class EndcardConfig
{
    /// <summary>
    /// When null, the canvas size passed to Render is used instead.
    /// </summary>
    public int? Width { get; set; }
    public int? Height { get; set; }
    /// <summary>
    /// Hex text in RRGGBB or AARRGGBB form, with or without '#'; null or invalid values become
    /// black.
    /// </summary>
    public string Background { get; set; }
    public int? Duration { get; set; }
    public System.Collections.Generic.List<EndcardLayer> Layers { get; set; } = new();
}

internal sealed class EndcardLayer
{
    /// <summary>
    /// Compared case-insensitively; only "text" and "image" are drawn.
    /// </summary>
    public string Type { get; set; } = "text";
    public string Text { get; set; }

    [JsonPropertyName("font")]
    public string FontFamily { get; set; }
    /// <summary>
    /// Size in pixels, because the font is created with GraphicsUnit.Pixel.
    /// </summary>
    public int FontSize { get; set; } = 48;
    public string Color { get; set; }
    /// <summary>
    /// Values are compared in lower case; null or unknown values place the text top-left at X, Y.
    /// </summary>
    public string Anchor { get; set; }

    /// <summary>image 图层文件路径（JSON 字段名 src）。</summary>
    [JsonPropertyName("src")]
    public string Path { get; set; }

    /// <summary>
    /// For text with a right or bottom anchor these are distances from that edge; for images they
    /// are always the top-left corner.
    /// </summary>
    public int X { get; set; }
    public int Y { get; set; }
    /// <summary>
    /// An image is stretched to this size; a missing value keeps that dimension at the image's own
    /// size.
    /// </summary>
    public int? Width { get; set; }
    public int? Height { get; set; }
    public double? Opacity { get; set; }
}

/// <summary>
/// endcard 渲染：把配置栅格化成 PNG。
/// 只支持静态文本块 + 静态图片块。
/// </summary>
[SupportedOSPlatform("windows")]
internal static class EndcardRenderer
{
    /// <summary>
    /// Keys match case-insensitively, and comments and trailing commas are allowed. A JSON literal
    /// null throws, and read or parse errors propagate to the caller.
    /// </summary>
    public static EndcardConfig LoadConfig(string jsonPath)
    {
        var json = File.ReadAllText(jsonPath);
        var opts = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true
        };
        var cfg = JsonSerializer.Deserialize<EndcardConfig>(json, opts)
                  ?? throw new InvalidOperationException("endcard JSON deserialized to null: " + jsonPath);
        return cfg;
    }

    /// <summary>渲染 endcard PNG 到临时文件，返回绝对路径。</summary>
    public static string Render(EndcardConfig cfg, int canvasWidth, int canvasHeight)
    {
        // For example, a 1920x1080 canvas with only Height set to 720 in the config gives a
        // 1920x720 bitmap.
        var w = cfg.Width ?? canvasWidth;
        var h = cfg.Height ?? canvasHeight;

        using var bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb);
        using (var g = Graphics.FromImage(bmp))
        {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

            // 1. 背景色
            using (var bg = new SolidBrush(ParseColor(cfg.Background, Color.Black)))
                g.FillRectangle(bg, 0, 0, w, h);

            // 2. 顺序遍历 layers（后定义在上）
            foreach (var layer in cfg.Layers)
            {
                if (string.Equals(layer.Type, "text", StringComparison.OrdinalIgnoreCase))
                    DrawTextLayer(g, layer, w, h);
                else if (string.Equals(layer.Type, "image", StringComparison.OrdinalIgnoreCase))
                    DrawImageLayer(g, layer);
                else
                    Log.Warn($"EndcardRenderer: unknown layer type '{layer.Type}', skipped");
            }
        }

        // GetTempFileName creates an empty X.tmp file. The PNG goes to the sibling X.png, and the
        // .tmp file is deleted on a best-effort basis.
        var tempPath = Path.GetTempFileName();
        var pngPath = Path.ChangeExtension(tempPath, ".png");
        try { File.Delete(tempPath); } catch { }

        // The caller receives the path and is responsible for the file from then on.
        bmp.Save(pngPath, ImageFormat.Png);
        Log.Info($"EndcardRenderer: rendered endcard PNG -> {pngPath} ({w}x{h})");
        return pngPath;
    }

    private static void DrawTextLayer(Graphics g, EndcardLayer layer, int canvasW, int canvasH)
    {
        // Null or empty text draws nothing.
        var text = layer.Text ?? string.Empty;
        if (text.Length == 0) return;

        var family = ResolveFontFamily(layer.FontFamily);
        using var font = new Font(family, layer.FontSize, FontStyle.Regular, GraphicsUnit.Pixel);
        using var brush = new SolidBrush(ParseColor(layer.Color, Color.White));

        // The measured size, which includes GDI+ padding, is what the right, bottom and centre
        // anchors subtract.
        var measured = g.MeasureString(text, font);
        var (dx, dy) = ResolveAnchor(layer.Anchor, layer.X, layer.Y, measured, canvasW, canvasH);
        g.DrawString(text, font, brush, dx, dy);
    }

    private static void DrawImageLayer(Graphics g, EndcardLayer layer)
    {
        if (string.IsNullOrEmpty(layer.Path))
        {
            Log.Warn("EndcardRenderer: image layer without path, skipped");
            return;
        }
        if (!File.Exists(layer.Path))
        {
            Log.Warn($"EndcardRenderer: image layer file not found: {layer.Path}, skipped");
            return;
        }

        Image loaded;
        try
        {
            // Image.FromFile keeps the file open until the image is disposed, which the using
            // below does after drawing.
            loaded = Image.FromFile(layer.Path);
        }
        catch (Exception ex)
        {
            Log.Warn($"EndcardRenderer: image layer file could not be loaded: {layer.Path} ({ex.Message}), skipped");
            return;
        }
        using var img = loaded;
        var tw = layer.Width ?? img.Width;
        var th = layer.Height ?? img.Height;
        // When only one of Width and Height is given, the other keeps its natural size, so the
        // image can be stretched out of proportion.
        g.DrawImage(img, new Rectangle(layer.X, layer.Y, tw, th));
    }

    /// <summary>
    /// The fallback order is the requested family, then Microsoft YaHei UI, then the generic
    /// sans-serif family. The FontFamily constructor signals a missing font with ArgumentException.
    /// </summary>
    private static FontFamily ResolveFontFamily(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return new FontFamily("Microsoft YaHei UI");
        }
        try
        {
            return new FontFamily(name);
        }
        catch (System.ArgumentException)
        {
            Log.Warn($"EndcardRenderer: font '{name}' not installed, fallback to 'Microsoft YaHei UI'");
            try
            {
                return new FontFamily("Microsoft YaHei UI");
            }
            catch (System.ArgumentException)
            {
                // 连微软雅黑都没有就退化到 GenericSansSerif
                Log.Warn("EndcardRenderer: 'Microsoft YaHei UI' not installed, fallback to GenericSansSerif");
                return FontFamily.GenericSansSerif;
            }
        }
    }

    /// <summary>
    /// Example: bottom-right on 1920x1080 with text measuring 400x60 and x=40, y=30 gives
    /// (1920-400-40, 1080-60-30) = (1480, 990). Center ignores x and y completely.
    /// </summary>
    private static (float x, float y) ResolveAnchor(string anchor, int x, int y, SizeF size, int canvasW, int canvasH)
    {
        anchor = anchor?.ToLowerInvariant() ?? "top-left";
        return anchor switch
        {
            "center" => ((canvasW - size.Width) / 2f, (canvasH - size.Height) / 2f),
            "top-center" => ((canvasW - size.Width) / 2f, y),
            "bottom-center" => ((canvasW - size.Width) / 2f, canvasH - size.Height - y),
            "top-right" => (canvasW - size.Width - x, y),
            "bottom-left" => (x, canvasH - size.Height - y),
            "bottom-right" => (canvasW - size.Width - x, canvasH - size.Height - y),
            _ => (x, y) // top-left
        };
    }

    /// <summary>
    /// Every leading '#' is trimmed. Six hex digits give an opaque colour and eight are read as
    /// alpha, red, green and blue, so "#80FF0000" is half-transparent red. Other lengths or non-hex
    /// digits log a warning and return the fallback.
    /// </summary>
    private static Color ParseColor(string hex, Color fallback)
    {
        if (string.IsNullOrEmpty(hex)) return fallback;
        try
        {
            var h = hex.TrimStart('#');
            if (h.Length == 6)
            {
                var r = Convert.ToInt32(h.Substring(0, 2), 16);
                var g = Convert.ToInt32(h.Substring(2, 2), 16);
                var b = Convert.ToInt32(h.Substring(4, 2), 16);
                return Color.FromArgb(255, r, g, b);
            }
            if (h.Length == 8)
            {
                var a = Convert.ToInt32(h.Substring(0, 2), 16);
                var r = Convert.ToInt32(h.Substring(2, 2), 16);
                var g = Convert.ToInt32(h.Substring(4, 2), 16);
                var b = Convert.ToInt32(h.Substring(6, 2), 16);
                return Color.FromArgb(a, r, g, b);
            }
        }
        catch { }
        Log.Warn($"EndcardRenderer: invalid color '{hex}', fallback to {fallback}");
        return fallback;
    }
}
