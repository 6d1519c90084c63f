using CommunityToolkit.Mvvm.ComponentModel;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// One file queued in UploadManagerViewModel.Items.
/// </summary>
public partial class UploadItemViewModel : ObservableObject
{
    [ObservableProperty]
    private string _filePath;

    public UploadItemViewModel(string filePath)
    {
        FilePath = filePath;
    }
}
