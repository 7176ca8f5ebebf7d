/*
 * Tests each part of the apply pass. Each test loads the Lumen preset, checks the scene values it
 * writes, then loads Vanilla and checks what comes back. A few tests change Plugin.ActiveProfile
 * or the game's graphic options and reapply through ApplyAllGraphicsImmediate or
 * RefreshAllActiveCameras, with no preset switch. Many expected numbers are the scene's starting
 * values times a factor. Traces of those factors sit beside the assertions.
 */
using System.Reflection;
using OutwardUE5Overhaul.Presets;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

namespace OutwardUE5Overhaul.Tests
{
    /// <summary>
    /// The apply pass, part by part: the overhaul's values land on the scene, and Vanilla puts
    /// back what the engines cached.
    /// </summary>
    public class PassTests : PluginTest
    {
        private void LoadLumen()
        {
            Plugin.LoadPreset(UE5PresetType.UE5_Lumen_Nanite_2026);
        }

        private void LoadVanilla()
        {
            Plugin.LoadPreset(UE5PresetType.Vanilla_Original);
        }

        [Fact]
        public void Shadows_QualityCascadesDistanceAndSunAndMoonCullDistances()
        {
            LoadLumen();
            Assert.Equal(ShadowQuality.All, QualitySettings.shadows);
            Assert.Equal(ShadowResolution.VeryHigh, QualitySettings.shadowResolution);
            Assert.Equal(ShadowProjection.StableFit, QualitySettings.shadowProjection);
            Assert.Equal(4, QualitySettings.shadowCascades);
            Assert.Equal(280f, QualitySettings.shadowDistance);
            // The Lumen cascade split y is 0.11. Vanilla's own value, checked below, is 0.05, not
            // the starting 0.2 in QualitySettings.
            Assert.Equal(0.11f, QualitySettings.shadowCascade4Split.y);
            // Sun and moon per-layer shadow cull distances follow the 280 m shadow distance. Index
            // 0 and index 11 are checked.
            Assert.Equal(280f, Scene.Environment.SunLight.layerShadowCullDistances[0]);
            Assert.Equal(280f, Scene.Environment.MoonLight.layerShadowCullDistances[11]);

            LoadVanilla();
            Assert.Equal(150f, QualitySettings.shadowDistance);
            Assert.Equal(0.05f, QualitySettings.shadowCascade4Split.y);
            // Vanilla puts the sun's cached layer-11 cull distance of 75 m back.
            Assert.Equal(75f, Scene.Environment.SunLight.layerShadowCullDistances[11]);
        }

        [Fact]
        public void Sky_ScalesTheCachedOriginalsWithoutStackingAndRestoresThem()
        {
            // Loading twice checks that factors apply to the cached originals and do not stack.
            // Rayleigh 1.2 × 1.05 = 1.26; a stacked second load would give 1.323.
            LoadLumen();
            LoadLumen();
            Assert.Equal(TOD_SkyQualityType.Enhanced, Scene.Sky.SkyQuality);
            Assert.Equal(TOD_ColorOutputType.HDR, Scene.Sky.ColorOutput);
            Assert.Equal(1.26f, Scene.Sky.Atmosphere.RayleighMultiplier, 4);
            Assert.Equal(0.76f, Scene.Sky.Atmosphere.Directionality);
            // Contrast is 1.1 × 1.04 = 1.144 and sharpness is 0.9 × 1.18 = 1.062. Directionality
            // goes from 0.7 to 0.76.
            Assert.Equal(1.144f, Scene.Sky.Atmosphere.Contrast, 4);
            Assert.Equal(1.062f, Scene.Sky.Clouds.Sharpness, 4);

            LoadVanilla();
            // Vanilla returns the exact starting values.
            Assert.Equal(1.2f, Scene.Sky.Atmosphere.RayleighMultiplier);
            Assert.Equal(0.7f, Scene.Sky.Atmosphere.Directionality);
            Assert.Equal(1.1f, Scene.Sky.Atmosphere.Contrast);
            Assert.Equal(0.9f, Scene.Sky.Clouds.Sharpness);
        }

