// Stand-in for the Unity engine's scene components and assets: cameras, lights, terrains,
// renderers, materials, shaders, textures, and a sphere cast against the scene's sphere
// colliders. Plain fields; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4
    }

    public enum RenderingPath
    {
        Forward,
        DeferredShading
    }

    public class Camera : Behaviour
    {
        public bool allowHDR;
        public bool allowMSAA = true;
        public DepthTextureMode depthTextureMode;
        public float[] layerCullDistances = new float[32];

        /// <summary>
        /// Set by the scene: the path the camera renders with.
        /// </summary>
        public RenderingPath actualRenderingPath = RenderingPath.DeferredShading;

        /// <summary>
        /// The first enabled camera.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);
    }

    public enum LightType
    {
        Spot,
        Directional,
        Point
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float range = 10f;
        public float[] layerShadowCullDistances = new float[32];
    }

    public class Texture : Object
    {
        public float mipMapBias;
        public int anisoLevel = 1;
    }

    public enum TextureFormat
    {
        ARGB32
    }

    /// <summary>
    /// Nothing reads pixels back here, so none are kept.
    /// </summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
        }

        public void SetPixels(Color[] colors)
        {
        }

        public void Apply()
        {
        }
    }

    public class Shader : Object
    {
        public static int globalMaximumLOD = 600;

        public Shader(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// A material has the float and texture properties the scene gave it.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public bool HasProperty(string propertyName)
        {
            return _floats.ContainsKey(propertyName) || _textures.ContainsKey(propertyName);
        }

        public float GetFloat(string propertyName)
        {
            return _floats.TryGetValue(propertyName, out float value) ? value : 0f;
        }

        public void SetFloat(string propertyName, float value)
        {
            _floats[propertyName] = value;
        }

        public Texture GetTexture(string propertyName)
        {
            return _textures.TryGetValue(propertyName, out Texture texture) ? texture : null;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            _textures[propertyName] = texture;
        }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class TerrainLayer : Object
    {
        public Texture2D diffuseTexture;
        public Texture2D normalMapTexture;
    }

    public class TerrainData : Object
    {
        public TerrainLayer[] terrainLayers = new TerrainLayer[0];
    }

    public class Terrain : Behaviour
    {
        public float heightmapPixelError = 5f;
        public float basemapDistance = 1000f;
        public float detailObjectDistance = 80f;
        public float detailObjectDensity = 1f;
        public Material materialTemplate;
        public TerrainData terrainData;
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public class Collider : Component
    {
    }

    /// <summary>
    /// A sphere of the given radius around its transform's position.
    /// </summary>
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public static class Physics
    {
        /// <summary>
        /// Sweeps a sphere along the ray against the scene's sphere colliders on the layers of the
        /// mask: the ray against each sphere grown by the cast radius. A collider that the cast
        /// starts inside is not hit. The nearest hit within maxDistance wins.
        /// </summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            Vector3 dir = direction.normalized;
            foreach (SphereCollider sphere in Object.FindObjectsOfType<SphereCollider>())
            {
                if ((layerMask & (1 << sphere.gameObject.layer)) == 0)
                {
                    continue;
                }
                float reach = sphere.radius + radius;
                Vector3 offset = origin - sphere.transform.position;
                float along = Vector3.Dot(offset, dir);
                float outside = Vector3.Dot(offset, offset) - reach * reach;
                float discriminant = along * along - outside;
                if (outside <= 0f || discriminant < 0f)
                {
                    continue;
                }
                float distance = -along - (float)Math.Sqrt(discriminant);
                if (distance >= 0f && distance <= maxDistance && distance < hitInfo.distance)
                {
                    hitInfo.distance = distance;
                }
            }
            return !float.IsPositiveInfinity(hitInfo.distance);
        }
    }
}
