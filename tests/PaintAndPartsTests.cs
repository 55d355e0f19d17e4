/*
 * Checks the paint scene's craft switching, substance properties and icon colours, where the
 * tutorial hand is placed for different screens and devices, and the effects that run alongside a
 * game, using HostTest's commands and lookups.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PaintAndPartsTests : HostTest
{
    /// <summary>
    /// Craft numbers pick renderers named Spacecraft01 to Spacecraft06; the cast requires their
    /// shared material to be a ProceduralMaterial.
    /// </summary>
    static ProceduralMaterial Substance(int craft) => (ProceduralMaterial) Get<Renderer>("Spacecraft0" + craft).sharedMaterial;

    [Fact]
    public void PaintButtonsSwitchCraftAndSubstanceAndIconsFollow()
    {
        Run("load Paint", "gui 5");
        // The angle is taken right after gui 5 picks craft 5, so the turn over the next 60 frames,
        // 15.25 degrees, can be measured; the preview matches it.
        float turned = Find("Craft1").transform.eulerAngles.y;
        Run("frames 60");
        Assert.Equal(new[] { "Craft5" }, Enumerable.Range(1, 6).Select(i => Find("Craft" + i)).Where(c => c.activeInHierarchy).Select(c => c.name));
        Assert.Same(Substance(5), Get<Renderer>("Preview").sharedMaterial);
        Assert.Equal(5f, Substance(3).GetProceduralFloat("Select_Model"));
        Substance(5).SetProceduralColor("Parts_Color", new Color(0, 1, 0));
        // After a frame, icon 5 takes craft 5's Parts_Color and every other icon takes its
        // Glass_Color.
        Run("frames 1");
        Assert.Equal(new Color(0, 1, 0), Get<GUITexture>("Icon5").color);
        Assert.All(new[] { 1, 2, 3, 4, 6 }, i => Assert.Equal(Substance(5).GetProceduralColor("Glass_Color"), Get<GUITexture>("Icon" + i).color));
        Assert.Equal(15.25f, Find("Craft1").transform.eulerAngles.y - turned, 2);
        Assert.Equal(Find("Craft1").transform.eulerAngles.y, Find("Preview").transform.eulerAngles.y);
    }

    [Theory]
    [InlineData("gui Select_Model 2.5", "Select_Model", "2.5")]
    [InlineData("gui Parts_Color 40,30", "Parts_Color", "RGBA(0, 0, 0, 0)")]
    [InlineData("gui Pattern 2", "Pattern", "2")]
    public void EachPropertyKindHasItsControl(string command, string property, string expected)
    {
        Run("load Paint", command);
        // Each control writes its value into craft 3's substance, and the textures are rebuilt so
        // none stay outdated.
        Assert.Equal(expected, Substance(3).values[property].ToString());
        Assert.False(Substance(3).texturesOutdated);
    }

    [Theory]
    [InlineData(480, 160, "PC", false, 86)]
    [InlineData(800, 160, "PC", false, 87)]
    [InlineData(480, 160, "iPad4,1", true, -88)]
    [InlineData(800, 0, "PC", false, 86)]
    public void DeviceSizePlacesTheTutorialHand(int height, int dpi, string model, bool left, float handX)
    {
        // Saved before loading because the game reads the side at start; the iPad row with left
        // controls is the one that puts the hand at -88.
        if (left) ES2.Save(true, "controllerLeft");
        Run($"screen 800 {height} {dpi} {model}", "load Splash");
        Assert.Equal(new Vector3(handX, -50, 0).ToString(), Find("TutorialHand").transform.position.ToString());
    }

    [Fact]
    public void HandGestureFpsSunAndTunnelColliderRunWithTheGame()
    {
        Run("load Splash", "press GamePlay SurvivalMode", "frames 60");
        var hand = Get<TutorialAnm>("TutorialHand");
        Assert.True(hand.startAnimating);
        Assert.NotEqual(86, hand.transform.position.x);
        Assert.Equal("60.00 FPS", Text("FPSText"));
        Assert.Equal(Find("Player").transform.position.z, Find("TunnelCollider").transform.position.z);
        // Sun intensity follows a cosine with a 20-second period, from -0.7 to 0.3.
        Assert.Equal(Math.Cos(Time.time / 20 * 2 * Math.PI) * 0.5 - 0.2, Get<Light>("Sun").intensity, 4);
        // By 230 frames the hand animation has ended and the hand is parked at y -5000.
        Run("frames 170");
        Assert.False(hand.startAnimating);
        Assert.Equal(-5000, hand.transform.position.y);
    }
}
