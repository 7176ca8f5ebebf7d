/*
 * Tests that settings edited in the F10 window are written to the config file and read back by the
 * next load, and that changing bound config entries at run time either loads a preset or tunes the
 * live profile. Each test gets the base class's fresh scene and its own config folder. Entries are
 * reached through Setting<T>, which binds the same section and key as the plug-in, so assigning
 * Value goes through the plug-in's own change handling.
 */
using System.IO;
using OutwardUE5Overhaul.Presets;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

namespace OutwardUE5Overhaul.Tests
{
    public class SettingsTests : PluginTest
    {
        /// <summary>
        /// Section of the tuning entries; Setting&lt;T&gt; must use this exact name and key, or
        /// Bind returns a separate entry the plug-in never reads.
        /// </summary>
        private const string Quick = "2. Quick Tuning";

        [Fact]
        public void Save_KeepsThePresetAndTheValuesTheWindowShows_AndTheNextLoadReadsThemBack()
        {
            // Each click or slider move is followed by one frame, so the window takes it before
            // the next control is used.
            Press(KeyCode.F10);
            EngineHost.Click("Dark Fantasy");
            EngineHost.Step(Frame);
            EngineHost.Click("2. VSM & AO");
            EngineHost.Step(Frame);
            EngineHost.SetSlider("4-Cascade Shadow Distance (m)", 350f);
            EngineHost.Step(Frame);
            EngineHost.Click("3. ACES & Lens");
            EngineHost.Step(Frame);
            EngineHost.SetSlider("Post-Exposure Offset (EV)", 0.5f);
            EngineHost.Step(Frame);

            EngineHost.Click("Save Current Settings to Config");
            EngineHost.Step(Frame);

            // The file must also hold preset values the window never touched, such as
            // PointLightRangeMultiplier 1.75 from the Dark Fantasy preset.
            string file = File.ReadAllText(ConfigFile);
            Assert.Contains("VisualPreset = UE5_Dark_Fantasy_Grim", file);
            Assert.Contains("ShadowDistance = 350", file);
            Assert.Contains("PostExposureOffset = 0.5", file);
            Assert.Contains("PointLightRangeMultiplier = 1.75", file);
            Assert.Equal(350f, Plugin.ActiveProfile.ShadowDistance);
            Assert.Equal(0.5f, Plugin.ActiveProfile.PostExposureOffset);
            Assert.Equal(350f, QualitySettings.shadowDistance);
            Assert.Equal(0.5f, Scene.Grading.postExposure.value);

            // The config folder path is fixed per test instance, so the reload reads the file just
            // saved, not defaults.
            Load();
            Assert.Equal(UE5PresetType.UE5_Dark_Fantasy_Grim, Plugin.CurrentPresetType);
            Assert.Equal(350f, Plugin.ActiveProfile.ShadowDistance);
            Assert.Equal(0.5f, Plugin.ActiveProfile.PostExposureOffset);
        }

        [Fact]
        public void LiveChange_LoadsThePresetOrTunesTheLiveProfile_EqualValuesDoNothing()
        {
            // Setting the preset entry loads that preset at once: shadow distance 200 and mip bias
            // -0.32 both come from the High-FPS profile.
            Setting<UE5PresetType>("1. Preset & Controls", "VisualPreset").Value = UE5PresetType.UE5_High_FPS_Gameplay;
            Assert.Equal(UE5PresetType.UE5_High_FPS_Gameplay, Plugin.CurrentPresetType);
            Assert.Equal(200f, QualitySettings.shadowDistance);
            Assert.Equal(-0.32f, Scene.RockAlbedo.mipMapBias);

            Setting<float>(Quick, "ShadowDistance").Value = 300f;
            Assert.Equal(300f, Plugin.ActiveProfile.ShadowDistance);
            Assert.Equal(300f, QualitySettings.shadowDistance);

            // Mip bias is put back to 0.25 first, so keeping 0.25 after the exposure change shows
            // that a tuning change does not rescan textures; only the mip bias entry reaches them.
            Scene.RockAlbedo.mipMapBias = 0.25f;
            Setting<float>(Quick, "PostExposureOffset").Value = 0.4f;
            Assert.Equal(0.4f, Scene.Grading.postExposure.value);
            Assert.Equal(0.25f, Scene.RockAlbedo.mipMapBias);

            Setting<float>(Quick, "TextureMipMapBias").Value = -0.6f;
            Assert.Equal(-0.6f, Scene.RockAlbedo.mipMapBias);

            Setting<bool>(Quick, "EnableMotionBlur").Value = true;
            Scene.Profile.TryGetSettings(out MotionBlur motionBlur);
            Assert.True(motionBlur.enabled.value);

            // Assigning 300 again equals the entry's value, so no change fires and the outside
            // value 50 stays.
            QualitySettings.shadowDistance = 50f;
            Setting<float>(Quick, "ShadowDistance").Value = 300f;
            Assert.Equal(50f, QualitySettings.shadowDistance);

            // With the private _activeProfile cleared, even a real change to 400 is not applied.
            typeof(OutwardUE5OverhaulPlugin).GetField("_activeProfile", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(Plugin, null);
            Setting<float>(Quick, "ShadowDistance").Value = 400f;
            Assert.Equal(50f, QualitySettings.shadowDistance);
        }
    }
}
