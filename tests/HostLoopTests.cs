/*
 * Runs the plugin through the host's frame loop: hotkeys, window focus, scene loads and camera
 * moves. Time is advanced with Frames or with single EngineHost.Step calls. The tests expect
 * applies to be timed: deferred after a scene load, held back while the window is unfocused and
 * for half a second after focus returns, and redone on an interior crossing only when the camera
 * actually crosses. Setting shadowDistance to 50 works as a marker; seeing 280, the overhaul
 * value, shows that an apply has landed.
 */
using OutwardUE5Overhaul.Pipeline;
using OutwardUE5Overhaul.Presets;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Xunit;

namespace OutwardUE5Overhaul.Tests
{
    public class HostLoopTests : PluginTest
    {
        [Fact]
        public void ABToggle_GoesToVanillaAndBackToTheLastOverhaulPreset()
        {
            Plugin.LoadPreset(UE5PresetType.UE5_Dark_Fantasy_Grim);

            // The first F11 switches to Vanilla, with Vanilla's 150 m shadows. The second returns
            // to the preset loaded before it (Grim, 280 m), not to a default preset.
            Press(KeyCode.F11);
            Assert.Equal(UE5PresetType.Vanilla_Original, Plugin.CurrentPresetType);
            Assert.False(Plugin.IsOverhaulEnabled);
            Assert.Equal(150f, QualitySettings.shadowDistance);

            Press(KeyCode.F11);
            Assert.Equal(UE5PresetType.UE5_Dark_Fantasy_Grim, Plugin.CurrentPresetType);
            Assert.True(Plugin.IsOverhaulEnabled);
            Assert.Equal(280f, QualitySettings.shadowDistance);
        }

