/*
 * Drives the game's scenes through the host's text commands, then checks menus, audio, tunnel
 * spawning, scoring and the shop by reading scene objects and captured console output. HostTest
 * resets the static state every test shares: save folder, time, screen, help flag, quit flag and
 * billing flag. It then routes Console into a buffer, so Run returns exactly what the plug-ins
 * printed during its commands. That state is static and Console is process-wide, so tests must run
 * one at a time, which the assembly attribute enforces. Helpers find objects by name in
 * Engine.Scene, so a renamed object makes First throw.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the host's levels with an empty save folder and drives them through host commands.
public abstract class HostTest : IDisposable
{
    readonly StringWriter output = new StringWriter();

    protected HostTest()
    {
        Program.Setup();
        // A fresh GUID folder per test means ES2.Exists is false for every key until the test
        // saves one, so defaults are exercised; Dispose deletes the folder.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
        // AdServer sets this to its own address; clearing it here keeps one test's server address
        // from reaching the next test.
        Environment.SetEnvironmentVariable("WWW_HOST", null);
        (Time.time, Time.timeScale) = (0, 1);
        CountDown.help = true;
        Engine.quit = false;
        AndroidInAppPurchaseManager.instance.paysNext = false;
        (Screen.width, Screen.height, Screen.dpi, SystemInfo.deviceModel) = (800, 480, 160, "PC");
        // Redirected last, so anything printed while Setup runs is not captured.
        Console.SetOut(output);
    }

    public void Dispose()
    {
        // Puts back a real, auto-flushed standard output so the test's StringWriter is not left as
        // Console.Out.
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        if (Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
    }

    // Runs host commands and returns what they printed.
    protected string Run(params string[] commands)
    {
        // Clearing first means the returned text covers only these commands, not earlier Run
        // calls.
        output.GetStringBuilder().Clear();
        foreach (var command in commands) Commands.Run(command);
        return output.ToString();
    }

    /// <summary>
    /// First throws InvalidOperationException when no object has the name.
    /// </summary>
    protected static GameObject Find(string name) => Engine.Scene.First(g => g.name == name);
    protected static T Get<T>(string name) => Find(name).GetComponent<T>();
    protected static string Text(string name) => Get<SpriteText>(name).Text;
    /// <summary>
    /// Throws NullReferenceException while the manager has no CurrentPanel, that is, before any
    /// BringIn found a matching child.
    /// </summary>
    protected static string Panel => Get<UIPanelManager>("Menus").CurrentPanel.name;
    protected static SpawnManager Spawner => Get<SpawnManager>("GamePlay");
    /// <summary>
    /// Sorted by z, so index 0 is the nearest, oldest tunnel.
    /// </summary>
    protected static GameObject[] Tunnels => Engine.Scene.Where(g => g.GetComponent<Tunnel>() is not null).OrderBy(g => g.transform.position.z).ToArray();

    // Flies until the given number of tunnels more have been added.
    protected void FlyPast(int tunnels)
    {
        // Assumes tunnels 65 apart: with the last at 130, FlyPast(2) runs frames until it reaches
        // 260. If the spawner never advances, the loop does not end.
        float last = Spawner.lastTunnelPosition + 65 * tunnels;
        while (Spawner.lastTunnelPosition < last) Engine.Frame();
    }
}

public class GameTests : HostTest
{
    [Fact]
    public void StartGoesFromSplashToTheMainMenuWithDefaultSettings()
    {
        Run("load Splash");
        // With an empty save folder, the menu starts with music and sound on, right-hand controls
        // and the player hidden.
        Assert.Equal("Main Menu", Panel);
        Assert.Equal("On", Get<UIStateToggleBtn>("MusicButton").state);
        Assert.Equal("On", Get<UIStateToggleBtn>("SoundButton").state);
        Assert.True(Get<AudioSource>("MenuMusic").isPlaying);
        Assert.Equal("Right", Text("ControlSideText"));
        Assert.False(Find("Player").activeSelf);
    }

    [Fact]
    public void SettingsAreSavedAndRestoredAtTheNextStart()
    {
        // The second load Splash rebuilds the scene, so the Off states and Left side asserted
        // below can only come from what the presses saved.
        Run("load Splash", "press GamePlay MusicOnOff", "press GamePlay SFXOnOff", "press GamePlay LeftRightPressed", "load Splash");
        Assert.Equal("Off", Get<UIStateToggleBtn>("MusicButton").state);
        Assert.Equal("Off", Get<UIStateToggleBtn>("SoundButton").state);
        Assert.False(Get<AudioSource>("MenuMusic").isPlaying);
        Assert.Equal("Left", Text("ControlSideText"));
        Assert.True(SpawnManager.controllerLeft);
    }

    [Fact]
    public void PlayingAModeLaysThreeTunnelsAndFliesTheChosenShip()
    {
        // Saved before the scene loads so the game reads it at start; index 2 shows up as the
        // single active child Model2 under Player.
        ES2.Save(2, "currentlySelectedIndex");
        var printed = Run("load Splash", "press GamePlay ProMode", "frames 1");
        Assert.Equal(new[] { 0f, 65f, 130f }, Tunnels.Select(t => t.transform.position.z));
        Assert.Equal(new[] { "Model2" }, Find("Player").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Assert.True(Get<AudioSource>("GameMusic").isPlaying);
        Assert.False(Get<AudioSource>("MenuMusic").isPlaying);
        Assert.True(Get<TutorialAnm>("TutorialHand").startAnimating);
        Assert.Contains("HZBannerAd.hide", printed);
        Assert.Equal(2, Spawner.currGameMode);
    }

    [Fact]
    public void TunnelsAreAddedAsThePlayerFliesAndTheThemeChangesAfter21()
    {
        Run("load Splash", "press GamePlay SurvivalMode");
        FlyPast(2);
        // One frame after two more tunnels, the two oldest are gone and three remain, at 130, 195
        // and 260, each with exactly one child whose name contains "ob".
        Run("frames 1");
        Assert.Equal(new[] { 130f, 195f, 260f }, Tunnels.Select(t => t.transform.position.z));
        Assert.All(Tunnels, t => Assert.Single(t.transform.Cast<Transform>(), c => c.name.Contains("ob")));
        var shades = Tunnels.Select(t => t.transform.FindChild("BlackShade(Clone)").GetComponent<Renderer>().material.color.a).ToArray();
        // The nearest tunnel's shade has started fading while the farthest is still fully opaque.
        Assert.True(shades[0] < 1);
        Assert.Equal(1, shades[2]);
        // The score label may trail the score by at most one.
        Assert.InRange(SpawnManager.currScoreInt - int.Parse(Text("ScoreText")), 0, 1);
        Assert.Equal(0, Spawner.currTheme);
        // Twenty more tunnels, twenty-two since the start, move the theme from 0 to 1.
        FlyPast(20);
        Assert.Equal(1, Spawner.currTheme);
    }

    [Fact]
    public void MineModeLaysSevenMinesInEachTunnelButTheFirst()
    {
        Run("load Splash", "press GamePlay MineMode", "frames 1");
        Assert.Equal(new[] { 0, 7, 7 }, Tunnels.Select(t => t.transform.Cast<Transform>().Count(c => c.name.StartsWith("Mine"))));
        // Relative to the tunnel at z 65, the seven mines sit 10 apart from -30 to 30.
        Assert.Equal(new[] { -30f, -20f, -10f, 0f, 10f, 20f, 30f }, Tunnels[1].transform.Cast<Transform>().Select(c => c.position.z - 65));
    }

    [Fact]
    public void PauseResumeStopAndBack()
    {
        Run("load Splash", "press GamePlay SurvivalMode", "frames 1", "press Menus BringIn Pause Menu", "press GamePlay Pause");
        // Pausing stops time and swaps game music for menu music.
        Assert.Equal(0, Time.timeScale);
        Assert.False(Get<AudioSource>("GameMusic").isPlaying);
        Assert.True(Get<AudioSource>("MenuMusic").isPlaying);
        // BackPressed while paused leaves the Pause Menu in place.
        Run("frames 1", "press GamePlay BackPressed");
        Assert.Equal("Pause Menu", Panel);
        Run("press GamePlay Resume");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Get<AudioSource>("GameMusic").isPlaying);
        // Stopping returns to the main menu, hides the player, leaves the help countdown on and
        // shows the top banner again.
        var printed = Run("press GamePlay StopGame");
        Assert.Equal("Main Menu", Panel);
        Assert.False(Find("Player").activeSelf);
        Assert.True(CountDown.help);
        Assert.Contains("HZBannerAd.show top", printed);
    }

    [Fact]
    public void GameOverSavesAndPostsTheBestOnlyWhenBeatenAndAddsPoints()
    {
        Run("load Splash", "press GamePlay SurvivalMode", "frames 10");
        // The score is forced to 1235 after ten frames so the expected values are known: this
        // first crash sets the best, saves survivalHigh, posts it and gives 124 points.
        int first = SpawnManager.currScoreInt = 1235;
        var printed = Run("crash");
        Assert.Equal("GameOverMenu", Panel);
        Assert.Equal(first.ToString(), Text("GameOverScoreText"));
        Assert.Equal(first.ToString(), Text("BestScoreText"));
        Assert.Equal(first, ES2.Load<int>("survivalHigh"));
        Assert.Contains("SubmitScoreById LEADERBOARD_ID_SURVIVAL " + first, printed);
        Assert.Equal("Points: 124", Text("PointsText"));

        // The second run's score is expected to stay below 1235, so the crash neither posts nor
        // replaces the best; My Points adds this run's points to the earlier 124, and Substring(8)
        // skips the "Points: " prefix.
        printed = Run("press GamePlay SurvivalMode", "frames 50", "crash");
        Assert.DoesNotContain("SubmitScoreById", printed);
        Assert.Equal(first.ToString(), Text("BestScoreText"));
        Assert.Equal(first, ES2.Load<int>("survivalHigh"));
        Assert.Equal("My Points: " + (124 + int.Parse(Text("PointsText").Substring(8))), Text("MyPointsText"));
    }

    [Fact]
    public void ShopUnlocksWithEnoughPointsAndTheShipIsFlownNextRun()
    {
        ES2.Save(1200, "currentCoins");
        // With 1200 points, Select3 (Craft4) is refused with a message and keeps its lock.
        var printed = Run("load Splash", "press UnlockManager Enter", "press UnlockManager Select3", "press UnlockManager UnlockItem");
        Assert.Contains("AndroidMessage Need More Points!", printed);
        Assert.NotNull(Find("Craft4").transform.FindChild("Lock"));

        // Select2 (Craft3) unlocks, leaving 200, and hides the unlock button; selector n goes with
        // Craft n+1, Item n and Model n.
        Run("press UnlockManager Select2", "press UnlockManager UnlockItem");
        Assert.Null(Find("Craft3").transform.FindChild("Lock"));
        Assert.NotNull(Find("Craft3").transform.FindChild("Icon"));
        Assert.Equal("My Points: 200", Text("MyPointsText"));
        Assert.False(Find("UnlockButton").activeSelf);

        // Reloading shows the unlock was saved as Item2 and that the bought ship is the one flown.
        Run("load Splash", "press GamePlay SurvivalMode");
        Assert.True(ES2.Load<bool>("Item2"));
        Assert.True(Find("Model2").activeSelf);
        Assert.Null(Find("Craft3").transform.FindChild("Lock"));
    }

    [Fact]
    public void TunnelPrefabsComeInRunsOfThreeFromTheTheme()
    {
        Run("load Game");
        // Set after the scene loads; of the eleven picks, the first two are t1t0, then come three
        // runs of three identical prefabs whose names start with t3t.
        Spawner.currTheme = 2;
        var picked = Enumerable.Range(0, 11).Select(_ => Spawner.GetTunnel().name).ToArray();
        Assert.Equal(new[] { "t1t0", "t1t0" }, picked.Take(2));
        foreach (int i in new[] { 2, 5, 8 })
        {
            Assert.StartsWith("t3t", picked[i]);
            Assert.Equal(picked[i], picked[i + 1]);
            Assert.Equal(picked[i], picked[i + 2]);
        }
    }

    [Fact]
    public void ThemeWrapsFromTheLastBackToTheFirst()
    {
        Run("load Splash", "press GamePlay SurvivalMode");
        // Starting at theme 2, twenty-two tunnels bring the theme back to 0.
        Spawner.currTheme = 2;
        FlyPast(22);
        Assert.Equal(0, Spawner.currTheme);
    }

    [Theory]
    [InlineData("MineMode", "mineHigh", "LEADERBOARD_ID_MINE")]
    [InlineData("ProMode", "proHigh", "LEADERBOARD_ID_PRO")]
    public void EachModeKeepsItsOwnBest(string mode, string key, string board)
    {
        // Each mode writes only its own best key and leaderboard; survivalHigh is never created.
        var printed = Run("load Splash", "press GamePlay " + mode, "frames 30", "crash");
        Assert.Equal(SpawnManager.currScoreInt, ES2.Load<int>(key));
        Assert.False(ES2.Exists("survivalHigh"));
        Assert.Contains("SubmitScoreById " + board, printed);
    }
}
