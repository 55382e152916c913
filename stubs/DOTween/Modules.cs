// Stand-in for DOTween's sprite and UI modules (DOTweenModuleSprite, DOTweenModuleUI): colour tweens.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        public static Tweener DOColor(this SpriteRenderer r, Color end, float duration) =>
            ShortcutExtensions.To(r, duration, () => { var s = r.color; return e => r.color = s + (end - s) * e; });
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Image r, Color end, float duration) =>
            ShortcutExtensions.To(r, duration, () => { var s = r.color; return e => r.color = s + (end - s) * e; });
    }
}
