// Stand-ins for the image-effect and material assets the game ships: Sonic Ether's natural
// bloom and screen-space shadows, SSAO Pro, and UBER's deferred translucency parameters. Plain
// components with the fields the plug-in sets; nothing is rendered.
using UnityEngine;

public class SENaturalBloomAndDirtyLens : MonoBehaviour
{
}

public class SSAOPro : MonoBehaviour
{
}

public class SEScreenSpaceShadows : MonoBehaviour
{
    public int samples = 32;
    public float nearSampleQuality = 1f;
    public float range = 0.7f;
    public float zThickness = 0.1f;
    public float traceBias = 0.03f;
    public float blendStrength = 1f;
    public float accumulation = 0.7f;
    public float lengthFade = 0.5f;
    public bool stochasticSampling = true;
    public bool leverageTemporalAA = true;
    public bool bilateralBlur;
    public int blurPasses = 1;
    public float blurDepthTolerance = 0.1f;
}

public class UBER_DeferredTranslucencyParams : MonoBehaviour
{
    public float Strength = 4f;
}
