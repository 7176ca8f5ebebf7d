/*
 * Reads a render profile from BepInEx config and applies it to the game's cameras, lights, sky,
 * water, terrain and materials through five engine objects. It re-applies on scene load, when
 * level loading finishes, on hotkeys, on config edits and after the game's own quality components
 * run. Those components are hooked with Harmony postfixes that reach the plugin through the static
 * Instance. _activeProfile is the shared state: config handlers, the studio window and every apply
 * path read or write it. Awake's order matters: config must be bound before the profile is built,
 * and the engines must exist before the patches that call them are installed.
 */
using System;
using System.Collections;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using UnityEngine.SceneManagement;

using OutwardUE5Overhaul.Presets;
using OutwardUE5Overhaul.Pipeline;
using OutwardUE5Overhaul.UI;

namespace OutwardUE5Overhaul
{
    [BepInPlugin(GUID, NAME, VERSION)]
    public class OutwardUE5OverhaulPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Also used as the Harmony instance ID in Awake, so it is the owner tag of every patch
        /// this plugin installs.
        /// </summary>
        public const string GUID = "com.lumenmodder.outward.ue5overhaul";
        public const string NAME = "Outward UE5 Graphics Overhaul (2026 Edition)";
        public const string VERSION = "1.6.0";

        /// <summary>
        /// Set in Awake. The static Harmony postfixes have no other way to reach the plugin, so
        /// each one checks it for null first.
        /// </summary>
        public static OutwardUE5OverhaulPlugin Instance { get; private set; }
        public static ManualLogSource Log { get; private set; }

        // ----------------------------------------------------------------
        // BepInEx configuration settings
        // ----------------------------------------------------------------
        private ConfigEntry<UE5PresetType> _cfgPreset;
        private ConfigEntry<KeyCode> _cfgStudioHotkey;
        private ConfigEntry<KeyCode> _cfgABToggleHotkey;
        /// <summary>
        /// The tuning entries from here down mirror fields of _activeProfile. Awake copies them
        /// into a non-Vanilla profile, and their change handlers push each new value into whichever
        /// profile is active.
        /// </summary>
        private ConfigEntry<float> _cfgExposureOffset;
        private ConfigEntry<float> _cfgLightRangeMult;
        private ConfigEntry<float> _cfgIndoorAmbientBoost;
        private ConfigEntry<float> _cfgShadowDistance;
        private ConfigEntry<float> _cfgTextureMipBias;
        private ConfigEntry<bool> _cfgEnableDoF;
        private ConfigEntry<bool> _cfgEnableMotionBlur;
        private ConfigEntry<bool> _cfgBorderlessAltTabProtection;

        // ----------------------------------------------------------------
        // System Engines
        // ----------------------------------------------------------------
        public LumenGIEngine LumenEngine { get; private set; }
        /// <summary>
        /// Each engine is created once in Awake and is null before it runs.
        /// </summary>
        public VSMShadowAndAOEngine ShadowAOEngine { get; private set; }
        public UE5PostProcessEngine PostProcessEngine { get; private set; }
        public VolumetricSkyAndWaterEngine SkyWaterEngine { get; private set; }
        public NaniteAndPBRMaterialEngine NanitePBREngine { get; private set; }
        public UE5StudioWindow StudioUI { get; private set; }

        public UE5RenderProfile ActiveProfile => _activeProfile;
        public UE5PresetType CurrentPresetType => _currentPresetType;
        /// <summary>
        /// Both terms are needed because _isOverhaulEnabled starts true. If the config preset is
        /// Vanilla at startup, LoadPreset never ran, so only the preset check reports the overhaul
        /// as off.
        /// </summary>
        public bool IsOverhaulEnabled => _isOverhaulEnabled && _currentPresetType != UE5PresetType.Vanilla_Original;

        private UE5PresetType _currentPresetType;
        /// <summary>
        /// Target of the A/B toggle when leaving Vanilla. If Vanilla is configured at startup and
        /// no other preset has been loaded, it still holds the enum's default value, and that is
        /// the preset the toggle loads.
        /// </summary>
        private UE5PresetType _lastNonVanillaPreset;
        private UE5RenderProfile _activeProfile;
        private bool _isOverhaulEnabled = true;

