using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// The body of the upload dialog: the files chosen for upload.
/// </summary>
public sealed partial class UploadDialogControl : UserControl
{
    public UploadDialogControl()
    {
        DataContext = App.GetService<UploadManagerViewModel>();
        Content = new ListView();
    }
}
