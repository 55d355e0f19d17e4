/*
 * Checks the game's dealings with outside services: sign-in and leaderboards, achievements,
 * sharing, house ads fetched over HTTP, interstitial timing, billing, screenshots and the quit
 * dialog. Most assertions read the plug-in lines that Run returns. AdServer starts a local HTTP
 * listener and points WWW_HOST at it, so the ad list and frames come from the test process. Each
 * test that makes one disposes it with using.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class ServiceTests : HostTest
{
    [Fact]
    public void ScoresAreSubmittedAfterSignInAndAchievementsUnlockOnce()
    {
        ES2.Save(40, "mineHigh");
        ES2.Save(70, "proHigh");
        // Only modes with a saved best are submitted after sign-in, so survival, never saved, is
        // absent.
        var printed = Run("load Splash", "press HighScore ShowScores");
        Assert.Contains("GooglePlayConnection.connect", printed);
        Assert.Contains("SubmitScoreById LEADERBOARD_ID_MINE 40", printed);
        Assert.Contains("SubmitScoreById LEADERBOARD_ID_PRO 70", printed);
        Assert.DoesNotContain("LEADERBOARD_ID_SURVIVAL", printed);
        Assert.Contains("ShowLeaderBoardsUI", printed);

        Assert.Contains("ShowAchievementsUI", Run("press HighScore ShowAchievements"));
        // Achievement 1 is asked for twice but unlocked once, and 6 and 0 unlock nothing; the id
        // is read as the last word of each printed line.
        printed = Run("press HighScore SubmitAchievements 1", "press HighScore SubmitAchievements 5", "press HighScore SubmitAchievements 1",
            "press HighScore SubmitAchievements 6", "press HighScore SubmitAchievements 0");
        Assert.Equal(new[] { "ACHIEVEMENT_ID_1", "ACHIEVEMENT_ID_5" },
            printed.Split('\n').Where(l => l.Contains("UnlockAchievementById")).Select(l => l.Trim().Split(' ').Last()));
    }

    [Fact]
    public void SharingWaitsForTheFrameAndHandsOnAScreenSizedPicture()
    {
        Run("load Splash");
        // The three share requests print nothing until the next frame, when each hands over an
        // 800x480 picture and one goes to the facebook.katana package.
        Assert.DoesNotContain("StartShareIntent", Run("press HighScore PostTwitter", "press HighScore PostFB", "press HighScore ShareScreenShot"));
        var shared = Run("frames 1").Split('\n').Where(l => l.Contains("StartShareIntent")).ToArray();
        Assert.Equal(3, shared.Length);
        Assert.All(shared, l => Assert.Contains("picture 800x480", l));
        Assert.Equal(1, shared.Count(l => l.Contains("package 'facebook.katana'")));
    }

    // Serves an ad list for any .txt address and, for frame i of any .png address, a PNG header i + 1 wide.
    sealed class AdServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        public AdServer(params string[] lines)
        {
            // Binding port 0 lets the system pick a free port, which is released and then reused
            // for the HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Environment.SetEnvironmentVariable("WWW_HOST", "127.0.0.1:" + port);
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    var path = context.Request.Url.AbsolutePath;
                    // Only paths ending in .txt get the list; any other path is read as a frame,
                    // so /ad/f2.png splits at its last 'f' and its dot to give frame 2, answered
                    // with width 3.
                    var body = path.EndsWith(".txt") ? Encoding.UTF8.GetBytes(string.Join("\n", lines)) : Png(int.Parse(path.Split('f').Last().Split('.')[0]) + 1);
                    await context.Response.OutputStream.WriteAsync(body);
                    context.Response.Close();
                }
            });
        }

        /// <summary>
        /// The width is cast to a single byte, so only widths up to 255 come through.
        /// </summary>
        static byte[] Png(int width) => new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, (byte) width, 0, 0, 0, 1 };

        public void Dispose() => listener.Close();
    }

    static jAddsReader Ads => Get<jAddsReader>("AddsManger");

    [Fact]
    public void HouseAdIsDownloadedPlayedAndOpened()
    {
        using var server = new AdServer("A*x", "B*x", "Other*http://ads.example/ad/f*3*0.25*http://example.com/other-game");
        // After 185 frames the banner is shown and the third list line's three frames have
        // arrived, widths 1 to 3.
        Assert.Contains("HZBannerAd.show top", Run("load Splash", "frames 185"));
        Assert.Equal(new[] { 1, 2, 3 }, Ads.images.Select(i => i.width));

        Run("press AddsManger PlayVideoAddGlowNight", "frames 16");
        Assert.True(Find("AddsMenu").activeSelf);
        // After 16 frames of playing, the frame of width 2 is on the movie texture.
        Assert.Equal(2, Get<Renderer>("MovieTexture").sharedMaterial.mainTexture.width);
        Run("press AddsManger NoPressed");
        Assert.False(Find("AddsMenu").activeSelf);
        Assert.Contains("Application.OpenURL http://example.com/other-game", Run("press AddsManger PlayVideoAddGlowNight", "press AddsManger YesPressed"));
        Assert.False(Find("AddsMenu").activeSelf);
    }

    [Theory]
    [InlineData(false, "Other*http://ads.example/ad/f*1*1*http://other", "http://ads.example/ad/f0.png")]
    [InlineData(true, "Next*http://ads.example/next/f*1*1*http://next", "http://ads.example/next/f0.png")]
    [InlineData(false, "Short*http://ads.example/ad/f*1*1", null)]
    public void AdListLineThreeIsUsedUnlessItIsThisGameOrTooShort(bool ownGameOnLineThree, string nextLine, string firstFrame)
    {
        Run("load Game");
        // MyGameName is private, so reflection reads the game's own name to build a list that
        // names this game on line three.
        var ownName = (string) typeof(jAddsReader).GetField("MyGameName", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Ads);
        var lines = ownGameOnLineThree ? new[] { "A*x", "B*x", ownName + "*http://own/f*1*1*http://own", nextLine } : new[] { "A*x", "B*x", nextLine };
        using var server = new AdServer(lines);
        Run("load Splash", "frames 3");
        // A line with only four fields gives no frame addresses and no ad menu; when line three is
        // this game, the next line is used instead.
        Assert.Equal(firstFrame, Ads.urls?.FirstOrDefault());
        Run("press AddsManger PlayVideoAddGlowNight");
        Assert.Equal(firstFrame != null, Find("AddsMenu").activeSelf);
    }

    [Fact]
    public void InterstitialShowsAtMostEvery45Seconds()
    {
        Run("load Splash", "press GamePlay SurvivalMode", "frames 60", "crash");
        // A crash this soon after the start shows no interstitial; after another 2700 frames, 45
        // seconds at 60 frames a second, one is shown.
        Assert.DoesNotContain("HZInterstitialAd.show", Run("frames 150"));
        Run("press GamePlay SurvivalMode", "frames 2700", "crash");
        Assert.Contains("HZInterstitialAd.show", Run("frames 150"));
    }

    [Fact]
    public void PurchasesGoThroughBillingWhichAnswersUnpaid()
    {
        var printed = Run("load Splash", "press Billing RemoveAds", "press Billing BuyPoints", "frames 200");
        Assert.Contains("add.free.new.tunnels: not paid", printed);
        Assert.Contains("HZBannerAd.show top", printed);
        Assert.False(Get<GamePlayGlobal>("GamePlayGlobal").bPurchasedNoAdds);
        Assert.Equal("My Points: 0", Text("MyPointsText"));

        // paysNext pays for one purchase only, so it is set again before each paid call.
        AndroidInAppPurchaseManager.instance.paysNext = true;
        Assert.Contains("HZBannerAd.hide", Run("press Billing RemoveAds"));
        Assert.False(Ads.showAdds);
        AndroidInAppPurchaseManager.instance.paysNext = true;
        Run("press Billing BuyPoints");
        Assert.Equal("My Points: 5000", Text("MyPointsText"));

        // After paying, a fresh start shows no banner or interstitial even after a long run, and
        // the run's points add to the 5000.
        printed = Run("load Splash", "frames 200", "press GamePlay SurvivalMode", "frames 2800", "crash", "frames 200");
        Assert.DoesNotContain("HZBannerAd.show", printed);
        Assert.DoesNotContain("HZInterstitialAd", printed);
        Assert.Contains("My Points: 5", Text("MyPointsText"));
    }

    [Fact]
    public void EscapeAsksBeforeQuittingAndVSavesNumberedScreenshots()
    {
        Run("load Splash", "key V", "key V");
        foreach (var file in new[] { "Screenshot0.png", "Screenshot1.png" })
        {
            var png = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, file));
            // Bytes 16 to 23 of a PNG hold width and height big-endian: 3200 by 1920, four times
            // the 800 by 480 screen, in files numbered from 0.
            Assert.Equal(new byte[] { 0, 0, 3200 >> 8 & 255, 3200 & 255, 0, 0, 1920 >> 8 & 255, 1920 & 255 }, png.Skip(16).Take(8));
        }

        // Escape opens a dialog; answering no keeps the game running and yes quits.
        Run("key Escape", "answer no");
        Assert.False(Engine.quit);
        Assert.Contains("Application.Quit", Run("key Escape", "answer yes"));
        Assert.True(Engine.quit);
    }
}
