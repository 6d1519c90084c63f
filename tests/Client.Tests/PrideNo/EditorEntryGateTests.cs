/*
 * Checks EditorEntryGate's channel test. Null and blank channels are not gated, and the match
 * against StringTable.qi() ignores case but not extra text. For this build's channel, the editor
 * entry is visible and not hidden.
 */
using Microsoft.UI.Xaml;
using PrideNo.Helpers;
using Xunit;
using StringTable = global::Resources.StringTable;

namespace Client.Tests.PrideNo;

public class EditorEntryGateTests
{
    [Fact]
    public void OnlyTheGrayscaleChannelIsGated_AndAnotherChannelAlwaysShowsTheEditorEntry()
    {
        Assert.False(EditorEntryGate.IsGatedChannel(null));
        Assert.False(EditorEntryGate.IsGatedChannel("  "));
        // Upper-casing the channel still matches, so the comparison ignores case.
        Assert.True(EditorEntryGate.IsGatedChannel(StringTable.qi().ToUpperInvariant()));
        Assert.False(EditorEntryGate.IsGatedChannel(StringTable.qi() + "-beta"));

        // This build's channel is not the gated one: the entry shows whatever the settings say.
        Assert.False(EditorEntryGate.IsGatedChannel(global::Common.Utils.PackageUtils.AppChannel));
        Assert.Equal(Visibility.Visible, EditorEntryGate.GetCurrentVisibility());
        Assert.False(EditorEntryGate.ShouldHide());
    }
}
