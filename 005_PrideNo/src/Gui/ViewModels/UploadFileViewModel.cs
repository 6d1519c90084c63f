/*
 * Given a chosen path, decides whether to show a listing of its folder. A file that is neither an
 * image nor a supported video triggers GetSameFolderFiles, which clears FileInfos and refills it
 * with one entry per directory entry, each labelled as folder, image, video or other.
 * ShowFolderFiles becomes true only when that listing is not empty.
 */
using System.Collections.ObjectModel;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using Common.Extensions;
using Resources;

namespace PrideNo.Gui.ViewModels;
using StringTable = Resources.StringTable;

[ObservableObject]
public partial class UploadFileViewModel
{
    /// <summary>
    /// 选择的文件路径
    /// </summary>
    [ObservableProperty] private string _filepath;
    [ObservableProperty] private bool _showFolderFiles;
    /// <summary>
    /// Cleared and refilled in place on each listing, so bound views see a Clear followed by one
    /// Add per entry.
    /// </summary>
    [ObservableProperty] private ObservableCollection<FileInfoViewModel> _fileInfos;

    public UploadFileViewModel()
    {
        FileInfos     =  new ObservableCollection<FileInfoViewModel>();
        ShowFolderFiles    = false;
    }

    public void SetFile(string filepath)
    {
        Filepath = filepath;
        var fileInfo = new FileInfo(filepath);
        // Images and supported videos skip the listing, so FileInfos keeps whatever it held before
        // while ShowFolderFiles becomes false.
        if (!fileInfo.IsImage() && !fileInfo.IsSupportVideo())
        {
            GetSameFolderFiles(fileInfo);
            if (FileInfos.Count > 0)
            {
                ShowFolderFiles = true;
                return;
            }
        }

        ShowFolderFiles = false;
    }

    public void GetSameFolderFiles(FileInfo file)
    {
        FileInfos.Clear();
        var di = file.Directory;
        // A null or missing parent directory leaves FileInfos empty after the Clear.
        if (di is { Exists: true })
        {
            var fileSystemInfos = di.GetFileSystemInfos();
            if (fileSystemInfos == null) return;
            foreach (var info in fileSystemInfos)
            {
                var model = new FileInfoViewModel();
                switch (info)
                {
                    case DirectoryInfo:
                    {
                        model.Filetype = StringTable.CachedString2334();
                        model.Filename = info.Name;
                        break;
                    }
                    case FileInfo:
                    {
                        var fi = info as FileInfo;
                        // 更新文件信息
                        if (fi.IsImage()) //拓展名在常见图片拓展名中
                            model.Filetype = StringTable.CachedString2076();
                        else if (fi.IsSupportVideo()) //拓展名在常见视频拓展名中
                            model.Filetype = StringTable.CachedString2077();
                        else
                            model.Filetype = StringTable.StringAt1809();
                        model.Filename = fi.Name;
                        break;
                    }
                }
            
                // Entries are added unsorted, in the order GetFileSystemInfos returns them, and
                // the selected file itself is included.
                FileInfos.Add(model);
            }
        }
    }
}
