/*
 * Tests how a project's capabilities block becomes WallpaperBrowserCapabilities. Parse writes the
 * project to a temporary folder, reads it back and calls the reader's private static ParseBlock by
 * reflection with the block and an id. A key set to false is given up, and true for the
 * dedicated-process flag asks for embedded browsing. Blocks holding only arguments or non-boolean
 * flags yield the shared Undeclared instance, as does a folder with no project file.
 */
using System.Reflection;
using Newtonsoft.Json.Linq;
using WallpaperRender.Helpers;
using WallpaperRender.Models;
using Xunit;
using LogMessages = global::Resources.LogMessages;

namespace Client.Tests.Render;

// Read() first decrypts project.json through the native WallpaperHelper.dll (Windows only); here
// the capabilities block of a project folder made for the test is parsed by the reader's own
// ParseBlock.
public class CapabilityReaderTests
{
    private static WallpaperBrowserCapabilities Parse(JObject project)
    {
        var dir = Directory.CreateTempSubdirectory("caps-");
        File.WriteAllText(Path.Combine(dir.FullName, "project.json"), project.ToString());
        var root = JObject.Parse(File.ReadAllText(Path.Combine(dir.FullName, "project.json")));
        // If ParseBlock is renamed or becomes non-static, GetMethod finds nothing and the test
        // fails at this call.
        var parse = typeof(WallpaperCapabilityReader).GetMethod("ParseBlock", BindingFlags.NonPublic | BindingFlags.Static)!;
        return (WallpaperBrowserCapabilities)parse.Invoke(null, new object[] { root[ProjectCapabilityNames.JsonBlock]!, "w1" })!;
    }

    [Fact]
    public void ExplicitFalseGivesUpASwitchAndTrueRequestsTheDedicatedProcess()
    {
        var caps = Parse(new JObject
        {
            [ProjectCapabilityNames.JsonBlock] = new JObject
            {
                [LogMessages.cz()] = false,
                [LogMessages.Da()] = true,
                [ProjectCapabilityNames.DedicatedProcess] = true,
            }
        });

        // Only the key set to false is listed; the key set to true is not.
        Assert.Equal(new[] { LogMessages.cz() }, caps.RelinquishedArgumentKeys);
        Assert.True(caps.RequestsEmbeddedBrowsing);
        // The expected extra arguments are the three values joined by single spaces, in this
        // order.
        Assert.Equal(string.Join(" ", LogMessages.DB(), LogMessages.DC(), LogMessages.DD()), caps.BuildAdditionalBrowserArguments());
    }

    [Fact]
    public void ArgumentsAloneOrNonBooleanFlagsDeclareNothing()
    {
        // The flag is a string, the other key a number and the graphics entry carries only
        // arguments, so nothing here counts as a declaration.
        var caps = Parse(new JObject
        {
            [ProjectCapabilityNames.JsonBlock] = new JObject
            {
                [ProjectCapabilityNames.DedicatedProcess] = "true",
                [LogMessages.cz()] = 0,
                [ProjectCapabilityNames.Graphics] = new JObject { [ProjectCapabilityNames.ArgsProperty] = new JArray("--x") },
            }
        });

        // Assert.Same demands the shared instance itself, not an equal copy.
        Assert.Same(WallpaperBrowserCapabilities.Undeclared, caps);
    }

    [Fact]
    public void FolderWithoutProjectFileIsUndeclared()
    {
        var dir = Directory.CreateTempSubdirectory("caps-");
        // An empty folder is enough; no project file is written.
        Assert.Same(WallpaperBrowserCapabilities.Undeclared, WallpaperCapabilityReader.Read(dir.FullName, "w1"));
    }
}