        [Fact]
        public void AmbientGI_TrilightWithSeasonTintsOutdoors_VanillaAmbientWhenOff()
        {
            LoadLumen();
            Assert.Equal(AmbientMode.Trilight, RenderSettings.ambientMode);
            // Outdoors the sky color is the vanilla ambient times 1.15: 0.25 → 0.2875, 0.28 →
            // 0.322.
            AssertColor(0.2875f, 0.2875f, 0.322f, RenderSettings.ambientSkyColor);
            AssertColor(0.36049f, 0.35341f, 0.37288f, RenderSettings.ambientEquatorColor);
            AssertColor(0.25528f, 0.24413f, 0.26019f, RenderSettings.ambientGroundColor);
            Assert.Equal(1f, RenderSettings.reflectionIntensity);

            LoadVanilla();
            Assert.Equal(AmbientMode.Flat, RenderSettings.ambientMode);
            // Vanilla goes back to Flat, with the original ambient read through ambientLight,
            // which is the same value as ambientSkyColor.
            AssertColor(0.25f, 0.25f, 0.28f, RenderSettings.ambientLight);
        }

        [Fact]
        public void Lights_PixelCountCullRadiiAndRangesRestoredWhenGIOff()
        {
            LoadLumen();
            Assert.Equal(32, QualitySettings.pixelLightCount);
            // The lantern's cull distances are stored squared. Vanilla's 900/1600 are 30 m and 40
            // m; Lumen multiplies both by 2.475, giving 74.25 m and 99 m.
            Vector2 cullSqr = Field<Vector2>(Scene.LanternQuality, "m_enabledDistancesSqr");
            Assert.Equal(74.25f * 74.25f, cullSqr.x, 2);
            Assert.Equal(99f * 99f, cullSqr.y, 2);
            // Light ranges are multiplied by 1.65: 8 → 13.2 and 12 → 19.8. The sun's range stays
            // 0.
            Assert.Equal(13.2f, Scene.Lantern.range, 4);
            Assert.Equal(19.8f, Scene.Spot.range, 4);
            Assert.Equal(0f, Scene.Environment.SunLight.range);

            LoadVanilla();
            Assert.Equal(4, QualitySettings.pixelLightCount);
            Assert.Equal(new Vector2(900f, 1600f), Field<Vector2>(Scene.LanternQuality, "m_enabledDistancesSqr"));
            Assert.Equal(8f, Scene.Lantern.range);
            Assert.Equal(12f, Scene.Spot.range);
        }

        [Fact]
        public void World_LodTerrainsTerrainMeshLodAndFoliage()
        {
            LoadLumen();
            Assert.Equal(2.8f, QualitySettings.lodBias);
            Assert.Equal(AnisotropicFiltering.ForceEnable, QualitySettings.anisotropicFiltering);
            Assert.Equal(0, QualitySettings.masterTextureLimit);
            Assert.Equal(SkinWeights.FourBones, QualitySettings.skinWeights);
            Assert.Equal(1000, Shader.globalMaximumLOD);
            Assert.Equal(2f, Scene.Terrain.heightmapPixelError);
            Assert.Equal(2500f, Scene.Terrain.basemapDistance);
            Assert.Equal(230f, Scene.Terrain.detailObjectDistance);
            Assert.Equal(1f, Scene.Terrain.detailObjectDensity);
            // The squared terrain-mesh LOD distances are multiplied by 1.65: 2500 → 4125, 10000 →
            // 16500, 40000 → 66000.
            Assert.Equal(new[] { 4125f, 16500f, 66000f }, Field<float[]>(Scene.TerrainMeshQuality, "m_sqrLodDistances"));
            Assert.Equal(ShadowCastingMode.On, Scene.TerrainMeshQuality.Lod1Shadows);
            Assert.Equal(230, Scene.Foliage.globalFadeDistance);

            LoadVanilla();
            Assert.Equal(1.5f, QualitySettings.lodBias);
            Assert.Equal(5f, Scene.Terrain.heightmapPixelError);
            Assert.Equal(1500f, Scene.Terrain.basemapDistance);
            Assert.Equal(new[] { 2500f, 10000f, 40000f }, Field<float[]>(Scene.TerrainMeshQuality, "m_sqrLodDistances"));
            Assert.Equal(170, Scene.Foliage.globalFadeDistance);
        }

