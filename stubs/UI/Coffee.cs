// Stand-in for Coffee.UIExtensions (UIParticle) and Coffee.UISoftMask (SoftMask, SoftMaskable): plain, nothing is drawn or played.
using UnityEngine;
using UnityEngine.UI;

namespace Coffee.UIExtensions
{
    public class UIParticle : MaskableGraphic
    {
        public void Play() { }
    }
}

namespace Coffee.UISoftMask
{
    public class SoftMask : Mask { }

    public class SoftMaskable : MonoBehaviour { }
}
