using System;
using System.IO;
using System.Linq;
using PrideNo.Gui.ViewModels;
using Xunit;

namespace Client.Tests.PrideNoViewModels;

/// <summary>
/// The upload queue: each file the user picks is queued as its own entry, in order; a picked
/// file that is neither image nor video (a web wallpaper's page) shows its folder's contents.
/// </summary>
public class UploadManagerViewModelTests
{
    [Fact]
    public void PrepareUploadFile_queues_every_pick_in_order()
    {
        var manager = new UploadManagerViewModel();
        var changed = 0;
        manager.Items.CollectionChanged += (_, _) => changed++;

        manager.PrepareUploadFileCommand.Execute("/tmp/a.mp4");
        manager.PrepareUploadFileCommand.Execute("/tmp/b.png");
        manager.PrepareUploadFileCommand.Execute("/tmp/a.mp4");

        Assert.Equal(new[] { "/tmp/a.mp4", "/tmp/b.png", "/tmp/a.mp4" },
            manager.Items.Select(i => i.FilePath));
        Assert.Equal(3, changed);
    }

    [Fact]
    public void SetFile_shows_the_folder_only_for_a_file_that_is_not_image_or_video()
    {
        var dir = Directory.CreateTempSubdirectory("prideno-upload-");
        try
        {
            File.WriteAllText(Path.Combine(dir.FullName, "index.html"), "<html></html>");
            File.WriteAllText(Path.Combine(dir.FullName, "bg.PNG"), "");
            File.WriteAllText(Path.Combine(dir.FullName, "clip.mp4"), "");
            Directory.CreateDirectory(Path.Combine(dir.FullName, "assets"));
            var upload = new UploadFileViewModel();

            upload.SetFile(Path.Combine(dir.FullName, "index.html"));
            Assert.True(upload.ShowFolderFiles);
            var types = upload.FileInfos.ToDictionary(f => f.Filename, f => f.Filetype);
            // Folder, image (any case), video and other file each get their own type text.
            Assert.Equal(4, types.Count);
            Assert.Equal(4, types.Values.Distinct().Count());

            upload.SetFile(Path.Combine(dir.FullName, "clip.mp4"));
            Assert.False(upload.ShowFolderFiles);
        }
        finally
        {
            dir.Delete(true);
        }
    }
}
