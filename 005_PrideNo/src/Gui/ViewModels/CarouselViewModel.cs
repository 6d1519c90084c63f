/*
 * Holds a bindable collection of carousel items for a view.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PrideNo.Models;
using System.Collections.ObjectModel;

namespace PrideNo.Gui.ViewModels
{
    [ObservableObject]
    public partial class CarouselViewModel
    {
        /// <summary>
        /// The toolkit generates a public Items property that notifies only when the whole
        /// collection is replaced; adds and removes notify through the collection itself.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<CarouselItem> items = new ObservableCollection<CarouselItem>();

    }
}