        private Harmony _harmony;
        /// <summary>
        /// Holds last frame's loading state so Update reacts only on the transition from loading to
        /// done, not on every loaded frame.
        /// </summary>
        private bool _wasLoadingDone;
        /// <summary>
        /// Starts false, so the first frame the camera is judged indoors counts as a change and
        /// re-applies GI and cameras.
        /// </summary>
        private bool _wasInInterior;
        private bool _isAppFocused = true;
        /// <summary>
        /// Zero at start, so nothing is held back until focus is lost and regained once.
        /// </summary>
        private float _focusSafeTime = 0f;

        /// <summary>
        /// Gate for every apply path. Example: focus returns at unscaled time 100.0, so
        /// _focusSafeTime becomes 100.5 and this stays false until 100.5. Unscaled time keeps the
        /// wait real even when the game is paused.
        /// </summary>
        public bool IsD3D11FocusSafe => _isAppFocused && Application.isFocused && Time.unscaledTime >= _focusSafeTime;

        private void Awake()
        {
            // Set before anything else because later steps log through Log and the postfixes
            // depend on Instance.
            Instance = this;
            Log = Logger;

            // Must run first, since the fullscreen check and the preset read below both use the
            // bound entries.
            InitConfig();

            // Safety: Ensure fullscreen runs in Borderless Windowed mode (FullScreenWindow) to prevent driver/d3d11 crashes on Alt-Tab/Print Screen!
            EnsureBorderlessFullscreenSafeMode();

            // Instantiate overhaul engines
            LumenEngine = new LumenGIEngine();
            ShadowAOEngine = new VSMShadowAndAOEngine();
            PostProcessEngine = new UE5PostProcessEngine();
            SkyWaterEngine = new VolumetricSkyAndWaterEngine();
            NanitePBREngine = new NaniteAndPBRMaterialEngine();
            StudioUI = new UE5StudioWindow();

            // Initialize profile
            _currentPresetType = _cfgPreset.Value;
            // Remembers a startup preset other than Vanilla so the first A/B toggle can come back
            // to it.
            if (_currentPresetType != UE5PresetType.Vanilla_Original)
            {
                _lastNonVanillaPreset = _currentPresetType;
            }
            _activeProfile = UE5VisualPresets.GetPreset(_currentPresetType);
            // Overwrites the preset's tuning values with the config values. A Vanilla startup is
            // skipped inside, so it keeps the preset's own values.
            SyncConfigOverridesToProfile();

            // Installed after the engines exist because the postfixes call them without null
            // checks.
            _harmony = new Harmony(GUID);
            ApplyHarmonyPatches();

            // Listen to scene loaded to re-apply graphics
            SceneManager.sceneLoaded += OnSceneLoaded;

            Log.LogInfo($"[{NAME} v{VERSION}] Initialized! Active Preset: {_activeProfile.Name}. Press {_cfgStudioHotkey.Value} for UE5 Studio UI, {_cfgABToggleHotkey.Value} for Instant Vanilla A/B Toggle.");
        }

