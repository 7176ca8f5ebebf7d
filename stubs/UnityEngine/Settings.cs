// Stand-in for the Unity engine's static settings and state: time, input, screen, cursor,
// application focus, system info, render and quality settings. Plain values; EngineHost moves
// time, input and focus.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class Time
    {
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Only None and F1–F12 exist in this stub, and their numeric values differ from Unity's
    /// KeyCode, where F1 is 282.
    /// </summary>
    public enum KeyCode
    {
        None,
        F1,
        F2,
        F3,
        F4,
        F5,
        F6,
        F7,
        F8,
        F9,
        F10,
        F11,
        F12
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        internal static bool MouseButton0;

        public static bool GetKeyDown(KeyCode key)
        {
            return KeysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            // Any button but 0 gives false in this stub, unlike Unity, which also reports the
            // right (1) and middle (2) buttons.
            return button == 0 && MouseButton0;
        }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed
    }

    public static class Screen
    {
        /// <summary>
        /// Here this is a fixed, writable field. In Unity Screen.width is read-only and reports the
        /// current window width.
        /// </summary>
        public static int width = 1920;
        public static bool fullScreen = true;
        public static FullScreenMode fullScreenMode = FullScreenMode.FullScreenWindow;
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static bool visible;
        public static CursorLockMode lockState = CursorLockMode.Locked;
    }

    public static class Application
    {
        public static bool isFocused { get; internal set; } = true;
    }

    public static class SystemInfo
    {
        public static string graphicsDeviceName = "Stand-in graphics device";
    }

    /// <summary>
    /// As in the engine, ambientLight and ambientSkyColor are one value.
    /// </summary>
    public static class RenderSettings
    {
        public static AmbientMode ambientMode = AmbientMode.Flat;
        public static Color ambientSkyColor;
        public static Color ambientEquatorColor;
        public static Color ambientGroundColor;
        public static Color fogColor;
        public static float reflectionIntensity = 1f;

        public static Color ambientLight
        {
            get { return ambientSkyColor; }
            set { ambientSkyColor = value; }
        }
    }

    public enum ShadowQuality
    {
        Disable,
        HardOnly,
        All
    }

    public enum ShadowResolution
    {
        Low,
        Medium,
        High,
        VeryHigh
    }

    public enum ShadowProjection
    {
        CloseFit,
        StableFit
    }

    public enum AnisotropicFiltering
    {
        Disable,
        Enable,
        ForceEnable
    }

    public enum SkinWeights
    {
        OneBone,
        TwoBones,
        FourBones
    }

    public static class QualitySettings
    {
        public static ShadowQuality shadows = ShadowQuality.HardOnly;
        public static ShadowResolution shadowResolution = ShadowResolution.Medium;
        public static ShadowProjection shadowProjection = ShadowProjection.CloseFit;
        public static int shadowCascades = 2;
        public static float shadowDistance = 150f;
        public static Vector3 shadowCascade4Split = new Vector3(0.067f, 0.2f, 0.467f);
        public static int pixelLightCount = 4;
        public static int masterTextureLimit = 1;
        public static AnisotropicFiltering anisotropicFiltering = AnisotropicFiltering.Enable;
        public static float lodBias = 1.5f;
        public static int maximumLODLevel;
        public static SkinWeights skinWeights = SkinWeights.TwoBones;
        public static bool softParticles;
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode
    {
        Skybox,
        Trilight,
        Flat
    }

    public enum ShadowCastingMode
    {
        Off,
        On
    }
}
