/*
 * Collects files for upload: the PrepareUploadFile command wraps each path in an
 * UploadItemViewModel and appends it to Items; UploadParam pairs a token with an endpoint.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace PrideNo.Gui.ViewModels;

public class UploadParam
{
    public string Token;
    public string EndPoint;

    public UploadParam(string token, string endPoint)
    {
        this.Token = token;
        this.EndPoint = endPoint;
    }
}

[ObservableObject]
public partial class UploadManagerViewModel
{
    /// <summary>
    /// The toolkit generates the Items property from this field; adding to the collection notifies
    /// bound views without replacing it.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<UploadItemViewModel> _items = new();


    /// <summary>
    /// Exposed to the view as the generated PrepareUploadFileCommand; duplicate paths each get
    /// their own item.
    /// </summary>
    [RelayCommand]
    private void PrepareUploadFile(string filePath)
    {
        var item = new UploadItemViewModel(filePath);
        Items.Add(item);
    }
}
