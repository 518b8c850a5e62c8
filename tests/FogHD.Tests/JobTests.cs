using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace FogHD.Tests
{
    /// <summary>
    /// One test a job of ../shared/jobs.md, for each plugin, through the host's own frame step.
    /// </summary>
    public class JobTests : HostTest
    {
        [Theory]
        [InlineData("REPOVisionMod", "com.antigravity.repovision", "1.0.2", 2.5f, 180f, 0.12f)]
        [InlineData("FogHDMod", "com.garlalix.foghd", "1.0.0", 3.0f, 1000f, 0.15f)]
        public void LoadBindsTheSettingsAppliesThePatchesAndLogs(string plugin, string guid, string version, float multiplier, float range, float boost)
        {
            // Output is redirected only around Start to catch the load message, and it is restored
            // before any assertion can fail.
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            Start(plugin);
            Console.SetOut(console);

            Assert.Contains($"Fog HD v{version} loaded successfully!", log.ToString());
            Assert.Equal(Path.Combine("config", guid + ".cfg"), host.Plugin.Config.ConfigFilePath);
            // Compares the boxed defaults in bind order with object equality, so reordering the
            // Bind calls or binding a double instead of a float fails here.
            Assert.Equal(new object[] { true, false, multiplier, range, true, boost, true, true, true, true, true, true }, host.Plugin.Config.Entries.Select(e => e.BoxedValue));
            // The plugin's Harmony instance must use its GUID as its id to appear among the
            // owners.
            Assert.Contains(guid, Harmony.GetPatchInfo(AccessTools.Method(typeof(EnvironmentDirector), "FogLogic")).Owners);
        }

        [Theory]
        [InlineData("REPOVisionMod", "window \"Fog HD v1.0.2\" (50, 50, 440, 560)")]
        [InlineData("FogHDMod", "window \"Fog HD v1.0\" (50, 50, 430, 600)")]
        public void MenuOpensWithF1AndClosesByKeyOrButton(string plugin, string window)
        {
            Start(plugin);
            string open = host.Frame("F1");
            Assert.Contains(window, open);
            // While the menu is open the cursor is unlocked and visible; closing locks and hides
            // it and saves the config, which shows as the file's new write time.
            Assert.Contains("cursor None, visible", open);

            string closed = host.Frame("Insert");
            Assert.DoesNotContain("window", closed);
            Assert.Contains("cursor Locked, hidden", closed);
            Assert.Contains("config saved", closed);

            // Insert reopens the menu, so the close button can be clicked below.
            host.Frame("Insert");
            closed = host.Frame("click Закрыть меню (F1)");
            Assert.Contains("cursor Locked, hidden", closed);
            Assert.Contains("config saved", closed);
            Assert.DoesNotContain("window", host.Frame(""));
        }

        [Theory]
        [InlineData("REPOVisionMod", "slider 1: 5 (1.5-5)", "slider 2: 350 (80-350)", "[F4]: 70%", "Сброс (Рекомендуемое)", 0.12f)]
        [InlineData("FogHDMod", "slider 1: 6 (1.5-6)", "slider 2: 1500 (200-1500)", "[F4]: 80%", "Очистить всё (Clear All)", 0.15f)]
        public void MenuControlsChangeTheSettingsAndResetRestoresTheDefaults(string plugin, string multiplier, string distance, string brightness, string reset, float boost)
        {
            Start(plugin);
            // Fog options nest: with fog disabled by default Extended Fog is not drawn, and the
            // multiplier appears only once Extended Fog is on.
            Assert.DoesNotContain("Extended Fog", host.Frame("F1"));
            Assert.DoesNotContain("Множитель", host.Frame("click No Fog"));
            Assert.Contains("Множитель", host.Frame("click Extended Fog"));
            // slide counts only the sliders drawn, so 1 is now the multiplier; 9 and 9999 exceed
            // the ranges and come back as the top values.
            Assert.Contains(multiplier, host.Frame("slide 1 9"));
            Assert.Contains(distance, host.Frame("slide 2 9999"));
            host.Frame("slide 3 1");
            // slide 3 at 1 goes past the top of the boost slider, whose label then reads 70% or
            // 80%.
            Assert.Contains(brightness, host.Frame("click No Film Grain"));
            host.Frame("click Native Screen Res");
            Assert.Equal(false, Setting("DisableGrain"));
            Assert.Equal(false, Setting("NativeResolution"));

            host.Frame("click " + reset);
            Assert.Equal(true, Setting("DisableFog"));
            Assert.Equal(boost, Setting("BrightnessBoost"));
            Assert.Equal(true, Setting("DisableGrain"));
            Assert.Equal(true, Setting("NativeResolution"));
            // Dragging by 10, 20 moves the window from (50, 50) to (60, 70).
            Assert.Contains("(60, 70,", host.Frame("drag 10 20"));
        }

        [Theory]
        [InlineData("REPOVisionMod", "Туман: ВКЛЮЧЕН (Ванильный) [F2]", "fog on 0-30 m", "Main Camera 35,")]
        [InlineData("FogHDMod", "Туман: ВКЛЮЧЕН [F2]", "fog off 500-1000 m", "Main Camera 1000,")]
        public void F2FlipsTheFogAndSaves(string plugin, string notice, string fog, string farClip)
        {
            Start(plugin);
            host.Frame("");
            string on = host.Frame("F2");
            Assert.Contains(notice, on);
            // On the key's own frame FogHDMod still prints fog off at 500-1000 m, and the on state
            // comes a frame later; REPOVisionMod's far clip is the game's 30 m fog end + 5.
            Assert.Contains(fog, on);
            Assert.Contains(farClip, on);
            Assert.Contains("DisableFog = False", Saved());
            Assert.Contains("fog on", host.Frame(""));

            string off = host.Frame("F2");
            Assert.Contains("Туман: ОТКЛЮЧЕН [F2]", off);
            Assert.Contains("fog off", off);
            Assert.Contains("DisableFog = True", Saved());
        }

        [Theory]
        [InlineData("REPOVisionMod", "RETRO PIXEL (Vanilla) [F3]")]
        [InlineData("FogHDMod", "RETRO PIXEL [F3]")]
        public void F3SwitchesBetweenNativeAndPixelatedSize(string plugin, string retro)
        {
            Start(plugin);
            Assert.Contains("render texture 1920 x 1080", host.Frame(""));
            string pixel = host.Frame("F3");
            Assert.Contains("Разрешение: " + retro, pixel);
            Assert.Contains("render texture 640 x 360", pixel);
            Assert.Contains("NativeResolution = False", Saved());

            string native = host.Frame("F3");
            Assert.Contains("Разрешение: HD NATIVE [F3]", native);
            Assert.Contains("render texture 1920 x 1080", native);
            Assert.Contains("NativeResolution = True", Saved());
        }

        [Theory]
        [InlineData("REPOVisionMod", 0.15f, "ВКЛ (+15%)")]
        [InlineData("FogHDMod", 0.2f, "ВКЛ (+20%)")]
        public void F4SwitchesTheBrightnessBoost(string plugin, float boost, string notice)
        {
            Start(plugin);
            Assert.Contains("Подсветка теней: ВЫКЛ [F4]", host.Frame("F4"));
            Assert.Equal(0f, Setting("BrightnessBoost"));
            Assert.Contains("BrightnessBoost = 0", Saved());

            Assert.Contains("Подсветка теней: " + notice + " [F4]", host.Frame("F4"));
            // Turning it back on gives a fixed 0.15 or 0.2, not the defaults 0.12 or 0.15, so a
            // custom boost is lost.
            Assert.Equal(boost, Setting("BrightnessBoost"));
        }

        [Theory]
        [InlineData("REPOVisionMod", "Очистка экрана")]
        [InlineData("FogHDMod", "Очистка эффектов")]
        public void F6SetsAllSixPostEffectFlags(string plugin, string notice)
        {
            Start(plugin);
            Assert.Contains(notice + ": ВЫКЛЮЧЕНА [F6]", host.Frame("F6"));
            // All six default to true, so one F6 sets them all false; the saved DisableTopFade
            // shows that the top-fade flag is one of the six.
            Assert.All(EffectFlags(), value => Assert.Equal(false, value));
            Assert.Contains("DisableTopFade = False", Saved());

            Assert.Contains(notice + ": ВКЛЮЧЕНА [F6]", host.Frame("F6"));
            Assert.All(EffectFlags(), value => Assert.Equal(true, value));
        }

        [Theory]
        [InlineData("REPOVisionMod", "box (740, 25, 440, 36) alpha 1.00", "alpha 0.48")]
        [InlineData("FogHDMod", "box (710, 25, 500, 38) alpha 1.00", "alpha 0.98")]
        public void NotificationShowsCentredAndFadesOut(string plugin, string box, string fading)
        {
            Start(plugin);
            // Centred on the 1920-wide screen: (1920 - 440) / 2 = 740 and (1920 - 500) / 2 = 710.
            Assert.Contains(box, host.Frame("F4"));
            // wait makes only this frame 2.5 s long; Host puts the step back to 0.02 s afterward.
            Assert.Contains(fading, host.Frame("F1 wait 2.5"));
            Assert.DoesNotContain("box", host.Frame("wait 1"));
        }

        [Theory]
        [InlineData("REPOVisionMod", "fog off 144-180 m", "far clip: Main Camera 180, Top Camera 100")]
        [InlineData("FogHDMod", "fog off 500-1000 m", "far clip: Main Camera 1000, Top Camera 1000")]
        public void EveryFrameKeepsTheFogOffAndTheTopFadeHidden(string plugin, string fog, string farClip)
        {
            Start(plugin);
            string frame = host.Frame("");
            // 144 = 0.8 x 180 and 500 = 0.5 x 1000; REPOVisionMod raises only the main camera,
            // while FogHDMod raises every camera.
            Assert.Contains(fog, frame);
            Assert.Contains(farClip, frame);
            Assert.Contains("top fade hidden", frame);

            host.Frame("F1");
            host.Frame("click No Top Fade");
            Assert.Contains("top fade shown", host.Frame(""));
        }

        [Fact]
        public void FogLogicPostfixOfREPOVisionTurnsTheFogOffAndSetsTheFarClip()
        {
            Start("REPOVisionMod");
            // Traverse runs the private FogLogic outside a frame, so only the game body and its
            // postfix run: the game turns fog on and the postfix turns it off again.
            Traverse.Create(host.Director).Method("FogLogic").GetValue();
            Assert.False(RenderSettings.fog);
            Assert.Equal(144f, RenderSettings.fogStartDistance);
            Assert.Equal(180f, RenderSettings.fogEndDistance);
            Assert.Equal(180f, host.MainCamera.farClipPlane);
        }

        [Fact]
        public void FogLogicPatchOfFogHDOverridesTheDirectorAndRaisesEveryCamera()
        {
            Start("FogHDMod");
            Traverse director = Traverse.Create(host.Director);
            director.Method("FogLogic").GetValue();
            // At 0.02 s a frame the game's countdown would need over 4.5 million frames (90000 /
            // 0.02) to end, so its far clip stays on the 1000 m override.
            Assert.Equal(1000f, director.Field<float>("farClipPlaneOverride").Value);
            Assert.True(director.Field<float>("farClipPlaneOverrideTimer").Value > 90000f);
            Assert.Equal(500f, host.Director.FogStartDistanceNew);
            Assert.Equal(1000f, host.Director.FogEndDistanceNew);
            Assert.False(RenderSettings.fog);
            Assert.Equal(500f, RenderSettings.fogStartDistance);
            Assert.Equal(1000f, host.MainCamera.farClipPlane);
            Assert.Equal(1000f, host.TopCamera.farClipPlane);
        }

        [Theory]
        [InlineData("REPOVisionMod", "ambient (0.22, 0.22, 0.32, 1.00)", 100f)]
        [InlineData("FogHDMod", "ambient (0.25, 0.25, 0.35, 1.00)", 1000f)]
        public void BrightnessBoostIsAddedToTheAmbientLight(string plugin, string ambient, float topFarClip)
        {
            Start(plugin);
            // Calling LateUpdate alone shows that FogHDMod raises the top camera there to 1000,
            // while REPOVisionMod leaves it at 100.
            Traverse.Create(CameraUpdate.instance).Method("LateUpdate").GetValue();
            Assert.Equal(topFarClip, host.TopCamera.farClipPlane);
            // The boost is added to each colour channel of the game's (0.1, 0.1, 0.2): 0.12 gives
            // (0.22, 0.22, 0.32) and 0.15 gives (0.25, 0.25, 0.35).
            Assert.Contains(ambient, host.Frame(""));
            Assert.Equal(ambient, "ambient " + CameraUpdate.instance.ambientLight);
        }

        [Theory]
        [InlineData("REPOVisionMod", "render texture 640 x 360")]
        [InlineData("FogHDMod", "render texture 1600 x 900")]
        public void NativeResolutionIsKeptWhenTheGameResetsIt(string plugin, string afterConfigChange)
        {
            Start(plugin);
            Assert.Contains("render texture 1280 x 720", host.Frame("screen 1280 720"));
            Screen.width = 1600;
            Screen.height = 900;
            // Called directly, the patched ResetResolution reads the screen size at call time,
            // giving 1600.
            RenderTextureMain.instance.ResetResolution();
            Assert.Equal(1600, RenderTextureMain.instance.renderTextureWidth);

            host.Frame("F3");
            // The entry is set straight, past keys and menu; FogHDMod applies it on the next
            // frame, while REPOVisionMod stays at 640 x 360.
            host.Plugin.Config.Entries.OfType<BepInEx.Configuration.ConfigEntry<bool>>().Single(e => e.Key == "NativeResolution").Value = true;
            Assert.Contains(afterConfigChange, host.Frame(""));
        }

        [Theory]
        [InlineData("REPOVisionMod")]
        [InlineData("FogHDMod")]
        public void PostEffectsAreTurnedOffWhileTheirFlagIsSet(string plugin)
        {
            Start(plugin);
            // All flags default to true, so all five effects stay off even though the game's
            // PostProcessing.Update turns them on every frame.
            Assert.Contains("effects: Grain off, MotionBlur off, LensDistortion off, ChromaticAberration off, Vignette off", host.Frame("F1"));
            host.Frame("click No Vignette");
            Assert.Contains("effects: Grain off, MotionBlur off, LensDistortion off, ChromaticAberration off, Vignette on", host.Frame(""));
        }

        private object[] EffectFlags()
        {
            return host.Plugin.Config.Entries.Where(e => e.Section == "PostProcessing").Select(e => e.BoxedValue).ToArray();
        }
    }
}
