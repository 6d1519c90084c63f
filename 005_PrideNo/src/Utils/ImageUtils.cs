/*
 * Scales an image file to fit inside a maximum width and height (512 by 512 by default) and writes
 * it as PNG on a thread-pool task. ResizeImage packs its arguments into a ResizeJob and passes
 * that job's Run to Task.Run. Run loads the input and picks one scale factor for both sides. It
 * then saves the image at its own size or draws it into a smaller bitmap, which is saved with an
 * encoder looked up once in a static field.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Threading.Tasks;

namespace PrideNo.Utils {
    public class ImageUtils {
        private static ImageCodecInfo jpgInfo = GetEncoder(ImageFormat.Jpeg);
        /// <summary>
        /// Resolved once when the class is first used; the resized bitmap is saved with this
        /// encoder.
        /// </summary>
        private static ImageCodecInfo pngInfo = GetEncoder(ImageFormat.Png);

        /// <summary>
        /// 获取图片编码信息
        /// </summary>
        private static ImageCodecInfo GetEncoder(ImageFormat format) {
            // 获得包含有关内置图像编码解码器的信息的 ImageCodecInfo 对象。
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs) {
                // A codec matches when its FormatID equals the format's Guid; the first match
                // wins, and null is returned if none matches.
                if (codec.FormatID == format.Guid) {
                    return codec;
                }
            }
            return null;
        }

        private sealed class ResizeJob {
            public string InputFile;
            public int MaxWidth;
            public int MaxHeight;
            public string OutputFile;

            internal void Run() {
                using (var image = Image.FromFile(this.InputFile)) {
                    var width = image.Width;
                    var height = image.Height;
                    var resizeRateW = this.MaxWidth / (double)width;
                    var resizeRateH = this.MaxHeight / (double)height;
                    // Taking the smaller ratio keeps the aspect ratio while both sides fit, e.g.
                    // 1024x768 into 512x512 gives 0.5 and 0.667, so 0.5 and 512x384.
                    var resizeRate = resizeRateW < resizeRateH ? resizeRateW : resizeRateH;
                    // Images already smaller than the box are saved at their own size; a ratio of
                    // exactly 1 still goes through the redraw below.
                    if (resizeRate > 1) {
                        image.Save(this.OutputFile, ImageFormat.Png);
                        return;
                    }
                    var newHeight = Convert.ToInt32(height * resizeRate);
                    var newWidth = Convert.ToInt32(width * resizeRate);
                    var posx = Convert.ToInt32((this.MaxWidth - width * resizeRate) / 2);
                    var posy = Convert.ToInt32((this.MaxHeight - height * resizeRate) / 2);
                    using (var zoomImg = new Bitmap(newWidth, newHeight)) {
                        using (var graphics = Graphics.FromImage(zoomImg)) {
                            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            graphics.SmoothingMode = SmoothingMode.HighQuality;
                            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                            graphics.CompositingQuality = CompositingQuality.HighQuality;
                            graphics.DrawImage(image, 0, 0, newWidth, newHeight);
                        }
                        EncoderParameters ep = new EncoderParameters(1);
                        // 将质量设置到编码参数中
                        ep.Param[0] = new EncoderParameter(Encoder.Quality, 60L);
                        zoomImg.Save(this.OutputFile, pngInfo, ep);
                    }
                }
            }
        }

        public static async Task ResizeImage(string inputFile, string outputFile, int maxWidth = 512, int maxHeight = 512) {
            // Exceptions from loading or saving surface when the returned task is awaited.
            await Task.Run(new ResizeJob {
                InputFile = inputFile,
                MaxWidth = maxWidth,
                MaxHeight = maxHeight,
                OutputFile = outputFile
            }.Run);
        }
    }
}
