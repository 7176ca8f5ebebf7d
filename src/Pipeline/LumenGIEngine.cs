using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using OutwardUE5Overhaul.Presets;

namespace OutwardUE5Overhaul.Pipeline
{
    /// <summary>
    /// UE5 Lumen Dynamic GI & Global Ambient Lighting Engine:
    /// Falls back to the vanilla ambient colors when Lumen GI is disabled.
    /// Adds real-time snowy/autumn GI lighting tints and caches reflected fields and base light values.
    /// </summary>
    public class LumenGIEngine
    {
        // Reflection FieldInfos cached for LightQuality
        private readonly FieldInfo _fiLQLight;
        private readonly FieldInfo _fiLQEnabledDistSqr;
        /// <summary>
        /// Stays false until an ambient color has been captured; until then the default below is
        /// the fallback and the disabled path leaves the ambient color untouched.
        /// </summary>
        private bool _hasTrueVanillaAmbient = false;
        private readonly Dictionary<int, float> _cachedLightRanges = new Dictionary<int, float>();
        private readonly Dictionary<int, CachedLightQualityProps> _cachedLightQualities = new Dictionary<int, CachedLightQualityProps>();
        private Color _trueVanillaAmbientLight = new Color(0.25f, 0.25f, 0.28f, 1f);
        /// <summary>
        /// Starts with negative channels so that no color this class writes can match it before the
        /// first apply.
        /// </summary>
        private Color _lastAppliedSkyColor = new Color(-1f, -1f, -1f, -1f);

        private struct CachedLightQualityProps
        {
            public Vector2 EnabledDistances;
        }

        public LumenGIEngine()
        {
            var bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            this._fiLQLight = typeof(LightQuality).GetField("m_light", bindingFlags);
            this._fiLQEnabledDistSqr = typeof(LightQuality).GetField("m_enabledDistancesSqr", bindingFlags);
        }

