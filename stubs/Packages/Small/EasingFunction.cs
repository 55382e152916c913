// Stand-in for EasingFunction (the free Unity easing script): the easing curves the game names, computed from their formulas.
public static class EasingFunction
{
    /// <summary>
    /// Only four curves; the free script's Ease enum has many more.
    /// </summary>
    public enum Ease { Linear, EaseInCubic, EaseOutCubic, EaseInOutCubic }

    public delegate float Function(float s, float e, float v);

    public static float Linear(float start, float end, float value) => start + (end - start) * value;
    public static float EaseInCubic(float start, float end, float value) => (end - start) * value * value * value + start;
    public static float EaseOutCubic(float start, float end, float value) { value--; return (end - start) * (value * value * value + 1) + start; }
    public static float EaseInOutCubic(float start, float end, float value)
    {
        value /= 0.5f;
        end -= start;
        if (value < 1) return end * 0.5f * value * value * value + start;
        value -= 2;
        return end * 0.5f * (value * value * value + 2) + start;
    }

    public static Function GetEasingFunction(Ease easingFunction) => easingFunction switch
    {
        Ease.EaseInCubic => EaseInCubic,
        Ease.EaseOutCubic => EaseOutCubic,
        Ease.EaseInOutCubic => EaseInOutCubic,
        _ => Linear,
    };
}
