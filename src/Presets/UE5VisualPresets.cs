/*
 * Builds complete render profiles for five named visual styles and picks one from an enum.
 * GetPreset maps each enum value to a factory method. CreateLumenNanite2026 and
 * CreateVanillaOriginal build their profiles from scratch. The dark fantasy, photorealistic and
 * high-FPS factories each call CreateLumenNanite2026 for a fresh base profile and overwrite only
 * some of its fields, so every field they leave alone is inherited from the base. No state is
 * shared between calls, since every path ends in constructing a new profile.
 */
using UnityEngine;

namespace OutwardUE5Overhaul.Presets
{
    /// <summary>
    /// Predefined high-end visual parameter configurations in UE5-inspired rendering styles.
    /// Tuned for cinematic photography, vivid color response, and strong emissive light carry.
    /// </summary>
    public static class UE5VisualPresets
    {
        /// <summary>
        /// Retrieves the complete parameter profile for the requested visual style.
        /// </summary>
        public static UE5RenderProfile GetPreset(UE5PresetType preset)
        {
            // The switch only dispatches and has no side effects. The Vanilla_Original label
            // shares its branch with default, so an enum value cast from an integer that matches
            // no listed case still returns the vanilla profile instead of throwing.
            switch (preset)
            {
                case UE5PresetType.UE5_Lumen_Nanite_2026:
                    return CreateLumenNanite2026();
                case UE5PresetType.UE5_Dark_Fantasy_Grim:
                    return CreateDarkFantasyGrim();
                case UE5PresetType.UE5_Photorealistic_Natural:
                    return CreatePhotorealisticNatural();
                case UE5PresetType.UE5_High_FPS_Gameplay:
                    return CreateHighFPSGameplay();
                case UE5PresetType.Vanilla_Original:
                default:
                    return CreateVanillaOriginal();
            }
        }

        /// <summary>
        /// DEFAULT: Path-Tracing-inspired Lumen & Neural Ray-Reconstruction (2026 configuration).
        /// Gives strong, distinct emissive characteristics to lava, volcanoes, fire, and point lights.
        /// Unclamped light range multiplier (1.65x) and boosted chromatic indirect bounce.
        /// </summary>
        public static UE5RenderProfile CreateLumenNanite2026()
        {
            // This is the base for three other presets, so a value changed here also changes in
            // each derived preset that does not overwrite that field. For example, ShadowDistance
            // 280 flows into the dark fantasy and photorealistic presets, but the high-FPS preset
            // replaces it with 200.
            return new UE5RenderProfile
            {
                Name = "UE5 Lumen & Neural Ray-Reconstruction 2026",
                Subtitle = "Path-Traced Emissive/Lava Light Carry, Chromatic GI & 4K PBR",
                Description = "Unclamped 1.65x light carry (volcano lava, fire, lanterns), real-time chromatic local GI bounce, 32 pixel lights, and 4K optical micro-detail.",

                EnableLumenGI = true,
                SkyBounceIntensity = 1.15f,
                EquatorBounceIntensity = 1.18f,
                GroundBounceIntensity = 1.05f,
                IndirectSolarBounceIntensity = 0.18f,

                // Light carry & color restoration for lava/volcanoes/fire
                ReflectionSpecularityBoost = 1.0f,
                PointLightRangeMultiplier = 1.65f,   // Enforces strong visible diameter for lava, fire, lanterns
                IndoorAmbientBoost = 0.08f,
                IndoorExposureBoost = 0.06f,

                ShadowDistance = 280f,
                CascadeSplit0 = 0.035f,
                CascadeSplit1 = 0.11f,
                CascadeSplit2 = 0.28f,
                UncapEnvironmentShadowCulling = true,

                EnableVSMContactShadows = true,
                ContactShadowSamples = 36,
                ContactShadowRange = 1.05f,
                ContactShadowZThickness = 0.10f,
                ContactShadowBlendStrength = 0.72f,

                EnableEnhancedAO = true,
                AOIntensity = 1.02f,
                AORadius = 0.32f,

                EnableACESFilmicGrading = true,
                PostExposureOffset = 0.15f,
                Contrast = 5f,
                Saturation = -5f,
                Temperature = 0f,
                Tint = 0f,
                Lift = new Vector4(1f, 1f, 1f, 0.002f),
                Gamma = new Vector4(1f, 1f, 1f, 0.02f),
                Gain = new Vector4(1f, 1f, 1f, 0f),

                EnablePhysicalBloom = true,
                BloomIntensity = 0.42f,               // Soft diffused lava/fire halos
                BloomThreshold = 1.32f,
                BloomSoftKnee = 0.68f,
                BloomDiffusion = 8.2f,

                EnableDynamicAutofocusDoF = false,
                DoFAperture = 5.6f,
                DoFFocalLength = 38f,
                EnableMotionBlur = false,

                MotionBlurShutterAngle = 90f,
                VignetteIntensity = 0.06f,
                ChromaticAberrationIntensity = 0f,
                FilmGrainIntensity = 0f,

                EnableTemporalAA = false,
                TAAJitterSpread = 0.18f,
                TAAStationaryBlending = 0.95f,
                TAAMotionBlending = 0.88f,
                TAASharpness = 0.25f,

                EnableVolumetricSkyOverhaul = true,
                RayleighScatteringBoost = 1.05f,
                MieScatteringBoost = 1.12f,
                SunDirectionality = 0.76f,
                CloudSharpness = 1.18f,
                CloudScattering = 1.15f,
                GodRayIntensity = 0.45f,

                EnableScreenSpaceReflections = false,
                SSRMaxMarchDistance = 100f,
                PlanarWaterResolution = 512,

                MeshLODBias = 2.8f,
                CameraEnvironmentCullDistance = 950f,
                TerrainPixelError = 2.0f,
                GrassDensityMultiplier = 1.15f,
                GrassDrawDistance = 230f,

                EnablePBRMaterialOverhaul = true,
                TextureMipMapBias = -0.32f,
                NormalMapReliefBoost = 1.10f,
                PBRMicroSmoothnessBoost = 1.0f,
                SubsurfaceTranslucencyStrength = 4.2f
            };
        }

