/*
 * Packs a wallpaper folder into a password-protected package with WallpaperPackageService and
 * extracts it again. It also checks that a failed save with deleteSource keeps the source. Each
 * test works in its own temp folder, deleted in Dispose; the package file itself is deleted by the
 * test.
 */
using global::Common.Helpers;
using global::Common.Services;
using Xunit;

namespace Client.Tests.Common;

public class PackageTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("pkg-tests").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public async Task FolderIsPackedWithItsMetadataAndExtractsBackWithThePassword()
    {
        DirectoryHelper.MakeSureDirectory();
        var source = Directory.CreateDirectory(Path.Combine(_dir, "my-wallpaper")).FullName;
        File.WriteAllText(Path.Combine(source, "main.txt"), "scene");
        Directory.CreateDirectory(Path.Combine(source, "assets"));
        File.WriteAllBytes(Path.Combine(source, "assets", "a.bin"), [1, 2, 3]);
        var service = new WallpaperPackageService();
        // The id passed here comes back as the package password.
        var generator = service.CreatePackageGenerator("pkg-1");
        WallpaperGeneratePackagingResult raised = null;
        generator.PackageResult += (_, r) => raised = r;

        // Given a file inside the folder with isDirectory true, the whole folder is packed and
        // that file is recorded as originalfile.
        var result = await generator.GenerateCustomPackageAsync(Path.Combine(source, "main.txt"), isDirectory: true);
        var extracted = await service.ExtractCustomPackageAsync(result.savepath, Path.Combine(_dir, "out"), result.password);

        Assert.True(result.success, result.ErrorMessage);
        // The PackageResult event carries the same result object the call returns.
        Assert.Same(result, raised);
        Assert.Equal("pkg-1", result.password);
        Assert.Equal(new FileInfo(result.savepath).Length, result.size);
        Assert.Equal("main.txt", extracted.data.originalfile);
        var files = Directory.GetFiles(extracted.path, "*", SearchOption.AllDirectories);
        Assert.Contains(files, f => f.EndsWith("main.txt") && File.ReadAllText(f) == "scene");
        Assert.Contains(files, f => f.EndsWith("a.bin") && File.ReadAllBytes(f).SequenceEqual(new byte[] { 1, 2, 3 }));
        // The package is removed here, because Dispose only removes the temp folder.
        File.Delete(result.savepath);
    }

    [Fact]
    public async Task FailedSaveKeepsTheSourceFolder()
    {
        DirectoryHelper.MakeSureDirectory();
        var source = Directory.CreateDirectory(Path.Combine(_dir, "kept-wallpaper")).FullName;
        File.WriteAllText(Path.Combine(source, "main.txt"), "scene");
        var generator = new WallpaperPackageService().CreatePackageGenerator("pkg-2");
        var first = await generator.GenerateCustomPackageAsync(Path.Combine(source, "main.txt"), isDirectory: true);
        File.Delete(first.savepath);
        // A folder at the package path makes the second save fail, since the same source gives the
        // same path.
        Directory.CreateDirectory(first.savepath);

        var result = await generator.GenerateCustomPackageAsync(Path.Combine(source, "main.txt"), isDirectory: true, deleteSource: true);

        // Removed before the asserts so a failure does not leave the folder behind.
        Directory.Delete(first.savepath);
        Assert.False(result.success);
        Assert.True(File.Exists(Path.Combine(source, "main.txt")));
    }
}
