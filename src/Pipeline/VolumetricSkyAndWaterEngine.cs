/*
 * Tunes the TOD_Sky atmosphere and clouds, per-camera fog, god rays, screen-space reflections and
 * the texture sizes of water reflections from a UE5RenderProfile. Sky values are written as
 * multiples of a baseline read once from the sky, and fog settings are recorded per fog component.
 * Because of this, repeated calls with changing profiles start from the same originals instead of
 * compounding. The per-camera method reads CameraQuality's private fields through reflection
 * handles looked up once in the constructor. Interior detection decides whether the fog start is
 * pushed out and whether rays may run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityStandardAssets.ImageEffects;
using OutwardUE5Overhaul.Presets;

namespace OutwardUE5Overhaul.Pipeline
{
    public class VolumetricSkyAndWaterEngine
    {
        /// <summary>
        /// These are null when no field has the name. The rays and camera lookups then fall back to
        /// GetComponent, and the post-process profile is treated as absent.
        /// </summary>
        private readonly FieldInfo _fiCQRays;
        private readonly FieldInfo _fiCQScattering;
        private readonly FieldInfo _fiCQProfile;
        private readonly FieldInfo _fiCQCamera;

        /// <summary>
        /// Until the first capture, these initializers are the baseline that the overhaul
        /// multiplies. Restoring happens only after a capture.
        /// </summary>
        private bool  _hasCachedSky = false;
        private float _origRayleigh = 1f, _origMie = 1f, _origDirectionality = 0.7f, _origContrast = 1f;
        private float _origCloudSharpness = 1f, _origCloudScattering = 1f, _origCloudAttenuation = 1f;

        /// <summary>
        /// Keyed by the GlobalFog component's instance ID, filled the first time each component is
        /// seen, and never updated or removed.
        /// </summary>
        private readonly Dictionary<int, CachedGlobalFogProps> _origGlobalFog = new Dictionary<int, CachedGlobalFogProps>();

        public VolumetricSkyAndWaterEngine()
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            Type cqType = typeof(CameraQuality);
            _fiCQRays        = cqType.GetField("m_rays", flags);
            _fiCQScattering  = cqType.GetField("m_scattering", flags);
            _fiCQProfile     = cqType.GetField("m_profile", flags);
            _fiCQCamera      = cqType.GetField("m_camera", flags);
        }

        public void ApplySkyAndAtmosphere(UE5RenderProfile profile)
        {
            if (profile == null) return;
            TOD_Sky sky = TOD_Sky.Instance;
            if (sky == null) return;

            // The baseline is captured only once and only when both Atmosphere and Clouds exist,
            // so later calls never treat already-modified values as the original.
            if (!_hasCachedSky && sky.Atmosphere != null && sky.Clouds != null)
            {
                _origRayleigh = sky.Atmosphere.RayleighMultiplier;
                _origMie = sky.Atmosphere.MieMultiplier;
                _origDirectionality = sky.Atmosphere.Directionality;
                _origContrast = sky.Atmosphere.Contrast;

                _origCloudSharpness = sky.Clouds.Sharpness;
                _origCloudScattering = sky.Clouds.Scattering;
                _origCloudAttenuation = sky.Clouds.Attenuation;

                _hasCachedSky = true;
            }

            // Turning the overhaul off restores the captured values, but the quality enums set
            // below keep whatever they were last set to.
            if (!profile.EnableVolumetricSkyOverhaul)
            {
                if (_hasCachedSky && sky.Atmosphere != null && sky.Clouds != null)
                {
                    sky.Atmosphere.RayleighMultiplier = _origRayleigh;
                    sky.Atmosphere.MieMultiplier = _origMie;
                    sky.Atmosphere.Directionality = _origDirectionality;
                    sky.Atmosphere.Contrast = _origContrast;

                    sky.Clouds.Sharpness = _origCloudSharpness;
                    sky.Clouds.Scattering = _origCloudScattering;
                    sky.Clouds.Attenuation = _origCloudAttenuation;
                }
                return;
            }

            sky.SkyQuality = TOD_SkyQualityType.Enhanced;
            sky.CloudQuality = TOD_CloudQualityType.Single;
            sky.MeshQuality = TOD_MeshQualityType.High;
            sky.StarQuality = TOD_StarQualityType.High;
            sky.ColorRange = TOD_ColorRangeType.HDR;
            sky.ColorOutput = TOD_ColorOutputType.HDR;

            if (sky.Atmosphere != null)
            {
                // Boosts are relative to the baseline. With an original Rayleigh of 1.2 and a
                // boost of 2.0, the clamp to 1.6 gives 1.92 on every call. Directionality is an
                // absolute clamped value instead.
                sky.Atmosphere.RayleighMultiplier = _origRayleigh * Mathf.Clamp(profile.RayleighScatteringBoost, 0.7f, 1.6f);
                sky.Atmosphere.MieMultiplier = _origMie * Mathf.Clamp(profile.MieScatteringBoost, 0.7f, 1.6f);
                sky.Atmosphere.Directionality = Mathf.Clamp(profile.SunDirectionality, 0.5f, 0.9f);
                sky.Atmosphere.Contrast = _origContrast * 1.04f;
            }

            if (sky.Clouds != null)
            {
                // Attenuation is captured and restored but not changed here.
                sky.Clouds.Sharpness = _origCloudSharpness * Mathf.Clamp(profile.CloudSharpness, 0.5f, 2.0f);
                sky.Clouds.Scattering = _origCloudScattering * Mathf.Clamp(profile.CloudScattering, 0.5f, 2.0f);
            }
        }

        public void ApplyCameraVolumetricsAndSSR(CameraQuality cq, UE5RenderProfile profile)
        {
            if (cq == null || profile == null) return;

            Camera cqCamera = _fiCQCamera != null ? _fiCQCamera.GetValue(cq) as Camera : cq.GetComponent<Camera>();
            PostProcessProfile cqProfile = _fiCQProfile != null ? _fiCQProfile.GetValue(cq) as PostProcessProfile : null;
            bool isInterior = LumenGIEngine.IsCameraInInterior(cqCamera);

            if (cqCamera != null)
            {
                GlobalFog fog = cqCamera.GetComponent<GlobalFog>();
                if (fog != null)
                {
                    int fogId = fog.GetInstanceID();
                    // The first call for a fog component records its settings. Each later call
                    // resets height and distance fog from that record.
                    if (!_origGlobalFog.TryGetValue(fogId, out CachedGlobalFogProps cached))
                    {
                        cached = new CachedGlobalFogProps
                        {
                            DistanceFog = fog.distanceFog,
                            HeightFog = fog.heightFog,
                            StartDistance = fog.startDistance
                        };
                        _origGlobalFog[fogId] = cached;
                    }

                    fog.heightFog = cached.HeightFog;
                    fog.distanceFog = cached.DistanceFog;

                    // Indoors with Lumen GI on, fog starts at least 65 units out: a cached 20
                    // becomes 65 and a cached 100 stays 100. In every other case the cached start
                    // is restored.
                    if (profile.EnableLumenGI && isInterior)
                        fog.startDistance = Mathf.Max(cached.StartDistance, 65f);
                    else
                        fog.startDistance = cached.StartDistance;
                }
            }

            TOD_Rays rays = _fiCQRays != null ? _fiCQRays.GetValue(cq) as TOD_Rays : cq.GetComponent<TOD_Rays>();
            if (rays != null)
            {
                // This parses as (manager && settings) ? RayQuality > 0 : true, so rays are
                // allowed when no options manager exists.
                bool graphicsAllowRays = OptionManager.Instance != null
                                         && OptionManager.Instance.CurrentGraphicSettings != null
                                         ? OptionManager.Instance.CurrentGraphicSettings.RayQuality > 0 : true;

                // The enhanced branch needs the overhaul on, an intensity above 0.01, the game's
                // ray option allowing rays, and an exterior camera. An intensity of 1.5 is clamped
                // to 1.2.
                if (profile.EnableVolumetricSkyOverhaul && profile.GodRayIntensity > 0.01f && graphicsAllowRays && !isInterior)
                {
                    rays.enabled = true;
                    rays.Resolution = TOD_ImageEffect.ResolutionType.High;
                    rays.UseDepthTexture = true;
                    rays.BlurIterations = 3;
                    rays.BlurRadius = 2.2f;
                    rays.Intensity = Mathf.Clamp(profile.GodRayIntensity, 0f, 1.2f);
                }
                else
                {
                    // Rays are never turned on indoors, nor with the sky overhaul on and its
                    // intensity at zero. Otherwise they follow the game's ray-quality option, at
                    // reduced settings.
                    rays.enabled = graphicsAllowRays && !isInterior && !profile.EnableVolumetricSkyOverhaul;
                    rays.Resolution = TOD_ImageEffect.ResolutionType.Normal;
                    rays.BlurIterations = 2;
                    rays.Intensity = 0.4f;
                }
            }

            // With SSR off, only the enabled flag is overridden, so preset and distance overrides
            // from earlier calls stay on the settings object.
            if (cqProfile != null && cqProfile.TryGetSettings(out ScreenSpaceReflections ssr) && ssr != null)
            {
                if (!profile.EnableScreenSpaceReflections)
                {
                    ssr.enabled.Override(false);
                }
                else
                {
                    ssr.enabled.Override(true);
                    ssr.preset.Override(ScreenSpaceReflectionPreset.High);
                    ssr.resolution.Override(ScreenSpaceReflectionResolution.Downsampled);
                    // A march distance of 250 becomes 180 and 20 becomes 40.
                    ssr.maximumMarchDistance.Override(Mathf.Clamp(profile.SSRMaxMarchDistance, 40f, 180f));
                    ssr.distanceFade.Override(0.25f);
                    ssr.vignette.Override(0.2f);
                }
            }
        }

        public void ApplyWaterOverhaul(UE5RenderProfile profile)
        {
            if (profile == null) return;

            // Without the overhaul every water surface uses 256. With it, 2048 is cut to 1024 and
            // 128 is raised to 256.
            int waterTexRes = profile.EnableVolumetricSkyOverhaul
                                ? Mathf.Clamp(profile.PlanarWaterResolution, 256, 1024)
                                : 256;

            // FindObjectsOfType returns only active loaded objects, so water that becomes active
            // later needs another call.
            WaterRender[] waterRenders = UnityEngine.Object.FindObjectsOfType<WaterRender>();
            if (waterRenders != null)
            {
                for (int i = 0; i < waterRenders.Length; i++)
                {
                    WaterRender wr = waterRenders[i];
                    // Objects whose name contains "DEPTH" (a case-sensitive match) keep their own
                    // texture sizes.
                    if (wr == null || wr.gameObject.name.Contains("DEPTH")) continue;
                    wr.ReflectionTexSize = waterTexRes;
                    wr.RefractionTexSize = waterTexRes;
                }
            }
        }

        /// <summary>
        /// A value type, so the dictionary hands out copies, and editing a copy leaves the stored
        /// record unchanged.
        /// </summary>
        private struct CachedGlobalFogProps
        {
            public bool  DistanceFog;
            public bool  HeightFog;
            public float StartDistance;
        }
    }
}
