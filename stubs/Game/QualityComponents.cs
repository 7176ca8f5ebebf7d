// Stand-ins for the game's quality components (the game's own Assembly-CSharp classes):
// CameraQuality, LightQuality, the terrain and terrain-mesh quality managers, WaterQuality and
// WaterRender. Each wires itself in its plainest form, and the methods the plug-in patches put
// the game's own values back, so that a postfix is seen to lay the overhaul on top. Patched
// methods are never inlined, so the patches take hold.
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

public class CameraQuality : MonoBehaviour
{
    /// <summary>
    /// Given by the scene, as the game's inspector does.
    /// </summary>
    public PostProcessProfile m_profile;

    private Camera m_camera;
    private SENaturalBloomAndDirtyLens m_bloom;
    private SSAOPro m_ssao;
    private SEScreenSpaceShadows m_ssShadows;
    private TOD_Rays m_rays;

    public float DefaultLayerShadowDistMult = 1f;
    public float EnvironmentLayerShadowDistMult = 0.5f;
    public float EnvironmentMaxDist = 200f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start()
    {
        m_camera = GetComponent<Camera>();
        m_bloom = GetComponent<SENaturalBloomAndDirtyLens>();
        m_ssao = GetComponent<SSAOPro>();
        m_ssShadows = GetComponent<SEScreenSpaceShadows>();
        m_rays = GetComponent<TOD_Rays>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RefreshQuality()
    {
        DefaultLayerShadowDistMult = 1f;
        EnvironmentLayerShadowDistMult = 0.5f;
        EnvironmentMaxDist = 200f;
        m_camera.layerCullDistances = new float[32];
        m_bloom.enabled = true;
        m_ssao.enabled = true;
        m_rays.enabled = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RefreshBrightness()
    {
        if (m_profile.TryGetSettings(out ColorGrading grading))
        {
            grading.postExposure.Override(OptionManager.Instance.CurrentGraphicSettings.Brightness);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DelayedEnabledSSShadows()
    {
        m_ssShadows.enabled = OptionManager.Instance.CurrentGraphicSettings.SSShadows == 1;
        m_ssShadows.range = 0.7f;
        m_ssShadows.blendStrength = 1f;
    }
}

public class LightQuality : MonoBehaviour
{
    /// <summary>
    /// The distances at which the light turns on and off.
    /// </summary>
    public Vector2 EnabledDistances = new Vector2(30f, 40f);

    private Light m_light;
    private Vector2 m_enabledDistancesSqr;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start()
    {
        m_light = GetComponent<Light>();
        InitLightSettings();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitLightSettings()
    {
        m_enabledDistancesSqr = new Vector2(EnabledDistances.x * EnabledDistances.x, EnabledDistances.y * EnabledDistances.y);
    }
}

public class TerrainQualityManager : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ProcessQuality()
    {
        QualitySettings.lodBias = 1.5f;
        foreach (Terrain terrain in FindObjectsOfType<Terrain>())
        {
            terrain.heightmapPixelError = 5f;
            terrain.basemapDistance = 1000f;
            terrain.detailObjectDistance = 80f;
            terrain.detailObjectDensity = 1f;
        }
    }
}

public class TerrainMeshQualityManager : MonoBehaviour
{
    public static TerrainMeshQualityManager Instance;

    /// <summary>
    /// The squared distances at which terrain chunks step down a level of detail.
    /// </summary>
    private static readonly float[] BASE_LOD_DISTANCES = { 2500f, 10000f, 40000f };

    private float[] m_sqrLodDistances = (float[])BASE_LOD_DISTANCES.Clone();

    public ShadowCastingMode Lod0Shadows = ShadowCastingMode.On;
    public ShadowCastingMode Lod1Shadows = ShadowCastingMode.Off;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ProcessQuality()
    {
        m_sqrLodDistances = (float[])BASE_LOD_DISTANCES.Clone();
        Lod1Shadows = ShadowCastingMode.Off;
    }
}

public class WaterRender : MonoBehaviour
{
    public int ReflectionTexSize = 256;
    public int RefractionTexSize = 256;
}

public class WaterQuality : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ProcessQuality()
    {
        foreach (WaterRender water in FindObjectsOfType<WaterRender>())
        {
            water.ReflectionTexSize = 256;
            water.RefractionTexSize = 256;
        }
    }
}
