using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PrideNo.Services;
using Serilog;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// One file download, made by DownloadManagerViewModel.PrepareDownloadViewModel(id, url) and
/// cached there by id while it runs. The file goes to FilePath; the owner moves it where it
/// belongs in its FinishedHandler.
/// Status: 0 waiting, 1 downloading, 100 finished (DownloadProgressConverter).
/// </summary>
public partial class DownloadItemViewModel : ObservableObject
{
    public string Id { get; }

    public string Url { get; }

    public string FilePath { get; }

    /// <summary>
    /// What the owner downloads this for (a WallpaperInfo, or the review report's arguments).
    /// </summary>
    public object? Extra { get; set; }

    [ObservableProperty]
    private int _status;

    [ObservableProperty]
    private int _progress;

    public event EventHandler<int>? ProgressHandler;

    public event EventHandler<DownloadItemViewModel>? FinishedHandler;

    public event EventHandler<string>? ErrorHandler;

    private CancellationTokenSource? _cancellation;

    public DownloadItemViewModel(string id, string url, string filePath)
    {
        Id = id;
        Url = url;
        FilePath = filePath;
    }

    [RelayCommand]
    private async Task Download()
    {
        _cancellation?.Cancel();
        var cancellation = _cancellation = new CancellationTokenSource();
        Status = 1;
        Progress = 0;
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            using var downloader = App.GetService<DefaultDownloadService>().CreateDownloader();
            downloader.DownloadProgressChanged += (_, e) =>
            {
                var progress = (int)e.ProgressPercentage;
                if (progress == Progress) return;
                Progress = progress;
                ProgressHandler?.Invoke(this, progress);
            };
            await downloader.DownloadFileTaskAsync(Url, FilePath, cancellation.Token);
            cancellation.Token.ThrowIfCancellationRequested();
            Status = 100;
            Progress = 100;
            FinishedHandler?.Invoke(this, this);
        }
        catch (OperationCanceledException)
        {
            Status = 0;
            Log.Information("[DownloadItemViewModel] download {Id} cancelled", Id);
        }
        catch (Exception e)
        {
            Status = 0;
            Log.Error(e, "[DownloadItemViewModel] download {Id} failed", Id);
            ErrorHandler?.Invoke(this, e.Message);
        }
    }

    /// <summary>
    /// Continues an unfinished download (it starts over); a finished one has nothing left to do,
    /// even after its owner moved the file away.
    /// </summary>
    [RelayCommand]
    private async Task Resume()
    {
        if (Status == 100)
        {
            return;
        }
        await Download();
    }

    [RelayCommand]
    private Task Cancel()
    {
        _cancellation?.Cancel();
        Status = 0;
        return Task.CompletedTask;
    }
}
