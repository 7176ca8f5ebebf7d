/*
 * Sets up shadows and ambient occlusion from a UE5RenderProfile. One method writes Unity's global
 * shadow quality settings and the per-layer shadow cull distances of the sun and moon lights.
 * Another tunes a single CameraQuality: it reads private fields through reflection handles looked
 * up once in the constructor, sets environment cull distances, passes the screen-space shadow
 * component to ConfigureContactShadows, overrides post-processing ambient occlusion and turns off
 * SSAOPro. Values come either from the profile, many of them clamped into fixed ranges, or from
 * constants. A null profile makes each public method return without changes.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using OutwardUE5Overhaul.Presets;

namespace OutwardUE5Overhaul.Pipeline
{
    public class VSMShadowAndAOEngine
    {
        /// <summary>
        /// Handles to CameraQuality's private fields. Each is null when no field has that name;
        /// callers then fall back to GetComponent, or skip the step for the post-process profile.
        /// </summary>
        private readonly FieldInfo _fiCQCamera;
        private readonly FieldInfo _fiCQSSAO;
        private readonly FieldInfo _fiCQSSShadows;
        private readonly FieldInfo _fiCQProfile;

        public VSMShadowAndAOEngine()
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            Type cqType = typeof(CameraQuality);
            _fiCQCamera     = cqType.GetField("m_camera", flags);
            _fiCQSSAO       = cqType.GetField("m_ssao", flags);
            _fiCQSSShadows  = cqType.GetField("m_ssShadows", flags);
            _fiCQProfile    = cqType.GetField("m_profile", flags);
        }

        public void ApplyGlobalShadowSettings(UE5RenderProfile profile)
        {
            if (profile == null) return;

            // These are global QualitySettings, so they affect every camera and light, not only
            // the camera passed to the per-camera method.
            QualitySettings.shadows = ShadowQuality.All;
            QualitySettings.shadowResolution = ShadowResolution.VeryHigh;
            QualitySettings.shadowProjection = ShadowProjection.StableFit;
            QualitySettings.shadowCascades = 4;
            // A profile distance of 500 becomes 450 and 50 becomes 80.
            QualitySettings.shadowDistance = Mathf.Clamp(profile.ShadowDistance, 80f, 450f);
            // Splits are fractions of the shadow distance. With 300 and splits 0.05, 0.15 and 0.4,
            // the cascades end at 15, 45, 120 and 300.
            QualitySettings.shadowCascade4Split = new Vector3(
                Mathf.Clamp(profile.CascadeSplit0, 0.015f, 0.15f),
                Mathf.Clamp(profile.CascadeSplit1, 0.050f, 0.30f),
                Mathf.Clamp(profile.CascadeSplit2, 0.150f, 0.60f)
            );

            if (EnvironmentConditions.Instance != null)
            {
                float baseShadowDist = QualitySettings.shadowDistance;
                float envMult = profile.UncapEnvironmentShadowCulling ? 1.0f : 0.5f;

                // Unity treats a zero entry as no per-layer override, so only entries 0 and 11
                // take effect. For example, a 300 distance with culling capped gives layer 0 a
                // distance of 300 and layer 11 a distance of 150.
                float[] lightShadowCullDist = new float[32];
                lightShadowCullDist[0]  = baseShadowDist;
                lightShadowCullDist[11] = baseShadowDist * envMult;

                Light sunL = EnvironmentConditions.Instance.SunLight;
                if (sunL != null) sunL.layerShadowCullDistances = lightShadowCullDist;

                Light moonL = EnvironmentConditions.Instance.MoonLight;
                if (moonL != null) moonL.layerShadowCullDistances = lightShadowCullDist;
            }
        }

        public void ApplyCameraShadowAndAO(CameraQuality cq, UE5RenderProfile profile)
        {
            if (cq == null || profile == null) return;

            // GetComponent is used only when the reflected field is missing. If the field exists
            // but holds null, cqCamera stays null and the layer cull block below is skipped.
            Camera cqCamera = _fiCQCamera != null ? _fiCQCamera.GetValue(cq) as Camera : cq.GetComponent<Camera>();
            bool isInterior = LumenGIEngine.IsCameraInInterior(cqCamera);

            // Layer 11 of the camera cull array below gets the same value as EnvironmentMaxDist.
            // With uncapping on, a cull distance of 120 is raised to 200 and 400 is kept.
            if (profile.UncapEnvironmentShadowCulling)
            {
                cq.DefaultLayerShadowDistMult      = 1.0f;
                cq.EnvironmentLayerShadowDistMult  = 1.0f;
                cq.EnvironmentMaxDist              = Mathf.Max(200f, profile.CameraEnvironmentCullDistance);
            }
            else
            {
                cq.DefaultLayerShadowDistMult      = 1.0f;
                cq.EnvironmentLayerShadowDistMult  = 0.50f;
                cq.EnvironmentMaxDist              = 200f;
            }

            if (cqCamera != null)
            {
                // A zero entry means the layer is culled at the far clip plane, so only layers 2
                // and 11 get a limit. The new array replaces any earlier per-layer distances.
                float[] cullDistances = new float[32];
                cullDistances[2]  = 200f;
                cullDistances[11] = profile.UncapEnvironmentShadowCulling ? Mathf.Max(200f, profile.CameraEnvironmentCullDistance) : 200f;
                cqCamera.layerCullDistances = cullDistances;
            }

            // SE Screen Space Shadows (Contact Shadows)
            SEScreenSpaceShadows sss = _fiCQSSShadows != null ? _fiCQSSShadows.GetValue(cq) as SEScreenSpaceShadows : cq.GetComponent<SEScreenSpaceShadows>();
            if (sss != null)
            {
                ConfigureContactShadows(sss, profile, isInterior);
            }

            // Physical Ambient Occlusion
            PostProcessProfile cqProfile = _fiCQProfile != null ? _fiCQProfile.GetValue(cq) as PostProcessProfile : null;
            // There is no GetComponent fallback for the post-process profile, so AO is skipped
            // when that field is missing or the profile holds no AmbientOcclusion settings.
            if (cqProfile != null && cqProfile.TryGetSettings(out AmbientOcclusion ao) && ao != null)
            {
                ao.enabled.Override(true);
                ao.mode.Override(AmbientOcclusionMode.ScalableAmbientObscurance);
                ao.quality.Override(AmbientOcclusionQuality.High);

                // With enhanced AO, an AOIntensity of 3 clamps to 2.0, and indoors that becomes
                // 1.6. With enhanced AO off, the value is fixed at 0.8 whether or not the camera
                // is inside.
                float calculatedAOIntensity = profile.EnableEnhancedAO ? Mathf.Clamp(profile.AOIntensity, 0.2f, 2.0f) : 0.8f;
                if (isInterior && profile.EnableEnhancedAO) calculatedAOIntensity *= 0.8f;
                ao.intensity.Override(calculatedAOIntensity);

                ao.radius.Override(profile.EnableEnhancedAO ? Mathf.Clamp(profile.AORadius, 0.1f, 1.0f) : 0.3f);
                bool isDeferred = cqCamera != null && cqCamera.actualRenderingPath == RenderingPath.DeferredShading;
                // Ambient-only AO is requested only when the camera actually renders deferred; a
                // missing camera counts as not deferred.
                ao.ambientOnly.Override(isDeferred);
            }

            SSAOPro ssaoPro = _fiCQSSAO != null ? _fiCQSSAO.GetValue(cq) as SSAOPro : cq.GetComponent<SSAOPro>();
            // SSAOPro is turned off whenever it is found, so it does not run alongside the AO set
            // above.
            if (ssaoPro != null) ssaoPro.enabled = false;
        }

        public void ConfigureContactShadows(SEScreenSpaceShadows sss, UE5RenderProfile profile, bool isInterior)
        {
            if (sss == null || profile == null) return;

            // The conditional binds after the &&, so the game's SSShadows option is read only when
            // OptionManager and its graphic settings exist. Otherwise contact shadows count as
            // allowed.
            bool gameSettingAllow = OptionManager.Instance != null
                                    && OptionManager.Instance.CurrentGraphicSettings != null
                                    ? OptionManager.Instance.CurrentGraphicSettings.SSShadows == 1 : true;

            // With the VSM option off, the game's on/off choice and fixed sample, range, thickness
            // and blend values are used. Fields written only in the enhanced branch keep their
            // last values.
            if (!profile.EnableVSMContactShadows)
            {
                sss.enabled = gameSettingAllow;
                sss.samples = 32;
                sss.range = 0.7f;
                sss.zThickness = 0.1f;
                sss.blendStrength = 1f;
                return;
            }

            // The enhanced branch never writes sss.enabled, so the component keeps its current
            // on/off state.
            sss.samples = Mathf.Clamp(profile.ContactShadowSamples, 16, 48);
            sss.nearSampleQuality = 1.25f;
            // Indoors the range only has a ceiling: 1.2 becomes 0.45 and 0.2 stays 0.2. Outdoors
            // 0.1 is raised to 0.30 and 3.0 is cut to 2.5.
            sss.range = isInterior
                ? Mathf.Min(0.45f, profile.ContactShadowRange)
                : Mathf.Clamp(profile.ContactShadowRange, 0.30f, 2.5f);

            sss.zThickness = Mathf.Clamp(profile.ContactShadowZThickness, 0.04f, 0.30f);
            sss.traceBias = 0.02f;
            // Indoors the blend is scaled before clamping: 0.9 gives 0.495, and 2.0 gives 1.0 both
            // indoors and outdoors.
            sss.blendStrength = isInterior
                ? Mathf.Clamp01(profile.ContactShadowBlendStrength * 0.55f)
                : Mathf.Clamp01(profile.ContactShadowBlendStrength);

            sss.accumulation = 0.9f;
            sss.lengthFade = 0.7f;
            sss.stochasticSampling = false;
            sss.leverageTemporalAA = false;
            sss.bilateralBlur = true;
            sss.blurPasses = 2;
            sss.blurDepthTolerance = 0.1f;
        }
    }
}
