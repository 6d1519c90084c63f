/*
 * Holds two cover strings whose generated StaticCover and GifCover properties raise change
 * notifications, letting bound views refresh.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace PrideNo.Gui.ViewModels
{
    [ObservableObject]
    public partial class ImageCover
    {
        [ObservableProperty]
        private string _staticCover;
        [ObservableProperty]
        private string _gifCover;
        public ImageCover(string staticCover, string gifCover)
        {
            // Assigns through the generated properties, so each setter's change notification logic
            // runs.
            this.StaticCover = staticCover;
            this.GifCover = gifCover;
        }
    }
}
