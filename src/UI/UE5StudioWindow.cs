/*
 * Draws an IMGUI graphics settings window over the game and pushes edits into the plugin's active
 * render profile. The host calls UpdateMetrics each frame to smooth the frame time, and calls
 * OnGUI with the plugin from its own GUI pass. OnGUI builds styles lazily and paints any pending
 * toast. Only while the window is open does it draw a header, preset buttons, five tabs of sliders
 * and toggles, and the action buttons. Controls write straight into profile fields by reference
 * and report whether anything moved; a pending flag then throttles ApplyAllGraphicsImmediate to at
 * most once per 0.18 s while dragging.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using OutwardUE5Overhaul.Presets;

namespace OutwardUE5Overhaul.UI
{
    /// <summary>
    /// In-game Unreal Engine 5 Graphics Studio.
    /// </summary>
    public class UE5StudioWindow
    {
        /// <summary>
        /// Lets the plugin open or close the window directly; while it is false OnGUI draws nothing
        /// but the toast.
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            set { _isOpen = value; }
        }

        private bool _isOpen;
        /// <summary>
        /// Window position and size; GUI.Window returns the dragged rectangle each frame and it is
        /// stored back here, so the window stays where it was moved.
        /// </summary>
        private Rect _windowRect = new Rect(40, 40, 680, 600);
        private Vector2 _scrollPos = Vector2.zero;
        /// <summary>
        /// Index into TabNames chosen by the tab buttons; the switch in DrawWindowContents maps 0
        /// to 4 onto the five tab drawers.
        /// </summary>
        private int _selectedTab = 0;
        private static readonly string[] TabNames = { "1. Lumen GI", "2. VSM & AO", "3. ACES & Lens", "4. Sky & Water", "5. Nanite & PBR" };

        /// <summary>
        /// Text shown by the toast; an empty string suppresses it even before its expiry time.
        /// </summary>
        private string _toastMessage = string.Empty;
        /// <summary>
        /// Unscaled time after which the toast stops drawing; starting at -1 means no toast shows
        /// until ShowToast is called.
        /// </summary>
        private float _toastExpireTime = -1f;

        /// <summary>
        /// Exponentially smoothed frame time in seconds, seeded with 0.016 (about 60 FPS) so the
        /// first readout is not extreme.
        /// </summary>
        private float _smoothedDeltaTime = 0.016f;

        public void ToggleWindow()
        {
            _isOpen = !_isOpen;
        }

        /// <summary>
        /// A new call replaces the current message and restarts its timer. Unscaled time keeps the
        /// countdown running while the game's time scale is paused or slowed.
        /// </summary>
        public void ShowToast(string message, float duration = 3.5f)
        {
            _toastMessage = message;
            _toastExpireTime = Time.unscaledTime + duration;
        }

        /// <summary>
        /// Moves the smoothed frame time 8% of the way toward the latest unscaled delta.
        /// </summary>
        public void UpdateMetrics()
        {
            float currentDelta = Time.unscaledDeltaTime;
            // Drops near-zero deltas and any of a second or more, so one outlier frame cannot
            // swing the display.
            if (currentDelta > 0.0001f && currentDelta < 1f)
            {
                // Example: smoothed 0.016 and current 0.033 give 0.016 + 0.08 × 0.017 = 0.01736 s,
                // shown as about 57.6 FPS.
                _smoothedDeltaTime = Mathf.Lerp(_smoothedDeltaTime, currentDelta, 0.08f);
            }
        }

        /// <summary>
        /// These styles are built on the first OnGUI call rather than in a constructor, because
        /// GUI.skin can only be read during a GUI call.
        /// </summary>
        private GUIStyle _windowStyle;
        private GUIStyle _headerStyle;
        private GUIStyle _subHeaderStyle;
        private GUIStyle _sectionStyle;
        private GUIStyle _labelStyle;
        private GUIStyle _valueStyle;
        private GUIStyle _buttonStyle;
        private GUIStyle _activeButtonStyle;
        private GUIStyle _toastStyle;

        private bool _stylesInitialized = false;

        /// <summary>
        /// Solid-colour backgrounds created by this window; the styles above only hold references
        /// to them.
        /// </summary>
        private Texture2D _texBg;
        private Texture2D _texPanel;
        private Texture2D _texBtn;
        private Texture2D _texBtnActive;
        private Texture2D _texToast;

        /// <summary>
        /// Builds every style by copying the default skin's style and swapping in the solid
        /// textures.
        /// </summary>
        private void InitStyles()
        {
            // The texture check forces a rebuild if the texture was destroyed, since a destroyed
            // Unity object compares equal to null even while the flag is still true.
            if (_stylesInitialized && _texBg != null)
            {
                return;
            }

            _texBg = MakeSolidTex(new Color(0.08f, 0.09f, 0.11f, 0.96f));
            _texPanel = MakeSolidTex(new Color(0.13f, 0.14f, 0.18f, 0.95f));
            _texBtn = MakeSolidTex(new Color(0.18f, 0.20f, 0.25f, 1f));
            _texBtnActive = MakeSolidTex(new Color(0.14f, 0.42f, 0.85f, 1f));
            _texToast = MakeSolidTex(new Color(0.07f, 0.09f, 0.13f, 0.92f));

            _windowStyle = new GUIStyle(GUI.skin.window);
            _windowStyle.normal.background = _texBg;
            _windowStyle.onNormal.background = _texBg;
            _windowStyle.normal.textColor = new Color(0.92f, 0.95f, 1.0f);
            _windowStyle.fontSize = 14;
            _windowStyle.fontStyle = FontStyle.Bold;
            // Top padding of 28 leaves room for the title and matches the 28-pixel drag strip set
            // up in OnGUI.
            _windowStyle.padding = new RectOffset(14, 14, 28, 14);

            _headerStyle = new GUIStyle(GUI.skin.label);
            _headerStyle.fontSize = 15;
            _headerStyle.fontStyle = FontStyle.Bold;
            _headerStyle.normal.textColor = new Color(0.38f, 0.72f, 1.0f);

            _subHeaderStyle = new GUIStyle(GUI.skin.label);
            _subHeaderStyle.fontSize = 12;
            _subHeaderStyle.normal.textColor = new Color(0.72f, 0.78f, 0.86f);

            _sectionStyle = new GUIStyle(GUI.skin.box);
            _sectionStyle.normal.background = _texPanel;
            _sectionStyle.padding = new RectOffset(10, 10, 8, 8);
            _sectionStyle.margin = new RectOffset(0, 0, 6, 6);

            _labelStyle = new GUIStyle(GUI.skin.label);
            _labelStyle.fontSize = 12;
            _labelStyle.normal.textColor = new Color(0.9f, 0.92f, 0.96f);

            _valueStyle = new GUIStyle(GUI.skin.label);
            _valueStyle.fontSize = 12;
            _valueStyle.fontStyle = FontStyle.Bold;
            _valueStyle.alignment = TextAnchor.MiddleRight;
            _valueStyle.normal.textColor = new Color(0.45f, 0.82f, 1.0f);

            _buttonStyle = new GUIStyle(GUI.skin.button);
            _buttonStyle.normal.background = _texBtn;
            // Hover and pressed states reuse the blue active texture, so normal buttons light up
            // under the mouse.
            _buttonStyle.hover.background = _texBtnActive;
            _buttonStyle.active.background = _texBtnActive;
            _buttonStyle.normal.textColor = Color.white;
            _buttonStyle.hover.textColor = Color.white;
            _buttonStyle.fontSize = 12;
            _buttonStyle.fontStyle = FontStyle.Bold;
            _buttonStyle.padding = new RectOffset(8, 8, 6, 6);

            // Copies the normal button style so only the resting background differs; it marks the
            // current tab, the current preset and other highlighted buttons.
            _activeButtonStyle = new GUIStyle(_buttonStyle);
            _activeButtonStyle.normal.background = _texBtnActive;

            _toastStyle = new GUIStyle(GUI.skin.box);
            _toastStyle.normal.background = _texToast;
            _toastStyle.normal.textColor = new Color(0.48f, 0.84f, 1.0f);
            _toastStyle.fontSize = 14;
            _toastStyle.fontStyle = FontStyle.Bold;
            _toastStyle.alignment = TextAnchor.MiddleCenter;
            _toastStyle.padding = new RectOffset(16, 16, 8, 8);

            _stylesInitialized = true;
        }

        /// <summary>
        /// Creates a 2×2 texture filled with one colour; HideAndDontSave keeps it out of the
        /// hierarchy and out of unused-asset unloading.
        /// </summary>
        private static Texture2D MakeSolidTex(Color col)
        {
            Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            tex.hideFlags = HideFlags.HideAndDontSave;
            // Four entries match the 2×2 pixel count that SetPixels expects; Apply then uploads
            // them to the GPU.
            Color[] pixels = new Color[] { col, col, col, col };
            tex.SetPixels(pixels);
            tex.Apply();
            return tex;
        }

        /// <summary>
        /// Set when a control changed; cleared only when the graphics are actually re-applied, so a
        /// change made inside the throttle window is applied later rather than lost.
        /// </summary>
        private bool _pendingSliderApply;
        /// <summary>
        /// Earliest unscaled time at which another apply may run while the left mouse button is
        /// held.
        /// </summary>
        private float _nextSliderApplyTime;

        /// <summary>
        /// Called from the plugin's GUI pass; IMGUI redraws everything from scratch on each call.
        /// </summary>
        public void OnGUI(OutwardUE5OverhaulPlugin plugin)
        {
            if (plugin == null)
            {
                return;
            }

            InitStyles();

            // The toast is drawn before the open check, so messages stay visible after the window
            // is closed.
            if (Time.unscaledTime < _toastExpireTime && !string.IsNullOrEmpty(_toastMessage))
            {
                float toastWidth = 660f;
                float toastHeight = 38f;
                // Centred horizontally: on a 1920-pixel-wide screen, x = (1920 - 660) / 2 = 630.
                Rect toastRect = new Rect((Screen.width - toastWidth) * 0.5f, 18f, toastWidth, toastHeight);
                GUI.Box(toastRect, _toastMessage, _toastStyle);
            }

            if (!_isOpen)
            {
                return;
            }

            // Forces a free, visible cursor on every call while open, overriding any lock applied
            // elsewhere since the last frame, so the controls can be clicked.
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;

            // The numeric id identifies this window to IMGUI across frames; the returned rectangle
            // carries any drag.
            _windowRect = GUI.Window(202605, _windowRect, delegate(int id)
            {
                DrawWindowContents(plugin);
                // Dragging is limited to a 28-pixel strip across the top; the oversized width
                // simply covers any window width.
                GUI.DragWindow(new Rect(0, 0, 10000, 28));
            }, "UNREAL ENGINE 5 GRAPHICS STUDIO (OUTWARD 2026 OVERHAUL v1.6)", _windowStyle);
        }

        /// <summary>
        /// Draws in a fixed order: status header, preset row, tab bar, the selected tab inside a
        /// scroll view, then the action buttons. It reads and edits the plugin's active profile in
        /// place.
        /// </summary>
        private void DrawWindowContents(OutwardUE5OverhaulPlugin plugin)
        {
            UE5RenderProfile p = plugin.ActiveProfile;
            if (p == null)
            {
                // Without a profile the window frame still draws but stays empty.
                return;
            }

            // The floor of 0.0001 s keeps the division finite; e.g. 0.02 s gives 50.0 FPS and 20.0
            // ms.
            float fps = 1.0f / Mathf.Max(0.0001f, _smoothedDeltaTime);
            float frameMs = _smoothedDeltaTime * 1000f;

            string sceneName = SceneManager.GetActiveScene().name;
            // Falls back to 12 when there is no environment instance.
            float tod = (EnvironmentConditions.Instance != null) ? EnvironmentConditions.Instance.TimeOfDay : 12f;

            GUILayout.BeginVertical(_sectionStyle);
            {
                GUILayout.BeginHorizontal();
                {
                    GUILayout.Label(string.Format("GPU: {0}  |  FPS: {1:0.0} ({2:0.0} ms)", SystemInfo.graphicsDeviceName, fps, frameMs), _headerStyle);
                    GUILayout.FlexibleSpace();
                    
                    // Label and highlight follow IsOverhaulEnabled, so the button shows the
                    // current state of the A/B comparison rather than the next one.
                    if (GUILayout.Button(plugin.IsOverhaulEnabled ? "F11: A/B Toggle [UE5 ACTIVE]" : "F11: A/B Toggle [VANILLA]", plugin.IsOverhaulEnabled ? _activeButtonStyle : _buttonStyle, GUILayout.Width(210f)))
                    {
                        plugin.ToggleVanillaABComparison();
                    }
                    
                    if (GUILayout.Button("Close [F10]", _buttonStyle, GUILayout.Width(90f)))
                    {
                        // Only hides the window; the profile keeps its edited values.
                        _isOpen = false;
                    }
                }
                GUILayout.EndHorizontal();

                // TOD is printed with two integer digits, e.g. 7.5 shows as 07.50h.
                GUILayout.Label(string.Format("Active Preset: {0}  |  Scene: {1}  |  TOD: {2:00.00}h", p.Name, sceneName, tod), _subHeaderStyle);
            }
            GUILayout.EndVertical();

            GUILayout.BeginVertical(_sectionStyle);
            {
                GUILayout.Label("QUICK VISUAL PRESETS:", _subHeaderStyle);
                GUILayout.BeginHorizontal();
                {
                    // DrawPresetButton highlights whichever of these matches the plugin's current
                    // preset.
                    DrawPresetButton(plugin, UE5PresetType.UE5_Lumen_Nanite_2026, "UE5 Lumen 2026");
                    DrawPresetButton(plugin, UE5PresetType.UE5_Dark_Fantasy_Grim, "Dark Fantasy");
                    DrawPresetButton(plugin, UE5PresetType.UE5_Photorealistic_Natural, "Photorealistic");
                    DrawPresetButton(plugin, UE5PresetType.UE5_High_FPS_Gameplay, "High-FPS 140+");
                    DrawPresetButton(plugin, UE5PresetType.Vanilla_Original, "Vanilla");
                }
                GUILayout.EndHorizontal();
            }
            GUILayout.EndVertical();

            GUILayout.BeginHorizontal();
            {
                for (int tabIdx = 0; tabIdx < TabNames.Length; tabIdx++)
                {
                    // Switching tabs only changes which drawer runs; profile values are untouched.
                    if (GUILayout.Button(TabNames[tabIdx], (_selectedTab == tabIdx) ? _activeButtonStyle : _buttonStyle))
                    {
                        _selectedTab = tabIdx;
                    }
                }
            }
            GUILayout.EndHorizontal();

            // ExpandHeight lets the scroll area take the remaining window height, leaving the
            // action row below it.
            _scrollPos = GUILayout.BeginScrollView(_scrollPos, _sectionStyle, GUILayout.ExpandHeight(true));
            {
                bool sliderChanged = false;

                // An index outside 0 to 4 draws nothing and leaves sliderChanged false.
                switch (_selectedTab)
                {
                    case 0:
                        sliderChanged = DrawLumenTab(p);
                        break;

                    case 1:
                        sliderChanged = DrawShadowsAndAOTab(p);
                        break;

                    case 2:
                        sliderChanged = DrawACESAndCameraTab(p);
                        break;

                    case 3:
                        sliderChanged = DrawSkyAndWaterTab(p);
                        break;

                    case 4:
                        sliderChanged = DrawNaniteAndPBRTab(p);
                        break;
                }

                GUILayout.EndScrollView();

                if (sliderChanged)
                {
                    _pendingSliderApply = true;
                }

                // With the mouse released, the apply runs at once; while dragging, it runs at most
                // every 0.18 s. Example: changes at t = 1.00 and 1.05 with the button held apply
                // at 1.00, and the 1.05 change waits until 1.18 or the release.
                if (_pendingSliderApply)
                {
                    bool mouseDown = Input.GetMouseButton(0);
                    if (!mouseDown || Time.unscaledTime >= _nextSliderApplyTime)
                    {
                        _pendingSliderApply = false;
                        _nextSliderApplyTime = Time.unscaledTime + 0.18f;
                        // Live edits pass false, while the re-scan button below passes true.
                        plugin.ApplyAllGraphicsImmediate(false);
                    }
                }

                GUILayout.BeginHorizontal();
                {
                    if (GUILayout.Button("Force Re-Scan Scene Materials & Textures", _buttonStyle))
                    {
                        // Applies with the flag set to true, then confirms with a toast.
                        plugin.ApplyAllGraphicsImmediate(true);
                        ShowToast("Re-scanned & upgraded all scene materials and textures.", 3.5f);
                    }

                    if (GUILayout.Button("Save Current Settings to Config", _activeButtonStyle, GUILayout.Width(230f)))
                    {
                        // Persists through the plugin and confirms with a toast, which stays
                        // visible even if the window is then closed.
                        plugin.SaveProfileToConfig();
                        ShowToast("Saved UE5 Graphics Overhaul settings to BepInEx config.", 3.5f);
                    }
                }
                GUILayout.EndHorizontal();
            }
        }

        /// <summary>
        /// Highlighting compares against CurrentPresetType, so after LoadPreset the new button
        /// lights up on the next redraw.
        /// </summary>
        private void DrawPresetButton(OutwardUE5OverhaulPlugin plugin, UE5PresetType preset, string label)
        {
            bool isActive = (plugin.CurrentPresetType == preset);
            if (GUILayout.Button(label, isActive ? _activeButtonStyle : _buttonStyle))
            {
                plugin.LoadPreset(preset);
            }
        }

        /// <summary>
        /// Each tab drawer combines the change flags of its controls, so one moved value marks the
        /// whole tab as changed. The ref arguments make the profile fields themselves the control
        /// state.
        /// </summary>
        private bool DrawLumenTab(UE5RenderProfile p)
        {
            bool changed = false;

            GUILayout.Label("LUMEN GLOBAL ILLUMINATION, LIGHT CARRY & INDOOR AMBIENT", _headerStyle);
            // Uses |= rather than || so every later control is still drawn after an earlier one
            // reports a change.
            changed |= DrawToggle("Enable Lumen Multi-Bounce GI & Extended Light Carry", ref p.EnableLumenGI);
            changed |= DrawSlider("Point / Spot Light Range Multiplier (Light Carry)", ref p.PointLightRangeMultiplier, 1.0f, 2.2f);
            changed |= DrawSlider("Indoor Room Ambient GI Boost", ref p.IndoorAmbientBoost, 0f, 0.7f);
            changed |= DrawSlider("Indoor Exposure Adaptation Boost (EV)", ref p.IndoorExposureBoost, 0f, 0.65f);

            GUILayout.Space(8f);
            
            GUILayout.Label("HEMISPHERICAL TRILIGHT GI & SOLAR BOUNCE", _headerStyle);
            changed |= DrawSlider("Zenith Sky / Floor Bounce Intensity", ref p.SkyBounceIntensity, 0.5f, 1.6f);
            changed |= DrawSlider("Wall / Horizon Equator Bounce Intensity", ref p.EquatorBounceIntensity, 0.5f, 1.6f);
            changed |= DrawSlider("Ceiling / Ground Albedo Bounce Intensity", ref p.GroundBounceIntensity, 0.4f, 1.5f);
            changed |= DrawSlider("Local Lava/Fire/Crystal Chromatic GI Bounce", ref p.IndirectSolarBounceIntensity, 0.0f, 0.45f);
            changed |= DrawSlider("Specular Reflection Intensity", ref p.ReflectionSpecularityBoost, 0.5f, 1.5f);

            return changed;
        }

        private bool DrawShadowsAndAOTab(UE5RenderProfile p)
        {
            bool changed = false;

            GUILayout.Label("VIRTUAL SHADOW MAPS (VSM) & CASCADE OVERHAUL", _headerStyle);
            changed |= DrawSlider("4-Cascade Shadow Distance (m)", ref p.ShadowDistance, 100f, 450f);
            changed |= DrawToggle("Uncap Layer 11 (Environment) 50% Shadow Culling", ref p.UncapEnvironmentShadowCulling);

            GUILayout.Space(8f);

            GUILayout.Label("MICRO-DETAIL SCREEN-SPACE CONTACT SHADOWS", _headerStyle);
            changed |= DrawToggle("Enable Stochastic TAA Contact Shadows", ref p.EnableVSMContactShadows);
            // Integer slider: the float handle position is rounded, so the field only changes when
            // the nearest whole sample count changes.
            changed |= DrawIntSlider("Contact Shadow Ray Samples", ref p.ContactShadowSamples, 16, 48);
            changed |= DrawSlider("Contact Shadow Trace Range (m)", ref p.ContactShadowRange, 0.4f, 2.5f);
            changed |= DrawSlider("Contact Shadow Z-Thickness", ref p.ContactShadowZThickness, 0.04f, 0.25f);
            changed |= DrawSlider("Contact Shadow Blend Strength", ref p.ContactShadowBlendStrength, 0.1f, 1f);

            GUILayout.Space(8f);

            GUILayout.Label("AMBIENT OCCLUSION", _headerStyle);
            changed |= DrawToggle("Enable Enhanced Cavity Ambient Occlusion", ref p.EnableEnhancedAO);
            changed |= DrawSlider("Ambient Occlusion Intensity", ref p.AOIntensity, 0.2f, 2f);
            changed |= DrawSlider("Ambient Occlusion Radius", ref p.AORadius, 0.1f, 0.8f);

            return changed;
        }

        private bool DrawACESAndCameraTab(UE5RenderProfile p)
        {
            bool changed = false;

            GUILayout.Label("ACES FILMIC HDR TONEMAPPER & COLOR SCIENCE", _headerStyle);
            changed |= DrawToggle("Enable UE5 ACES Filmic HDR Grading", ref p.EnableACESFilmicGrading);
            changed |= DrawSlider("Post-Exposure Offset (EV)", ref p.PostExposureOffset, -1.0f, 1.0f);
            changed |= DrawSlider("Filmic Contrast", ref p.Contrast, -30f, 40f);
            changed |= DrawSlider("Color Saturation", ref p.Saturation, -30f, 40f);
            changed |= DrawSlider("White Balance Temperature", ref p.Temperature, -25f, 25f);

            GUILayout.Space(8f);

            GUILayout.Label("PHYSICAL BLOOM, AUTOFOCUS BOKEH DoF & LENS", _headerStyle);
            changed |= DrawToggle("Enable Physical HDR Bloom", ref p.EnablePhysicalBloom);
            changed |= DrawSlider("HDR Bloom Intensity", ref p.BloomIntensity, 0f, 2f);
            changed |= DrawSlider("HDR Bloom Threshold (Higher = Less Glow)", ref p.BloomThreshold, 0.9f, 2.2f);
            changed |= DrawSlider("HDR Bloom Diffusion Scatter", ref p.BloomDiffusion, 3f, 9.5f);

            changed |= DrawToggle("Enable Dynamic Raycast Autofocus Bokeh DoF", ref p.EnableDynamicAutofocusDoF);
            changed |= DrawSlider("Camera Aperture (f-stop)", ref p.DoFAperture, 1.8f, 12f);
            changed |= DrawSlider("Camera Focal Length (mm)", ref p.DoFFocalLength, 20f, 85f);

            changed |= DrawToggle("Enable Per-Frame Shutter Motion Blur", ref p.EnableMotionBlur);
            changed |= DrawSlider("Vignette Intensity", ref p.VignetteIntensity, 0f, 0.4f);
            changed |= DrawSlider("Chromatic Aberration", ref p.ChromaticAberrationIntensity, 0f, 0.2f);
            changed |= DrawSlider("Anti-Banding Film Grain", ref p.FilmGrainIntensity, 0f, 0.15f);

            return changed;
        }

        private bool DrawSkyAndWaterTab(UE5RenderProfile p)
        {
            bool changed = false;

            GUILayout.Label("VOLUMETRIC ATMOSPHERE, CLOUDS & GOD RAYS", _headerStyle);
            changed |= DrawToggle("Enable Per-Pixel HDR Sky & Cloud Overhaul", ref p.EnableVolumetricSkyOverhaul);
            changed |= DrawSlider("Rayleigh Sky Scattering", ref p.RayleighScatteringBoost, 0.7f, 1.6f);
            changed |= DrawSlider("Mie Horizon Scattering", ref p.MieScatteringBoost, 0.7f, 1.6f);
            changed |= DrawSlider("Cloud Silver-Lining Scattering", ref p.CloudScattering, 0.5f, 2.0f);
            changed |= DrawSlider("Cloud Edge Sharpness", ref p.CloudSharpness, 0.5f, 2.0f);
            changed |= DrawSlider("Volumetric Sun/Moon God Ray Intensity", ref p.GodRayIntensity, 0f, 1.2f);

            GUILayout.Space(8f);

            GUILayout.Label("SCREEN-SPACE REFLECTIONS (SSR)", _headerStyle);
            changed |= DrawToggle("Enable Screen-Space Reflections (SSR)", ref p.EnableScreenSpaceReflections);
            changed |= DrawSlider("SSR Max March Distance (m)", ref p.SSRMaxMarchDistance, 40f, 180f);

            return changed;
        }

        private bool DrawNaniteAndPBRTab(UE5RenderProfile p)
        {
            bool changed = false;

            GUILayout.Label("ANTI-ALIASING (ULTRA SMAA FLICKER-FREE DEFAULT vs TAA)", _headerStyle);
            changed |= DrawToggle("Use Temporal AA (OFF = Ultra SMAA Flicker-Free on Glass)", ref p.EnableTemporalAA);
            // The TAA tuning sliders are drawn only while Temporal AA is on; their stored values
            // persist while hidden.
            if (p.EnableTemporalAA)
            {
                changed |= DrawSlider("TAA Reconstruction Sharpness", ref p.TAASharpness, 0f, 1.2f);
                changed |= DrawSlider("TAA Micro-Jitter Spread (Low = Less Shimmer)", ref p.TAAJitterSpread, 0.1f, 0.32f);
            }

            GUILayout.Space(8f);

            GUILayout.Label("NANITE GEOMETRY LOD, TERRAIN TESSELLATION & FOLIAGE", _headerStyle);
            changed |= DrawSlider("Mesh LOD Bias (Higher = Less Pop-In)", ref p.MeshLODBias, 1f, 4f);
            changed |= DrawSlider("Camera Environment Cull Distance (m)", ref p.CameraEnvironmentCullDistance, 200f, 1500f);
            changed |= DrawSlider("Terrain Heightmap Pixel Error (1.0 = Ultra)", ref p.TerrainPixelError, 1f, 10f);
            changed |= DrawSlider("Grass Density Multiplier", ref p.GrassDensityMultiplier, 0.5f, 1.5f);
            changed |= DrawSlider("Grass Draw Distance (m)", ref p.GrassDrawDistance, 100f, 280f);

            GUILayout.Space(8f);

            GUILayout.Label("PBR MATERIAL, NORMAL RELIEF & TEXTURE SHARPNESS", _headerStyle);
            changed |= DrawToggle("Enable PBR Material, Normal & Texture Overhaul", ref p.EnablePBRMaterialOverhaul);
            changed |= DrawSlider("Texture MipMap Bias (-0.55 = 4K Sharpness)", ref p.TextureMipMapBias, -1f, 0f);
            changed |= DrawSlider("Normal Map 3D Relief Boost", ref p.NormalMapReliefBoost, 0.8f, 2f);
            changed |= DrawSlider("PBR Specular / Micro-Smoothness Boost", ref p.PBRMicroSmoothnessBoost, 0.8f, 1.4f);
            changed |= DrawSlider("UBER Subsurface Translucency Strength", ref p.SubsurfaceTranslucencyStrength, 1f, 7f);

            return changed;
        }

        /// <summary>
        /// Draws a label and a button-styled toggle; it writes back and returns true only when a
        /// click flipped the value.
        /// </summary>
        private bool DrawToggle(string label, ref bool val)
        {
            GUILayout.BeginHorizontal();
            {
                GUILayout.Label(label, _labelStyle, GUILayout.Width(390f));
                bool isTrue = GUILayout.Toggle(val, val ? " ENABLED" : " DISABLED", _buttonStyle, GUILayout.Width(120f));
                // Each Begin has exactly one End; the inner braces are only scoping, and the
                // layout row is closed before the comparison.
                GUILayout.EndHorizontal();
                
                if (isTrue != val)
                {
                    val = isTrue;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The readout shows the new slider value, so the number updates in the same frame the
        /// handle moves.
        /// </summary>
        private bool DrawSlider(string label, ref float val, float min, float max)
        {
            GUILayout.BeginHorizontal();
            {
                GUILayout.Label(label, _labelStyle, GUILayout.Width(310f));
                float sliderVal = GUILayout.HorizontalSlider(val, min, max, GUILayout.Width(210f));
                GUILayout.Label(string.Format("{0:0.00}", sliderVal), _valueStyle, GUILayout.Width(65f));
                GUILayout.EndHorizontal();

                // Differences of 0.0005 or less are ignored, so tiny float drift does not trigger
                // repeated applies; this threshold is below what the two-decimal readout can show.
                if (Mathf.Abs(sliderVal - val) > 0.0005f)
                {
                    val = sliderVal;
                    return true;
                }
            }
            return false;
        }

        private bool DrawIntSlider(string label, ref int val, int min, int max)
        {
            GUILayout.BeginHorizontal();
            {
                GUILayout.Label(label, _labelStyle, GUILayout.Width(310f));
                // Example: a handle at 23.6 rounds to 24 and, with val at 23, counts as a change.
                int sliderVal = Mathf.RoundToInt(GUILayout.HorizontalSlider(val, min, max, GUILayout.Width(210f)));
                GUILayout.Label(sliderVal.ToString(), _valueStyle, GUILayout.Width(65f));
                GUILayout.EndHorizontal();

                if (sliderVal != val)
                {
                    val = sliderVal;
                    return true;
                }
            }
            return false;
        }
    }
}
