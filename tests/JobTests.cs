using Xunit;

// Each test drives a fresh scene of the example through its typed commands. The engine stand-in is
// static, so the tests run one at a time, in this one class.
public class JobTests
{
    [Fact]
    public void GoWalksForwardAndRestartPutsThePlayerBackStill()
    {
        var scene = new Scene();
        Assert.Contains("player (0, 0.5, 0.56) NORTH walking", scene.Run("go"));
        Assert.Contains("player (0, 0.5, 0.86) NORTH walking", scene.Run("frames 5"));
        Assert.Contains("player (0, 0.5, 0.5) NORTH still", scene.Run("restart"));
    }
}
