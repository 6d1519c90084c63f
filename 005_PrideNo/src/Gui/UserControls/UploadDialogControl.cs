using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// The body of the upload dialog: the files chosen for upload (<see cref="UploadManagerViewModel"/>'s
/// items); the add button picks one more and queues it.
/// </summary>
public sealed partial class UploadDialogControl : UserControl
{
    private readonly UploadManagerViewModel viewModel = App.GetService<UploadManagerViewModel>();

    public UploadDialogControl()
    {
        InitializeComponent();
        DataContext = viewModel;
    }

    private async void OnAddClick(object sender, RoutedEventArgs e)
    {
        var picker = new FileOpenPicker();
        picker.FileTypeFilter.Add("*");
        // A desktop app's picker needs its window's handle before it is shown.
        InitializeWithWindow.Initialize(picker, WindowNative.GetWindowHandle(App.GetService<MainWindow>()));
        if (await picker.PickSingleFileAsync() is { } file)
        {
            viewModel.PrepareUploadFileCommand.Execute(file.Path);
        }
    }
}