        /// <summary>
        /// Checks if the active rendering camera is inside a vanilla interior/cave.
        /// </summary>
        public static bool IsCameraInInterior(Camera cam)
        {
            // A null camera falls back to the gameplay camera lookup, and still no camera counts
            // as outdoors.
            if (cam == null) cam = GetActiveGameplayCamera();
            if (cam == null) return false;

            Vector3 pos = cam.transform.position;
            // Positions this far below ground count as interior without querying any interior
            // area.
            if (pos.y < -150f) return true;

            // Any exception from the interior lookup is swallowed and treated as outdoors.
            try
            {
                if (InteriorArea.GetInterior(pos) != null)
                    return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Captures the vanilla scene game ambient light color dynamically
        /// </summary>
        public void RecordVanillaAmbientIfChanged()
        {
            Color c = RenderSettings.ambientLight;
            // A reading that matches the last sky color this class wrote is taken as its own
            // output, so it is not recorded as the vanilla base.
            if (!this._hasTrueVanillaAmbient || !ColorsApproxEqual(c, this._lastAppliedSkyColor))
            {
                // Update vanilla ambient base if not artificially washed out / muted
                if (c.maxColorComponent > 0.005f || !this._hasTrueVanillaAmbient)
                {
                    this._trueVanillaAmbientLight = c;
                    this._hasTrueVanillaAmbient = true;
                }
            }
        }

        /// <summary>
        /// Ambient Atmosphere & Pitch-Black Interiors GI Independence
        /// </summary>
        public void ApplyAtmosphereGI(UE5RenderProfile profile)
        {
            if (profile == null) return;

            // If vanilla ambient lighting has shifted/changed, update the base and reset cached color
            RecordVanillaAmbientIfChanged();

            if (!profile.EnableLumenGI)
            {
                RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
                // Without a recorded vanilla color the current ambient is kept rather than
                // replaced by the default.
                if (this._hasTrueVanillaAmbient)
                {
                    RenderSettings.ambientLight = this._trueVanillaAmbientLight;
                }
                RenderSettings.reflectionIntensity = 1f;
                return;
            }

            // Cache Lerp progress values for snow and autumn foliage GI polling
            Camera cam = GetActiveGameplayCamera();
            bool isInside = IsCameraInInterior(cam);

            Color baseCol = this._trueVanillaAmbientLight;

            // Get current environment lerp values
            Color fogCol = RenderSettings.fogColor;
            
            float currentSnowLerp = 0f;
            float currentAutumnLerp = 0f;
            if (EnvironmentConditions.Instance != null)
            {
                currentSnowLerp = Mathf.Clamp01(EnvironmentConditions.Instance.SnowQuantity);
                currentAutumnLerp = Mathf.Clamp01(EnvironmentConditions.Instance.AutumnLerp);
            }

            if (isInside)
            {
                // Indoor mode: base vanilla ambient * boost multiplier, keep pitch black surround (ReflectionIntensity = 0.30)!
                float boost = 1f + Mathf.Clamp(profile.IndoorAmbientBoost, 0f, 0.5f);
                Color insideAmbient = ClampHDRColor(baseCol * boost, 0.85f);
                Color insideEquator = ClampHDRColor(baseCol * (boost * 0.96f), 0.85f);
                Color insideGround = ClampHDRColor(baseCol * (boost * 0.88f), 0.75f);

                RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Trilight;
                RenderSettings.ambientSkyColor = insideAmbient;
                RenderSettings.ambientEquatorColor = insideEquator;
                RenderSettings.ambientGroundColor = insideGround;
                RenderSettings.reflectionIntensity = 0.30f;

                // Recorded so the next vanilla capture treats this value as the class's own
                // output.
                this._lastAppliedSkyColor = insideAmbient;
                return;
            }

            // Outdoor mode: Lumen specular sky bounce scaled by SkyBounceIntensity
            Color skyAmbient = baseCol * profile.SkyBounceIntensity;

            // Dynamically calculate environmental colors for GI seasons
            Color warmSun = Color.Lerp(baseCol, (fogCol.maxColorComponent > 0.05f ? fogCol : baseCol), 0.15f);
            Color equatorAmbient = warmSun * profile.EquatorBounceIntensity;

            // Seasons: Clean snow reflects pure cool silver-blue (0.98, 0.99, 1.02). Mid autumn reflects warm ochre (0.98, 0.90, 0.82).
            Color summerGroundTint = new Color(0.96f, 0.92f, 0.86f, 1f);
            Color autumnGroundTint = new Color(0.98f, 0.90f, 0.82f, 1f);
            Color snowGroundTint = new Color(0.98f, 0.99f, 1.02f, 1f);

            // Snow is applied after autumn, so full snow gives the snow tint whatever the autumn
            // value; autumn 0.5 without snow gives about (0.97, 0.91, 0.84).
            Color currentSeasonTint = Color.Lerp(summerGroundTint, autumnGroundTint, currentAutumnLerp);
            Color dynamicSnowTint = Color.Lerp(currentSeasonTint, snowGroundTint, currentSnowLerp);

            // Color multiplication is per channel, alpha included; the clamp below resets alpha to
            // 1.
            Color groundBounceAmbient = baseCol * dynamicSnowTint * profile.GroundBounceIntensity;

            // Safe HDR clamp
            Color safeSkyAmbient = ClampHDRColor(skyAmbient, 1.35f);
            Color safeEquatorAmbient = ClampHDRColor(equatorAmbient, 1.30f);
            Color safeGroundAmbient = ClampHDRColor(groundBounceAmbient, 1.15f);

            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Trilight;
            RenderSettings.ambientSkyColor = safeSkyAmbient;
            RenderSettings.ambientEquatorColor = safeEquatorAmbient;
            RenderSettings.ambientGroundColor = safeGroundAmbient;
            // Outdoors the reflection intensity stays within 0.5..1.25, while interiors use a
            // fixed 0.30.
            RenderSettings.reflectionIntensity = Mathf.Clamp(profile.ReflectionSpecularityBoost, 0.5f, 1.25f);

            this._lastAppliedSkyColor = safeSkyAmbient;
        }

        /// <summary>
        /// Safe Dynamic Simplified Scene Lighting Overhaul (Vanilla GameLight Context Isolation & Tree Protection)
        /// </summary>
        public void ApplySceneLightsOverhaul(UE5RenderProfile profile)
        {
            if (profile == null) return;

            QualitySettings.pixelLightCount = profile.EnableLumenGI ? 32 : 4;

            // 1. Process all LightQuality vanilla component instances
            LightQuality[] lqs = UnityEngine.Object.FindObjectsOfType<LightQuality>();

            if (lqs != null)
            {
                for (int i = 0; i < lqs.Length; i++)
                {
                    LightQuality lq = lqs[i];
                    if (lq == null) continue;

                    ProcessLightQualityInstance(lq, profile);
                }
            }

            // 2. Process all standalone scene lights efficiently (only range, skip intensity/shadow millions of iterations)
            Light[] allLights = UnityEngine.Object.FindObjectsOfType<Light>();

            if (allLights != null)
            {
                for (int i = 0; i < allLights.Length; i++)
                {
                    Light light = allLights[i];
                    if (light == null) continue;
                    if (light.type == LightType.Directional) continue; // Skip Sun

                    UpgradePointOrSpotLightRangeOnly(light, profile);
                }
            }
        }

        public void ProcessLightQualityInstance(LightQuality lq, UE5RenderProfile profile)
        {
            if (lq == null || profile == null) return;

            int id = lq.GetInstanceID();

            // Vanilla distances are cached on first sight by instance id, so every later call
            // scales the original values rather than ones already scaled.
            if (!this._cachedLightQualities.TryGetValue(id, out CachedLightQualityProps baseProps))
            {
                baseProps = new CachedLightQualityProps { EnabledDistances = lq.EnabledDistances };
                this._cachedLightQualities[id] = baseProps;
            }

            // Calculate cull distance multiplier
            float cullMult = profile.EnableLumenGI ? Mathf.Max(2.2f, profile.PointLightRangeMultiplier * 1.5f) : 1f;

            float vanillaOn = baseProps.EnabledDistances.x;
            float vanillaOff = baseProps.EnabledDistances.y;

            // Non-positive distances pass through unscaled; vanilla 20 with multiplier 2.2 gives
            // 44, raised to the 45 floor.
            float targetOn = vanillaOn > 0f ? (profile.EnableLumenGI ? Mathf.Max(45f, vanillaOn * cullMult) : vanillaOn) : vanillaOn;
            float targetOff = vanillaOff > 0f ? (profile.EnableLumenGI ? Mathf.Max(30f, vanillaOff * cullMult) : vanillaOff) : vanillaOff;

            // Distances are written squared (45 becomes 2025), and non-positive ones are written
            // as -1.
            float targetSqrOn = targetOn > 0f ? (targetOn * targetOn) : -1f;
            float targetSqrOff = targetOff > 0f ? (targetOff * targetOff) : -1f;

            // Write Culling radii safely
            if (this._fiLQEnabledDistSqr != null)
            {
                this._fiLQEnabledDistSqr.SetValue(lq, new Vector2(targetSqrOn, targetSqrOff));
            }

            // Upgrade target GameObject's Light range flawlessly preserving straight color/intensity
            Light targetLight = null;
            // The light comes from the reflected field when it exists, otherwise from a Light on
            // the same object.
            if (this._fiLQLight != null)
            {
                targetLight = this._fiLQLight.GetValue(lq) as Light;
            }
            else
            {
                targetLight = lq.GetComponent<Light>();
            }

            if (targetLight != null && targetLight.type != LightType.Directional)
            {
                UpgradePointOrSpotLightRangeOnly(targetLight, profile);
            }
        }

        // Range-only optimization to prevent millions of unnecessary color/intensity accesses in scene loop
        private void UpgradePointOrSpotLightRangeOnly(Light light, UE5RenderProfile profile)
        {
            if (light == null || light.type == LightType.Directional) return;

            int id = light.GetInstanceID();
            // Lights reached both through LightQuality and through the scene-wide loop get the
            // same result, because the range is always derived from the cached base.
            if (!this._cachedLightRanges.TryGetValue(id, out float baseRange))
            {
                baseRange = light.range;
                this._cachedLightRanges[id] = baseRange;
            }

            if (!profile.EnableLumenGI)
            {
                light.range = baseRange;
                return;
            }

            float lumenRangeMult = Mathf.Clamp(profile.PointLightRangeMultiplier, 1.0f, 2.5f);
            // The range never drops below its base; base 10 with multiplier 2 gives 20, and a base
            // above 2500 is kept as is.
            light.range = Mathf.Max(baseRange, Mathf.Clamp(baseRange * lumenRangeMult, 1f, 2500f));
        }

        /// <summary>
        /// Gets the active rendering camera reliably matching vanilla Outward implementations
        /// </summary>
        public static Camera GetActiveGameplayCamera()
        {
            if (CharacterCamera.CharCamList != null && CharacterCamera.CharCamList.Count > 0)
            {
                // Only the first character camera is used; without a usable one this falls back to
                // Camera.main.
                CharacterCamera cc = CharacterCamera.CharCamList[0];
                if (cc != null && cc.CameraScript != null)
                    return cc.CameraScript;
            }
            return Camera.main;
        }

        private static bool ColorsApproxEqual(Color a, Color b)
        {
            // Alpha is ignored, and each channel must differ by less than 0.002.
            return Mathf.Abs(a.r - b.r) < 0.002f &&
                   Mathf.Abs(a.g - b.g) < 0.002f &&
                   Mathf.Abs(a.b - b.b) < 0.002f;
        }

        /// <summary>
        /// Negative channels are floored at 0, and alpha is always set to 1.
        /// </summary>
        private static Color ClampHDRColor(Color c, float maxChannel)
        {
            c.r = Mathf.Clamp(c.r, 0f, maxChannel);
            c.g = Mathf.Clamp(c.g, 0f, maxChannel);
            c.b = Mathf.Clamp(c.b, 0f, maxChannel);
            c.a = 1f;
            return c;
        }
    }
}
