using System;
using UnityEngine;

namespace OutwardUE5Overhaul.Presets
{
    /// <summary>
    /// Render profile preset.
    /// Holds the settings for global illumination, shadows, ambient occlusion, color grading and post-processing,
    /// sky and clouds, reflections and water, and mesh, terrain and grass detail.
    /// </summary>
    [Serializable]
    public class UE5RenderProfile
    {
        // --- Identity ---
        public string Name;
        public string Subtitle;
        public string Description;

        // --- Lumen Global Illumination (UE5) ---
        public bool  EnableLumenGI;
        public float SkyBounceIntensity;
        public float EquatorBounceIntensity;
        public float GroundBounceIntensity;
        public float IndirectSolarBounceIntensity;
        public float ReflectionSpecularityBoost;
        public float PointLightRangeMultiplier;
        public float IndoorAmbientBoost;
        public float IndoorExposureBoost;

        // --- Virtual Shadow Maps & Contact Shadows (UE5) ---
        public float ShadowDistance;
        /// <summary>
        /// Fractions of ShadowDistance for the four-cascade split, clamped to 0.015..0.15,
        /// 0.05..0.30 and 0.15..0.60. The clamps do not force them to increase.
        /// </summary>
        public float CascadeSplit0;
        public float CascadeSplit1;
        public float CascadeSplit2;
        /// <summary>
        /// When false, environment-layer shadows are culled at half the shadow distance, and the
        /// environment camera cull distance stays at 200.
        /// </summary>
        public bool  UncapEnvironmentShadowCulling;

        public bool  EnableVSMContactShadows;
        /// <summary>
        /// Clamped to 16..48 when contact shadows are enabled.
        /// </summary>
        public int   ContactShadowSamples;
        /// <summary>
        /// Outdoors it is clamped to 0.30..2.5. Indoors it is only capped at 0.45, with no lower
        /// bound.
        /// </summary>
        public float ContactShadowRange;
        public float ContactShadowZThickness;
        /// <summary>
        /// Indoors it is scaled by 0.55 before Clamp01, so 1.0 becomes 0.55.
        /// </summary>
        public float ContactShadowBlendStrength;

        // --- Ambient Occlusion (GTAO / SSAO) ---
        public bool  EnableEnhancedAO;
        public float AOIntensity;
        public float AORadius;

        // --- ACES Filmic Color Grading (UE5) ---
        public bool    EnableACESFilmicGrading;
        public float   PostExposureOffset;
        public float   Contrast;
        public float   Saturation;
        public float   Temperature;
        public float   Tint;
        public Vector4 Lift;
        public Vector4 Gamma;
        public Vector4 Gain;

        // --- Bloom & Tone Mapping (UE5) ---
        public bool  EnablePhysicalBloom;
        public float BloomIntensity;
        public float BloomThreshold;
        public float BloomSoftKnee;
        public float BloomDiffusion;

        // --- DoF, Motion Blur, Vignette (UE5) ---
        public bool  EnableDynamicAutofocusDoF;
        public float DoFAperture;
        public float DoFFocalLength;
        public bool  EnableMotionBlur;
        public float MotionBlurShutterAngle;
        public float VignetteIntensity;
        public float ChromaticAberrationIntensity;
        public float FilmGrainIntensity;

        // --- Temporal Anti-Aliasing / TSR ---
        public bool  EnableTemporalAA;
        public float TAAJitterSpread;
        public float TAAStationaryBlending;
        public float TAAMotionBlending;
        public float TAASharpness;

        // --- Volumetric Clouds, Atmosphere & SSR (UE5) ---
        public bool  EnableVolumetricSkyOverhaul;
        /// <summary>
        /// Both boosts multiply the cached original sky values and are clamped to 0.7..1.6, so 1.0
        /// keeps the scene's own scattering.
        /// </summary>
        public float RayleighScatteringBoost;
        public float MieScatteringBoost;
        /// <summary>
        /// Unlike the boosts, this is an absolute value clamped to 0.5..0.9 and does not scale the
        /// original.
        /// </summary>
        public float SunDirectionality;
        public float CloudSharpness;
        public float CloudScattering;
        /// <summary>
        /// Values at or below 0.01 leave god rays in their plain mode. Higher values are capped at
        /// 1.2.
        /// </summary>
        public float GodRayIntensity;

        public bool  EnableScreenSpaceReflections;
        public float SSRMaxMarchDistance;
        /// <summary>
        /// Texture size for water reflection and refraction, clamped to 256..1024. It is forced to
        /// 256 when the sky overhaul is off.
        /// </summary>
        public int   PlanarWaterResolution;

        // --- Mesh Clusters, Nanite LOD Biases & GPU Culling ---
        public float MeshLODBias;
        /// <summary>
        /// Floored at 200 for the environment layer, and only used when shadow culling is uncapped.
        /// </summary>
        public float CameraEnvironmentCullDistance;
        public float TerrainPixelError;
        public float GrassDensityMultiplier;
        public float GrassDrawDistance;

        // --- PBR Texture Overhaul & Subsurface Translucency ---
        public bool  EnablePBRMaterialOverhaul;
        public float TextureMipMapBias;
        public float NormalMapReliefBoost;
        public float PBRMicroSmoothnessBoost;
        public float SubsurfaceTranslucencyStrength;

        /// <summary>
        /// Copies fields one level deep, so the clone is independent for every field here (strings,
        /// numbers, bools and Vector4 structs) and needs no deep copy.
        /// </summary>
        public UE5RenderProfile Clone() => (UE5RenderProfile)MemberwiseClone();
    }
}
