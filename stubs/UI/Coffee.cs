// Stand-in for Coffee.UIExtensions (UIParticle) and Coffee.UISoftMask (SoftMask, SoftMaskable): plain, nothing is drawn or played
// (a UIParticle only keeps that it was asked to play).
using UnityEngine;
using UnityEngine.UI;

namespace Coffee.UIExtensions
{
    public class UIParticle : MaskableGraphic
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }
}

namespace Coffee.UISoftMask
{
    public class SoftMask : Mask { }

    public class SoftMaskable : MonoBehaviour { }
}
