using System;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using OutwardUE5Overhaul.Example;
using UnityEngine;
using Xunit;

// The engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OutwardUE5Overhaul.Tests
{
    /// <summary>
    /// Each test starts on a fresh example scene with the plug-in loaded as the mod loader loads
    /// it and one frame run, a config folder of its own, and the log captured. The plug-in's
    /// Harmony patches are removed after it.
    /// </summary>
    public abstract class PluginTest : IDisposable
    {
        protected const float Frame = 1f / 64f;

        private readonly TextWriter _console = Console.Out;
        private readonly string _configPath = Path.Combine(Path.GetTempPath(), "OutwardUE5Overhaul.Tests", Guid.NewGuid().ToString("N"));

        protected readonly StringWriter Log = new StringWriter();
        protected ExampleScene Scene;
        protected OutwardUE5OverhaulPlugin Plugin;

        protected PluginTest()
        {
            Console.SetOut(Log);
            Paths.ConfigPath = _configPath;
            Load();
        }

        protected string ConfigFile => Plugin.Config.ConfigFilePath;

        /// <summary>
        /// Builds the scene anew and loads the plug-in on it, as at a game start.
        /// </summary>
        protected void Load()
        {
            new Harmony(OutwardUE5OverhaulPlugin.GUID).UnpatchAll(OutwardUE5OverhaulPlugin.GUID);
            Scene = ExampleScene.Build();
            Plugin = ExampleScene.LoadPlugin();
            EngineHost.Step(Frame);
        }

        public void Dispose()
        {
            new Harmony(OutwardUE5OverhaulPlugin.GUID).UnpatchAll(OutwardUE5OverhaulPlugin.GUID);
            Console.SetOut(_console);
            if (Directory.Exists(_configPath))
            {
                Directory.Delete(_configPath, true);
            }
        }

        /// <summary>
        /// The bound setting, as a configuration manager reaches it.
        /// </summary>
        protected ConfigEntry<T> Setting<T>(string section, string key)
        {
            return Plugin.Config.Bind(section, key, default(T), string.Empty);
        }

        protected static void Press(KeyCode key)
        {
            EngineHost.PressKey(key);
            EngineHost.Step(Frame);
        }

        protected static void Frames(float seconds)
        {
            EngineHost.Run(seconds, Frame);
        }

        /// <summary>
        /// Reads a field of the game's classes that the plug-in reaches by reflection.
        /// </summary>
        protected static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        protected static void AssertColor(float r, float g, float b, Color actual)
        {
            Assert.Equal(r, actual.r, 3);
            Assert.Equal(g, actual.g, 3);
            Assert.Equal(b, actual.b, 3);
        }
    }
}