        [Fact]
        public void Borderless_ExclusiveFullscreenTurnsBorderless_WindowedAndSettingOffLeftAlone()
        {
            Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);

            Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
            // Losing focus and getting it back turns exclusive fullscreen into borderless
            // FullScreenWindow. A scene load does the same, as checked below.
            EngineHost.SetFocus(false);
            EngineHost.SetFocus(true);
            Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);

            Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
            SceneManager.LoadScene("Berg");
            Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);

            // A windowed game with fullScreen off keeps Windowed, even through a full apply.
            Screen.fullScreen = false;
            Screen.fullScreenMode = FullScreenMode.Windowed;
            Frames(0.5f);
            Plugin.ApplyAllGraphicsImmediate(false);
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);

            // With the protection setting off, exclusive fullscreen survives a focus round trip
            // and an apply.
            Setting<bool>("1. Preset & Controls", "BorderlessAltTabProtection").Value = false;
            Screen.fullScreen = true;
            Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
            EngineHost.SetFocus(false);
            EngineHost.SetFocus(true);
            Frames(0.5f);
            Plugin.ApplyAllGraphicsImmediate(false);
            Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
        }

        [Fact]
        public void FocusGate_WhileUnfocusedAndForHalfASecondAfter_NothingChanges()
        {
            QualitySettings.shadowDistance = 50f;
            // While unfocused, nothing moves anything: a scene load, both hotkeys, the game's own
            // RefreshQuality and 2.5 s of frames. The preset, the 50 m marker and the legacy bloom
            // all stay, and nothing is drawn.
            EngineHost.SetFocus(false);
            SceneManager.LoadScene("Berg");
            Press(KeyCode.F10);
            Press(KeyCode.F11);
            Scene.CameraQuality.RefreshQuality();
            Frames(2.5f);
            Assert.Equal(UE5PresetType.UE5_Lumen_Nanite_2026, Plugin.CurrentPresetType);
            Assert.Equal(50f, QualitySettings.shadowDistance);
            Assert.True(Scene.LegacyBloom.enabled);
            Assert.Empty(EngineHost.Drawn);

            EngineHost.SetFocus(true);
            // A quarter second after focus returns is still inside the hold. F11 is ignored, and
            // so is an explicit full apply.
            Frames(0.25f);
            Press(KeyCode.F11);
            Plugin.ApplyAllGraphicsImmediate(true);
            Assert.Equal(UE5PresetType.UE5_Lumen_Nanite_2026, Plugin.CurrentPresetType);
            Assert.Equal(50f, QualitySettings.shadowDistance);

            // Half a second after refocus the held-back apply lands, and the marker becomes 280.
            Frames(0.25f);
            Assert.Equal(280f, QualitySettings.shadowDistance);
        }

        [Fact]
        public void SceneLoad_AppliesAtHalfASecondAndTwoSeconds_LevelLoadOnceAfterPointSix()
        {
            QualitySettings.shadowDistance = 50f;
            SceneManager.LoadScene("Berg");
            // The first scene-load apply lands between 0.45 s and 0.5125 s after the load.
            Frames(0.45f);
            Assert.Equal(50f, QualitySettings.shadowDistance);
            Frames(0.0625f);
            Assert.Equal(280f, QualitySettings.shadowDistance);

            QualitySettings.shadowDistance = 50f;
            // The second lands between 1.95 s (0.5125 + 1.4375) and 2.0125 s, so at about two
            // seconds.
            Frames(1.4375f);
            Assert.Equal(50f, QualitySettings.shadowDistance);
            Frames(0.0625f);
            Assert.Equal(280f, QualitySettings.shadowDistance);

            QualitySettings.shadowDistance = 50f;
            // Once the level loader reports done, one more apply lands between 0.55 s and 0.6125
            // s.
            Scene.LevelLoader.IsOverallLoadingDone = true;
            Frames(0.55f);
            Assert.Equal(50f, QualitySettings.shadowDistance);
            Frames(0.0625f);
            Assert.Equal(280f, QualitySettings.shadowDistance);

            QualitySettings.shadowDistance = 50f;
            // A further second with no change shows that the level-load apply runs once only.
            Frames(1f);
            Assert.Equal(50f, QualitySettings.shadowDistance);
        }

        [Fact]
        public void InteriorCrossing_ReappliesGiAndCamerasOncePerCrossing()
        {
            // Moving into the inn switches to interior values. Ambient is 1.08 × the vanilla
            // 0.25/0.28 (0.27, 0.3024) instead of 1.15 × outdoors. Post exposure is 0.21, which is
            // 0.06 above the outdoor 0.15.
            Scene.Camera.transform.position = Scene.Inn.transform.position;
            EngineHost.Step(Frame);
            Assert.Equal(AmbientMode.Trilight, RenderSettings.ambientMode);
            Assert.Equal(0.30f, RenderSettings.reflectionIntensity);
            AssertColor(0.27f, 0.27f, 0.3024f, RenderSettings.ambientSkyColor);
            Assert.Equal(0.21f, Scene.Grading.postExposure.value, 3);

            // A value changed by hand survives the next frame, so nothing is reapplied while the
            // camera stays on one side.
            RenderSettings.reflectionIntensity = 0.9f;
            EngineHost.Step(Frame);
            Assert.Equal(0.9f, RenderSettings.reflectionIntensity);

            // Stepping back outside is a crossing and restores the outdoor values: reflections 1,
            // ambient 0.2875/0.322, exposure 0.15.
            Scene.Camera.transform.position = new Vector3(0f, 2f, -6f);
            EngineHost.Step(Frame);
            Assert.Equal(1f, RenderSettings.reflectionIntensity);
            AssertColor(0.2875f, 0.2875f, 0.322f, RenderSettings.ambientSkyColor);
            Assert.Equal(0.15f, Scene.Grading.postExposure.value, 3);
        }

        [Fact]
        public void Interior_IsAnInteriorAreaOrBelowTheCaves()
        {
            // The scene camera starts outdoors. A camera at y = −151 counts as interior by height
            // alone.
            Assert.False(LumenGIEngine.IsCameraInInterior(Scene.Camera));
            Scene.Camera.transform.position = new Vector3(0f, -151f, 0f);
            Assert.True(LumenGIEngine.IsCameraInInterior(Scene.Camera));
            Scene.Camera.transform.position = new Vector3(109f, 4f, 91f);
            // Passed null, the check is expected to report interior while the scene camera stands
            // at (109, 4, 91).
            Assert.True(LumenGIEngine.IsCameraInInterior(null));
        }
    }
}
