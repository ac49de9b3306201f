/*
 * Each test runs commands through Scene.Run, the same entry Main uses, and checks the state line
 * that the last command returns, by substring or regular expression. Expected positions follow the
 * engine's fixed 0.02 s frame: at speed 3 the player moves 0.06 a frame, so n frames after go put
 * it at z 0.5 + 0.06 n. A few tests also read the engine's object list, FindObjectOfType or the
 * white flash's Animator directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Each test drives a fresh scene of the example through its commands. The engine stand-in is static,
// so the tests stay in one class, which runs them one at a time.
public class JobTests
{
    // Level 1 up to the turn at the redirect tile: take the pickup, place the turn-around sign, go again.
    static readonly string[] toRedirect = { "go", "frames 70", "restart", "build 2", "mouse 0 4.5", "hold Fire1", "go", "frames 80" };

    /// <summary>
    /// Aggregate throws away every answer but the last, so a test sees only the state after its
    /// final command, or that command's refusal if it is refused.
    /// </summary>
    static string Play(Scene scene, params string[] commands) => commands.Aggregate("", (_, command) => scene.Run(command));

    [Fact]
    public void GoWalksForwardAndRestartPutsThePlayerBackStill()
    {
        var scene = new Scene();
        // go runs one frame, 0.5 + 0.06 = 0.56; frames 5 adds 0.3 more, giving 0.86.
        Assert.Contains("player (0, 0.5, 0.56) NORTH walking", scene.Run("go"));
        Assert.Contains("player (0, 0.5, 0.86) NORTH walking", scene.Run("frames 5"));
        Assert.Contains("player (0, 0.5, 0.5) NORTH still", scene.Run("restart"));
    }

    [Fact]
    public void BuildModeShowsTheGhostOnATileAndPlacesASignFromStock()
    {
        var scene = new Scene();
        Assert.Contains("build on, ghost (3, 0, 2.5), can place | signs 0", Play(scene, "build 0", "mouse 2.6 2.6"));
        Assert.Contains("stock 0 1 0 | build on, ghost (3, 0, 2.5), cannot place | signs 1", Play(scene, "hold Fire1", "release Fire1"));
        Assert.Contains("build off, ghost hidden", Play(scene, "hold Escape", "frames 1"));
    }

    [Fact]
    public void NoSignWithoutStockOnATakenSpotOrOffTheGround()
    {
        var scene = new Scene();
        Assert.Contains("signs 0", Play(scene, "build 2", "mouse 1 1", "hold Fire1", "release Fire1"));
        Assert.Contains("ghost (0, -2, 0), cannot place | signs 0 ", Play(scene, "build 0", "mouse 9 9", "hold Fire1", "release Fire1"));
        Play(scene, "mouse 1 1", "hold Fire1", "release Fire1");
        Assert.Matches("stock 0 1 0 .* signs 1 ", Play(scene, "build 1", "hold Fire1", "release Fire1"));
    }

    [Fact]
    public void ASignCentresAndTurnsThePlayerAndTurnsItAgainLater()
    {
        var scene = new Scene();
        Assert.Contains("player (0.6, 0.5, 1.5) EAST walking", Play(scene, "build 1", "mouse 0 1.5", "hold Fire1", "go", "frames 20"));
        Assert.Contains("player (0.6, 0.5, 1.5) EAST walking", Play(scene, "restart", "go", "frames 20"));
    }

    [Fact]
    public void Fire2OverASignTakesItBackOnlyWhileThePlayerStands()
    {
        var scene = new Scene();
        Assert.Matches("stock 1 0 0 .* signs 1 ", Play(scene, "build 1", "mouse 0 2.5", "hold Fire1", "go", "hold Fire2"));
        Assert.Matches("stock 1 1 0 .* signs 0 ", Play(scene, "restart", "frames 1"));
        // Fire2 stays held across calls, so the sign is taken back on the first frame after
        // restart stops the player.
        Assert.Contains(Engine.objects, o => o.name == "PickupEffect(Clone)");
    }

    [Fact]
    public void ARedirectTileTurnsOnlyAPlayerArrivingInItsDirection()
    {
        var scene = new Scene();
        // go plus frames 70 is 71 frames: 0.5 + 71 × 0.06 = 4.76, still facing NORTH.
        Assert.Contains("player (0, 0.5, 4.76) NORTH", Play(scene, "go", "frames 70"));
        Assert.Contains("player (0.54, 0.5, 3.5) EAST", Play(scene, toRedirect));
    }

    [Fact]
    public void APickupAddsItsSignLeavesTheEffectAndIsGone()
    {
        var scene = new Scene();
        Assert.Contains("stock 1 1 1", Play(scene, "go", "frames 15"));
        Assert.Null(Component.FindObjectOfType<Pickup>());
        Assert.Contains(Engine.objects, o => o.name == "PickupEffect(Clone)");
    }

    [Fact]
    public void AtTheGoalNextLevelClearsUpAndShowsTheNextOrTheEnd()
    {
        var scene = new Scene();
        // At the start the button is hidden, so next is refused without running a frame.
        Assert.Equal("the next-level button is hidden", scene.Run("next"));
        Play(scene, toRedirect);
        Assert.Contains("next shown", scene.Run("frames 55"));
        Assert.Matches(@"level 2 \| player \(0, 0.5, 0.5\) NORTH still \| stock 0 0 0 .* signs 0 \| next hidden, tutorial hidden, end hidden",
            scene.Run("next"));
        Assert.Null(Component.FindObjectOfType<LTile>());
        Assert.NotNull(Component.FindObjectOfType<Pickup>());
        Assert.True(scene.whiteFlash.GetBool("Flash"));
        Assert.Matches("level 2 .* end shown", Play(scene, "hold Q", "hold P", "hold A"));
    }

    [Fact]
    public void HoldingEscapeFillsTheClockAndQuitsButLettingGoEarlyDoesNot()
    {
        var scene = new Scene();
        // hold Escape runs one frame and frames 24 another 24; 25 × 0.02 s is half of the 1 s
        // gameQuitTimer.
        Assert.Contains("clock 0.50, quit no", Play(scene, "hold Escape", "frames 24"));
        Assert.Contains("clock hidden, quit no", scene.Run("release Escape"));
        // This time up to 61 frames may pass, more than the 50 that 1 s takes; the loop stops at
        // the quitting frame.
        Assert.Contains("quit yes", Play(scene, "hold Escape", "frames 60"));
        // A new Scene clears the quit flag that the previous one set.
        Assert.Contains("quit yes", new Scene().Run("exit"));
    }

    [Fact]
    public void TheDoorOpensOnlyOnceNoButtonIsStillNeeded()
    {
        var scene = new Scene();
        Assert.Contains("door shut", scene.Run("press"));
        Assert.Contains("door open", scene.Run("press"));
    }
}
