// Stand-in for Standard Assets' GlobalFog image effect (UnityStandardAssets.ImageEffects): the
// fog switches and start distance the plug-in reads and writes. Nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class GlobalFog : MonoBehaviour
    {
        public bool distanceFog = true;
        public bool heightFog = true;
        public float startDistance;
    }
}
