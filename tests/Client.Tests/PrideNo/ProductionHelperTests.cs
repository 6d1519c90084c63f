/*
 * Pins down ProductionHelper.ConvertDisplayStatus: which states share the Running text, and that
 * anything else unmatched falls back to the null text.
 */
using PrideNo.Helpers;
using Xunit;

namespace Client.Tests.PrideNo;

public class ProductionHelperTests
{
    [Fact]
    public void StatusesAreGroupedIntoTheirTexts_AndUnknownOnesGetTheNoInfoText()
    {
        var running = ProductionHelper.ConvertDisplayStatus("Running");
        var noInfo = ProductionHelper.ConvertDisplayStatus(null);

        // The active states share one text; Paused is among them, Stopped is not.
        foreach (var active in new[] { "Created", "Loading", "Paused", "Stopping" })
            Assert.Equal(running, ProductionHelper.ConvertDisplayStatus(active));
        var others = new[] { "Initializing", "Stopped", "Error", "Disposed" }.Select(ProductionHelper.ConvertDisplayStatus).ToList();
        // Six distinct texts (four others, Running's, no-info) means none of the others share a
        // text.
        Assert.Equal(6, others.Append(running).Append(noInfo).Distinct().Count());

        // Matching is exact and case-sensitive.
        Assert.Equal(noInfo, ProductionHelper.ConvertDisplayStatus("running"));
        Assert.Equal(noInfo, ProductionHelper.ConvertDisplayStatus("Deleted"));
    }
}