        [Fact]
        public void Water_ReflectionAndRefractionSizes_DepthObjectsSkipped()
        {
            LoadLumen();
            Assert.Equal(512, Scene.Water.ReflectionTexSize);
            Assert.Equal(512, Scene.Water.RefractionTexSize);
            // The depth-only water object is changed by hand after the load. It still reads 64
            // after Vanilla, so restores skip it as the apply does.
            Scene.WaterDepth.ReflectionTexSize = 64;

            LoadVanilla();
            Assert.Equal(256, Scene.Water.ReflectionTexSize);
            Assert.Equal(64, Scene.WaterDepth.ReflectionTexSize);
        }

        [Fact]
        public void Cameras_EveryCameraQualityGetsTheOverhaul()
        {
            // A second camera with its own profile is added and one frame stepped before loading.
            // ACES on its grading shows that every CameraQuality profile is reached, not only the
            // scene's main one.
            GameObject second = new GameObject("MapCamera");
            second.AddComponent<Camera>();
            PostProcessProfile profile = new PostProcessProfile();
            ColorGrading grading = profile.AddSettings<ColorGrading>();
            second.AddComponent<CameraQuality>().m_profile = profile;
            EngineHost.Step(Frame);

            LoadLumen();
            Assert.Equal(Tonemapper.ACES, Scene.Grading.tonemapper.value);
            Assert.Equal(Tonemapper.ACES, grading.tonemapper.value);
        }

        [Fact]
        public void HeavyScan_TranslucencyMaterialsTexturesAndTerrainLayers_RestoredFromCaches()
        {
            Texture2D splat = new Texture2D(4, 4, TextureFormat.ARGB32, true);
            // A texture placed only in the terrain material's _Splat0 slot still gets the −0.32
            // mip bias. Terrain layer textures are reached through the material.
            Scene.Terrain.materialTemplate.SetTexture("_Splat0", splat);

            LoadLumen();
            // Translucency goes 4 → 4.2 and bump scale 1 → 1.1. Albedo textures get aniso 16 and
            // the preset's −0.32 mip bias.
            Assert.Equal(4.2f, Scene.Translucency.Strength);
            Assert.Equal(1.1f, Scene.RockMaterial.GetFloat("_BumpScale"), 4);
            Assert.Equal(-0.32f, Scene.RockAlbedo.mipMapBias);
            Assert.Equal(16, Scene.RockAlbedo.anisoLevel);
            Assert.Equal(-0.32f, splat.mipMapBias);
            Assert.Equal(16, Scene.TerrainDiffuse.anisoLevel);

            // Raising the smoothness boost to 1.25 and reapplying takes glossiness from the cached
            // 0.4 to 0.5 (0.4 × 1.25).
            Plugin.ActiveProfile.PBRMicroSmoothnessBoost = 1.25f;
            Plugin.ApplyAllGraphicsImmediate(true);
            Assert.Equal(0.5f, Scene.RockMaterial.GetFloat("_Glossiness"), 4);

            LoadVanilla();
            // Vanilla restores every cached material and texture value: strength 4, bump 1, gloss
            // 0.4, bias 0, aniso 1.
            Assert.Equal(4f, Scene.Translucency.Strength);
            Assert.Equal(1f, Scene.RockMaterial.GetFloat("_BumpScale"));
            Assert.Equal(0.4f, Scene.RockMaterial.GetFloat("_Glossiness"));
            Assert.Equal(0f, Scene.RockAlbedo.mipMapBias);
            Assert.Equal(1, Scene.RockAlbedo.anisoLevel);
            Assert.Equal(1, Scene.TerrainDiffuse.anisoLevel);
        }

