/*
 * Raises terrain, grass, LOD and texture quality settings, and upgrades or restores material and
 * texture values across the scene. The first time a material or texture is seen, its original
 * values are stored by instance ID. Every later pass computes from those stored values and not
 * from what is currently set, so repeated calls do not compound and turning the overhaul off puts
 * the originals back. ApplyNaniteWorldAndFoliage sets global quality values, every terrain, the
 * terrain mesh LOD manager through reflection, and the foliage manager.
 * ApplyPBRMaterialsAndTextures walks renderers and then terrains, passing each material through
 * UpgradeMaterialPBR and each texture through UpgradeTextureSharpness.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;
using uNature.Core;
using uNature.Core.FoliageClasses;
using OutwardUE5Overhaul.Presets;

namespace OutwardUE5Overhaul.Pipeline
{
    /// <summary>
    /// UE5 Nanite Virtualized Geometry & Material PBR Upgrade Engine:
    /// Caches reflected fields and the original material and texture values so they can be restored.
    /// </summary>
    public class NaniteAndPBRMaterialEngine
    {
        /// <summary>
        /// Original material values keyed by material instance ID. An entry is written only the
        /// first time an ID is seen and is never replaced, so scaling always starts from the value
        /// the material had before this engine touched it.
        /// </summary>
        private readonly Dictionary<int, CachedMaterialProps> _cachedMaterials = new Dictionary<int, CachedMaterialProps>();
        /// <summary>
        /// Original mip bias and anisotropic level keyed by texture instance ID, filled once per
        /// texture in the same way as the material cache.
        /// </summary>
        private readonly Dictionary<int, CachedTextureProps> _cachedTextures = new Dictionary<int, CachedTextureProps>();

        /// <summary>
        /// Reflected field handles. Either can be null if the lookup finds nothing, and the LOD
        /// step then does nothing.
        /// </summary>
        private readonly FieldInfo _fiTMQMLodDistances;
        private readonly FieldInfo _fiTMQMBaseLodDistances;

        /// <summary>
        /// Texture slots checked on every upgraded material. A name the shader lacks is skipped
        /// through HasProperty, so one list serves standard and terrain splat shaders alike.
        /// </summary>
        private static readonly string[] TexturePropNames = new string[]
        {
            "_MainTex", "_BumpMap", "_DetailAlbedoMap", "_DetailNormalMap",
            "_MetallicGlossMap", "_SpecGlossMap", "_OcclusionMap",
            "_ParallaxMap", "_Splat0", "_Splat1", "_Splat2", "_Splat3", "_Normal0", "_Normal1", "_Normal2", "_Normal3"
        };

        /// <summary>
        /// Each Has flag records whether the shader exposed the property when the material was
        /// first captured. The paired value holds a default when the flag is false and is only
        /// written back when the flag is true.
        /// </summary>
        private struct CachedMaterialProps
        {
            public bool HasBumpScale;
            public float BumpScale;
            public bool HasDetailBumpScale;
            public float DetailBumpScale;
            public bool HasGlossiness;
            public float Glossiness;
            public bool HasGlossMapScale;
            public float GlossMapScale;
            public bool HasSmoothness;
            public float Smoothness;
            public bool HasOcclusionStrength;
            public float OcclusionStrength;
        }

        /// <summary>
        /// Texture values needed to undo the sharpening when the overhaul is turned off.
        /// </summary>
        private struct CachedTextureProps
        {
            public float MipMapBias;
            public int AnisoLevel;
        }

        public NaniteAndPBRMaterialEngine()
        {
            // Static is included so both lookups succeed whether the field is static or per
            // instance. FieldInfo.GetValue ignores its object argument for a static field.
            var bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            this._fiTMQMLodDistances = typeof(TerrainMeshQualityManager).GetField("m_sqrLodDistances", bindingFlags);
            this._fiTMQMBaseLodDistances = typeof(TerrainMeshQualityManager).GetField("BASE_LOD_DISTANCES", bindingFlags);
        }

        /// <summary>
        /// Core Nanite Pipeline Virtualization & Advanced Foliage Render Settings
        /// </summary>
        public void ApplyNaniteWorldAndFoliage(UE5RenderProfile profile)
        {
            // A null profile leaves every quality setting unchanged.
            if (profile == null) return;

            // 1. Force Nanite full-scale texture resolution (Vertex Interpolation) & Master LOD bias
            QualitySettings.masterTextureLimit = 0; // Full resolution
            QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable; // 16x AF
            // The profile value is kept within 0.8 to 4.5, so a MeshLODBias of 6 becomes 4.5 and
            // 0.5 becomes 0.8.
            QualitySettings.lodBias = Mathf.Clamp(profile.MeshLODBias, 0.8f, 4.5f);
            QualitySettings.maximumLODLevel = 0; // Highest fidelity render
            QualitySettings.skinWeights = SkinWeights.FourBones; // Nanite style Virtualized 4-Bone Skinning
            QualitySettings.softParticles = true;
            Shader.globalMaximumLOD = 1000;

            // 2. Nanite Terrain Extreme Render Cull Preservation (Zero Vista Distortion)
            Terrain[] terrains = UnityEngine.Object.FindObjectsOfType<Terrain>();

            if (terrains != null)
            {
                for (int i = 0; i < terrains.Length; i++)
                {
                    Terrain t = terrains[i];
                    if (t == null) continue;

                    // Lower pixel error means finer terrain geometry, and the clamp keeps it
                    // within 1 to 20.
                    t.heightmapPixelError = Mathf.Clamp(profile.TerrainPixelError, 1f, 20f);
                    // Increase basemap LOD boundaries and keep detail shrubs at nice range
                    t.basemapDistance = profile.EnablePBRMaterialOverhaul ? 2500f : 1500f;
                    // Grass draw distance is held within 80 to 300 here, while density is held
                    // within 0 to 1.
                    t.detailObjectDistance = Mathf.Clamp(profile.GrassDrawDistance, 80f, 300f);
                    t.detailObjectDensity = Mathf.Clamp01(profile.GrassDensityMultiplier);
                }
            }

            // 3. Advanced Nanite-Style Per-Chunk Terrain Mesh LOD Quality Manager
            if (TerrainMeshQualityManager.Instance != null)
            {
                TerrainMeshQualityManager mgr = TerrainMeshQualityManager.Instance;
                // Both terrain mesh LOD levels are set to cast shadows whatever the profile says.
                mgr.Lod0Shadows = ShadowCastingMode.On;
                mgr.Lod1Shadows = ShadowCastingMode.On;

                if (this._fiTMQMLodDistances != null && this._fiTMQMBaseLodDistances != null)
                {
                    // The as cast gives null when the field does not hold a float array, and that
                    // case is skipped.
                    float[] baseDists = this._fiTMQMBaseLodDistances.GetValue(mgr) as float[];
                    if (baseDists != null && baseDists.Length > 0)
                    {
                        // With the overhaul on, a base distance of 100 becomes 165, and with it
                        // off the base values are copied back unchanged. A new array is built from
                        // the base each call, so repeated calls never stack the scale.
                        float distScale = profile.EnablePBRMaterialOverhaul ? 1.65f : 1.0f; // Boost vista draw bounds without LOD distortion
                        float[] newDists = new float[baseDists.Length];
                        for (int i = 0; i < baseDists.Length; i++)
                        {
                            newDists[i] = baseDists[i] * distScale;
                        }
                        this._fiTMQMLodDistances.SetValue(mgr, newDists);
                    }
                }
            }

            // 4. uNature FoliageCore grass & shrub Overhaul
            if (FoliageCore_MainManager.instance != null)
            {
                FoliageCore_MainManager fcm = FoliageCore_MainManager.instance;
                fcm.density = Mathf.Clamp01(profile.GrassDensityMultiplier);
                // The fade distance is an int, and the clamp here is narrower than the terrain's:
                // a GrassDrawDistance of 300 gives 280 here and 300 on the terrain.
                fcm.globalFadeDistance = Mathf.RoundToInt(Mathf.Clamp(profile.GrassDrawDistance, 100f, 280f));
            }
        }

        /// <summary>
        /// Absolute Physically Based Materials (PBR) 4x Reflectivity, Translucency & Material Overrides
        /// </summary>
        public void ApplyPBRMaterialsAndTextures(UE5RenderProfile profile)
        {
            if (profile == null) return;

            // 1. Overhaul god-rays subsurface translucency
            UBER_DeferredTranslucencyParams[] translucencies = UnityEngine.Object.FindObjectsOfType<UBER_DeferredTranslucencyParams>();

            if (translucencies != null)
            {
                for (int i = 0; i < translucencies.Length; i++)
                {
                    UBER_DeferredTranslucencyParams script = translucencies[i];
                    if (script == null) continue;

                    // Strength is held within 1 to 8, so 0 is raised to 1.
                    script.Strength = Mathf.Clamp(profile.SubsurfaceTranslucencyStrength, 1.0f, 8.0f);
                }
            }

            // 2. Upgrade PBR Materials safely checking target layers
            Renderer[] allRenderers = UnityEngine.Object.FindObjectsOfType<Renderer>();

            if (allRenderers == null) return;

            // Both sets live only for this call. They are shared by the renderer loop and the
            // terrain loop, so a material used by many renderers, or a texture used by many
            // materials, is processed once per call.
            HashSet<int> visitedMats = new HashSet<int>();
            HashSet<int> visitedTexs = new HashSet<int>();
            // Layer 5 is Unity's built-in UI layer, and renderers on it are skipped.
            int uiLayer = 5;

            for (int r = 0; r < allRenderers.Length; r++)
            {
                Renderer rend = allRenderers[r];
                if (rend == null || rend.gameObject == null) continue;
                if (rend.gameObject.layer == uiLayer) continue;
                if (rend is ParticleSystemRenderer) continue;
                if (rend is SpriteRenderer) continue;

                // sharedMaterials returns the material assets themselves without creating
                // per-renderer copies, so every change reaches all renderers that use the same
                // material.
                Material[] mats = rend.sharedMaterials;
                if (mats == null) continue;

                for (int m = 0; m < mats.Length; m++)
                {
                    Material mat = mats[m];
                    if (mat == null || mat.shader == null) continue;

                    int matId = mat.GetInstanceID();
                    if (visitedMats.Contains(matId)) continue;
                    visitedMats.Add(matId);

                    // Shader names are matched by prefix or substring to leave UI, sprite, text
                    // and particle materials untouched. A null name becomes empty and passes
                    // through.
                    string sName = mat.shader.name ?? string.Empty;
                    if (sName.StartsWith("UI/") || sName.StartsWith("Sprites/") || sName.Contains("TextMesh") || sName.Contains("Particles"))
                        continue;

                    UpgradeMaterialPBR(mat, matId, profile, visitedTexs);
                }
            }

            // Terrain materials and layer textures are not reached through the renderer list, so
            // they are handled in this separate pass.
            Terrain[] sceneTerrains = UnityEngine.Object.FindObjectsOfType<Terrain>();

            if (sceneTerrains != null)
            {
                for (int i = 0; i < sceneTerrains.Length; i++)
                {
                    Terrain t = sceneTerrains[i];
                    if (t == null) continue;

                    // Upgrade terrain template material in-place
                    if (t.materialTemplate != null)
                    {
                        int tmId = t.materialTemplate.GetInstanceID();
                        // The terrain template material may already have been processed as a
                        // renderer material, and the shared set stops it being upgraded twice.
                        if (!visitedMats.Contains(tmId))
                        {
                            visitedMats.Add(tmId);
                            UpgradeMaterialPBR(t.materialTemplate, tmId, profile, visitedTexs);
                        }
                    }

                    // Upgrade all splat layers / diffuse / normal textures in terrain layers
                    if (t.terrainData != null && t.terrainData.terrainLayers != null)
                    {
                        // Layer textures go through the same visited set, so a texture shared
                        // between layers or materials is adjusted only once.
                        foreach (TerrainLayer tlayer in t.terrainData.terrainLayers)
                        {
                            if (tlayer == null) continue;
                            if (tlayer.diffuseTexture != null)
                            {
                                UpgradeTextureSharpness(tlayer.diffuseTexture, profile, visitedTexs);
                            }
                            if (tlayer.normalMapTexture != null)
                            {
                                UpgradeTextureSharpness(tlayer.normalMapTexture, profile, visitedTexs);
                            }
                        }
                    }
                }
            }
        }

        private void UpgradeMaterialPBR(Material mat, int matId, UE5RenderProfile profile, HashSet<int> visitedTexs)
        {
            // The capture happens before any write in this method, so the stored values are the
            // material's own original values.
            if (!this._cachedMaterials.TryGetValue(matId, out CachedMaterialProps baseProps))
            {
                baseProps = new CachedMaterialProps
                {
                    HasBumpScale = mat.HasProperty("_BumpScale"),
                    BumpScale = mat.HasProperty("_BumpScale") ? mat.GetFloat("_BumpScale") : 1.0f,
                    HasDetailBumpScale = mat.HasProperty("_DetailNormalMapScale"),
                    DetailBumpScale = mat.HasProperty("_DetailNormalMapScale") ? mat.GetFloat("_DetailNormalMapScale") : 1.0f,
                    HasGlossiness = mat.HasProperty("_Glossiness"),
                    Glossiness = mat.HasProperty("_Glossiness") ? mat.GetFloat("_Glossiness") : 0.5f,
                    HasGlossMapScale = mat.HasProperty("_GlossMapScale"),
                    GlossMapScale = mat.HasProperty("_GlossMapScale") ? mat.GetFloat("_GlossMapScale") : 1.0f,
                    HasSmoothness = mat.HasProperty("_Smoothness"),
                    Smoothness = mat.HasProperty("_Smoothness") ? mat.GetFloat("_Smoothness") : 0.5f,
                    HasOcclusionStrength = mat.HasProperty("_OcclusionStrength"),
                    OcclusionStrength = mat.HasProperty("_OcclusionStrength") ? mat.GetFloat("_OcclusionStrength") : 1.0f
                };
                this._cachedMaterials[matId] = baseProps;
            }

            // Always restore AO strength (safe clarity protection)
            if (baseProps.HasOcclusionStrength)
            {
                // Occlusion strength is set back to its original value in both modes and never
                // scaled.
                mat.SetFloat("_OcclusionStrength", baseProps.OcclusionStrength);
            }

            // With the overhaul off, every captured property is written back from the cache, which
            // undoes any earlier upgrade pass.
            if (!profile.EnablePBRMaterialOverhaul)
            {
                // Revert to pristine vanilla High fidelity baseline
                if (baseProps.HasBumpScale) mat.SetFloat("_BumpScale", baseProps.BumpScale);
                if (baseProps.HasDetailBumpScale) mat.SetFloat("_DetailNormalMapScale", baseProps.DetailBumpScale);
                if (baseProps.HasGlossiness) mat.SetFloat("_Glossiness", baseProps.Glossiness);
                if (baseProps.HasGlossMapScale) mat.SetFloat("_GlossMapScale", baseProps.GlossMapScale);
                if (baseProps.HasSmoothness) mat.SetFloat("_Smoothness", baseProps.Smoothness);
            }
            else
            {
                // Multipliers are clamped before use. For example, a relief boost of 3 becomes 2,
                // so a BumpScale of 0.8 becomes 1.6 and one of 1.5 becomes 3 and is then clamped
                // to 2.
                float reliefMult = Mathf.Clamp(profile.NormalMapReliefBoost, 0.5f, 2.0f);
                float smoothMult = Mathf.Clamp(profile.PBRMicroSmoothnessBoost, 0.5f, 1.5f);

                // 1. Upgrade Normal-Map Micro-Relief Depth
                if (baseProps.HasBumpScale && baseProps.BumpScale > 0.01f)
                    mat.SetFloat("_BumpScale", Mathf.Clamp(baseProps.BumpScale * reliefMult, 0.1f, 2.0f));

                // Scales at or below 0.01 are left as they are, so normal maps that are switched
                // off stay off.
                if (baseProps.HasDetailBumpScale && baseProps.DetailBumpScale > 0.01f)
                    mat.SetFloat("_DetailNormalMapScale", Mathf.Clamp(baseProps.DetailBumpScale * reliefMult, 0.1f, 2.0f));

                // 2. Upgrade Absolute PBR Specular Glossiness & Metallic Reflectivity (4K Realism - maintains Vanilla Shiny/Pretty look)
                if (baseProps.HasGlossiness && baseProps.Glossiness > 0.02f && baseProps.Glossiness < 0.85f)
                    mat.SetFloat("_Glossiness", Mathf.Clamp(baseProps.Glossiness * smoothMult, 0.05f, 0.88f));

                // Only mid-range values between 0.02 and 0.85 are scaled. For example, 0.6 times
                // 1.5 is 0.9 and is clamped to 0.88. A value of 0.9 is never written, so it keeps
                // its original value.
                if (baseProps.HasGlossMapScale && baseProps.GlossMapScale > 0.02f && baseProps.GlossMapScale < 0.85f)
                    mat.SetFloat("_GlossMapScale", Mathf.Clamp(baseProps.GlossMapScale * smoothMult, 0.05f, 0.88f));

                if (baseProps.HasSmoothness && baseProps.Smoothness > 0.02f && baseProps.Smoothness < 0.85f)
                    mat.SetFloat("_Smoothness", Mathf.Clamp(baseProps.Smoothness * smoothMult, 0.05f, 0.88f));
            }

            // 3. Sharpen 4K Albedo / Normal textures mip levels & force complete current screen-space resolution
            for (int i = 0; i < TexturePropNames.Length; i++)
            {
                // Each named slot is checked on the material. Textures found here join the same
                // per-call visited set used for terrain layers.
                string pName = TexturePropNames[i];
                if (mat.HasProperty(pName))
                {
                    Texture t = mat.GetTexture(pName);
                    if (t != null)
                    {
                        UpgradeTextureSharpness(t, profile, visitedTexs);
                    }
                }
            }
        }

        /// <summary>
        /// Turns sharpening on or off for one texture, skipping any texture already seen in the
        /// current pass.
        /// </summary>
        private void UpgradeTextureSharpness(Texture tex, UE5RenderProfile profile, HashSet<int> visitedTexs)
        {
            int texId = tex.GetInstanceID();
            // A texture seen earlier in this pass returns at once, even when it is reached through
            // several materials or terrain layers.
            if (visitedTexs.Contains(texId)) return;
            visitedTexs.Add(texId);

            // The first capture for a texture ID stores its original values, which the restore
            // branch uses later.
            if (!this._cachedTextures.TryGetValue(texId, out CachedTextureProps baseProps))
            {
                baseProps = new CachedTextureProps
                {
                    MipMapBias = tex.mipMapBias,
                    AnisoLevel = tex.anisoLevel
                };
                this._cachedTextures[texId] = baseProps;
            }

            // With the overhaul off, the original mip bias and anisotropic level come back from
            // the cache.
            if (!profile.EnablePBRMaterialOverhaul)
            {
                // Restore cached initial mip values perfectly
                tex.mipMapBias = baseProps.MipMapBias;
                tex.anisoLevel = baseProps.AnisoLevel;
                return;
            }

            // Apply Nanite sharpened hyper-detail: 16x Anisotropic Filtering + negative Mip Bias
            tex.anisoLevel = 16;
            // Negative bias selects sharper mip levels. The profile value is held within -1.2 to
            // 0.5, so -2 becomes -1.2.
            tex.mipMapBias = Mathf.Clamp(profile.TextureMipMapBias, -1.2f, 0.5f);
        }
    }
}
