using PrideNo.Gui.ViewModels;
using Xunit;

namespace Client.Tests.PrideNoViewModels;

/// <summary>
/// The upload queue: each file the user picks is queued as its own entry, in order.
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
}