        [Fact]
        public void HeavyScan_LeavesUiParticlesSpritesAndVeryGlossyMaterialsAlone()
        {
            Material glossy = NewMaterial("Standard", "Rock2", 0);
            glossy.SetFloat("_Glossiness", 0.9f);
            Material onUiLayer = NewMaterial("Standard", "Banner", 5);
            Material uiShader = NewMaterial("UI/Default", "Icon", 0);
            Material particles = new Material(new Shader("Standard"));
            particles.SetFloat("_BumpScale", 1f);
            new GameObject("Sparks").AddComponent<ParticleSystemRenderer>().sharedMaterials = new[] { particles };

            LoadLumen();
            // A material already at 0.9 glossiness keeps it but still gets the 1.1 bump scale, so
            // the glossy exception covers smoothness only.
            Assert.Equal(0.9f, glossy.GetFloat("_Glossiness"));
            Assert.Equal(1.1f, glossy.GetFloat("_BumpScale"), 4);
            // Materials on layer 5 (Unity's built-in UI layer), on a UI/ shader, or on a particle
            // renderer keep bump 1. The scan skips them entirely.
            Assert.Equal(1f, onUiLayer.GetFloat("_BumpScale"));
            Assert.Equal(1f, uiShader.GetFloat("_BumpScale"));
            Assert.Equal(1f, particles.GetFloat("_BumpScale"));
        }

        /// <summary>
        /// Builds a Standard-style material with bump scale 1 and puts it on a mesh renderer of a
        /// new object on the given layer. The scan then finds it as it finds scene objects.
        /// </summary>
        private static Material NewMaterial(string shader, string objectName, int layer)
        {
            Material material = new Material(new Shader(shader));
            material.SetFloat("_BumpScale", 1f);
            GameObject go = new GameObject(objectName);
            go.layer = layer;
            go.AddComponent<MeshRenderer>().sharedMaterials = new[] { material };
            return material;
        }

