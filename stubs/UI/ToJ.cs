// Stand-in for ToJ's sprite Mask: plain, registering a maskable changes nothing that is drawn.
using UnityEngine;

namespace ToJ
{
    public class Mask : MonoBehaviour
    {
        public void RegisterMaskable(Transform maskable) { }
    }
}
