// Stand-in for the time-of-day sky asset the game ships (TOD_Sky with its atmosphere and cloud
// parameters and quality types, TOD_ImageEffect and TOD_Rays): the values the plug-in reads and
// writes. Nothing is rendered.
using UnityEngine;

public enum TOD_SkyQualityType
{
    PerVertex,
    Enhanced
}

public enum TOD_CloudQualityType
{
    Off,
    Single
}

public enum TOD_MeshQualityType
{
    Low,
    High
}

public enum TOD_StarQualityType
{
    Low,
    High
}

public enum TOD_ColorRangeType
{
    LDR,
    HDR
}

public enum TOD_ColorOutputType
{
    LDR,
    HDR
}

public class TOD_AtmosphereParameters
{
    public float RayleighMultiplier = 1f;
    public float MieMultiplier = 1f;
    public float Directionality = 0.7f;
    public float Contrast = 1f;
}

public class TOD_CloudParameters
{
    public float Sharpness = 1f;
    public float Scattering = 1f;
    public float Attenuation = 1f;
}

public class TOD_Sky : MonoBehaviour
{
    public static TOD_Sky Instance;

    public TOD_AtmosphereParameters Atmosphere = new TOD_AtmosphereParameters();
    public TOD_CloudParameters Clouds = new TOD_CloudParameters();
    public TOD_SkyQualityType SkyQuality;
    public TOD_CloudQualityType CloudQuality;
    public TOD_MeshQualityType MeshQuality;
    public TOD_StarQualityType StarQuality;
    public TOD_ColorRangeType ColorRange;
    public TOD_ColorOutputType ColorOutput;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}

public class TOD_ImageEffect : MonoBehaviour
{
    public enum ResolutionType
    {
        Low,
        Normal,
        High
    }

    public ResolutionType Resolution = ResolutionType.Normal;
}

public class TOD_Rays : TOD_ImageEffect
{
    public bool UseDepthTexture;
    public int BlurIterations = 2;
    public float BlurRadius = 2f;
    public float Intensity = 1f;
}