        [Fact]
        public void Camera_OverhaulFollowsTheProfileOutdoorsAndIndoors()
        {
            // The game brightness of 0.2 becomes the base for post exposure: outdoors 0.2 + 0.15
            // offset = 0.35, and Vanilla gives 0.2 alone.
            Scene.Options.CurrentGraphicSettings.Brightness = 0.2f;
            LoadLumen();
            Assert.Equal(950f, Scene.CameraQuality.EnvironmentMaxDist);
            Assert.Equal(1f, Scene.CameraQuality.EnvironmentLayerShadowDistMult);
            // Layer 11 culls at the 950 m environment distance. Layer 2 keeps 200 m.
            Assert.Equal(950f, Scene.Camera.layerCullDistances[11]);
            Assert.Equal(200f, Scene.Camera.layerCullDistances[2]);
            Assert.Equal(36, Scene.ContactShadows.samples);
            Assert.Equal(1.05f, Scene.ContactShadows.range);
            Assert.Equal(0.72f, Scene.ContactShadows.blendStrength);
            Scene.Profile.TryGetSettings(out AmbientOcclusion ao);
            Assert.True(ao.enabled.value);
            Assert.Equal(1.02f, ao.intensity.value);
            Assert.True(ao.ambientOnly.value);
            Assert.False(Scene.Camera.GetComponent<SSAOPro>().enabled);
            Assert.True(Scene.Camera.allowHDR);
            Assert.False(Scene.Camera.allowMSAA);
            // Without TAA or SSR the depth texture mode is Depth only, with no motion vectors.
            Assert.Equal(DepthTextureMode.Depth, Scene.Camera.depthTextureMode);
            Assert.Equal(PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing, Scene.Layer.antialiasingMode);
            Assert.Equal(SubpixelMorphologicalAntialiasing.Quality.High, Scene.Layer.subpixelMorphologicalAntialiasing.quality);
            Assert.False(Scene.LegacyBloom.enabled);
            Scene.Profile.TryGetSettings(out AutoExposure exposure);
            Assert.False(exposure.enabled.value);
            Assert.Equal(Tonemapper.ACES, Scene.Grading.tonemapper.value);
            Assert.Equal(0.35f, Scene.Grading.postExposure.value, 4);
            Assert.Equal(15f, Scene.Grading.contrast.value);
            Assert.Equal(0f, Scene.Grading.saturation.value);
            Assert.Equal(new Vector4(1f, 1f, 1f, 0.02f), Scene.Grading.gamma.value);
            Assert.Equal(0.42f, Scene.Bloom.intensity.value);
            Assert.Equal(16f, Scene.Bloom.clamp.value);
            Assert.False(Scene.DepthOfField.enabled.value);
            Scene.Profile.TryGetSettings(out Vignette vignette);
            Assert.True(vignette.enabled.value);
            Assert.Equal(0.06f, vignette.intensity.value);
            Scene.Profile.TryGetSettings(out ChromaticAberration chroma);
            Assert.False(chroma.enabled.value);
            Scene.Profile.TryGetSettings(out Grain grain);
            Assert.False(grain.enabled.value);
            Assert.Equal(20f, Scene.Fog.startDistance);
            Assert.True(Scene.Rays.enabled);
            Assert.Equal(0.45f, Scene.Rays.Intensity);
            Assert.Equal(TOD_ImageEffect.ResolutionType.High, Scene.Rays.Resolution);
            Scene.Profile.TryGetSettings(out ScreenSpaceReflections ssr);
            Assert.False(ssr.enabled.value);

            // Indoors, contact shadows drop to range 0.45 and blend 0.72 × 0.55 = 0.396. AO drops
            // to 1.02 × 0.8 = 0.816. Exposure gains 0.06 (0.41), fog starts at 65 m, and sun
            // shafts turn off.
            Scene.Camera.transform.position = Scene.Inn.transform.position;
            Plugin.RefreshAllActiveCameras(Plugin.ActiveProfile);
            Assert.Equal(0.45f, Scene.ContactShadows.range);
            Assert.Equal(0.396f, Scene.ContactShadows.blendStrength, 4);
            Assert.Equal(0.816f, ao.intensity.value, 4);
            Assert.Equal(0.41f, Scene.Grading.postExposure.value, 4);
            Assert.Equal(65f, Scene.Fog.startDistance);
            Assert.False(Scene.Rays.enabled);

            LoadVanilla();
            Assert.Equal(Tonemapper.None, Scene.Grading.tonemapper.value);
            Assert.Equal(0.2f, Scene.Grading.postExposure.value);
            Assert.Equal(10f, Scene.Grading.contrast.value);
            Assert.Equal(0.8f, Scene.Bloom.intensity.value);
            Assert.Equal(20f, Scene.Fog.startDistance);
            // Vanilla returns layer 11 to the game's 200 m.
            Assert.Equal(200f, Scene.Camera.layerCullDistances[11]);
        }

        [Fact]
        public void Camera_TaaAndSsrKeepMotionVectors_GameOptionsRuleWithoutOverhaul()
        {
            Plugin.ActiveProfile.EnableTemporalAA = true;
            Plugin.ActiveProfile.EnableScreenSpaceReflections = true;
            // Motion vectors requested before the apply are kept when TAA and SSR are on. TAA
            // jitter spread is 0.18 and SSR march distance is 100.
            Scene.Camera.depthTextureMode = DepthTextureMode.Depth | DepthTextureMode.MotionVectors;
            Plugin.ApplyAllGraphicsImmediate(false);
            Assert.Equal(PostProcessLayer.Antialiasing.TemporalAntialiasing, Scene.Layer.antialiasingMode);
            Assert.Equal(0.18f, Scene.Layer.temporalAntialiasing.jitterSpread);
            Assert.Equal(DepthTextureMode.Depth | DepthTextureMode.MotionVectors, Scene.Camera.depthTextureMode);
            Scene.Profile.TryGetSettings(out ScreenSpaceReflections ssr);
            Assert.True(ssr.enabled.value);
            Assert.Equal(100f, ssr.maximumMarchDistance.value);

            // Under Vanilla the game's own options decide: AA 0 gives no antialiasing, ray quality
            // 0 turns off sun shafts, bloom 0 turns bloom off, and DoF 1 turns depth of field on.
            GraphicSettings options = Scene.Options.CurrentGraphicSettings;
            options.AntiAliasingQuality = 0;
            options.RayQuality = 0;
            options.Bloom = 0;
            options.SSShadows = 0;
            options.DepthOfField = 1;
            LoadVanilla();
            Assert.Equal(PostProcessLayer.Antialiasing.None, Scene.Layer.antialiasingMode);
            Assert.False(Scene.Rays.enabled);
            Assert.False(Scene.Bloom.enabled.value);
            Assert.True(Scene.DepthOfField.enabled.value);

            // Turning off VSM contact shadows disables the component and sets its blend strength
            // back to 1.
            Plugin.ActiveProfile.EnableVSMContactShadows = false;
            Plugin.RefreshAllActiveCameras(Plugin.ActiveProfile);
            Assert.False(Scene.ContactShadows.enabled);
            Assert.Equal(1f, Scene.ContactShadows.blendStrength);
        }