        /// <summary>
        /// Dark Fantasy preset (Elden Ring / Witchfire / grounded aesthetic).
        /// Moody atmosphere, strong localized light carry for lava and torches, natural desaturation.
        /// </summary>
        public static UE5RenderProfile CreateDarkFantasyGrim()
        {
            // A new base instance is built on each call, so the edits below never reach what
            // CreateLumenNanite2026 returns to other callers.
            var p = CreateLumenNanite2026();
            p.Name = "UE5 Dark Fantasy (Cinematic & Grounded)";
            p.Subtitle = "Elden Ring / Witchfire Natural Dark Aesthetic";
            p.Description = "Moody desaturated earth tones, deep contact occlusion, and long-range 1.75x lava/torch/lantern light carry.";

            // The GI bounce values sit slightly below the base: sky 1.15 to 1.08, equator 1.18 to
            // 1.12, ground 1.05 to 1.0 and solar 0.18 to 0.16. EnableLumenGI stays true because
            // the base sets it.
            p.SkyBounceIntensity = 1.08f;
            p.EquatorBounceIntensity = 1.12f;
            p.GroundBounceIntensity = 1.0f;
            p.IndirectSolarBounceIntensity = 0.16f;

            // The point light multiplier rises from the base 1.65 to 1.75, while both indoor
            // boosts are halved, from 0.08 and 0.06 to 0.04 and 0.03.
            p.PointLightRangeMultiplier = 1.75f;
            p.IndoorAmbientBoost = 0.04f;
            p.IndoorExposureBoost = 0.03f;

            // AO intensity rises from 1.02 to 1.12 and contact blend from 0.72 to 0.78. AORadius
            // 0.32 and 36 contact samples are inherited unchanged.
            p.AOIntensity = 1.12f;
            p.ContactShadowBlendStrength = 0.78f;

            // Against the base, exposure offset drops from 0.15 to 0.12, contrast rises from 5 to
            // 6.5, saturation falls from -5 to -10 and temperature moves from 0 to -1. ACES
            // grading stays enabled from the base.
            p.PostExposureOffset = 0.12f;
            p.Contrast = 6.5f;
            p.Saturation = -10f;
            p.Temperature = -1f;
            p.Tint = 0f;
            // The first and third Lift components move off 1 in opposite directions by 0.01, and
            // the fourth drops from the base 0.002 to 0. Gamma's fourth component halves from 0.02
            // to 0.01, and Gain lowers only its third component to 0.99.
            p.Lift = new Vector4(0.990f, 1.000f, 1.010f, 0f);
            p.Gamma = new Vector4(1f, 1f, 1f, 0.010f);
            p.Gain = new Vector4(1f, 1f, 0.99f, 0f);

            // Vignette rises from 0.06 to 0.10. Bloom, depth of field, sky, LOD and grass values
            // are all inherited from the base.
            p.VignetteIntensity = 0.10f;
            return p;
        }

