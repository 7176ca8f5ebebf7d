/*
 * Checks plugin startup against a config file written before Load. It covers which settings get
 * bound and saved back, which preset loads and how Quick Tuning values merge into it, and that
 * each game quality method listed carries a postfix owned by the plugin's GUID. It also checks the
 * startup log line. The second test shows a Vanilla start that ignores Quick Tuning overrides and
 * an A/B toggle with no earlier overhaul preset to return to.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using OutwardUE5Overhaul.Presets;
using UnityEngine;
using Xunit;

namespace OutwardUE5Overhaul.Tests
{
    public class LoadTests : PluginTest
    {
        /// <summary>
        /// These are the game quality methods that must each carry the plugin's postfix after Load.
        /// They are resolved by name through AccessTools, so a renamed method resolves to null.
        /// </summary>
        private static readonly MethodInfo[] HookedMethods =
        {
            AccessTools.Method(typeof(CameraQuality), "Start"),
            AccessTools.Method(typeof(CameraQuality), "RefreshQuality"),
            AccessTools.Method(typeof(CameraQuality), "RefreshBrightness"),
            AccessTools.Method(typeof(CameraQuality), "DelayedEnabledSSShadows"),
            AccessTools.Method(typeof(EnvironmentConditions), "UpdateAtmosphere"),
            AccessTools.Method(typeof(LightQuality), "Start"),
            AccessTools.Method(typeof(LightQuality), "InitLightSettings"),
            AccessTools.Method(typeof(TerrainQualityManager), "ProcessQuality"),
            AccessTools.Method(typeof(TerrainMeshQualityManager), "ProcessQuality"),
            AccessTools.Method(typeof(WaterQuality), "ProcessQuality"),
        };

        [Fact]
        public void Load_BindsSettingsLoadsThePresetWithQuickTuningPatchesAndLogs()
        {
            // The preset line is left out on purpose, so the default preset is expected to load.
            // Only two Quick Tuning values are overridden.
            File.WriteAllText(ConfigFile, "[2. Quick Tuning]\nShadowDistance = 333\nEnableMotionBlur = true\n");
            Load();

            // Counting non-comment "key = value" lines gives the number of settings written back.
            // Eleven are expected, including the two that were pre-written.
            string[] settings = File.ReadAllLines(ConfigFile).Where(line => !line.StartsWith("#") && line.Contains(" = ")).ToArray();
            Assert.Equal(11, settings.Length);
            Assert.Contains("VisualPreset = UE5_Lumen_Nanite_2026", settings);
            Assert.Contains("StudioUIHotkey = F10", settings);
            Assert.Contains("InstantVanillaABToggleHotkey = F11", settings);
            Assert.Contains("PostExposureOffset = 0.15", settings);
            Assert.Contains("ShadowDistance = 333", settings);

            Assert.Equal(UE5PresetType.UE5_Lumen_Nanite_2026, Plugin.CurrentPresetType);
            Assert.True(Plugin.IsOverhaulEnabled);
            // The file's 333 replaces the preset's shadow distance, and motion blur is switched
            // on. The mip bias −0.32 still comes from the preset itself.
            Assert.Equal(333f, Plugin.ActiveProfile.ShadowDistance);
            Assert.True(Plugin.ActiveProfile.EnableMotionBlur);
            Assert.Equal(-0.32f, Plugin.ActiveProfile.TextureMipMapBias);

            foreach (MethodInfo method in HookedMethods)
            {
                Assert.Contains(Harmony.GetPatchInfo(method).Postfixes, patch => patch.owner == OutwardUE5OverhaulPlugin.GUID);
            }
            Assert.Contains("Initialized! Active Preset: UE5 Lumen & Neural Ray-Reconstruction 2026. Press F10 for UE5 Studio UI, F11", Log.ToString());
        }

        [Fact]
        public void Load_OfVanillaKeepsItsOwnValuesAndTheToggleReturnsToTheDefaultPreset()
        {
            // A Vanilla start with ShadowDistance 333 in the file still reports 150, so Quick
            // Tuning does not reach Vanilla.
            File.WriteAllText(ConfigFile, "[1. Preset & Controls]\nVisualPreset = Vanilla_Original\n[2. Quick Tuning]\nShadowDistance = 333\n");
            Load();

            Assert.False(Plugin.IsOverhaulEnabled);
            Assert.Equal(150f, Plugin.ActiveProfile.ShadowDistance);

            // Starting in Vanilla leaves no earlier overhaul preset, so F11 goes to the default
            // Lumen preset.
            Press(KeyCode.F11);
            Assert.Equal(UE5PresetType.UE5_Lumen_Nanite_2026, Plugin.CurrentPresetType);
        }
    }
}
