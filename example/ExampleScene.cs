/*
 * Builds a fixed test scene in code and returns references to the parts a caller wants to read
 * back. Build first clears the host's scene. It then adds, each with a few starting values: the
 * managers on one object, the environment and sky, the lights, the player and the camera with its
 * effects and post-process profile, then the terrain, a rock material, water and an interior.
 * Program calls LoadPlugin after Build to add the plug-in on an object of its own. AddLight is the
 * shared helper behind the sun, moon, lantern and spot light.
 */
using uNature.Core.FoliageClasses;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityStandardAssets.ImageEffects;

namespace OutwardUE5Overhaul.Example
{
    /// <summary>
    /// The small scene the host plays the plug-in in: a gameplay camera with its quality
    /// component, post-process profile and effects, following a character; the environment with
    /// sun and moon; the sky; a lantern with LightQuality and a plain spot light; a terrain; a
    /// rock; water; an inn interior; and the game's quality managers, foliage, options and level
    /// loader. Each value is the game's own, before the overhaul.
    /// </summary>
    public sealed class ExampleScene
    {
        public Camera Camera;
        public CameraQuality CameraQuality;
        /// <summary>
        /// Created in Build and handed to CameraQuality.m_profile; Grading, Bloom and DepthOfField
        /// are settings inside this same profile, not separate objects.
        /// </summary>
        public PostProcessProfile Profile;
        public PostProcessLayer Layer;
        public ColorGrading Grading;
        public Bloom Bloom;
        public DepthOfField DepthOfField;
        public SENaturalBloomAndDirtyLens LegacyBloom;
        public SEScreenSpaceShadows ContactShadows;
        public TOD_Rays Rays;
        public GlobalFog Fog;
        public Character Character;
        public EnvironmentConditions Environment;
        public TOD_Sky Sky;
        public Light Lantern;
        public LightQuality LanternQuality;
        public Light Spot;
        public Terrain Terrain;
        /// <summary>
        /// RockAlbedo is set as this material's _MainTex, so both fields reach the same texture.
        /// </summary>
        public Material RockMaterial;
        public Texture2D RockAlbedo;
        /// <summary>
        /// The diffuse texture of the terrain's only layer.
        /// </summary>
        public Texture2D TerrainDiffuse;
        /// <summary>
        /// Water and WaterDepth are two separate WaterRender objects, the second named
        /// "Water_DEPTH"; the stub WaterQuality.ProcessQuality resets every WaterRender it finds,
        /// both included.
        /// </summary>
        public WaterRender Water;
        public WaterRender WaterDepth;
        public InteriorArea Inn;
        public TerrainQualityManager TerrainQuality;
        public TerrainMeshQualityManager TerrainMeshQuality;
        public WaterQuality WaterQuality;
        public FoliageCore_MainManager Foliage;
        public UBER_DeferredTranslucencyParams Translucency;
        public OptionManager Options;
        public NetworkLevelLoader LevelLoader;