        private void InitConfig()
        {
            // Bind reads the saved value if the config file has one, else creates the entry with
            // the default given here.
            _cfgPreset = Config.Bind(
                "1. Preset & Controls",
                "VisualPreset",
                UE5PresetType.UE5_Lumen_Nanite_2026,
                "Select the overall Unreal Engine 5 (2026) visual preset.");

            _cfgStudioHotkey = Config.Bind(
                "1. Preset & Controls",
                "StudioUIHotkey",
                KeyCode.F10,
                "Hotkey to open/close the in-game Unreal Engine 5 Graphics Studio live tuning window.");

            _cfgABToggleHotkey = Config.Bind(
                "1. Preset & Controls",
                "InstantVanillaABToggleHotkey",
                KeyCode.F11,
                "Hotkey to instantly toggle between UE5 2026 Overhaul and Vanilla graphics mid-game.");

            _cfgBorderlessAltTabProtection = Config.Bind(
                "1. Preset & Controls",
                "BorderlessAltTabProtection",
                true,
                "Automatically use DXGI Flip-Model Borderless Fullscreen (FullScreenWindow) instead of ExclusiveFullScreen to prevent D3D11 driver crashes when Alt-Tabbing or pressing Print Screen.");

            // The AcceptableValueRange limits the entry to -1.0 to 1.2 EV; the other tuning ranges
            // below work the same way.
            _cfgExposureOffset = Config.Bind(
                "2. Quick Tuning",
                "PostExposureOffset",
                0.15f,
                new ConfigDescription("ACES Filmic Post-Exposure offset (EV).", new AcceptableValueRange<float>(-1.0f, 1.2f)));

            _cfgLightRangeMult = Config.Bind(
                "2. Quick Tuning",
                "PointLightRangeMultiplier",
                1.65f,
                new ConfigDescription("Point, Lava & Spot Light Range Multiplier (Light Carry across valleys, interiors, and streets).", new AcceptableValueRange<float>(1.0f, 2.5f)));

            _cfgIndoorAmbientBoost = Config.Bind(
                "2. Quick Tuning",
                "IndoorAmbientBoost",
                0.08f,
                new ConfigDescription("UE5 Lumen Indoor Room Ambient GI Boost.", new AcceptableValueRange<float>(0.0f, 0.7f)));

            _cfgShadowDistance = Config.Bind(
                "2. Quick Tuning",
                "ShadowDistance",
                280f,
                new ConfigDescription("4-Cascade Directional Shadow Distance (meters).", new AcceptableValueRange<float>(100f, 450f)));

            _cfgTextureMipBias = Config.Bind(
                "2. Quick Tuning",
                "TextureMipMapBias",
                -0.32f,
                new ConfigDescription("World Texture MipMap Bias (-0.32 = 4K Neural Ray-Reconstruction Clarity, 0.0 = Vanilla).", new AcceptableValueRange<float>(-1.0f, 0f)));

            _cfgEnableDoF = Config.Bind(
                "2. Quick Tuning",
                "EnableDynamicAutofocusDoF",
                false,
                "Enable Dynamic Raycast Autofocus Physical Bokeh Depth of Field.");

            _cfgEnableMotionBlur = Config.Bind(
                "2. Quick Tuning",
                "EnableMotionBlur",
                false,
                "Enable Per-Frame Shutter Camera Motion Blur.");

            // Subscribe to setting changes. A preset that is already the current one is not
            // reloaded, so saving it does not throw away the values tuned in the window.
            _cfgPreset.SettingChanged += (s, e) => { if (_cfgPreset.Value != _currentPresetType) LoadPreset(_cfgPreset.Value); };
            // Each tuning handler writes its value into the active profile and re-applies without
            // the heavy material scan.
            _cfgExposureOffset.SettingChanged += (s, e) => { if (_activeProfile != null) { _activeProfile.PostExposureOffset = _cfgExposureOffset.Value; ApplyAllGraphicsImmediate(false); } };
            _cfgLightRangeMult.SettingChanged += (s, e) => { if (_activeProfile != null) { _activeProfile.PointLightRangeMultiplier = _cfgLightRangeMult.Value; ApplyAllGraphicsImmediate(false); } };
            _cfgIndoorAmbientBoost.SettingChanged += (s, e) => { if (_activeProfile != null) { _activeProfile.IndoorAmbientBoost = _cfgIndoorAmbientBoost.Value; ApplyAllGraphicsImmediate(false); } };
            _cfgShadowDistance.SettingChanged += (s, e) => { if (_activeProfile != null) { _activeProfile.ShadowDistance = _cfgShadowDistance.Value; ApplyAllGraphicsImmediate(false); } };
            // Mip bias is the one tuning handler that passes true, because
            // ApplyPBRMaterialsAndTextures only runs during the heavy material scan.
            _cfgTextureMipBias.SettingChanged += (s, e) => { if (_activeProfile != null) { _activeProfile.TextureMipMapBias = _cfgTextureMipBias.Value; ApplyAllGraphicsImmediate(true); } };
            _cfgEnableDoF.SettingChanged += (s, e) => { if (_activeProfile != null) { _activeProfile.EnableDynamicAutofocusDoF = _cfgEnableDoF.Value; ApplyAllGraphicsImmediate(false); } };
            _cfgEnableMotionBlur.SettingChanged += (s, e) => { if (_activeProfile != null) { _activeProfile.EnableMotionBlur = _cfgEnableMotionBlur.Value; ApplyAllGraphicsImmediate(false); } };
        }

