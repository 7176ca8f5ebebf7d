// Stand-in for the uNature foliage asset the game ships (uNature.Core.FoliageClasses): the
// foliage manager's singleton with its density and fade distance. Nothing is rendered.
using UnityEngine;

namespace uNature.Core.FoliageClasses
{
    public class FoliageCore_MainManager : MonoBehaviour
    {
        public static FoliageCore_MainManager instance;

        public float density = 1f;
        public int globalFadeDistance = 150;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            instance = null;
        }
    }
}
