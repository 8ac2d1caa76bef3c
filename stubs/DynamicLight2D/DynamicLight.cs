// Stand-in for 2D Dynamic Lights (DynamicLight2D.DynamicLight): keeps the light radius, casts no light.
using UnityEngine;

namespace DynamicLight2D
{
    public class DynamicLight : MonoBehaviour
    {
        public float LightRadius = 1f;
    }
}
