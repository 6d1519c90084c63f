// Stand-in for the ImageEx package (ImageEx for WinUI), which NuGet does not serve here: the
// control PrideNo creates and the properties its XAML type info reads and sets.
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

namespace ImageEx
{
    /// <summary>An image control that takes its source as a string, Uri or ImageSource.</summary>
    public class ImageExBase : ContentControl
    {
        private readonly Image _image = new();
        private object _source;

        public ImageExBase()
        {
            Content = _image;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            IsInitialized = true;
        }

        public object Source
        {
            get => _source;
            set
            {
                _source = value;
                _image.Source = value switch
                {
                    ImageSource image => image,
                    Uri uri => new BitmapImage(uri),
                    string text when Uri.TryCreate(text, UriKind.RelativeOrAbsolute, out var uri) && uri.IsAbsoluteUri => new BitmapImage(uri),
                    _ => PlaceholderSource,
                };
            }
        }

        public Stretch Stretch
        {
            get => _image.Stretch;
            set => _image.Stretch = value;
        }

        public ImageSource PlaceholderSource { get; set; }

        public Stretch PlaceholderStretch { get; set; }

        public int DecodePixelHeight { get; set; }

        public int DecodePixelWidth { get; set; }

        public DecodePixelType DecodePixelType { get; set; }

        public bool EnableLazyLoading { get; set; }

        public bool IsCacheEnabled { get; set; }

        public double LazyLoadingThreshold { get; set; }

        public bool IsInitialized { get; private set; }
    }

    public class ImageEx : ImageExBase
    {
        public Thickness NineGrid { get; set; }
    }
}

namespace ImageEx_WinUI.ImageEx_WinUI_XamlTypeInfo
{
    /// <summary>The package's XAML metadata provider; the app's own provider answers the ImageEx types.</summary>
    public sealed class XamlMetaDataProvider : IXamlMetadataProvider
    {
        public IXamlType GetXamlType(Type type) => null;

        public IXamlType GetXamlType(string fullName) => null;

        public XmlnsDefinition[] GetXmlnsDefinitions() => System.Array.Empty<XmlnsDefinition>();
    }
}
