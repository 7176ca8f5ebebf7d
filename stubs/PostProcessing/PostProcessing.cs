// Stand-in for the engine's post-processing stack (UnityEngine.Rendering.PostProcessing): a
// profile holding effect settings, each effect's parameters as overrides, and the camera's
// post-process layer with its anti-aliasing settings. Nothing is rendered.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public T value;

        public ParameterOverride(T value = default(T))
        {
            this.value = value;
        }

        /// <summary>
        /// Sets only the value. This stub keeps no override state, whereas Unity's Override also
        /// marks the parameter as overridden.
        /// </summary>
        public void Override(T x)
        {
            value = x;
        }
    }

    public abstract class PostProcessEffectSettings
    {
        public ParameterOverride<bool> enabled = new ParameterOverride<bool>(true);
    }

    public class PostProcessProfile
    {
        public readonly List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = settings.OfType<T>().FirstOrDefault();
            return outSetting != null;
        }

        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            // A second effect of the same type is added here. Unity's AddSettings throws
            // InvalidOperationException instead.
            T effect = new T();
            settings.Add(effect);
            return effect;
        }
    }

    public enum AmbientOcclusionMode
    {
        ScalableAmbientObscurance,
        MultiScaleVolumetricObscurance
    }

    public enum AmbientOcclusionQuality
    {
        Low,
        Medium,
        High
    }

    public sealed class AmbientOcclusion : PostProcessEffectSettings
    {
        public ParameterOverride<AmbientOcclusionMode> mode = new ParameterOverride<AmbientOcclusionMode>(AmbientOcclusionMode.MultiScaleVolumetricObscurance);
        public ParameterOverride<AmbientOcclusionQuality> quality = new ParameterOverride<AmbientOcclusionQuality>(AmbientOcclusionQuality.Medium);
        public ParameterOverride<float> intensity = new ParameterOverride<float>();
        public ParameterOverride<float> radius = new ParameterOverride<float>(0.25f);
        public ParameterOverride<bool> ambientOnly = new ParameterOverride<bool>(true);
    }

    public sealed class AutoExposure : PostProcessEffectSettings
    {
    }

    public enum GradingMode
    {
        LowDefinitionRange,
        HighDefinitionRange
    }

    public enum Tonemapper
    {
        None,
        Neutral,
        ACES
    }

    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public ParameterOverride<GradingMode> gradingMode = new ParameterOverride<GradingMode>(GradingMode.HighDefinitionRange);
        public ParameterOverride<Tonemapper> tonemapper = new ParameterOverride<Tonemapper>(Tonemapper.None);
        public ParameterOverride<float> postExposure = new ParameterOverride<float>();
        public ParameterOverride<float> contrast = new ParameterOverride<float>();
        public ParameterOverride<float> saturation = new ParameterOverride<float>();
        public ParameterOverride<float> temperature = new ParameterOverride<float>();
        public ParameterOverride<float> tint = new ParameterOverride<float>();
        public ParameterOverride<Vector4> lift = new ParameterOverride<Vector4>(new Vector4(1f, 1f, 1f, 0f));
        public ParameterOverride<Vector4> gamma = new ParameterOverride<Vector4>(new Vector4(1f, 1f, 1f, 0f));
        public ParameterOverride<Vector4> gain = new ParameterOverride<Vector4>(new Vector4(1f, 1f, 1f, 0f));
    }

    public sealed class Bloom : PostProcessEffectSettings
    {
        public ParameterOverride<float> intensity = new ParameterOverride<float>();
        public ParameterOverride<float> threshold = new ParameterOverride<float>(1f);
        public ParameterOverride<float> softKnee = new ParameterOverride<float>(0.5f);
        public ParameterOverride<float> diffusion = new ParameterOverride<float>(7f);
        public ParameterOverride<float> clamp = new ParameterOverride<float>(65472f);
    }

    public enum KernelSize
    {
        Small,
        Medium,
        Large,
        VeryLarge
    }

    public sealed class DepthOfField : PostProcessEffectSettings
    {
        public ParameterOverride<float> focusDistance = new ParameterOverride<float>(10f);
        public ParameterOverride<float> aperture = new ParameterOverride<float>(5.6f);
        public ParameterOverride<float> focalLength = new ParameterOverride<float>(50f);
        public ParameterOverride<KernelSize> kernelSize = new ParameterOverride<KernelSize>(KernelSize.Medium);
    }

    public sealed class MotionBlur : PostProcessEffectSettings
    {
        public ParameterOverride<float> shutterAngle = new ParameterOverride<float>(270f);
        public ParameterOverride<int> sampleCount = new ParameterOverride<int>(10);
    }

    public enum VignetteMode
    {
        Classic,
        Masked
    }

    public sealed class Vignette : PostProcessEffectSettings
    {
        public ParameterOverride<VignetteMode> mode = new ParameterOverride<VignetteMode>();
        public ParameterOverride<float> intensity = new ParameterOverride<float>();
        public ParameterOverride<float> smoothness = new ParameterOverride<float>(0.2f);
        public ParameterOverride<float> roundness = new ParameterOverride<float>(1f);
        public ParameterOverride<bool> rounded = new ParameterOverride<bool>();
        /// <summary>
        /// Defaults to fully transparent black here, whereas Unity's vignette colour defaults to
        /// opaque black.
        /// </summary>
        public ParameterOverride<Color> color = new ParameterOverride<Color>();
    }

    public sealed class ChromaticAberration : PostProcessEffectSettings
    {
        public ParameterOverride<float> intensity = new ParameterOverride<float>();
        public ParameterOverride<bool> fastMode = new ParameterOverride<bool>();
    }

    public sealed class Grain : PostProcessEffectSettings
    {
        public ParameterOverride<bool> colored = new ParameterOverride<bool>(true);
        public ParameterOverride<float> intensity = new ParameterOverride<float>();
        public ParameterOverride<float> size = new ParameterOverride<float>(1f);
        public ParameterOverride<float> lumContrib = new ParameterOverride<float>(0.8f);
    }

    public enum ScreenSpaceReflectionPreset
    {
        Medium,
        High
    }

    public enum ScreenSpaceReflectionResolution
    {
        Downsampled,
        FullSize
    }

    public sealed class ScreenSpaceReflections : PostProcessEffectSettings
    {
        public ParameterOverride<ScreenSpaceReflectionPreset> preset = new ParameterOverride<ScreenSpaceReflectionPreset>();
        public ParameterOverride<ScreenSpaceReflectionResolution> resolution = new ParameterOverride<ScreenSpaceReflectionResolution>();
        public ParameterOverride<float> maximumMarchDistance = new ParameterOverride<float>(100f);
        public ParameterOverride<float> distanceFade = new ParameterOverride<float>(0.5f);
        public ParameterOverride<float> vignette = new ParameterOverride<float>(0.5f);
    }

    public sealed class TemporalAntialiasing
    {
        public float jitterSpread = 0.75f;
        public float sharpness = 0.25f;
        public float stationaryBlending = 0.95f;
        public float motionBlending = 0.85f;
    }

    public sealed class SubpixelMorphologicalAntialiasing
    {
        public enum Quality
        {
            Low,
            Medium,
            High
        }

        public Quality quality = Quality.Medium;
    }

    public class PostProcessLayer : MonoBehaviour
    {
        /// <summary>
        /// There is no fast approximate anti-aliasing member here, so SMAA and TAA sit one value
        /// lower than in Unity's enum.
        /// </summary>
        public enum Antialiasing
        {
            None,
            SubpixelMorphologicalAntialiasing,
            TemporalAntialiasing
        }

        public Antialiasing antialiasingMode;
        public bool stopNaNPropagation;
        public TemporalAntialiasing temporalAntialiasing = new TemporalAntialiasing();
        public SubpixelMorphologicalAntialiasing subpixelMorphologicalAntialiasing = new SubpixelMorphologicalAntialiasing();
    }
}
