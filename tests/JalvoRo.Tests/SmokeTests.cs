using Xunit;

namespace JalvoRo.Tests;

public class SmokeTests
{
    [Fact]
    public void ProgramAssemblyLoads()
    {
        Assert.Equal("JalvoRo", typeof(JalvoRo.ResponsiveForm).Assembly.GetName().Name);
    }
}
