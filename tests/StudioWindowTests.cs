/*
 * Drives the studio window through the engine host: F10 opening and closing with the cursor freed,
 * the tabs and their values, the preset buttons with their highlight and toast, slider throttling
 * while the mouse is held, and the action buttons. Assertions read EngineHost.Drawn, the controls
 * of the latest drawn frame, where a toast comes first. Click advances two frames after each
 * button so its results are drawn before they are checked.
 */
using System.IO;
using System.Linq;
using OutwardUE5Overhaul.Presets;
using UnityEngine;
using Xunit;

namespace OutwardUE5Overhaul.Tests
{
    public class StudioWindowTests : PluginTest
    {
        private const string SaveButton = "Save Current Settings to Config";

        /// <summary>
        /// Skips labels so a caption shared with a label finds the control; returns null when
        /// nothing matches, which the TAA check relies on.
        /// </summary>
        private static DrawnControl Drawn(string caption)
        {
            return EngineHost.Drawn.FirstOrDefault(c => c.Caption == caption && c.Kind != "Label");
        }

        /// <summary>
        /// Advances two frames after the click so its results are drawn before the checks read
        /// Drawn.
        /// </summary>
        private static void Click(string caption)
        {
            EngineHost.Click(caption);
            EngineHost.Step(Frame);
            EngineHost.Step(Frame);
        }

        [Fact]
        public void PresetButtons_EachLoadsItsProfileWithTheHeavyScanMarksItselfAndToasts()
        {
            Press(KeyCode.F10);
            var buttons = new (string Caption, UE5PresetType Preset)[]
            {
                ("Dark Fantasy", UE5PresetType.UE5_Dark_Fantasy_Grim),
                ("Photorealistic", UE5PresetType.UE5_Photorealistic_Natural),
                ("High-FPS 140+", UE5PresetType.UE5_High_FPS_Gameplay),
                ("Vanilla", UE5PresetType.Vanilla_Original),
                ("UE5 Lumen 2026", UE5PresetType.UE5_Lumen_Nanite_2026),
            };
            foreach ((string caption, UE5PresetType preset) in buttons)
            {
                // Reset before every click so the check at 225 proves this preset's heavy scan
                // ran, not an earlier one.
                Scene.Translucency.Strength = 1f;
                Click(caption);

                UE5RenderProfile expected = UE5VisualPresets.GetPreset(preset);
                Assert.Equal(preset, Plugin.CurrentPresetType);
                Assert.Equal(expected.Name, Plugin.ActiveProfile.Name);
                Assert.Equal(expected.ShadowDistance, QualitySettings.shadowDistance);
                Assert.Equal(expected.SubsurfaceTranslucencyStrength, Scene.Translucency.Strength);
                // The pressed button shares the save button's style object, and the next line
                // requires exactly one preset button to have it, so the highlight moves with each
                // press.
                Assert.Same(Drawn(SaveButton).Style, Drawn(caption).Style);
                Assert.Single(buttons, b => Drawn(b.Caption).Style == Drawn(SaveButton).Style);
                Assert.StartsWith("UE5 Preset Loaded: " + expected.Name, EngineHost.Drawn.First().Caption);
            }
            // An enum value outside the defined presets falls back to the vanilla profile.
            Assert.Equal("Vanilla (Original Outward)", UE5VisualPresets.GetPreset((UE5PresetType)99).Name);
        }

        [Fact]
        public void Window_OpensAndClosesWithF10_FreesTheCursor_DrawsEachTab()
        {
            // Hidden first, so the window opening must show and unlock the cursor.
            Cursor.visible = false;
            Press(KeyCode.F10);
            Assert.Equal("UNREAL ENGINE 5 GRAPHICS STUDIO (OUTWARD 2026 OVERHAUL v1.6)", EngineHost.Drawn.Single(c => c.Kind == "Window").Caption);
            Assert.StartsWith("GPU: Stand-in graphics device  |  FPS: 62.", EngineHost.Drawn[1].Caption);
            // The default preset is the Lumen one; the scene name is empty here.
            Assert.Contains(EngineHost.Drawn, c => c.Caption == "Active Preset: UE5 Lumen & Neural Ray-Reconstruction 2026  |  Scene:   |  TOD: 14.50h");
            Assert.True(Cursor.visible);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.Equal(true, Drawn("Enable Lumen Multi-Bounce GI & Extended Light Carry").Value);

            Click("2. VSM & AO");
            Assert.Equal(280f, Drawn("4-Cascade Shadow Distance (m)").Value);
            Click("3. ACES & Lens");
            Assert.Equal(0.15f, Drawn("Post-Exposure Offset (EV)").Value);
            Click("4. Sky & Water");
            Assert.Equal(0.45f, Drawn("Volumetric Sun/Moon God Ray Intensity").Value);
            Click("5. Nanite & PBR");
            Assert.Equal(-0.32f, Drawn("Texture MipMap Bias (-0.55 = 4K Sharpness)").Value);
            // The TAA sharpness slider is drawn only while TAA is on; toggling it on shows it with
            // 0.25.
            Assert.Null(Drawn("TAA Reconstruction Sharpness"));
            Click("Use Temporal AA (OFF = Ultra SMAA Flicker-Free on Glass)");
            Assert.True(Plugin.ActiveProfile.EnableTemporalAA);
            Assert.Equal(0.25f, Drawn("TAA Reconstruction Sharpness").Value);

            Press(KeyCode.F10);
            // Closing leaves nothing drawn.
            Assert.Empty(EngineHost.Drawn);
        }