        /// <summary>
        /// Unloads whatever scene was there and builds this one.
        /// </summary>
        public static ExampleScene Build()
        {
            // Clears the previous scene before anything is built, so a second Build does not add
            // to the objects of the first.
            EngineHost.ResetScene();
            ExampleScene s = new ExampleScene();

            Screen.fullScreen = true;
            // The starting screen mode is exclusive full screen; Program prints it as "Screen
            // mode".
            Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
            RenderSettings.fogColor = new Color(0.62f, 0.58f, 0.52f);

            GameObject managers = new GameObject("GameManagers");
            s.Options = managers.AddComponent<OptionManager>();
            s.LevelLoader = managers.AddComponent<NetworkLevelLoader>();
            s.TerrainQuality = managers.AddComponent<TerrainQualityManager>();
            s.TerrainMeshQuality = managers.AddComponent<TerrainMeshQualityManager>();
            s.WaterQuality = managers.AddComponent<WaterQuality>();
            s.Foliage = managers.AddComponent<FoliageCore_MainManager>();
            s.Translucency = managers.AddComponent<UBER_DeferredTranslucencyParams>();

            s.Environment = new GameObject("Environment").AddComponent<EnvironmentConditions>();
            // Directional lights take no range from Unity, so 0 is passed for the sun and moon.
            s.Environment.SunLight = AddLight("Sun", LightType.Directional, 0f);
            s.Environment.MoonLight = AddLight("Moon", LightType.Directional, 0f);
            s.Environment.SnowQuantity = 0.25f;
            s.Environment.AutumnLerp = 0.5f;
            s.Environment.TimeOfDay = 14.5f;
            // Called once so RenderSettings start from the game's values: in the stub this sets a
            // flat ambient mode, the AmbientLight colour and a reflection intensity of 1.
            s.Environment.UpdateAtmosphere();

            s.Sky = new GameObject("Sky").AddComponent<TOD_Sky>();
            // 1.2 against the class default of 1, so the first printed Rayleigh figure is the
            // game's own value.
            s.Sky.Atmosphere.RayleighMultiplier = 1.2f;
            s.Sky.Atmosphere.Contrast = 1.1f;
            s.Sky.Clouds.Sharpness = 0.9f;

            s.Lantern = AddLight("Lantern", LightType.Point, 8f);
            // Only the lantern gets a LightQuality; its Start reads EnabledDistances (30, 40) and
            // keeps their squares (900, 1600). The spot light has none.
            s.LanternQuality = s.Lantern.gameObject.AddComponent<LightQuality>();
            s.Spot = AddLight("Spot", LightType.Spot, 12f);

            s.Character = new GameObject("Player").AddComponent<Character>();
            // At (0, 1, 0) the player is outside the Inn box, whose x and z span 90 to 110, so
            // InteriorArea.GetInterior on the player's position gives null.
            s.Character.transform.position = new Vector3(0f, 1f, 0f);

            GameObject cam = new GameObject("MainCamera");
            cam.transform.position = new Vector3(0f, 2f, -6f);
            s.Camera = cam.AddComponent<Camera>();
            s.Camera.depthTextureMode = DepthTextureMode.Depth | DepthTextureMode.MotionVectors;
            s.Layer = cam.AddComponent<PostProcessLayer>();
            s.LegacyBloom = cam.AddComponent<SENaturalBloomAndDirtyLens>();
            cam.AddComponent<SSAOPro>();
            s.ContactShadows = cam.AddComponent<SEScreenSpaceShadows>();
            s.Rays = cam.AddComponent<TOD_Rays>();
            s.Fog = cam.AddComponent<GlobalFog>();
            s.Fog.startDistance = 20f;
            // The profile holds ambient occlusion, auto exposure, grading, bloom, depth of field,
            // motion blur and reflections but no Vignette, so Program's vignette figure prints "-"
            // until a Vignette is added.
            s.Profile = new PostProcessProfile();
            s.Profile.AddSettings<AmbientOcclusion>().intensity.value = 0.6f;
            s.Profile.AddSettings<AutoExposure>();
            s.Grading = s.Profile.AddSettings<ColorGrading>();
            s.Grading.contrast.value = 10f;
            s.Grading.saturation.value = 5f;
            s.Bloom = s.Profile.AddSettings<Bloom>();
            s.Bloom.intensity.value = 0.8f;
            s.DepthOfField = s.Profile.AddSettings<DepthOfField>();
            // Depth of field is present in the profile but switched off through its enabled
            // parameter.
            s.DepthOfField.enabled.value = false;
            s.Profile.AddSettings<MotionBlur>();
            s.Profile.AddSettings<ScreenSpaceReflections>();
            s.CameraQuality = cam.AddComponent<CameraQuality>();
            // Set right after AddComponent; CameraQuality.RefreshBrightness reads ColorGrading
            // from this profile.
            s.CameraQuality.m_profile = s.Profile;
            CharacterCamera charCam = cam.AddComponent<CharacterCamera>();
            charCam.CameraScript = s.Camera;
            // Ties the camera to the player; in the stub, Awake also adds this CharacterCamera to
            // the static CharCamList.
            charCam.TargetCharacter = s.Character;

            s.TerrainDiffuse = new Texture2D(4, 4, TextureFormat.ARGB32, true);
            s.Terrain = new GameObject("Terrain").AddComponent<Terrain>();
            s.Terrain.materialTemplate = new Material(new Shader("Nature/Terrain/Standard"));
            s.Terrain.terrainData = new TerrainData
            {
                terrainLayers = new[] { new TerrainLayer { diffuseTexture = s.TerrainDiffuse, normalMapTexture = new Texture2D(4, 4, TextureFormat.ARGB32, true) } }
            };

            s.RockAlbedo = new Texture2D(4, 4, TextureFormat.ARGB32, true);
            s.RockMaterial = new Material(new Shader("Standard"));
            // _BumpScale 1 is the starting "Rock normal scale" figure that Program prints.
            s.RockMaterial.SetFloat("_BumpScale", 1f);
            s.RockMaterial.SetFloat("_Glossiness", 0.4f);
            s.RockMaterial.SetFloat("_OcclusionStrength", 1f);
            s.RockMaterial.SetTexture("_MainTex", s.RockAlbedo);
            s.RockMaterial.SetTexture("_BumpMap", new Texture2D(4, 4, TextureFormat.ARGB32, true));
            // Only the material is kept in a field; the rock's object and renderer are not.
            new GameObject("Rock").AddComponent<MeshRenderer>().sharedMaterials = new[] { s.RockMaterial };

            s.Water = new GameObject("Water").AddComponent<WaterRender>();
            s.WaterDepth = new GameObject("Water_DEPTH").AddComponent<WaterRender>();

            s.Inn = new GameObject("Inn").AddComponent<InteriorArea>();
            s.Inn.transform.position = new Vector3(100f, 0f, 100f);
            // Centred at (100, 0, 100) with size (20, 10, 20), the box spans 90 to 110 in x and z
            // and -5 to 5 in y.
            s.Inn.Size = new Vector3(20f, 10f, 20f);
            return s;
        }

        /// <summary>
        /// Loads the plug-in as the mod loader does: on a GameObject of its own.
        /// </summary>
        public static OutwardUE5OverhaulPlugin LoadPlugin()
        {
            // The BaseUnityPlugin constructor opens the config file at Paths.ConfigPath plus the
            // plug-in's GUID and ".cfg", so Paths.ConfigPath must already be set when this runs.
            return new GameObject("BepInEx_Manager").AddComponent<OutwardUE5OverhaulPlugin>();
        }

        /// <summary>
        /// Puts each light on a new object of its own, named as given.
        /// </summary>
        private static Light AddLight(string name, LightType type, float range)
        {
            Light light = new GameObject(name).AddComponent<Light>();
            light.type = type;
            light.range = range;
            return light;
        }
    }
}