        /// <summary>
        /// Acts only when protection is on and the game is in exclusive fullscreen. Windowed and
        /// already-borderless modes are left as they are.
        /// </summary>
        private void EnsureBorderlessFullscreenSafeMode()
        {
            if (_cfgBorderlessAltTabProtection != null && _cfgBorderlessAltTabProtection.Value)
            {
                if (Screen.fullScreen && Screen.fullScreenMode == FullScreenMode.ExclusiveFullScreen)
                {
                    // Switch to DXGI Flip-Model BorderlessWindowed (FullScreenWindow) presentation
                    Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                }
            }
        }

        /// <summary>
        /// Unity calls this on focus changes. Losing focus closes IsD3D11FocusSafe at once;
        /// regaining it reopens the gate only after the delay set below.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            _isAppFocused = hasFocus;
            if (hasFocus)
            {
                // Regain focus: wait 0.5s to let D3D11 DXGI surface stabilize
                _focusSafeTime = Time.unscaledTime + 0.5f;
                // Runs as soon as focus returns, even though IsD3D11FocusSafe stays closed for the
                // next half second.
                EnsureBorderlessFullscreenSafeMode();
            }
        }

        /// <summary>
        /// Vanilla is skipped so the Vanilla profile keeps the values its preset defines.
        /// </summary>
        private void SyncConfigOverridesToProfile()
        {
            if (_activeProfile == null || _currentPresetType == UE5PresetType.Vanilla_Original) return;
            _activeProfile.PostExposureOffset = _cfgExposureOffset.Value;
            _activeProfile.PointLightRangeMultiplier = _cfgLightRangeMult.Value;
            _activeProfile.IndoorAmbientBoost = _cfgIndoorAmbientBoost.Value;
            _activeProfile.ShadowDistance = _cfgShadowDistance.Value;
            _activeProfile.TextureMipMapBias = _cfgTextureMipBias.Value;
            _activeProfile.EnableDynamicAutofocusDoF = _cfgEnableDoF.Value;
            _activeProfile.EnableMotionBlur = _cfgEnableMotionBlur.Value;
        }

        public void SaveProfileToConfig()
        {
            // Copies from the profile into config, the reverse of SyncConfigOverridesToProfile.
            if (_activeProfile == null) return;
            // Each assignment can raise SettingChanged when the value differs. Its handler then
            // writes the same value back into _activeProfile and re-applies graphics. The preset
            // set here is the current one, so its handler does not reload the profile.
            _cfgPreset.Value = _currentPresetType;
            _cfgExposureOffset.Value = _activeProfile.PostExposureOffset;
            _cfgLightRangeMult.Value = _activeProfile.PointLightRangeMultiplier;
            _cfgIndoorAmbientBoost.Value = _activeProfile.IndoorAmbientBoost;
            _cfgShadowDistance.Value = _activeProfile.ShadowDistance;
            _cfgTextureMipBias.Value = _activeProfile.TextureMipMapBias;
            _cfgEnableDoF.Value = _activeProfile.EnableDynamicAutofocusDoF;
            _cfgEnableMotionBlur.Value = _activeProfile.EnableMotionBlur;
            // Writes the config file. Entry assignments alone are held in memory until this call.
            Config.Save();
        }

        /// <summary>
        /// Builds a fresh profile from the preset without SyncConfigOverridesToProfile, so it
        /// starts from the preset's own tuning values, not the config values. If focus is not safe,
        /// ApplyAllGraphicsImmediate returns early. The new profile then takes effect only on a
        /// later trigger, such as a scene load or a config change.
        /// </summary>
        public void LoadPreset(UE5PresetType preset)
        {
            _currentPresetType = preset;

            // Vanilla turns _isOverhaulEnabled off; any other preset turns it back on and becomes
            // the A/B return target.
            if (preset != UE5PresetType.Vanilla_Original)
            {
                _lastNonVanillaPreset = preset;
                _isOverhaulEnabled = true;
            }
            else
            {
                _isOverhaulEnabled = false;
            }

            _activeProfile = UE5VisualPresets.GetPreset(preset);
            ApplyAllGraphicsImmediate(true);

            if (StudioUI != null)
            {
                StudioUI.ShowToast($"UE5 Preset Loaded: {_activeProfile.Name}  [{_cfgStudioHotkey.Value}: Studio UI | {_cfgABToggleHotkey.Value}: A/B Toggle]", 3.5f);
            }
        }

        /// <summary>
        /// Example: with preset X active, the first press stores X and loads Vanilla; the next
        /// press loads X again as a fresh preset, so tuning that was not saved is reset.
        /// </summary>
        public void ToggleVanillaABComparison()
        {
            if (_currentPresetType != UE5PresetType.Vanilla_Original)
            {
                _lastNonVanillaPreset = _currentPresetType;
                LoadPreset(UE5PresetType.Vanilla_Original);
            }
            else
            {
                LoadPreset(_lastNonVanillaPreset);
            }
        }

        private void Update()
        {
            // Skip heavy update if app is backgrounded or D3D surface is restoring
            if (!IsD3D11FocusSafe) return;

            if (StudioUI != null)
            {
                StudioUI.UpdateMetrics();
            }

            if (Input.GetKeyDown(_cfgStudioHotkey.Value))
            {
                StudioUI.ToggleWindow();
            }

            if (Input.GetKeyDown(_cfgABToggleHotkey.Value))
            {
                ToggleVanillaABComparison();
            }

            // When loading flips from not done to done, one delayed full apply is started. Any
            // frame that is still loading resets the edge, so the next completed load triggers
            // again.
            if (NetworkLevelLoader.Instance != null)
            {
                bool done = NetworkLevelLoader.Instance.IsOverallLoadingDone;
                if (done && !_wasLoadingDone)
                {
                    _wasLoadingDone = true;
                    // Started with a 0.6 s real-time delay; the coroutine also waits for focus
                    // before applying.
                    StartCoroutine(DelayedFullSceneOverhaulRoutine(0.6f));
                }
                else if (!done)
                {
                    _wasLoadingDone = false;
                }
            }

            // The interior test runs every frame, but GI and cameras are re-applied only on the
            // frames where the answer changes.
            Camera activeCam = LumenGIEngine.GetActiveGameplayCamera();
            if (activeCam != null && _activeProfile != null)
            {
                bool isInInterior = LumenGIEngine.IsCameraInInterior(activeCam);
                if (isInInterior != _wasInInterior)
                {
                    _wasInInterior = isInInterior;
                    LumenEngine.ApplyAtmosphereGI(_activeProfile);
                    RefreshAllActiveCameras(_activeProfile);
                }
            }

            // Autofocus follows the scene, so it runs every frame while DoF is on rather than only
            // when a refresh is applied.
            if (_activeProfile != null && _activeProfile.EnableDynamicAutofocusDoF)
            {
                PostProcessEngine.UpdateDynamicAutofocus(_activeProfile);
            }
        }

        /// <summary>
        /// Unity can call this several times per frame; the same focus gate as Update applies.
        /// </summary>
        private void OnGUI()
        {
            // Skip heavy OnGUI drawing if backgrounded
            if (!IsD3D11FocusSafe) return;

            if (StudioUI != null)
            {
                StudioUI.OnGUI(this);
            }
        }

        /// <summary>
        /// Sets borderless mode at once, then queues two full applies, one 0.5 s and one 2.0 s
        /// after the load.
        /// </summary>
        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Ensure borderless mode is set whenever a new scene is loaded
            EnsureBorderlessFullscreenSafeMode();

            StartCoroutine(DelayedFullSceneOverhaulRoutine(0.5f));
            StartCoroutine(DelayedFullSceneOverhaulRoutine(2.0f));
        }

        /// <summary>
        /// Real-time wait, so a paused game with time scale zero still counts down. After the delay
        /// it polls each frame until focus is safe, so the apply is postponed rather than dropped.
        /// </summary>
        private IEnumerator DelayedFullSceneOverhaulRoutine(float delaySeconds)
        {
            yield return new WaitForSecondsRealtime(delaySeconds);

            // Wait until the app is focused and the focus grace period has passed
            while (!IsD3D11FocusSafe)
            {
                yield return null;
            }

            ApplyAllGraphicsImmediate(true);
        }

        /// <summary>
        /// Global passes run first: shadows, sky, GI, lights, world and foliage, then water.
        /// Cameras come next, and the costly material and texture pass runs last and only on
        /// request. An exception stops the remaining steps of this call and is only logged as a
        /// warning.
        /// </summary>
        public void ApplyAllGraphicsImmediate(bool includeHeavyMaterialScan)
        {
            if (_activeProfile == null) return;

            // Only execute modifications when window has focus & the focus grace period has passed
            if (!IsD3D11FocusSafe) return;

            try
            {
                EnsureBorderlessFullscreenSafeMode();

                ShadowAOEngine.ApplyGlobalShadowSettings(_activeProfile);
                SkyWaterEngine.ApplySkyAndAtmosphere(_activeProfile);
                LumenEngine.ApplyAtmosphereGI(_activeProfile);
                LumenEngine.ApplySceneLightsOverhaul(_activeProfile);
                NanitePBREngine.ApplyNaniteWorldAndFoliage(_activeProfile);
                SkyWaterEngine.ApplyWaterOverhaul(_activeProfile);

                RefreshAllActiveCameras(_activeProfile);

                if (includeHeavyMaterialScan)
                {
                    NanitePBREngine.ApplyPBRMaterialsAndTextures(_activeProfile);
                }
            }
            catch (Exception ex)
            {
                Log.LogWarning($"[OutwardUE5Overhaul] ApplyAllGraphicsImmediate warning: {ex.Message}");
            }
        }

        public void RefreshAllActiveCameras(UE5RenderProfile profile)
        {
            if (profile == null || !IsD3D11FocusSafe) return;

            // Finds only active, loaded CameraQuality components, so cameras enabled later are
            // covered by the CameraQuality postfix instead.
            CameraQuality[] cams = FindObjectsOfType<CameraQuality>();
            if (cams == null) return;

            for (int i = 0; i < cams.Length; i++)
            {
                CameraQuality cq = cams[i];
                if (cq == null) continue;
                ApplySingleCameraOverhaul(cq, profile);
            }
        }

        /// <summary>
        /// The three per-camera passes: shadows and AO, post-processing, then volumetrics and SSR.
        /// Shared by the full refresh and the CameraQuality postfix.
        /// </summary>
        public void ApplySingleCameraOverhaul(CameraQuality cq, UE5RenderProfile profile)
        {
            if (cq == null || profile == null || !IsD3D11FocusSafe) return;

            ShadowAOEngine.ApplyCameraShadowAndAO(cq, profile);
            PostProcessEngine.ApplyCameraPostProcessing(cq, profile);
            SkyWaterEngine.ApplyCameraVolumetricsAndSSR(cq, profile);
        }

        // ----------------------------------------------------------------
        // Harmony Hook patches
        // ----------------------------------------------------------------
        private void ApplyHarmonyPatches()
        {
            // A single try around all hooks, so an exception from one stops every hook after it. A
            // method name that is not found gives null and is skipped in PatchMethod.
            try
            {
                // Lets GetMethod find private and static members of the game types, not only
                // public instance ones.
                BindingFlags everythingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

                // 1. CameraQuality hooks
                Type camQualityType = typeof(CameraQuality);
                // The same postfix is attached to four CameraQuality methods, so any of them
                // re-applies the overhaul to that camera after the game's own settings run.
                PatchMethod(camQualityType.GetMethod("Start", everythingFlags), null, typeof(OutwardUE5OverhaulPlugin).GetMethod("Postfix_CameraQuality_Refresh", everythingFlags));
                PatchMethod(camQualityType.GetMethod("RefreshQuality", everythingFlags), null, typeof(OutwardUE5OverhaulPlugin).GetMethod("Postfix_CameraQuality_Refresh", everythingFlags));
                PatchMethod(camQualityType.GetMethod("RefreshBrightness", everythingFlags), null, typeof(OutwardUE5OverhaulPlugin).GetMethod("Postfix_CameraQuality_Refresh", everythingFlags));
                PatchMethod(camQualityType.GetMethod("DelayedEnabledSSShadows", everythingFlags), null, typeof(OutwardUE5OverhaulPlugin).GetMethod("Postfix_CameraQuality_Refresh", everythingFlags));

                // 2. EnvironmentConditions hooks
                Type envCondType = typeof(EnvironmentConditions);
                PatchMethod(envCondType.GetMethod("UpdateAtmosphere", everythingFlags), null, typeof(OutwardUE5OverhaulPlugin).GetMethod("Postfix_EnvironmentConditions_UpdateAtmosphere", everythingFlags));

                // 3. LightQuality hooks
                Type lightQualityType = typeof(LightQuality);
                // Both Start and InitLightSettings are hooked, so a light is processed again after
                // either one sets it up.
                PatchMethod(lightQualityType.GetMethod("Start", everythingFlags), null, typeof(OutwardUE5OverhaulPlugin).GetMethod("Postfix_LightQuality_InitLightSettings", everythingFlags));
                PatchMethod(lightQualityType.GetMethod("InitLightSettings", everythingFlags), null, typeof(OutwardUE5OverhaulPlugin).GetMethod("Postfix_LightQuality_InitLightSettings", everythingFlags));

                // 4. Terrain & Foliage hooks
                Type terrainQualityManagerType = typeof(TerrainQualityManager);
                PatchMethod(terrainQualityManagerType.GetMethod("ProcessQuality", everythingFlags), null, typeof(OutwardUE5OverhaulPlugin).GetMethod("Postfix_TerrainQuality_ProcessQuality", everythingFlags));

                Type terrainMeshQualityManagerType = typeof(TerrainMeshQualityManager);
                PatchMethod(terrainMeshQualityManagerType.GetMethod("ProcessQuality", everythingFlags), null, typeof(OutwardUE5OverhaulPlugin).GetMethod("Postfix_TerrainQuality_ProcessQuality", everythingFlags));

                // 5. Water quality hooks
                Type waterQualityType = typeof(WaterQuality);
                PatchMethod(waterQualityType.GetMethod("ProcessQuality", everythingFlags), null, typeof(OutwardUE5OverhaulPlugin).GetMethod("Postfix_WaterQuality_ProcessQuality", everythingFlags));
            }
            catch (Exception ex)
            {
                Log.LogError($"[OutwardUE5Overhaul] Failed applying Harmony patches: {ex}");
            }
        }

        /// <summary>
        /// A null target is skipped quietly. Postfix-only calls pass a null prefix, which becomes a
        /// null HarmonyMethod that Harmony ignores.
        /// </summary>
        private void PatchMethod(MethodInfo target, MethodInfo prefix, MethodInfo postfix)
        {
            if (target == null) return;
            HarmonyMethod pre = prefix != null ? new HarmonyMethod(prefix) : null;
            HarmonyMethod post = postfix != null ? new HarmonyMethod(postfix) : null;

            _harmony.Patch(target, prefix: pre, postfix: post);
        }

        // ----------------------------------------------------------------
        // Harmony Hook Static Callbacks
        // ----------------------------------------------------------------
        private static void Postfix_CameraQuality_Refresh(CameraQuality __instance)
        {
            // Harmony fills __instance with the CameraQuality whose method just ran. The guards
            // mirror the instance apply paths, so nothing is applied before Awake or while focus
            // is unsafe.
            if (Instance == null || !Instance.IsD3D11FocusSafe || Instance.ActiveProfile == null || __instance == null) return;
            Instance.ApplySingleCameraOverhaul(__instance, Instance.ActiveProfile);
        }

        /// <summary>
        /// Takes no parameters because it re-runs the global GI pass rather than touching the
        /// calling object.
        /// </summary>
        private static void Postfix_EnvironmentConditions_UpdateAtmosphere()
        {
            if (Instance == null || !Instance.IsD3D11FocusSafe || Instance.ActiveProfile == null) return;
            Instance.LumenEngine.ApplyAtmosphereGI(Instance.ActiveProfile);
        }

        private static void Postfix_LightQuality_InitLightSettings(LightQuality __instance)
        {
            // Works on just the one LightQuality that finished setup, not a scan of every light.
            if (Instance == null || !Instance.IsD3D11FocusSafe || Instance.ActiveProfile == null || __instance == null) return;
            Instance.LumenEngine.ProcessLightQualityInstance(__instance, Instance.ActiveProfile);
        }

        /// <summary>
        /// Shared by both terrain managers. Each call re-runs the whole world and foliage pass, not
        /// only the manager that called it.
        /// </summary>
        private static void Postfix_TerrainQuality_ProcessQuality()
        {
            if (Instance == null || !Instance.IsD3D11FocusSafe || Instance.ActiveProfile == null) return;
            Instance.NanitePBREngine.ApplyNaniteWorldAndFoliage(Instance.ActiveProfile);
        }

        private static void Postfix_WaterQuality_ProcessQuality()
        {
            // Re-applies the full water overhaul after the game recomputes water quality, so the
            // game's values do not remain in place.
            if (Instance == null || !Instance.IsD3D11FocusSafe || Instance.ActiveProfile == null) return;
            Instance.SkyWaterEngine.ApplyWaterOverhaul(Instance.ActiveProfile);
        }
    }
}
