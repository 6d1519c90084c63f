/*
 * Both methods read the pixel width and height of a file at a filesystem path through the WinRT
 * storage API. Any exception is logged with Serilog under the method's name, and the method then
 * returns an empty Size of 0 by 0.
 */
using Microsoft.UI.Xaml.Controls;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace PrideNo.Helpers
{
    public static class ImageHelper
    {
        /// <summary>
        /// Decodes only enough of the file to create a BitmapDecoder, then copies its unsigned
        /// PixelWidth and PixelHeight into Size's double fields.
        /// </summary>
        public static async Task<Size> GetDimensionOfImageAsync(string path)
        {
            var result = new Size();
            try
            {
                var file = await Windows.Storage.StorageFile.GetFileFromPathAsync(path);
                // The decoder reads from this stream, so it is used only inside the using block.
                using (var fileStream = await file.OpenAsync(Windows.Storage.FileAccessMode.Read))
                {
                    var decoder = await Windows.Graphics.Imaging.BitmapDecoder.CreateAsync(fileStream);

                    result.Width = decoder.PixelWidth;
                    result.Height = decoder.PixelHeight;
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, nameof(GetDimensionOfImageAsync));
            }

            return result;
        }

        /// <summary>
        /// Takes width and height from the file's video property metadata instead of decoding any
        /// frames.
        /// </summary>
        public static async Task<Size> GetDimensionOfVideoAsync(string path)
        {
            var result = new Size();
            try
            {
                var file = await Windows.Storage.StorageFile.GetFileFromPathAsync(path);
                if (file != null)
                {
                    var videoProperties = await file.Properties.GetVideoPropertiesAsync();
                    result.Width = videoProperties.Width;
                    result.Height = videoProperties.Height;
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, nameof(GetDimensionOfVideoAsync));
            }

            return result;
        }
    }
}
