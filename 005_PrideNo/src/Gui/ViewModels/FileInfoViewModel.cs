/*
 * Holds a file's name and type as change-notifying properties for data binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class FileInfoViewModel
{
    [ObservableProperty] private string _filename;
    [ObservableProperty] private string _filetype;
}
