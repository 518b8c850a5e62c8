/*
 * Pins the thresholds, floors, caps and edge cases under the shared behaviour. Many tests start a
 * plugin with config lines, a section header then key = value, that Bind reads back at load.
 */
using UnityEngine;
using Xunit;

namespace FogHD.Tests
{
    /// <summary>
    /// The rules and branches that the jobs rest on.
    /// </summary>
    public class RuleTests : HostTest
    {
        [Theory]
        [InlineData("REPOVisionMod", 0.15f)]
        [InlineData("FogHDMod", 0.2f)]
        public void F4CountsABoostOf002AsOff(string plugin, float on)
        {
            // A boost of 0.02 still counts as off, so F4 turns it on to 0.15 or 0.2.
            Start(plugin, "[Graphics]", "BrightnessBoost = 0.02");
            host.Frame("F4");
            Assert.Equal(on, Setting("BrightnessBoost"));
        }

        /// <summary>
        /// REPOVisionMod writes the slider back only past 1 m: 180.9 keeps 180, while 182 is stored
        /// and gives a fog start of 0.8 x 182 = 145.6. FogHDMod stores 1000.5, but its fog stays at
        /// 500-1000 m.
        /// </summary>
        [Theory]
        [InlineData("REPOVisionMod", 180.9f, 180f, "fog off 144-180 m")]
        [InlineData("REPOVisionMod", 182f, 182f, "fog off 145.6-182 m")]
        [InlineData("FogHDMod", 1000.5f, 1000.5f, "fog off 500-1000 m")]
        public void DrawDistanceSliderIsWrittenBackOnlyPastOneMetreInREPOVision(string plugin, float slide, float range, string fog)
        {
            Start(plugin);
            host.Frame("F1");
            Assert.Contains(fog, host.Frame($"slide 1 {slide}"));
            Assert.Equal(range, Setting("RenderDistance"));
        }

        [Theory]
        [InlineData("REPOVisionMod", "2.5", "fog on 25-75 m", "Main Camera 80,")]
        [InlineData("REPOVisionMod", "1.5", "fog on 20-70 m", "Main Camera 75,")]
        [InlineData("FogHDMod", "3", "fog on 30-120 m", "Main Camera 1000,")]
        [InlineData("FogHDMod", "1.5", "fog on 25-120 m", "Main Camera 1000,")]
        public void ExtendedFogMultipliesTheGameFogWithFloors(string plugin, string multiplier, string fog, string farClip)
        {
            // The game's 10-30 m fog is multiplied, with floors. For REPOVisionMod the floors are
            // 20 and 70 m: 1.5 gives 15-45, raised to 20-70, with far clip 70 + 5 = 75. For
            // FogHDMod they are 25 and 120 m: 3 gives 30-90, with the end raised to 120.
            Start(plugin, "[Vision]", "DisableFog = False", "ExtendedFog = True", "FogMultiplier = " + multiplier);
            string frame = host.Frame("");
            Assert.Contains(fog, frame);
            Assert.Contains(farClip, frame);
            // A second frame gives the same range, so the multiplier does not compound.
            Assert.Contains(fog, host.Frame(""));
        }

        [Theory]
        [InlineData("REPOVisionMod", 100f, 180f)]
        [InlineData("REPOVisionMod", 5000f, 5000f)]
        [InlineData("FogHDMod", 5000f, 5000f)]
        public void FarClipIsRaisedToTheRangeButNeverLowered(string plugin, float farClip, float expected)
        {
            Start(plugin);
            // The raise targets SemiFunc.playerCameraLocal, here the top camera: 100 goes up to
            // 180, while 5000 stays.
            SemiFunc.playerCameraLocal = host.TopCamera;
            host.TopCamera.farClipPlane = farClip;
            host.Frame("");
            Assert.Equal(expected, host.TopCamera.farClipPlane);
        }

        [Theory]
        [InlineData("REPOVisionMod", "0.001", "ambient (0.10, 0.10, 0.20, 1.00)")]
        [InlineData("REPOVisionMod", "0.95", "ambient (1.00, 1.00, 1.00, 1.00)")]
        [InlineData("FogHDMod", "0.001", "ambient (0.10, 0.10, 0.20, 1.00)")]
        [InlineData("FogHDMod", "0.95", "ambient (1.00, 1.00, 1.00, 1.00)")]
        public void TinyBoostLeavesTheAmbientLightAndChannelsAreCappedAtOne(string plugin, string boost, string ambient)
        {
            // 0.1 + 0.95 and 0.2 + 0.95 both cap at 1.00.
            Start(plugin, "[Graphics]", "BrightnessBoost = " + boost);
            Assert.Contains(ambient, host.Frame(""));
        }

        [Theory]
        [InlineData("REPOVisionMod")]
        [InlineData("FogHDMod")]
        public void PixelatedSizeComesFromTheTextureWithoutAGraphicsManager(string plugin)
        {
            Start(plugin);
            // One ordinary frame runs first, and then the GraphicsManager is removed before F3.
            host.Frame("");
            GraphicsManager.instance = null;
            Assert.Contains("render texture 640 x 360", host.Frame("F3"));
        }

        [Theory]
        [InlineData("REPOVisionMod")]
        [InlineData("FogHDMod")]
        public void SavedSettingsAreReadBackAtTheNextLoad(string plugin)
        {
            Start(plugin);
            host.Frame("F2");
            host.Frame("F4");
            // The second Start reads back the DisableFog false and boost 0 that F2 and F4 saved.
            Start(plugin);
            Assert.Equal(false, Setting("DisableFog"));
            Assert.Equal(0f, Setting("BrightnessBoost"));
            Assert.Contains("fog on", host.Frame(""));
        }
    }
}
