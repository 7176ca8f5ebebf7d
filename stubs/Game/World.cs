// Stand-ins for the game's world classes (the game's own Assembly-CSharp classes): environment
// conditions, the level loader, interior areas, character cameras and characters, and the
// option manager with its graphic settings. Singletons set Instance in Awake; the host sets the
// plain values.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;

public class EnvironmentConditions : MonoBehaviour
{
    public static EnvironmentConditions Instance;

    public Light SunLight;
    public Light MoonLight;
    public float SnowQuantity;
    public float AutumnLerp;
    public float TimeOfDay = 12f;

    /// <summary>
    /// The game's own ambient light for the current weather and time of day.
    /// </summary>
    public Color AmbientLight = new Color(0.25f, 0.25f, 0.28f);

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateAtmosphere()
    {
        RenderSettings.ambientMode = AmbientMode.Flat;
        RenderSettings.ambientLight = AmbientLight;
        RenderSettings.reflectionIntensity = 1f;
    }
}

public class NetworkLevelLoader : MonoBehaviour
{
    public static NetworkLevelLoader Instance;

    /// <summary>
    /// Set by the host as a level finishes loading.
    /// </summary>
    public bool IsOverallLoadingDone;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}

/// <summary>
/// An interior: the box of the given size around its transform's position.
/// </summary>
public class InteriorArea : MonoBehaviour
{
    public Vector3 Size = new Vector3(10f, 10f, 10f);

    public static InteriorArea GetInterior(Vector3 position)
    {
        return FindObjectsOfType<InteriorArea>().FirstOrDefault(area =>
        {
            Vector3 offset = position - area.transform.position;
            return System.Math.Abs(offset.x) <= area.Size.x * 0.5f
                && System.Math.Abs(offset.y) <= area.Size.y * 0.5f
                && System.Math.Abs(offset.z) <= area.Size.z * 0.5f;
        });
    }
}

public class Character : MonoBehaviour
{
    public Vector3 CenterPosition => transform.position;
}

public class CharacterCamera : MonoBehaviour
{
    public static List<CharacterCamera> CharCamList = new List<CharacterCamera>();

    public Camera CameraScript;
    public Character TargetCharacter;

    private void Awake()
    {
        CharCamList.Add(this);
    }

    private void OnDestroy()
    {
        CharCamList.Remove(this);
    }
}

public class GraphicSettings
{
    public float Brightness;
    public int AntiAliasingQuality = 1;
    public int Bloom = 1;
    public int DepthOfField;
    public int RayQuality = 1;
    public int SSShadows = 1;
}

public class OptionManager : MonoBehaviour
{
    public static OptionManager Instance;

    public GraphicSettings CurrentGraphicSettings = new GraphicSettings();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