        /// <summary>
        /// Photorealistic Natural preset (Real-Life 4K Photo).
        /// Neutral daylight tint, extended long-range lava/point light carry,
        /// and natural color saturation.
        /// </summary>
        public static UE5RenderProfile CreatePhotorealisticNatural()
        {
            // This uses the same fresh-copy pattern as the dark fantasy preset: start from the
            // base and overwrite only the fields that differ.
            var p = CreateLumenNanite2026();
            p.Name = "UE5 Photorealistic Natural (Real-Life 4K Photo)";
            p.Subtitle = "ARRI / Sony Full-Frame D65 + Neural Light Reconstruction";
            p.Description = "Maximum real-life photographic realism: extended 1.75x lava/point light carry, natural indoor shadow response, D65 daylight, and crisp 4K micro-detail.";

            // Unlike the dark fantasy preset, every GI bounce value is raised above the base: sky
            // 1.15 to 1.18, equator 1.18 to 1.20, ground 1.05 to 1.08 and solar 0.18 to 0.20.
            p.SkyBounceIntensity = 1.18f;
            p.EquatorBounceIntensity = 1.20f;
            p.GroundBounceIntensity = 1.08f;
            p.IndirectSolarBounceIntensity = 0.20f;

            // Light reconstruction & indoor visibility
            p.ReflectionSpecularityBoost = 1.0f;
            // The 1.75 multiplier matches the dark fantasy preset, but the indoor boosts go up to
            // 0.10 and 0.08, above the base 0.08 and 0.06.
            p.PointLightRangeMultiplier = 1.75f;
            p.IndoorAmbientBoost = 0.10f;
            p.IndoorExposureBoost = 0.08f;

            // Soft occlusion to preserve realism without crushing highlights
            p.AOIntensity = 0.95f;
            // AO drops from 1.02 to 0.95 and contact blend from 0.72 to 0.65, the lowest blend
            // among the three derived presets (dark fantasy 0.78, high-FPS 0.72).
            p.ContactShadowBlendStrength = 0.65f;

            // At 4.5, contrast is the lowest among the presets that enable ACES grading, against 5
            // for the base and high-FPS and 6.5 for dark fantasy.
            p.PostExposureOffset = 0.16f;
            p.Contrast = 4.5f;
            p.Saturation = -6f;
            p.Temperature = 0f;
            p.Tint = 0f;
            // Lift's fourth component rises slightly from 0.002 to 0.003. Gamma and Gain restate
            // the base values, so they stay at these numbers even if the base changes later.
            p.Lift = new Vector4(1.000f, 1.000f, 1.000f, 0.003f);
            p.Gamma = new Vector4(1f, 1f, 1f, 0.020f);
            p.Gain = new Vector4(1f, 1f, 1f, 0f);

            // Bloom intensity drops from 0.42 to 0.36 and threshold rises from 1.32 to 1.35. Soft
            // knee 0.68 and diffusion 8.2 are inherited.
            p.BloomIntensity = 0.36f;             // Softer, natural bloom
            p.BloomThreshold = 1.35f;
            p.VignetteIntensity = 0.04f;
            // Mip bias moves from -0.32 to -0.30 and relief from 1.10 to 1.08. Smoothness 1.0 is
            // restated so it holds even if the base changes.
            p.TextureMipMapBias = -0.30f;         // Crisp sharp 4K asset textures
            p.NormalMapReliefBoost = 1.08f;       // Natural normal mapping
            p.PBRMicroSmoothnessBoost = 1.0f;
            return p;
        }

        /// <summary>
        /// Performance High-FPS preset for high-refresh monitors.
        /// Keeps the Lumen-inspired colors and light carry with lighter shadow, LOD, and grass distances.
        /// </summary>
        public static UE5RenderProfile CreateHighFPSGameplay()
        {
            // Only shadow, sample, LOD, culling and grass values are overwritten. All grading,
            // bloom, GI and light carry values are inherited, so these match the base exactly.
            var p = CreateLumenNanite2026();
            p.Name = "UE5 High-FPS Gameplay (140+ FPS Optimized)";
            p.Subtitle = "Photorealistic Visuals Tuned for High-Refresh Monitors";
            p.Description = "Retains 4K photographic color science, 1.65x unclamped light carry, and Lumen GI with lightweight shadow & LOD distances.";

            // Shadow distance drops from 280 to 200 and contact shadow samples from 36 to 28. The
            // cascade splits keep their base fractions.
            p.ShadowDistance = 200f;
            p.ContactShadowSamples = 28;
            // This restates the base 512, so the water resolution stays fixed here even if the
            // base value changes.
            p.PlanarWaterResolution = 512;

            // Each value lands between the base and vanilla, or equal to vanilla. LOD bias is 2.8
            // to 2.2 (vanilla 1.5), cull distance 950 to 600 (vanilla 200), terrain pixel error 2
            // to 3 (vanilla 5), grass density 1.15 to 1.0 (vanilla 1.0) and draw distance 230 to
            // 190 (vanilla 170).
            p.MeshLODBias = 2.2f;
            p.CameraEnvironmentCullDistance = 600f;
            p.TerrainPixelError = 3.0f;
            p.GrassDensityMultiplier = 1.0f;
            p.GrassDrawDistance = 190f;
            return p;
        }

