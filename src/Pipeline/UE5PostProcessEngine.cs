/*
 * Rewrites the post-processing of the game's CameraQuality cameras to match a UE5RenderProfile,
 * and eases depth-of-field focus toward what each camera is looking at. ApplyCameraPostProcessing
 * reads the camera, post-process profile and legacy bloom out of a CameraQuality through reflected
 * private fields. It sets up the camera and its PostProcessLayer, turns the legacy bloom off, and
 * then passes the PostProcessProfile through the grading, bloom, depth-of-field and lens steps in
 * that order. The first ColorGrading and Bloom values this instance meets are cached; they are
 * restored when a feature is off and serve as the base for profile offsets. UpdateDynamicAutofocus
 * sphere-casts from each character camera and leaves its latest focus in a shared field that the
 * next apply starts from.
 */
using System.Reflection;
using OutwardUE5Overhaul.Presets;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace OutwardUE5Overhaul.Pipeline
{
    /// <summary>
    /// Core Post-Processing & Physically Based Unified Graphics Overhaul Engine
    /// Manages profile mutation, adaptive color remapping, and real-time post stacks.
    /// </summary>
    public class UE5PostProcessEngine
    {
        /// <summary>
        /// Cached ColorGrading values, captured from the first ColorGrading this instance
        /// configures. One instance shares them across every profile it is given. When ACES grading
        /// is off they are written back, and when it is on they are the base that profile offsets
        /// are added to.
        /// </summary>
        private GradingMode _vanillaGradingMode = GradingMode.HighDefinitionRange;
        private Tonemapper _vanillaTonemapper = Tonemapper.ACES;
        private float _vanillaContrast = 0f;
        private float _vanillaSaturation = 0f;
        private float _vanillaTemp = 0f;
        private float _vanillaTint = 0f;
        private Vector4 _vanillaLift = new Vector4(1f, 1f, 1f, 0f);
        private Vector4 _vanillaGamma = new Vector4(1f, 1f, 1f, 0f);
        private Vector4 _vanillaGain = new Vector4(1f, 1f, 1f, 0f);
        private bool _hasCachedVanillaGrading = false;

        /// <summary>
        /// Cached Bloom values, captured the same way on the first ConfigureBloom call and restored
        /// whenever physical bloom is off.
        /// </summary>
        private float _vanillaBloomIntensity = 0.8f;
        private float _vanillaBloomThreshold = 1.1f;
        private float _vanillaBloomSoftKnee = 0.5f;
        private float _vanillaBloomDiffusion = 7f;
        private bool _hasCachedVanillaBloom = false;

        /// <summary>
        /// Reflected handles to private fields of CameraQuality. Each is null if the lookup found
        /// no such field, and callers fall back or skip in that case.
        /// </summary>
        private readonly FieldInfo _fiCQCamera;
        private readonly FieldInfo _fiCQProfile;
        private readonly FieldInfo _fiCQBloom;
        
        /// <summary>
        /// Focus distance shared by all cameras. UpdateDynamicAutofocus updates it and
        /// ConfigureDepthOfField reads it, so a new apply starts from the last eased focus and not
        /// from a fixed value.
        /// </summary>
        private float _currentFocusDistance = 6.5f;

        public UE5PostProcessEngine()
        {
            // Private fields must be included, or GetField would not find the m_ fields.
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var cqType = typeof(CameraQuality);
            _fiCQCamera = cqType.GetField("m_camera", flags);
            _fiCQProfile = cqType.GetField("m_profile", flags);
            _fiCQBloom = cqType.GetField("m_bloom", flags);
        }

        /// <summary>
        /// Fully configures the post-process profile stack of the given CameraQuality instance.
        /// </summary>
        public void ApplyCameraPostProcessing(CameraQuality cq, UE5RenderProfile profile)
        {
            // Nothing is changed unless both a target and a profile are given.
            if (cq == null || profile == null) return;

            // If the camera field cannot be read by reflection, the Camera component on the same
            // object is used instead.
            Camera camera = (_fiCQCamera != null) 
                ? _fiCQCamera.GetValue(cq) as Camera 
                : cq.GetComponent<Camera>();

            // There is no component fallback for the post-process profile. Without the reflected
            // field, ppProfile stays null and every profile-level step below is skipped.
            PostProcessProfile ppProfile = (_fiCQProfile != null) 
                ? _fiCQProfile.GetValue(cq) as PostProcessProfile 
                : null;

            // The interior flag is taken here and only used by ConfigureColorGrading to add the
            // indoor exposure boost.
            bool isInterior = LumenGIEngine.IsCameraInInterior(camera);

            if (camera != null)
            {
                // HDR has to stay on for the HDR grading mode and the bloom thresholds above 1 set
                // later.
                camera.allowHDR = true;
                camera.allowMSAA = false; // Handled by screen-space AA
                // Drop motion vectors when neither TAA, SSR nor motion blur needs them
                if (!profile.EnableTemporalAA && !profile.EnableScreenSpaceReflections && !profile.EnableMotionBlur)
                {
                    // Clears only the motion-vector bit and leaves any other depth texture flags
                    // on the camera as they were.
                    camera.depthTextureMode &= ~DepthTextureMode.MotionVectors;
                }

                // Apply PostProcessLayer antialiasing settings
                PostProcessLayer ppLayer = camera.GetComponent<PostProcessLayer>();
                // A camera without a PostProcessLayer keeps its own antialiasing. Only the profile
                // settings below still apply.
                if (ppLayer != null)
                {
                    ConfigurePostProcessLayer(ppLayer, profile);
                }
            }

            // Disable legacy custom Sonic Ether Bloom to allow professional PostProcessing Bloom to handle HDR
            SENaturalBloomAndDirtyLens legacyBloom = (_fiCQBloom != null)
                ? _fiCQBloom.GetValue(cq) as SENaturalBloomAndDirtyLens
                : cq.GetComponent<SENaturalBloomAndDirtyLens>();

            // The legacy bloom is disabled before the profile null check, so it is turned off even
            // when there is no profile to configure.
            if (legacyBloom != null)
            {
                legacyBloom.enabled = false;
            }

            // Every step from here on edits the profile, so a missing profile ends the apply.
            if (ppProfile == null) return;

            // Ensure Auto Exposure is permanently disabled to maintain stable eye-adapted lighting
            if (ppProfile.TryGetSettings(out AutoExposure autoExp) && autoExp != null)
            {
                // Overriding enabled to false keeps the AutoExposure settings in the profile but
                // stops them from running.
                autoExp.enabled.Override(false);
            }

            // The order only matters for shared state: grading and bloom cache vanilla values on
            // their first call, and depth of field reads the shared focus distance.
            ConfigureColorGrading(ppProfile, profile, isInterior);
            ConfigureBloom(ppProfile, profile);
            ConfigureDepthOfField(ppProfile, profile);
            ConfigureLensAndFilmEffects(ppProfile, profile);
        }

        /// <summary>
        /// Chooses one antialiasing mode. TAA wins when the profile enables it. SMAA High is used
        /// when ACES grading or the PBR overhaul is on. Otherwise the choice follows the game's own
        /// antialiasing option.
        /// </summary>
        private void ConfigurePostProcessLayer(PostProcessLayer ppLayer, UE5RenderProfile profile)
        {
            // Keeps a NaN or infinite pixel from spreading through the later effects, which
            // matters with HDR on and TAA history blending.
            ppLayer.stopNaNPropagation = true;

            if (profile.EnableTemporalAA)
            {
                ppLayer.antialiasingMode = PostProcessLayer.Antialiasing.TemporalAntialiasing;
                if (ppLayer.temporalAntialiasing != null)
                {
                    // Clamped TAA presets
                    ppLayer.temporalAntialiasing.jitterSpread = Mathf.Clamp(profile.TAAJitterSpread, 0.10f, 0.32f);
                    // Each TAA value is forced into a fixed range. For example, a profile jitter
                    // spread of 0.5 becomes 0.32, and a stationary blending of 0.7 becomes 0.88.
                    ppLayer.temporalAntialiasing.stationaryBlending = Mathf.Clamp(profile.TAAStationaryBlending, 0.88f, 0.98f);
                    ppLayer.temporalAntialiasing.motionBlending = Mathf.Clamp(profile.TAAMotionBlending, 0.75f, 0.95f);
                    ppLayer.temporalAntialiasing.sharpness = Mathf.Clamp(profile.TAASharpness, 0f, 1.2f);
                }
            }
            else if (profile.EnableACESFilmicGrading || profile.EnablePBRMaterialOverhaul)
            {
                // Use high quality SMAA when TAA is off
                ppLayer.antialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
                if (ppLayer.subpixelMorphologicalAntialiasing != null)
                {
                    ppLayer.subpixelMorphologicalAntialiasing.quality = SubpixelMorphologicalAntialiasing.Quality.High;
                }
            }
            else
            {
                // When the option manager or its settings are missing, the quality is assumed to
                // be 1, which selects SMAA.
                int vanillaAa = (OptionManager.Instance != null && OptionManager.Instance.CurrentGraphicSettings != null)
                    ? OptionManager.Instance.CurrentGraphicSettings.AntiAliasingQuality
                    : 1;
                // Any quality above 0 maps to SMAA. The layer offers no finer match for the game's
                // levels.
                ppLayer.antialiasingMode = (vanillaAa > 0)
                    ? PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing
                    : PostProcessLayer.Antialiasing.None;
            }
        }

        /// <summary>
        /// Builds one target value per ColorGrading parameter, either the cached vanilla value or a
        /// profile-derived one, and then writes only the parameters that differ from the current
        /// value by more than a small tolerance.
        /// </summary>
        private void ConfigureColorGrading(PostProcessProfile ppProfile, UE5RenderProfile profile, bool isInterior)
        {
            // Profiles without ColorGrading settings are left ungraded. No settings are added
            // here.
            if (!ppProfile.TryGetSettings(out ColorGrading cg) || cg == null) return;

            // Cache vanilla settings on first use (allows live profile switching & reappraisal)
            if (!_hasCachedVanillaGrading)
            {
                _vanillaGradingMode = cg.gradingMode.value;
                _vanillaTonemapper = cg.tonemapper.value;
                _vanillaContrast = cg.contrast.value;
                _vanillaSaturation = cg.saturation.value;
                _vanillaTemp = cg.temperature.value;
                _vanillaTint = cg.tint.value;
                _vanillaLift = cg.lift.value;
                _vanillaGamma = cg.gamma.value;
                _vanillaGain = cg.gain.value;
                _hasCachedVanillaGrading = true;
            }

            // The player's brightness option feeds post exposure in both branches. If options are
            // unavailable it counts as 0.
            float playerBrightness = 0f;
            if (OptionManager.Instance != null && OptionManager.Instance.CurrentGraphicSettings != null)
            {
                playerBrightness = OptionManager.Instance.CurrentGraphicSettings.Brightness;
            }

            GradingMode targetMode;
            Tonemapper targetTonemapper;
            float computedPostExposure;
            float computedContrast;
            float computedSaturation;
            float computedTemperature;
            float computedTint;
            Vector4 computedLift;
            Vector4 computedGamma;
            Vector4 computedGain;

            // With ACES grading off, every parameter returns to its cached vanilla value, except
            // post exposure, which becomes the brightness option alone.
            if (!profile.EnableACESFilmicGrading)
            {
                // Restore settings if the profile has color grading turned off
                targetMode = _vanillaGradingMode;
                targetTonemapper = _vanillaTonemapper;
                computedPostExposure = playerBrightness;
                computedContrast = _vanillaContrast;
                computedSaturation = _vanillaSaturation;
                computedTemperature = _vanillaTemp;
                computedTint = _vanillaTint;
                computedLift = _vanillaLift;
                computedGamma = _vanillaGamma;
                computedGain = _vanillaGain;
            }
            else
            {
                // Calculate profile color grading presets
                float effectivePostExposure = isInterior ? profile.IndoorExposureBoost : 0.0f;

                // Offsets are added to the vanilla values and then clamped. For example, vanilla
                // contrast 10 plus profile contrast 55 gives 65, which is clamped to 60. Lift,
                // gamma and gain are not offsets: they replace the vanilla values outright.
                targetMode = GradingMode.HighDefinitionRange;
                targetTonemapper = Tonemapper.ACES;
                // Example: brightness 0.2, offset 0.3, indoor boost 0.5 gives 1.0 inside, and 0.5
                // outside, where the boost counts as 0.
                computedPostExposure = playerBrightness + profile.PostExposureOffset + effectivePostExposure;
                computedContrast = Mathf.Clamp(_vanillaContrast + profile.Contrast, -40.0f, 60.0f);
                computedSaturation = Mathf.Clamp(_vanillaSaturation + profile.Saturation, -40.0f, 60.0f);
                computedTemperature = Mathf.Clamp(_vanillaTemp + profile.Temperature, -40.0f, 40.0f);
                computedTint = Mathf.Clamp(_vanillaTint + profile.Tint, -40.0f, 40.0f);
                computedLift = profile.Lift;
                computedGamma = profile.Gamma;
                computedGain = profile.Gain;
            }

            // The component is switched on in both branches, so restoring vanilla values also
            // leaves ColorGrading enabled.
            if (!cg.enabled.value)
            {
                cg.enabled.Override(true);
            }

            if (cg.gradingMode.value != targetMode)
            {
                cg.gradingMode.Override(targetMode);
            }

            if (cg.tonemapper.value != targetTonemapper)
            {
                cg.tonemapper.Override(targetTonemapper);
            }

            // Writing only on a real change means repeated applies with the same inputs leave the
            // settings as they are. Float parameters use 0.001 for exposure and 0.01 for the
            // others.
            if (Mathf.Abs(cg.postExposure.value - computedPostExposure) > 0.001f)
            {
                cg.postExposure.Override(computedPostExposure);
            }

            if (Mathf.Abs(cg.contrast.value - computedContrast) > 0.01f)
            {
                cg.contrast.Override(computedContrast);
            }

            if (Mathf.Abs(cg.saturation.value - computedSaturation) > 0.01f)
            {
                cg.saturation.Override(computedSaturation);
            }

            if (Mathf.Abs(cg.temperature.value - computedTemperature) > 0.01f)
            {
                cg.temperature.Override(computedTemperature);
            }

            if (Mathf.Abs(cg.tint.value - computedTint) > 0.01f)
            {
                cg.tint.Override(computedTint);
            }

            // Vector4 trackball values are compared by the squared length of their difference. A
            // threshold of 0.00001 corresponds to a distance of about 0.003.
            if ((cg.lift.value - computedLift).sqrMagnitude > 0.00001f)
            {
                cg.lift.Override(computedLift);
            }

            if ((cg.gamma.value - computedGamma).sqrMagnitude > 0.00001f)
            {
                cg.gamma.Override(computedGamma);
            }

            if ((cg.gain.value - computedGain).sqrMagnitude > 0.00001f)
            {
                cg.gain.Override(computedGain);
            }
        }

        /// <summary>
        /// Either restores the cached bloom and lets the game's bloom option decide whether it is
        /// on, or forces bloom on with clamped profile values.
        /// </summary>
        private void ConfigureBloom(PostProcessProfile ppProfile, UE5RenderProfile profile)
        {
            if (!ppProfile.TryGetSettings(out Bloom bloom) || bloom == null) return;

            // Cache vanilla bloom settings on first use
            if (!_hasCachedVanillaBloom)
            {
                // The cache runs before the branch below, so the restore path always has real
                // values to write back.
                _vanillaBloomIntensity = bloom.intensity.value;
                _vanillaBloomThreshold = bloom.threshold.value;
                _vanillaBloomSoftKnee = bloom.softKnee.value;
                _vanillaBloomDiffusion = bloom.diffusion.value;
                _hasCachedVanillaBloom = true;
            }

            if (!profile.EnablePhysicalBloom)
            {
                // Bloom counts as enabled if the option is above 0. It defaults to on when options
                // are unavailable.
                bool vanillaEnabled = (OptionManager.Instance != null && OptionManager.Instance.CurrentGraphicSettings != null)
                    ? OptionManager.Instance.CurrentGraphicSettings.Bloom > 0
                    : true;
                bloom.enabled.Override(vanillaEnabled);
                bloom.intensity.Override(_vanillaBloomIntensity);
                bloom.threshold.Override(_vanillaBloomThreshold);
                bloom.softKnee.Override(_vanillaBloomSoftKnee);
                bloom.diffusion.Override(_vanillaBloomDiffusion);
                return;
            }

            // Clamped bloom settings from the profile
            bloom.enabled.Override(true);
            bloom.intensity.Override(Mathf.Clamp(profile.BloomIntensity, 0.0f, 2.5f));
            // Example: a profile threshold of 0.5 is raised to 0.8. This keeps bloom to brighter
            // pixels.
            bloom.threshold.Override(Mathf.Clamp(profile.BloomThreshold, 0.8f, 2.5f));
            bloom.softKnee.Override(Mathf.Clamp01(profile.BloomSoftKnee));
            bloom.diffusion.Override(Mathf.Clamp(profile.BloomDiffusion, 1.0f, 9.5f));
            // Caps the brightness any pixel contributes to bloom at 16. This is set only on the
            // profile path.
            bloom.clamp.Override(16.0f);
        }

        /// <summary>
        /// Without autofocus, depth of field follows the game's option. With it, depth of field is
        /// forced on, and its focus comes from the shared distance that UpdateDynamicAutofocus
        /// moves.
        /// </summary>
        private void ConfigureDepthOfField(PostProcessProfile ppProfile, UE5RenderProfile profile)
        {
            if (!ppProfile.TryGetSettings(out DepthOfField dof) || dof == null) return;

            if (!profile.EnableDynamicAutofocusDoF)
            {
                // Unlike bloom, depth of field defaults to off when options are unavailable.
                bool vanillaEnabled = (OptionManager.Instance != null && OptionManager.Instance.CurrentGraphicSettings != null)
                    ? OptionManager.Instance.CurrentGraphicSettings.DepthOfField > 0
                    : false;
                dof.enabled.Override(vanillaEnabled);
                return;
            }

            dof.enabled.Override(true);
            // Uses the last eased focus distance, or 6.5 before any autofocus update. A re-apply
            // then does not make the focus jump.
            dof.focusDistance.Override(_currentFocusDistance);
            dof.aperture.Override(Mathf.Clamp(profile.DoFAperture, 1.8f, 16.0f));
            dof.focalLength.Override(Mathf.Clamp(profile.DoFFocalLength, 15.0f, 90.0f));
            dof.kernelSize.Override(KernelSize.Large); // High quality bokeh kernel
        }

        /// <summary>
        /// Motion blur is only configured if the profile already has it. Vignette, chromatic
        /// aberration and grain are added to the profile when missing, so they can be driven by the
        /// profile.
        /// </summary>
        private void ConfigureLensAndFilmEffects(PostProcessProfile ppProfile, UE5RenderProfile profile)
        {
            // 1. Motion Blur
            if (ppProfile.TryGetSettings(out MotionBlur motionBlur) && motionBlur != null)
            {
                // A shutter angle of 1 degree or less counts as off, even when motion blur is
                // enabled.
                motionBlur.enabled.Override(profile.EnableMotionBlur && profile.MotionBlurShutterAngle > 1.0f);
                motionBlur.shutterAngle.Override(Mathf.Clamp(profile.MotionBlurShutterAngle, 0.0f, 360.0f));
                motionBlur.sampleCount.Override(10);
            }

            // 2. Vignette
            if (!ppProfile.TryGetSettings(out Vignette vignette))
            {
                // AddSettings puts the effect into the shared profile asset itself, so it stays
                // there for later applies.
                vignette = ppProfile.AddSettings<Vignette>();
            }
            if (vignette != null)
            {
                // Intensities of 0.005 or less switch the effect off. Higher values are clamped to
                // 0 to 1. The same rule holds for chromatic aberration and grain below.
                vignette.enabled.Override(profile.VignetteIntensity > 0.005f);
                vignette.mode.Override(VignetteMode.Classic);
                vignette.intensity.Override(Mathf.Clamp01(profile.VignetteIntensity));
                vignette.smoothness.Override(0.45f);
                vignette.roundness.Override(1.0f);
                vignette.rounded.Override(false);
                vignette.color.Override(new Color(0.02f, 0.02f, 0.03f, 1.0f));
            }

            // 3. Chromatic Aberration
            if (!ppProfile.TryGetSettings(out ChromaticAberration chroma))
            {
                chroma = ppProfile.AddSettings<ChromaticAberration>();
            }
            if (chroma != null)
            {
                chroma.enabled.Override(profile.ChromaticAberrationIntensity > 0.005f);
                chroma.intensity.Override(Mathf.Clamp01(profile.ChromaticAberrationIntensity));
                chroma.fastMode.Override(true);
            }

            // 4. Film Grain
            if (!ppProfile.TryGetSettings(out Grain grain))
            {
                grain = ppProfile.AddSettings<Grain>();
            }
            if (grain != null)
            {
                grain.enabled.Override(profile.FilmGrainIntensity > 0.005f);
                grain.colored.Override(false);
                grain.intensity.Override(Mathf.Clamp01(profile.FilmGrainIntensity));
                grain.size.Override(0.8f);
                grain.lumContrib.Override(0.75f);
            }
        }

        /// <summary>
        /// Casts safety sphere raycasts from the camera to dynamically update depth of field focus target distance.
        /// </summary>
        public void UpdateDynamicAutofocus(UE5RenderProfile profile)
        {
            // Does nothing unless autofocus is on. This matches ConfigureDepthOfField, which only
            // hands focus control to this method in that case.
            if (profile == null || !profile.EnableDynamicAutofocusDoF) return;
            // Each camera is handled on its own. A camera is skipped if it has no Camera, no
            // CameraQuality, no reflected profile or no DepthOfField settings.
            if (CharacterCamera.CharCamList == null || CharacterCamera.CharCamList.Count == 0) return;

            for (int i = 0; i < CharacterCamera.CharCamList.Count; i++)
            {
                CharacterCamera charCam = CharacterCamera.CharCamList[i];
                if (charCam == null || charCam.CameraScript == null) continue;

                Camera camera = charCam.CameraScript;
                CameraQuality cq = camera.GetComponent<CameraQuality>();
                if (cq == null) continue;

                PostProcessProfile ppProfile = (_fiCQProfile != null) 
                    ? _fiCQProfile.GetValue(cq) as PostProcessProfile 
                    : null;

                if (ppProfile == null || !ppProfile.TryGetSettings(out DepthOfField dof) || dof == null) continue;

                // Determine base focal depth from the target character
                float baseFocusDist = 4.5f;
                // The base distance is from the camera to the target character's center, or 4.5
                // when there is no target.
                if (charCam.TargetCharacter != null)
                {
                    baseFocusDist = Vector3.Distance(camera.transform.position, charCam.TargetCharacter.CenterPosition);
                }

                float targetFocusDist = baseFocusDist + 2.5f;

                // Sphere cast to detect barriers, doors, interior separation, or hills
                RaycastHit hit;
                int layers = -33; // Ignores layer 5
                // The cast starts 85% of the way to the character, so geometry between the camera
                // and the player is not picked up as the focus.
                Vector3 sphereOrigin = camera.transform.position + (camera.transform.forward * (baseFocusDist * 0.85f));

                // Trigger colliders are ignored. The cast has a radius of 0.30 and reaches up to
                // 120 units.
                if (Physics.SphereCast(sphereOrigin, 0.30f, camera.transform.forward, out hit, 120.0f, layers, QueryTriggerInteraction.Ignore))
                {
                    // Example: base 4 puts the origin 3.4 ahead. A hit 2 further gives 5.4, and
                    // max(4, 5.4) gives a target of 5.4. Taking the max means a hit never pulls
                    // focus in front of the character.
                    float obstacleDist = (baseFocusDist * 0.85f) + hit.distance;
                    targetFocusDist = Mathf.Max(baseFocusDist, obstacleDist);
                }
                else
                {
                    // With nothing hit within range, focus moves to a fixed 25 units.
                    targetFocusDist = 25.0f; // Open-world depth-of-field optical falloff
                }

                // Unscaled delta time keeps the easing going when the game's time scale is 0.
                float dt = Time.unscaledDeltaTime;
                // Exponential easing. At 60 fps, t = 0.0167 × 7.5 ≈ 0.125, so a focus of 6.5
                // heading for 10 moves to about 6.94. Lerp clamps t at 1, so a long frame snaps
                // straight to the target.
                float newVal = Mathf.Lerp(dof.focusDistance.value, targetFocusDist, dt * 7.5f);
                // Steps of 0.05 or less are not written, so the value stops updating once it is
                // close to the target.
                if (Mathf.Abs(newVal - dof.focusDistance.value) > 0.05f)
                {
                    // Each camera eases its own depth of field from its own focus. The shared
                    // value keeps the last one, for the next apply to start from.
                    _currentFocusDistance = newVal;
                    dof.focusDistance.Override(_currentFocusDistance);
                }
            }
        }
    }
}