        [Fact]
        public void Slider_WhileTheMouseIsHeldAppliesAtMostEveryPointEighteenSeconds_AndOnRelease()
        {
            const string lightCarry = "Point / Spot Light Range Multiplier (Light Carry)";
            Press(KeyCode.F10);
            EngineHost.SetMouseButton(true);
            // While the mouse is held, the first move applies at once: range 16 for multiplier 2,
            // so the lantern's base range is 8.
            EngineHost.SetSlider(lightCarry, 2f);
            EngineHost.Step(Frame);
            Assert.Equal(16f, Scene.Lantern.range);

            // The next move inside the throttle window updates the profile only; after 0.14 s the
            // range is still 16, and 0.04 s later it becomes 8 × 2.1 = 16.8.
            EngineHost.SetSlider(lightCarry, 2.1f);
            EngineHost.Step(Frame);
            Assert.Equal(2.1f, Plugin.ActiveProfile.PointLightRangeMultiplier);
            Assert.Equal(16f, Scene.Lantern.range);
            Frames(0.14f);
            Assert.Equal(16f, Scene.Lantern.range);
            Frames(0.04f);
            Assert.Equal(16.8f, Scene.Lantern.range, 4);

            EngineHost.SetSlider(lightCarry, 2.2f);
            EngineHost.Step(Frame);
            Assert.Equal(16.8f, Scene.Lantern.range, 4);
            // Releasing the mouse applies the pending 2.2 at once: 8 × 2.2 = 17.6.
            EngineHost.SetMouseButton(false);
            EngineHost.Step(Frame);
            Assert.Equal(17.6f, Scene.Lantern.range, 4);

            // A value of 9 is not taken; the multiplier stays 2.2.
            EngineHost.SetSlider(lightCarry, 9f);
            EngineHost.Step(Frame);
            Assert.Equal(2.2f, Plugin.ActiveProfile.PointLightRangeMultiplier);
        }

        [Fact]
        public void Buttons_ReScanABToggleSaveAndClose_TheToastOutlivesTheWindow()
        {
            Press(KeyCode.F10);
            // The re-scan restores the profile's -0.32 mip bias and shows its own toast.
            Scene.RockAlbedo.mipMapBias = 0.25f;
            Click("Force Re-Scan Scene Materials & Textures");
            Assert.Equal(-0.32f, Scene.RockAlbedo.mipMapBias);
            Assert.Equal("Re-scanned & upgraded all scene materials and textures.", EngineHost.Drawn.First().Caption);

            // The A/B toggle switches to vanilla and relabels itself.
            Click("F11: A/B Toggle [UE5 ACTIVE]");
            Assert.Equal(UE5PresetType.Vanilla_Original, Plugin.CurrentPresetType);
            Assert.NotNull(Drawn("F11: A/B Toggle [VANILLA]"));

            Click(SaveButton);
            Assert.Contains("VisualPreset = Vanilla_Original", File.ReadAllText(ConfigFile));
            Assert.Equal("Saved UE5 Graphics Overhaul settings to BepInEx config.", EngineHost.Drawn.First().Caption);

            // After closing, only the toast box is drawn; it disappears once 3.5 s have run.
            Click("Close [F10]");
            Assert.Equal("Box", EngineHost.Drawn.Single().Kind);
            Frames(3.5f);
            Assert.Empty(EngineHost.Drawn);
        }
    }
}