        /// <summary>
        /// Baseline profile for Outward's original rendering settings.
        /// Leaves GI, enhanced AO, filmic grading, bloom, sky, and material overhauls disabled.
        /// </summary>
        public static UE5RenderProfile CreateVanillaOriginal()
        {
            // This profile is built independently with every field stated, so edits to
            // CreateLumenNanite2026 never reach it. Multipliers sit at 1 and offsets at 0, while
            // disabled features such as bloom still carry numeric settings that are stored but
            // switched off by their flags. Contact shadows stay enabled here with 32 samples and
            // full blend strength 1.0.
            return new UE5RenderProfile
            {
                Name = "Vanilla (Original Outward)",
                Subtitle = "Unmodified Unity 2020.3 Visuals",
                Description = "Restores 100% of original Outward Definitive Edition lighting, post-processing, shadow culling, and material settings.",

                EnableLumenGI = false,
                SkyBounceIntensity = 1f,
                EquatorBounceIntensity = 1f,
                GroundBounceIntensity = 1f,
                IndirectSolarBounceIntensity = 0f,

                ReflectionSpecularityBoost = 1f,
                PointLightRangeMultiplier = 1f,
                IndoorAmbientBoost = 0f,
                IndoorExposureBoost = 0f,

                ShadowDistance = 150f,
                CascadeSplit0 = 0.02f,
                CascadeSplit1 = 0.05f,
                CascadeSplit2 = 0.20f,
                UncapEnvironmentShadowCulling = false,

                EnableVSMContactShadows = true,
                ContactShadowSamples = 32,
                ContactShadowRange = 0.70f,
                ContactShadowZThickness = 0.10f,
                ContactShadowBlendStrength = 1.0f,

                EnableEnhancedAO = false,
                AOIntensity = 0.8f,
                AORadius = 0.30f,

                EnableACESFilmicGrading = false,
                PostExposureOffset = 0f,
                Contrast = 0f,
                Saturation = 0f,
                Temperature = 0f,
                Tint = 0f,
                Lift = new Vector4(1f, 1f, 1f, 0f),
                Gamma = new Vector4(1f, 1f, 1f, 0f),
                Gain = new Vector4(1f, 1f, 1f, 0f),

                EnablePhysicalBloom = false,
                BloomIntensity = 0.8f,
                BloomThreshold = 1.1f,
                BloomSoftKnee = 0.5f,
                BloomDiffusion = 7f,
                EnableDynamicAutofocusDoF = false,
                DoFAperture = 5.6f,
                DoFFocalLength = 50f,
                EnableMotionBlur = false,

                MotionBlurShutterAngle = 90f,
                VignetteIntensity = 0f,
                ChromaticAberrationIntensity = 0f,
                FilmGrainIntensity = 0f,

                EnableTemporalAA = false,
                TAAJitterSpread = 0.75f,
                TAAStationaryBlending = 0.95f,
                TAAMotionBlending = 0.85f,
                TAASharpness = 0.25f,

                EnableVolumetricSkyOverhaul = false,
                RayleighScatteringBoost = 1f,
                MieScatteringBoost = 1f,
                SunDirectionality = 0.7f,
                CloudSharpness = 1f,
                CloudScattering = 1f,
                GodRayIntensity = 0.4f,

                EnableScreenSpaceReflections = false,
                SSRMaxMarchDistance = 100f,
                PlanarWaterResolution = 256,

                MeshLODBias = 1.5f,
                CameraEnvironmentCullDistance = 200f,
                TerrainPixelError = 5.0f,
                GrassDensityMultiplier = 1f,
                GrassDrawDistance = 170f,

                EnablePBRMaterialOverhaul = false,
                TextureMipMapBias = 0f,
                NormalMapReliefBoost = 1f,
                PBRMicroSmoothnessBoost = 1f,
                SubsurfaceTranslucencyStrength = 4.0f
            };
        }
    }
}