        [Fact]
        public void GameHooks_EachReRunOfTheGamesQualityCodeEndsWithTheOverhaulOnTop()
        {
            LoadLumen();
            // These hooks are private, so they are invoked by reflection with instance and
            // non-public flags.
            BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;

            // Each call reruns a game quality method and checks that the postfix leaves the
            // overhaul value in place. Brightness gives exposure 0.15 here and contact blend stays
            // 0.72.
            Scene.CameraQuality.RefreshQuality();
            Assert.False(Scene.LegacyBloom.enabled);
            Assert.Equal(950f, Scene.CameraQuality.EnvironmentMaxDist);
            Scene.CameraQuality.RefreshBrightness();
            Assert.Equal(0.15f, Scene.Grading.postExposure.value, 4);
            typeof(CameraQuality).GetMethod("DelayedEnabledSSShadows", hidden).Invoke(Scene.CameraQuality, null);
            Assert.Equal(0.72f, Scene.ContactShadows.blendStrength);
            Scene.LegacyBloom.enabled = true;
            // Legacy bloom is forced on first, so Start is seen turning it off again.
            typeof(CameraQuality).GetMethod("Start", hidden).Invoke(Scene.CameraQuality, null);
            Assert.False(Scene.LegacyBloom.enabled);

            // A new game ambient of (0.1, 0.1, 0.2) comes out through UpdateAtmosphere as Trilight
            // sky 0.115, 0.115, 0.23 (× 1.15).
            Scene.Environment.AmbientLight = new Color(0.1f, 0.1f, 0.2f);
            Scene.Environment.UpdateAtmosphere();
            Assert.Equal(AmbientMode.Trilight, RenderSettings.ambientMode);
            AssertColor(0.115f, 0.115f, 0.23f, RenderSettings.ambientSkyColor);

            // InitLightSettings restores the far cull distance of 99 m and Start the near one of
            // 74.25 m, both held squared.
            Scene.LanternQuality.InitLightSettings();
            Assert.Equal(99f * 99f, Field<Vector2>(Scene.LanternQuality, "m_enabledDistancesSqr").y, 2);
            typeof(LightQuality).GetMethod("Start", hidden).Invoke(Scene.LanternQuality, null);
            Assert.Equal(74.25f * 74.25f, Field<Vector2>(Scene.LanternQuality, "m_enabledDistancesSqr").x, 2);

            // Terrain, terrain mesh and water quality passes keep pixel error 2, LOD bias 2.8, the
            // 66000 far LOD and the 512 reflection size.
            Scene.TerrainQuality.ProcessQuality();
            Assert.Equal(2f, Scene.Terrain.heightmapPixelError);
            Assert.Equal(2.8f, QualitySettings.lodBias);
            Scene.TerrainMeshQuality.ProcessQuality();
            Assert.Equal(66000f, Field<float[]>(Scene.TerrainMeshQuality, "m_sqrLodDistances")[2]);
            Scene.WaterQuality.ProcessQuality();
            Assert.Equal(512, Scene.Water.ReflectionTexSize);
        }
    }
}
