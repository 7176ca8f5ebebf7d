/*
 * Runs the example end to end as a console program. It points the config folder at a fresh
 * temporary directory, builds the scene and loads the plug-in. It then steps the engine host
 * through a level load, key presses and window clicks. After each step, PrintFigures reads a fixed
 * set of scene and quality values and prints only those whose text differs from the last time it
 * printed them, as recorded in the shared Shown dictionary. PrintWindow lists the host's drawn
 * controls but leaves out numeric labels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;

namespace OutwardUE5Overhaul.Example
{
    /// <summary>
    /// Plays the host's part: builds the scene, loads the plug-in as the mod loader does, then
    /// plays a scene load, the studio window, a preset button, the A/B toggle and Save, printing
    /// after each step the figures that step changed.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// 1/64 s is exactly 0.015625, a float with no rounding, so one second is a whole 64 steps.
        /// </summary>
        private const float Frame = 1f / 64f;

        /// <summary>
        /// Maps each figure's name to the text last printed for it; it persists across PrintFigures
        /// calls.
        /// </summary>
        private static readonly Dictionary<string, string> Shown = new Dictionary<string, string>();

        public static int Main()
        {
            // Must be set before LoadPlugin, since the plug-in's config path is built from it.
            // Deleting the folder means ConfigFile finds no file, so every Bind starts from its
            // default.
            Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "OutwardUE5Overhaul.Example", "config");
            if (Directory.Exists(Paths.ConfigPath))
            {
                Directory.Delete(Paths.ConfigPath, true);
            }

            ExampleScene scene = ExampleScene.Build();
            PrintFigures("The game's scene, before the plug-in", scene);

            ExampleScene.LoadPlugin();
            PrintFigures("The mod loader loads the plug-in", scene);

            SceneManager.LoadScene("Example_Valley");
            EngineHost.Run(1f, Frame);
            // Loading is marked done only after 1 s of frames; 1.5 s more follow, giving the 2.5 s
            // in the label.
            scene.LevelLoader.IsOverallLoadingDone = true;
            EngineHost.Run(1.5f, Frame);
            PrintFigures("Scene loaded, 2.5 s of frames", scene);

            EngineHost.PressKey(KeyCode.F10);
            // Each key or click is followed by at least one Step before anything is printed.
            EngineHost.Step(Frame);
            PrintWindow("F10 opens the studio window");

            EngineHost.Click("Dark Fantasy");
            EngineHost.Step(Frame);
            PrintFigures("The window's Dark Fantasy button", scene);
            EngineHost.Step(Frame);
            PrintWindow("The window after the preset button");

            EngineHost.PressKey(KeyCode.F11);
            EngineHost.Step(Frame);
            PrintFigures("F11: A/B toggle to vanilla", scene);

            // Figures are compared with the vanilla block just printed, so this block shows the
            // values that switch back.
            EngineHost.PressKey(KeyCode.F11);
            EngineHost.Step(Frame);
            PrintFigures("F11 again: back to the overhaul", scene);

            EngineHost.Click("Save Current Settings to Config");
            EngineHost.Step(Frame);
            // The path is Paths.ConfigPath plus the plug-in's GUID and ".cfg", so the file lands
            // in the temporary folder.
            Console.WriteLine("== Save: " + OutwardUE5OverhaulPlugin.Instance.Config.ConfigFilePath);
            Console.WriteLine(File.ReadAllText(OutwardUE5OverhaulPlugin.Instance.Config.ConfigFilePath));
            return 0;
        }

        private static void PrintWindow(string step)
        {
            Console.WriteLine("== " + step);
            // Drops labels whose caption parses as a number, such as a label "0.8", and keeps
            // every other control, such as a label "Bloom".
            foreach (DrawnControl control in EngineHost.Drawn.Where(c => c.Kind != "Label" || !float.TryParse(c.Caption, out _)))
            {
                Console.WriteLine("   " + control);
            }
            Console.WriteLine();
        }

        private static void PrintFigures(string step, ExampleScene s)
        {
            OutwardUE5OverhaulPlugin plugin = OutwardUE5OverhaulPlugin.Instance;
            // Leaves vignette null when the profile has no Vignette; the ?. below then gives null,
            // which prints as "-".
            s.Profile.TryGetSettings(out Vignette vignette);
            var figures = new (string Name, object Value)[]
            {
                ("Preset", plugin?.ActiveProfile?.Name),
                ("Screen mode", Screen.fullScreenMode),
                ("Shadow distance", QualitySettings.shadowDistance),
                ("Sun shadow cull distance, layer 11", s.Environment.SunLight.layerShadowCullDistances[11]),
                ("Sky Rayleigh multiplier", s.Sky.Atmosphere.RayleighMultiplier),
                ("Ambient mode", RenderSettings.ambientMode),
                ("Ambient sky colour", RenderSettings.ambientSkyColor),
                ("Ambient ground colour", RenderSettings.ambientGroundColor),
                ("Pixel light count", QualitySettings.pixelLightCount),
                ("Lantern range", s.Lantern.range),
                ("Spot light range", s.Spot.range),
                ("LOD bias", QualitySettings.lodBias),
                ("Terrain pixel error", s.Terrain.heightmapPixelError),
                ("Foliage fade distance", s.Foliage.globalFadeDistance),
                ("Water reflection size", s.Water.ReflectionTexSize),
                ("Camera anti-aliasing", s.Layer.antialiasingMode),
                ("Legacy bloom enabled", s.LegacyBloom.enabled),
                ("Contact shadow blend", s.ContactShadows.blendStrength),
                ("Grading tonemapper", s.Grading.tonemapper.value),
                ("Grading post-exposure", s.Grading.postExposure.value),
                ("Grading contrast", s.Grading.contrast.value),
                ("Bloom intensity", s.Bloom.intensity.value),
                ("Vignette intensity", vignette?.intensity.value),
                ("God rays", s.Rays.enabled ? "on, intensity " + s.Rays.Intensity : "off"),
                ("Rock normal scale", s.RockMaterial.GetFloat("_BumpScale")),
                ("Rock albedo mip bias", s.RockAlbedo.mipMapBias),
                ("Translucency strength", s.Translucency.Strength),
            };

            Console.WriteLine("== " + step);
            foreach ((string name, object value) in figures)
            {
                // The invariant culture makes 0.8 print as "0.8" under any locale, which keeps the
                // comparison below stable.
                string text = value == null ? "-" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                // On the first call every figure prints. After that, a figure prints only when its
                // text changes, so the Rayleigh multiplier of 1.2 appears once unless something
                // alters it.
                if (!Shown.TryGetValue(name, out string before) || before != text)
                {
                    Console.WriteLine($"   {name}: {text}");
                    Shown[name] = text;
                }
            }
            Console.WriteLine();
        }
    }
}
